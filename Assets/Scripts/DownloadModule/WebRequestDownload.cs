/*
 * A coroutine streams one file to disk with UnityWebRequest; nothing happens until the caller runs
 * StartYield, for example through StartCoroutine. While the request runs, progress is polled once
 * a frame. When it succeeds, the temp file replaces any older copy. Abort cancels the request that
 * StartYield has open.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace DownloadModule
{
    /// <summary>
    /// Downloads one file from the folder URL it is made with: StartYield fetches url + fileName
    /// into folder/fileName (through a .tmp file, so a failed download leaves no file behind) and
    /// reports progress (request, bytes, seconds, fraction) or the error.
    /// </summary>
    public class WebRequestDownload
    {
        private readonly string mUrl;
        private UnityWebRequest mRequest;

        public string errorCode { get; private set; }

        public WebRequestDownload(string url)
        {
            mUrl = url;
        }

        public IEnumerator StartYield(string folder, string fileName, long offset,
            Action<WebRequestDownload, long, float, float> progress, Action<WebRequestDownload> error, long timeout = 0)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, fileName);
            var tmp = path + ".tmp";
            float start = Time.realtimeSinceStartup;
            // The URL is mUrl and fileName joined as plain strings, so mUrl must carry its own
            // trailing slash.
            using (mRequest = new UnityWebRequest(mUrl + fileName))
            {
                mRequest.downloadHandler = new DownloadHandlerFile(tmp);
                // The timeout is in seconds; zero or less keeps the request's default of no
                // timeout.
                if (timeout > 0)
                    mRequest.timeout = (int)timeout;
                var operation = mRequest.SendWebRequest();
                while (!operation.isDone)
                {
                    if (progress != null)
                        progress(this, (long)mRequest.downloadedBytes, Time.realtimeSinceStartup - start, mRequest.downloadProgress);
                    yield return null;
                }
                if (mRequest.isNetworkError || mRequest.isHttpError)
                {
                    // errorCode is set only here, from the request's error text.
                    errorCode = mRequest.error;
                    if (File.Exists(tmp))
                        File.Delete(tmp);
                    if (error != null)
                        error(this);
                    yield break;
                }
                // File.Move throws when the target exists, so an older copy is deleted first.
                if (File.Exists(path))
                    File.Delete(path);
                File.Move(tmp, path);
                // The last report always passes a fraction of 1, whatever downloadProgress last
                // gave.
                if (progress != null)
                    progress(this, (long)mRequest.downloadedBytes, Time.realtimeSinceStartup - start, 1f);
            }
            mRequest = null;
        }

        public void Abort()
        {
            if (mRequest != null)
                mRequest.Abort();
        }
    }
}
