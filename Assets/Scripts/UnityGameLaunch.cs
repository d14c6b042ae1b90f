/*
 * Waits for the asset bundle manager to finish launching. It then ties the Unity logger and the
 * remote console server to the profile's console flag, with both subscriptions living as long as
 * this game object.
 */
using System.Collections;
using System.Collections.Generic;
using TORVILOR;
using AssetBundleBrowser.AssetBundlePacker;
using AssetBundleBrowser.Core;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityToolbag.ConsoleServer;

public class UnityGameLaunch : MonoBehaviour
{
    IEnumerator Start()
    {
        // Any non-null value that is not a yield instruction just waits one frame.
        yield return 2;
        yield return new WaitUntil(() => MonoSingleton<AssetBundleManager>.Instance.WaitForLaunch());

        CoreDataModel.Profile.IsConsoleOpened.Subscribe(isEnabled =>
        {
            Debug.unityLogger.logEnabled = isEnabled;
        }).AddTo(this.gameObject);

        //测试开启console
        CoreDataModel.Profile.IsConsoleOpened.Subscribe(isEnabled =>
        {
            if (isEnabled)
            {
                Debug.unityLogger.logEnabled = true;
                UnityToolbag.ConsoleServer.ConsoleServer.Instance.StartServer(55055, true);
                return;
            }
            Debug.unityLogger.logEnabled = false;
            UnityToolbag.ConsoleServer.ConsoleServer.Instance.Stop();
        }).AddTo(this.gameObject);
    }
}
