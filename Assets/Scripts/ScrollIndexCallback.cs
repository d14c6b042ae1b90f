/*
 * Names its GameObject after a scroll cell index and passes the index and the object to any
 * listener.
 */
using System;
using UnityEngine;

public class ScrollIndexCallback : MonoBehaviour
{
    public Action<int, GameObject> scrollCellIndex;

    void ScrollCellIndex(int idx)
    {
        gameObject.name = "Cell " + idx.ToString();
        scrollCellIndex?.Invoke(idx, gameObject);
    }
}
