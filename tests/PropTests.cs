using System.Linq;
using ColorMyWorld;
using Game.ColoringMyWorld.CSScripts.Common;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The colouring props, counted by LocalStorage and spent by their buttons.</summary>
    public class PropTests : ColoringTest
    {
        static int Count(ePropsType prop) => LocalStorage.GetToolNum(prop);

        /// <summary>
        /// Gives 0 when none of today's tasks is of that type; two tasks of the same type would
        /// make SingleOrDefault throw.
        /// </summary>
        static int TaskDone(eTaskType task) => DailyTaskManager.Instance.GetTodayTask().Where(t => t.TaskType() == (int)task).Select(t => t.completeNum).SingleOrDefault();

        /// <summary>
        /// Finds the named child button directly under the prop's transform.
        /// </summary>
        static Component Button(Component prop, string name) => prop.transform.Find(name);

        [Fact]
        public void FindRingsAnOpenAreaOfTheChosenColourAndIsSpentOnlyWhenItFindsOne()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            // With two props in hand, one find that succeeds leaves one.
            LocalStorage.ChangeToolNum(ePropsType.Find, 2);
            var scene = OpenPicture("201", false);
            var find = Button(scene.BtnFind, "btnFind");

            Tap(find);
            EngineLoop.Run(60);
            var ring = scene.SvgTexture.transform.Find("FindRing(Clone)");
            var target = scene.SvgTexture.listParts.First(p => p.subTextureMsg.ShowNum == 1);
            // The ring sits on the number of the first open area of colour 1.
            Assert.Equal(target.num.position, ring.position);
            Assert.Equal(1, Count(ePropsType.Find));

            // While the ring shows, nothing new is found and nothing spent.
            Tap(find);
            Assert.Equal(1, Count(ePropsType.Find));

            // Colouring the ringed area takes the ring away.
            TapArea(target);
            Assert.Null(scene.SvgTexture.transform.Find("FindRing(Clone)"));
        }

        [Fact]
        public void AtZeroEachPropPlaysARewardedVideoAndTheFreeBubbleGivesTwoHints()
        {
            var scene = OpenPicture("201");
            Tap(Button(scene.BtnFind, "btnFind"));
            Tap(Button(scene.BtnAutoDraw, "btnAutoDraw"));
            Tap(Button(scene.BtnColorBomb, "btnColorBomb"));
            EngineLoop.Run(60);
            // Each empty prop sends the phone a request with action 51, named after the prop. Once
            // the video reward comes back, each prop holds one.
            Assert.Equal(new[] { "AddFindNum", "AddAutoDrawNum", "AddColorBombNum" }, StandIn.Phone.Requests.Where(r => r.Action == 51).Select(r => r.Param));
            Assert.Equal(1, Count(ePropsType.Find));
            Assert.Equal(1, Count(ePropsType.AutoDraw));
            Assert.Equal(1, Count(ePropsType.ColorBomb));

            var bubble = Button(scene.BtnFind, "btnAdd");
            // After 46*60 steps, the free bubble on the Find button is showing.
            EngineLoop.Run(46 * 60);
            Assert.True(bubble.gameObject.activeSelf);
            Tap(bubble);
            EngineLoop.Run(60);
            // The bubble adds two hints, taking the count from 1 to 3, and then hides itself.
            Assert.Equal(3, Count(ePropsType.Find));
            Assert.False(bubble.gameObject.activeSelf);
        }

        [Fact]
        public void AutoDrawColoursTheOpenAreasOneByOneAndIsSpentOnThePress()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            LocalStorage.ChangeToolNum(ePropsType.AutoDraw, 1);
            var scene = OpenPicture("201", false);
            // drawCount limits how many areas one press colours, here two.
            scene.BtnAutoDraw.drawCount = 2;
            var open = scene.SvgTexture.listParts.Where(Open).ToList();

            Tap(Button(scene.BtnAutoDraw, "btnAutoDraw"));
            // The prop is taken off as soon as the button is pressed, before any area is coloured.
            Assert.Equal(0, Count(ePropsType.AutoDraw));
            Assert.True(EngineLoop.RunUntil(() => !scene.BtnAutoDraw.IsAutoDraw.Value, 600));
            // The first two open areas are finished in order, as FinishIndex 0 and 1, and the
            // third stays open with -1.
            Assert.Equal(new[] { 0, 1, -1 }, open.Select(p => p.subTextureMsg.FinishIndex));
            Assert.True(Open(open[2]));
        }

        [Fact]
        public void AColourBombColoursTheColourAtOnceThenPicksTheNext()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            LocalStorage.ChangeToolNum(ePropsType.ColorBomb, 1);
            var scene = OpenPicture("201", false);
            // drawCount sets how many colour icons are checked below.
            scene.BtnColorBomb.drawCount = 3;

            Tap(Button(scene.BtnColorBomb, "btnColorBomb"));
            EngineLoop.Run(120);
            Assert.Equal(0, Count(ePropsType.ColorBomb));
            Assert.Equal(1, TaskDone(eTaskType.UseColorBomb));
            // All areas of colour 1 are coloured at once and hidden.
            Assert.All(scene.SvgTexture.listParts.Where(p => p.subTextureMsg.ShowNum == 1), p => Assert.False(p.gameObject.activeSelf));
            // The icons move on to colours 2 and 3, and only the areas of colour 2 are now open.
            Assert.Equal(new[] { 2, 3 }, Icons(scene).Select(i => i.ShowId));
            Assert.All(scene.SvgTexture.listParts, p => Assert.Equal(p.subTextureMsg.ShowNum == 2, Open(p)));
        }

        [Fact]
        public void AFullTreasureBoxPaysARandomPropThatAVideoDoubles()
        {
            StartServer();
            StartGameBehindLicenceCheck();
            // A count of 199 leaves the box one coloured area short of full, so the first tap
            // opens no reward page.
            PlayerPrefs.SetInt("RemainingTimesOfDrawReward", 199);
            var scene = OpenPicture("201", false);
            var box = Button(scene.RewardDraw, "btnReward");
            Tap(box);
            Assert.Null(Object.FindObjectOfType<UI_RewardPage>());

            TapArea(scene.SvgTexture.listParts.First(Open));
            Tap(box);
            var page = Object.FindObjectOfType<UI_RewardPage>();
            var prop = page.curRewardType;
            int before = Count(prop);
            Tap(page.transform.Find("btnDouble"));
            EngineLoop.Run(60);
            Tap(page.transform.Find("btnGet"));
            EngineLoop.Run(120);
            // The doubled payout adds four of the random prop, and the box's counter is back at 0.
            Assert.Equal(before + 4, Count(prop));
            Assert.Equal(0, PlayerPrefs.GetInt("RemainingTimesOfDrawReward"));
        }
    }
}
