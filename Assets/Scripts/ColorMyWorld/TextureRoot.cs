/*
 * Turns touch or mouse input over a coloring canvas into panning, pinch zoom and tap-to-color
 * actions, runs the find, auto-draw and color-bomb props, and captures and records the artwork
 * when drawing completes. Init must run first because nearly every method reads manager or
 * targetRectTransform, and StartGame then opens input by setting canPaint. Update polls input each
 * frame: TouchListener keeps per-gesture state in touchType, prePos1, prePos2 and clickedUI, while
 * FindListener drops the find ring once its part is no longer active. Every pan and zoom is passed
 * through CorrectBoundary, which clamps scale and position. partCache and ringCache are shared by
 * Find, the three coloring paths and FindListener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using DG.Tweening;
using Spine.Unity;
using TORVILOR;
using Game.ColoringMyWorld.CSScripts.Common;
using AssetBundleBrowser.AssetBundlePacker;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace ColorMyWorld
{
    /// <summary>
    /// 响应触摸事件
    /// </summary>
    public class TextureRoot : MonoBehaviour
    {
        /// <summary>
        /// Fetched lazily in UpdateArea and resized there to match this object's RectTransform.
        /// </summary>
        private BoxCollider2D area;
        [Tooltip("false:编辑器模式，可用鼠标画图，无法缩放；true:响应touch事件，支持缩放，鼠标失效，需要真机测试")]
        public bool allowZoom;
        /// <summary>
        /// Set by StartGame and cleared at the start of CompleteDraw; while false, TouchListener
        /// and Zoom return at once.
        /// </summary>
        private bool canPaint;
        [Tooltip("缩放和绘图判断间隔帧数。点击后优先判断缩放，间隔X帧后，判断为绘图")] public int zoomDrawingInterval = 3;

        /// <summary>
        /// Gesture class for the current touch sequence: Click on first contact, Move once a drag
        /// passes moveThreshold, Zoom when a second finger is down. Only Click at release colors a
        /// part.
        /// </summary>
        private TouchType touchType;
        private enum TouchType
        {
            None,
            Move,
            Click,
            Zoom,
        }

        private bool isMouseDown = false;
        /// <summary>
        /// Set when a touch lands on UI in zoom mode and cleared only after every finger lifts, so
        /// a gesture that began on UI never pans, zooms or colors the canvas.
        /// </summary>
        private bool clickedUI;

        [FormerlySerializedAs("CanvasMinScale")] [Tooltip("画布最小scale")] public float canvasMinScale = 0.2f;
        [Tooltip("画布默认scale")] public float canvasNormalSize = 0.25f;
        [Tooltip("画布最大scale")] public float canvasMaxScale = 1.5f;
        /// <summary>
        /// World-space radius of the circle cast in ClickArea.
        /// </summary>
        [Tooltip("点击判断半径")] public float clickRadius = 0.1f;
        /// <summary>
        /// Compared with the world-space distance from the last recorded touch sample; below it
        /// nothing moves and the touch stays a Click.
        /// </summary>
        [Tooltip("移动判断")] public float moveThreshold = 0.2f;
        /// <summary>
        /// Find divides this by the number label's size: a label 400 wide gives a target scale of
        /// 0.5 before clamping.
        /// </summary>
        [Tooltip("查找标准大小")] public float stdFindScale = 200;

        /// <summary>
        /// positiveInfinity is the "no sample yet" marker; code tests only the x component with
        /// IsPositiveInfinity.
        /// </summary>
        private Vector3 prePos1 = Vector3.positiveInfinity;
        private Vector3 prePos2 = Vector3.positiveInfinity;
        private const string SVG_TARGET_LAYER = "SvgTarget";
        private DoodleSceneManager manager;
        RectTransform targetRectTransform;
        private Rigidbody2D targetRigidbody2D;

        /// <summary>
        /// Part highlighted by Find and its ring; both are cleared together whenever the ring is
        /// destroyed.
        /// </summary>
        private PartController partCache;
        private GameObject ringCache;

        /// <summary>
        /// manager and targetRectTransform must be assigned before ResetCanvas and UpdateArea,
        /// which read them. allowZoom is forced on here, overriding the inspector value.
        /// </summary>
        public void Init(DoodleSceneManager manager)
        {
            this.manager = manager;
            targetRectTransform = manager.SvgTexture.GetComponent<RectTransform>();
            targetRigidbody2D = manager.SvgTexture.GetComponent<Rigidbody2D>();
            ResetCanvas();
            UpdateArea();
            allowZoom = true;
        }

        public void StartGame()
        {
            canPaint = true;
            Input.multiTouchEnabled = true;
        }

        /// <summary>
        /// Scales size by the target-to-canvas lossyScale ratio to undo the adaptive canvas scale,
        /// then by Screen.width over the reference width to get pixels. Example: canvas 0.01,
        /// target 0.0025 gives 0.25, so 1000 becomes 250; a 1080-wide screen with a 720 reference
        /// gives 1.5, so 375 pixels. The clip rect is centered on this component's screen position.
        /// </summary>
        public Texture2D Capture(Vector2 size, int layer = -1, bool isTransparent = false)
        {
            //画布为AdaptiveSize,分辨率会动态调整。获取未计算画布缩放的显示大小
            var canvasScale = manager.Canvas.transform.lossyScale;
            var targetScale = manager.SvgTexture.transform.lossyScale;
            var correctScale = new Vector2(targetScale.x / canvasScale.x, targetScale.y / canvasScale.y);
            size *= correctScale;

            var scPos = Camera.main.WorldToScreenPoint(transform.position);
            var scaler = manager.Canvas.GetComponent<CanvasScaler>();
            float scale = Screen.width / scaler.referenceResolution.x;
            Vector2 trueSize = new Vector2(size.x * scale, size.y * scale);

            // In this method the returned texture supplies only its height; the pixels come from
            // LBCaptureHelper.s_lastCSRender.
            Texture2D capture = LBCaptureHelper.CaptureScreen(isTransparent, layer);

            // Off Direct3D 11/12 the screen y is used directly as the rect's y; on those APIs it
            // is measured from the top as capture.height minus scPos.y.
            bool bottomVPos = SystemInfo.graphicsDeviceType != GraphicsDeviceType.Direct3D11 &&
                              SystemInfo.graphicsDeviceType != GraphicsDeviceType.Direct3D12;

            // Only the left edge is clamped horizontally: a center 100 px from the left with a
            // 187.5 px half-width shrinks the width to 200, so the rect starts at 0.
            if (scPos.x < trueSize.x * 0.5)
                trueSize.x = scPos.x * 2f;
            // Vertical clamping against both edges happens only when bottomVPos is true; on
            // Direct3D 11/12 the height is left unchanged.
            if (bottomVPos)
            {
                if (scPos.y < trueSize.y * 0.5)
                    trueSize.y = scPos.y * 2f;
                else if (capture.height - scPos.y < trueSize.y * 0.5)
                    trueSize.y = (capture.height - scPos.y) * 2f;
            }

            // All rect values are floored to whole pixels before clipping.
            return Texture2DIO.ClipRenderTextureToTexture2D(
                LBCaptureHelper.s_lastCSRender,
                new Rect(
                    Mathf.Floor(scPos.x - trueSize.x * 0.5f),
                    Mathf.Floor(bottomVPos ? scPos.y - trueSize.y * 0.5f : capture.height - scPos.y - trueSize.y * 0.5f),
                    Mathf.Floor(trueSize.x), Mathf.Floor(trueSize.y)), isTransparent);
        }

        /// <summary>
        /// Requires targetRectTransform, so this is only valid after Init has run.
        /// </summary>
        public void UpdateArea()
        {
            if (area == null)
                area = GetComponent<BoxCollider2D>();
            area.size = GetComponent<RectTransform>().rect.size;

            CorrectBoundary(targetRectTransform);
        }


        /// <summary>
        /// Disables painting and multitouch, then, only if something was colored, hides labels and
        /// overlays, captures the SvgTarget layer, saves a 720-px-tall PNG and writes both progress
        /// JSON files. With playAnim, the canvas tweens home, the key is removed from the
        /// incomplete map and stamped in the complete map. Without it, the canvas snaps home, the
        /// time is written to the incomplete map, and the capture is uploaded.
        /// </summary>
        public IEnumerator CompleteDraw(bool playAnim)
        {
            canPaint = false;
            Input.multiTouchEnabled = false;
            Texture2D icon;
            string iconPath;
            var target = manager.SvgTexture.transform;
            if (playAnim)
            {
                // The 0.3 s wait matches these tween durations, so the capture is taken after the
                // canvas has settled.
                target.DOScale(Vector3.one * canvasNormalSize, 0.3f);
                target.DOLocalMove(Vector3.zero, 0.3f);
                yield return new WaitForSeconds(0.3f);

                if (manager.DidColor)
                {

                    // The file name depends only on RKey, so each save overwrites the previous
                    // icon for that artwork.
                    iconPath = LBNative.Instance.GetWritableFolderPath() + "SvgIcon/" + manager.RKey + ".png";
                    
                    // Number labels and mosaic overlays are hidden so the icon shows only the
                    // coloring; the following yield lets a frame render without them.
                    manager.SvgTexture.Active = false;
                    foreach (var part in manager.SvgTexture.listParts)
                    {
                        part.num.gameObject.SetActive(false);
                        part.mosaic.gameObject.SetActive(false);
                    }

                    yield return null;
                    const float height = 720f;
                    // The mask limits the capture to objects on the SvgTarget layer.
                    icon= Capture(targetRectTransform.sizeDelta, 1 << LayerMask.NameToLayer(SVG_TARGET_LAYER));
                    yield return null;
                    // The factor makes the icon 720 pixels tall: a 540-pixel capture is scaled by
                    // 1.333.
                    var zoomIcon = Texture2DIO.ZoomTexture2D(icon, height / icon.height);

                    yield return null;
                    Texture2DIO.SaveTexture(zoomIcon, iconPath);
                    Destroy(zoomIcon);
                    Destroy(icon);
                    yield return null;

                    // A completed artwork leaves the incomplete map; if it is already in the
                    // complete map, its timestamp is replaced.
                    if (ParseJsonData.incompleteArtClass.incompleteArtDic.ContainsKey(manager.RKey))
                        ParseJsonData.incompleteArtClass.incompleteArtDic.Remove(manager.RKey);

                    yield return null;
                    // Unix time in seconds, taken from UTC.
                    var time = new System.DateTimeOffset(System.DateTime.UtcNow).ToUnixTimeSeconds();

                    if (ParseJsonData.completeArtClass.completeArtDic.ContainsKey(manager.RKey))
                        ParseJsonData.completeArtClass.completeArtDic[manager.RKey] = time;
                    else
                        ParseJsonData.completeArtClass.completeArtDic.Add(manager.RKey, time);

                    yield return null;
                    // Both files are written so they reflect the same state.
                    JsonTool.SaveJson(ParseJsonData.incompletePath, ParseJsonData.incompleteArtClass);
                    JsonTool.SaveJson(ParseJsonData.completePath, ParseJsonData.completeArtClass);
                }
            }
            else 
            {
                if (manager.DidColor)
                {
                    // Snaps the canvas instead of tweening, so the capture can run after a single
                    // frame.
                    ResetCanvas();

                    iconPath = LBNative.Instance.GetWritableFolderPath() + "SvgIcon/" + manager.RKey + ".png";
                    manager.SvgTexture.Active = false;
                    foreach (var part in manager.SvgTexture.listParts)
                    {
                        part.num.gameObject.SetActive(false);
                        part.mosaic.gameObject.SetActive(false);
                    }
                    yield return null;
                    icon= Capture(targetRectTransform.sizeDelta, 1 << LayerMask.NameToLayer(SVG_TARGET_LAYER));
                    yield return null;
                    const float height = 720f;
                    var zoomIcon = Texture2DIO.ZoomTexture2D(icon, height / icon.height);
                    yield return null;
                    Texture2DIO.SaveTexture(zoomIcon, iconPath);
                    yield return null;

                    // In this branch the timestamp goes into the incomplete map and the complete
                    // map is left as loaded.
                    var time = new System.DateTimeOffset(System.DateTime.UtcNow).ToUnixTimeSeconds();
                    if (ParseJsonData.incompleteArtClass.incompleteArtDic.ContainsKey(manager.RKey))
                        ParseJsonData.incompleteArtClass.incompleteArtDic[manager.RKey] = time;
                    else
                        ParseJsonData.incompleteArtClass.incompleteArtDic.Add(manager.RKey, time);

                    yield return null;
                    JsonTool.SaveJson(ParseJsonData.incompletePath, ParseJsonData.incompleteArtClass);
                    JsonTool.SaveJson(ParseJsonData.completePath, ParseJsonData.completeArtClass);

                    //发送上传事件；

                    ImageRecordManager.Instance.ImgFile= icon.EncodeToJPG();
                    // The upload uses the JPG of the unscaled capture, taken before the textures
                    // are destroyed.
                    DownloadModule.ServerManager.Instance.PostImageInfo();
                    
                    // Destroying icon is only valid here because its bytes were already encoded
                    // above.
                    Destroy(zoomIcon);
                    Destroy(icon);
                }
            }
        }

        /// <summary>
        /// Sets scale and position instantly; running tweens are not stopped here.
        /// </summary>
        public void ResetCanvas()
        {
            var target = manager.SvgTexture.transform;
            target.localScale = Vector3.one * canvasNormalSize;
            target.localPosition = Vector3.zero;
        }


        /// <summary>
        /// 查找道具
        /// </summary>
        public bool Find()
        {
            // partCache is set as soon as a hint starts, so a second Find returns false until the
            // ring times out or the part is colored.
            if (partCache != null)
                return false;

            // Hints the first active part in list order; returns false if none is active.
            foreach (var part in manager.SvgTexture.listParts)
            {
                if (part.GetActive())
                {
                    var target = targetRectTransform;
                    Rect numRealRect = part.num.rect;
                    // Example: a 100×80 label gives (2, 2.5), which passes canvasMaxScale, so both
                    // axes become 1.5. If either axis is below the minimum, both become the
                    // minimum.
                    var scale = new Vector3(stdFindScale / numRealRect.size.x, stdFindScale / numRealRect.size.y, 1);
                    if (scale.x < canvasMinScale || scale.y < canvasMinScale)
                        scale = new Vector3(canvasMinScale, canvasMinScale, 1);
                    else if (scale.x > canvasMaxScale || scale.y > canvasMaxScale)
                        scale = new Vector3(canvasMaxScale, canvasMaxScale, 1);

                    // Negating the part-plus-label local position, times the scale, places the
                    // label at the parent's origin; CorrectBoundary may then shift it to keep the
                    // canvas in bounds.
                    var anchorPos = -(part.gameObject.transform.localPosition + part.num.localPosition) * scale.x;
                    CorrectBoundary(ref anchorPos, ref scale, target.rect.size);

                    // Cached before the tween so repeated calls are blocked at once.
                    this.partCache = part;

                    // The move and scale run together over 0.5 s; only then is the ring prefab
                    // loaded.
                    Sequence seq = DOTween.Sequence();
                    seq.Append(target.DOAnchorPos(anchorPos, 0.5f));
                    seq.Join(target.DOScale(scale, 0.5f));
                    seq.AppendCallback(() =>
                    {
                        ResourcesManager.LoadByRelativePathPromise(typeof(GameObject), "Prefabs/P001_Coloring/UI/FindRing.prefab")
                       .Then((prefab) =>
                       {
                           // Parented to the canvas so the ring pans and zooms with it; it is
                           // sized 20 units larger than the label on each axis.
                           GameObject go = Instantiate(prefab, manager.SvgTexture.transform) as GameObject;
                           this.ringCache = go;
                           var rt = go.GetComponent<RectTransform>();
                           rt.position = partCache.num.position;
                           rt.localScale = Vector3.one;
                           rt.sizeDelta = partCache.num.sizeDelta + Vector2.one * 20f;
                           // Ten yoyo loops of 0.5 s keep the ring pulsing for about 5 s before it
                           // removes itself.
                           go.GetComponent<Image>().DOFade(0.5f, 0.5f).SetLoops(10, LoopType.Yoyo).SetEase(Ease.Linear).OnComplete(() =>
                           {
                               // The ring may already have been destroyed by a coloring path or
                               // FindListener, which also clear both caches.
                               if (ringCache != null)
                               {
                                   Destroy(ringCache);
                                   partCache = null;
                                   ringCache = null;
                               }
                           });
                       });
                    });
                    seq.Play();
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Returns the first active part in list order, or null when the list is empty or none is
        /// active.
        /// </summary>
        PartController GetActivePart()
        {
            PartController part = null;
            if (manager.SvgTexture.listParts.Count != 0)
            {
                foreach (var p in manager.SvgTexture.listParts)
                {
                    if (p.GetActive())
                    {
                        part = p;
                        break;
                    }
                }
            }

            return part;
        }


        /// <summary>
        /// 自动绘图道具
        /// </summary>
        public void UseAutoDraw()
        {
            // The prop type is set, the find timer is paused and the auto-draw flag is raised
            // before the animation prefab loads; DoAutoDraw starts only once the prefab is ready.
            ResetCanvas();
            manager.CurUsePropsType = ePropsType.AutoDraw;
            manager.BtnFind.StopTimeOut();
            manager.BtnAutoDraw.IsAutoDraw.Value = true;
            ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["AutoDrawAinm"])
            .Then((prefab) =>
            {
                GameObject autoDrawAnimObj = Instantiate(prefab as GameObject, manager.btnsRect.transform.Find("AutoDraw/PenAnimParent"));
                StartCoroutine(DoAutoDraw(autoDrawAnimObj));
            });
        }

        /// <summary>
        /// Colors up to drawCount parts, one every 0.5 s. i counts down, so with drawCount 5 the
        /// progress reads 0.2, 0.4 and so on up to 1.0.
        /// </summary>
        IEnumerator DoAutoDraw(GameObject autoDrawAnimObj)
        {
            for (int i = manager.BtnAutoDraw.drawCount - 1; i >= 0; i--)
            {
                var pc = GetActivePart();
                // Ends early once no active part remains, then restores the flags below.
                if (pc == null)
                    break;
                if (pc != null)
                {
                    pc.Click(out int showIndex, out float compress);
                    manager.RewardDraw.DoDrawReward(pc.gameObject.transform, 1);

                    // Coloring the hinted part removes its ring, provided the ring has loaded;
                    // otherwise FindListener removes it once it appears.
                    if (pc == partCache && ringCache != null)
                    {
                        Destroy(ringCache);
                        partCache = null;
                        ringCache = null;
                    }

                    // Marking DidColor, recording and updating the bar happen in the particle-load
                    // callback, so they may land after the loop has already advanced.
                    manager.AddOnceParticle("Particles/P001/click.prefab", transform)
                    .Then((par) =>
                    {
                        par.transform.position = pc.gameObject.transform.position;
                        manager.DidColor = true;
                        SoundUtil.PlaySoundEffect("P001:002");
                        ImageRecordManager.Instance.RecordColorInfo(showIndex, pc.gameObject.name);
                        manager.Bar.SetCompress(showIndex, compress, () =>
                        {
                            // A progress of 0.9999 or more counts as finished; the pen animation
                            // is removed and Finish runs.
                            if (manager.SvgTexture.MTextureMsg.GetProcess() >= 0.9999f)
                            {
                                Destroy(autoDrawAnimObj);
                                manager.BtnAutoDraw.IsAutoDraw.Value = false;
                                manager.Finish();
                            }

                            manager.isColorBarReady = true;
                        });
                    });
                    manager.BtnAutoDraw.SetProgress(1 - (float)i / manager.BtnAutoDraw.drawCount);
                    yield return new WaitForSeconds(0.5f);
                }
            }

            // These resets run whether the loop used every draw or stopped early.
            manager.BtnAutoDraw.IsAutoDraw.Value = false;
            manager.CurUsePropsType = ePropsType.None;
            manager.BtnFind.StartTimeOut();
            Debug.Log("-----------Draw complete");
            Destroy(autoDrawAnimObj);
        }


        /// <summary>
        /// 炸弹道具
        /// </summary>
        public void UseColorBomb()
        {
            // The prop is marked, the canvas is reset and the find timer is paused before the bomb
            // animation prefab is requested.
            manager.CurUsePropsType = ePropsType.ColorBomb;

            ResetCanvas();
            manager.BtnFind.StopTimeOut();
            manager.BtnColorBomb.IsColorBomb.Value = true;

            ResourcesManager.LoadByRelativePathPromise(PageRequire.PageDic["BombAinm"])
            .Then((prefab) =>
            {
                GameObject bombAnimObj = Instantiate(prefab as GameObject, manager.btnsRect);
                var skeleton = bombAnimObj.transform.Find("bomb").GetComponent<SkeletonGraphic>();
                // The Spine animation is played once, without looping, and its Complete event
                // destroys the animation object; DoColorBomb starts alongside it.
                skeleton.AnimationState.Complete += (entry) =>
                {
                    Destroy(bombAnimObj);
                };
                skeleton.AnimationState.SetAnimation(0, "aniBomb", false);
                skeleton.Skeleton.SetSlotsToSetupPose();

                StartCoroutine(DoColorBomb());
            });
        }


        /// <summary>
        /// Waits 0.5 s, plays the sound, and waits another 0.5 s, then colors up to drawCount parts
        /// in a single frame. The pre-decrement runs the body exactly drawCount times: 3 gives 3
        /// iterations.
        /// </summary>
        IEnumerator DoColorBomb()
        {
            yield return new WaitForSeconds(0.5f);
            //播放音效
            SoundUtil.PlaySoundEffect("Common:bomb");
            yield return new WaitForSeconds(0.5f);

            int drawCount = manager.BtnColorBomb.drawCount;
            int countCache = 0;
            while (--drawCount >= 0)
            {
                var pc = GetActivePart();
                if (pc == null)
                    break;
                pc.Click(out int showIndex, out float compress);

                if (pc == partCache && ringCache != null)
                {
                    Destroy(ringCache);
                    partCache = null;
                    ringCache = null;
                }

                manager.DidColor = true;
                ImageRecordManager.Instance.RecordColorInfo(showIndex, pc.gameObject.name);
                manager.Bar.SetCompress(showIndex, compress, () =>
                {
                    manager.isColorBarReady = true;
                });
                // Counts only parts actually colored, because the loop breaks when none remain;
                // the reward below uses this count once.
                countCache++;
            }
            manager.RewardDraw.DoDrawReward(transform, countCache);

            yield return new WaitForSeconds(0.5f);

            manager.BtnColorBomb.IsColorBomb.Value = false;
            manager.BtnFind.StartTimeOut();
            manager.CurUsePropsType = ePropsType.None;

            // Checked after the extra 0.5 s wait, without waiting for the bar callbacks.
            if (manager.SvgTexture.MTextureMsg.GetProcess() >= 0.9999f)
            {
                manager.Finish();
            }
        }


        /// <summary>
        /// 选区监听器
        /// </summary>
        void Update()
        {
            // Input is handled before ring cleanup, so a part colored this frame has its ring
            // removed in the same frame.
            TouchListener();
            FindListener();
        }

        private void FindListener()
        {
            // Acts only once the ring exists; it clears the hint as soon as the hinted part stops
            // being active.
            if (partCache == null || ringCache == null)
                return;

            if (partCache.GetActive())
                return;
            else
            {
                Destroy(ringCache);
                partCache = null;
                ringCache = null;
            }
        }


        void TouchListener()
        {
            //目前没有绘图过程，提前返回
            if (!canPaint)
                return;

            // A touch over UI resets both samples and the gesture class every frame it stays
            // there.
            if (InputTool.CheckMouseOnUI())
            {
                prePos1 = Vector3.positiveInfinity;
                prePos2 = Vector3.positiveInfinity;
                touchType = TouchType.None;
                if (allowZoom)
                    clickedUI = true;
                return;
            }

            //编辑器模式下，用鼠标点击
            if (!allowZoom)
            {
                // Without zoom, the mouse colors on every frame the button is held, and there is
                // no pan or zoom.
                if (Input.GetMouseButton(0))
                    ClickArea();
                return;
            }

            // clickedUI is cleared only when no finger is down.
            if (allowZoom && Input.touchCount < 1)
                clickedUI = false;

            if (allowZoom && (clickedUI || Input.touchCount < 1))
            {
                return;
            }

            //接下来移动和缩放
            Touch touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                case TouchPhase.Moved:
                case TouchPhase.Stationary:

                    // With one finger, the first sample is only recorded and marked as Click;
                    // movement starts from the next frame.
                    if (Input.touchCount == 1)
                    {
                        if (float.IsPositiveInfinity(prePos1.x))
                        {
                            prePos1 = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                            if (Input.touchCount == 1)
                                touchType = TouchType.Click;
                            break;
                        }

                        var curPos = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                        var mainCamera = Camera.main;
                        // prePos1 moves only when the threshold is crossed, so slow drags build up
                        // until they pass it; once Move is set, releasing no longer colors.
                        var moveDelta = mainCamera.ScreenToWorldPoint(curPos) - mainCamera.ScreenToWorldPoint(prePos1);
                        if (moveDelta.magnitude > moveThreshold)
                        {
                            touchType = TouchType.Move;
                            // Physics simulation stays off while dragging and is switched back on
                            // when the touch ends.
                            targetRigidbody2D.simulated = false;
                            var target = targetRectTransform;
                            target.position += moveDelta;
                            prePos1 = curPos;
                            CorrectBoundary(target);
                        }
                    }
                    else
                    {
                        // Zoom acts only when touchType is already Zoom, which is set at the end
                        // of an earlier frame, so pinching begins one frame after the second
                        // finger lands.
                        Zoom();
                    }

                    break;

                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    // During the release frame touchCount still includes the lifting finger, so a
                    // lone finger reads 1 here.
                    if (Input.touchCount == 1)
                    {
                        switch (touchType)
                        {
                            //点击允许了短暂缩放，所以在结束时判断是滚轮还是点击
                            case TouchType.Click:
                                ClickArea();
                                break;
                        }
                    }

                    // Eases any out-of-range scale or position back into bounds.
                    ZoomCorrectBoundary();

                    //缩放结束后，以下状态复位
                    touchType = TouchType.None;
                    prePos1 = Vector3.positiveInfinity;
                    prePos2 = Vector3.positiveInfinity;
                    targetRigidbody2D.simulated = true;
                    break;
            }

            // This runs after the switch, so the Zoom class set here takes effect on the next
            // frame.
            if (Input.touchCount > 1)
            {
                Touch touch2 = Input.GetTouch(1);
                switch (touch2.phase)
                {
                    case TouchPhase.Began:
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        touchType = TouchType.Zoom;
                        break;
                }
            }
        }

        /// <summary>
        /// 缩放后矫正边界
        /// </summary>
        private void ZoomCorrectBoundary()
        {
            // Same clamping as the instant overload, but applied as 0.1 s tweens.
            var targetTrans = targetRectTransform;
            var pos = targetTrans.localPosition;
            var scale = targetTrans.localScale;
            CorrectBoundary(ref pos, ref scale, targetTrans.rect.size);
            targetTrans.DOLocalMove(pos, 0.1f).SetEase(Ease.InQuad);
            targetTrans.DOScale(scale, 0.1f).SetEase(Ease.InQuad);
        }

        /// <summary>
        /// Applies the clamped scale and position immediately.
        /// </summary>
        private void CorrectBoundary(RectTransform targetTrans)
        {
            var pos = targetTrans.localPosition;
            Vector3 scale = targetTrans.localScale;
            CorrectBoundary(ref pos, ref scale, targetTrans.rect.size);
            targetTrans.localPosition = pos;
            targetTrans.localScale = scale;
        }

        /// <summary>
        /// 修正画布位置，使其不越界
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="scale"></param>
        /// <param name="size">原size不乘scale的尺寸 </param>
        private void CorrectBoundary(ref Vector3 pos, ref Vector3 scale, Vector2 size)
        {
            // Both axes are set to the same bound and z is forced to 1: (0.1, 0.1, 1) becomes
            // (0.2, 0.2, 1).
            if (scale.x < canvasMinScale || scale.y < canvasMinScale)
                scale = new Vector3(canvasMinScale, canvasMinScale, 1);
            else if (scale.x > canvasMaxScale || scale.y > canvasMaxScale)
                scale = new Vector3(canvasMaxScale, canvasMaxScale, 1);


            // With all bounds at 0, the scaled rect, treated as centered on pos, must contain the
            // parent's origin on each axis.
            float xMax = 0, xMin = 0,
                yMax = 0, yMin = 0;

            float posX = pos.x;
            // Example: size 2000×1500 at scale 0.25 gives half-extents 250×187.5. A pos.x of 300
            // puts the left edge at 50, so it becomes 250; -400 becomes -250.
            Vector2 halfVec = new Vector2(size.x * scale.x, size.y * scale.y) * 0.5f;
            if (posX - halfVec.x > xMax)
                posX = xMax + halfVec.x;
            else if (posX + halfVec.x < xMin)
                posX = xMin - halfVec.x;
            float posY = pos.y;
            if (posY - halfVec.y > yMax)
                posY = yMax + halfVec.y;
            else if (posY + halfVec.y < yMin)
                posY = yMin - halfVec.y;

            pos = new Vector3(posX, posY, pos.z);
        }

        private void ClickArea()
        {
            // In zoom mode the first touch is used; otherwise the mouse position is used.
            Vector3 mousePosition = allowZoom
                ? new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0)
                : Input.mousePosition;

            Vector3 worldPosition = Camera.main.ScreenToWorldPoint(mousePosition);
            // A zero direction makes the cast an overlap test of a circle at the touch point.
            RaycastHit2D[] hits = Physics2D.CircleCastAll(new Vector2(worldPosition.x, worldPosition.y), clickRadius,
                Vector2.zero);
            for (int i = 0; i < hits.Length; i++)
            {
                var hit = hits[i];
                // Only the first hit that maps to a part is colored; the loop breaks after it.
                var pc = manager.SvgTexture.GetPart(hit.collider.gameObject);
                if (pc != null)
                {
                    pc.Click(out int showIndex, out float compress);
                    manager.RewardDraw.DoDrawReward(pc.gameObject.transform, 1);

                    if (pc == partCache && ringCache != null)
                    {
                        Destroy(ringCache);
                        partCache = null;
                        ringCache = null;
                    }

                    manager.AddOnceParticle("Particles/P001/click.prefab", transform)
                    .Then((par) =>
                    {
                        // The particle sits at the hit point, keeping the part's z.
                        par.transform.position = new Vector3(hit.point.x, hit.point.y, pc.gameObject.transform.position.z);
                        manager.DidColor = true;
                        SoundUtil.PlaySoundEffect("P001:002");
                        ImageRecordManager.Instance.RecordColorInfo(showIndex, pc.gameObject.name);
                        manager.Bar.SetCompress(showIndex, compress, () =>
                        {
                            if (manager.SvgTexture.MTextureMsg.GetProcess() >= 0.9999f)
                            {
                                manager.Finish();
                            }

                            manager.isColorBarReady = true;
                        });
                    });
                    break;
                }
            }
        }

        void Zoom()
        {
            // The first call after a pinch begins only stores the samples.
            if (!canPaint || touchType != TouchType.Zoom)
                return;
            Vector3 curPos1 = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
            Vector3 curPos2 = new Vector3(Input.GetTouch(1).position.x, Input.GetTouch(1).position.y);

            //第一次触发设一下值，然后下一帧再移动
            if (float.IsPositiveInfinity(prePos1.x) || float.IsPositiveInfinity(prePos2.x))
            {
                prePos1 = curPos1;
                prePos2 = curPos2;
                return;
            }

            targetRigidbody2D.simulated = false;

            //缩放
            var target = targetRectTransform;
            // Stops running tweens, such as a boundary correction, so they do not override the
            // pinch.
            target.DOKill();
            Vector3 center = (curPos1 + curPos2) * 0.5f;
            float lastLength = Vector3.Distance(prePos1, prePos2);
            float curLength = Vector3.Distance(curPos1, curPos2);
            // Example: fingers moving from 200 to 300 px apart give 1.5, so scale 0.4 becomes 0.6.
            float finalScale = curLength / lastLength;
            target.localScale = new Vector3(target.localScale.x * finalScale, target.localScale.y * finalScale, 1);
            // Position is adjusted only while scale is within bounds, keeping the world point
            // under the finger midpoint fixed: pos becomes c - (c - pos) * f. Out-of-range scale
            // is corrected when the touch ends.
            if (target.localScale.x <= canvasMaxScale
                && target.localScale.x >= canvasMinScale)
            {
                var worldPosition = Camera.main.ScreenToWorldPoint(center);
                target.position = new Vector3(worldPosition.x, worldPosition.y, target.position.z) -
                                  (new Vector3(worldPosition.x, worldPosition.y, target.position.z) - target.position) *
                                  finalScale;
            }

            // Samples are updated every frame, so each ratio covers only one frame's change.
            prePos1 = curPos1;
            prePos2 = curPos2;
        }
    }
}
