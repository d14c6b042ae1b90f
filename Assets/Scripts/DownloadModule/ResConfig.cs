/*
 * Serializable shapes for JsonUtility: a reply code plus a list of per-file entries with paths,
 * version text and update type.
 */
using System;
using System.Collections.Generic;

namespace DownloadModule
{
    [Serializable]
    public class ResConfig
    {
        public int code;
        public List<ResConfigNode> data = new List<ResConfigNode>();
    }

    [Serializable]
    public class ResConfigNode //文件信息
    {
        public string path;
        public string unityPath;
        public string vesrion;
        public int updateType;
    }

}
