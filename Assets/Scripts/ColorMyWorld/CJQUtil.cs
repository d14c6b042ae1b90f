using System;
using System.IO;
using AssetBundleBrowser.AssetBundlePacker;
using DG.Tweening;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    /// <summary>Shared helpers of the game.</summary>
    public static class CJQUtil
    {
        /// <summary>True when the game shows Chinese, as I18N decides from the channel.</summary>
        public static bool isChinese
        {
            get { return I18N.isChinese; }
        }

        /// <summary>Creates the folder that holds path (path itself when it ends with '/').</summary>
        public static void CheckAndCreatePath(string path)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
        }

        /// <summary>Whole seconds from 1970-01-01 UTC to time.</summary>
        public static long DateTimeToUnixTimeStamp(DateTime time)
        {
            return new DateTimeOffset(time).ToUnixTimeSeconds();
        }

        /// <summary>Where the colouring scene saves the picture's thumbnail.</summary>
        public static string GetRuntimeSVGIconPath(string key)
        {
            return LBNative.Instance.GetWritableFolderPath() + "SvgIcon/" + key + ".png";
        }

        public static string GetWritableFolderPath(string folder)
        {
            return LBNative.Instance.GetWritableFolderPath(folder);
        }

        /// <summary>The game's text font: the Chinese font for Chinese, else the English one.</summary>
        public static Font GetFont()
        {
            return Resources.Load<Font>(isChinese ? "Font/SourceHanSansSC-Regular" : "Font/Arial");
        }

        /// <summary>
        /// Fits the texture inside rect's current size, keeping its aspect; maxSize, when given,
        /// is the box to fit instead. Returns the new size.
        /// </summary>
        public static Vector2 SetItemSize(this RectTransform rect, Texture2D texture, Vector2 maxSize = default(Vector2))
        {
            Vector2 box = maxSize == default(Vector2) ? rect.sizeDelta : maxSize;
            if (texture == null || texture.width == 0 || texture.height == 0)
                return box;
            float scale = Mathf.Min(box.x / texture.width, box.y / texture.height);
            rect.sizeDelta = new Vector2(texture.width * scale, texture.height * scale);
            return rect.sizeDelta;
        }

        /// <summary>
        /// Sizes rect along axis (a RectTransform.Axis: Horizontal across, Vertical down) to its laid-out children, as its
        /// ContentSizeFitter would, and returns that size.
        /// </summary>
        public static float HandleSelfFittingAlongAxis(RectTransform rect, ContentSizeFitter fitter, int axis = (int)RectTransform.Axis.Horizontal)
        {
            float size = 0;
            var grid = rect.GetComponent<GridLayoutGroup>();
            int count = 0;
            for (int i = 0; i < rect.childCount; i++)
                if (rect.GetChild(i).gameObject.activeSelf)
                    count++;
            if (grid != null && count > 0)
            {
                int perLine = Mathf.Max(1, grid.constraintCount);
                int lines = axis == (int)RectTransform.Axis.Horizontal ? count : (count + perLine - 1) / perLine;
                float cell = axis == (int)RectTransform.Axis.Horizontal ? grid.cellSize.x : grid.cellSize.y;
                float space = axis == (int)RectTransform.Axis.Horizontal ? grid.spacing.x : grid.spacing.y;
                size = lines * cell + (lines - 1) * space;
            }
            else
            {
                for (int i = 0; i < rect.childCount; i++)
                {
                    var child = rect.GetChild(i) as RectTransform;
                    if (child != null && child.gameObject.activeSelf)
                        size += axis == (int)RectTransform.Axis.Horizontal ? child.sizeDelta.x : child.sizeDelta.y;
                }
            }
            Vector2 delta = rect.sizeDelta;
            if (axis == (int)RectTransform.Axis.Horizontal) delta.x = size; else delta.y = size;
            rect.sizeDelta = delta;
            return size;
        }

        /// <summary>A short bounce of target's scale, played at once.</summary>
        public static Sequence PlayBounceAction(Transform target, Action onComplete = null)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(target.DOScale(1.1f, 0.1f));
            sequence.Append(target.DOScale(0.95f, 0.1f));
            sequence.Append(target.DOScale(1f, 0.1f));
            if (onComplete != null)
                sequence.OnComplete(() => onComplete());
            return sequence;
        }

        /// <summary>Gives go its own canvas on sortingLayer at order, with or without a raycaster.</summary>
        public static void SetCanvas(GameObject go, bool overrideSorting, string sortingLayer, int order, bool addRaycaster = true)
        {
            var canvas = go.GetComponent<Canvas>() ?? go.AddComponent<Canvas>();
            canvas.overrideSorting = overrideSorting;
            canvas.sortingLayerName = sortingLayer;
            canvas.sortingOrder = order;
            if (addRaycaster && go.GetComponent<GraphicRaycaster>() == null)
                go.AddComponent<GraphicRaycaster>();
        }

        /// <summary>Plays the particle prefab at path once under parent and removes it when done.</summary>
        public static void AddOnceParticle(string path, Transform parent)
        {
            ResourcesManager.LoadByRelativePathPromise(path).Then(prefab =>
            {
                var go = UnityEngine.Object.Instantiate(prefab as GameObject, parent);
                var particle = go.GetComponent<ParticleSystem>();
                particle.Play();
                UnityEngine.Object.Destroy(go, particle.main.duration);
            });
        }
    }
}
