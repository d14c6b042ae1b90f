/*
 * Stand-in of the cross-promotion servers: the more-game icon list
 * (/promote_app/more/icon_info/v1), the promoted interstitials (/promote_app/cross/ad_info/v1),
 * their images and videos (/promote/...), and the promotion report (/v2/promo, signed with
 * md5(body + appId)). The games come from data/promote.json; a game never promotes itself, and
 * the interstitials take turns for each device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    sealed class Promotion
    {
        const string Host = "http://promo.example/promote/";

        readonly JsonArray games;
        readonly Dictionary<string, int> turns = new Dictionary<string, int>();
        readonly List<JsonObject> reports = new List<JsonObject>();

        /// <summary>The server's more-game switch: off, icon_info answers act 0.</summary>
        public bool MoreGameEnabled;

        public IReadOnlyList<JsonObject> Reports
        {
            get { lock (reports) return reports.ToArray(); }
        }

        public Promotion(JsonObject data)
        {
            games = (JsonArray)data["games"];
            MoreGameEnabled = (bool)data["moreGameEnabled"];
        }

        public static bool Serves(string path) =>
            path.StartsWith("/promote_app/") || path.StartsWith("/promote/") || path == "/v2/promo";

        public (int, string, byte[]) Route(string path, string body, string sign)
        {
            if (path.StartsWith("/promote/"))
                return File(path.Substring(9));
            var request = Parse(body);
            if (request == null)
                return (400, "text/plain", Encoding.UTF8.GetBytes("the body is not a JSON object"));
            var appId = (string)request["appId"];
            var language = (string)request["language"] == "CN" ? "CN" : "EN";
            var others = games.OfType<JsonObject>().Where(g => (string)g["appId"] != appId).ToList();
            switch (path)
            {
                case "/promote_app/more/icon_info/v1":
                    if (!MoreGameEnabled || string.IsNullOrEmpty(appId) || others.Count == 0)
                        return Json(new JsonObject { ["act"] = 0, ["msg"] = "more game is off" });
                    return Json(new JsonObject
                    {
                        ["act"] = 1,
                        ["data"] = new JsonObject { ["appInfo"] = new JsonArray(others.Select(g => (JsonNode)Entry(g)).ToArray()) },
                    });
                case "/promote_app/cross/ad_info/v1":
                    var installed = (request["installList"] as JsonArray)?.Select(a => (string)a).ToList() ?? new List<string>();
                    others.RemoveAll(g => installed.Contains((string)g["appId"]));
                    if (string.IsNullOrEmpty(appId) || others.Count == 0)
                        return Json(new JsonObject { ["act"] = 0, ["msg"] = "no game to promote" });
                    int turn;
                    lock (turns)
                    {
                        var device = (string)request["udid"] ?? "";
                        turns.TryGetValue(device, out turn);
                        turns[device] = turn + 1;
                    }
                    return Json(new JsonObject { ["act"] = 1, ["data"] = Interstitial(others[turn % others.Count], language, (string)request["landOrPort"]) });
                case "/v2/promo":
                    if (string.IsNullOrEmpty(appId) || sign != Md5(body + appId))
                        return (403, "text/plain", Encoding.UTF8.GetBytes("bad sign"));
                    lock (reports) reports.Add(request);
                    return Json(new JsonObject { ["code"] = 0, ["msg"] = "ok" });
            }
            return (404, "text/plain", Encoding.UTF8.GetBytes("no such path: " + path));
        }

        static JsonObject Parse(string body)
        {
            try { return JsonNode.Parse(body) as JsonObject; }
            catch (Exception) { return null; }
        }

        static string Name(JsonObject game) => ((string)game["appId"]).Split('.').Last();

        static JsonObject Entry(JsonObject game) => new JsonObject
        {
            ["highIconUrl"] = Host + Name(game) + "_icon_256.png",
            ["lowIconUrl"] = Host + Name(game) + "_icon_128.png",
            ["appLaunchUrl"] = "market://details?id=" + (string)game["appId"],
            ["markType"] = (string)game["markType"],
            ["roundAngle"] = (int)game["roundAngle"],
        };

        static JsonObject Interstitial(JsonObject game, string language, string landOrPort)
        {
            var name = Name(game);
            var picture = Host + name + (landOrPort == "LAND" ? "_land.png" : "_port.png");
            var materialType = (string)game["material"];
            var materials = materialType == "vid"
                ? new JsonObject
                {
                    ["vid"] = Host + name + ".mp4",
                    ["name"] = name + ".mp4",
                    ["pic"] = picture,
                    ["desc"] = (string)game["desc"][language],
                }
                : new JsonObject { ["pic"] = picture };
            return new JsonObject
            {
                ["appLink"] = "market://details?id=" + (string)game["appId"],
                ["appName"] = (string)game["name"][language],
                ["appId"] = (string)game["appId"],
                ["materialType"] = materialType,
                ["icon"] = Host + name + "_icon_128.png",
                ["linkType"] = "market",
                ["appLaunchUrl"] = "market://details?id=" + (string)game["appId"],
                ["videoJumpDelay"] = (float)game["videoJumpDelay"],
                ["isVideoSkip"] = (bool)game["isVideoSkip"],
                ["materials"] = materials,
            };
        }

        /// <summary>name_icon_N.png (N square), name_land.png, name_port.png, or name.mp4 (a small stand-in clip).</summary>
        (int, string, byte[]) File(string file)
        {
            var dot = file.LastIndexOf('.');
            var stem = dot < 0 ? file : file.Substring(0, dot);
            var parts = stem.Split('_');
            if (!games.OfType<JsonObject>().Any(g => Name(g) == parts[0]))
                return (404, "text/plain", Encoding.UTF8.GetBytes("no such game: " + parts[0]));
            if (file.EndsWith(".mp4") && parts.Length == 1)
                return (200, "video/mp4", Clip(parts[0]));
            if (file.EndsWith(".png") && parts.Length == 3 && parts[1] == "icon" && int.TryParse(parts[2], out var size) && size > 0 && size <= 512)
                return (200, "image/png", Pictures.PromoteImage(parts[0], size, size));
            if (file.EndsWith(".png") && parts.Length == 2 && (parts[1] == "land" || parts[1] == "port"))
                return parts[1] == "land" ? (200, "image/png", Pictures.PromoteImage(parts[0], 640, 360)) : (200, "image/png", Pictures.PromoteImage(parts[0], 360, 640));
            return (404, "text/plain", Encoding.UTF8.GetBytes("no such file: " + file));
        }

        /// <summary>An MP4 file-type box followed by the game's name: enough bytes for the game to cache.</summary>
        static byte[] Clip(string name)
        {
            var box = new byte[] { 0, 0, 0, 24, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'i', (byte)'s', (byte)'o', (byte)'m', 0, 0, 2, 0,
                (byte)'i', (byte)'s', (byte)'o', (byte)'m', (byte)'m', (byte)'p', (byte)'4', (byte)'1' };
            return box.Concat(Encoding.UTF8.GetBytes(name)).ToArray();
        }

        static string Md5(string text)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
        }

        static (int, string, byte[]) Json(JsonObject json) => (200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.ToJsonString(Content.Json)));
    }
}
