using System;

namespace ColorMyWorld
{
    /// <summary>
    /// "Download failed" tip: yes closes it, so its close callback retries; no runs yesExCallBack
    /// (the opener gives up) and closes it.
    /// </summary>
    public class UI_DownloadTip : UIBase<UI_DownloadTip>
    {
        public ButtonBase yesButton;
        public ButtonBase noButton;
        public ChangeTextByLanguage tipText;
        public Action yesExCallBack;

        void Start()
        {
            tipText.SetText("download:fail");
            yesButton.InitButton(null, obj => Close());
            noButton.InitButton(null, obj =>
            {
                CloseCallBack = null;
                if (yesExCallBack != null)
                    yesExCallBack();
                Close();
            });
        }
    }
}
