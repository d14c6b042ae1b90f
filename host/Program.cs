using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>Registers the scenes, loads the first one and runs frames until Application.Quit.</summary>
    public static class Program
    {
        public static int Main()
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Launch);
            int frames = EngineLoop.RunUntilQuit();
            ShowLaunchScreen();
            Debug.Log("Quit after " + frames + " frames");
            return 0;
        }

        /// <summary>What the launch screen shows: the renderer is not here, so its state is printed.</summary>
        static void ShowLaunchScreen()
        {
            var launch = Object.FindObjectOfType<Launch>();
            if (launch == null)
                return;
            var spine = launch.sgZH.gameObject.activeSelf ? launch.sgZH : launch.sgEN;
            var track = spine.AnimationState.GetCurrent(0);
            Debug.Log("[Screen] language: " + (ColorMyWorld.CJQUtil.isChinese ? "chinese" : "english"));
            Debug.Log("[Screen] Spine " + spine.name + " plays " + (track == null ? "nothing" : "'" + track + "'" + (track.Loop ? " (loop)" : "")));
            Debug.Log("[Screen] copyright: " + (string.IsNullOrEmpty(launch.copyRightText.text) ? "(none)" : launch.copyRightText.text));
            Debug.Log("[Screen] health notice shown: " + launch.HealthText.gameObject.activeSelf);
        }
    }
}
