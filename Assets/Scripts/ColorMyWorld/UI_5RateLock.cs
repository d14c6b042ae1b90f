/*
 * Lock overlay on a picture that requires a rating. A tap bounces the parent, opens UI_5Rate for
 * the same picture and blocks input with the scene mask until 0.1 s after the popup is created.
 * Once per second it reads the IsFiveRate flag and deactivates itself when the rating has been
 * given. The hidden fields must be assigned by the creator before Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class UI_5RateLock : UIBase<UI_5RateLock>
    {
        [HideInInspector]
        public Vector2 sizeDelta;

        [HideInInspector]
        public ImageListSceneManager imageListSceneManager;

        [HideInInspector]
        public string picKey;

        public RectTransform rectTransform;

        public Button button;
        bool canTouch = true;

        /// <summary>
        /// Overridden with empty bodies, so this overlay runs no open or close show.
        /// </summary>
        public override void OpenShow() { }

        public override void CloseShow() { }

        void Start()
        {

            rectTransform.sizeDelta = sizeDelta;
            // Clears earlier listeners so only this handler responds to the button.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => {
                if (canTouch)
                {
                    // canTouch stays false until the last sequence callback, so taps during the
                    // bounce are ignored.
                    canTouch = false;
                    if (imageListSceneManager != null)
                    {
                        imageListSceneManager.allMask.gameObject.SetActive(true);
                    }
                    // The popup is created after the bounce, then after a 0.1 s interval the mask
                    // is lifted and taps are accepted again.
                    var sequence = CJQUtil.PlayBounceAction(transform.parent);
                    sequence.AppendCallback(() =>
                    {
                        UIBase<UI_5Rate>.Create(PageRequire.PageDic["UI_5Rate"], imageListSceneManager.uiCanvas.transform, ui5Rate =>
                        {
                            ui5Rate.picKey = picKey;
                            ui5Rate.imageListSceneManager = imageListSceneManager;
                        });
                    });
                    sequence.AppendInterval(0.1f);
                    sequence.AppendCallback(() =>
                    {
                        if(imageListSceneManager != null)
                        {
                            imageListSceneManager.allMask.gameObject.SetActive(false);
                        }
                        canTouch = true;
                    });
                    sequence.Play();
                }
                
            });
            InvokeRepeating("RefreshStatus", 0, 1);
        }

        void RefreshStatus()
        {
            // The this != null test uses Unity's overloaded comparison, which is false once the
            // component is destroyed.
            if (this != null && PlayerPrefs.GetInt("IsFiveRate", 0) == 1)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // Stops the one-second polling started in Start.
            CancelInvoke("RefreshStatus");
        }
    }
}
