/*
 * Shows a theme's pictures in a popup grid, headed either by text (popupType 1) or by the theme's
 * icon and name. Start builds the header and close button, then loads the PageItem prefab and
 * creates one item for each artist key found in ParseJsonData. It then slides the content to y = 0
 * and only after that enables scrolling. LockManager.gallery_ThemePageIndex and picIndex are read
 * and written to restore where the player was.
 */
#region Using Directives

using UnityEngine;
using UnityEngine.UI;
using AssetBundleBrowser.AssetBundlePacker;
using DownloadModule;
using DG.Tweening;
using UnityEngine.Serialization;

#endregion

namespace ColorMyWorld
{
    public class UI_DetailPopupPage : UIBase<UI_DetailPopupPage>
    {
        [HideInInspector] public SubThemeClass themeData;
        public RawImage titleIcon;
        public ChangeTextByLanguage iconName;
        public Transform iconClose;
        public ButtonBase iconCloseBtn;

        public Image titleText;
        public ChangeTextByLanguage textName;
        public Transform textClose;
        public ButtonBase textCloseBtn;

        public RectTransform detailRT;
        public ScrollRect detailScroll;
        public GameObject detailItem;
        public GridLayoutGroup gridLayoutGroup;

        [HideInInspector] public ImageListSceneManager imageListSceneManager;
        [HideInInspector] public int index;

        // Start is called before the first frame update
        void Start()
        {
            // Type 1 uses the text header and pulls the scroll's top edge down by 125; its close
            // button leaves the saved theme index as it is.
            if (themeData.popupType == 1)
            {
                titleIcon.gameObject.SetActive(false);
                titleText.gameObject.SetActive(true);
                detailScroll.transform.GetComponent<RectTransform>().offsetMax = new Vector2(0, -125);

                iconCloseBtn.InitButton(null, (obj) =>
                {
                    Close();
                }, ButtonBase.EffectTypes.SCALE, "Common:button");
            }
            else
            {
                titleIcon.gameObject.SetActive(true);
                titleText.gameObject.SetActive(false);
                iconName.SetText(themeData.name);
                titleIcon.texture = MonoSingleton<DynamicAssetManager>.Instance.GetTexture(
                    themeData.iconPath + "|" + MonoSingleton<DownloadAssetBundleManager>.Instance.GetAssetName(
                        AssetType.ThemeGroup,
                        themeData.iconName + "_s"));

                // Closing an icon-headed popup clears the saved theme index, so no position is
                // restored next time.
                iconCloseBtn.InitButton(null, (obj) =>
                {
                    LockManager.gallery_ThemePageIndex = int.MaxValue;
                    Close();
                }, ButtonBase.EffectTypes.SCALE, "Common:button");
            }

            // Scrolling stays off during loading and the slide-in tween, and comes back on when
            // the tween completes.
            detailScroll.enabled = false;
            Vector3 detailOriginPos = detailScroll.content.transform.localPosition;
            ResourcesManager.LoadByRelativePathPromise(typeof(GameObject), PageRequire.PageDic["PageItem"])
                .Then((pageItemPrefab) =>
                {
                    for (int i = 0; i < themeData.artistkeyList.Count; i++)
                    {
                        // Keys missing from artistDataDic are skipped, but i still advances, so
                        // item indices follow positions in artistkeyList.
                        if (ParseJsonData.artistDataDic.TryGetValue(themeData.artistkeyList[i], out ArtistClass artistClass))
                        {
                            GameObject go = Instantiate(pageItemPrefab as GameObject, detailScroll.content.transform);
                            go.gameObject.name = artistClass.key;
                            go.GetComponent<UI_PageItem>().SetParam(artistClass, 2, gridLayoutGroup.cellSize, imageListSceneManager, i, 0, true, () =>
                            {
                                Close();
                            });
                        }
                    }
                }).Then(() =>
                {
                    detailScroll.content.transform.DOLocalMoveY(0, .2f).OnComplete(() =>
                    {
                        detailScroll.enabled = true;
                        // Restores only when both indices are set. verticalNormalizedPosition is 1
                        // at the top, hence 1 minus the ratio; e.g. picIndex 2 with 5 children
                        // gives 0.5.
                        if(LockManager.gallery_ThemePageIndex != int.MaxValue && LockManager.picIndex != int.MaxValue)
                        {
                            detailScroll.verticalNormalizedPosition = 1 - (float)LockManager.picIndex / (detailScroll.content.childCount - 1);
                            LockManager.picIndex = int.MaxValue;
                        }

                        // Stored after any restore, marking this popup's index for later
                        // reopening.
                        LockManager.gallery_ThemePageIndex = index;
                    });
                });
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
