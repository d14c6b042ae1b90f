/*
 * Exercises each kind of picture lock from the home scene: ads locks opened by a rewarded video,
 * pack purchase locks opened by payment or by the pack's videos, daily, fragment, rating and
 * download locks, and the hint store. A test reaches a lock through LockOn, presses buttons
 * through Tap and fakes a payment reply with PhoneAnswersPaid. Results are read from the locks'
 * active state, LockManager, PurchaseManager, LocalStorage, PlayerPrefs and the requests and
 * analytics events StandIn records. Each test starts from StartHome, except one that starts the
 * server and the licence check itself so a reply can arrive before Home.
 */
using System.Linq;
using ColorMyWorld;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>The picture locks on the home scene, the picture-pack page, the hint store and the rating.</summary>
    public class LockTests : GameTest
    {
        /// <summary>
        /// Finds the lock of type T whose parent object is named after the picture key. Inactive
        /// children are searched too, so a lock already hidden is still found. First throws when
        /// the page has no such lock, which fails the test at once.
        /// </summary>
        static T LockOn<T>(GameObject page, string picture) where T : Component =>
            page.GetComponentsInChildren<T>(true).First(l => l.transform.parent.name == picture);

        /// <summary>
        /// Asserts that the EventSystem reported the click as handled. It then runs 30 frames so
        /// the handlers, and any popup they open, have settled before the caller checks state.
        /// </summary>
        static void Tap(Component target)
        {
            Assert.True(EventSystem.Click(target.gameObject));
            EngineLoop.Run(30);
        }

        /// <summary>Test code only: the billing answers that the product was paid, as a real phone would.</summary>
        static void PhoneAnswersPaid(string productId)
        {
            // Sends the reply string to Native_Callback on the LBNativeReceiver object, with the
            // product id placed between the two #$# separators. The 30 frames that follow let the
            // purchase handling run.
            GameObject.Find("LBNativeReceiver").SendMessage("Native_Callback", "-1#$#" + productId + "#$#11");
            EngineLoop.Run(30);
        }

        [Fact]
        public void AnAdsLockOpensThePictureAfterARewardedVideoButNotOffline()
        {
            var home = StartHome();
            var adsLock = LockOn<UI_Lock>(home.gallery.page, "202");
            // Offline first: the tap must bring up UI_NoNet and leave the lock shown, so no reward
            // was granted. The same lock is then tapped again online.
            Application.internetReachability = NetworkReachability.NotReachable;
            Tap(adsLock.button);
            Assert.NotNull(Object.FindObjectOfType<UI_NoNet>());
            Assert.True(adsLock.gameObject.activeSelf);

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Tap(adsLock.button);
            // Online, the video's reward arrives within the tap's 30 frames. The picture is
            // recorded under ARTISTGETTED, and Loading's targetKey points at it.
            Assert.True(LockManager.IsItemGetted("202", LockManager.ARTISTGETTED));
            Assert.False(adsLock.gameObject.activeSelf);
            Assert.Equal("202", Loading.GetInstance().targetKey);
            // The video's start and reward reach the analytics through LockManager's handlers, with the lock as source.
            foreach (var step in new[] { 1, 2 })
                Assert.Contains(StandIn.Analytics.Events, e => e.EventName == "rewardedVideo" && (int)e.Parameters["p0"] == step
                    && (int)e.Parameters["p1"] == (int)LockManager.MTGetFreeAdsAdsSourceEnum.UnlockArtist);
        }

        [Fact]
        public void AnAdsLockHidesOnceAdsAreRemoved()
        {
            var home = StartHome();
            var adsLock = LockOn<UI_Lock>(home.gallery.page, "202");
            EngineLoop.Run(90);
            Assert.True(adsLock.gameObject.activeSelf);
            LBNative.Instance.SetAdsRemoved(true);
            EngineLoop.Run(90);
            Assert.False(adsLock.gameObject.activeSelf);
        }

        [Fact]
        public void APurchaseLocksPackIsUnpaidWhenBoughtAndOpensAfterItsVideos()
        {
            var home = StartHome();
            // Picture 203's lock opens the purchase page for pack 1101. The page shows the served
            // price, a video counter at 0/3 and a tip that names the pack's bulbs.
            var purchaseLock = LockOn<UI_PurchaseLock>(home.gallery.page, "203");
            Tap(purchaseLock.button);
            var page = Object.FindObjectOfType<UI_PurchasePage>();
            Assert.Equal("1101", page.purchaseThemeKey);
            Assert.Equal("￥4.99", page.purchasePriceText.text.text);
            Assert.Equal("0/3", page.getFreePriceText.text.text);
            Assert.Contains(">5<", page.tipText.text.text); // the pack's bulbs

            // Buying from the page button and then from the page's own copy of picture 203 sends
            // two action-11 requests for the pack's product id. With no reply from the phone, the
            // pack stays unpaid and the home lock stays shown.
            Tap(page.purchaseBtn);
            Tap(LockOn<UI_PurchaseLock>(page.gameObject, "203").button); // the page's own picture buys at once
            EngineLoop.Run(60);
            Assert.Equal(2, StandIn.Phone.Requests.Count(r => r.Action == 11 && r.Param == "cmw_theme_1101"));
            Assert.False(PurchaseManager.IsPurchased("cmw_theme_1101"));
            Assert.True(purchaseLock.gameObject.activeSelf);

            // Each video tap raises the counter by one, reading 1/3, 2/3 and then 3/3. Even at 3/3
            // the pack is still unpaid; only the fourth tap grants it.
            for (int video = 1; video <= 3; video++)
            {
                Tap(page.getFreeBtn);
                Assert.Equal(video + "/3", page.getFreePriceText.text.text);
            }
            Assert.False(PurchaseManager.IsPurchased("cmw_theme_1101"));
            Tap(page.getFreeBtn);
            EngineLoop.Run(90);
            Assert.True(PurchaseManager.IsPurchased("cmw_theme_1101"));
            Assert.False(purchaseLock.gameObject.activeSelf);
            // The five bulbs granted match the >5< shown in the page's tip.
            Assert.Equal(5, LocalStorage.GetToolNum(ePropsType.Find));
        }

        [Fact]
        public void APackThatListsAPictureNotServedShowsTheOthers()
        {
            var home = StartHome();
            var pack = ParseJsonData.subThemeDataDic["1101"];
            // ToArray copies the list before the insert below, so served keeps only the pictures
            // the data really lists.
            var served = pack.artistkeyList.ToArray();
            // A key with no picture behind it goes first in the list. The page must leave it out,
            // keep the other pictures in order and still end with the child named Place1.
            pack.artistkeyList.Insert(0, "999");
            Tap(LockOn<UI_PurchaseLock>(home.gallery.page, "203").button);
            var content = Object.FindObjectOfType<UI_PurchasePage>().scrollRect.content;
            Assert.Equal(served, content.GetComponentsInChildren<UI_PageItem>(true).Select(i => i.name));
            Assert.Equal("Place1", content.GetChild(content.childCount - 1).name);
        }

        [Fact]
        public void APaidPackOpensItsLockAndGivesItsBulbs()
        {
            var home = StartHome();
            var purchaseLock = LockOn<UI_PurchaseLock>(home.gallery.page, "203");
            Tap(purchaseLock.button);
            Tap(Object.FindObjectOfType<UI_PurchasePage>().purchaseBtn);
            // A single paid reply is enough here: the pack opens, a pay event carrying the price
            // 4.99 is logged and the pack's five bulbs are granted.
            PhoneAnswersPaid("cmw_theme_1101");
            EngineLoop.Run(90);
            Assert.True(PurchaseManager.IsPurchased("cmw_theme_1101"));
            Assert.Contains(StandIn.Analytics.Events, e => e.EventName == "pay" && (string)e.Parameters["p0"] == "4.99");
            Assert.False(purchaseLock.gameObject.activeSelf);
            Assert.Equal(5, LocalStorage.GetToolNum(ePropsType.Find));
        }

        [Fact]
        public void APurchaseThePhoneRestoresAtStartLeavesThePackOpen()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            PhoneAnswersPaid("cmw_theme_1101"); // a purchase made before, that the phone hands in again with no one waiting
            Assert.True(RunUntilScene(Host.Scenes.Home));
            EngineLoop.Run(120);
            // The search includes inactive children, so an empty result means no purchase lock was
            // built for the bought pack at all, not one built and then hidden.
            Assert.Empty(ImageListSceneManager.Instance.gallery.page.GetComponentsInChildren<UI_PurchaseLock>(true));
        }

        [Fact]
        public void TheDailyStripsUnlockButtonOpensTodaysDailyLockOnly()
        {
            PlayerPrefs.SetInt("TodayGet", 0); // today's daily picture is the Boat (206)
            var home = StartHome();
            // Daily locks sit on the find tab, so that tab is opened first.
            Tap(home.find.toggleBase);
            var today = LockOn<UI_DailyLock>(home.find.page, "206");
            var pastDay = LockOn<UI_DailyLock>(home.find.page, "204");
            // Tapping the lock itself only opens UI_DailyNotice; the unlock is done by the daily
            // strip's lockBtnBase below.
            Tap(today.button);
            Assert.NotNull(Object.FindObjectOfType<UI_DailyNotice>());
            Assert.True(today.gameObject.activeSelf);

            Tap(home.findPageCS.uiDaliyPart.lockBtnBase);
            EngineLoop.Run(90);
            Assert.True(LockManager.IsItemGetted("206", LockManager.DAILYGETTED));
            Assert.False(today.gameObject.activeSelf);
            Assert.True(pastDay.gameObject.activeSelf);
        }

        [Fact]
        public void AFragmentLockLeadsToTheRewardTabAndOpensWithItsLastPiece()
        {
            var home = StartHome();
            var fragLock = LockOn<UI_FragLock>(home.gallery.page, "205");
            // The fragment lock opens nothing itself. It switches to the reward tab, now at alpha
            // 1, and sets LocalStorage.GoCollectType to 3.
            Tap(fragLock.button);
            Assert.Equal((int)ImageListSceneManager.Features.reward, LockManager.featureKey);
            Assert.Equal(1f, home.reward.canvasGroup.alpha);
            Assert.Equal(3, LocalStorage.GoCollectType);

            // Each picture finished unlocks a piece; the Tree has three.
            LocalStorage.CompleteUnLock("201");
            LocalStorage.CompleteUnLock("202");
            EngineLoop.Run(90);
            Assert.True(fragLock.gameObject.activeSelf);
            // Two of the three pieces leave the lock shown; the third CompleteUnLock removes it
            // once the frames have run.
            LocalStorage.CompleteUnLock("203");
            EngineLoop.Run(90);
            Assert.False(fragLock.gameObject.activeSelf);

            // Back home, the popup shows the whole picture; closed, the collect button takes taps again.
            UnityEngine.SceneManagement.SceneManager.LoadScene(Host.Scenes.Home);
            // Reloading Home and running 300 frames lets the collect popup for the completed
            // picture appear.
            EngineLoop.Run(300);
            home = ImageListSceneManager.Instance;
            var popup = Object.FindObjectOfType<UI_UnlockCollectPopup>();
            Assert.True(popup.titleAll.gameObject.activeSelf);
            Tap(popup.pageCloseBtn);
            // Closing the popup must turn the collect button's enabled flag back on.
            Assert.True(home.collectBtn.enabled);
        }

        [Fact]
        public void RatingFiveStarsOpensTheRateLockAndShowsTheRewardAnimation()
        {
            var home = StartHome();
            var rateButton = home.ratePoint.GetComponentInChildren<FiveStarRateScript>();
            var rateLock = LockOn<UI_5RateLock>(home.gallery.page, "207"); // the served rating reward, the Star
            // The picture starts locked in LockManager, so the IsItemLock false checked later is a
            // change made by the rating.
            Assert.True(LockManager.IsItemLock("207"));
            Tap(rateLock.button);
            var rate = Object.FindObjectOfType<UI_5Rate>();
            Tap(rate.fiveStarRateScript.rateButton);
            var rateUrl = CommonTemplateByte.Instance.Tem("OPPO").RATE_URL;
            // The request must carry a parameter that starts with the channel's RATE_URL. The
            // Length check keeps an empty URL from matching, since every string starts with an
            // empty one.
            Assert.Contains(StandIn.Phone.Requests, r => r.Action == 1 && rateUrl.Length > 0 && r.Param.StartsWith(rateUrl));
            Assert.Equal(1, PlayerPrefs.GetInt("IsFiveRate"));
            Assert.Equal("207", Object.FindObjectOfType<UI_5RateAnim>().picKey);
            // The home's own rate button hides as soon as the rating is made. The lock and the
            // UI_5Rate page go only during the next 60 frames.
            Assert.False(rateButton.gameObject.activeInHierarchy);
            EngineLoop.Run(60);
            Assert.False(rateLock.gameObject.activeSelf);
            Assert.False(LockManager.IsItemLock("207"));
            Assert.Null(Object.FindObjectOfType<UI_5Rate>());
            // The reward animation removes itself within eight seconds of frames.
            EngineLoop.Run(8 * 60);
            Assert.Null(Object.FindObjectOfType<UI_5RateAnim>());
        }

        [Fact]
        public void TheHomesRateButtonHidesOnceRatedAndShowsTheReward()
        {
            var home = StartHome();
            var rateButton = home.ratePoint.GetComponentInChildren<FiveStarRateScript>();
            Tap(rateButton.rateButton);
            Assert.Equal(1, PlayerPrefs.GetInt("IsFiveRate"));
            Assert.False(rateButton.gameObject.activeSelf);
            Assert.Equal("207", Object.FindObjectOfType<UI_5RateAnim>().picKey);
        }

        [Fact]
        public void ThereIsNoRatingOnTheStoreChannels()
        {
            // With this channel no rating lock or rate button is built, while ads locks still are.
            StandIn.Settings.Channel = "GOOGLE_PLAY";
            var home = StartHome();
            Assert.NotEmpty(home.gallery.page.GetComponentsInChildren<UI_Lock>(true));
            Assert.Empty(home.GetComponentsInChildren<UI_5RateLock>(true));
            Assert.Null(home.ratePoint.GetComponentInChildren<FiveStarRateScript>());
        }

        [Fact]
        public void ADownloadLockCoversACollectItemUntilItsPictureLoads()
        {
            var home = StartHome();
            // Single also asserts that the reward page has exactly one collect item.
            var item = home.reward.page.GetComponentsInChildren<UI_CollectItem>(true).Single();
            var downloadLock = item.GetComponentInChildren<UI_DownloadLock>(true);
            Assert.True(downloadLock.gameObject.activeSelf);
            Assert.Null(item.icon.texture);

            Tap(home.reward.toggleBase); // the item shows: its picture loads
            // The download lock is destroyed once the texture is in. Unity's overloaded bool
            // conversion is then false for the destroyed object, which ends the wait; the wait is
            // limited to 600 frames.
            Assert.True(EngineLoop.RunUntil(() => !downloadLock, 600));
            Assert.Contains("p205_icon", item.icon.texture.name);
        }

        [Fact]
        public void TheStoreListsTheServedPricesAndGivesBulbsOnlyWhenPaid()
        {
            PlayerPrefs.SetInt("LocalStorage_Piece_205", 3); // every piece collected
            PlayerPrefs.SetInt("cmw_theme_1101", 1);         // and the pack paid before: the store button shows
            var home = StartHome();
            Tap(home.tipStoreBtn);
            var store = Object.FindObjectOfType<UI_StorePage>();
            var small = store.GetComponentInChildren<UI_CommoditySmall>();
            var big = store.GetComponentInChildren<UI_CommodityBig>();
            // Texts and prices come from the served store list; the big item also shows a second
            // price in offText.
            Assert.Equal(("5 bulbs", "￥0.99"), (small.noticeText.text, small.priceText.text));
            Assert.Equal(("20 bulbs", "￥2.99", "￥3.99"), (big.noticeText.text, big.priceText.text, big.offText.text));

            // A buy tap with no reply from the phone gives nothing: no bulbs and no purchase
            // recorded.
            Tap(big.purchaseButton);
            EngineLoop.Run(60);
            Assert.Equal(0, LocalStorage.GetToolNum(ePropsType.Find));
            Assert.False(PurchaseManager.IsPurchased("cmw_bulb_20"));

            Tap(small.purchaseButton);
            // The paid reply for the small item grants its five bulbs within PhoneAnswersPaid's
            // own 30 frames.
            PhoneAnswersPaid("cmw_bulb_5");
            Assert.Equal(5, LocalStorage.GetToolNum(ePropsType.Find));
        }

        [Fact]
        public void AStoreItemWithNoProductGivesItsBulbsForAVideo()
        {
            PlayerPrefs.SetInt("LocalStorage_Piece_205", 3);
            PlayerPrefs.SetInt("cmw_theme_1101", 1);
            var home = StartHome();
            // Clearing the first entry's productID after Home is built but before the store opens
            // makes that item grant its bulbs through its video button.
            ParseJsonData.tipStoreList[0].productID = ""; // the five hints are sold for a video only
            Tap(home.tipStoreBtn);
            var small = Object.FindObjectOfType<UI_StorePage>().GetComponentInChildren<UI_CommoditySmall>();
            Tap(small.getFreeButton);
            // The video tap's frames alone grant the five bulbs, with no purchase reply.
            Assert.Equal(5, LocalStorage.GetToolNum(ePropsType.Find));
        }
    }
}
