/*
 * Holds two home-scene tests, each started through the server and the licence-checked start.
 * DebugPageTests opens CommandPage with a corner tap gesture and checks that its buttons change
 * locks, ads and the scroll settings. BackKeyTests stacks two no-network notices and checks that
 * Escape closes the newest, then the older one, and only then asks the game to quit.
 */
using System.Linq;
using ColorMyWorld;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>The debug command page, opened by its hidden gesture in the home scene.</summary>
    public class DebugPageTests : GameTest
    {
        /// <summary>
        /// The press lasts one frame and the release the next. Unity screen coordinates start at
        /// the bottom left, so (10, Screen.height - 10) is near the top-left corner.
        /// </summary>
        static void TapAt(float x, float y)
        {
            Input.SetMouse(new Vector3(x, y), true);
            EngineLoop.Run(1);
            Input.SetMouse(new Vector3(x, y), false);
            EngineLoop.Run(1);
        }

        static void Tap(Component button)
        {
            EventSystem.Click(button.gameObject);
            EngineLoop.Run(1);
        }

        [Fact]
        public void FiveTapsInTheTopLeftCornerOpenThePageAndItsCommandsTakeEffect()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            Assert.True(RunUntilScene(Host.Scenes.Home));
            EngineLoop.Run(120);

            // Four corner taps, one tap in the middle, then four more corner taps must not open
            // the page; only the next corner tap does.
            for (int i = 0; i < 4; i++) TapAt(10, Screen.height - 10);
            TapAt(Screen.width / 2, Screen.height / 2); // a tap elsewhere starts the gesture over
            for (int i = 0; i < 4; i++) TapAt(10, Screen.height - 10);
            Assert.Null(Object.FindObjectOfType<CommandPage>());
            TapAt(10, Screen.height - 10);
            EngineLoop.Run(2);
            var page = Object.FindObjectOfType<CommandPage>();
            // The page sits under the object named Canvas, with p000 shown and p001 hidden.
            Assert.Equal("Canvas", page.transform.parent.name);
            Assert.True(page.p000.activeSelf);
            Assert.False(page.p001.activeSelf);

            // Picture "202" starts locked. The Lock-tagged objects remain after both unlock
            // buttons, and disappear only once ads are removed; clear restores both the ads and
            // the lock.
            Assert.True(LockManager.IsItemLock("202"));
            Tap(page.unlockPurchase);
            Assert.False(LockManager.IsItemLock("202"));
            Tap(page.unlockDaily);
            Assert.All(ParseJsonData.dailyData.artistKeyList, key => Assert.False(LockManager.IsItemLock(key)));
            Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Lock"));
            Tap(page.removeAds);
            Assert.True(AdUtil.IsAdsRemoved());
            Assert.Empty(GameObject.FindGameObjectsWithTag("Lock"));
            Tap(page.clear);
            Assert.False(AdUtil.IsAdsRemoved());
            Assert.True(LockManager.IsItemLock("202"));

            var scrolls = Object.FindObjectsOfType<NestedScrollRectForPage>();
            Assert.NotEmpty(scrolls);
            // Ending the edit with "75" must set angelMax on every NestedScrollRectForPage found
            // before the edit.
            page.angelMax.onEndEdit.Invoke("75");
            Assert.All(scrolls, scroll => Assert.Equal(75f, scroll.angelMax));

            Tap(page.closeBtn);
            Assert.Null(Object.FindObjectOfType<CommandPage>());
        }
    }

    /// <summary>The phone's back key, through the persistent key handler Launch creates.</summary>
    public class BackKeyTests : GameTest
    {
        static void Back()
        {
            Input.PressKey(KeyCode.Escape);
            EngineLoop.Run(90);
        }

        [Fact]
        public void TheBackKeyClosesTheTopPageThenTheNextThenLeavesTheGame()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            Assert.True(RunUntilScene(Host.Scenes.Home));
            EngineLoop.Run(120);
            new GameObject("keyBoard").AddComponent<KeyBoardEventsHandler>(); // as Launch.Start makes it

            var item = ImageListSceneManager.Instance.gallery.page.GetComponentsInChildren<UI_PageItem>(true).First(i => i.name == "201");
            // While offline, each click opens a new UI_NoNet, and m_Instance holds the most recent
            // one.
            Application.internetReachability = NetworkReachability.NotReachable;
            EventSystem.Click(item.buttonBase.gameObject);
            EngineLoop.Run(30);
            var first = UI_NoNet.m_Instance;
            EventSystem.Click(item.buttonBase.gameObject);
            EngineLoop.Run(30);
            var second = UI_NoNet.m_Instance;
            Assert.NotSame(first, second);

            // The equality checks use Unity's == operator, which treats a destroyed object as
            // null; quitting is requested only by the third Escape.
            Back();
            Assert.True(second == null);
            Assert.True(first != null);
            Back();
            Assert.True(first == null);
            Assert.False(EngineLoop.QuitRequested);
            Back();
            Assert.True(EngineLoop.QuitRequested);
        }
    }
}
