/*
 * Stand-in of the game's servers: an HttpListener on 127.0.0.1 that answers the game server
 * (/doodle212/client/tm, config, configv2, get_product, dailyupdate, imglog), the ad-timing GET
 * (/review_app/h5/ad_param/v1), native ad images (/native_ad/<id>.png) and the CDN
 * (/colormyworld/<path>) and the cross-promotion servers (Promotion), each reply computed from the
 * request and the data files (Content).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace StandIn.Server
{
    /// <summary>What imglog received: the form's text fields and its file part.</summary>
    public sealed class Upload
    {
        public IReadOnlyDictionary<string, string> Fields { get; }
        public string FileName { get; }
        public byte[] File { get; }

        public Upload(IReadOnlyDictionary<string, string> fields, string fileName, byte[] file)
        {
            Fields = fields;
            FileName = fileName;
            File = file;
        }
    }

    public sealed class GameServer : IDisposable
    {
        const string Client = "/doodle212/client/";

        readonly HttpListener listener = new HttpListener();
        readonly Content content;
        readonly Promotion promotion;
        readonly string uploadFolder;
        readonly List<Upload> uploads = new List<Upload>();

        /// <summary>Server time; the daily order and tm follow it.</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.UtcNow;
        /// <summary>Gets one line per request when set.</summary>
        public Action<string> Log { get; set; }
        public int Port { get; }

        public IReadOnlyList<Upload> Uploads
        {
            get { lock (uploads) return uploads.ToArray(); }
        }

        GameServer(int port, string uploadFolder)
        {
            Port = port;
            this.uploadFolder = uploadFolder;
            var data = Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location), "data");
            content = new Content(data);
            promotion = new Promotion((JsonObject)JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(data, "promote.json"))));
        }

        public static GameServer Start(int port, string uploadFolder = null)
        {
            var server = new GameServer(port, uploadFolder);
            server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.listener.Start();
            Task.Run(server.Loop);
            return server;
        }

        /// <summary>The promotion server's more-game switch (data/promote.json's moreGameEnabled).</summary>
        public bool MoreGameEnabled
        {
            get => promotion.MoreGameEnabled;
            set => promotion.MoreGameEnabled = value;
        }

        /// <summary>The promotion reports received, each a JSON object, in order.</summary>
        public IReadOnlyList<JsonObject> PromoteReports => promotion.Reports;

        /// <summary>Changes the picture's served bundles, so its md5s in the config change.</summary>
        public void Touch(int imgId) => content.Touch(imgId);

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        public void Dispose() => Stop();

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            string type;
            byte[] body;
            try
            {
                (status, type, body) = Route(request);
            }
            catch (Exception e)
            {
                (status, type, body) = (500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
            Log?.Invoke(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + status + " (" + body.Length + " bytes)");
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = type;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        (int, string, byte[]) Route(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath;
            if (path.StartsWith(Client))
            {
                var api = path.Substring(Client.Length);
                if (api == "imglog")
                    return Reply(ImgLog(request));
                JsonObject body;
                try { body = JsonNode.Parse(ReadBody(request)) as JsonObject; }
                catch (Exception) { body = null; }
                if (body == null)
                    return (400, "text/plain", Encoding.UTF8.GetBytes("the body is not a JSON object"));
                var now = Clock();
                switch (api)
                {
                    case "tm":
                        return Reply(Envelope(0, "ok", new JsonObject { ["time"] = Content.UnixSeconds(now).ToString() }));
                    case "config":
                    case "configv2":
                        if (string.IsNullOrEmpty((string)body["bundleId"]) || string.IsNullOrEmpty((string)body["channelId"]))
                            return Reply(Envelope(1, "bundleId and channelId are required", null));
                        return Reply(Envelope(0, "ok", content.Config(now)));
                    case "get_product":
                        return Reply(Envelope(0, "ok", new JsonObject { ["products"] = content.Products() }));
                    case "dailyupdate":
                        return Reply(Envelope(0, "ok", new JsonObject { ["taskinfo"] = content.Tasks((int?)body["configVersion"] ?? 0) }));
                }
            }
            else if (Promotion.Serves(path))
                return promotion.Route(path, ReadBody(request), request.Headers["sign"]);
            else if (path == "/review_app/h5/ad_param/v1")
                return Reply(new JsonObject { ["msg"] = "successfully", ["data"] = content.AdParam(request.QueryString["channel"]) });
            else if (path.StartsWith("/native_ad/") && path.EndsWith(".png"))
                return (200, "image/png", Pictures.NativeAd(path.Substring(11, path.Length - 15)));
            else if (path.StartsWith(Content.CdnRoot))
            {
                var file = content.File(Uri.UnescapeDataString(path.Substring(Content.CdnRoot.Length)));
                if (file != null)
                    return (200, "application/octet-stream", file);
            }
            return (404, "text/plain", Encoding.UTF8.GetBytes("no such path: " + path));
        }

        static (int, string, byte[]) Reply(JsonObject json) => (200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.ToJsonString(Content.Json)));

        static JsonObject Envelope(int code, string message, JsonNode data) =>
            new JsonObject { ["code"] = code, ["message"] = message, ["data"] = data };

        static string ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>Keeps the form (multipart or urlencoded); the reply names the picture received.</summary>
        JsonObject ImgLog(HttpListenerRequest request)
        {
            var raw = new MemoryStream();
            request.InputStream.CopyTo(raw);
            var fields = new Dictionary<string, string>();
            string fileName = null;
            byte[] file = null;
            var contentType = request.ContentType ?? "";
            var boundary = contentType.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary="));
            if (boundary != null)
            {
                foreach (var (headers, data) in Multipart(raw.ToArray(), boundary.Substring(9).Trim('"')))
                {
                    var name = Parameter(headers, "name");
                    var partFile = Parameter(headers, "filename");
                    if (partFile != null || name == "imgFile")
                        (fileName, file) = (partFile ?? name, data);
                    else if (name != null)
                        fields[name] = Encoding.UTF8.GetString(data);
                }
            }
            else
                foreach (var pair in Encoding.UTF8.GetString(raw.ToArray()).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split('=', 2);
                    fields[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
                }
            if (file == null)
                return Envelope(1, "imgFile is missing", null);
            int count;
            lock (uploads)
            {
                uploads.Add(new Upload(fields, fileName, file));
                count = uploads.Count;
            }
            if (uploadFolder != null)
            {
                Directory.CreateDirectory(uploadFolder);
                fields.TryGetValue("imgId", out var imgId);
                System.IO.File.WriteAllBytes(Path.Combine(uploadFolder, "imglog_" + count + "_" + imgId + ".jpg"), file);
            }
            return Envelope(0, "ok", new JsonObject { ["imgId"] = fields.TryGetValue("imgId", out var id) ? id : "", ["bytes"] = file.Length });
        }

        static IEnumerable<(string, byte[])> Multipart(byte[] body, string boundary)
        {
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int partStart = start + delimiter.Length;
                if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
                    yield break;
                partStart += 2; // CRLF after the delimiter
                int next = IndexOf(body, delimiter, partStart);
                if (next < 0)
                    yield break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
                if (headerEnd >= 0 && headerEnd < next)
                {
                    var headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
                    int dataStart = headerEnd + 4, dataEnd = next - 2; // CRLF before the next delimiter
                    yield return (headers, body.Skip(dataStart).Take(Math.Max(0, dataEnd - dataStart)).ToArray());
                }
                start = next;
            }
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>A parameter of the part's Content-Disposition header, e.g. name="imgId".</summary>
        static string Parameter(string headers, string key)
        {
            var disposition = headers.Split("\r\n").FirstOrDefault(h => h.StartsWith("Content-Disposition", StringComparison.OrdinalIgnoreCase));
            if (disposition == null)
                return null;
            foreach (var p in disposition.Split(';').Select(p => p.Trim()))
                if (p.StartsWith(key + "="))
                    return p.Substring(key.Length + 1).Trim('"');
            return null;
        }
    }
}
