/*
 * Downloads a file over a blocking HttpWebRequest and writes the reply body to disk. Dowload owns
 * the request and response and always releases both. StreamToFile buffers the body and writes it
 * out. Errors from the request or the file write reach the caller as exceptions, while a non-OK
 * status only logs.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

namespace DownloadModule
{
    public class HttpHelper
    {
        /// <summary>
        /// Ten seconds, in milliseconds as HttpWebRequest.Timeout expects.
        /// </summary>
        private const int TimeOutCount = 10 * 1000;

        public void Dowload(string originPath, string targetPath)
        {
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;
            try
            {
                Debug.Log(originPath);
                httpRequest = WebRequest.Create(originPath) as HttpWebRequest;
                httpRequest.Method = "Post";
                httpRequest.Timeout = TimeOutCount;
                httpResponse = httpRequest.GetResponse() as HttpWebResponse;
                // On a non-OK status the method logs and returns, and no file is written.
                if (httpResponse.StatusCode != HttpStatusCode.OK)
                {
                    Debug.LogError("Http Request :" + httpResponse.StatusCode);
                    return;
                }

                StreamToFile(httpResponse.GetResponseStream(), targetPath);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs after success, early return or exception, so the connection is released in
                // every case.
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }

                if (httpRequest != null)
                {
                    httpRequest.Abort();
                }
            }
        }

        private void StreamToFile(Stream stream, string fileName)
        {
            // The whole body is held in memory before writing. FileMode.Create replaces any
            // existing file at the target path.
            var memory = new MemoryStream();
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
            stream.CopyTo(memory);
            var bytes = memory.ToArray();
            var fileStream = new FileStream(fileName, FileMode.Create);
            var writer = new BinaryWriter(fileStream);
            try
            {
                writer.Write(bytes);
            }
            finally
            {
                writer.Close();
                fileStream.Close();
            }
        }
    }
}
