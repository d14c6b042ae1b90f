/*
 * Wraps the shared request helpers for promotion items: it fetches each item's icon and banner
 * images one after another, and sends POST requests whose body can be signed with an app key. When
 * a key is given, the signature goes in a "sign" header. The signature is the lowercase MD5 hex of
 * the body followed by the key.
 */
using com.force.json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace MoreGame
{
    public class Requests
    {
        /// <summary>
        /// Downloads run one at a time, and each texture is passed on together with its URL, so the
        /// caller can tell which item and picture it belongs to.
        /// </summary>
        public static IEnumerator RequestAppImages<T>(ICollection<T> items, Action<Texture2D, string> callback) where T : MoreGameBaseItem
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PromoteManager.LogError("Internet not reachable!", null);
                yield break;
            }

            // An empty collection finishes at once with no callbacks.
            foreach (var item in items)
            {
                if (!string.IsNullOrEmpty(item.icon))
                    yield return TORVILOR.CommonRequests.RequestImage(item.icon, callback);

                if (!string.IsNullOrEmpty(item.banPic))
                    yield return TORVILOR.CommonRequests.RequestImage(item.banPic, callback);
            }
        }

        public static IEnumerator RequestInfo<T>(string url, string data, Action<UnityWebRequest, T> callback, string appKey = null)
            where T : class
        {
            string signKey = null, signKeyValue = null;
            // Without an app key both values stay null, and the shared helper then adds no sign
            // header.
            if (!string.IsNullOrEmpty(appKey))
            {
                signKey = "sign";
                signKeyValue = GetSignValue(appKey, data);
                PromoteManager.Log("KEY: " + signKeyValue + "  <-  " + data, null);
            }

            yield return TORVILOR.CommonRequests.RequestInfo(url, data, signKey, signKeyValue, callback);
        }
        /// <summary>
        /// Takes the same path as the generic overload with T fixed to JSONObject, which the helper
        /// detects by type name and parses without JsonUtility.
        /// </summary>
        public static IEnumerator RequestInfo(string url, string data, Action<UnityWebRequest, JSONObject> callback, string appKey = null)
        {
            string signKey = null, signKeyValue = null;
            if (!string.IsNullOrEmpty(appKey))
            {
                signKey = "sign";
                signKeyValue = GetSignValue(appKey, data);
                PromoteManager.Log("KEY: " + signKeyValue + "  <-  " + data, null);
            }

            yield return TORVILOR.CommonRequests.RequestInfo(url, data, signKey, signKeyValue, callback);
        }

        public static string GetSignValue(string appKey, string body)
        {
            // For body "{}" and key "k" the hashed text is "{}k"; ToLower makes the hex digits
            // lowercase whatever case Md5 returns.
            return TORVILOR.CryptUtils.Md5(body + appKey).ToLower();
        }
    }
}
