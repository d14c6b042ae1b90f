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
            Debug.Log("Quit after " + frames + " frames");
            return 0;
        }
    }
}
