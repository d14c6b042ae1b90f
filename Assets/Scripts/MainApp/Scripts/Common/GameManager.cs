using System;
using DownloadModule;
using UnityEngine;

namespace MainApp.Scripts.Common
{
    /// <summary>
    /// Starts the game behind the launch screen: the server's clock, the resource config and its
    /// tables, the daily tasks, the products, then the home scene's resources, reporting the
    /// download's progress through OnAssetBundleDownloadUpdate (done, total, what) before it calls
    /// OnStartGameCallback. The start sets the tables' language from the phone and tells the launch
    /// objects (OnStartGame) that the game has started, and hands the ad events to LockManager's analytics.
    /// </summary>
    public class GameManager : MonoSingleton<GameManager>
    {
        private const string P000 = "p000";

        public Action<float, float, string> OnAssetBundleDownloadUpdate;
        public Action OnStartGameCallback;

        public string GameName { get; private set; }

        public void StartGame(string gameName)
        {
            GameName = gameName;
            QuavaNor.WELVEVIA.LocalizeUtil.SetLanuage();
            TORVILOR.LBNative.Instance.Broadcast("OnStartGame");
            ColorMyWorld.LockManager.InitAll();
            MoreGame.PromoteManager.Instance.DoInit();
            var server = ServerManager.Instance;
            server.InitServer();
            server.Initialized(() =>
            {
                DownloadManager.Instance.InitDownload(ok =>
                {
                    if (!ok)
                    {
                        Debug.LogError("[GameManager] no resource config: the game can't start");
                        return;
                    }
                    ParseJsonData.ParseDataFromServer();
                    server.InitDailyTask(DownloadManager.Instance.ResConfigData.configVersion,
                        !server.ServerTime.IsSameDay(), tasksLoaded => DownloadP000());
                    server.InitServerProducts(null);
                });
            });
        }

        private void DownloadP000()
        {
            ReportProgress(0);
            DownloadManager.Instance.StartDownLoadP000(ReportProgress, ok =>
            {
                if (!ok)
                    Debug.LogError("[GameManager] some home resources did not download");
                ReportProgress(1);
                if (OnStartGameCallback != null)
                    OnStartGameCallback();
            });
        }

        private void ReportProgress(float done)
        {
            if (OnAssetBundleDownloadUpdate != null)
                OnAssetBundleDownloadUpdate(done, 1, P000);
        }
    }
}
