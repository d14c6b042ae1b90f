/*
 * Links one paint area's GameObject, number label, mosaic and collider to its saved entry. Click
 * hides the area, records a finish order in the parent's TextureMsg and returns that colour
 * group's progress. TextureMsg and SubTextureMsg hold the JSON data, in which a FinishIndex of -1
 * marks an area not yet done.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// 部件块
/// 为特定图块中的色块，整体由很多色块组成
/// </summary>
[Serializable]
public class PartController
{
    public GameObject gameObject;

    /// <summary>
    /// 数字
    /// </summary>
    public RectTransform num;

    /// <summary>
    /// 打码
    /// </summary>
    public RectTransform mosaic;

    /// <summary>
    /// 碰撞
    /// </summary>
    public PolygonCollider2D polygonCol;

    public CanvasController root;

    /// <summary>
    /// Compared with the label's width in world units.
    /// </summary>
    const float NUM_SHOW_THRESHOLD = 0.2f;

    private bool m_inited = false;

    public SubTextureMsg subTextureMsg;

    public void Init(SubTextureMsg subTextureMsg)
    {
        this.subTextureMsg = subTextureMsg;
        ResetState();
        m_inited = true;
    }

    /// <summary>
    /// 显示色号
    /// </summary>
    public void ShowNum()
    {
        if (!m_inited)
        {
            return;
        }
        // Example: lossyScale.x 0.002 times width 120 is 0.24, over 0.2, so the label shows; at
        // 0.001 it is 0.12 and hidden. Finished areas never show one.
        num.gameObject.SetActive(subTextureMsg.FinishIndex < 0 && num.transform.lossyScale.x * num.sizeDelta.x > NUM_SHOW_THRESHOLD);
    }


    /// <summary>
    /// 染色部分开启碰撞和
    /// </summary>
    /// <param name="show"></param>
    public void SetActive(bool show)
    {
        if (!m_inited)
        {
            return;
        }
        // A finished area can never be opened again.
        bool isActive = subTextureMsg.FinishIndex < 0 && show;
        mosaic.gameObject.SetActive(isActive);
        polygonCol.enabled = isActive;
    }

    /// <summary>
    /// 获取可染色状态
    /// </summary>
    public bool GetActive()
    {
        // Tappable only while unfinished, active in the hierarchy and with its collider on.
        return subTextureMsg.FinishIndex < 0 && gameObject.activeInHierarchy && polygonCol.enabled;
    }

    /// <summary>
    /// 点击触发的涂色行为
    /// </summary>
    /// <param name="showIndex">绽放序号</param>
    /// <param name="progress">进度</param>
    public void Click(out int showIndex, out float progress)
    {
        // The part is recorded before progress is read, so the returned 0–1 value already counts
        // this area.
        SetFinish();
        root.MTextureMsg.SetFinish(subTextureMsg);
        showIndex = subTextureMsg.ShowNum;
        progress = root.MTextureMsg.GetProcessOfGroup(subTextureMsg.GroupId);
    }

    /// <summary>
    /// 手动设置完成
    /// Canvas中的根据保存的数据刷新，result只允许递增
    /// </summary>
    public void SetFinish()
    {
        gameObject.SetActive(false);
    }


    #region State Manage
    public void ResetState()
    {
        // Called from Init before m_inited is set, so there SetActive returns early;
        // CanvasController closes the part just after.
        gameObject.SetActive(true);
        SetActive(false);
    }
    #endregion

}

/// <summary>
/// Json数据
/// </summary>
[UnityEngine.SerializeField]
public class TextureMsg
{
    public string Name;
    public System.Collections.Generic.List<SubTextureMsg> SubTextures;

    public void SetShowNum()
    {
    }

    /// <summary>
    /// Fraction of finished areas, for example 3 of 12 gives 0.25; an empty or null list gives 0.
    /// </summary>
    public float GetProcess()
    {
        if (SubTextures == null || SubTextures.Count == 0)
        {
            return 0;
        }
        var finished = SubTextures.FindAll(s => s.FinishIndex > -1);
        if (finished.Count != SubTextures.Count)
        {
            return (float)finished.Count / SubTextures.Count;
        }
        return 1;
    }

    public float GetProcessOfGroup(int groupId)
    {
        if (SubTextures == null || SubTextures.Count == 0)
        {
            return 0;
        }
        // Same fraction, counted only within groupId; a group with no areas gives 0.
        var groupAll = SubTextures.FindAll(s => s.GroupId == groupId);
        if (groupAll.Count == 0)
        {
            return 0;
        }
        var finished = groupAll.FindAll(s => s.FinishIndex > -1);
        if (finished.Count != groupAll.Count)
        {
            return (float)finished.Count / groupAll.Count;
        }
        return 1;
    }

    /// <summary>
    /// Gives the area one more than the highest FinishIndex so far, so finishes are numbered in
    /// order: existing 0, 1 and 4 give 5, and when all are -1 the result is 0. The area is found by
    /// Name; calling again moves it to a new, higher index.
    /// </summary>
    public int SetFinish(SubTextureMsg subTextureMsg)
    {
        int result = 0;
        foreach (var s in SubTextures)
        {
            if (s.FinishIndex >= result)
            {
                result = s.FinishIndex + 1;
            }
        }
        SubTextures.Find(s => s.Name == subTextureMsg.Name).FinishIndex = result;
        return result;
    }

    public void ResetState()
    {
        foreach (var s in SubTextures)
        {
            // -1 marks every area as unfinished.
            s.FinishIndex = -1;
        }
    }
}

[UnityEngine.SerializeField]
public class SubTextureMsg
{
    public string Name;
    //选色组ID
    public int GroupId;
    //绽放序号
    public int ShowNum;
    //完成序号
    public int FinishIndex;
}
