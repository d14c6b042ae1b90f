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
        }
    }
}
