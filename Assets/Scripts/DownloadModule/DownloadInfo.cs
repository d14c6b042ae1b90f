using System;
using System.IO;
using UnityEngine;

namespace DownloadModule
{
    /// <summary>One item to download: its kind, its id (and child id for a sub-theme) and its callbacks.</summary>
    public class DownloadInfo
    {
        public eDownloadType type;
        public int id;
        public int childId;
        public Action<float> updateCall;
        public Action<bool> endCall;

        public DownloadInfo(eDownloadType type, int id, int childId = 0, Action<float> updateCall = null, Action<bool> endCall = null)
        {
            this.type = type;
            this.id = id;
            this.childId = childId;
            this.updateCall = updateCall;
            this.endCall = endCall;
        }

        /// <summary>
        /// Finds the item in the config and gives its local folder (below the resource root, as
        /// DownloadManager.GetDownloadFilePath lays it out), its file name and its path on the CDN.
        /// False when the config has no such item.
        /// </summary>
        public bool ParseDownloadInfo(ResConfigData config, ref string localPath, ref string fileName, ref string assetName)
        {
            switch (type)
            {
                case eDownloadType.BulbType:
                {
                    var info = config.bulbInfo.Find(n => n.bulbId == id);
                    if (info == null) return false;
                    localPath = info.localPath;
                    assetName = info.webpPath;
                    break;
                }
                case eDownloadType.ImgType:
                {
                    var info = config.imgInfo.Find(n => n.imgId == id);
                    if (info == null) return false;
                    localPath = info.localPath_unity + info.imgId + "/";
                    assetName = info.unityPath;
                    break;
                }
                case eDownloadType.ImgWebpType:
                {
                    var info = config.imgInfo.Find(n => n.imgId == id);
                    if (info == null) return false;
                    localPath = info.localPath_webp + info.imgId + "/";
                    assetName = info.webpPath;
                    break;
                }
                case eDownloadType.CategoryInfoType:
                {
                    var info = config.category.Find(n => n.categoryId == id);
                    if (info == null) return false;
                    localPath = info.localPath + info.categoryId + "/";
                    assetName = info.webpPath;
                    break;
                }
                case eDownloadType.ChildCategoryInfoType:
                {
                    var parent = config.category.Find(n => n.categoryId == id);
                    var info = parent == null ? null : parent.children.Find(n => n.categoryId == childId);
                    if (info == null) return false;
                    localPath = info.localPath + info.parentId + "/" + info.categoryId + "/";
                    assetName = info.webpPath;
                    break;
                }
            }
            if (string.IsNullOrEmpty(assetName))
                return false;
            fileName = Path.GetFileName(assetName);
            return true;
        }
    }

    /// <summary>An image kept in the LRU cache under localPath, fetched from the CDN at webPath.</summary>
    public class ImageDownloadInfo
    {
        public string localPath;
        public string webPath;
        public Action<Texture2D> endCall;

        public ImageDownloadInfo(string localPath, string webPath, Action<Texture2D> endCall)
        {
            this.localPath = localPath;
            this.webPath = webPath;
            this.endCall = endCall;
        }
    }

    public static class DownLoadResources
    {
        /// <summary>Where downloaded resources and ResNodeConfig.json are kept (no trailing slash).</summary>
        public static string GetResourceRootPath()
        {
            return Application.persistentDataPath + "/DownloadAsset";
        }

        public static string ResRoot
        {
            get { return GetResourceRootPath(); }
        }
    }
}
