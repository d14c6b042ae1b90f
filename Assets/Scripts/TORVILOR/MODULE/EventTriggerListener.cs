using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TORVILOR.MODULE
{
    /// <summary>
    /// Relays the pointer events of a UI object: a click to OnClick and OnUnityClick, a release to OnUp.
    /// Get reuses the listener already on the object; Remove takes it off, with its handlers.
    /// </summary>
    public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerUpHandler
    {
        public System.Action<GameObject, PointerEventData> OnClick;
        public UnityEvent OnUnityClick = new UnityEvent();
        public System.Action<GameObject, PointerEventData> OnUp;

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
            if (listener == null)
                return;
            listener.OnClick = null;
            listener.OnUnityClick.RemoveAllListeners();
            listener.OnUp = null;
            Destroy(listener);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
                OnClick(gameObject, eventData);
            OnUnityClick.Invoke();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (OnUp != null)
                OnUp(gameObject, eventData);
        }
    }
}
