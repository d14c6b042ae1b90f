using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TORVILOR
{
    /// <summary>
    /// Pointer events of one object as C# events and a UnityEvent: Get adds the listener to the
    /// object once and returns it; Remove takes it off.
    /// </summary>
    public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerUpHandler
    {
        public Action<GameObject, PointerEventData> OnClick;
        public Action<GameObject, PointerEventData> OnPointerUp;
        public UnityEvent OnUnityClick = new UnityEvent();

        public static EventTriggerListener Get(GameObject go)
        {
            var listener = go.GetComponent<EventTriggerListener>();
            if (listener == null)
                listener = go.AddComponent<EventTriggerListener>();
            return listener;
        }

        public static void Remove(Component component)
        {
            var listener = component.GetComponent<EventTriggerListener>();
            if (listener != null)
                Destroy(listener);
        }

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
                OnClick(gameObject, eventData);
            OnUnityClick.Invoke();
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            if (OnPointerUp != null)
                OnPointerUp(gameObject, eventData);
        }
    }
}
