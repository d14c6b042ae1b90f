using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>A scroll list that tells its owner, through moveCallBack, each time the player drags it.</summary>
public class NestedScrollRectForMove : MonoBehaviour, IDragHandler
{
    public System.Action moveCallBack;

    public void OnDrag(PointerEventData eventData)
    {
        if (moveCallBack != null)
            moveCallBack();
    }
}
