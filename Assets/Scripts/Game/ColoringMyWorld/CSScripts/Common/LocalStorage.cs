using System.Collections.Generic;
using UnityEngine;

namespace Game.ColoringMyWorld.CSScripts.Common
{
    /// <summary>
    /// The player's progress kept in PlayerPrefs: the props held, and the fragment pictures'
    /// pieces. Finishing a picture unlocks the next piece of the first fragment picture (the
    /// fragment category's order) that still misses one.
    /// </summary>
    public static class LocalStorage
    {
        private const string TOOL_KEY = "LocalStorage_Tool_";
        private const string PIECE_KEY = "LocalStorage_Piece_";
        private const string CURRENT_KEY = "LocalStorage_CurrentPiece";

        /// <summary>The fragments to collect in this config version: the sum of its pictures' fragNum.</summary>
        public static int CollectCountByVersion;

        /// <summary>Where the player went to collect from (for analytics): 1, 2 or 3 by the page.</summary>
        public static int GoCollectType;

        /// <summary>Set when a finished picture unlocked a piece, until the home page shows it.</summary>
        public static bool IsCompleteUnlock;

        public static int GetToolNum(ePropsType type)
        {
            return PlayerPrefs.GetInt(TOOL_KEY + type, 0);
        }

        /// <summary>Adds change (negative to spend) to the prop's count, never below zero.</summary>
        public static void ChangeToolNum(ePropsType type, int change)
        {
            PlayerPrefs.SetInt(TOOL_KEY + type, Mathf.Max(0, GetToolNum(type) + change));
            PlayerPrefs.Save();
        }

        /// <summary>A random prop for the treasure box.</summary>
        public static ePropsType GetRewardTool()
        {
            ePropsType[] tools = { ePropsType.Find, ePropsType.AutoDraw, ePropsType.ColorBomb };
            return tools[Random.Range(0, tools.Length)];
        }

        /// <summary>Pieces collected over all fragment pictures.</summary>
        public static int CollectCount
        {
            get
            {
                int count = 0;
                foreach (var art in FragmentArts())
                    count += PieceNum(art.key);
                return count;
            }
        }

        public static bool IsPieceAllUnlock(string artKey)
        {
            ArtistClass art;
            if (ParseJsonData.artistDataDic == null || !ParseJsonData.artistDataDic.TryGetValue(artKey, out art))
                return false;
            return PieceNum(artKey) >= art.fragNum;
        }

        /// <summary>
        /// The fragment picture now collecting pieces: the one the last piece went to, complete or
        /// not, until the next piece goes to the next; null when all are complete and none was unlocked.
        /// </summary>
        public static ArtistClass GetCurrentUnlockArt()
        {
            string last = PlayerPrefs.GetString(CURRENT_KEY, "");
            foreach (var art in FragmentArts())
                if (art.key == last || PieceNum(art.key) < art.fragNum)
                    return art;
            return null;
        }

        /// <summary>Pieces collected of the current fragment picture.</summary>
        public static int GetCurrentUnlockNum()
        {
            var art = GetCurrentUnlockArt();
            return art == null ? 0 : PieceNum(art.key);
        }

        /// <summary>
        /// Called when picture key is finished: one piece of the first fragment picture that still
        /// misses one is unlocked, unless key is a fragment picture itself or all are complete.
        /// </summary>
        public static void CompleteUnLock(string key)
        {
            var art = FragmentArts().Find(a => PieceNum(a.key) < a.fragNum);
            if (art == null || FragmentArts().Exists(a => a.key == key))
                return;
            PlayerPrefs.SetInt(PIECE_KEY + art.key, PieceNum(art.key) + 1);
            PlayerPrefs.SetString(CURRENT_KEY, art.key);
            PlayerPrefs.Save();
            IsCompleteUnlock = true;
        }

        /// <summary>A random picture the player has not finished, or null.</summary>
        public static ArtistClass GetRandomUnCompleteArt()
        {
            var list = new List<ArtistClass>();
            var complete = ParseJsonData.completeArtClass == null ? null : ParseJsonData.completeArtClass.completeArtDic;
            foreach (var art in ParseJsonData.artistDataList)
                if (complete == null || !complete.ContainsKey(art.key))
                    list.Add(art);
            return list.Count == 0 ? null : list[Random.Range(0, list.Count)];
        }

        private static int PieceNum(string artKey)
        {
            return PlayerPrefs.GetInt(PIECE_KEY + artKey, 0);
        }

        private static List<ArtistClass> FragmentArts()
        {
            var list = new List<ArtistClass>();
            if (ParseJsonData.fragData == null)
                return list;
            foreach (var key in ParseJsonData.fragData.artistKeyList)
            {
                ArtistClass art;
                if (ParseJsonData.artistDataDic.TryGetValue(key, out art))
                    list.Add(art);
            }
            return list;
        }
    }
}
