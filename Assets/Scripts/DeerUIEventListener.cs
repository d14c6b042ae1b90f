/*
 * Turns pointer and drag events on a UI object into touch-begin, moving, will-move, single-click
 * and touch-end events, tracking positions in canvas reference units. OnPointerDown stores the
 * event data, which marks a touch as live. The drag handlers and OnPointerUp ignore calls once
 * that data is cleared, and OnPointerUp chooses between a click and a touch end from the total
 * movement. Each event can be forwarded to the nearest ancestor listener, and the object can
 * follow the finger with an offset through DOTween.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;


/*
 * 负责处理事件
 * */
public partial class DeerUIEventListener : MonoBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerUpHandler,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    ICanvasRaycastFilter
{

    [Tooltip("是否响应Touch事件")]
    public bool TouchEnabled = true;

    [Tooltip("是否使用自动跟随移动功能")]
    public bool AutoMoveFollowTouch = false;

    [Tooltip("自动跟随移动时的偏移量")]
    public Vector2 TouchOffsetPos = new Vector2(-20f, 20f);
    [Tooltip("开始触摸时，物体移动到偏移量位置使用的时间")]
    public float OffsetPosAniMoveTime = 0.1f;

    /// <summary>
    /// Forwarded calls go through the parent's own handlers, so the parent's TouchEnabled and
    /// live-touch checks still apply.
    /// </summary>
    [Tooltip("是否自动往父节点上传递Touch事件")]
    public bool IsRaycastToParentEvent = false;

    /// <summary>
    /// All Pixel fields are screen positions or deltas multiplied by mPixelSize, i.e. canvas
    /// reference units.
    /// </summary>
    [HideInInspector]
    public Vector2 PixelTouchBeginPos = Vector2.zero;
    [HideInInspector]
    public Vector2 PixelLastTouchPos = Vector2.zero;
    [HideInInspector]
    public Vector2 PixelOffsetPos = Vector2.zero;
    /// <summary>
    /// PixelTotalOffsetPos is not cleared on a new touch; it is recomputed on the next drag or
    /// release.
    /// </summary>
    [HideInInspector]
    public Vector2 PixelTotalOffsetPos = Vector2.zero;


    private GameObject mThisGo;
    private PointerEventData mPointerEventData;
    private bool mIsDrag = false;
    private bool mIsClick;
    private float mPixelSize;
    private DeerUIEventListener mParentEvent;

    void Start()
    {
        mThisGo = gameObject;
        mPixelSize = DeerCSUtils.GetPixelSizeAdjustment();
        // The search starts at the parent, so this object's own listener is never found; the
        // object must have a parent transform.
        mParentEvent = gameObject.transform.parent.GetComponentInParent<DeerUIEventListener>();
    }

