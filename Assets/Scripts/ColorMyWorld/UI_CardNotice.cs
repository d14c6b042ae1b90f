/*
 * Notice inviting the player to view cards, tracking flipCard with 0 on show, 2 for later and 1
 * for go. Go hides and closes the notice, then opens UI_CardPage under the scene's screen centre
 * with the same imageListSceneManager. That field must be set before Start.
 */
using UnityEngine;

namespace ColorMyWorld
{
    public class UI_CardNotice:UIBase<UI_CardNotice>
    {
        public ChangeTextByLanguage closeText;
        public ChangeTextByLanguage goText;
        public ButtonBase closeBtn;
        public ButtonBase goBtn;
        [HideInInspector]
        public ImageListSceneManager imageListSceneManager;
        void Start()
        {
            MagicTavernHelper.Track("flipCard", 0, "", "");
            goText.SetText("Card:goView");
            closeText.SetText("Piece:later");
            closeBtn.InitButton(null, (obj) => 
            {
                MagicTavernHelper.Track("flipCard", 2, "", "");
                Close(); 
            }, 
                ButtonBase.EffectTypes.SCALE);
            goBtn.InitButton(null, (obj) => 
            { 
                MagicTavernHelper.Track("flipCard", 1, "", "");
                gameObject.SetActive(false);
                Close();
                // imageListSceneManager is read here after Close, so it must stay assigned.
                UIBase<UI_CardPage>.Create(PageRequire.PageDic["UI_CardPage"], imageListSceneManager.screenCenter.transform, uiCardPage =>
                {
                    uiCardPage.imageListSceneManager = imageListSceneManager;
                });
            }, 
            ButtonBase.EffectTypes.SCALE);
        }
    }
}
