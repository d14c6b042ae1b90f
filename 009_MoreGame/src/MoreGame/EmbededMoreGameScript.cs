using TORVILOR;
using TORVILOR.MODULE;
using UnityEngine;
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

        void Start()
        {
            mGame = PromoteManager.Instance.GetRandomIcon();
            var icon = GetComponentInChildren<RawImage>();
            if (mGame != null && icon != null)
                icon.texture = mGame.icon;
            EventTriggerListener.Get(gameObject).OnUp += (go, data) => Open();
        }

        private void Open()
        {
            if (mGame != null && !string.IsNullOrEmpty(mGame.link))
                LBNative.Instance.OpenURL(mGame.link);
        }
    }
}
