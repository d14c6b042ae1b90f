/*
 * Builds one large store tile for a paid item. It shows the current price and a second price taken
 * from the product named by originProductId, loads the icon and amount textures, and wires the
 * purchase button. A successful purchase adds to the Find tool count, reports to the store page's
 * success callback and runs AddFindNum. AddFindNum flies reward copies to the page's point and
 * counts its txNum label up. Products must already be loaded in ServerManager, since both prices
 * are looked up when the tile is created.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Game.ColoringMyWorld.CSScripts.Common;
using DG.Tweening;
using DownloadModule;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class UI_CommodityBig : MonoBehaviour 
    { 
        public RawImage icon;       //图标
        public RawImage num;       //何种道具
        public ButtonBase purchaseButton;
        public Text priceText;
        public Text offText;
        public Text noticeText;
        
        /// <summary>
        /// The store page calls this once per big entry, passing the layout position and the page
        /// itself.
        /// </summary>
        public void CreatCommodityItem(TipStoreClass storeData,Font font,Action<int> successCallBack,Vector2 pos,UI_StorePage uiStorePage)
        {
            transform.localPosition = pos;
            priceText.font = font;
            offText.font = font;
            noticeText.font = font;
            priceText.fontStyle = FontStyle.Normal;
            offText.fontStyle = FontStyle.Normal;
            noticeText.fontStyle = FontStyle.Normal;
            noticeText.text = storeData.name;
            // Unlike the small tile there is no free path, so the entry's productID must be in the
            // server list for the price lookup.
            ProductInfo productInfo = ServerManager.Instance.GetProductInfoByCode(storeData.productID);
            int price = productInfo.price;
            priceText.text = "￥" + Convert.ToSingle(price/100f).ToString("F2", CultureInfo.InvariantCulture);
            int originPrice = ServerManager.Instance.GetProductInfoByCode(storeData.originProductId).price;
            // Both prices are in hundredths: a price of 600 and an origin price of 1200 show
            // "￥6.00" and "￥12.00".
            offText.text = "￥" + Convert.ToSingle(originPrice/100f).ToString("F2", CultureInfo.InvariantCulture);
            // Texture keys are the iconPath, a "|" separator and the file name.
            string fileDir = storeData.iconPath + "|"; 
            icon.texture = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(fileDir+storeData.iconName);
            icon.SetNativeSize();
            
            num.texture = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(fileDir+storeData.numName);
            num.SetNativeSize();

            purchaseButton.InitButton(null, go =>
            {
                MagicTavernHelper.Track("iap", 1, "", LockManager.GetMTAdsSource("MTIAPSource"), (productInfo == null ? "" : productInfo.product_name));
                if (TORVILOR.LBNative.Instance.IsNetworkAvailable())
                {
                    // The amount is saved under "BulbReward" before the purchase starts. The
                    // callback reads it back as the amount to add, then resets it to 0.
                    PlayerPrefs.SetInt("BulbReward",storeData.tipsNum);
                    TORVILOR.LBNative.Instance.InAppPurchase(-1,storeData.productID, (callbackTag, callbackValue) =>
                    {
                        // Only tag -1 is handled; any other result leaves the count and the saved
                        // value unchanged. Crediting runs immediately, while the tracking waits
                        // for GetProducts to refresh.
                        if (callbackTag == -1)
                        {
                            
                            ServerManager.Instance.GetProducts(() =>
                            {
                                ProductInfo product = ServerManager.Instance.GetProductInfoByCode(callbackValue);
                                MagicTavernHelper.Track("iap", 2, "", LockManager.GetMTAdsSource("MTIAPSource"), (product == null ? "" : product.product_name));
                                MagicTavernHelper.TrackPayEvent(Convert.ToSingle(product.price / 100f).ToString("F2", CultureInfo.InvariantCulture), "CNY",callbackValue, product.product_name);

                            });
                            LocalStorage.ChangeToolNum(ePropsType.Find, PlayerPrefs.GetInt("BulbReward",0));
                            PlayerPrefs.SetInt("BulbReward",0);
                            // Unity's overloaded null check treats a destroyed tile as null, so
                            // the callback and animation are skipped if the tile is gone, while
                            // the count is still credited.
                            if (this!=null)
                            {
                                if (successCallBack!=null)
                                {
                                    successCallBack.Invoke(storeData.tipsNum);
                                }
                                AddFindNum(uiStorePage,storeData.tipsNum);
                            }
                          
                        }
                    });
                }
                else
                {
                    // 无网络
                    UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], uiStorePage.safeArea);
                }

            },ButtonBase.EffectTypes.SCALE,"Common:button");
        }
        
        /// <summary>
        /// Holds the copies spawned by AddFindNum until the sequence's callback destroys them and
        /// clears the list.
        /// </summary>
        List<RectTransform> lstReward = new List<RectTransform>();
        /// <summary>
        /// Expects the stored count to already include addNum. The addNum copies start at scale
        /// zero at random offsets within ±200. They scale up over 0.2 seconds and then move to the
        /// page's point over 1 second, all joined, so they are destroyed after 1.2 seconds. The
        /// label then counts up over 0.5 seconds; for example, a total of 13 after adding 5 shows 8
        /// rising to 13.
        /// </summary>
        void AddFindNum(UI_StorePage uiStorePage,int addNum)
        {
            int rewardNum = LocalStorage.GetToolNum(ePropsType.Find);
            Sequence sequence = DOTween.Sequence();
            for (int i = 0; i <addNum; i++)
            {
                RectTransform centerReward = Instantiate(uiStorePage.rewordGo, uiStorePage.rewordGo.transform.parent)
                    .GetComponent<RectTransform>();
                lstReward.Add(centerReward);
                centerReward.gameObject.SetActive(true);
                centerReward.localScale = Vector3.zero;
                centerReward.anchoredPosition = new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-200f, 200f));
                centerReward.gameObject.SetActive(true);
                sequence.Join(centerReward.DOScale(Vector3.one * 1f, 0.2f));
                sequence.Join(centerReward.DOMove(uiStorePage.point.transform.position, 1f).SetDelay(0.2f).OnComplete(() =>
                {
                    SoundUtil.PlaySoundEffect("Common:009");
                }));
            }
            sequence.AppendCallback(() =>
            {
                foreach (var item in lstReward)
                {
                    Destroy(item.gameObject);
                }
                lstReward.Clear();
            });
            sequence.Append(DOTween.To(() =>
            {
                return rewardNum - addNum;
            }, v =>
            {
                uiStorePage.txNum.text = v.ToString();
            }, rewardNum, 0.5f));
            sequence.Play();
        }
    }
}
