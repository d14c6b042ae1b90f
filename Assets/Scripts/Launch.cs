using System.Collections;
using AssetBundleBrowser.AssetBundlePacker;
using ColorMyWorld;
using CommonUI;
using TORVILOR;
using LitJson;
using MainApp;
using MainApp.Scripts.Common;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DownloadModule;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;
using Image = UnityEngine.UI.Image;

public class Launch : Loading {
    public SkeletonGraphic sgZH;
    public SkeletonGraphic sgEN;
    public Text copyRightText;
    public Text HealthText;
    
    /// <summary>
    /// Set in Awake. GetInstance returns null once the object is destroyed, because of Unity's
    /// object bool test.
    /// </summary>
    private static Launch instanceL;

    public static Launch GetInstance() {
        if (instanceL)
            return instanceL;

        return null;
    }

    void Awake()
    {
        instanceL = this;
    }

    IEnumerator Start() {
        // The health notice is shown only when the settings asset asks for it.
        HealthText.gameObject.SetActive(SettingReader.ScriptableObject.showHealthNotice);
        SkeletonGraphic sg;
        if (CJQUtil.isChinese) {
            sgZH.gameObject.SetActive(true);
            sg = sgZH;
        }
        else {
            sgEN.gameObject.SetActive(true);
            sg = sgEN;
        }

        if (SettingReader.ScriptableObject.showTorvilorGameCode && CJQUtil.isChinese) {
            copyRightText.text = SettingReader.ScriptableObject.GetCopyRightString();
        }
        else {
            copyRightText.text = null;
        }
        
        // Track 0 plays "aniShow" on a loop until the screen goes away.
        sg.AnimationState.SetAnimation(0, "aniShow", true);
        
        bg.color = Color.white;
        // The launch object, and the keyboard handler created below, survive later scene loads.
        DontDestroyOnLoad(this.gameObject);
        yield return null;

        // Created one frame after the launch object is kept; Start runs once per Launch component,
        // so each launch screen makes one handler.
        GameObject keyBoard = new GameObject("keyBoard");
        keyBoard.AddComponent<KeyBoardEventsHandler>();
        DontDestroyOnLoad(keyBoard.gameObject);
        yield return null;
    }
}
