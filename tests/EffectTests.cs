/*
 * Attaches single effect components to new GameObjects with their own materials, runs frames, and
 * reads back material values or transforms: dissolve power falling and then stopping, a gradient
 * tint at mid-time, turning to face the camera, and naming a scroll cell. ListenerTests checks
 * which UIEventListener callbacks a click and a drag fire, and in what order.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EffectTests : GameTest
    {
        [Fact]
        public void DissolvingLowersThePowerUntilTheThresholdThenStops()
        {
            var go = new GameObject("dissolve");
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Dissolve"));
            var effect = go.AddComponent<DissolveEffect>();
            // With a 0.5 delay, the power must lie between 0.6 and 0.65 after 40 frames. After 240
            // more frames it is below EndThreshold, and 60 frames after that it has not changed.
            effect.DissolveDelay = 0.5f;

            EngineLoop.Run(40);
            Assert.InRange(renderer.material.GetFloat("_DissolvePower"), 0.6f, 0.65f);
            EngineLoop.Run(240);
            float end = renderer.material.GetFloat("_DissolvePower");
            Assert.True(end < effect.EndThreshold);
            EngineLoop.Run(60);
            Assert.Equal(end, renderer.material.GetFloat("_DissolvePower"));
        }

        [Fact]
        public void TheGradientTintFollowsTheTime()
        {
            var go = new GameObject("glow");
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
            var effect = go.AddComponent<FgtMaterialGradient>();
            // The gradient runs from black to white at full alpha, so a red channel between 0.45
            // and 0.55 after 30 frames means the tint is near the middle of the gradient.
            effect.Gradient = new Gradient();
            effect.Gradient.SetKeys(
                new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) },
                new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });

            EngineLoop.Run(30);
            var tint = renderer.material.GetColor("_TintColor");
            Assert.InRange(tint.r, 0.45f, 0.55f);
        }

        [Fact]
        public void TheObjectTurnsToFaceTheCamera()
        {
            // The MainCamera tag lets Camera.main find this camera; turning it 90 degrees about y
            // makes its forward the +x axis.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            camera.transform.rotation = Quaternion.Euler(0, 90, 0);
            var facing = new GameObject("billboard").AddComponent<CameraFacing>();

            EngineLoop.Run(1);
            var forward = facing.transform.forward;
            // A dot product near -1 means the billboard's forward points opposite to the camera's
            // forward.
            Assert.InRange(Vector3.Dot(forward, camera.transform.forward), -1.01f, -0.99f);
        }

        [Fact]
        public void AScrollCellIsNamedAfterItsIndex()
        {
            var cell = new GameObject("cell").AddComponent<ScrollIndexCallback>();
            int index = -1;
            cell.scrollCellIndex = (i, go) => index = i;

            // SendMessage calls ScrollCellIndex with 3 on the object's components; the cell must
            // then be named "Cell 3" and pass 3 to its callback.
            cell.gameObject.SendMessage("ScrollCellIndex", 3);
            Assert.Equal("Cell 3", cell.name);
            Assert.Equal(3, index);
        }
    }
}

namespace Tests
{
    public class ListenerTests : GameTest
    {
        [Fact]
        public void AListenerReportsClicksAndDragsOfItsObject()
        {
            var button = new GameObject("button");
            var listener = UIEventListener.Get(button);
            // Get must return the same listener when called again for the same object.
            Assert.Same(listener, UIEventListener.Get(button));
            var seen = new System.Collections.Generic.List<string>();
            listener.OnClickDown = go => seen.Add("down");
            listener.OnClickUp = go => seen.Add("up");
            listener.OnClick = go => seen.Add("click " + go.name);
            listener.OnDragBegin = go => seen.Add("begin");
            listener.OnDragEnd = go => seen.Add("end");

            UnityEngine.EventSystems.EventSystem.Click(button);
            // A click must report down, then up, then the click with the object's name.
            Assert.Equal(new[] { "down", "up", "click button" }, seen);

            seen.Clear();
            // A 100 pixel drag in four steps must report a begin and finish with an end.
            UnityEngine.EventSystems.EventSystem.Drag(button, Vector2.zero, new Vector2(100, 0), 4);
            Assert.Contains("begin", seen);
            Assert.Equal("end", seen[seen.Count - 1]);
        }
    }
}
