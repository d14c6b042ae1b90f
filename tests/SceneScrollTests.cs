/*
 * Builds a two-layer scene by hand and checks that SceneScroll pans it, both by script and by
 * drag. The back layer follows the front one at 0.9 of its offset, and the front layer's collider
 * sets how far it may move. For the 3000-wide scene on a 1080-wide screen, that is (3000 - 1080) /
 * 2 = 960 either way.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class SceneScrollTests : GameTest
    {
        GameObject front, back;
        SceneScroll scroll;

        // A 3000-wide scene on the 1080-wide screen: the front layer may move between -960 and 960.
        void MakeScene()
        {
            front = new GameObject("front");
            front.AddComponent<BoxCollider2D>().size = new Vector2(3000, 100);
            back = new GameObject("back");
            var root = new GameObject("scene");
            // The root stays inactive while the layers are added, since Unity runs a component's
            // Awake and OnEnable only when its object becomes active.
            root.SetActive(false);
            scroll = root.AddComponent<SceneScroll>();
            scroll.SceneLayerList.Add(front);
            scroll.SceneLayerList.Add(back);
            root.SetActive(true);
        }

        [Fact]
        public void ScriptedPansMoveTheLayersWithParallax()
        {
            MakeScene();
            scroll.ShowMapLeftPos();
            Assert.Equal(960f, front.transform.localPosition.x, 1);
            // The back layer moves with parallax: 960 × 0.9 = 864.
            Assert.Equal(864f, back.transform.localPosition.x, 1);

            bool done = false;
            scroll.ShowMapRightPos(1f, () => done = true);
            EngineLoop.Run(70);
            Assert.True(done);
            Assert.Equal(-960f, front.transform.localPosition.x, 1);
        }

        [Fact]
        public void ADragMovesTheSceneAndItStaysWithinItsEdges()
        {
            MakeScene();
            EngineLoop.Run(1);
            EventSystem.Drag(front, Vector2.zero, new Vector2(-200, 0), 4);
            EngineLoop.Run(1);
            Assert.True(front.transform.localPosition.x < -100);
            Assert.Equal(front.transform.localPosition.x * 0.9f, back.transform.localPosition.x, 1);

            // The layer is pushed far past its edge; within 120 steps it must be back inside ±960,
            // with one unit of slack.
            front.transform.localPosition = new Vector3(5000, 0, 0);
            EngineLoop.Run(120);
            Assert.InRange(front.transform.localPosition.x, -961f, 961f);
        }
    }
}
