/*
 * Plain data holders for cross-promotion. DisplayModel and DisplayInterstitialModel carry what is
 * shown, including loaded textures. The [Serializable] classes mirror JSON bodies that JsonUtility
 * reads or writes, such as the ReportRequestModel that Report sends. InterstitialDataModel holds
 * one promoted interstitial with its picture or video material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MoreGame
{
    /// <summary>What the more-game pages, entries and interstitials show.</summary>
    public class DisplayModel
    {
        /// <summary>
        /// Loaded textures, unlike the URL strings in the serializable models.
        /// EmbededMoreGameScript puts icon in its RawImage and opens link on a tap; an empty link
        /// opens nothing.
        /// </summary>
        public Texture2D icon;
        public Texture2D banner;
        public string iconUrl;
        public string textureId;
        public string appName;
        public string desc;
        public string buttonText;
        public string link;
        public string launchUrl;
        public string packageName;
        public string markType;
        /// <summary>
        /// Same name and type as MoreGameEntryData.roundAngle.
        /// </summary>
        public int roundAngle;
    }

    public class DisplayInterstitialModel
    {
        public string videoUrl;
        public string gameName;
        public string gameDesc;
        public string gameIconUrl;
        public float videoSkipDelay;
        public bool isShowSkip;
        public string bgUrl;
        public string appLink;
        public string pictureId;
        public string pictureName;
        public string videoName;
        public string videoId;
    }

    /// <summary>
    /// JsonUtility writes only the public fields of [Serializable] classes, so these field names
    /// are the JSON keys, and renaming one changes the key.
    /// </summary>
    [Serializable]
    public class MoreGameBaseItem
    {
        public string icon;
        public string banPic;
    }

    /// <summary>
    /// Inherits icon and banPic, so a serialized item carries the base and derived fields side by
    /// side at the same level.
    /// </summary>
    [Serializable]
    public class MoreGameItem : MoreGameBaseItem
    {
        public string appName;
        public string desc;
        public string launchUrl;
        public string appId;
        public string link;
    }

    [Serializable]
    public class MoreGameDataModel
    {
        public List<MoreGameItem> appBannerData;
        public List<MoreGameItem> appTableData;
    }

    [Serializable]
    public class MoreGameEntryData
    {
        public string highIconUrl;
        public string lowIconUrl;
        public string appLaunchUrl;
        public string markType;
        public int roundAngle;
    }

    [Serializable]
    public class MoreGameEntryDataRequestModel
    {
        public string appId;
        public string channel;
        public string language;
    }

    /// <summary>
    /// Response shape: an int act beside data, whose appInfo array holds the entries. The nested
    /// Data class must stay [Serializable] for JsonUtility to fill it.
    /// </summary>
    [Serializable]
    public class MoreGameEntryDataResponseModel
    {
        [Serializable]
        public class Data
        {
            public MoreGameEntryData[] appInfo;
        }

        public int act;
        public Data data;
    }

    /// <summary>
    /// installList is an array, which JsonUtility writes as a JSON array of strings.
    /// </summary>
    [Serializable]
    public class InterstitialRequestModel
    {
        public string appId;
        public string channel;
        public string[] installList;
        public string language;
        public string deviceType;
        public string landOrPort;
        public string udid;
        public string launchTime;
    }

    public class PicMaterialModel
    {
        public string pic;
    }

    public class VidMaterialModel
    {
        public string vid;
        public string name;
        public string pic;
        public string desc;
    }

    /// <summary>One promoted interstitial from cross/ad_info, with its video's caching state.</summary>
    public class InterstitialDataModel
    {
        public string appLink;
        public string appName;
        public string appId;
        public string materialType;
        public string icon;
        public string linkType;
        public string appLaunchUrl;
        public float videoJumpDelay;
        public bool isVideoSkip;
        public PicMaterialModel materialsPic;
        public VidMaterialModel materialsVid;
        /// <summary>
        /// Mutable per-item state kept next to the server fields.
        /// </summary>
        public int triedCount;
        public bool willDrop;
        public bool isRecycled;
    }

    [Serializable]
    public class ReportRequestModel
    {
        public string udid;
        public string appId;
        public string promoteAppId;
        public string deviceType;
        public string channel;
        public string version;
        public string actionType;
        public string adSource;
        public string adShowType;
        public string entranceSource;
        public string pictureId;
        public string videoName;
        public string videoId;
        public string pictureName;
        public string adLocation;
        public string localTime;
        public string localTimeZone;
    }

    /// <summary>
    /// Empty, because the report response carries nothing the game reads; it only gives
    /// Requests.RequestInfo a type to parse into.
    /// </summary>
    [Serializable]
    public class ReportResponseModel
    {
    }
}
