/*
 * Shows a localized string in one of two UI Text components, picked by whether I18N reports
 * Chinese. Awake activates the matching component, hides the other and gives it the font from
 * CJQUtil.GetFont. Start then looks up writeKey, if set, through StringsTemplateByte. SetText can
 * be called later, and it re-runs init while text is still null.
 */
using UnityEngine;
using UnityEngine.UI;
using AssetBundleBrowser.AssetBundlePacker;
using System.Text.RegularExpressions;

namespace ColorMyWorld
{
    public class ChangeTextByLanguage : MonoBehaviour
    {
        [SerializeField]
        public string writeKey = "";    // 什么时间填写的key

        public Text text_CH;
        public Text text_EN;
        [HideInInspector]
        public Text text;       // 最终显示字样的载体

        private void Awake()
        {
            init();
        }

        private void Start()
        {
            if (!string.IsNullOrEmpty(writeKey))
                SetText(writeKey);
        }

        private void init()
        {
            Font font = CJQUtil.GetFont();

            if (I18N.isChinese)
            {
                text_CH.gameObject.SetActive(true);
                text_EN.gameObject.SetActive(false);
                text = text_CH;
            }
            else
            {
                text_CH.gameObject.SetActive(false);
                text_EN.gameObject.SetActive(true);
                text = text_EN;
            }

            text.font = font;
        }

        public void SetText(string key)
        {
            // This covers calls made before Awake has run, for example on an inactive object, when
            // text has not been assigned yet.
            if (text == null)
            {
                init();     
            }                

            StringsTemplateByte.StringsTemplate info = StringsTemplateByte.Instance.Tem(key);
            if (info!=null)
            {
                // Regex.Unescape turns escape sequences in the stored text, such as \n, into real
                // characters before they are shown.
                text.text = Regex.Unescape(info.Text);
            }                
            else
            {
                // When Tem returns null, the key itself is displayed, so a missing entry shows up
                // on screen instead of a blank label.
                text.text = key;
            }
        }
    }
}
