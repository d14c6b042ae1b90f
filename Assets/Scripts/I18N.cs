/*
 * Loads a text resource of key=English|||Chinese lines into a static lookup and returns the
 * English or Chinese string for a key, depending on the language the channel utility reports. The
 * static constructor does the first load. Get and Font re-query that language on every call and
 * reload the same resource whenever it has changed. A separate table is built lazily from the
 * settings asset's PromoteGames array, keyed by lowercased key. GetRandomPromoteGame picks from it
 * an entry whose key contains the current channel name.
 */
using System;
using System.Collections.Generic;
using TORVILOR;
using UnityEngine;
using ContainerCoreMain;


[Serializable]
public class WordPair
{
    [SerializeField]
    public string key;

    [SerializeField]
    public string en;

    [SerializeField]
    public string zh;
}

public class I18N
{
    private static readonly Dictionary<string, WordPair> mWordDic = new Dictionary<string, WordPair>();

    private static SystemLanguage mCurrentLang;

    /// <summary>
    /// True only for SystemLanguage.Chinese itself, so ChineseSimplified or ChineseTraditional get
    /// the English text.
    /// </summary>
    public static bool isChinese => mCurrentLang == SystemLanguage.Chinese;

    public static string Get(string key)
    {
        var currentLang = TORVILOR.WJChannelUtils.GetLanguageByChannel();
        if (mCurrentLang != currentLang)
        {
            mCurrentLang = currentLang;
            // The reload overwrites entries with matching keys but never clears the dictionary, so
            // keys missing from the resource keep their old values.
            AddDataToDic();
        }

        if (mWordDic.ContainsKey(key))
        {
            if (!isChinese)
            {
                
                return mWordDic[key].en;
            }

            return mWordDic[key].zh;
        }

        Debug.LogError("No text for :" + key);
        return string.Empty;
    }

    /// <summary>
    /// 获取字体
    /// </summary>
    public static Font Font(bool isBold = true)
    {
        var currentLang = TORVILOR.WJChannelUtils.GetLanguageByChannel();
        if (mCurrentLang != currentLang)
        {
            mCurrentLang = currentLang;
            AddDataToDic();
        }
        
        if (!isChinese)
        {
            return Resources.Load<Font>(isBold ? "Font/SourceHanSansSC-Bold" : "Font/simhei");
        }

        return Resources.Load<Font>(isBold ? "Font/SourceHanSansSC-Bold" : "Font/simhei");
    }

    static I18N()
    {
        mCurrentLang = WJChannelUtils.GetLanguageByChannel();
        AddDataToDic();
    }

    static void AddDataToDic()
    {
        AddDataToDic("words");
    }


    public static void AddDataToDic(string resPath)
    {
        var asset = Resources.Load<TextAsset>(resPath);
        var lines = asset.text.Split(new string[]{"\r\n", "\n"}, StringSplitOptions.None);
        for (var i = 0; i < lines.Length; i++)
        {
            // Lines without '=' or starting with '#' are skipped; the key ends at the first '=',
            // so values may themselves contain '='.
            if (lines[i].IndexOf("=") >= 0 && !lines[i].StartsWith("#"))
            {
                var key = lines[i].Substring(0, lines[i].IndexOf("="));


                // Literal \n sequences become real newlines before the split. For example,
                // 'title=Hi\nall|||X' gives en 'Hi', a newline, 'all', and zh 'X'. A key repeated
                // later in the file replaces the earlier entry.
                var langs = lines[i].Substring(lines[i].IndexOf("=") + 1, lines[i].Length - lines[i].IndexOf("=") - 1).Replace("\\n",System.Environment.NewLine).Split(new string[]{"|||"}, StringSplitOptions.None);
                mWordDic[key] = new WordPair 
                {
                    key = key, zh = langs[1],  en = langs[0]
                };
            }
        }
        Resources.UnloadAsset(asset);
    }



    private static Dictionary<string, keyValuePair> _promoteGamesDic = new Dictionary<string, keyValuePair>();

    private static Dictionary<string, keyValuePair> mPromoteGamesDic
    {
        get
        {
            // The table is filled only while it is empty, so if PromoteGames is null the settings
            // are read again on every access.
            if(_promoteGamesDic.IsEmpty())
            {
                keyValuePair[] promoteGames = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.PromoteGames;
                if (promoteGames != null)
                {
                    foreach (keyValuePair promoteGame in promoteGames)
                    {
                        string channel = promoteGame.key.ToLower();
                        _promoteGamesDic[channel] = promoteGame;
                    }
                }
            }
            return _promoteGamesDic;
        }
    }

    /// <summary>
    /// 获取随机推广游戏, 语言环境几乎没有  主要靠渠道名字判断
    /// </summary>
    /// <returns></returns>
    public static keyValuePair GetRandomPromoteGame()
    {
        List<string> keys = new List<string>();
        string channelName = LBNative.Instance.GetChannelName().ToLower();
        foreach (var entry in mPromoteGamesDic)
        {
            // This is a substring match on lowercased names: channel 'abc' selects keys 'abc' and
            // 'abc_hd', and an empty channel name matches every key.
            if (entry.Key.ToLower().Contains(channelName))
            {
                keys.Add(entry.Key);
            }
        }

        if (keys.IsNotEmpty())
        {
            // Integer Random.Range excludes its upper bound, so each candidate is equally likely.
            string key = keys[UnityEngine.Random.Range(0, keys.Count)];
            return mPromoteGamesDic[key];
        }

        return null;
    }
}
