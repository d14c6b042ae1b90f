/*
 * Decides the app language by platform and caches its lowercased name. On an iOS device the system
 * language is used, and on an Android device the channel-derived one; both are written back into
 * the settings asset. Elsewhere, including the editor, the stored setting is kept. GetLanguage and
 * IsChinese run this setup lazily when no name is cached yet.
 */
namespace QuavaNor.WELVEVIA
{
    using TORVILOR;
    using UnityEngine;

    /// <summary>
    /// 国际化工具类.
    /// </summary>
    public class LocalizeUtil
    {
        /// <summary>
        /// 当前使用的语言.
        /// </summary>
        public static string currentLanguage;

        /// <summary>
        /// 设置语言.
        /// </summary>
        public static void SetLanuage()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer && !Application.isEditor)
            {
                SystemLanguage language = Application.systemLanguage;
                // All three Chinese variants collapse to Chinese, so IsChinese, which compares
                // against 'chinese', treats them as Chinese.
                if (language == SystemLanguage.ChineseSimplified 
                    || language == SystemLanguage.ChineseTraditional 
                    || language == SystemLanguage.Chinese)
                {
                    language = SystemLanguage.Chinese;
                }
                TORVILOR.IScriptableObjectReader<TORVILOR.SettingReader, TORVILOR.SettingAsset>.ScriptableObject.Language = language;
            }
            else if (Application.platform == RuntimePlatform.Android && !Application.isEditor)
            {
                SystemLanguage language = TORVILOR.WJChannelUtils.GetLanguageByChannel();
                TORVILOR.IScriptableObjectReader<TORVILOR.SettingReader, TORVILOR.SettingAsset>.ScriptableObject.Language = language;
            }
            // Enum names are lowercased, so SystemLanguage.English becomes 'english'.
            currentLanguage = TORVILOR.IScriptableObjectReader<TORVILOR.SettingReader, TORVILOR.SettingAsset>.ScriptableObject.Language.ToString().ToLower();
        }
        
        /// <summary>
        /// 获取当前使用的语言.
        /// </summary>
        /// <returns></returns>
        public static string GetLanguage()
        {
            // Once set, the cached name is not refreshed, even if the settings asset's language
            // changes later.
            if (string.IsNullOrEmpty(currentLanguage))
            {
                SetLanuage();
            }
            return currentLanguage;
        }

        /// <summary>
        /// 当前使用的是否是 中文.
        /// </summary>
        /// <returns></returns>
        public static bool IsChinese()
        {
            if (string.IsNullOrEmpty(currentLanguage))
            {
                SetLanuage();
            }
            return currentLanguage == "chinese";
        }
    }
}
