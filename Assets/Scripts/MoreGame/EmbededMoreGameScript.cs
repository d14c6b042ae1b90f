using TORVILOR;
using TORVILOR.MODULE;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MoreGame
{
    /// <summary>
    /// A more-game item embedded in a scroll list: it shows a promoted game's icon and opens the
    /// game's link when released on (DragScrollRect hands on its release when not dragged).
    /// </summary>
    public class EmbededMoreGameScript : MonoBehaviour
    {
        private DisplayModel mGame;
        private int mOpenedFrame = -1;

        void Start()
        {
            mGame = PromoteManager.Instance.GetRandomIcon();
            var icon = GetComponentInChildren<RawImage>();
            if (mGame != null && icon != null)
                icon.texture = mGame.icon;
            EventTriggerListener.Get(gameObject).OnUp += (go, data) => Open(data);
        }

        // The release reaches the listener itself and, when not dragged, again through DragScrollRect:
        // a drag's release opens nothing and a tap opens once.
        private void Open(PointerEventData data)
        {
            if (data.dragging || mOpenedFrame == Time.frameCount)
                return;
            mOpenedFrame = Time.frameCount;
            if (mGame != null && !string.IsNullOrEmpty(mGame.link))
                LBNative.Instance.OpenURL(mGame.link);
        }
    }
}
