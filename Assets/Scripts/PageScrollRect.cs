/*
 * Lays out equal-size pages side by side in a horizontal ScrollRect and snaps to a whole page
 * after a drag or a call. page stores, for each index, the content x position that centres that
 * page. OnEndDrag, NextPage and FrontPage set targetHorizontal and clear isDrag, and Update then
 * eases the content there, setting isDrag again once it is within 0.1. The InitData coroutine must
 * finish before any other call because it builds page and the page objects. Callers fill pages
 * through InstantiateCallBack and learn of changes through TurnPageCallBack and DeleteCallBack.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PageScrollRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    [SerializeField] public float spacing = 100;//间距
    public GameObject itemPrefab;//预制体

    [HideInInspector]
    public ScrollRect rect;
    /// <summary>
    /// Content x for page i is -(i * (pageSize.x + spacing) + pageSize.x / 2); with width 600 and
    /// spacing 100, page 0 is -300 and page 1 is -1000.
    /// </summary>
    List<float> page;
    float targetHorizontal;
    float startBeginDragX;
    public float smooting = 10;
    /// <summary>
    /// True leaves the content where it is; false makes Update move it toward targetHorizontal.
    /// </summary>
    private bool isDrag = true;
    private int currentPageIndex;//当前页数
    private int pageCount;
    private Vector2 pageSize;

    public System.Action<int, GameObject> InstantiateCallBack;
    public System.Action EndInstantiateCallBack;
    public System.Action<int> DeleteCallBack;
    public System.Action<int> TurnPageCallBack;

    void Awake()
    {
        rect = transform.GetComponent<ScrollRect>();
    }

    void Update()
    {
        if (!isDrag)
        {
            // The lerp factor is Time.deltaTime * smooting, so at 60 fps with smooting 10 each
            // frame covers about a sixth of the remaining distance.
            rect.content.localPosition = Vector3.Lerp(rect.content.localPosition, new Vector3(targetHorizontal, rect.content.localPosition.y, 0), Time.deltaTime * smooting);

            if (Mathf.Abs(rect.content.localPosition.x - targetHorizontal) < 0.1f)
            {
                rect.content.localPosition = new Vector3(targetHorizontal, rect.content.localPosition.y, 0);
                isDrag = true;
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
        startBeginDragX = rect.content.localPosition.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        targetHorizontal = page[currentPageIndex];
        // A negative value means the content moved left and the next page is wanted; a move of
        // less than 100 either way keeps the index and snaps back to the current page.
        float moveDistance = rect.content.localPosition.x - startBeginDragX;

        if (moveDistance <= -100)
        {
            // At either end the index is kept, the content snaps back to the current page and
            // TurnPageCallBack is not raised.
            if (currentPageIndex == page.Count - 1)
            {
                return;
            }
            currentPageIndex++;
        }
        else if (moveDistance >= 100)
        {
            if (currentPageIndex == 0)
            {
                return;
            }
            currentPageIndex--;
        }
        targetHorizontal = page[currentPageIndex];
        if (TurnPageCallBack != null)
        {
            TurnPageCallBack(currentPageIndex);
        }
    }

    /// <summary>
    /// currentIndex is one-based, so the default of 1 opens page index 0. One page is created per
    /// frame, and InstantiateCallBack is invoked without a null check, so it must be set before the
    /// coroutine starts.
    /// </summary>
    public  IEnumerator  InitData(int count, int currentIndex = 1)
    {
        isDrag = true;
        currentPageIndex = currentIndex - 1;
        pageCount = count;
        page = new List<float>();
         // With these anchors and zero offsets the content stretches to the viewport height from
         // the left edge, so the height part of sizeDelta below adds nothing.
         rect.content.anchorMin= Vector2.zero;
         rect.content.anchorMax = Vector2.up;
         rect.content.offsetMax = Vector2.zero;
         rect.content.offsetMin = Vector2.zero;

        pageSize = itemPrefab.GetComponent<RectTransform>().sizeDelta;
        // Width is n page widths plus n - 1 gaps: three pages of 600 with spacing 100 give 2000.
        rect.content.sizeDelta = new Vector2(pageSize.x * pageCount + spacing *(pageCount - 1), 0);

        for (int i = 0; i < pageCount; i++)
        {
            GameObject go = Instantiate(itemPrefab, rect.content);
            go.transform.localPosition = new Vector3(i * (pageSize.x + spacing), 0, 0);
            float horizontal = -(go.transform.localPosition.x + pageSize.x / 2);
            page.Add(horizontal);
            InstantiateCallBack.Invoke(i, go);
            yield return null;
        }

        if (EndInstantiateCallBack != null)
        {
            EndInstantiateCallBack.Invoke();
        }

        rect.content.localPosition = new Vector3(page[currentPageIndex], rect.content.localPosition.y, 0);
        if (TurnPageCallBack != null)
        {
            TurnPageCallBack(currentPageIndex);
        }
    }

    public void NextPage()
    {
        isDrag = false;
        targetHorizontal = page[currentPageIndex];
        if (currentPageIndex == page.Count - 1)
        {
            return;
        }
        currentPageIndex++;
        targetHorizontal = page[currentPageIndex];
        if (TurnPageCallBack != null)
        {
            TurnPageCallBack(currentPageIndex);
        }
    }

    public void FrontPage()
    {
        isDrag = false;
        targetHorizontal = page[currentPageIndex];

        if (currentPageIndex == 0)
        {
            return;
        }
        currentPageIndex--;
        targetHorizontal = page[currentPageIndex];
        if (TurnPageCallBack != null)
        {
            TurnPageCallBack(currentPageIndex);
        }
    }

    /// <summary>
    /// specifyPageIndex is zero-based, unlike InitData's currentIndex; the jump is instant and
    /// cancels any snap that is under way.
    /// </summary>
    public void TurnToPage(int specifyPageIndex)
    {
        isDrag = true;
        currentPageIndex = specifyPageIndex;
        rect.content.localPosition = new Vector3(page[specifyPageIndex], rect.content.localPosition.y, 0);
        if (TurnPageCallBack != null)
        {
            TurnPageCallBack(specifyPageIndex);
        }
    }

    public void DeletePage()
    {
        isDrag = true;
        rect.content.transform.GetChild(currentPageIndex).GetChild(0).DOScale(0, 0.5f);
        int neighbourIndex;
        // The view slides to a neighbour while the page shrinks: to the previous page if the last
        // page is being deleted, otherwise to the next one.
        if (currentPageIndex == page.Count - 1)
        {
            neighbourIndex = currentPageIndex - 1;
        }
        else
        {
            neighbourIndex = currentPageIndex+1;
        }
        rect.content.transform.DOLocalMoveX(page[neighbourIndex], 0.5f).OnComplete(() =>
        {
            // DestroyImmediate removes the child at once, so GetChild(i) in the loop below already
            // sees the shifted children. If a middle page was deleted, the next page takes its
            // index and currentPageIndex stays the same. page still has the old count at this
            // point, so the last-page test works.
            DestroyImmediate(rect.content.transform.GetChild(currentPageIndex).gameObject);
            if (currentPageIndex == page.Count - 1)
            {
                currentPageIndex--;
            }
            pageCount--;
            page.Clear();

            // Content height is pageSize.y minus 120 except on the Ratio_16_9_16_18 screen type,
            // where it is the full pageSize.y.
            if (Commons.Utils.GetScreenType() != Commons.Utils.eScreenType.Ratio_16_9_16_18)
            {
                rect.content.sizeDelta = new Vector2(pageSize.x * pageCount + spacing * (pageCount - 1), pageSize.y - 120);
            }
            else
            {
                rect.content.sizeDelta = new Vector2(pageSize.x * pageCount + spacing * (pageCount - 1), pageSize.y);
            }

            for (int i = 0; i < pageCount; i++)
            {
                var pageTransform = rect.content.transform.GetChild(i);
                pageTransform.localPosition = new Vector3(i * (pageSize.x + spacing), 0, 0);
                float horizontal = -(pageTransform.localPosition.x + pageSize.x / 2);
                page.Add(horizontal);
            }

            // This is the one place where the content's y is forced to 0; every other placement
            // keeps the current y.
            rect.content.localPosition = new Vector3(page[currentPageIndex], 0, 0);
            if (TurnPageCallBack != null)
            {
                TurnPageCallBack(currentPageIndex);
            }

            if (DeleteCallBack != null)
            {
                DeleteCallBack(currentPageIndex);
            }
        });
    }
}