    /*
     * 在屏幕上获取世界Touch点位置
     * */
    public Vector3 GetTouchWorldPos(PointerEventData data)
    {
        Vector2 newTouchPos = data.position;
        // TouchOffsetPos is in screen pixels, so the default (-20, 20) places the object up and to
        // the left of the finger.
        newTouchPos += TouchOffsetPos;

        Vector3 touchWorldPos;
        touchWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(newTouchPos.x, newTouchPos.y, 0));
        // Keeps the object's own depth so only x and y follow the touch.
        touchWorldPos.z = mThisGo.transform.position.z;
        return touchWorldPos;
    }

    /*
     * 开始触摸时，改变物体到偏移量位置
     * */
    private void _TouchBeginMoveAni(PointerEventData data)
    {
        // Any running tween on the transform is stopped first, so repeated touches do not stack
        // moves.
        mThisGo.transform.DOKill();
        mThisGo.transform.DOMove(GetTouchWorldPos(data), OffsetPosAniMoveTime);
    }

    /*
     * 跟随移动Touch位置
     * */
    private void _AutoMoveFollowTouch(PointerEventData data)
    {
        mThisGo.transform.position = GetTouchWorldPos(data);
    }

    /*
     * 设置按钮点击事件
     * */
    public event DeerUIEventListener.EventParams OnTouchBegin;
    public event DeerUIEventListener.EventParams OnTouchEnd;
    public event DeerUIEventListener.EventParams OnMoving;
    public event DeerUIEventListener.EventParams OnWillMoveTo;
    public event DeerUIEventListener.EventParams OnSingleClick;

    // ---------------- 针对自定义的事件派发 ------------------------------
    public void OnPointerClick(PointerEventData data)
    {

    }

    public void OnPointerDown(PointerEventData data)
    {
        if (!GetTouchEnabled())
        {
            return;
        }

        mPointerEventData = data;
        // Begin, last and offset positions are reset for each new touch.
        PixelTouchBeginPos = data.position * mPixelSize;
        PixelLastTouchPos = PixelTouchBeginPos;
        PixelOffsetPos = Vector2.zero;

        if (AutoMoveFollowTouch)
        {
            _TouchBeginMoveAni(data);
        }

        if (OnTouchBegin != null)
        {
            OnTouchBegin(mThisGo, data);
        }

        if (IsRaycastToParentEvent && mParentEvent != null)
        {
            mParentEvent.OnPointerDown(data);
        }
    }

    public void OnPointerUp(PointerEventData data)
    {
        if (!GetTouchEnabled() || IsEndThisTouch())
        {
            return;
        }

        // data.delta is the movement since the previous event, scaled like the positions.
        PixelOffsetPos = data.delta * mPixelSize;
        PixelLastTouchPos = data.position * mPixelSize;
        PixelTotalOffsetPos = PixelLastTouchPos - PixelTouchBeginPos;

        if (AutoMoveFollowTouch)
        {
            _AutoMoveFollowTouch(data);
        }


        // Begin (100, 100) and end (115, 90) give an offset of (15, -10), within 20 on both axes,
        // so this is a click. Ending at (130, 100) exceeds 20 on x and raises OnTouchEnd instead.
        if (IsClickWithMovingThing())
        {
            mIsDrag = false;
            mIsClick = true;
            if (OnSingleClick != null)
            {
                OnSingleClick(mThisGo, data);
            }
        } else {
            if (OnTouchEnd != null)
            {
                OnTouchEnd(mThisGo, data);
            }
        }

        if (IsRaycastToParentEvent && mParentEvent != null)
        {
            mParentEvent.OnPointerUp(data);
        }

        // Clearing the event data ends the touch, so later drag or up calls for it are ignored. As
        // a result, mIsClick is true only while the click handlers and parent forwarding run.
        mPointerEventData = null;
        mIsClick = false;
        mIsDrag = false;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        if (!GetTouchEnabled() || IsEndThisTouch())
        {
            return;
        }

        PixelOffsetPos = data.delta * mPixelSize;
        if (OnWillMoveTo != null)
        {
            OnWillMoveTo(mThisGo, data);
        }

        if (IsRaycastToParentEvent && mParentEvent != null)
        {
            mParentEvent.OnBeginDrag(data);
        }

        mPointerEventData = data;
        // mIsDrag tells EndThisTouch to send an end-drag before the release.
        mIsDrag = true;
        mIsClick = false;
    }

    public void OnDrag(PointerEventData data)
    {
        if (!GetTouchEnabled() || IsEndThisTouch())
        {
            return;
        }

        mPointerEventData = data;

        PixelOffsetPos = data.delta * mPixelSize;
        PixelLastTouchPos = data.position * mPixelSize;
        PixelTotalOffsetPos = PixelLastTouchPos - PixelTouchBeginPos;

        if (AutoMoveFollowTouch)
        {
            _AutoMoveFollowTouch(data);
        }

        if (OnMoving != null)
        {
            OnMoving(mThisGo, data);
        }

        if (IsRaycastToParentEvent && mParentEvent != null)
        {
            mParentEvent.OnDrag(data);
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (!GetTouchEnabled() || IsEndThisTouch())
        {
            return;
        }

        if (IsRaycastToParentEvent && mParentEvent != null)
        {
            mParentEvent.OnEndDrag(data);
        }

        mIsDrag = false;
    }

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        // While touch is off, raycasts skip the object, so events reach whatever lies behind it.
        return TouchEnabled;
    }

    public void EndThisTouch()
    {
        // Replays the stored event data as an end-drag and a release, so listeners still get their
        // final events when a touch is cut short.
        if (mPointerEventData != null)
        {
            if (mIsDrag)
            {
                OnEndDrag(mPointerEventData);
            }

            OnPointerUp(mPointerEventData);
        }
    }

    bool IsEndThisTouch()
    {
        return mPointerEventData == null;
    }

    public void SetTouchEnabled(bool enabled)
    {
        if (!enabled)
        {
            // The touch is ended before the flag changes, because the handlers return early once
            // TouchEnabled is false.
            EndThisTouch();
        }

        this.TouchEnabled = enabled;
    }

    public bool GetTouchEnabled()
    {
        return TouchEnabled;
    }

    public bool GetIsClick()
    {
        return mIsClick;
    }

    // ------------------------------移动判断-----------------------------------

    public bool IsDragOutLeft(float minDistance = 20f)
    {
        // Distances are in canvas reference units and must exceed minDistance strictly, so a
        // movement of exactly 20 does not count.
        if (PixelTotalOffsetPos.x < -minDistance)
        {
            return true;
        }

        return false;
    }

    public bool IsDragOutRight(float minDistance = 20f)
    {
        if (PixelTotalOffsetPos.x > minDistance)
        {
            return true;
        }

        return false;
    }

    public bool IsDragOutUp(float minDistance = 20f)
    {
        if (PixelTotalOffsetPos.y > minDistance)
        {
            return true;
        }

        return false;
    }

    public bool IsDragOutDown(float minDistance = 20f)
    {
        if (PixelTotalOffsetPos.y < -minDistance)
        {
            return true;
        }

        return false;
    }

    /*
    * 用来判断一次Click有没有Touch过多
    * */
    public bool IsClickWithMovingThing()
    {
        // True when the total movement stays within 20 units in every direction.
        return !IsDragOutLeft() && !IsDragOutRight() && !IsDragOutDown() && !IsDragOutUp();
    }
}
