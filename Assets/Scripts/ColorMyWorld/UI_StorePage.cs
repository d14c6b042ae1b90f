/*
 * Opens the hint store. It sets the counter label to the stored Find tool count and copies the
 * store entries from ParseJsonData. After ServerManager finishes fetching products, it
 * instantiates a big or small tile for each entry and positions them down the scroll content. Each
 * tile receives this page, so its reward animation can use txNum, rewordGo and point, and its
 * no-network popup can use safeArea.
 */
using System;
using System.Collections.Generic;
using Game.ColoringMyWorld.CSScripts.Common;
using DG.Tweening;
using DownloadModule;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{

    public class UI_StorePage : UIBase<UI_StorePage>
    {
        
        public ButtonBase closeBtn;     //关闭按钮
        public ScrollRect scrollRect;
        public RectTransform commodityBigPrefab;
        public RectTransform commoditySmallPrefab;
        private List<TipStoreClass> storeList;
        private List<Transform> commodityItems;
        [HideInInspector]
        public Action<int> successCallBack;
        [HideInInspector]  public Transform safeArea;

        public Text txNum;
        public GameObject rewordGo;
        public Transform point;

        private void Start()
        {
            Font font = CJQUtil.GetFont();
            closeBtn.InitButton(null, go =>
            {
                Close();
            },ButtonBase.EffectTypes.SCALE, "Common:button");
            txNum.font = font;
            txNum.fontStyle = FontStyle.Normal;
            txNum.text = LocalStorage.GetToolNum(ePropsType.Find).ToString();
            storeList = new List<TipStoreClass>(ParseJsonData.tipStoreList);
            commodityItems = new List<Transform>();
            Vector2 bigSize = commodityBigPrefab.sizeDelta;
            Vector2 smallSize = commoditySmallPrefab.sizeDelta;
            Vector2 spacing = new Vector2(25, 0);
            var contentRT = scrollRect.content.GetComponent<RectTransform>();
            float sizeY = 0;
            // Tiles are built only inside this callback, because their prices are read from the
            // product list it loads. The open, click and success steps are tracked as iap stages
            // 0, 1 and 2.
            ServerManager.Instance.GetProducts(() =>
            {
                MagicTavernHelper.Track("iap",0, "", LockManager.GetMTAdsSource("MTIAPSource"));
                for (int i = 0; i < storeList.Count; i++)
                {
                    var pos = Vector2.zero;
                    // Each position comes from the previous tile's position and type. A small tile
                    // after a small tile in the left column goes right, to x = small width + 25.
                    // Any other pair starts a new row, dropping by big height + 30 after a big
                    // tile and by small height + 50 otherwise. With 300x200 small tiles, three
                    // smalls and then a big land at (0,0), (325,0), (0,-250) and (0,-500).
                    if (i != 0)
                    {
                        var lastPos = commodityItems[i-1].localPosition;
                        var frameType = storeList[i-1].frameType;
                        if (lastPos.x == 0)
                        {
                            if (frameType == (int)FrameType.Big || storeList[i].frameType == (int)FrameType.Big)
                            {
                                if (frameType == (int)FrameType.Big)
                                {
                                    pos = new Vector2(0, lastPos.y - (bigSize.y + 30));
                                }
                                else
                                {
                                    pos = new Vector2(0, lastPos.y - (smallSize.y + 50));
                                }
                            }
                            else
                            {
                                pos = new Vector2(smallSize.x + spacing.x, lastPos.y);
                            }
                        }
                        else
                        {
                            pos = new Vector2(0, lastPos.y - ( smallSize.y + 50));
                        }
                    }

                    // Only frameType 1 makes a big tile; every other value builds a small one.
                    // Each tile is named after its list index.
                    if (storeList[i].frameType == (int)FrameType.Big)
                    {
                        var item = Instantiate(commodityBigPrefab.gameObject, scrollRect.content);
                        item.GetComponent<UI_CommodityBig>().CreatCommodityItem(storeList[i], font,successCallBack,
                             pos,this);
                        item.name = i.ToString();
                        commodityItems.Add(item.transform);
                        sizeY += bigSize.y;
                    }
                    else
                    {
                        var item = Instantiate(commoditySmallPrefab.gameObject, scrollRect.content);
                        item.GetComponent<UI_CommoditySmall>().CreatCommodityItem(storeList[i], font,successCallBack,
                             pos,this);
                        item.name = i.ToString();
                        commodityItems.Add(item.transform);
                        sizeY += smallSize.y;
                    }
                }
                // The content height is the sum of every tile's prefab height, counted per tile
                // regardless of column.
                contentRT.sizeDelta = new Vector2(contentRT.sizeDelta.x, sizeY);
            });
        }

        /// <summary>
        /// Matches the integer frameType values in the store data: 0 for small and 1 for big.
        /// </summary>
        private enum FrameType
        {
            Small = 0,
            Big = 1,
        }
    }
}
