/*
 * Splits one drag on a vertical list nested inside a horizontal pager so that only one of them
 * moves. Begin and end events are passed to both the parent PageScrollRect and its ScrollRect, so
 * the pager records where the drag started and can snap afterward. While dragging, the angle of
 * the first delta picks a direction, and moveDirection holds that choice until OnEndDrag clears it.
 * The chosen scroller gets the delta with the other axis set to zero, and the other scroller is
 * disabled. A floating icon is hidden when a drag starts and shown again 0.65 seconds after it
 * ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NestedScrollRectForPage : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public PageScrollRect anotherScrollRect;
    private ScrollRect thisScrollRect;
    /// <summary>
    /// 0 means no direction has been chosen in this gesture, 2 means the pager owns it and 1 means
    /// this list owns it; once it is set, the other branch is refused until OnEndDrag.
    /// </summary>
    private int moveDirection; //记录滑动方向
    /// <summary>
    /// Vector2.Angle against up is between 0 and 180 degrees, and deltas strictly between angelMin
    /// and angelMax count as horizontal; with 45 and 135, a delta of (10, 2) is about 79 degrees
    /// and goes to the pager.
    /// </summary>
    [Tooltip("向上滑动时触发横向的角度")]
    [SerializeField]
    public float angelMin;
    [Tooltip("向下滑动时触发横向的角度")]
    [SerializeField]
    public float angelMax;

    private void Awake()
    {
        thisScrollRect = GetComponent<ScrollRect>();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Until the parent pager is set, every drag branch below is skipped and only the floating icon
    /// reacts.
    /// </summary>
    public void Init(PageScrollRect parentScroll)
    {
        anotherScrollRect = parentScroll;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        // A drag that starts within 0.65 s of the last one ending cancels the pending re-show, so
        // the icon stays hidden.
        CancelInvoke("DelayShowFloatingIcon");
        ColorMyWorld.ImageListSceneManager.Instance.ShowOrHideFloatingIcon(false);
        if (anotherScrollRect != null)
        {
            anotherScrollRect.rect.OnBeginDrag(eventData);
            anotherScrollRect.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (anotherScrollRect != null)
        {
            //通过向量夹角计算此次的滑动方向
            float angle = Vector2.Angle(eventData.delta, Vector2.up);
            if (angle > angelMin && angle < angelMax)
            {
                if (moveDirection != 1)
                {
                    moveDirection = 2;
                    // Disabling this ScrollRect stops it from scrolling the list vertically while
                    // the pager owns the gesture.
                    thisScrollRect.enabled = false;
                    anotherScrollRect.enabled = true;
                    eventData.delta = new Vector2(eventData.delta.x, 0);
                    anotherScrollRect.rect.OnDrag(eventData);
                    return;
                }
            }
            else
            {
                if (moveDirection != 2)
                {
                    moveDirection = 1;
                    anotherScrollRect.enabled = false;
                    thisScrollRect.enabled = true;
                    eventData.delta = new Vector2(0, eventData.delta.y);
                    thisScrollRect.OnDrag(eventData);
                }
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        moveDirection = 0;
        Invoke("DelayShowFloatingIcon", 0.65f);
        if (anotherScrollRect != null)
        {
            anotherScrollRect.rect.OnEndDrag(eventData);
            anotherScrollRect.OnEndDrag(eventData);
            // Both scrollers are enabled again so the next gesture can choose either direction.
            anotherScrollRect.enabled = true;
            thisScrollRect.enabled = true;
        }
    }

    void DelayShowFloatingIcon()
    {
        ColorMyWorld.ImageListSceneManager.Instance.ShowOrHideFloatingIcon(true);
    }
}
