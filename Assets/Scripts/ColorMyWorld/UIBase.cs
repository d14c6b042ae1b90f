/*
 * Base for the pop-up UI controls of type T. Create loads a prefab by relative path, instantiates
 * it (under parent when one is given), stores its T component in the static m_Instance, runs
 * openCallBack, keeps closeCallBack and plays the pop-in tween. Close takes the end scale and
 * duration from CloseShow, shrinks the control, calls the stored callback and destroys the object.
 * The statics are per T, so each Create overwrites the previous ones.
 */
using UnityEngine;
using System;
using DG.Tweening;
using AssetBundleBrowser.AssetBundlePacker;

namespace ColorMyWorld
{
    /// <summary>UIBase控件，不参与游戏逻辑，纯ui效果</summary>
    public class UIBase<T> : MonoBehaviour where T : UIBase<T>
    {
        /// <summary>Instance实例</summary>
        public static T m_Instance;
        /// <summary>Close回调</summary>
        public static Action<T> CloseCallBack;
        [HideInInspector]
        public float endValue;
        [HideInInspector]
        public float endDura;

        /// <summary>创建一个控件</summary>
        /// <param name="path">资源路径</param>
        /// <param name="parent">父物体</param>
        /// <param name="openCallBack">创建回调</param>
        /// <param name="closeCallBack">Destroy回调</param>
        public static T Create(string path, Transform parent = null, Action<T> openCallBack = null, Action<T> closeCallBack = null)
        {
            ResourcesManager.LoadByRelativePathPromise(path).Then((prefab) =>
            {
                var item = (parent == null ? UnityEngine.Object.Instantiate(prefab) : UnityEngine.Object.Instantiate(prefab, parent)) as GameObject;
                if (item != null)
                {
                    m_Instance = item.GetComponent<T>();
                    // Runs before OpenShow and before the new control's Start, so values the
                    // caller sets here are in place when it starts.
                    if (openCallBack != null)
                        openCallBack(m_Instance);
                    CloseCallBack = closeCallBack;
                    item.transform.localPosition = Vector3.zero;
                    m_Instance.OpenShow();
                }
            });
            // Returns m_Instance as it stands here, which is the new control only if the promise
            // has already run its callback.
            return m_Instance;
        }

        /// <summary>控件弹出动态效果</summary>
        public virtual void OpenShow()
        {
            gameObject.SetActive(false);
            if (Loading.GetInstance() == null && Launch.GetInstance() == null)
            {
                SoundUtil.PlaySoundEffect("Common:popup");
            }
            var scaleValue = transform.localScale;
            // Pops in from 30% of the current scale; a scale of 1 eases 0.3 → 1 over 0.6 s.
            transform.localScale = scaleValue * 0.3f;
            transform.DOKill();
            gameObject.SetActive(true);
            transform.DOScale(scaleValue, 0.6f).SetEase(Ease.OutBack);
        }

        /// <summary>控件关闭动态效果</summary>
        public virtual void Close()
        {
            CloseShow();

            transform.DOKill();
            transform.DOScale(endValue, endDura).SetEase(Ease.InBack).OnComplete(delegate ()
            {
                if (CloseCallBack != null)
                    CloseCallBack(m_Instance);
                Destroy(gameObject);
            });
        }

        public virtual void CloseShow()
        {
            SoundUtil.PlaySoundEffect("Common:close");
            endValue = 0.3f;
            endDura = 0.6f;
        }
    }
}
