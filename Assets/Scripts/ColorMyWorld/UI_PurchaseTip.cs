/*
 * Shows a notice with the localized "tips:noInternet" text; its one button just closes the page.
 */
using UnityEngine;
using Game.ColoringMyWorld.CSScripts.Common;

namespace ColorMyWorld
{
    public class UI_PurchaseTip : UIBase<UI_PurchaseTip>
    {
        public GameObject yesEx;
        public ChangeTextByLanguage tid;
        public GameObject icon;
        public ButtonBase yesExBtn;

        [HideInInspector]
        public UI_Lock uiLock;

        // Use this for initialization
        void Start()
        {
            // Text is read without a null check, so the key must exist in the string table.
            tid.SetText(StringsTemplateByte.Instance.Tem("tips:noInternet").Text);
            yesExBtn.InitButton(null, o =>
            {

                Close();
            }, ButtonBase.EffectTypes.SCALE, "Common:button");
        }
    }
}
