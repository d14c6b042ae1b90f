/*
 * Sizes the native ad area when it appears and wires its close button; other code receives the
 * final rect through OnBannerShowEvents.
 */
using System.Collections;
using DG.Tweening;
using System.Linq;
using ColorMyWorld;
using TORVILOR;
using TORVILOR.MODULE;
using UnityEngine;
using UnityEngine.UI;

public class NativeAdUIAdapter : MonoBehaviour
{
    public RectTransform adArea;
    public Graphic closeBtn;

    public delegate void BannerShowCallback(RectTransform rectTransform);

    public static event BannerShowCallback OnBannerShowEvents;

    private float maxSafeAreaRatio = 2f;

    
    public static float safeHeight = 100;
    public static float normalHeight = 310;
    public static float bigHeight = 610;//废弃

    IEnumerator Start()
    {
        // Close button scale is the server percentage over 100, so 150 gives 1.5.
        closeBtn.transform.localScale = Vector3.one * GameLaunchPrefab.adsClosedValideClickRegin/100;

        // Closing schedules ads to return after adsClosedAgainShowTime, destroys this ad and
        // reports action 3017 to the native layer.
        EventTriggerListener.Get(closeBtn.gameObject).OnClick += (go, data) =>
        {
            CoroutineManager.Instance.DoAction(GameLaunchPrefab.AfterTenSecendsShowAds()); //开启广告
            Destroy(this.gameObject); //关掉广告
            LBNative.Instance.HandleActionCallback(0, "", (int) MixedpvTypeId.NativephoneAdCancel);
        };
        yield return null;
        // Lerp with t 0 returns logWidth, so scaleFactor equals Screen.width / 768.
        float logWidth = Mathf.Log(Screen.width / 768f, 2);
        float logHeight = Mathf.Log(Screen.height / 1663f, 2);
        float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, 0);
        float scaleFactor = Mathf.Pow(2, logWeightedAverage);
        float currentScaleFactor = adArea.root.GetComponent<Canvas>().scaleFactor;
        Canvas canvas = FindObjectsOfType<Canvas>().FirstOrDefault(t => t.name == "UICanvas" || t.name == "Canvas");
        if (canvas)
        {
            float ratio = safeHeight / Screen.height;
            float safeAreaScale = ratio * canvas.GetComponent<RectTransform>().rect.height;
            // Height is normalHeight plus, on tall screens, 100 screen pixels mapped to canvas
            // units. For 1536x3200 with canvas height 1600 and scaleFactor 2: 100/3200*1600 = 50,
            // times 2 over 2 is 50, giving 360.
            float resultHeight = normalHeight + (IsNotchScreen() ? safeAreaScale * scaleFactor / currentScaleFactor : 0);
            adArea.sizeDelta = new Vector2(adArea.sizeDelta.x, resultHeight);
            if (OnBannerShowEvents != null)
            {
                OnBannerShowEvents(adArea);
            }
        }
    }


    /// <summary>
    /// Tall means long side over short side above 1.9: 1080x2340 gives 2.17 (true), 1080x1920 gives
    /// 1.78 (false).
    /// </summary>
    public static bool IsNotchScreen()
    {
        return (Screen.height > Screen.width
                   ? (Screen.height * 1f / Screen.width)
                   : (Screen.width * 1f / Screen.height)) > (1.9f);
    }
}
