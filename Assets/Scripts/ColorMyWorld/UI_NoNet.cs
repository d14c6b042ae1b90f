/*
 * Pop-up with the no-internet text, opened by a picture cell when the network is unavailable; its
 * confirm button closes it.
 */
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using UnityEngine;
using UnityEngine.UI;

namespace ColorMyWorld
{
    public class UI_NoNet : UIBase<UI_NoNet>
    {
        public GameObject yesEx;
        public ChangeTextByLanguage tid;
        public GameObject icon;
        public ButtonBase yesExBtn;

        [HideInInspector]
        public UI_Lock uiLock;

        void Start()
        {
            tid.SetText("tips:noInternet");

            yesExBtn.InitButton(null, (o) => {
                this.Close();
            });
        }
    }
}
