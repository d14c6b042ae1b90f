/*
 * Stand-in for the maker's statistics library (LIBIISTAT), which is not here: LBStatHelper and its
 * data classes as the game's senders (ColorLBStatHelper, ALBEZAStatHelper) call them, handing each
 * event to the analytics stand-in (StandIn.Analytics, service "LBStat") instead of the statistics service.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LIBIISTAT
{
    /// <summary>
    /// The maker's event statistics sender: one per run, made by CreateInstance. Track sends an
    /// event with its values and the config version to the statistics service; a send that fails
    /// is kept and sent again, one a frame, while LBStatLog.IsStartResend is on.
    /// </summary>
    public class LBStatHelper : MonoBehaviour
    {
        private const string URL = "http://track.example/lbstat/event";
        private const string TEST_URL = "http://track.example/lbstat/test/event";
        private const string APP_KEY = "colormyworld";

        public static LBStatHelper Instance { get; private set; }

        private string mUrl = URL;
        private readonly Queue<LBStatFailedMsgEntity> mFailed = new Queue<LBStatFailedMsgEntity>();

        public static T CreateInstance<T>() where T : LBStatHelper
        {
            if (Instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                go.AddComponent<T>();
            }
            return Instance as T;
        }

        protected virtual void Awake()
        {
            Instance = this;
        }

        public virtual void InitMT()
        {
            SetServerURL();
            TrackSessionIn();
        }

        protected virtual void SetServerURL()
        {
            SetUrl(false);
        }

        public void SetUrl(bool isTest)
        {
            mUrl = isTest ? TEST_URL : URL;
        }

        public void Track(string eventName, params object[] values)
        {
            var data = new LBStateData_BaseData
            {
                eventName = eventName,
                values = Array.ConvertAll(values, v => v == null ? "" : v.ToString()),
                confVersion = GetConfVersion(),
                time = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            var entity = new LBStatFailedMsgEntity { json = JsonUtility.ToJson(data), data_type = typeof(LBStateData_BaseData) };
            DoPost(mUrl, APP_KEY, entity.json, () => mFailed.Enqueue(entity));
        }

        public virtual void TrackSessionIn()
        {
            Track("sessionIn");
        }

        protected virtual string GetConfVersion()
        {
            return "0";
        }

        /// <summary>Hands the event to the statistics service (the analytics stand-in here).</summary>
        protected virtual void DoPost(string url, string appkey, string json, Action failed)
        {
            var data = JsonUtility.FromJson<LBStateData_BaseData>(json);
            StandIn.Analytics.Track("LBStat", data.eventName, new Dictionary<string, object>
            {
                { "url", url }, { "appkey", appkey }, { "confVersion", data.confVersion }, { "values", string.Join("|", data.values) }
            });
        }

        protected virtual void ResendTrackMTEvent(LBStatFailedMsgEntity entity)
        {
            DoPost(mUrl, APP_KEY, entity.json, () => mFailed.Enqueue(entity));
        }

        protected virtual void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
                TrackSessionIn();
        }

        protected virtual void Update()
        {
            if (LBStatLog.IsStartResend && mFailed.Count > 0)
                ResendTrackMTEvent(mFailed.Dequeue());
        }
    }

    public static class LBStatLog
    {
        /// <summary>Whether failed events are sent again.</summary>
        public static bool IsStartResend = true;

        public static void Log(string text)
        {
            Debug.Log("[LBStat] " + text);
        }
    }

    /// <summary>A send that failed: its JSON and the data type it holds.</summary>
    public class LBStatFailedMsgEntity
    {
        public string json;
        public Type data_type;
    }

    [Serializable]
    public class LBStateData_BaseData
    {
        public string eventName;
        public string[] values;
        public string confVersion;
        public long time;
    }

    [Serializable]
    public class LBStateData_ADSData
    {
        public string confVersion;
    }
}
