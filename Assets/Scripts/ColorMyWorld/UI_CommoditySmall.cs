/*
 * Builds one small store tile. It places the tile, applies the shared font and loads its icon
 * textures, then wires either a rewarded-video button or an in-app purchase button, depending on
 * whether the item has a known product. Both paths add to the Find tool count in LocalStorage,
 * pass the item's tipsNum to the store page's success callback, and call AddFindNum. AddFindNum
 * flies copies of the page's reward object to the page's point and then counts the page's txNum
 * label up. The store page must have loaded products before CreatCommodityItem runs, because the
 * price comes from ServerManager's cached product list.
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
    public class UI_CommoditySmall : MonoBehaviour 
    { 
        public RawImage icon;       //图标
        public RawImage numImage;       //何种道具
        public ButtonBase purchaseButton;
        public ButtonBase getFreeButton;
        public Text priceText;
        public Text getFreeText;
        public Image getFreeIcon;
        public Text getText;
        public Text noticeText;
        
        /// <summary>
        /// The store page calls this once per tile right after instantiating it. pos is the local
        /// position from the page's layout pass, and uiStorePage supplies the reward prefab, target
        /// point, counter label and safe area that later clicks use.
        /// </summary>
        public void CreatCommodityItem(TipStoreClass storeData, Font font, Action<int> successCallBack,Vector3 pos,UI_StorePage uiStorePage)
        {
            transform.localPosition = pos;
            priceText.font = font;
            getFreeText.font = font;
            noticeText.font = font;
            getText.font = font;
            priceText.fontStyle = FontStyle.Normal;
            getFreeText.fontStyle = FontStyle.Normal;
            noticeText.fontStyle = FontStyle.Normal;
            getText.fontStyle = FontStyle.Normal;
            noticeText.text = storeData.name;
            getFreeText.text = StringsTemplateByte.Instance.Tem("PicBag:adBtn")?.Text;
            getText.text = StringsTemplateByte.Instance.Tem("getfree:advGiftBtn")?.Text;
            // Texture keys are the iconPath, a "|" separator and then the file name, for both the
            // icon and the amount image.
            string fileDir = storeData.iconPath + "|"; 
            icon.texture = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(fileDir+storeData.iconName);
            icon.SetNativeSize();

            numImage.texture = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(fileDir+storeData.numName);
            numImage.SetNativeSize();
            ProductInfo productInfo = ServerManager.Instance.GetProductInfoByCode(storeData.productID);
            // An empty productID, or one missing from the server list, makes this a free tile.
            // Only the ad-reward child is shown, no price is set, and the early return skips the
            // purchase setup below.
            if (String.IsNullOrEmpty(storeData.productID)|| productInfo == null)
            {
                getFreeButton.transform.Find("PurchaseButton").gameObject.SetActive(false);
                getFreeButton.transform.Find("GetFreeButton").gameObject.SetActive(true);
                getFreeButton.InitButton(null, go =>
                {
                    if (TORVILOR.LBNative.Instance.IsNetworkAvailable())
                    {        
                        // The handler is registered before the video starts and grants the reward
                        // only when IsGetFreeUnlocked accepts the key it receives. LocalStorage is
                        // updated first, so AddFindNum reads the already increased count.
                        LockManager.AddGetFreeEvent((string getFreeLockKey, int rewarded) =>
                        {
                            if (TORVILOR.LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))
                            {
                                LocalStorage.ChangeToolNum(ePropsType.Find, storeData.tipsNum);
                                AddFindNum(uiStorePage,storeData.tipsNum);
                                if (successCallBack != null)
                                {
                                    successCallBack.Invoke(storeData.tipsNum);
                                }
                               
                            }
                        });
                        LockManager.SetMTAdsSource((int)LockManager.MTGetFreeAdsAdsSourceEnum.TipStore, LockManager.MTGetFreeAdsAdsSource);
                        TORVILOR.LBNative.Instance.PlayGetFreeRewardVideo("GetFree", true);
                    }
                    else
                    {   
                        // 无网
                        UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], uiStorePage.safeArea);
                    }
                },ButtonBase.EffectTypes.SCALE,"Common:button");
                return;
            }
            int price = productInfo.price;
            // Price is stored in hundredths, so 600 shows as "￥6.00". The invariant culture keeps
            // the decimal point a dot whatever the device locale.
            priceText.text = "￥" + Convert.ToSingle(price/100f).ToString("F2", CultureInfo.InvariantCulture);
            purchaseButton.transform.Find("GetFreeButton").gameObject.SetActive(false);
            purchaseButton.transform.Find("PurchaseButton").gameObject.SetActive(true);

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
                        // Only tag -1 is handled; any other result leaves the tool count and the
                        // saved value unchanged. Crediting runs at once, while the tracking inside
                        // GetProducts waits for the product list to refresh.
                        if (callbackTag == -1)
                        {
                            ServerManager.Instance.GetProducts(() =>
                            {
                                ProductInfo product = ServerManager.Instance.GetProductInfoByCode(callbackValue);
                                MagicTavernHelper.Track("iap", 2, "", LockManager.GetMTAdsSource("MTIAPSource"), (product == null ? "" : product.product_name));
                                MagicTavernHelper.TrackPayEvent(Convert.ToSingle(product.price / 100f).ToString("F2", CultureInfo.InvariantCulture), "CNY", callbackValue, product.product_name);
                            });
                            LocalStorage.ChangeToolNum(ePropsType.Find, PlayerPrefs.GetInt("BulbReward",0));
                            PlayerPrefs.SetInt("BulbReward",0);
                            // Unity's overloaded null check treats a destroyed tile as null, so
                            // the callback and animation are skipped if the tile is gone, while
                            // the count above is still credited.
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
        /// Expects the stored count to already include addNum. Each of the addNum copies starts at
        /// scale zero at a random offset within ±200. Join runs all scale and move tweens together,
        /// so the burst ends after 1.2 seconds, when the copies are destroyed. The label then
        /// counts from the old total to the new one over 0.5 seconds; for example, a total of 13
        /// after adding 5 shows 8 rising to 13.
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
                // Each copy moves to the page's point after the 0.2-second scale-up and plays a
                // sound when it arrives.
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
