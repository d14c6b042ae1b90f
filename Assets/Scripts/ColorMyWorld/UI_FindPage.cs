/*
 * Builds the find page through a chain of steps driven by the integer ReactiveProperty stateValue.
 * Start sets it to Ready, which creates the daily part. DailyReady runs CreateArtist. ArtistReady
 * hands control back by setting the scene manager to Normal. CreateArtist works through promises
 * in a fixed order. It instantiates theme items, then artist grid items, which it registers in
 * allPageItems. Card-locked items not yet owned are hidden, and the visible items are renumbered.
 * The layout is then rebuilt, FreshScroll stacks the sections and sizes the scroll content, and
 * the view can be scrolled to a stored picture. While the find canvas is visible, Update asks
 * unculled page items to reload every tenth frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssetBundleBrowser.AssetBundlePacker;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.ColoringMyWorld.CSScripts.Common;
using UniRx;
using DG.Tweening.Core;


namespace ColorMyWorld
{
public class UI_FindPage : MonoBehaviour
{
    public Text allArtistTitle;
    public RectTransform grid;
    public GridLayoutGroup gridLayoutGroup;
    public ContentSizeFitter gridFitter;
    public RectTransform dailyPart;
    public RectTransform themePart;
    public ScrollRect themePartScroll;
    public RectTransform countDown;
    public ScrollRect findPageScroll;
    public RectTransform scrollContentRT;
    public ImageListSceneManager imageListSceneManager;
    public UI_DaliyPart uiDaliyPart;
    /// <summary>
    /// Share of the scroll content height taken by everything above the grid, including the 50-unit
    /// bottom reserve. FreshScroll computes it, and CreateArtist adds it when scrolling to a stored
    /// picture.
    /// </summary>
    private float otherPercentage;
    /// <summary>
    /// Grid entries hidden because their artist is card-locked and its key is not yet a value in
    /// the card dictionary. FreshCardItems reactivates them once it is.
    /// </summary>
    private List<GameObject> cardItems;

    /// <summary>
    /// Steps of the page build, stored as ints in stateValue. Each value starts the next step in
    /// the Awake subscription.
    /// </summary>
    public enum StateEnum
    {
        Ready = 1,
        DailyReady = 2,
        ArtistReady = 3
    }

    public ReactiveProperty<int> stateValue;
    void Awake ()
    {
        this.stateValue = new ReactiveProperty<int>();
        // A UniRx ReactiveProperty emits its current value on subscribe, here 0, which matches no
        // branch. AddTo ends the subscription when this component is destroyed.
        this.stateValue.Subscribe (value =>
        {
            if(value == (int)UI_FindPage.StateEnum.Ready)
            {
                print("StateEnum.Ready");
                this.uiDaliyPart.CreateDaily();
            }
            else if(value == (int)UI_FindPage.StateEnum.DailyReady)
            {
                print("StateEnum.DailyReady");
                this.CreateArtist();  
            }
            else if(value == (int)UI_FindPage.StateEnum.ArtistReady)
            {
                print("StateEnum.ArtistReady");
                ImageListSceneManager.Instance.stateValue.Value = (int)ImageListSceneManager.StateEnum.Normal;
            }
        }).AddTo(this);
    }

    // Use this for initialization
    void Start ()
    {
        Font font = CJQUtil.GetFont();
        this.allArtistTitle.font = font;
        this.allArtistTitle.fontStyle = FontStyle.Normal;
        this.allArtistTitle.text = StringsTemplateByte.Instance.Tem("title:allArt").Text;
        // Starts the chain. Awake has already run, so the subscription is in place.
        this.stateValue.Value = (int)UI_FindPage.StateEnum.Ready;
    }

    // Update is called once per frame
    void Update ()
    {
        if(imageListSceneManager.find.canvasGroup.alpha > 0) //表示是find 或者 pair页面渐显打开状态
        {
            if(Time.frameCount % 10 != 0) return; //10帧一次刷新  
            //有弹出图集 剔除
            if(this.allPageItems != null)
            {
                // Unity's bool conversion drops destroyed items and icons. Only items whose icon
                // renderer is not culled, i.e. currently drawn, are asked to reload.
                var onVisiblePageItems = this.allPageItems.Where(t => t && t.icon && (t.icon.canvasRenderer.cull == false));
                foreach(var onPageItem in onVisiblePageItems)
                {
                    onPageItem.CheckReloadItem();
                }
            }

            this.uiDaliyPart.FreshCullIcon();
        }
    }

     void OnDestroy()
    {
        if(allPageItems != null)
        {
            allPageItems.Clear();
        }

        if(cardItems != null)
        {
            cardItems.Clear();
        }
    }

    /// <summary>
    /// Created lazily by RegisterPageItem, so it stays null until the first item registers; Update
    /// and OnDestroy check for that.
    /// </summary>
    private List<UI_PageItem> allPageItems;
    public void RegisterPageItem(UI_PageItem item)
    {
        if(allPageItems == null)
        {
            allPageItems = new List<UI_PageItem>();
        }
        
        allPageItems.Add(item);
    }

    private void CreateArtist()
    {
        // Copies of the static lists, so the loops below walk a fixed snapshot.
        List<ArtistClass> artistDataList = new List<ArtistClass>(ParseJsonData.artistDataList);
        cardItems = new List<GameObject>();

        // The theme row is built first; the artist grid is built only after the theme item prefab
        // has loaded.
        ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["ThemePartItem"]).Then(themePartItem => 
        {
            var tempList = new List<ThemeClass>(ParseJsonData.findDataList);
            for(int i = 0; i < tempList.Count; i++)
            {
                var item = tempList[i];
                
                var goTemp = GameObject.Instantiate(themePartItem as GameObject, this.themePartScroll.content);
                goTemp.name = item.key;
                goTemp.GetComponent<UI_ThemePartItem>().SetParam(index:i, themeData:item, imageListSceneManager:this.imageListSceneManager);
            }
        })
        .Then(() => 
        {
            ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["PageItem"]).Then(gridItem => 
            {
                for(int i = 0; i < artistDataList.Count; i ++)
                {
                    ArtistClass artistClass = artistDataList[i];
                    GameObject go = GameObject.Instantiate(gridItem as GameObject,  this.grid);
                    go.name = artistClass.key;
                    UI_PageItem pageItem = go.GetComponent<UI_PageItem>();
                    pageItem.SetParam(artistDataParam:artistClass, levelType :(int)PageItemCreater.PageTaskType.Normal, 
                                    cellSize:this.gridLayoutGroup.cellSize, imageListSceneManager:this.imageListSceneManager, 
                                    index:i, posIndex:(int)ImageListSceneManager.SceneType.Find, isPopupPurchase:true);
                    this.RegisterPageItem(pageItem);

                    //分配一个 cardItems
                    if(artistClass.lockType == (int)LockManager.LockType.Card && !ParseJsonData.cardClass.cardDic.ContainsValue(artistClass.key))
                    {
                        go.gameObject.SetActive(false);
                        this.cardItems.Add(go);
                    }
                }
                
                //刷新 PageItem 位置和序号索引 
                var itemList = this.allPageItems.Where(t=> t && t.isActiveAndEnabled);
                int indexTemp = 0;
                foreach(var item in itemList)
                {
                    item.indexSelf = indexTemp;
                    indexTemp++;
                }
            })
            .Then(() => 
            {
                // Forces the grid layout to compute now, so FreshScroll reads the final sizes
                // instead of last frame's.
                LayoutRebuilder.ForceRebuildLayoutImmediate(this.grid);
            })
            .Then(() => 
            {
                this.FreshScroll();
            })
            .Then(() =>
            {
                // Runs only when the stored part index is Find_Pair.
                if(LockManager.find_PartIndex == (int)ImageListSceneManager.FindPartIndex.Find_Pair)
                {
                    var normalItems = this.allPageItems.Where (t=> t && t.isActiveAndEnabled);
                    // verticalNormalizedPosition 1 is the top. Example: picIndex 5, 11 active
                    // items, otherPercentage 0.2 gives 1 - ((5-2)/10 + 0.2) = 0.5. picIndex must
                    // be set before this runs, because int.MaxValue would give a meaningless
                    // position.
                    this.findPageScroll.verticalNormalizedPosition = 1 - ((float)(LockManager.picIndex - 2) / (normalItems.Count() - 1) + this.otherPercentage); //滑动到第三个（动画开始的位置）
                    LockManager.find_PartIndex = (int)ImageListSceneManager.FindPartIndex.Find_Pair;
                    LockManager.picIndex = int.MaxValue;
                }
            })
            .Then(() =>
            {
                // Last step; it fires the ArtistReady branch of the Awake subscription.
                this.stateValue.Value = (int)UI_FindPage.StateEnum.ArtistReady;
            });
        });
    }

    /// <summary>
    /// Called after cards change. It matches by GameObject name, which CreateArtist set to the
    /// artist key, then renumbers indexSelf the same way CreateArtist does. It needs CreateArtist
    /// to have created cardItems and allPageItems first.
    /// </summary>
    public void FreshCardItems()
    {
        foreach(var item in cardItems)
        {
            if(ParseJsonData.cardClass.cardDic.ContainsValue(item.name))
            {
                item.SetActive(true);
            }
        }

        var itemList = this.allPageItems.Where(t=> t && t.isActiveAndEnabled);
        int indexTemp = 0;
        foreach(var item in itemList)
        {
            item.indexSelf = indexTemp;
            indexTemp++;
        }
    }

    /// <summary>
    /// Stacks the sections vertically, each at a negative local y. The order is daily part at the
    /// top, countdown below it, then the theme part, then the All Artists title, then the grid. It
    /// then sizes the scroll content and recomputes otherPercentage.
    /// </summary>
    public void FreshScroll()
    {       
        // Vertical size of the grid as fitted by CJQUtil; it is the main part of the content
        // height.
        var contentHeight = CJQUtil.HandleSelfFittingAlongAxis(this.grid, this.gridFitter, (int)RectTransform.Axis.Vertical);

        Vector2 contentAreaSize = this.findPageScroll.content.GetComponent<RectTransform>().sizeDelta;

        float themePartPos = 0;
        // The theme row is shown and takes up height only when there is find data; otherwise it
        // adds 0.
        if(ParseJsonData.findDataList.Count > 0)
        {
            this.themePart.gameObject.SetActive(true);
            themePartPos = this.themePart.sizeDelta.y;
        }
        else
        {
            this.themePart.gameObject.SetActive(false);
        }

        float dailyCountdownHeight = 0;
        // The countdown adds height only while it is active.
        if(this.countDown.gameObject.activeSelf)
        {
            dailyCountdownHeight = this.countDown.sizeDelta.y;
        }

        float dailyPartHeight = this.dailyPart.sizeDelta.y;

        
        var allArtPos = this.allArtistTitle.transform.parent.localPosition;
        float allArtHeight = this.allArtistTitle.transform.parent.GetComponent<RectTransform>().sizeDelta.y;

        var countDownPos = this.countDown.transform.localPosition;
        var gridPos = this.grid.transform.localPosition;

        this.countDown.localPosition = new Vector3(countDownPos.x, -dailyPartHeight, countDownPos.z);
        this.allArtistTitle.transform.parent.localPosition = new Vector3(allArtPos.x, -dailyPartHeight - dailyCountdownHeight - themePartPos, allArtPos.z);
        this.grid.localPosition = new Vector3(gridPos.x, -dailyPartHeight - themePartPos - allArtHeight - dailyCountdownHeight - 10, gridPos.z); //-10是目前找到在竖屏下刚好完整显示的值

        // Example: grid 1000, daily 300, theme 200, title 80, hidden countdown 0 gives
        // 1000+300+200+80+0+50 = 1630.
        float contentHeightTemp = contentHeight + dailyPartHeight + themePartPos + allArtHeight + dailyCountdownHeight + 50; //50 滑动到底部需要预留空间 
        this.scrollContentRT.sizeDelta = new Vector2(contentAreaSize.x, contentHeightTemp);

        // With the same numbers, (300+200+80+0+50)/1630 = 630/1630, about 0.386.
        this.otherPercentage = (dailyPartHeight + themePartPos + allArtHeight + dailyCountdownHeight + 50 ) / (contentHeightTemp);
    }  
}
}
