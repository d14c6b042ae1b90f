using System;
using UnityEngine;

namespace DownloadModule
{
    /// <summary>
    /// The game's clock: the server's Unix time (seconds) at the last sync plus the time played
    /// since; the local clock until a sync. It keeps the day of the last login and the seconds
    /// played that day in PlayerPrefs.
    /// </summary>
    public class SyncTime
    {
        private const string LOGIN_TIME_KEY = "SyncTime_LoginTime";
        private const string GAME_TIME_KEY = "SyncTime_GameTime";

        private long mServerStamp = -1;
        private float mSyncRealtime;
        private float mGameTimeBase;
        private float mGameTimeStart;

        /// <summary>Seconds since 1970-01-01 UTC on the game's clock.</summary>
        public long NowStamp
        {
            get
            {
                if (mServerStamp < 0)
                    return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return mServerStamp + (long)(Time.realtimeSinceStartup - mSyncRealtime);
            }
        }

        /// <summary>The game's clock as local time.</summary>
        public DateTime Now
        {
            get { return DateTimeOffset.FromUnixTimeSeconds(NowStamp).LocalDateTime; }
        }

        public void SyncServerTime(ServerTimeResponse response)
        {
            long stamp;
            if (response == null || !long.TryParse(response.time, out stamp))
            {
                Debug.LogError("[SyncTime] bad server time");
                return;
            }
            mServerStamp = stamp;
            mSyncRealtime = Time.realtimeSinceStartup;
        }

        /// <summary>True when the last saved login was on the same day as now.</summary>
        public bool IsSameDay()
        {
            var saved = PlayerPrefs.GetString(LOGIN_TIME_KEY, "");
            long stamp;
            if (!long.TryParse(saved, out stamp))
                return false;
            return DateTimeOffset.FromUnixTimeSeconds(stamp).LocalDateTime.Date == Now.Date;
        }

        public void SaveLoginTime()
        {
            PlayerPrefs.SetString(LOGIN_TIME_KEY, NowStamp.ToString());
            PlayerPrefs.Save();
        }

        /// <summary>Starts counting today's play time, from zero when reset, else from what was saved.</summary>
        public void InitGameTime(bool reset = false)
        {
            mGameTimeBase = reset ? 0 : PlayerPrefs.GetFloat(GAME_TIME_KEY, 0);
            mGameTimeStart = Time.realtimeSinceStartup;
            if (reset)
                SaveGameTime();
        }

        public void SaveGameTime()
        {
            PlayerPrefs.SetFloat(GAME_TIME_KEY, mGameTimeBase + Time.realtimeSinceStartup - mGameTimeStart);
            PlayerPrefs.Save();
        }
    }
}
