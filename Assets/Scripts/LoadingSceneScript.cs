/*
 * Switches scenes through an intermediate loading scene. Load records the target and current
 * scenes in static fields and adds the loading scene. The instance in that scene survives the
 * switch: it fades in, unloads the old scene, frees memory, waits LoadingWait seconds and until no
 * ad is playing, then loads the target in Single mode, fades out and destroys itself. While
 * IsLoading is set, calls to Load are ignored until that sequence ends.
 */
using DG.Tweening;
using TORVILOR;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingSceneScript : MonoBehaviour
{
    static string TargetSceneName       = "";
    static string CurrentSceneName      = "";
    static string LoadingSceneName      = "";
    static float  LoadingWait           = 0f;
    static bool   IsLoading             = false;

    //广告播放时阻塞场景切换
    static bool IsAdPlaying = false;

    public Slider ProgressBar;

    protected IEnumerator Start()
    {
        // The object is kept across the Single-mode load below, which would otherwise unload it
        // before it can fade out and clear IsLoading.
        DontDestroyOnLoad(gameObject);

        LBNative.Instance.OnGetFreeRewardVideoClose += OnGetFreeRewardVideoClose;

        var canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        yield return canvasGroup.DOFade(1, 0.2f).WaitForCompletion();

        if (CheckShouldShowAds())
            PlayAds();

        //卸载资源
        if (!string.IsNullOrEmpty(CurrentSceneName))
            SceneManager.UnloadSceneAsync(CurrentSceneName);
        DoGarbageCollection();

        yield return new WaitForSeconds(LoadingWait);

        yield return new WaitUntil(()=>!IsAdPlaying);

        //异步加载真正的场景
        yield return SceneManager.LoadSceneAsync(TargetSceneName, LoadSceneMode.Single);

        // The Single load already closes other scenes, the loading scene included; the isLoaded
        // check below keeps it from being unloaded twice.
        yield return canvasGroup.DOFade(0, 0.2f).WaitForCompletion();


        //卸载资源
        if (SceneManager.GetSceneByName(LoadingSceneName).isLoaded)
            SceneManager.UnloadSceneAsync(LoadingSceneName);

        IsLoading = false;
        Destroy(gameObject);
        yield break;
    }

    void OnDestroy()
    {
        LBNative.Instance.OnGetFreeRewardVideoClose -= OnGetFreeRewardVideoClose;
    }

    protected virtual void DoGarbageCollection()
    {
        Resources.UnloadUnusedAssets();

        GC.Collect();

        DoXluaGarbageCollection();
    }

    protected virtual void DoXluaGarbageCollection()
    {
    }

    protected virtual void OnGetFreeRewardVideoClose(string getFreeLockKey,int rewarded)
    {

    }

    protected virtual void ProgressTo(float progress)
    {
        if (ProgressBar)
            ProgressBar.DOValue(progress, 0.3f).OnUpdate(()=> { });
    }

    protected virtual void PlayAds()
    {

    }

    protected virtual bool CheckShouldShowAds()
    {
        return false;
    }

    /// <summary>
    /// Returns at once while a switch is in progress; by default it loads a scene named
    /// MainApp_LoadingScene and waits 1 second.
    /// </summary>
    public static void Load(string sceneName, string loadingSceneName = "MainApp_LoadingScene", float loadingWait = 1)
    {
        if (IsLoading)
            return;
        IsLoading = true;
        LoadingWait = loadingWait;
        TargetSceneName = sceneName;
        LoadingSceneName = loadingSceneName;
        CurrentSceneName = SceneManager.GetActiveScene().name;

        SceneManager.LoadScene(LoadingSceneName, LoadSceneMode.Additive);
    }
}
