/*
 * Does Unity's part for the scenes, which are not written: per scene name, the root objects and
 * their manager components. Objects made with EngineLoop.Placeholder stand for scene art: what the
 * code finds below them, or the fields it reads, are blank placeholders.
 */
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        /// <summary>The launch scene, the first the game loads.</summary>
        public const string Launch = "p008_0_Launch";
        /// <summary>The loading scene the launch hands on to; its Loading page loads the home scene.</summary>
        public const string Loading = "p008_1_Loading";
        /// <summary>The home scene.</summary>
        public const string Home = "p000_Start";
        /// <summary>The additive scene LoadingSceneScript.Load shows between two scenes.</summary>
        public const string MainAppLoading = "MainApp_LoadingScene";

        public static void Register()
        {
            EngineLoop.RegisterScene(Launch, () =>
            {
                var root = new GameObject("GameLaunch");
                root.AddComponent<GameLaunchPrefab>();
                root.AddComponent<UnityGameLaunch>();

                var canvas = EngineLoop.Placeholder("LaunchCanvas");
                canvas.AddComponent<Canvas>();
                var launch = canvas.AddComponent<Launch>();
                launch.sgZH.gameObject.SetActive(false);
                launch.sgEN.gameObject.SetActive(false);
                canvas.AddComponent<LaunchSceneScript>();
            });

            EngineLoop.RegisterScene(Loading, () =>
            {
                EngineLoop.Placeholder("Loading").AddComponent<ColorMyWorld.Loading>();
            });

            EngineLoop.RegisterScene(Home, () =>
            {
                EngineLoop.Placeholder("Canvas").AddComponent<Canvas>();
            });

            EngineLoop.RegisterScene(MainAppLoading, () =>
            {
                EngineLoop.Placeholder("LoadingCanvas").AddComponent<LoadingSceneScript>();
            });

            Prefabs();
        }

        /// <summary>
        /// The Resources prefabs the offered modules open, as a designer laid them out: what the
        /// code expects to find set (the day tiles, graphics, the video icon's state texture).
        /// </summary>
        static void Prefabs()
        {
            foreach (var path in new[] { "ClaimCoinL", "ClaimCoinP" })
            {
                var claim = Resources.Load<GameObject>(path).GetComponent<ClaimCoinScript>();
                claim.videoIcon.texture = Resources.Load<Texture2D>("ClaimCoin/ads_s");
            }

            foreach (var path in new[] { "DailyBonusPanel", "DailyBonusPanel_Portrait" })
            {
                var bonus = Resources.Load<GameObject>(path).GetComponent<TORVILOR.MODULE.DailyBonus.DailyBonusMainScript>();
                bonus.closeBtn = EngineLoop.Placeholder("closeBtn", bonus.transform).AddComponent<UnityEngine.UI.Image>();
                bonus.boxCloseBtn = EngineLoop.Placeholder("boxCloseBtn", bonus.boxPanel.transform).AddComponent<UnityEngine.UI.Image>();
                foreach (var box in new Component[] { bonus.boxAnim, bonus.boxGetMoreBtn, bonus.boxGiftRoot, bonus.boxThanksBtn, bonus.boxPanelTitle, bonus.boxCoinText, bonus.giftItem })
                    box.transform.SetParent(bonus.boxPanel.transform, false);
                bonus.boxPanel.SetActive(false);
                bonus.giftRoot.gameObject.AddComponent<UnityEngine.UI.Image>();
                bonus.boxGiftRoot.gameObject.AddComponent<UnityEngine.UI.Image>();
                bonus.videoIcon.texture = bonus.boxVideoIcon.texture = Resources.Load<Texture2D>("ClaimCoin/ads_s");
                var tiles = EngineLoop.Placeholder("Tiles", bonus.dayPanel.transform);
                tiles.AddComponent<Canvas>();
                bonus.days = new TORVILOR.MODULE.DailyBonus.BonusItemScript[5];
                for (var i = 0; i < bonus.days.Length; i++)
                {
                    var day = EngineLoop.Placeholder("Day" + (i + 1), tiles.transform);
                    day.AddComponent<UnityEngine.UI.Image>();
                    bonus.days[i] = day.AddComponent<TORVILOR.MODULE.DailyBonus.BonusItemScript>();
                }
            }
        }
    }
}
