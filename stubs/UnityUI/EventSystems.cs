using System.Linq;
/*
 * Stand-in for UnityEngine.EventSystems (Unity's UI event system): the handler interfaces, event data,
 * UIBehaviour and EventSystem. There is no raycasting: the host and tests feed pointer events straight
 * to a GameObject with EventSystem.Click and EventSystem.Drag, which reach handlers as Unity's input
 * module would (each event goes to the nearest object up the hierarchy that handles it).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int pointerId { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    /// <summary>Base of the UI components: a MonoBehaviour that knows whether it is active.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The scene's enabled event system, if it has one.</summary>
        public static EventSystem current { get; set; }

        protected virtual void OnEnable() { current = this; }

        /// <summary>False: there is no raycasting, so touches fed through Input never land on UI.</summary>
        public bool IsPointerOverGameObject() { return false; }

        /// <summary>Stand-in feed: a tap on target (pointer down, up and click), as a finger on the screen gives.</summary>
        public static bool Click(GameObject target)
        {
            if (!Reachable(target)) return false;
            var data = NewData(target, ScreenPoint(target));
            var press = ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d));
            var clickHandler = GetEventHandler<IPointerClickHandler>(target);
            if (press == null) press = clickHandler;
            data.pointerPress = press;
            Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp(d));
            if (press != null && press == clickHandler)
                Execute<IPointerClickHandler>(press, data, (h, d) => h.OnPointerClick(d));
            return press != null;
        }

        /// <summary>Stand-in feed: a finger put down on target at screen point from, moved to to in steps moves,
        /// then lifted: pointer down, begin drag, steps drags, pointer up, end drag.</summary>
        public static bool Drag(GameObject target, Vector2 from, Vector2 to, int steps)
        {
            if (!Reachable(target)) return false;
            if (steps < 1) steps = 1;
            var data = NewData(target, from);
            var press = ExecuteHierarchy<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d));
            data.pointerPress = press ?? GetEventHandler<IPointerClickHandler>(target);
            var drag = GetEventHandler<IDragHandler>(target);
            data.pointerDrag = drag;
            var step = (to - from) / steps;
            for (int i = 1; i <= steps; i++)
            {
                if (!target) break;
                data.delta = step;
                data.position = from + step * i;
                if (i == 1)
                {
                    data.dragging = true;
                    Execute<IBeginDragHandler>(drag, data, (h, d) => h.OnBeginDrag(d));
                }
                Execute<IDragHandler>(drag, data, (h, d) => h.OnDrag(d));
            }
            data.delta = Vector2.zero;
            Execute<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
            Execute<IEndDragHandler>(drag, data, (h, d) => h.OnEndDrag(d));
            data.dragging = false;
            return drag != null;
        }

        static bool Reachable(GameObject target)
        {
            if (!target || !target.activeInHierarchy) return false;
            // A finger passes through graphics that are no raycast target.
            var graphics = target.GetComponents<UnityEngine.UI.Graphic>();
            if (graphics.Length > 0 && graphics.All(g => !g.raycastTarget)) return false;
            for (var t = target.transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.blocksRaycasts) return false;
            }
            return true;
        }

        static PointerEventData NewData(GameObject target, Vector2 position)
        {
            return new PointerEventData(current)
            {
                position = position, pressPosition = position, button = PointerEventData.InputButton.Left, pointerId = 0
            };
        }

        static Vector2 ScreenPoint(GameObject target)
        {
            var p = target.transform.position;
            return new Vector2(p.x, p.y);
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (!go) return list;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!(c is T handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                list.Add(handler);
            }
            return list;
        }

        static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (var t = go ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
        {
            foreach (var h in Handlers<T>(go)) call(h, data);
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
        {
            var handler = GetEventHandler<T>(go);
            Execute(handler, data, call);
            return handler;
        }
    }
}
