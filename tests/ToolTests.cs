/*
 * Exercises the tool classes, one test class each: HttpHelper downloads against a local server,
 * and Texture2DIO saves, loads, lists, deletes, pads, renders and reads back textures. JsonTool
 * round-trips objects, EffectLevel and the delay components act on effect objects, and SceneScroll
 * flings and springs back. Several Texture2DIO calls finish only on a later frame, so those tests
 * run the engine loop before checking the disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using DownloadModule;
using MoreGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class HttpHelperTests : GameTest
    {
        [Fact]
        public void AFileIsDownloadedToItsPathAndAMissingOneThrowsAndWritesNothing()
        {
            var server = StartServer();
            string cdn = "http://127.0.0.1:" + server.Port + "/colormyworld/";
            string target = Path.Combine(DataFolder, "p201.ab");
            var helper = new HttpHelper();

            // Dowload writes the response body to the target path; the file is compared with a
            // fresh fetch of the same URL rather than with fixed bytes.
            helper.Dowload(cdn + "img/201/p201.ab", target);
            using (var client = new System.Net.Http.HttpClient())
                Assert.Equal(client.GetByteArrayAsync(cdn + "img/201/p201.ab").Result, File.ReadAllBytes(target));

            string missing = Path.Combine(DataFolder, "none.ab");
            // A path the server does not have surfaces as WebException, and the next check shows
            // no file is left at the target path.
            Assert.Throws<WebException>(() => helper.Dowload(cdn + "img/999/p999.ab", missing));
            Assert.False(File.Exists(missing));
        }
    }

    public class Texture2DIOTests : GameTest
    {
        /// <summary>
        /// Apply uploads the pixels, so later reads and encodes see the fill colour.
        /// </summary>
        static Texture2D Filled(int width, int height, Color32 color)
        {
            var texture = new Texture2D(width, height);
            texture.SetPixels32(Enumerable.Repeat(color, width * height).ToArray());
            texture.Apply();
            return texture;
        }

        [Fact]
        public void ATextureSavedOnALaterFrameIsLoadedBackAndASinglePixelOrAMissingFileIsNot()
        {
            string path = DataFolder + "/icons/p201.png";
            // The save runs as a coroutine through CoroutineManager, so the file appears only
            // after frames run, as the check before EngineLoop.Run confirms.
            CoroutineManager.Instance.DoAction(Texture2DIO.SaveTextureCoroutine(Filled(4, 2, new Color32(10, 20, 30, 255)), path));
            CoroutineManager.Instance.DoAction(Texture2DIO.SaveTextureCoroutine(Filled(1, 1, Color.red), DataFolder + "/icons/dot.png"));
            Assert.False(File.Exists(path));
            EngineLoop.Run(3);

            var loaded = Texture2DIO.LoadTexture2DByIO(path);
            Assert.Equal("p201", loaded.name);
            Assert.Equal(new Vector2(4, 2), new Vector2(loaded.width, loaded.height));
            // Index 7 is the last pixel of the 4×2 texture, so the whole image came back, not only
            // its first pixel; the name is taken from the file name without extension.
            Assert.Equal(new Color32(10, 20, 30, 255), loaded.GetPixels32()[7]);
            // A saved 1×1 image loads as null, the same as a file that does not exist.
            Assert.Null(Texture2DIO.LoadTexture2DByIO(DataFolder + "/icons/dot.png"));
            Assert.Null(Texture2DIO.LoadTexture2DByIO(DataFolder + "/icons/none.png"));
        }

        [Fact]
        public void PathsAreMadeOnALaterFrameAndOnlyThePngFilesDirectlyInsideAreListed()
        {
            string folder = DataFolder + "/saved";
            // CreatePath takes a file path and makes its parent folder, but only after frames have
            // run.
            Texture2DIO.CreatePath(folder + "/a.png");
            Assert.False(Directory.Exists(folder));
            EngineLoop.Run(2);
            Assert.True(Directory.Exists(folder));

            File.WriteAllBytes(folder + "/a.png", new byte[1]);
            File.WriteAllBytes(folder + "/b.json", new byte[1]);
            Directory.CreateDirectory(folder + "/sub");
            File.WriteAllBytes(folder + "/sub/c.png", new byte[1]);
            // Only a.png is listed: b.json is skipped by extension and sub/c.png for not being
            // directly inside; a missing folder gives an empty list rather than throwing.
            Assert.Equal(new List<string> { Path.Combine(folder, "a.png") }, Texture2DIO.ReadAllTexture2DPath(folder));
            Assert.Empty(Texture2DIO.ReadAllTexture2DPath(DataFolder + "/none"));

            Texture2DIO.DeleteFile(folder + "/a.png");
            Assert.Empty(Texture2DIO.ReadAllTexture2DPath(folder));
        }

        [Fact]
        public void ClearPixelsTakeTheAverageColourOfTheirFilledNeighboursAndStayClear()
        {
            var row = new Texture2D(3, 1) { name = "row" };
            row.SetPixels32(new[] { new Color32(200, 100, 0, 255), new Color32(0, 0, 0, 0), new Color32(100, 50, 50, 255) });
            // The clear middle pixel gets the mean of its filled neighbours, (200+100)/2=150,
            // (100+50)/2=75, (0+50)/2=25, and keeps alpha 0; the texture name is carried over.
            var fixedRow = row.FixTransparency();
            Assert.Equal("row", fixedRow.name);
            Assert.Equal(new Color32(150, 75, 25, 0), fixedRow.GetPixels32()[1]);

            // One filled corner of a square: its right and upper neighbours fill in the first pass, the far corner in the second.
            var square = new Texture2D(2, 2);
            square.SetPixels32(new[] { new Color32(200, 0, 0, 255), new Color32(0, 0, 0, 0), new Color32(0, 0, 0, 0), new Color32(0, 0, 0, 0) });
            Assert.All(square.FixTransparency().GetPixels32().Skip(1), c => Assert.Equal(new Color32(200, 0, 0, 0), c));
        }

        [Fact]
        public void RenderedTexturesAreReadBackScaledAndClipped()
        {
            var source = Filled(4, 4, new Color32(0, 128, 255, 255));
            var rt = new RenderTexture(8, 8, 0);
            var before = new RenderTexture(2, 2, 0);
            RenderTexture.active = before;
            // Draws the 4×4 source into the 8×8 render texture, so the colour fills the larger
            // target.
            Texture2DIO.RenderingTexture2D(source, rt);

            // Reading back leaves the render texture that was active before still active, as the
            // Same check shows.
            var read = Texture2DIO.RenderTextureToTexture2D(rt);
            Assert.Same(before, RenderTexture.active);
            Assert.Equal(8, read.width);
            Assert.All(read.GetPixels32(), c => Assert.Equal(new Color32(0, 128, 255, 255), c));

            // The clip rect sets the result size to 3×5; unlike the full read, this call leaves no
            // render texture active.
            var clip = Texture2DIO.ClipRenderTextureToTexture2D(rt, new Rect(2, 2, 3, 5));
            Assert.Equal(new Vector2(3, 5), new Vector2(clip.width, clip.height));
            Assert.Null(RenderTexture.active);

            // A factor of 0.5 turns 8×8 into 4×4; with no factor the call still returns a new
            // texture rather than its input.
            var half = Texture2DIO.ZoomTexture2D(read, 0.5f);
            Assert.Equal(new Vector2(4, 4), new Vector2(half.width, half.height));
            Assert.NotSame(read, Texture2DIO.ZoomTexture2D(read));
        }

        [Fact]
        public void TimeStampsCountSecondsFromLocal1970()
        {
            // The epoch is taken in local time, so a moment 90 seconds after it gives timestamp 90
            // whatever the machine's time zone.
            var start = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            Assert.Equal(90, Texture2DIO.TurnToTimeStamp(start.AddSeconds(90)));
        }
    }

    public class JsonToolTests : GameTest
    {
        [Fact]
        public void ObjectsAreSavedAsJsonAndReadBackAndBadTextGivesNothing()
        {
            string path = DataFolder + "/json/complete.json";
            // The dictionary from picture id to a long value round-trips through the file
            // unchanged.
            JsonTool.SaveJson(path, new CompleteArtClass { completeArtDic = new Dictionary<string, long> { { "201", 1700000000L } } });
            Assert.Equal(1700000000L, JsonTool.ReadJson<CompleteArtClass>(path).completeArtDic["201"]);

            // Malformed text returns false, leaves the out value null and logs a message
            // containing JsonTool:.
            Assert.False(JsonTool.StringToJson("{ not json", out CompleteArtClass bad));
            Assert.Null(bad);
            Assert.True(Logged("JsonTool:"));
        }
    }

    public class EffectLevelTests : GameTest
    {
        [Fact]
        public void DealingWithTheLevelLeavesTheListedObjectsAsTheyAre()
        {
            var middle = new GameObject("middle");
            var low = new GameObject("low");
            var level = new GameObject("effect").AddComponent<EffectLevel>();
            level.MiddleLevelHideObj = new[] { middle };
            level.LowLevelHideObj = new[] { low };

            // With both lists set, DealLevel neither deactivates nor destroys either listed
            // object.
            level.DealLevel();
            Assert.True(middle && low && middle.activeSelf && low.activeSelf);
        }
    }

    public class DelayTests : GameTest
    {
        [Fact]
        public void AnObjectWithoutALifetimeStaysShownAndItsDelayIsRemoved()
        {
            var spark = new GameObject("spark");
            var owner = new GameObject("effect");
            // The owner starts inactive so Unity runs the component's Awake and OnEnable only
            // after OperateArr is set, when the owner is activated.
            owner.SetActive(false);
            owner.AddComponent<DelayOperate>().OperateArr = new[] { new DelayOperate.Operate { obj = spark, spawnDelay = 0.5f } };
            owner.SetActive(true);

            EngineLoop.Run(120);
            Assert.True(spark.activeSelf);
            // With no recycleDelay the object is still shown after 120 frames, and the Delay
            // component is gone from the delay_effects object.
            Assert.Null(GameObject.Find("delay_effects").GetComponent<Delay>());
        }
    }
}

namespace Tests
{
    public class SceneFlingTests : GameTest
    {
        [Fact]
        public void AFlingCarriesTheScenePastItsEdgeAndItSpringsBackInside()
        {
            // A 3000-wide scene on the 1080-wide screen: the front layer's left edge is at 960, its springback target at 920.
            var front = new GameObject("front");
            front.AddComponent<BoxCollider2D>().size = new Vector2(3000, 100);
            var root = new GameObject("scene");
            root.SetActive(false);
            var scroll = root.AddComponent<SceneScroll>();
            scroll.SceneLayerList.Add(front);
            root.SetActive(true);
            scroll.ShowMapLeftPos();
            EngineLoop.Run(1);

            // The finger moves 100 left, then flicks 50 right as it lifts, as the input module reports it.
            var touch = front.GetComponent<DeerUIEventListener>();
            var data = new PointerEventData(null) { position = new Vector2(500, 300) };
            touch.OnPointerDown(data);
            data.delta = new Vector2(-100, 0);
            data.position = new Vector2(400, 300);
            touch.OnBeginDrag(data);
            touch.OnDrag(data);
            // Dragging 100 to the left moves the front layer from its 960 left edge to 860.
            Assert.Equal(860f, front.transform.localPosition.x, 1);
            data.delta = new Vector2(50, 0);
            data.position = new Vector2(450, 300);
            touch.OnPointerUp(data);
            touch.OnEndDrag(data);

            EngineLoop.Run(6);
            // Six frames after release the rightward flick has carried the layer from 860 past
            // 900; 120 more frames settle it on the 920 springback target.
            Assert.True(front.transform.localPosition.x > 900);
            EngineLoop.Run(120);
            Assert.Equal(920f, front.transform.localPosition.x, 1);
        }
    }
}
