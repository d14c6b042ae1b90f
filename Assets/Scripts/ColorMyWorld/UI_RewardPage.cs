/*
 * Shows a reward popup for one prop type and amount, with a rewarded video that can double the
 * amount once. The creator sets rewardNum, curRewardType, rewardSource, safeArea and
 * closeCallBack, then calls InitReward to fill the label and icon; Start wires the three buttons.
 * Closing reports the type and the final amount through closeCallBack, so a doubled amount is what
 * the caller receives.
 */
using System;
using AssetBundleBrowser.AssetBundlePacker;
using TORVILOR;
using Game.ColoringMyWorld.CSScripts.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class UI_RewardPage : UIBase<UI_RewardPage>
    {
        [SerializeField] private ButtonBase btnGet;

        [SerializeField] private ButtonBase btnClose;
        [SerializeField] private ButtonBase btnDouble;
        
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI scribbleText;
        [HideInInspector]
        public int rewardNum = 2;
        
        [HideInInspector] public ePropsType curRewardType;
        [HideInInspector] public Action<ePropsType,int> closeCallBack;
        [HideInInspector] public eRewardSource rewardSource;
        [HideInInspector] public Transform safeArea;


        private void Start()
        {
            btnClose.InitButton(null, btn =>
            {
                Close();
       
            },ButtonBase.EffectTypes.SCALE, "Common:button");
            
            btnGet.InitButton(null, btn =>
            {
                Close();
            },ButtonBase.EffectTypes.SCALE, "Common:button");
            // The get button stays hidden until a doubling succeeds, when AddNum swaps it in for
            // the double and close buttons.
            btnGet.gameObject.SetActive(false);
            btnDouble.InitButton(btn =>
            {
                if (TORVILOR.LBNative.Instance.IsNetworkAvailable())
                {
                    // The handler is registered before the video plays and doubles the amount only
                    // when IsGetFreeUnlocked accepts the key it receives.
                    LockManager.AddGetFreeEvent((getFreeLockKey,rewarded) =>
                    {
                        if (TORVILOR.LBNative.Instance.IsGetFreeUnlocked(getFreeLockKey))
                        {
                            AddNum();
                        }
                    });
                    // Only the Box and Task sources set an ad source; any other value sets nothing
                    // here.
                    switch (rewardSource)
                    {
                        case eRewardSource.Box:
                            LockManager.SetMTAdsSource((int)LockManager.MTGetFreeAdsAdsSourceEnum.DoubleReward_Box, LockManager.MTGetFreeAdsAdsSource);
                            break;
                        case eRewardSource.Task:
                            LockManager.SetMTAdsSource((int)LockManager.MTGetFreeAdsAdsSourceEnum.DoubleReward_Task, LockManager.MTGetFreeAdsAdsSource);
                            break;
                    }
                    TORVILOR.LBNative.Instance.PlayGetFreeRewardVideo("DoubleAddNum", true);
                }
                else
                {   
                    // 无网
                    UIBase<UI_NoNet>.Create(PageRequire.PageDic["UI_NoNet"], safeArea);
                }


            }, null,ButtonBase.EffectTypes.SCALE, "Common:button");
            
        }

        public void InitReward()
        {
            scribbleText.text = "X" + rewardNum;
            string path = string.Empty;
            // Find, AutoDraw and ColorBomb each map to a big icon path; any other type leaves the
            // path empty.
            switch (curRewardType)
            {
                case  ePropsType.Find:
                    path = "Contents/General/P001/tip-big";
                    break;
                case ePropsType.AutoDraw:
                    path = "Contents/General/P001/magic-big";
                    break;
                case ePropsType.ColorBomb:
                    path = "Contents/General/P001/bomb-big";
                    break;
            }

            // The load is asynchronous. The sprite covers the whole texture and is assigned only
            // when the promise resolves.
            ResourcesManager.LoadByRelativePathPromise(typeof(Texture2D), path).Then(obj =>
            {
                Texture2D tex = obj as Texture2D;
                icon.sprite = Sprite.Create(tex,new Rect(0,0,tex.width,tex.height),new Vector2(tex.width/2,tex.height/2));
            });

        }
        /// <summary>
        /// Doubles once, for example 2 becomes 4. Hiding the double button blocks a second
        /// doubling, and hiding close leaves the get button as the only way out.
        /// </summary>
        private void AddNum()
        {
            rewardNum *= 2;
            scribbleText.text = "X" + rewardNum;
            btnDouble.gameObject.SetActive(false);
            btnClose.gameObject.SetActive(false);
            btnGet.gameObject.SetActive(true);
            
        }
        public override void Close()
        {
            // base.Close runs first, then the callback receives curRewardType and rewardNum, which
            // may have been doubled.
            base.Close();
            closeCallBack?.Invoke(curRewardType,rewardNum);
        }
    }
}
