/*
 * Relays pointer clicks, presses, releases and drag phases on a UI object to delegate fields,
 * passing only the object itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIEventListener : MonoBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler
{
    public delegate void UIEvent(GameObject go);

    /// <summary>
    /// These are plain delegate fields, not events. Assigning with = replaces every earlier
    /// handler, and outside code can invoke or clear them.
    /// </summary>
    public UIEvent OnClick;
    public UIEvent OnClickDown;
    public UIEvent OnClickUp;
    public UIEvent OnDragBegin;
    public UIEvent Drag;
    public UIEvent OnDragEnd;

    /*
     * 直接将Click函数添加到需要响应的go里
     * */
    static public UIEventListener Get(GameObject go)
    {
        // Reuses the listener already on the object, so a second Get call does not add a duplicate
        // component.
        UIEventListener listener = go.transform.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A handler left null is simply skipped.
        if (OnClick != null)
        {
            OnClick(gameObject);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnClickDown != null)
        {
            OnClickDown(gameObject);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnClickUp != null)
        {
            OnClickUp(gameObject);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (OnDragBegin != null)
        {
            OnDragBegin(gameObject);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Drag != null)
        {
            Drag(gameObject);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (OnDragEnd != null)
        {
            OnDragEnd(gameObject);
        }
    }
}
