using DownloadModule;
using DownloadModule.DownloadMono;
using Game.ColoringMyWorld.CSScripts.Common;
using LBNative_UnityBase;
using TORVILOR;
using TORVILOR.UI;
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
            tid.SetText((object)"tips:noInternet");

            yesExBtn.InitButton(null, (o) => {
                this.Close();
            });
        }
    }
}
