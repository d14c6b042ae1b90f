/*
 * Builds the settings panel from the "GameSettingPanel" prefab in Resources, under the given
 * canvas, and binds each button. Link buttons open their URL through LBNative, store and back run
 * the caller's actions, and the redeem button passes the typed code to RedeemCodeService. The
 * returned GameSettingPanelScript stays until Close destroys it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORVILOR
{
    /// <summary>
    /// Opens the game-settings panel over a canvas, its links and buttons wired to the given pages and callbacks;
    /// a redeem code the service accepts hands what it gives to onRedeemUsed.
    /// </summary>
    public static class GameSettingManager
    {
        public static GameSettingPanelScript Show(bool isLandscape, string privacyUrl, string userTermsUrl, string forParentsUrl,
            Action onClickStore, Action onClickBack, Action<int> onRedeemUsed, bool isShowStore, Canvas renderCanvas,
            string appId, string rateUrl, string followUrl, string contactUrl)
        {
            var panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("GameSettingPanel"), renderCanvas.transform);
            var script = panel.GetComponent<GameSettingPanelScript>();
            // Hidden unless the store is wanted and there is an action to run.
            script.storeBtn.gameObject.SetActive(isShowStore && onClickStore != null);
            Wire(script.storeBtn, onClickStore);
            Wire(script.backBtn, onClickBack);
            Wire(script.privacyBtn, () => LBNative.Instance.OpenURL(privacyUrl));
            Wire(script.userTermsBtn, () => LBNative.Instance.OpenURL(userTermsUrl));
            Wire(script.forParentsBtn, () => LBNative.Instance.OpenURL(forParentsUrl));
            Wire(script.rateUsBtn, () => LBNative.Instance.OpenURL(rateUrl));
            Wire(script.followBtn, () => LBNative.Instance.OpenURL(followUrl));
            Wire(script.contactBtn, () => LBNative.Instance.OpenURL(contactUrl));
            script.onRedeemUsed = onRedeemUsed;
            // Reads script.onRedeemUsed when tapped, not when wired, so setting that field later
            // redirects the reward; a code that is not accepted does nothing.
            Wire(script.redeemBtn, () =>
            {
                int value;
                if (RedeemCodeService.Use(script.redeemInput.text, out value) && script.onRedeemUsed != null)
                    script.onRedeemUsed(value);
            });
            return script;
        }

        /// <summary>
        /// RemoveAllListeners first drops any listeners added in code earlier on that button; a
        /// null action leaves the button doing nothing when tapped.
        /// </summary>
        private static void Wire(Button button, Action action)
        {
            button.onClick.RemoveAllListeners();
            if (action != null)
                button.onClick.AddListener(() => action());
        }
    }

    /// <summary>The game-settings panel.</summary>
    public class GameSettingPanelScript : MonoBehaviour
    {
        public Button backBtn;
        public Button storeBtn;
        public Button privacyBtn;
        public Button userTermsBtn;
        public Button forParentsBtn;
        public Button rateUsBtn;
        public Button followBtn;
        public Button contactBtn;
        public InputField redeemInput;
        public Button redeemBtn;
        /// <summary>Gets what a used redeem code gives (0: the ads removed).</summary>
        public Action<int> onRedeemUsed;

        public void Close()
        {
            Destroy(gameObject);
        }
    }
}
