using System.Collections;
using MainApp.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    /// <summary>
    /// The loading page: it covers the screen, survives the scene change and loads sceneName
    /// (the home scene unless its opener sets another, with the picture's key, name and level type
    /// for the colouring scene). The scene it loads closes it when ready.
    /// </summary>
    public class Loading : UIBase<Loading>
    {
        public Image bg;
        public string sceneName = "p000_Start";
        public string targetKey;
        public string targetName;
        public int levelType;
        /// <summary>Set when the complete page sends the player home.</summary>
        public bool isFromComplete;

        private static Loading s_instance;

        public static Loading GetInstance()
        {
            if (s_instance)
                return s_instance;
            return null;
        }

        void Awake()
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }

        IEnumerator Start()
        {
            // The opener's callback sets the target after Create returns. A picture's bundle is
            // fetched before the colouring scene opens it; a failed fetch leaves the page it came from.
            yield return null;
            if (sceneName != "p001_Coloring")
            {
                SceneResourcesManager.LoadSceneAsync(sceneName);
                yield break;
            }
            DownloadModule.DownloadManager.Instance.StartDownLoadP001(int.Parse(targetKey), null, ok =>
            {
                if (ok)
                    SceneResourcesManager.LoadSceneAsync(sceneName);
                else
                    Close();
            });
        }
    }
}
