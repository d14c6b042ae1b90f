/*
 * Loading overlay shown over a picture until it is ready; the creator sets sizeDelta in its create
 * callback, and Start copies it onto rectTransform.
 */
#region Using Directives

using DG.Tweening;
using UnityEngine;

#endregion

namespace ColorMyWorld
{
    public class UI_DownloadLock : UIBase<UI_DownloadLock>
    {
        public GameObject normalLoaing;
        public GameObject h5Loading;

        public override void OpenShow()
        {
        }

        public override void CloseShow()
        {
        }

        [HideInInspector] public Vector2 sizeDelta;

        public RectTransform rectTransform;

        // Start is called before the first frame update
        void Start()
        {
            rectTransform.sizeDelta = sizeDelta;
        }
    }
}
