/*
 * Stand-in of the game's servers: draws the served images with SkiaSharp and packs them into
 * stand-in asset bundles (zips with fixed entry times, so the same content gives the same md5; see
 * stubs/AssetBundle/AssetBundle.cs). A picture is described in data/pictures.json by a palette and a
 * grid of colour indexes; each run of equal cells in a row is one paint area (PartController).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using SkiaSharp;

namespace StandIn.Server
{
    static class Pictures
    {
        public sealed class Part
        {
            public string Name;
            public int Color;
            public SKRect Rect;
        }

        public sealed class Picture
        {
            public readonly string Name;
            public readonly int Size;
            public readonly SKColor[] Palette;
            public readonly List<Part> Parts = new List<Part>();

            public Picture(JsonObject data)
            {
                Name = "p" + (int)data["imgId"];
                Size = (int)data["size"];
                Palette = data["palette"].AsArray().Select(c => SKColor.Parse((string)c)).ToArray();
                var rows = data["grid"].AsArray().Select(r => (string)r).ToArray();
                float cellHeight = (float)Size / rows.Length;
                for (int r = 0; r < rows.Length; r++)
                {
                    float cellWidth = (float)Size / rows[r].Length;
                    for (int c = 0; c < rows[r].Length;)
                    {
                        int end = c;
                        while (end < rows[r].Length && rows[r][end] == rows[r][c]) end++;
                        Parts.Add(new Part
                        {
                            Name = "r" + r + "c" + c,
                            Color = rows[r][c] - '0',
                            Rect = new SKRect(c * cellWidth, r * cellHeight, end * cellWidth, (r + 1) * cellHeight),
                        });
                        c = end;
                    }
                }
            }
        }

        static readonly DateTimeOffset Stamp = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);

        /// <summary>A zip of the entries in order; rev moves the entry times, so a touched bundle has other bytes.</summary>
        static byte[] Zip(int rev, params (string Name, byte[] Data)[] entries)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                foreach (var (name, data) in entries)
                {
                    var entry = zip.CreateEntry(name, CompressionLevel.Optimal);
                    entry.LastWriteTime = Stamp.AddSeconds(2 * rev);
                    using (var s = entry.Open())
                        s.Write(data, 0, data.Length);
                }
            return stream.ToArray();
        }

        static byte[] Draw(int width, int height, SKEncodedImageFormat format, Action<SKCanvas> draw)
        {
            using (var bitmap = new SKBitmap(width, height))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.White);
                draw(canvas);
                canvas.Flush();
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(format, 90))
                    return data.ToArray();
            }
        }

        static SKPaint Fill(SKColor color) => new SKPaint { Color = color, IsAntialias = true };

        static SKColor Hue(string text) => SKColor.FromHsv(text.Sum(ch => ch) * 37 % 360, 60, 90);

        static byte[] DrawPicture(Picture picture, int size, SKEncodedImageFormat format) =>
            Draw(size, size, format, canvas =>
            {
                canvas.Scale((float)size / picture.Size);
                using (var outline = new SKPaint { Color = new SKColor(60, 60, 60), Style = SKPaintStyle.Stroke, StrokeWidth = 2 })
                    foreach (var part in picture.Parts)
                    {
                        using (var fill = Fill(picture.Palette[part.Color]))
                            canvas.DrawRect(part.Rect, fill);
                        canvas.DrawRect(part.Rect, outline);
                    }
            });

        /// <summary>The colour group the game packs a colour into (ColorGroup.GetColorGroup).</summary>
        static int ColorGroup(SKColor color)
        {
            int Level(byte channel) => Math.Min((int)Math.Round(channel / 255f * 256), 255) / 32;
            return Level(color.Red) + Level(color.Green) * 256 + Level(color.Blue) * 65536;
        }

        static JsonObject Vector(float x, float y, float z = 0) => new JsonObject { ["x"] = x, ["y"] = y, ["z"] = z };

        static JsonObject Color(float r, float g, float b, float a) => new JsonObject { ["r"] = r, ["g"] = g, ["b"] = b, ["a"] = a };

        static JsonObject Component(string type, JsonObject fields = null, JsonObject refs = null)
        {
            var component = new JsonObject { ["type"] = type };
            if (fields != null) component["fields"] = fields;
            if (refs != null) component["refs"] = refs;
            return component;
        }

        /// <summary>
        /// The colouring bundle: the prefab (a CanvasController with one PartController per area),
        /// the progress data (TextureMsg, the only text asset whose name has no '.') and the full
        /// colour picture (a text asset of WebP bytes named by the prefab's textureBytePath).
        /// </summary>
        public static byte[] UnityBundle(Picture picture, int rev)
        {
            var name = picture.Name;
            var parts = new JsonArray();
            var listParts = new JsonArray();
            var subTextures = new JsonArray();
            foreach (var part in picture.Parts)
            {
                var r = part.Rect;
                float w = r.Width, h = r.Height, label = Math.Min(w, h) * 0.4f;
                parts.Add(new JsonObject
                {
                    ["name"] = part.Name,
                    ["transform"] = new JsonObject
                    {
                        ["localPosition"] = Vector(r.MidX - picture.Size / 2f, picture.Size / 2f - r.MidY),
                        ["sizeDelta"] = Vector(w, h),
                    },
                    ["components"] = new JsonArray(
                        Component("Image", new JsonObject { ["m_Color"] = Color(1, 1, 1, 1) }),
                        Component("PolygonCollider2D", new JsonObject
                        {
                            ["points"] = new JsonArray(Vector(-w / 2, -h / 2), Vector(w / 2, -h / 2), Vector(w / 2, h / 2), Vector(-w / 2, h / 2)),
                        })),
                    ["children"] = new JsonArray(
                        new JsonObject
                        {
                            ["name"] = "mosaic",
                            ["transform"] = new JsonObject { ["sizeDelta"] = Vector(w, h) },
                            ["components"] = new JsonArray(Component("Image", new JsonObject { ["m_Color"] = Color(0.8f, 0.8f, 0.8f, 0.6f) })),
                        },
                        new JsonObject
                        {
                            ["name"] = "num",
                            ["transform"] = new JsonObject { ["sizeDelta"] = Vector(label, label) },
                            ["components"] = new JsonArray(Component("Text", new JsonObject
                            {
                                ["m_Text"] = (part.Color + 1).ToString(),
                                ["m_Color"] = Color(0.3f, 0.3f, 0.3f, 1),
                            })),
                        }),
                });
                listParts.Add(new JsonObject
                {
                    ["gameObject"] = part.Name,
                    ["num"] = part.Name + "/num",
                    ["mosaic"] = part.Name + "/mosaic",
                    ["polygonCol"] = part.Name,
                    ["root"] = "",
                });
                subTextures.Add(new JsonObject
                {
                    ["Name"] = part.Name,
                    ["GroupId"] = ColorGroup(picture.Palette[part.Color]),
                    ["ShowNum"] = part.Color + 1,
                    ["FinishIndex"] = -1,
                });
            }
            var prefab = new JsonObject
            {
                ["name"] = name,
                ["active"] = true,
                ["transform"] = new JsonObject { ["sizeDelta"] = Vector(picture.Size, picture.Size) },
                ["components"] = new JsonArray(
                    Component("RawImage"),
                    Component("Rigidbody2D"),
                    Component("CanvasController",
                        new JsonObject { ["textureBytePath"] = name + ".webp.bytes" },
                        new JsonObject { ["listParts"] = listParts })),
                ["children"] = parts,
            };
            var textureMsg = new JsonObject { ["Name"] = name, ["SubTextures"] = subTextures };
            return Zip(rev,
                (name + ".json", Encoding.UTF8.GetBytes(textureMsg.ToJsonString())),
                (name + ".prefab", Encoding.UTF8.GetBytes(prefab.ToJsonString())),
                (name + ".webp.bytes", DrawPicture(picture, picture.Size, SKEncodedImageFormat.Webp)));
        }

        /// <summary>The picture's icon bundle: one entry, "&lt;name&gt;_icon.webp".</summary>
        public static byte[] IconBundle(Picture picture, int rev) =>
            Zip(rev, (picture.Name + "_icon.webp", DrawPicture(picture, 256, SKEncodedImageFormat.Webp)));

        static byte[] CategoryIcon(string color, int size) =>
            Draw(size, size, SKEncodedImageFormat.Webp, canvas =>
            {
                using (var fill = Fill(SKColor.Parse(color)))
                    canvas.DrawRoundRect(new SKRect(0, 0, size, size), size / 8f, size / 8f, fill);
                using (var white = Fill(SKColors.White))
                    canvas.DrawCircle(size / 2f, size / 2f, size / 4f, white);
            });

        /// <summary>A category's bundle: "&lt;name&gt;.webp", and for a child category also the small "&lt;name&gt;_s.webp".</summary>
        public static byte[] CategoryBundle(string name, string color, bool child) =>
            child
                ? Zip(0, (name + ".webp", CategoryIcon(color, 256)), (name + "_s.webp", CategoryIcon(color, 128)))
                : Zip(0, (name + ".webp", CategoryIcon(color, 256)));

        /// <summary>A bulb pack's bundle: "tip_icon.webp" (a bulb) and "tip_num.webp" (one dot a bulb).</summary>
        public static byte[] BulbBundle(int count)
        {
            var icon = Draw(128, 128, SKEncodedImageFormat.Webp, canvas =>
            {
                using (var glass = Fill(new SKColor(255, 213, 79)))
                    canvas.DrawCircle(64, 52, 40, glass);
                using (var cap = Fill(new SKColor(120, 120, 120)))
                    canvas.DrawRect(new SKRect(48, 92, 80, 116), cap);
            });
            int rows = (count + 9) / 10;
            var number = Draw(128, 16 * Math.Max(rows, 1), SKEncodedImageFormat.Webp, canvas =>
            {
                using (var dot = Fill(new SKColor(255, 160, 0)))
                    for (int i = 0; i < count; i++)
                        canvas.DrawCircle(8 + i % 10 * 12, 8 + i / 10 * 16, 5, dot);
            });
            return Zip(0, ("tip_icon.webp", icon), ("tip_num.webp", number));
        }

        /// <summary>A daily task's reward icon (a PNG fetched with DownloadHandlerTexture).</summary>
        public static byte[] TaskIcon(string path) =>
            Draw(128, 128, SKEncodedImageFormat.Png, canvas =>
            {
                using (var fill = Fill(Hue(path)))
                    canvas.DrawCircle(64, 64, 56, fill);
            });

        /// <summary>A native ad's image.</summary>
        public static byte[] NativeAd(string id) =>
            Draw(320, 180, SKEncodedImageFormat.Png, canvas =>
            {
                using (var fill = Fill(Hue(id)))
                    canvas.DrawRect(new SKRect(0, 0, 320, 180), fill);
                using (var white = Fill(SKColors.White))
                    canvas.DrawRoundRect(new SKRect(40, 50, 280, 130), 16, 16, white);
            });

        /// <summary>A promoted game's icon or interstitial picture: its colour with a white card.</summary>
        public static byte[] PromoteImage(string game, int width, int height) =>
            Draw(width, height, SKEncodedImageFormat.Png, canvas =>
            {
                using (var fill = Fill(Hue(game)))
                    canvas.DrawRect(new SKRect(0, 0, width, height), fill);
                using (var white = Fill(SKColors.White))
                    canvas.DrawRoundRect(new SKRect(width / 4f, height / 4f, width * 3 / 4f, height * 3 / 4f), 12, 12, white);
            });
    }
}
