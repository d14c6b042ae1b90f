/*
 * Lets the player drag a stack of scene layers sideways, moving each layer by a smaller share of
 * the motion to give parallax. Awake reads the first layer's BoxCollider2D to work out left and
 * right limits and hooks that layer's touch events. Dragging moves all layers at once, releasing
 * starts a momentum tween, and Update checks every frame whether the main layer has passed a
 * limit, either clamping it or tweening it back. The public Show methods and
 * PlayRightToEnterDoorAni reuse the same move routine for scripted pans, and starting momentum or
 * springback kills every running layer tween.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 场景滑动，控制场景的左右滑动
/// 
/// </summary>
public class SceneScroll : MonoBehaviour
{
    #region 配置参数

    [Tooltip("场景中滑动的层级的列表，请按照从前到后的顺序添加")]
    public List<GameObject> SceneLayerList = new List<GameObject>();

    [Range(0.5f, 0.1f)]
    [Tooltip("场景层移动速度递减的系数，最大为1.0，依次递减")]
    public float LayerMoveDecreaseRatio = 0.1f;

    [Tooltip("场景层的最大宽度，用于判断左右边界使用，可以使用DeerTools/Attach Collider添加大致的，然后手动调节")]
    public float SceneScrollWidth;

    [Tooltip("场景回弹的像素宽度")]
    public float SpringbackWidth = 40;

    [Tooltip("默认的初始化的定位的GameObject")]
    public GameObject DefaultInitPosGo;

    #endregion

    #region 内部变量

    private GameObject mMainSceneLayerGo;  //控制场景中需要管理的GameObject对象
    private DeerUIEventListener mMainSceneUIEvent; //控制的移动的场景中的UI事件的修改器

    private float mLeftBorderX; //左边，场景层级移动的边界值
    private float mRightBorderX; //右边，场景层级移动的边界值
    private float mScreenWidth;  //屏幕宽度

    private bool mIsMomentumAni;  //惯性移动的动画 
    private bool mIsSpringbackAni;    //回弹效果的动画

    #endregion

    #region 自动移动相关

    public delegate void AutoMoveEndCallback();

    #endregion

    #region 自定义函数

    private void Awake()
    {
        // Without a first layer, or without its collider, setup stops early and no input is
        // hooked.
        if (SceneLayerList.Count == 0)
        {
            Debug.LogError("场景层级列表为空，请至少选择一个层级");
            return;
        }

        mMainSceneLayerGo = SceneLayerList[0];
        BoxCollider2D sceneChildCollider = mMainSceneLayerGo.GetComponent<BoxCollider2D>();

        if (sceneChildCollider == null)
        {
            Debug.LogError("没有在主层级中找到BoxCollider2D组件，请查看是否添加");
            return;
        }

        // The inspector value is overwritten by the collider width, so the collider is what
        // actually sets the scroll range.
        SceneScrollWidth = sceneChildCollider.size.x;

        mScreenWidth = Screen.width * DeerCSUtils.GetPixelSizeAdjustment();   
        // Example: collider width 2000, offset 0 and an adjusted screen width of 1000 give a left
        // limit of 500 and a right limit of -500.
        mLeftBorderX = SceneScrollWidth * 0.5f - mScreenWidth * 0.5f - sceneChildCollider.offset.x;
        mRightBorderX = mScreenWidth * 0.5f - SceneScrollWidth * 0.5f - sceneChildCollider.offset.x;

        mMainSceneUIEvent = mMainSceneLayerGo.GetComponent<DeerUIEventListener>();
        if (mMainSceneUIEvent == null)
        {
            // The listener is added when absent, so the main layer always gets touch events.
            mMainSceneUIEvent = mMainSceneLayerGo.AddComponent<DeerUIEventListener>();
        }

        mMainSceneUIEvent.OnTouchBegin += MainSceneLayerOnTouchBegin;
        mMainSceneUIEvent.OnMoving += MainSceneLayerOnMoving;
        mMainSceneUIEvent.OnTouchEnd += MainSceneLayerOnTouchEnd;
    }

	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	    CheckLeftAndRightBorder();
	}

    void OnDestroy()
    {
        mMainSceneUIEvent.OnTouchBegin -= MainSceneLayerOnTouchBegin;
        mMainSceneUIEvent.OnMoving -= MainSceneLayerOnMoving;
        mMainSceneUIEvent.OnTouchEnd -= MainSceneLayerOnTouchEnd;
    }

    /// <summary>
    /// 检查场景层级左右边界处理
    /// </summary>
    /// <returns></returns>
    private bool CheckLeftAndRightBorder()
    {
        // While a springback tween runs, no clamp is applied, so the layer can travel back inside
        // freely.
        if (mIsSpringbackAni)
        {
            return true;
        }

        float posX = mMainSceneLayerGo.transform.localPosition.x;

        // Past an edge, the layer snaps to the limit during a drag, but bounces back when it is
        // still moving under momentum.
        if (posX >= mLeftBorderX)
        {
            if (mIsMomentumAni)
            {
                //左边界的回弹
                PlaySpringbackAni(GetSpringbackMovePos());
            }
            else
            {
                mMainSceneLayerGo.transform.localPosition = new Vector3(mLeftBorderX, 0, 0);
            }
            return false;
        }
        else if (posX <= mRightBorderX)
        {
            if (mIsMomentumAni)
            {
                //右边界的回弹
                PlaySpringbackAni(GetSpringbackMovePos());
            }
            else
            {
                mMainSceneLayerGo.transform.localPosition = new Vector3(mRightBorderX, 0, 0);
            }
            return false;
        }
        return true;
    }

    #region 事件处理

    private void MainSceneLayerOnTouchBegin(GameObject go, UnityEngine.EventSystems.PointerEventData data)
    {
        // A new touch kills both kinds of tween so the finger takes over from any running
        // animation.
        StopMomentumAni();
        StopSpringbackAni();
    }

    private void MainSceneLayerOnMoving(GameObject go, UnityEngine.EventSystems.PointerEventData data)
    {
        // Each move event adds the drag offset to the current positions with zero time, so the
        // layers follow the finger at once.
        PlayAllSceneAutoMoveAni(new Vector3(mMainSceneUIEvent.PixelOffsetPos.x, 0, 0), 0, true);
    }

    private void MainSceneLayerOnTouchEnd(GameObject go, UnityEngine.EventSystems.PointerEventData data)
    {
        // The last drag offset on release sets the strength of the momentum.
        PlayMomentumAni(mMainSceneUIEvent.PixelOffsetPos);
    }

    #endregion

    #region 所有场景层级的定制动画

    /// <summary>
    /// 所有场景自动移动的动画，场景层级按照差距，前到后的速度减少
    /// </summary>
    /// <param name="toPos">要移动到的位置</param>
    /// <param name="moveTime">移动的时间，是在duration之前延迟的时间</param>
    /// <param name="isLinerAni">是直接按照当前速度移动吗？</param>
    /// <param name="isAddCurrentPos">是在当前位置添加toPos吗？</param>
    /// <param name="callback">移动完成后回调函数</param>
    private void PlayAllSceneAutoMoveAni(Vector3 toPos, float moveTime, bool isAddCurrentPos, bool isLinerAni = false, AutoMoveEndCallback callback = null)
    {
        // With a duration, the callback fires after that interval; with zero time, it runs before
        // any layer moves.
        if (callback != null)
        {
            if (moveTime > 0)
            {
                Sequence s = DOTween.Sequence();
                s.AppendInterval(moveTime);
                s.AppendCallback(() => callback());
            }
            else
            {
                callback();
            }
        }

        for (int i = 0; i < SceneLayerList.Count; i++)
        {
            GameObject go = SceneLayerList[i];
            Vector3 layerPos = Vector3.zero;
            if (isAddCurrentPos)
            {
                layerPos = go.transform.localPosition;
            }

            // With a ratio of 0.1, layer 0 gets 1.0, layer 1 gets 0.9, and layer 5 onward is held
            // at 0.5.
            float decRatio = 1 - LayerMoveDecreaseRatio * i;
            if (decRatio <= 0.5f)
            {
                decRatio = 0.5f;
            }

            // Each layer moves by its share of toPos, from its own position when adding to it.
            layerPos += toPos * decRatio;

            if (moveTime > 0)
            {
                if (!isLinerAni)
                {
                    go.transform.DOLocalMove(layerPos, moveTime).SetEase(Ease.OutQuint);
                }
                else
                {
                    go.transform.DOLocalMove(layerPos, moveTime).SetEase(Ease.Linear);
                }
            }
            else
            {
                go.transform.localPosition = layerPos;
            }
        }
    }
    #endregion

    #region 惯性动画
    /// <summary>
    /// 惯性移动的动画
    /// </summary>
    /// <param name="changePos">变化的值</param>
    private void PlayMomentumAni(Vector2 changePos)
    {
        // A zero x means the main layer is still inside both springback targets.
        Vector2 springbackMovePos = GetSpringbackMovePos();
        if (springbackMovePos.x == 0)
        {
            mIsMomentumAni = true;
            // Example: a release offset of 50 moves the layers 200 further over 0.5 seconds.
            Vector3 movePos = new Vector3(changePos.x * 4, 0, 0);
            float moveTime = Mathf.Abs(changePos.x) * 0.01f; //根据拖动的速度获取惯性移动的时间,该值是根据效果，预先设定的值
            PlayAllSceneAutoMoveAni(movePos, moveTime, true);
        }
        else
        {
            //已经越界了，播放回弹效果
            PlaySpringbackAni(springbackMovePos);
        }
    }

    private void StopMomentumAni()
    {
        mIsMomentumAni = false;
        for (int i = 0; i < SceneLayerList.Count; i++)
        {
            SceneLayerList[i].transform.DOKill();
        }
    }
    #endregion

    #region 回弹动画

    /// <summary>
    /// 获取移动到最后的位置，区分左右边界
    /// </summary>
    /// <returns></returns>
    private Vector2 GetSpringbackMovePos()
    {
        Vector3 movePos = Vector3.zero;

        float posX = mMainSceneLayerGo.transform.localPosition.x;
        // With limits 500 and -500 and a springback width of 40, the targets are 460 and -460.
        // When both tests pass, the right target wins.
        if (posX >= mLeftBorderX - SpringbackWidth)
        {
            movePos = new Vector3(mLeftBorderX - SpringbackWidth, 0, 0);
        }
        if (posX <= mRightBorderX + SpringbackWidth)
        {
            movePos = new Vector3(mRightBorderX + SpringbackWidth, 0, 0);
        }

        return movePos;
    }

    private void PlaySpringbackAni(Vector2 movePos)
    {
        // A zero target means no bounce is needed.
        if (movePos.x != 0)
        {
            mIsSpringbackAni = true;
            float moveTime = 0.5f;  //根据效果，预先设定的值
            // Momentum tweens are killed first so they do not fight the springback tween.
            StopMomentumAni();
            PlayAllSceneAutoMoveAni(movePos, moveTime, false);
        }
    }

    /// <summary>
    /// 回弹动画停止
    /// </summary>
    private void StopSpringbackAni()
    {
        mIsSpringbackAni = false;
        for (int i = 0; i < SceneLayerList.Count; i++)
        {
            SceneLayerList[i].transform.DOKill();
        }
    }

    /// <summary>
    /// 获取将要移动到的位置，检测是否在边界值之外，并进行适当的修改
    /// </summary>
    private float GetWillMovePosX(float moveX)
    {
        // Keeps a requested x within the springback targets, for example 700 becomes 460 and -900
        // becomes -460.
        if (moveX >= mLeftBorderX - SpringbackWidth)
        {
            moveX = mLeftBorderX - SpringbackWidth;
        }
        else if (moveX <= mRightBorderX + SpringbackWidth)
        {
            moveX = mRightBorderX + SpringbackWidth;
        }

        return moveX;
    }

    #endregion

    #region  开放接口

    /// <summary>
    /// 显示最左边的位置
    /// </summary>
    /// <param name="moveTime">移动的时间</param>
    /// <param name="callback">动画结束的回调</param>
    public void ShowMapLeftPos(float moveTime = 0, AutoMoveEndCallback callback = null)
    {
        // Moves to the exact limit over a linear tween.
        PlayAllSceneAutoMoveAni(new Vector3(mLeftBorderX, 0,0), moveTime, false, true, callback);
    }

    /// <summary>
    /// 显示最右边的位置
    /// </summary>
    /// <param name="moveTime">移动的时间</param>
    /// <param name="callback">动画结束的回调</param>
    public void ShowMapRightPos(float moveTime = 0, AutoMoveEndCallback callback = null)
    {
        PlayAllSceneAutoMoveAni(new Vector3(mRightBorderX, 0, 0), moveTime, false, true, callback);
    }

    /// <summary>
    /// 显示门口的位置，系统默认的初始化的位置
    /// </summary>
    /// <param name="moveTime">移动的时间</param>
    /// <param name="callback">动画结束的回调</param>
    public void ShowEnterDoorPos(float moveTime = 0, AutoMoveEndCallback callback = null)
    {
        ShowGameObjectToScreenCenter(DefaultInitPosGo, moveTime, false, callback);
    }

    /// <summary>
    /// 显示到目标位置，目标设置为例屏幕中心尽量合适的位置——内部品调用：PlayAllSceneAutoMoveAni 方法实现
    /// </summary>
    /// <param name="go"></param>
    /// <param name="moveTime"></param>
    /// <param name="isAddCurrentPos"></param>
    public void ShowGameObjectToScreenCenter(GameObject go, float moveTime = 0, bool isAddCurrentPos = false, AutoMoveEndCallback callback = null)
    {
        if (go == null)
        {
            return;
        }
        // The object's x is negated so that the object lands where the layer origin was.
        float posX = -go.transform.localPosition.x;
        posX = GetWillMovePosX(posX);

        PlayAllSceneAutoMoveAni(new Vector3(posX, 0, 0), moveTime, isAddCurrentPos, true, callback);
    }

    /// <summary>
    /// 根据延迟时间播放从右边移动到进门位置的动画
    /// </summary>
    /// <param name="delayTime">延长的时间</param>
    /// <param name="callback">执行完毕后的回调</param>
    public void PlayRightToEnterDoorAni(float delayTime = 1, AutoMoveEndCallback callback = null)
    {
        // Jumps to the right limit at once, pans to the left limit over 2 seconds after delayTime,
        // then waits 2.1 seconds and moves to the door over 1 second before calling back.
        ShowMapRightPos();
        Sequence s = DOTween.Sequence();
        s.AppendInterval(delayTime);
        s.AppendCallback(delegate()
        {
            ShowMapLeftPos(2.0f);
        });
        s.AppendInterval(2.1f);
        s.AppendCallback(delegate()
        {
            ShowEnterDoorPos(1.0f, callback);
        });
    }

    #endregion
    #endregion

}
