using System.IO;
using System.Linq;
using ColorMyWorld;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Opens a sample picture in the colouring scene p001_Coloring from the home scene, and touches it.</summary>
    public abstract class ColoringTest : GameTest
    {
        /// <summary>
        /// With startGame false, the running game and server are reused, as when reopening after
        /// going home. The method waits for the home scene, gives it 120 frames to build the
        /// gallery, and clicks the item named key. It then waits up to 600 frames for the colour
        /// bar and returns the scene's DoodleSceneManager.
        /// </summary>
        protected DoodleSceneManager OpenPicture(string key, bool startGame = true)
        {
            if (startGame)
            {
                StartServer();
                StartGameBehindLicenceCheck();
            }
            Assert.True(RunUntilScene(Host.Scenes.Home));
            EngineLoop.Run(120);
            // Passing true also searches inactive items, so a picture on a page that is not shown
            // can still be clicked; First throws if no item has that name.
            var item = ImageListSceneManager.Instance.gallery.page.GetComponentsInChildren<UI_PageItem>(true).First(i => i.name == key);
            EventSystem.Click(item.buttonBase.gameObject);
            Assert.True(RunUntilScene(Host.Scenes.Coloring));
            var scene = Object.FindObjectOfType<DoodleSceneManager>();
            // Icons read before this flag is set could see an empty or partly built bar.
            Assert.True(EngineLoop.RunUntil(() => scene.isColorBarReady, 600));
            return scene;
        }

        /// <summary>
        /// The icons come back in hierarchy order, so index 0 is the first colour of the bar.
        /// </summary>
        protected static ColorIcon[] Icons(DoodleSceneManager scene) => scene.Bar.GetComponentsInChildren<ColorIcon>();

        /// <summary>
        /// Single throws when no part, or more than one part, carries the name.
        /// </summary>
        protected static PartController Part(DoodleSceneManager scene, string name) => scene.SvgTexture.listParts.Single(p => p.gameObject.name == name);

        /// <summary>
        /// An area counts as open only when both its polygon collider is enabled and its mosaic
        /// child is active.
        /// </summary>
        protected static bool Open(PartController part) => part.polygonCol.enabled && part.mosaic.gameObject.activeSelf;

        /// <summary>A finger on the screen where the area is, lifted without moving.</summary>
        protected static void TapArea(PartController part)
        {
            // The tap lands at the screen position of the part's transform origin; the cast to
            // Vector2 drops the depth.
            Vector2 at = Camera.main.WorldToScreenPoint(part.gameObject.transform.position);
            Touch(TouchPhase.Began, at);
            Touch(TouchPhase.Ended, at);
            // An empty SetTouches clears every finger, so the 60 frames that follow see no touch
            // left over.
            Input.SetTouches();
            EngineLoop.Run(60);
        }

        protected static void Touch(TouchPhase phase, params Vector2[] fingers)
        {
            // Each finger's id is its index in the array, so a finger keeps its id across calls
            // only if it stays at the same position in the arguments. All fingers get the same
            // phase, and the single Step makes each phase last exactly one frame.
            Input.SetTouches(fingers.Select((f, i) => new Touch { fingerId = i, position = f, phase = phase }).ToArray());
            EngineLoop.Step();
        }

        protected static void Tap(Component button)
        {
            EventSystem.Click(button.gameObject);
            EngineLoop.Run(30);
        }
    }

    /// <summary>The colouring scene p001_Coloring, opened from the home scene with a sample picture.</summary>
    public class ColoringTests : ColoringTest
    {
        [Fact]
        public void OpeningAPictureShowsItsColoursAndOpensOnlyTheChosenOnesAreas()
        {
            var scene = OpenPicture("201");
            // The loading overlay must be gone, within 120 frames, before the bar is read.
            Assert.True(EngineLoop.RunUntil(() => Loading.GetInstance() == null, 120));
            var icons = Icons(scene);
            Assert.Equal(new[] { 1, 2, 3 }, icons.Select(i => i.ShowId));
            // Comparing two booleans checks both directions: every part of colour 1 is open and
            // every other part is closed.
            Assert.All(scene.SvgTexture.listParts, p => Assert.Equal(p.subTextureMsg.ShowNum == 1, Open(p)));

            // Per the previous assertion, icons[1] is the icon with ShowId 2.
            EventSystem.Click(icons[1].btn.gameObject);
            EngineLoop.Run(30);
            Assert.All(scene.SvgTexture.listParts, p => Assert.Equal(p.subTextureMsg.ShowNum == 2, Open(p)));
        }

        [Fact]
        public void TheStoresVideoItemOfflineShowsTheNoNetworkNotice()
        {
            OpenPicture("201");
            // Only the store's first entry is changed, before the store page is opened, so the
            // page is built from the edited data.
            ParseJsonData.tipStoreList[0].productID = ""; // the five hints are sold for a video only
            Tap(Object.FindObjectsOfType<ButtonBase>().First(b => b.name.StartsWith("BtnFindPurchase")));
            var small = Object.FindObjectOfType<UI_StorePage>().GetComponentInChildren<UI_CommoditySmall>();
            Application.internetReachability = NetworkReachability.NotReachable;
            // The count is taken just before the tap, so Skip(logged) checks only the lines that
            // the tap logged.
            int logged = Log.Count;
            Tap(small.getFreeButton);
            Assert.NotNull(Object.FindObjectOfType<UI_NoNet>());
            Assert.DoesNotContain(Log.Skip(logged), line => line.Contains("Exception"));
        }

        [Fact]
        public void ATapColoursAnOpenAreaAndPanAndPinchMoveThePicture()
        {
            var scene = OpenPicture("201");
            var open = scene.SvgTexture.listParts.First(p => p.subTextureMsg.ShowNum == 1);
            var closed = scene.SvgTexture.listParts.First(p => p.subTextureMsg.ShowNum == 2);
            // Colour 1 is chosen, so tapping an area of colour 2 must leave its FinishIndex at -1.
            TapArea(closed);
            Assert.Equal(-1, closed.subTextureMsg.FinishIndex);

            // Colouring an open area hides it, sets its FinishIndex to 0, sets DidColor, and
            // leaves the first icon's GetCompress above 0.
            TapArea(open);
            Assert.False(open.gameObject.activeSelf);
            Assert.Equal(0, open.subTextureMsg.FinishIndex);
            Assert.True(scene.DidColor);
            Assert.True(Icons(scene)[0].GetCompress() > 0);

            var picture = scene.SvgTexture.transform;
            var before = picture.position;
            // One finger moves 60 pixels to the right over three frames, and the picture's x
            // position must grow.
            Touch(TouchPhase.Began, new Vector2(500, 900));
            Touch(TouchPhase.Moved, new Vector2(560, 900));
            Touch(TouchPhase.Ended, new Vector2(560, 900));
            Assert.True(picture.position.x > before.x);

            float scale = picture.localScale.x;
            // The gap between the two fingers goes from 200 to 400 pixels. The first Moved repeats
            // the start positions, so the change between the two Moved frames is the full
            // doubling. The scale must reach at least 1.5 times its old value and no more than
            // canvasMaxScale.
            Touch(TouchPhase.Began, new Vector2(400, 900), new Vector2(600, 900));
            Touch(TouchPhase.Moved, new Vector2(400, 900), new Vector2(600, 900));
            Touch(TouchPhase.Moved, new Vector2(300, 900), new Vector2(700, 900));
            Touch(TouchPhase.Ended, new Vector2(300, 900), new Vector2(700, 900));
            Input.SetTouches();
            EngineLoop.Run(60);
            Assert.InRange(picture.localScale.x, scale * 1.5f, scene.TexRoot.canvasMaxScale);
        }

        [Fact]
        public void ColouringTheLastColourOfTheBarLeavesTheBarReady()
        {
            var scene = OpenPicture("201");
            // This chooses the third colour of the bar.
            EventSystem.Click(Icons(scene)[2].btn.gameObject);
            EngineLoop.Run(30);
            // ToList takes the open parts before any tap, so tapping cannot change the sequence
            // while it is being walked.
            foreach (var part in scene.SvgTexture.listParts.Where(Open).ToList())
                TapArea(part);
            EngineLoop.Run(120);
            // Once colour 3 is finished, the bar holds only 1 and 2 and stays ready.
            Assert.Equal(new[] { 1, 2 }, Icons(scene).Select(i => i.ShowId));
            Assert.True(scene.isColorBarReady);
        }

        [Fact]
        public void HomeSavesTheWorkAndReopeningRestoresIt()
        {
            var scene = OpenPicture("201");
            // One area is coloured before the work is saved through btnHome.
            TapArea(scene.SvgTexture.listParts.First(p => p.subTextureMsg.ShowNum == 1));
            EventSystem.Click(scene.transform.Find("btnHome").gameObject);
            Assert.True(RunUntilScene(Host.Scenes.Home));

            // The saved JSON, the thumbnail, the incomplete list and a server upload (waited for
            // up to 300 frames) together show that the work was stored.
            Assert.Contains("\"FinishIndex\":0", File.ReadAllText(CanvasController.GetRuntimeJsonPath("201")));
            Assert.True(File.Exists(CJQUtil.GetRuntimeSVGIconPath("201")));
            Assert.Contains("201", File.ReadAllText(ParseJsonData.incompletePath));
            Assert.True(EngineLoop.RunUntil(() => Server.Uploads.Count > 0, 300));

            // The game and server are still running, so startGame is false; exactly the one
            // coloured part must come back hidden.
            scene = OpenPicture("201", false);
            Assert.Single(scene.SvgTexture.listParts, p => !p.gameObject.activeSelf);
        }

        [Fact]
        public void ColouringTheLastAreaFinishesThePicture()
        {
            var scene = OpenPicture("201");
            // Each round taps every open area of the current colour, then gives the bar 60 frames
            // to move to the next colour, until no icon is left.
            while (Icons(scene).Length > 0)
            {
                foreach (var part in scene.SvgTexture.listParts.Where(Open).ToList())
                    TapArea(part);
                EngineLoop.Run(60);
            }
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<UI_CompletePage>() != null, 600));
            // Finishing moves the key from the incomplete list to the complete list and keeps the
            // thumbnail.
            Assert.Contains("201", File.ReadAllText(ParseJsonData.completePath));
            Assert.DoesNotContain("201", File.ReadAllText(ParseJsonData.incompletePath));
            Assert.True(File.Exists(CJQUtil.GetRuntimeSVGIconPath("201")));

            var page = Object.FindObjectOfType<UI_CompletePage>();
            EngineLoop.Run(30);
            // Save must leave exactly one file in the album folder. Share must send a request with
            // action 8 whose parameter names the share photo.
            Tap(page.btn_Save);
            Assert.Single(Directory.GetFiles(StandIn.Phone.AlbumFolder));
            Tap(page.btn_Share);
            Assert.Contains(StandIn.Phone.Requests, r => r.Action == 8 && r.Param.Contains("/Temp/SharePhoto.png"));
            // Play hides every part of the scene and shows the animated copy under AnimPoint.
            Tap(page.btn_Play);
            Assert.All(scene.SvgTexture.listParts, p => Assert.False(p.gameObject.activeSelf));
            Assert.True(page.AnimPoint.GetComponentsInChildren<CanvasController>(true).Single().listParts.Any(p => p.gameObject.activeSelf));
            Tap(page.btn_Go);
            Assert.True(RunUntilScene(Host.Scenes.Home));
        }

        [Fact]
        public void MyArtsDetailPagerReplaysSavesSharesDeletesAndRedrawsAWork()
        {
            // This reaches a finished "201" by running the whole finishing test.
            ColouringTheLastAreaFinishesThePicture();
            // An older finished work beside it.
            File.Copy(CJQUtil.GetRuntimeSVGIconPath("201"), CJQUtil.GetRuntimeSVGIconPath("202"));
            // With its thumbnail copied and an entry in the complete dictionary, "202" is a second
            // finished work, so the detail pager has two pages.
            ParseJsonData.completeArtClass.completeArtDic["202"] = 1700000000;
            // Reloading the home scene rebuilds My Art from the changed data.
            SceneManager.LoadScene(Host.Scenes.Home);
            EngineLoop.Run(120);
            var home = ImageListSceneManager.Instance;
            Tap(home.myArt.toggleBase);
            var myArt = home.myArt.page.GetComponent<UI_MyArtPage>();
            Tap(myArt.doneButton);
            Tap(myArt.donePageCS.paintItems[0].GetComponent<PaintItem>().buttonBase);
            var detail = Object.FindObjectOfType<DetailPaintShow>();
            EngineLoop.Run(60);

            // Within a page, child 1 holds the replay canvas and child 2 is the replay button.
            var work = detail.pageScrollRect.rect.content.GetChild(0);
            // A swipe right on the first page keeps it in view.
            float first = detail.scrollRect.content.localPosition.x;
            // A 300 pixel drag to the right in three steps; on the first page, the content's x
            // position must equal its start once both are rounded to one decimal place.
            EventSystem.Drag(detail.scrollRect.gameObject, new Vector2(300, 500), new Vector2(600, 500), 3);
            EngineLoop.Run(60);
            Assert.Equal(first, detail.scrollRect.content.localPosition.x, 1);
            Tap(work.GetChild(2));
            Assert.True(work.GetChild(1).GetComponentsInChildren<CanvasController>(true).Single().listParts.Any(p => p.gameObject.activeSelf));
            Tap(detail.btn_Save);
            // Exactly two requests with action 17 must name a file that exists, all of them
            // counted from the start of the test.
            Assert.Equal(2, StandIn.Phone.Requests.Count(r => r.Action == 17 && File.Exists(r.Param)));
            Tap(detail.btn_Share);
            // Two action 8 requests: one from the complete page's Share in the finishing test, and
            // one from this Share.
            Assert.Equal(2, StandIn.Phone.Requests.Count(r => r.Action == 8));

            Tap(detail.btn_Delete);
            EngineLoop.Run(60);
            // Delete removes the shown work "201" from disk and from the complete list.
            Assert.False(File.Exists(CJQUtil.GetRuntimeSVGIconPath("201")));
            Assert.DoesNotContain("201", File.ReadAllText(ParseJsonData.completePath));

            Tap(detail.btn_Redraw);
            // Redraw on the remaining work, "202", loads it again for colouring and takes it off
            // the complete list.
            Assert.Equal("202", Loading.GetInstance().targetKey);
            Assert.DoesNotContain("202", File.ReadAllText(ParseJsonData.completePath));
            Assert.True(RunUntilScene(Host.Scenes.Coloring));
        }
    }
}
