/*
 * Each test adds one effect or helper script to an object and checks what it produces, stepping
 * Host's frame loop where the script acts per frame. GraphicOutline is fed a two-triangle quad
 * through Outlined, and its output vertices are compared copy by copy. The other tests cover
 * EffectFly's eased parabolic path and scale, CameraProjector's sizing, the material
 * PostEffectBase makes, MessengerHelper clearing listeners on scene load, and the gaps TimeDebug
 * prints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ToLuaScript;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.UI
{
    // The effect and helper scripts on their objects, run by the frame loop.
    public class EffectTests : World
    {
        /// <summary>
        /// The six vertices of a 10 by 10 quad as two triangles; the third and fourth share a
        /// corner, as do the first and last.
        /// </summary>
        private static readonly Vector3[] Corners = { new Vector3(0, 0, 0), new Vector3(0, 10, 0), new Vector3(10, 10, 0), new Vector3(10, 10, 0), new Vector3(10, 0, 0), new Vector3(0, 0, 0) };

        [Fact]
        public void GraphicOutlineDrawsEightShiftedCopiesUnderTheGraphic()
        {
            var label = new GameObject("Label");
            label.AddComponent<Text>();
            var outline = label.AddComponent<GraphicOutline>();
            outline.effectDistance = new Vector2(2, 2);
            outline.effectColor = Color.red;
            var verts = Outlined(outline);
            // Nine copies of six vertices each: eight shifted outline copies, then the graphic
            // itself.
            Assert.Equal(54, verts.Count);
            // Diagonal copies move the full distance on both axes, axis copies move 2 × 0.7071 ≈
            // 1.414, and the last entry is the unshifted graphic.
            float b = 2 * 0.7071f;
            var shifts = new[] { (2, 2), (b, 0), (2, -2), (0, b), (-2, 2), (-b, 0), (-2, -2), (0, -b), (0f, 0f) };
            for (int i = 0; i < verts.Count; i++)
            {
                // Vertex i belongs to copy i / 6 and is corner i % 6 of the quad.
                var (x, y) = shifts[i / 6];
                Assert.True((Corners[i % 6] + new Vector3(x, y, 0) - verts[i].position).magnitude < 1e-4f, "vertex " + i);
                // The copies take the effect colour with the graphic's alpha; the graphic keeps its own.
                var color = verts[i].color;
                Assert.Equal(i < 48 ? (255, 0, 0, 128) : (255, 255, 255, 128), (color.r, color.g, color.b, color.a));
            }
        }

        [Fact]
        public void GraphicOutlineLeavesTheMeshWhenDisabledOrWithoutDistance()
        {
            var outline = new GameObject("Label").AddComponent<GraphicOutline>();
            outline.effectDistance = Vector2.zero;
            // A zero distance or a disabled component returns the six input vertices unchanged.
            Assert.Equal(6, Outlined(outline).Count);
            outline.effectDistance = new Vector2(1, 1);
            outline.enabled = false;
            Assert.Equal(6, Outlined(outline).Count);
        }

        [Fact]
        public void EffectFlyFollowsTheEasedParabolaToItsTarget()
        {
            var fly = new GameObject("Effect").AddComponent<EffectFly>();
            fly.isBig = true;
            Vector3 start = new Vector3(0, -2, 0), end = new Vector3(6, 4, 0);
            // The flight lasts one second, and the object is placed at start straight away.
            fly.SetPosition(start, end, 3, 1f);
            Assert.Equal(start, fly.transform.position);

            Host.Frames(30);
            // After 30 frames, half a second, the progress of 0.5 eases to 1 - cos(π/4) ≈ 0.29,
            // and the position must match EMath.Parabola at that value.
            float eased = (float)(1 - Math.Cos(Math.PI / 4));
            Assert.True((EMath.Parabola(start, end, 3, eased) - fly.transform.position).magnitude < 1e-3f);
            // With isBig set, the scale is 1.5 mid-flight and 0.65 on arrival.
            Assert.Equal(1.5f, fly.transform.localScale.x, 3);
            // It faces back along the path, towards the point it just left.
            Assert.True(fly.transform.forward.x < 0);

            Host.Frames(30);
            Assert.True((end - fly.transform.position).magnitude < 1e-4f);
            Assert.Equal(0.65f, fly.transform.localScale.x, 3);
        }

        [Fact]
        public void CameraProjectorSizesTheModelCameraFromTheScreen()
        {
            var root = new GameObject("Projector");
            var camera = new GameObject("ModelCamera").AddComponent<Camera>();
            camera.transform.SetParent(root.transform, false);
            root.AddComponent<CameraProjector>().DefNum = 15;
            // The portrait screen's whole ratio is 1280 / 720 = 1.
            Host.Frame();
            // With the ratio at 1, the size equals DefNum.
            Assert.Equal(15f, camera.orthographicSize);

            new GameObject("Alone").AddComponent<CameraProjector>();
            // A projector without a child camera logs a NullReferenceException during its frame
            // instead of failing the test.
            Assert.Contains("NullReferenceException", CaptureLog(Host.Frame));
        }

        [Fact]
        public void PostEffectBaseMakesOneUnsavedMaterialOnceItHasAShader()
        {
            var post = new GameObject("Post").AddComponent<PostEffectBase>();
            // Adding the component also gives the object a Camera.
            Assert.NotNull(post.GetComponent<Camera>());
            Assert.Null(post._Material);

            post.shader = Shader.Find("Hidden/Blur");
            // Once a shader is set, reading _Material creates a material on that shader flagged
            // DontSave, and later reads return the same one.
            var material = post._Material;
            Assert.Equal((post.shader, HideFlags.DontSave), (material.shader, material.hideFlags));
            Assert.Same(material, post._Material);
        }

        [Fact]
        public void MessengerHelperOutlivesEachLoadAndClearsTheListeners()
        {
            new GameObject("MessengerHelper").AddComponent<MessengerHelper>();
            // Two loads in a row show that the helper survives the first load and still clears the
            // table on the second.
            for (int load = 0; load < 2; load++)
            {
                Messenger.eventTable["EVENT_LOGIN"] = (Action)(() => { });
                Host.LoadScene(null);
                Assert.Empty(Messenger.eventTable);
            }
        }

        [Fact]
        public void TimeDebugPrintsTheGapsBetweenRecordsAndStartsOver()
        {
            string log = CaptureLog(() =>
            {
                TimeDebug.Record();
                System.Threading.Thread.Sleep(30);
                TimeDebug.Record();
                TimeDebug.Print("load");
            });
            // Print writes the label, then one "index : gap" line per record; the 30 ms sleep
            // makes the first gap at least 25.
            var lines = log.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
            Assert.Equal(new[] { "load", "1", "2" }, lines.Select(l => l.Split(" : ")[0]));
            Assert.True(double.Parse(lines[1].Split(" : ")[1]) >= 25);

            // Print starts the records over, so a second Print writes only its label.
            Assert.Equal("again", CaptureLog(() => TimeDebug.Print("again")).Trim());
        }

        // Plays Graphic's part: a quad's mesh (two triangles, half transparent white) through the outline.
        private static List<UIVertex> Outlined(GraphicOutline outline)
        {
            // The vertices go in as a triangle stream and come back as one, so the copies the
            // outline adds appear in stream order.
            var vh = new VertexHelper();
            vh.AddUIVertexTriangleStream(Corners.Select(p => new UIVertex { position = p, color = new Color32(255, 255, 255, 128) }).ToList());
            outline.ModifyMesh(vh);
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            return verts;
        }
    }
}
