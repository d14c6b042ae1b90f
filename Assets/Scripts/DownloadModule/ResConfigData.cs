using System;
using System.Collections.Generic;

namespace DownloadModule
{
    /// <summary>
    /// The server's resource config: the CDN prefix, the config version and every downloadable
    /// item with its md5 and local folder. The updateType fields are the client's own state
    /// (eUpdateMode), kept in ResNodeConfig.json.
    /// </summary>
    [Serializable]
    public class ResConfigData
    {
        public string cdnPrefix;
        public int configVersion;
        public List<BulbInfo> bulbInfo = new List<BulbInfo>();
        public List<ImgInfo> imgInfo = new List<ImgInfo>();
        public List<CategoryInfo> category = new List<CategoryInfo>();
    }

    /// <summary>A hint (bulb) pack.</summary>
    [Serializable]
    public class BulbInfo
    {
        public int bulbId;
        public string webpMd5;
        public int updateType;
        public string localPath;
        public string webpPath;
        public int count;
        public string bulbDesc;
        public string bulbDescEn;
        public int isBig;
        public string originProductId;
        public string currentProductId;
        public int videoNum;
    }

    /// <summary>A picture: its icon bundle (webp) and its colouring bundle (unity).</summary>
    [Serializable]
    public class ImgInfo
    {
        public int imgId;
        public string webpMd5;
        public string unityMd5;
        public int updateType_web;
        public int updateType_unity;
        public string localPath_unity;
        public string unityPath;
        public string localPath_webp;
        public string webpPath;
        public int lockType;
        public long autoTime;
        public string currentProductId;
        public string originProductId;
        public int fragNum;
    }

    /// <summary>A theme: its pictures, its sub-themes and its icon bundle.</summary>
    [Serializable]
    public class CategoryInfo
    {
        public int categoryId;
        public string webpMd5;
        public int updateType;
        public List<ChildCategoryInfo> children = new List<ChildCategoryInfo>();
        public string localPath;
        public string webpPath;
        public List<int> imgIds = new List<int>();
        public string name;
        public string nameEn;
        public int themeId;
        public int videoNum;
        public string currentProductId;
        public int bulbNum;
        public string originProductId;
    }

    [Serializable]
    public class ChildCategoryInfo
    {
        public int categoryId;
        public int parentId;
        public string webpMd5;
        public int updateType;
        public string localPath;
        public string webpPath;
        public List<int> imgIds = new List<int>();
        public string name;
        public string nameEn;
        public int videoNum;
        public string currentProductId;
        public int bulbNum;
        public string originProductId;
    }

    /// <summary>The config request; field names are the JSON keys.</summary>
    [Serializable]
    public class ResConfigRequest
    {
        public string bundleId;
        public string channelId;
        public string appVersion;
        public int status;
    }

    public enum eUpdateMode
    {
        New,
        None
    }

    public enum eDownloadType
    {
        BulbType,
        ImgType,
        ImgWebpType,
        CategoryInfoType,
        ChildCategoryInfoType
    }

    public static class ResConfigExtensions
    {
        public static bool IsEmpty_(this List<ImgInfo> list)
        {
            return list == null || list.Count == 0;
        }
    }
}
