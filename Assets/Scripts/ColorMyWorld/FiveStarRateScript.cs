using System;
using TORVILOR;
using UnityEngine;

namespace ColorMyWorld
{
    /// <summary>The five-star rate button: a tap opens the store's rate page at url and then calls OnFinishRate.</summary>
    public class FiveStarRateScript : MonoBehaviour
    {
        public ButtonBase rateButton;
        public string url;
        public Action OnFinishRate;

        void Start()
        {
            rateButton.InitButton(null, obj =>
            {
                LBNative.Instance.OpenURL(url);
                if (OnFinishRate != null)
                    OnFinishRate();
            });
        }
    }
}
