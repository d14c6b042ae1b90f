/*
 * Stand-in of the game's servers: the content served, read from the JSON files in data/. It builds
 * the resource config (ResConfigData, whose md5s are those of the bytes served), the product and
 * task lists, the ad timing, and each CDN file on request: every downloadable item is a stand-in
 * asset bundle (a zip, see Pictures) built from the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn.Server
{
    /// <summary>
    /// Reads the six JSON files once in the constructor and registers, for each downloadable path,
    /// a builder and the picture id that owns it, with 0 for categories, bulbs and task icons. File
    /// builds a path's bytes on its first request with the owner's current revision and caches them
    /// under a lock. Touch raises a picture's revision and drops its cached files, so the next
    /// request builds them again. Config hashes the served bytes through File, so calling it builds
    /// every bundle it lists, and it rotates the daily category 101 by the day number. Products,
    /// Tasks and AdParam return deep copies, so changing them leaves the loaded data as it was.
    /// </summary>
    sealed class Content
    {
        /// <summary>The CDN's folder on the stand-in; the config's cdnPrefix ends with it.</summary>
        public const string CdnRoot = "/colormyworld/";

        /// <summary>Text stays unescaped: the game's ParseResponse removes every backslash.</summary>
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly JsonObject server;
        readonly JsonArray pictures, categories, bulbs, products, tasks;
        readonly Dictionary<string, Func<int, byte[]>> builders = new Dictionary<string, Func<int, byte[]>>();
        readonly Dictionary<string, int> owners = new Dictionary<string, int>();
        readonly Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
        readonly Dictionary<int, int> revisions = new Dictionary<int, int>();

        public Content(string folder)
        {
            JsonNode Read(string name) => JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(folder, name)));
            server = (JsonObject)Read("server.json");
            pictures = (JsonArray)Read("pictures.json");
            categories = (JsonArray)Read("categories.json");
            bulbs = (JsonArray)Read("bulbs.json");
            products = (JsonArray)Read("products.json");
            tasks = (JsonArray)Read("tasks.json");

            foreach (JsonObject p in pictures)
            {
                int id = (int)p["imgId"];
                var picture = new Pictures.Picture(p);
                Add(UnityPath(id), rev => Pictures.UnityBundle(picture, rev), id);
                Add(WebpPath(id), rev => Pictures.IconBundle(picture, rev), id);
            }
            foreach (JsonObject c in categories)
            {
                int id = (int)c["categoryId"];
                var color = (string)c["color"];
                Add(CategoryPath(id), rev => Pictures.CategoryBundle("cat_" + id, color, false));
                foreach (JsonObject child in Children(c))
                {
                    int childId = (int)child["categoryId"];
                    var childColor = (string)child["color"];
                    Add(ChildPath(id, childId), rev => Pictures.CategoryBundle("sub_" + childId, childColor, true));
                }
            }
            foreach (JsonObject b in bulbs)
            {
                int count = (int)b["count"];
                Add(BulbPath((int)b["bulbId"]), rev => Pictures.BulbBundle(count));
            }
            foreach (var rewardPath in tasks.Select(t => (string)t["rewardPath"]).Distinct())
                Add(rewardPath, rev => Pictures.TaskIcon(rewardPath));
        }

        static string UnityPath(int imgId) => "img/" + imgId + "/p" + imgId + ".ab";
        static string WebpPath(int imgId) => "img_webp/" + imgId + "/p" + imgId + "_icon.ab";
        static string CategoryPath(int id) => "category/" + id + "/cat_" + id + ".ab";
        static string ChildPath(int parentId, int id) => "category/" + parentId + "/" + id + "/sub_" + id + ".ab";
        static string BulbPath(int id) => "bulb/bulb_" + id + ".ab";

        static IEnumerable<JsonNode> Children(JsonObject category) => category["children"] as JsonArray ?? new JsonArray();

        void Add(string path, Func<int, byte[]> build, int owner = 0)
        {
            builders[path] = build;
            owners[path] = owner;
        }

        /// <summary>The file at a CDN path, or null.</summary>
        public byte[] File(string path)
        {
            lock (cache)
            {
                if (cache.TryGetValue(path, out var bytes))
                    return bytes;
                if (!builders.TryGetValue(path, out var build))
                    return null;
                revisions.TryGetValue(owners[path], out var rev);
                return cache[path] = build(rev);
            }
        }

        public void Touch(int imgId)
        {
            lock (cache)
            {
                revisions[imgId] = revisions.TryGetValue(imgId, out var rev) ? rev + 1 : 1;
                foreach (var path in owners.Where(o => o.Value == imgId).Select(o => o.Key))
                    cache.Remove(path);
            }
        }

        string Md5(string path) => Convert.ToHexString(MD5.HashData(File(path))).ToLowerInvariant();

        public static long UnixSeconds(DateTime time) => new DateTimeOffset(DateTime.SpecifyKind(time, DateTimeKind.Utc)).ToUnixTimeSeconds();

        static JsonNode Copy(JsonNode node, string key) => node[key]?.DeepClone();

        /// <summary>
        /// ResConfigData. The daily category (101) lists its pictures turned by the server day, and
        /// each gets autoTime = today's midnight + (position - 2) days, so the third (the game's first
        /// daily index) is today's.
        /// </summary>
        public JsonObject Config(DateTime now)
        {
            long today = UnixSeconds(now) / 86400 * 86400;
            var dailyIds = categories.Cast<JsonObject>().Where(c => (int)c["categoryId"] == 101)
                .SelectMany(c => c["imgIds"].AsArray().Select(i => (int)i)).ToList();
            if (dailyIds.Count > 0)
            {
                int turn = (int)(today / 86400 % dailyIds.Count);
                dailyIds = dailyIds.Skip(turn).Concat(dailyIds.Take(turn)).ToList();
            }

            var imgInfo = new JsonArray();
            foreach (JsonObject p in pictures)
            {
                int id = (int)p["imgId"];
                int daily = dailyIds.IndexOf(id);
                imgInfo.Add(new JsonObject
                {
                    ["imgId"] = id,
                    ["webpMd5"] = Md5(WebpPath(id)),
                    ["unityMd5"] = Md5(UnityPath(id)),
                    ["updateType_web"] = 0,
                    ["updateType_unity"] = 0,
                    ["localPath_unity"] = "/img/",
                    ["unityPath"] = UnityPath(id),
                    ["localPath_webp"] = "/img_webp/",
                    ["webpPath"] = WebpPath(id),
                    ["lockType"] = Copy(p, "lockType"),
                    ["autoTime"] = daily < 0 ? 0 : today + (daily - 2) * 86400L,
                    ["currentProductId"] = Copy(p, "currentProductId"),
                    ["originProductId"] = Copy(p, "originProductId"),
                    ["fragNum"] = Copy(p, "fragNum"),
                });
            }

            var category = new JsonArray();
            foreach (JsonObject c in categories)
            {
                int id = (int)c["categoryId"];
                var children = new JsonArray();
                foreach (JsonObject child in Children(c))
                {
                    int childId = (int)child["categoryId"];
                    children.Add(new JsonObject
                    {
                        ["categoryId"] = childId,
                        ["parentId"] = id,
                        ["webpMd5"] = Md5(ChildPath(id, childId)),
                        ["updateType"] = 0,
                        ["localPath"] = "/category/",
                        ["webpPath"] = ChildPath(id, childId),
                        ["imgIds"] = Copy(child, "imgIds"),
                        ["name"] = Copy(child, "name"),
                        ["nameEn"] = Copy(child, "nameEn"),
                        ["videoNum"] = Copy(child, "videoNum"),
                        ["currentProductId"] = Copy(child, "currentProductId"),
                        ["bulbNum"] = Copy(child, "bulbNum"),
                        ["originProductId"] = Copy(child, "originProductId"),
                    });
                }
                category.Add(new JsonObject
                {
                    ["categoryId"] = id,
                    ["webpMd5"] = Md5(CategoryPath(id)),
                    ["updateType"] = 0,
                    ["children"] = children,
                    ["localPath"] = "/category/",
                    ["webpPath"] = CategoryPath(id),
                    ["imgIds"] = id == 101 ? new JsonArray(dailyIds.Select(i => (JsonNode)i).ToArray()) : Copy(c, "imgIds"),
                    ["name"] = Copy(c, "name"),
                    ["nameEn"] = Copy(c, "nameEn"),
                    ["themeId"] = Copy(c, "themeId"),
                    ["videoNum"] = Copy(c, "videoNum"),
                    ["currentProductId"] = Copy(c, "currentProductId"),
                    ["bulbNum"] = Copy(c, "bulbNum"),
                    ["originProductId"] = Copy(c, "originProductId"),
                });
            }

            var bulbInfo = new JsonArray();
            foreach (JsonObject b in bulbs)
            {
                int id = (int)b["bulbId"];
                bulbInfo.Add(new JsonObject
                {
                    ["bulbId"] = id,
                    ["webpMd5"] = Md5(BulbPath(id)),
                    ["updateType"] = 0,
                    ["localPath"] = "/bulb/",
                    ["webpPath"] = BulbPath(id),
                    ["count"] = Copy(b, "count"),
                    ["bulbDesc"] = Copy(b, "bulbDesc"),
                    ["bulbDescEn"] = Copy(b, "bulbDescEn"),
                    ["isBig"] = Copy(b, "isBig"),
                    ["originProductId"] = Copy(b, "originProductId"),
                    ["currentProductId"] = Copy(b, "currentProductId"),
                    ["videoNum"] = Copy(b, "videoNum"),
                });
            }

            return new JsonObject
            {
                ["cdnPrefix"] = Copy(server, "cdnPrefix"),
                ["configVersion"] = Copy(server, "configVersion"),
                ["bulbInfo"] = bulbInfo,
                ["imgInfo"] = imgInfo,
                ["category"] = category,
            };
        }

        public JsonArray Products() => (JsonArray)products.DeepClone();

        /// <summary>The day's tasks (TaskInfo) for the client's config version; the keys and counts are the client's.</summary>
        public JsonArray Tasks(int configVersion)
        {
            var list = new JsonArray();
            foreach (JsonObject t in tasks)
            {
                var task = (JsonObject)t.DeepClone();
                task["configVersion"] = configVersion;
                task["taskKey"] = "";
                task["rewardKey"] = "";
                task["completeNum"] = 0;
                list.Add(task);
            }
            return list;
        }

        /// <summary>The channel's ad timing, or the default one.</summary>
        public JsonNode AdParam(string channel)
        {
            var ads = (JsonObject)server["adParam"];
            return (channel != null && ads.ContainsKey(channel) ? ads[channel] : ads["default"]).DeepClone();
        }
    }
}
