/*
 * Stand-in for Unity's download and upload handlers (UnityEngine.Networking): the body of a reply is
 * kept in memory (DownloadHandlerBuffer), decoded into a Texture2D through core's LoadImage
 * (DownloadHandlerTexture) or written to a file (DownloadHandlerFile); UploadHandlerRaw holds a body.
 */
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        byte[] bytes;

        internal DownloadHandler() { }

        public bool isDone { get; private set; }
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);

        // Called on the main loop with the whole body when the reply is in.
        internal virtual void Receive(byte[] body) { bytes = body; isDone = true; }
        internal virtual void Abort() { }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }

        /// <summary>The decoded image, or null when the body is not one.</summary>
        public Texture2D texture { get; private set; }

        /// <summary>As in Unity, a request that failed to connect has no content to give: it throws.</summary>
        public static Texture2D GetContent(UnityWebRequest www) =>
            www.isNetworkError ? throw new InvalidOperationException(www.error) : ((DownloadHandlerTexture)www.downloadHandler).texture;

        internal override void Receive(byte[] body)
        {
            base.Receive(body);
            var decoded = new Texture2D(2, 2);
            if (decoded.LoadImage(body)) texture = decoded;
        }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;

        public DownloadHandlerFile(string path) { this.path = path; }

        public bool removeFileOnAbort { get; set; }

        internal override void Receive(byte[] body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, body);
            base.Receive(new byte[0]);
        }

        internal override void Abort()
        {
            if (removeFileOnAbort && File.Exists(path)) File.Delete(path);
        }
    }

    public class UploadHandler : IDisposable
    {
        internal UploadHandler() { }

        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
