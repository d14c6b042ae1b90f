/*
 * Sets up one thumbnail cell in a painting grid. It sizes the cell's layers from the grid's cell
 * size and wires the click to open either the coloring scene or a detail view. It also loads the
 * thumbnail when the image becomes visible and frees it when the image is culled. Loads go through
 * the named "PaintItemLoad" coroutine queue, while releases run immediately. The texture loaded
 * from disk is owned by this component and destroyed on release or when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TORVILOR;
using DG.Tweening;
using Spine.Unity;
using System.IO;
using ColorMyWorld;
using UnityEngine.Events;
using AssetBundleBrowser.AssetBundlePacker;

namespace ColorMyWorld
{
    public class PaintItem : MonoBehaviour
    {
        public RectTransform paintBG;
        public RawImage paintShow;
        public RectTransform frame;
        public Image light;
        public ButtonBase buttonBase;
        /// <summary>
        /// Texture read from disk for this cell; ReleaseTexture destroys it.
        /// </summary>
        Texture2D savePaint;

        public void SetItem(PaintClass paintClass, PaintAreaShow paintAreaShow, int levelType)
        {
            Vector2 originSize = paintAreaShow.gridLayoutGroup.cellSize;
            paintShow.rectTransform.sizeDelta = originSize;
            frame.sizeDelta = originSize;
            paintBG.sizeDelta = originSize;
            // The glow is 36 units larger on each axis, e.g. a 200x300 cell gives a 236x336 light.
            light.rectTransform.sizeDelta = new Vector2(originSize.x + 36f, originSize.y + 36f);
            buttonBase.InitButton((obj) =>
            {
                // The first callback shows the full-screen mask, stops culling callbacks for this
                // cell and drops pending thumbnail loads.
                paintAreaShow.imageListSceneManager.allMask.gameObject.SetActive(true);
                paintShow.onCullStateChanged.RemoveAllListeners();
                CoroutineManager.Instance.ClearQueue("PaintItemLoad");
            }
            , (obj) =>
            {
                // levelType 6 opens the coloring scene through the Loading page, 7 opens the
                // detail viewer at index + 1, and any other value does nothing.
                if (levelType == 6)
                {
                    LockManager.myArt_picKey = paintClass.fileName;
                    UIBase<Loading>.Create(PageRequire.PageDic["Loading"], null, page =>
                    {
                        page.sceneName = "p001_Coloring";
                        page.targetKey = paintClass.key;
                        page.targetName = paintClass.fileName;
                        page.levelType = levelType;
                    });
                }
                else if (levelType == 7)
                {
                    MagicTavernHelper.Track("clickButton", 5);
                    UIBase<DetailPaintShow>.Create(PageRequire.PageDic["DetailPaintShow"], paintAreaShow.imageListSceneManager.screenCenter, page =>
                    {
                        page.paintAreaShow = paintAreaShow;
                        page.levelType = levelType;
                        page.currentIndex = paintClass.index + 1;
                        page.currentKey = paintClass.key;
                    });
                }
            }, ButtonBase.EffectTypes.SCALE);
            // onCullStateChanged passes true when the graphic is culled by its mask, so false
            // means visible and queues a load.
            paintShow.onCullStateChanged.AddListener((value) =>
            {
                if (value == false)
                {
                    CoroutineManager.Instance.QueueAction("PaintItemLoad", () =>
                    {
                        // A queued action can run after this item is destroyed; Unity's overloaded
                        // null check skips it then.
                        if (paintShow != null)
                        {
                            // The size is reset to the cell size before SetItemSize receives the
                            // loaded texture.
                            paintShow.rectTransform.sizeDelta = originSize;
                            print("========= " + paintClass.filePath);
                            savePaint = Texture2DIO.LoadTexture2DByIO(paintClass.filePath);
                            paintShow.rectTransform.SetItemSize(savePaint);
                            paintShow.texture = savePaint;
                        }
                    });
                }
                else
                {
                    CoroutineManager.Instance.ImmediateAction(() =>
                    {
                        if (paintShow != null)
                        {
                            paintShow.rectTransform.sizeDelta = originSize;
                            ReleaseTexture();
                        }
                    });
                }
            });
        }

        private void ReleaseTexture()
        {
            paintShow.texture = null;
            if (savePaint != null)
            {
                // Destroy frees the texture's native memory, which dropping the reference alone
                // does not.
                Destroy(savePaint);
            }
            savePaint = null;
        }

        private void OnDestroy()
        {
            ReleaseTexture();
        }
    }
}
