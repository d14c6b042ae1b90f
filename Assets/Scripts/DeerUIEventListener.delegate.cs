/*
 * Declares the handler signature shared by DeerUIEventListener's touch events.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public partial class DeerUIEventListener : MonoBehaviour
{
    public delegate void EventParams(GameObject go, PointerEventData data);
}
