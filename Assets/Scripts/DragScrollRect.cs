/*
 * Passes drag events from this element to a parent ScrollRect so the list still scrolls when a
 * drag starts here. A pointer-up goes on to the listener of the embedded object only when it does
 * not end a drag. OnBeginDrag sets isDragged, and the next OnPointerUp clears it. m_DragEnabled
 * stops forwarding for the rest of a drag once the ScrollRect is inactive.
 */
using TORVILOR.MODULE;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler,
    IPointerUpHandler, IPointerClickHandler
{
    public ScrollRect scrollRect;
    public MoreGame.EmbededMoreGameScript embededMoreGameScript;
    private bool m_DragEnabled = true;
    private bool isDragged = false;

    private void Awake()
    {
        // A ScrollRect set in the Inspector is kept; otherwise the nearest one up the hierarchy is
        // used.
        if (scrollRect == null)
            scrollRect = GetComponentInParent<ScrollRect>();
        // Always replaces any Inspector value with the component on this same GameObject.
        embededMoreGameScript = GetComponent<MoreGame.EmbededMoreGameScript>();
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        // The pointer-up that ends a drag is swallowed once, and the flag is cleared so the next
        // plain tap passes through.
        if (isDragged)
        {
            isDragged = false;
            return;
        }
        EventTriggerListener.Get(embededMoreGameScript.gameObject).OnPointerUp(eventData);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!m_DragEnabled)
            return;
        // Once the ScrollRect is found inactive, forwarding stays off until OnBeginDrag turns it
        // back on.
        if (scrollRect && !scrollRect.isActiveAndEnabled)
        {
            m_DragEnabled = false;
            return;
        }
        if (scrollRect)
        {
            scrollRect.OnDrag(eventData);
        }
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        m_DragEnabled = true;
        isDragged = true;
        if (scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (scrollRect)
        {
            scrollRect.OnEndDrag(eventData);
        }
    }
}
