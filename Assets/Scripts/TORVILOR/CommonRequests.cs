/*
 * Provides coroutine and blocking helpers built on UnityWebRequest that download an image into a
 * Texture2D, or fetch a response and parse it with JsonUtility or into a JSONObject. Each helper
 * checks reachability first and returns without calling back when the device is offline. HTTP and
 * network errors and parse exceptions are logged rather than thrown, and the callback is then not
 * invoked. Every request times out after 5 seconds. The IEnumerator methods must be driven by a
 * coroutine, either started directly or nested with yield return as the MoreGame wrappers do.
 */
using com.force.json;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace TORVILOR
{
    public class CommonRequests
    {
        /// <summary>
        /// The callback gets the texture and the URL it came from, but only for images wider than
        /// 64 pixels.
        /// </summary>
        public static IEnumerator RequestImage(string url, Action<Texture2D, string> callback)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.LogError("Internet not reachable!");
                yield break;
            }

            // An empty URL only logs a warning; the coroutine still ends with the frame yield
            // below.
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogWarning("You are request a null/empty url of image!");
            }
            else
            {
                using (var webRequest = UnityWebRequestTexture.GetTexture(url))
                {
                    webRequest.timeout = 5; // 5 sec
                    // At most one redirect is followed before the request fails.
                    webRequest.redirectLimit = 1;
                    yield return webRequest.SendWebRequest();

                    if (webRequest.isHttpError || webRequest.isNetworkError)
                    {
                        Debug.LogWarning(webRequest.url + "  \n< " + webRequest.responseCode + "  <- MOREGAME: " + webRequest.error + " " + webRequest.downloadHandler.text);
                    }
                    else
                    {
                        try
                        {
                            var textture = DownloadHandlerTexture.GetContent(webRequest);
                            // The bool test rejects a null or destroyed texture. The width test
                            // drops small images without any log, so a 64x64 icon is ignored while
                            // a 65-pixel-wide one is delivered.
                            if (textture && textture.width > 64)
                            {
                                callback?.Invoke(textture, url);
                            }
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError(e);
                        }
                    }
                }
            }

            // Waits one more frame before the coroutine finishes, on every path that gets here.
            yield return null;
        }

        /// <summary>
        /// Sends a plain GET with no body and deserializes the JSON reply into T with JsonUtility,
        /// so T must be a type JsonUtility can fill.
        /// </summary>
        public static IEnumerator RequestInfo<T>(string url, Action<T> callback)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.LogError("Internet not reachable!");
                yield break;
            }

            using (var webRequest = UnityWebRequest.Get(url))
            {
                webRequest.timeout = 5; // 5 sec
                yield return webRequest.SendWebRequest();

                if (webRequest.isHttpError || webRequest.isNetworkError)
                {
                    Debug.LogWarning(webRequest.url + "  \n< " + webRequest.responseCode + "  <- MOREGAME: " + webRequest.error + " " + webRequest.downloadHandler.text);
                }
                else
                {
                    try
                    {
                        var text = webRequest.downloadHandler.text;

                        if (!string.IsNullOrEmpty(text))
                        {
                            var info = JsonUtility.FromJson<T>(text);
                            callback?.Invoke(info);
                        }
                        else
                        {
                            // An empty reply counts as an error here, and the callback is skipped.
                            Debug.LogError(webRequest.url + "  <- MOREGAME: response->" + text);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the coroutines, this method blocks the calling thread until the request ends. The
        /// callback therefore runs before the method returns.
        /// </summary>
        public static void SyncRequestInfo<T>(string url, string data, Action<T> callback)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.LogError("Internet not reachable!");
                return;
            }

            using (var webRequest = new UnityWebRequest(url, "POST"))
            {
                webRequest.timeout = 5; // 5 sec
                var bytes = Encoding.UTF8.GetBytes(data);
                webRequest.uploadHandler = new UploadHandlerRaw(bytes);
                webRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
                webRequest.downloadHandler = new DownloadHandlerBuffer();

                // Spins on isDone until the request completes or hits the 5-second timeout, so the
                // caller is stalled for that whole time.
                webRequest.SendWebRequest();
                while (!webRequest.isDone) ;

                if (webRequest.isHttpError || webRequest.isNetworkError)
                {
                    Debug.LogError(webRequest.url + "  \n< " + webRequest.responseCode + "  <- MOREGAME: " + webRequest.error + " " + webRequest.downloadHandler.text);
                    return;
                }
                else
                {
                    try
                    {
                        var text = webRequest.downloadHandler.text;

                        if (!string.IsNullOrEmpty(text))
                        {
                            var info = JsonUtility.FromJson<T>(text);

                            // On success, logs the URL, the request body and the raw response
                            // together.
                            Debug.Log(url + "  \n" + data + "\n->\n" + text);

                            callback?.Invoke(info);
                        }
                        else
                        {
                            Debug.LogError(webRequest.url + "  <- MOREGAME: response->" + text);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                }
            }
        }
        /// <summary>
        /// This is the POST used by the MoreGame wrappers. The sign header is added only when a
        /// value is present. The reply is parsed according to T's simple name: a type named
        /// "JSONObject" is built directly from the text, and any other type goes through
        /// JsonUtility. An empty reply produces neither a callback nor a log.
        /// </summary>
        public static IEnumerator RequestInfo<T>(string url, string data, string signKey, string signKeyValue, Action<UnityWebRequest, T> callback)
            where T : class
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.LogError("Internet not reachable!");
                yield break;
            }

            using (var webRequest = new UnityWebRequest(url, "POST"))
            {
                webRequest.timeout = 5; // 5 sec
                webRequest.redirectLimit = 1;
                var bytes = Encoding.UTF8.GetBytes(data);
                webRequest.uploadHandler = new UploadHandlerRaw(bytes);
                webRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");

                if (!string.IsNullOrEmpty(signKeyValue))
                    webRequest.SetRequestHeader(signKey, signKeyValue);

                webRequest.downloadHandler = new DownloadHandlerBuffer();

                yield return webRequest.SendWebRequest();

                if (webRequest.isHttpError || webRequest.isNetworkError)
                {
                    Debug.LogError(webRequest.url + "  \n< " + webRequest.responseCode + "  <- MOREGAME: " + webRequest.error + " " + webRequest.downloadHandler.text);
                }
                else
                {
                    try
                    {
                        var text = webRequest.downloadHandler.text;

                        if (!string.IsNullOrEmpty(text))
                        {
                            if (typeof(T).Name.Equals("JSONObject"))
                            {
                                // The cast through object is required because the compiler cannot
                                // convert JSONObject to an open T. The "as" cast yields null if T
                                // is some other class with the same simple name.
                                var jsonObj = (object)new JSONObject(text) as T;
                                callback?.Invoke(webRequest, jsonObj);
                            }
                            else
                            {
                                var info = JsonUtility.FromJson<T>(text);

                                callback?.Invoke(webRequest, info);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The raw response body is appended so that parse failures can be matched
                        // against what the server actually sent.
                        Debug.LogError(webRequest.url + "\n-> " + e.Message + "\n" + e.StackTrace + "\n\n" + webRequest.downloadHandler.text);
                    }
                }
            }
        }
    }
}
