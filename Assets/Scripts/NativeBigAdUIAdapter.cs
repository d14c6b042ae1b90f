/*
 * Sizes a large native advert panel and wires its close button. Start scales and hooks up the
 * close button, then waits one frame. It then sets adArea's height to a fixed base, adding on tall
 * screens an extra strip converted into canvas units, and hands adArea to OnBannerShowEvents
 * subscribers.
 */
using System.Collections;
using System.Linq;
using TORVILOR;
using TORVILOR.MODULE;
using UnityEngine;

public class NativeBigAdUIAdapter : MonoBehaviour
{
    public static float safeHeight = 100f;//安全高度
    public static float normalHeight = 610f;//正常高度

    public delegate void BigBannerShowCallback(RectTransform rectTransform);
    public static event BigBannerShowCallback OnBannerShowEvents;

    public RectTransform adArea;
    public UnityEngine.UI.Graphic closeBtn;

    IEnumerator Start()
    {  
        // adsClosedValideClickRegin is read as a percentage: 150 gives the button 1.5 times its
        // normal scale.
        closeBtn.transform.localScale = Vector3.one * GameLaunchPrefab.adsClosedValideClickRegin / 100;
        // Closing queues the delayed ad coroutine, destroys the whole panel and then reports
        // action 3017 to the native layer.
        EventTriggerListener.Get(closeBtn.gameObject).OnClick += (go, data) =>{
            Singleton<CoroutineManager>.Instance.DoAction(GameLaunchPrefab.AfterTenSecendsShowAds());
            Destroy(gameObject);
            LBNative.Instance.HandleActionCallback(0, "", (int) MixedpvTypeId.NativephoneAdCancel);
        };
        yield return null;
        
        //调节Canvas ReferenceResolution 高度 与 昨天预留下来的区域一致
        float logWidth = Mathf.Log(Screen.width / 768f, 2);
        float logHeight = Mathf.Log(Screen.height / 1366f, 2);
        // With weight 0 Lerp returns logWidth, so scaleFactor works out to Screen.width / 768; a
        // 1536-wide screen gives 2.
        float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, 0);
        float scaleFactor = Mathf.Pow(2, logWeightedAverage);
        float currentScaleFactor = adArea.root.GetComponent<Canvas>().scaleFactor;

        var canvas = GameObject.FindObjectsOfType<Canvas>().FirstOrDefault(t=> t.name == "UICanvas" || t.name == "Canvas");
        // If neither canvas name is found, nothing is resized and no event fires.
        if(canvas)
        {
            float ratio = safeHeight / Screen.height;
            float canvasHeight = ratio * canvas.GetComponent<RectTransform>().rect.height;
            float height = normalHeight+(IsNotchScreen()? canvasHeight * scaleFactor/currentScaleFactor : 0);
            adArea.sizeDelta = new Vector2(adArea.sizeDelta.x, height);
            if (OnBannerShowEvents != null)
            {
                OnBannerShowEvents(adArea);
            }
        }
    }

    public static bool IsNotchScreen()
    {
        // Compares the long side to the short side in either orientation: 1125x2436 gives about
        // 2.17 and counts, while 1080x1920 gives about 1.78 and does not.
        var scale = (Screen.height > Screen.width ? Screen.height * 1f / Screen.width : Screen.width * 1f / Screen.height);
        return scale > 1.9f;
    }
}
