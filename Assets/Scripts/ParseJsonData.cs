/*
 * Builds static lookup tables for bulb store items, pictures, themes and sub-themes from the
 * downloaded resource config, and loads the saved complete, incomplete and card records.
 * ParseDataFromServer must run first. It rebuilds every table from
 * DownloadManager.Instance.ResConfigData in the order bulbs, pictures, categories, because the
 * category pass looks up pictures already in artistDataDic. productIDDic maps each current product
 * ID back to its item key and kind. The other methods read a pattern's TextureMsg and turn JSON
 * text into objects with LitJson.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ContainerCoreMain;
using DownloadModule;
using Game.ColoringMyWorld.CSScripts.Common;
using TORVILOR;
using LitJson;
using UnityEngine;

/// <summary>
/// One picture from the config's img entries; key is the image ID as text, and sort holds the same
/// ID as a number.
/// </summary>
public class ArtistClass
{
    public string key;
    public int sort;
    public string iconName;// 文件名
    public string iconPath; // 本地icon路径
    public string svgPath; // 本地icon路径
    public int iconType;  // 文件类型
    public int lockType;
    public int versionPicShow; // 是否角标显示图片
    public string productID;
    public string originProductId;
    /// <summary>
    /// Set only while categories are parsed, to the key of the last sub-theme that lists this
    /// picture; it stays null for pictures in no sub-theme.
    /// </summary>
    public string subThemeID;
    public long autoTime;
    /// <summary>
    /// The parser adds these up over all pictures and stores the total in
    /// LocalStorage.CollectCountByVersion.
    /// </summary>
    public int fragNum; // 碎片数量

}

/// <summary>
/// A top-level category. The parser fills only one of artistKeyList and themeKeyList, because it
/// reads children only when the category has no pictures of its own.
/// </summary>
public class ThemeClass
{
    public string key;
    public int sort;
    /// <summary>
    /// Copied from the config's themeId; 1 puts the theme in galleryDataList and 2 puts it in
    /// findDataList.
    /// </summary>
    public int pageType;
    public string sortIconPath;
    public string name;
    public List<string> artistKeyList;
    public List<string> themeKeyList; // 图片类型的信息
    public int popupType; //0无弹层，1有弹层
    public string iconPath;
    public int lockType;
    public int versionThemeShow; // 是否角标显示主题
    public int videoNum; // 是否显示全部视频解锁
    public int bulbNum;
    public string originProductId;
    public string productID;
    public string iconName;
}

/// <summary>
/// A child category of a theme; key is the child's own category ID, and artistkeyList holds the
/// picture keys it lists directly.
/// </summary>
public class SubThemeClass
{
    public string key;
    public int sort;
    public int pageType;
    public string sortIconPath;
    public string name;
    public List<string> artistkeyList;
    public int popupType; //0无弹层，1有弹层
    public string iconPath;
    public int lockType;
    public int versionThemeShow; // 是否角标显示主题
    public string productID;
    public float discount; // 折扣
    public int videoNum; // 是否显示全部视频解锁
    public int bulbNum;
    public string originProductId;
    public string iconName;
}

/// <summary>
/// One bulb store item; the parser fills frameType from the config's isBig value and always uses
/// the fixed icon names tip_num.webp and tip_icon.webp.
/// </summary>
public class TipStoreClass
{
    public string key;
    public int sort;
    public int tipsNum;
    public string name;
    public float dicount; // 折扣
    public int frameType;
    public string productID;
    public string framePath;
    public string iconPath;
    public string numIconPath;
    public string originProductId;
    public int isBig;
    public string numName; // svg icon名字
    public string iconName; // svg icon名字
    public int videoNum; // 是否显示全部视频解锁
}

public class ProductIDClass
{
    public string key;
    public int type; //1为灯泡，2为一般图片，3为主题
}

/// <summary>
/// Maps a picture key to a long value; saved as Complete.json in the PatternConfigData folder.
/// </summary>
public class CompleteArtClass // 查找图案
{
    public Dictionary<string, long> completeArtDic;
}

public class IncompleteArtClass // 查找图案
{
    public Dictionary<string, long> incompleteArtDic;
}


/// <summary>
/// Maps strings to strings; saved as CardInfo.json directly in the writable folder.
/// </summary>
public class CardClass
{
    public Dictionary<string, string> cardDic;
}
public static class ParseJsonData
{
    /// <summary>
    /// First holds every kept picture in config order. If category 103 lists pictures, it is
    /// replaced by that category's order.
    /// </summary>
    public static List<ArtistClass> artistDataList;
    public static Dictionary<string, ArtistClass> artistDataDic;
    public static List<ThemeClass> themeDataList;
    public static Dictionary<string, ThemeClass> themeDataDic;
    public static List<SubThemeClass> subThemeDataList; // 二级分类
    public static Dictionary<string, SubThemeClass> subThemeDataDic;
    /// <summary>
    /// Themes with pageType 1; the list is sorted by sort again after each add.
    /// </summary>
    public static List<ThemeClass> galleryDataList; // 画廊列表
    public static List<ThemeClass> findDataList;  // 查一查列表
    public static ThemeClass dailyData;  // 每日更新
    public static ThemeClass fragData;  // 碎片的图片
    public static ThemeClass cardData;  // 卡片的图片

    /// <summary>
    /// Picture key to a list of theme keys, each followed by a comma; a picture in theme 5 and
    /// sub-theme 12 gets "5,12,".
    /// </summary>
    public static Dictionary<string, string>
        artistCorrespondThemeDic; // 每张图片对应的主题key，画廊大图页雪花会显示不同主题。为了方便记下记录。

    public static List<TipStoreClass> tipStoreList;
    public static Dictionary<string, TipStoreClass> tipStoreDic;
    /// <summary>
    /// Ends up as the key of the last sub-theme in config order that has a current product ID.
    /// </summary>
    public static string purchaseKey; // 内购key
    public static Dictionary<string, ProductIDClass> productIDDic;
    /// <summary>
    /// Picture keys from categories 1 and 8, appended in that order with any repeats kept.
    /// </summary>
    public static List<string> fragUnlockArtistList;
    public static CompleteArtClass completeArtClass; // 查一查类
    public static IncompleteArtClass incompleteArtClass; // 查一查类
    public static CardClass cardClass;
    public static string completePath;
    public static string incompletePath;
    public static string cardPath;
    /// <summary>
    /// Each call replaces every table, so code still holding a reference from an earlier call keeps
    /// the old data. Dictionary.Add throws on a repeated key, so a duplicate ID or product ID in
    /// the config stops the parse there and leaves the later tables unbuilt.
    /// </summary>
    public static void ParseDataFromServer()
    {
        // One map is shared by all three kinds: type 1 for a bulb, 2 for a picture and 3 for a
        // sub-theme. The same product ID on two items throws.
        productIDDic = new Dictionary<string, ProductIDClass>();
        var resData = DownloadManager.Instance.ResConfigData;
        #region Tip

        tipStoreList = new List<TipStoreClass>();
        tipStoreDic = new Dictionary<string, TipStoreClass>();
        fragUnlockArtistList = new List<string>();
        foreach (var bulbInfo in resData.bulbInfo)
        {
            var key = bulbInfo.bulbId.ToString();
            TipStoreClass bulb = new TipStoreClass()
            {
                key = key,
                tipsNum = bulbInfo.count,
                name = I18N.isChinese ? bulbInfo.bulbDesc : bulbInfo.bulbDescEn,
                frameType = bulbInfo.isBig,
                originProductId = bulbInfo.originProductId,
                productID = bulbInfo.currentProductId,
                videoNum = bulbInfo.videoNum,
                numName = "tip_num.webp",
                iconName = "tip_icon.webp",
                iconPath = DownloadManager.Instance.GetDownloadFilePath(DownloadModule.eDownloadType.BulbType,
                    bulbInfo.bulbId)
            };
            tipStoreList.Add(bulb);
            tipStoreDic.Add(key, bulb);
            // Items without a current product ID can't be found through productIDDic.
            if (!string.IsNullOrEmpty(bulbInfo.currentProductId))
            {
                productIDDic.Add(bulbInfo.currentProductId, new ProductIDClass() {key = key, type = 1});
            }

        }

        #endregion

        #region Artist

        var versionPicCount = 0; // 版本内图片统计一级
        artistDataList = new List<ArtistClass>();
        artistDataDic = new Dictionary<string, ArtistClass>();
        foreach (var imgInfo in resData.imgInfo)
        {
            string key = imgInfo.imgId.ToString();
            // These two image IDs are left out of artistDataList and artistDataDic, so category
            // lookups for them find nothing.
            if (key == "341" || key == "342")
            {
                continue;
            }

            ArtistClass data = new ArtistClass()
            {
                key = key,
                iconName = Path.GetFileNameWithoutExtension(imgInfo.webpPath),
                iconPath = DownloadManager.Instance.GetDownloadFilePath(DownloadModule.eDownloadType.ImgWebpType,
                    imgInfo.imgId),
                svgPath = DownloadManager.Instance.GetDownloadFilePath(DownloadModule.eDownloadType.ImgType,
                    imgInfo.imgId),
                lockType = imgInfo.lockType,
                autoTime = imgInfo.autoTime,
                productID = imgInfo.currentProductId,
                originProductId = imgInfo.originProductId,
                fragNum = imgInfo.fragNum,
                sort =imgInfo.imgId,
            };
            // Three pictures with fragNum 2, 0 and 3 give a total of 5.
            versionPicCount += data.fragNum;
            artistDataList.Add(data);
            artistDataDic.Add(key, data);
            if (!string.IsNullOrEmpty(imgInfo.currentProductId))
            {
                productIDDic.Add(imgInfo.currentProductId, new ProductIDClass() {key = key, type = 2});
            }
        }

        LocalStorage.CollectCountByVersion = versionPicCount;

        #endregion

        #region Theme

        themeDataList = new List<ThemeClass>();
        themeDataDic = new Dictionary<string, ThemeClass>();
        galleryDataList = new List<ThemeClass>();
        findDataList = new List<ThemeClass>();
        subThemeDataList = new List<SubThemeClass>();
        subThemeDataDic = new Dictionary<string, SubThemeClass>();
        artistCorrespondThemeDic = new Dictionary<string, string>();
        foreach (var categoryInfo in resData.category)
        {
            var key = categoryInfo.categoryId.ToString();
            List<string> pictureList = new List<string>();

            List<string> subThemeList = new List<string>();
            // A category that lists pictures is treated as a plain picture theme, and its children
            // are ignored; only a category with no pictures has its children made into sub-themes.
            if (categoryInfo.imgIds.IsNotEmpty())
            {
                foreach (var imgId in categoryInfo.imgIds)
                {
                    pictureList.Add(imgId.ToString());
                }
            }
            else if (categoryInfo.children.IsNotEmpty())
            {
                foreach (var child in categoryInfo.children)
                {
                    var subThemeKey = child.categoryId.ToString();
                    subThemeList.Add(subThemeKey);
                    List<string> subThemePictureList = new List<string>();
                    if (child.imgIds.IsNotEmpty())
                    {
                        foreach (var imgId in child.imgIds)
                        {
                            subThemePictureList.Add(imgId.ToString());
                            ArtistClass artistData;
                            // A picture listed by several sub-themes keeps the key of the last one
                            // parsed.
                            bool isFind = artistDataDic.TryGetValue(imgId.ToString(), out  artistData);
                            if (isFind)
                            {
                                artistData.subThemeID = subThemeKey;
                            }
                        }
                    }

                    subThemeDataDic.Add(subThemeKey, new SubThemeClass()
                    {
                        key = subThemeKey,
                        name = I18N.isChinese ? child.name : child.nameEn,
                        iconPath = DownloadManager.Instance.GetDownloadFilePath(
                            DownloadModule.eDownloadType.ChildCategoryInfoType,
                            child.parentId, child.categoryId),
                        artistkeyList = subThemePictureList,
                        iconName = Path.GetFileNameWithoutExtension(child.webpPath),
                        videoNum = child.videoNum,
                        productID = child.currentProductId,
                        bulbNum = child.bulbNum,
                        originProductId = child.originProductId
                    });
                    if (!string.IsNullOrEmpty(child.currentProductId))
                    {
                        purchaseKey = subThemeKey;
                        if (!string.IsNullOrEmpty(child.currentProductId))
                        {
                            productIDDic.Add(child.currentProductId,
                                new ProductIDClass() {key = subThemeKey, type = 3});

                        }
                    }
                }
            }

            // For a category with children, artistKeyList is empty and themeKeyList holds the
            // sub-theme keys in config order.
            ThemeClass data = new ThemeClass()
            {
                key = key,
                name = I18N.isChinese ? categoryInfo.name : categoryInfo.nameEn,
                pageType = categoryInfo.themeId,
                iconName = Path.GetFileNameWithoutExtension(categoryInfo.webpPath),
                artistKeyList = pictureList,
                 themeKeyList = subThemeList,
                 sortIconPath = DownloadManager.Instance.GetDownloadFilePath(DownloadModule.eDownloadType.CategoryInfoType, categoryInfo.categoryId),
                 videoNum = categoryInfo.videoNum,
                 productID = categoryInfo.currentProductId,
                 bulbNum = categoryInfo.bulbNum,
                 originProductId = categoryInfo.originProductId
                 };

            // Categories 101 to 104 are held apart and never enter themeDataDic, galleryDataList
            // or findDataList, so ParseArtistCorrespondTheme does not see their pictures.
            if (categoryInfo.categoryId == 101)
            {
                dailyData = data;
            }
            else if (categoryInfo.categoryId == 102)
            {
                fragData = data;
            }
            else if (categoryInfo.categoryId == 103)  // 全部图片。为了方便
            {
                // Keys that are not in artistDataDic, such as the two skipped IDs, are dropped. If
                // the category is empty, the config-order list stays as it is.
                var allPictureList = data.artistKeyList;
                if (allPictureList.Count > 0)
                {
                    artistDataList = new List<ArtistClass>();
                    foreach (var pictureKey in allPictureList)
                    {
                        ArtistClass artistData;
                        bool isArtistExist = artistDataDic.TryGetValue(pictureKey, out  artistData);
                        if (isArtistExist)
                        {
                            artistDataList.Add(artistData);
                        }
                    }
                }
            }
            else if (categoryInfo.categoryId == 104)  // 卡片数据
            {
                cardData = data;
                foreach (var artistKey in data.artistKeyList)
                {
                    if (!artistCorrespondThemeDic.ContainsKey(artistKey))
                    {
                        artistCorrespondThemeDic.Add(artistKey, "104,");
                    }
                }
            }
            else
            {
                if (data.pageType == 1)
                {
                    galleryDataList.Add(data);
                    galleryDataList.Sort((g1, g2) =>
                    {
                        return g1.sort.CompareTo(g2.sort);
                    });
                }
                else if (data.pageType == 2)
                {
                    findDataList.Add(data);
                    findDataList.Sort((f1, f2) =>
                    {
                        return f1.sort.CompareTo(f2.sort);
                    });
                }

                // Themes whose pageType is neither 1 nor 2 are still indexed here, just not
                // listed.
                themeDataDic.Add(key, data);
            }

            // This check runs for every category, including those held apart above.
            if (categoryInfo.categoryId == 1||categoryInfo.categoryId == 8)
            {
                fragUnlockArtistList.AddRange(data.artistKeyList);
            }
        }

        // Must come after the loop, since it reads the finished themeDataDic and subThemeDataDic.
        ParseArtistCorrespondTheme();

        #endregion

        #region Find

        // GetArtJsonPath also creates the PatternConfigData folder if it is missing.
        completePath = GetArtJsonPath("Complete");
        incompletePath = GetArtJsonPath("Incomplete");

        // A record counts as saved if the file exists or PlayerPrefs holds a non-empty string
        // under the path as key. Otherwise an empty dictionary is made, so callers can add to it
        // without null checks.
        if (LBNative.Instance.IsPathExist(completePath) || PlayerPrefs.GetString(completePath, string.Empty) != string.Empty)
        {
            completeArtClass = JsonTool.ReadJson<CompleteArtClass>(completePath);
        }
        else
        {
            completeArtClass = new CompleteArtClass();
            completeArtClass.completeArtDic = new Dictionary<string, long>();
        }
        if (LBNative.Instance.IsPathExist(incompletePath) || PlayerPrefs.GetString(incompletePath, string.Empty) != string.Empty)
        {
            incompleteArtClass = JsonTool.ReadJson<IncompleteArtClass>(incompletePath);
        }
        else
        {
            incompleteArtClass = new IncompleteArtClass();
            incompleteArtClass.incompleteArtDic = new Dictionary<string, long>();
        }

        // Unlike the pattern records, the card record lives directly in the writable folder.
        cardPath = LBNative.Instance.GetWritableFolderPath("") + "CardInfo.json";
        if (LBNative.Instance.IsPathExist(cardPath) || PlayerPrefs.GetString(cardPath, string.Empty) != string.Empty)
        {
            cardClass = JsonTool.ReadJson<CardClass>(cardPath);
        }
        else
        {
            cardClass = new CardClass();
            cardClass.cardDic = new Dictionary<string, string>();
        }

        #endregion
    }


    /// <summary>
    /// "Complete" gives the writable folder path followed by PatternConfigData/Complete.json; the
    /// folder is created on first use.
    /// </summary>
    public static string GetArtJsonPath(string name)
    {
        string path = LBNative.Instance.GetWritableFolderPath("") + "PatternConfigData";
        if (!LBNative.Instance.IsPathExist(path))
        {
            LBNative.Instance.CreatePath(path);
        }
        return path + "/" + name + ".json";
    }

    /// <summary>
    /// Themes are walked before sub-themes, so a picture's theme keys come before its sub-theme
    /// keys in the joined string.
    /// </summary>
    private static void ParseArtistCorrespondTheme()
    {
        foreach (ThemeClass theme in themeDataDic.Values)
        {
            foreach (string artistKey in theme.artistKeyList)
            {
                if (!artistCorrespondThemeDic.ContainsKey(artistKey))
                {
                    artistCorrespondThemeDic.Add(artistKey, "");
                }

                artistCorrespondThemeDic[artistKey] += theme.key + ",";
            }
        }

        foreach (SubThemeClass subTheme in subThemeDataDic.Values)
        {
            foreach (string artistKey in subTheme.artistkeyList)
            {
                if (!artistCorrespondThemeDic.ContainsKey(artistKey))
                {
                    artistCorrespondThemeDic.Add(artistKey, "");
                }

                artistCorrespondThemeDic[artistKey] += subTheme.key + ",";
            }
        }
    }

    /// <summary>
    /// Returns null for an empty name or when reading throws, after logging. The runtime JSON (file
    /// or PlayerPrefs) wins over the bundled Resources text asset. If neither is found, an empty
    /// TextureMsg is returned, not null.
    /// </summary>
    public static TextureMsg ParseTextureMsgFromJson(string name)
    {
        if (name == "")
        {
            return null;
        }
        try
        {
            TextureMsg textureMsg = new TextureMsg();
            string path = "PatternConfigData/" + name;
            string jsonPath = CanvasController.GetRuntimeJsonPath(name);
            if (LBNative.Instance.IsPathExist(jsonPath) || PlayerPrefs.GetString(jsonPath, string.Empty) != string.Empty)
            {
                textureMsg = JsonTool.ReadJson<TextureMsg>(jsonPath);
            }
            else if (LBNative.Instance.IsPathExist(path))
            {
                // Resources.Load takes the path without an extension, relative to a Resources
                // folder.
                TextAsset textAsset = Resources.Load<TextAsset>(path);
                if (textAsset != null)
                {
                    textureMsg = LoadJsonFromFile<TextureMsg>(textAsset.text);
                }
            }
            return textureMsg;
        }
        catch (Exception r)
        {
            Debug.Log("ReadError" + r);
        }

        return null;
    }


    /// <param name="json">文本</param>
    public static Dictionary<string, T> LoadJsonToDicFromFile<T>(string json) where T : class
    {
        if (json.Length > 0)
        {
            Dictionary<string, Dictionary<string, T>> allDic = JsonMapper.ToObject<Dictionary<string, Dictionary<string, T>>>(json);
            string curLanguage = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower();
            if (allDic.ContainsKey(curLanguage))
            {
                return allDic[curLanguage];
            }
            else
            {
                return allDic["english"];
            }

        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Takes JSON text, not a path; empty text returns null instead of reaching LitJson.
    /// </summary>
    public static T LoadJsonFromFile<T>(string json) where T : class
    {
        if (json.Length > 0)
        {
            return JsonMapper.ToObject<T>(json);
        }
        else
        {
            return null;
        }
    }
}
