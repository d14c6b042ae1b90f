/*
 * Overlay for a daily picture. A tap bounces its parent and opens the daily notice, and a check
 * every second hides the overlay once the picture is recorded as obtained. sizeDelta is applied in
 * Start, so it must be set right after creation.
 */
using DG.Tweening;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
	public class UI_DailyLock : UIBase<UI_DailyLock>
	{
		[HideInInspector]
		public string picKey;
		[HideInInspector]
		public Vector2 sizeDelta;
		[HideInInspector]
		public ImageListSceneManager imageListSceneManager;
		public RectTransform rectTransform;
		public Button button;
		private bool canTouch = true;
		private Image mImage;
		public override void OpenShow()
		{
		}
		public override void CloseShow()
		{
		}
		private void Start()
		{
			this.mImage = base.GetComponent<Image>();
			this.rectTransform.sizeDelta = this.sizeDelta;
			this.button.onClick.RemoveAllListeners();
			this.button.onClick.AddListener(delegate
			{
				// canTouch and the full-screen mask block repeat taps until 0.1 seconds after the
				// notice is created.
				if (!this.canTouch)
				{
					return;
				}
				
				this.canTouch = false;
				if (this.imageListSceneManager != null)
				{
					this.imageListSceneManager.allMask.gameObject.SetActive(true);
				}
				Sequence seq = CJQUtil.PlayBounceAction(base.transform.parent, null);
				seq.AppendCallback(delegate
				{
					UIBase<UI_DailyNotice>.Create(PageRequire.PageDic["UI_DailyNotice"], this.imageListSceneManager.uiCanvas.transform, null, null);
				});
				seq.AppendInterval(0.1f);
				seq.AppendCallback(delegate
				{
					if (this.imageListSceneManager != null)
					{
						this.imageListSceneManager.allMask.gameObject.SetActive(false);
					}
					this.canTouch = true;
				});
				seq.Play();
			});
			base.InvokeRepeating("RefreshStatus", 0f, 1f);
		}
		private void RefreshStatus()
		{
			// The check passes only while the image is not culled, so an overlay that is off
			// screen stays as it is.
			if (this != null && this.mImage && !this.mImage.canvasRenderer.cull && LockManager.IsItemGetted(this.picKey, "dailygetted"))
			{
				base.gameObject.SetActive(false);
			}
		}
		private void OnDestroy()
		{
			base.CancelInvoke("RefreshStatus");
		}
	}
}
