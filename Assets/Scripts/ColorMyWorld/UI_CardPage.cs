namespace ColorMyWorld
{
    /// <summary>The card collection page: how many of the card pictures the player holds, and a close button.</summary>
    public class UI_CardPage : UIBase<UI_CardPage>
    {
        public ImageListSceneManager imageListSceneManager;
        public ButtonBase closeButton;
        public ChangeTextByLanguage countText;

        void Start()
        {
            int total = ParseJsonData.cardData == null ? 0 : ParseJsonData.cardData.artistKeyList.Count;
            countText.SetText(ParseJsonData.cardClass.cardDic.Count + "/" + total);
            closeButton.InitButton(null, obj => Close());
        }
    }
}
