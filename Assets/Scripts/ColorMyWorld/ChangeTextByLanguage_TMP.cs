/*
 * Does the same language switch for TextMeshPro labels, but all of the work happens in SetText.
 * Each call reactivates the matching component, loads the font asset through LoadMainAppResource
 * and sets the text. Awake applies writeKey only when it is non-empty, so a blank key leaves both
 * components as the inspector set them.
 */
using UnityEngine;
using TMPro;

namespace ColorMyWorld
{
    public class ChangeTextByLanguage_TMP : MonoBehaviour
    {
        [SerializeField]
        public string writeKey = "";

        public TextMeshProUGUI text_CH;
        public TextMeshProUGUI text_EN;
        [HideInInspector]
        public TextMeshProUGUI text;

        private void Awake()
        {
            if (!string.IsNullOrEmpty(writeKey))
                SetText(writeKey);
        }

        public void SetText(string key)
        {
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

            text.font = AssetBundleBrowser.AssetBundlePacker.ResourcesManager.LoadMainAppResource("Font/SourceHanSansSC-Regular SDF.asset") as TMP_FontAsset;
            StringsTemplateByte.StringsTemplate info = StringsTemplateByte.Instance.Tem(key);
            // Unlike the Text version, the template text is shown as stored, with no unescaping.
            text.text = info == null ? key : info.Text;
        }
    }
}
