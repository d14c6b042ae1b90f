/*
 * Drives the result page shown after a picture is finished. Start loads the saved picture into the
 * preview and wires the Play, Save, Share, Redraw and Continue buttons, spreading the work over
 * several frames before it enables the vertical layout. Play lazily builds the picture's animated
 * asset over the preview and replays its parts disappearing in finish order. The Play button
 * appears only once that asset exists locally or its download completes. Close tweens the page out
 * and, unless isAutoPlay is set, loads the start scene before the page destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DownloadModule;
using DG.Tweening;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;
namespace ColorMyWorld
{
	public class UI_CompletePage : UIBase<UI_CompletePage>
	{
		public RectTransform paintItemRT;
		public RectTransform paintBGRT;
		public RawImage paintShow;
		public RectTransform paintShowRT;
		public ButtonBase btn_Play;
		public Transform AnimPoint;
		public ButtonBase btn_Go;
		public ChangeTextByLanguage goText;
		public ButtonBase btn_Redraw;
		public ChangeTextByLanguage redrawText;
		public ButtonBase btn_Share;
		public ChangeTextByLanguage shareText;
		public ButtonBase btn_Save;
		public ChangeTextByLanguage saveText;
		public ChangeTextByLanguage noticeText1;
		public ChangeTextByLanguage noticeText2;
		public RectTransform commonBtnRect;
		public DOTweenAnimation breathAnim;
		[HideInInspector]
		public bool isAutoPlay;
		[HideInInspector]
		public string iconKey;
		[HideInInspector]
		public string iconName;
		private GameObject animGo;
		private List<PartController> partList;
		public RectTransform vlayout;
		private NativeBigAdUIAdapter.BigBannerShowCallback m_bannerShowCallback;
		/// <summary>
		/// If iconKey has no artist entry, all button setup is skipped; only the layout enable at
		/// the end still runs.
		/// </summary>
		private IEnumerator Start()
		{
			this.noticeText1.SetText("result:congrats");
			this.noticeText2.SetText("result:share");
			this.redrawText.SetText("button:redraw");
			this.goText.SetText("button:continue");
			this.saveText.SetText("button:save");
			this.shareText.SetText("button:share");
			this.breathAnim.DOPlay();
			ArtistClass artistData;
		    if (ParseJsonData.artistDataDic.TryGetValue(this.iconKey, out artistData))
			{
				string themeKeys = "";
				bool hasTheme = ParseJsonData.artistCorrespondThemeDic.TryGetValue(this.iconKey, out themeKeys);
				MagicTavernHelper.Track("resultPage", new object[]
				{
					0,
					this.iconKey,
					hasTheme ? themeKeys : ""
				});
				Texture2D saveTex = Texture2DIO.LoadTexture2DByIO(CJQUtil.GetRuntimeSVGIconPath(this.iconKey));
				// The background is 50 units larger than the fitted preview in each dimension, so
				// 600x800 becomes 650x850.
				Vector2 paintSize = CJQUtil.SetItemSize(this.paintShowRT, saveTex,default(Vector2));
				this.paintBGRT.sizeDelta = new Vector2(paintSize.x + 50f, paintSize.y + 50f);
				this.paintShow.texture = saveTex;
				yield return null;
				this.btn_Play.InitButton(null, delegate(GameObject obj)
				{
				    // The asset is built on the first press only, and later presses reuse animGo
				    // and the sorted partList. The instance is scaled on each axis so its rect
				    // matches the preview's rect.
				    if (this.animGo == null)
				    {
				        GameObject[] gameObjectArray =
				            DownloadAssetBundleManager.Instance.LoadAllAssets<GameObject>(artistData.svgPath);
				        if (gameObjectArray != null && gameObjectArray.Length > 0)
				        {
				            this.animGo = UnityEngine.Object.Instantiate<GameObject>(gameObjectArray[0], this.AnimPoint);
				            Rect rect = this.animGo.GetComponent<RectTransform>().rect;
				            this.animGo.transform.localScale = new Vector3(this.paintShow.rectTransform.rect.width / rect.width,
				                this.paintShow.rectTransform.rect.height / rect.height, 1f);
				            this.animGo.transform.localPosition = Vector3.zero;
				            CanvasController canvasController = this.animGo.GetComponent<CanvasController>();
				            canvasController.InitFromDetail(this.iconKey);
				            this.partList = new List<PartController>(canvasController.listParts);
				            // AnimEffect hides the parts in this order of ascending FinishIndex.
				            this.partList.Sort((PartController aPart, PartController bPart) =>
				            {
				                return aPart.subTextureMsg.FinishIndex.CompareTo(bPart.subTextureMsg.FinishIndex);
				            });
				        }
				    }
					if (this.animGo != null)
					{
						// Any running replay is stopped and every part is reactivated, so each
						// press restarts from the full picture.
						this.StopCoroutine("AnimEffect");
						using (List<PartController>.Enumerator enumerator = this.partList.GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								PartController part = enumerator.Current;
								part.gameObject.SetActive(true);
							}
						}
						this.StartCoroutine("AnimEffect");
					}
				}, ButtonBase.EffectTypes.SCALE);
				// The button stays hidden until the asset path exists. Otherwise a download
				// starts, and its completion callback shows the button.
				this.btn_Play.gameObject.SetActive(false);
				yield return null;
				if (LBNative.Instance.IsPathExist(artistData.svgPath))
				{
					this.btn_Play.gameObject.SetActive(true);
				}
				else
				{
					this.DownloadP001Res(int.Parse(artistData.key));
				}
				yield return null;
				this.btn_Save.InitButton(null, delegate(GameObject obj)
				{
					MagicTavernHelper.Track("resultPage", new object[]
					{
						2,
						this.iconKey,
						themeKeys
					});
					LBNative.Instance.SaveTextureToSystemAlbum(saveTex, "ColorMyWorld");
				}, ButtonBase.EffectTypes.SCALE);
				this.btn_Share.InitButton(null, delegate(GameObject obj)
				{
					MagicTavernHelper.Track("resultPage", new object[]
					{
						3,
						this.iconKey,
						themeKeys
					});
					// The texture is first written to a temp file because SharePhoto takes a file
					// path.
					string sharePhotoPath = CJQUtil.GetWritableFolderPath(Application.productName) + "/Temp/SharePhoto.png";
					Texture2DIO.SaveTexture(saveTex, sharePhotoPath);
					LBNative.Instance.SharePhoto(sharePhotoPath, "", CommonTemplateByte.Instance.Tem(new object[]
					{
						LBNative.Instance.GetChannelName()
					}).FACEBOOK_APPID);
				}, ButtonBase.EffectTypes.SCALE);
				this.btn_Redraw.InitButton(null, delegate(GameObject obj)
				{
					MagicTavernHelper.Track("resultPage", new object[]
					{
						1,
						this.iconKey,
						themeKeys
					});
					// Redraw erases the finished state: it removes the completion entry, deletes
					// the saved json and icon files and saves completeArtDic, then loads the
					// coloring scene for this key.
					if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(this.iconKey))
					{
						ParseJsonData.completeArtClass.completeArtDic.Remove(this.iconKey);
					}
					Texture2DIO.DeleteFile(CanvasController.GetRuntimeJsonPath(this.iconKey));
					Texture2DIO.DeleteFile(CJQUtil.GetRuntimeSVGIconPath(this.iconKey));
					JsonTool.SaveJson(ParseJsonData.completePath, ParseJsonData.completeArtClass);
					UIBase<Loading>.Create(PageRequire.PageDic["Loading"], null, delegate(Loading loading)
					{
						loading.sceneName = "p001_Coloring";
						loading.targetKey = this.iconKey;
						loading.targetName = this.iconName;
						loading.levelType = 5;
					}, null);
				}, ButtonBase.EffectTypes.SCALE);
				this.btn_Go.InitButton(delegate(GameObject obj)
				{
					this.btn_Go.ButtonState(false);
				}, delegate(GameObject obj)
				{
					MagicTavernHelper.Track("resultPage", new object[]
					{
						4,
						this.iconKey,
						themeKeys
					});
					this.Close();
				}, ButtonBase.EffectTypes.SCALE);
			}
			yield return null;
			// Enabled only after a frame has passed, once the buttons are set up.
			this.vlayout.GetComponent<VerticalLayoutGroup>().enabled = true;
			yield break;
		}
		public void DownloadP001Res(int id)
		{
			// Progress is ignored. The this != null checks use Unity's destroyed-object
			// comparison, because the page can be destroyed before the download ends. On failure a
			// tip page opens; its yes callback closes this page and its other callback retries
			// with the same id.
			DownloadManager.Instance.StartDownLoadP001(id, delegate(float value)
			{
			}, delegate(bool isComplete)
			{
				if (isComplete)
				{
					if (this != null)
					{
						this.btn_Play.gameObject.SetActive(true);
					}
				}
				else if (this != null)
				{
					UIBase<UI_DownloadTip>.Create(PageRequire.PageDic["UI_DownloadTip"], base.transform.parent, delegate(UI_DownloadTip page)
					{
						page.yesExCallBack = delegate
						{
							this.Close();
						};
					}, delegate(UI_DownloadTip page)
					{
						this.DownloadP001Res(id);
					});
				}
			});
		}
		public override void Close()
		{
			this.CloseShow();
			DG.Tweening.DOTween.Kill(base.transform, false);
			// Other tweens on the transform are killed so the scale-out starts from the current
			// scale. The object is destroyed only when the scale-out completes.
			base.transform.DOScale(this.endValue, this.endDura).SetEase(Ease.InBack).OnComplete(delegate
			{
				if (!this.isAutoPlay)
				{
					UIBase<Loading>.Create(PageRequire.PageDic["Loading"], null, delegate(Loading loading)
					{
						loading.sceneName = "p000_Start";
						loading.isFromComplete = true;
						loading.targetKey = this.iconKey;
					}, null);
				}
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}
		private IEnumerator AnimEffect()
		{
			// Waits before each part and then hides it, so parts disappear one every 0.3 seconds,
			// the first at 0.3 seconds. The coroutine is started and stopped by name, which
			// StopCoroutine(string) needs.
			if (this.partList.Count > 0)
			{
				WaitForSeconds dura = new WaitForSeconds(0.3f);
				using (List<PartController>.Enumerator enumerator = this.partList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						PartController partValue = enumerator.Current;
						yield return dura;
						partValue.gameObject.SetActive(false);
					}
					yield break;
				}
			}
			yield break;
		}
		private void OnDestroy()
		{
			this.StopCoroutine("AnimEffect");
			if (this.m_bannerShowCallback != null)
			{
				NativeBigAdUIAdapter.OnBannerShowEvents -= this.m_bannerShowCallback;
			}
		}
	}
}
