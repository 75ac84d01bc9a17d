/*
 * Drives audio and effect playback from Lua chunks and checks the Unity objects that result. The
 * constructor registers one effect prefab and exposes a parent transform at (1,1,0) as the Lua
 * global Parent. Each test runs chunks prefixed with Media, then reads back AudioSource state,
 * child transforms, pool parents and the positions of flying carriers on the UI effect layer. The
 * frame counts follow the assertions, which take 24 frames as 0.4 of a one-second flight. Dispose
 * restores the audio statics before the base world reset.
 */
using System;
using System.Linq;
using ImmortalSword.LuaApi;
using ImmortalSword.Media;
using SelmeTix.Tween;
using Tests.XLua;
using UnityEngine;
using Xunit;

namespace Tests.UI
{
    // LuaMedia, UIEffectLayer and UITweenEffect as Lua calls them, over the "battle" bundle's effect prefabs and clips.
    public class MediaTests : LuaWorld
    {
        /// <summary>
        /// This prefix binds the Lua class to a local. Every chunk here concatenates it with the
        /// calls, so it ends in a space.
        /// </summary>
        private const string Media = "local Media = CS.ImmortalSword.LuaApi.LuaMedia ";
        private readonly Transform _parent;

        public MediaTests()
        {
            // The host's part, as the battle scene does: the prefab of 'Effect/hit' (ids 1004-1006).
            AssetBundle.Register("battle", "Effect/hit", Host.NewPrefab("hit"));
            _parent = new GameObject("Parent").transform;
            _parent.position = new Vector3(1, 1, 0);
            // Lua reaches this transform as the global Parent when it places effects.
            XLuaManager.Instance.GetLuaEnv().Global.Set("Parent", _parent);
        }

        public override void Dispose()
        {
            // Audio's settings are statics (the music volume is its source's, which goes with the world).
            Audio.SoundVolume = Audio.VoiceVolume = 1;
            // Music and sounds are switched back on, so a test that turned them off does not
            // silence the next one.
            Audio.MusicOn = Audio.SoundOn = true;
            base.Dispose();
        }

        [Fact]
        public void LuaSetsTheVolumesAndSwitchesThatTheMusicAndTheSoundsPlayAt()
        {
            // The host's part: blank clips under the sound table's paths.
            var clips = new[] { "Music/battle", "Sound/sword_hit", "Sound/recovery" }.Select(p => AudioClip.Create(p, 1, 1, 44100, false)).ToArray();
            // Registering under clip.name places each clip at the path the sound table rows name.
            foreach (var clip in clips)
            {
                AssetBundle.Register("battle", clip.name, clip);
            }

            // The battle's start plays its music (id 100002) after Lua has set the volumes.
            DoLua(Media + "Media.SetMusicVolume(0.25) Media.SetSoundVolume(0.5) Media.SetVoiceVolume(0.75)");
            // Music started after the volume calls already plays at 0.25, looping, from the object
            // named Music.
            Audio.PlayMusic(100002);
            var music = GameObject.Find("Music").GetComponent<AudioSource>();
            Assert.Equal((clips[0], true, true, 0.25f), (music.clip, music.loop, music.isPlaying, music.volume));
            // Changing the music volume during playback updates the live source to 0.5. Sound id
            // 62 plays the second clip as a one-shot at the sound volume of 0.5.
            DoLua(Media + "Media.SetMusicVolume(0.5) Media.PlaySound(62)");
            var sound = GameObject.Find("Sound").GetComponent<AudioSource>();
            Assert.Equal((0.5f, (clips[1], 0.5f)), (music.volume, sound.lastOneShot));
            // An id with no row plays nothing; sounds and voices are dropped while sounds are off.
            DoLua(Media + "Media.PlayVoice(80) Media.PlaySound(999) Media.SetSoundOn(false) Media.PlaySound(62) Media.PlayVoice(62)");
            // Only voice 80 reached the Sound source, playing the recovery clip at the voice
            // volume of 0.75. Id 999 and both calls after SetSoundOn(false) left lastOneShot
            // unchanged.
            Assert.Equal((clips[2], 0.75f), sound.lastOneShot);

            DoLua(Media + "Media.PauseMusic()");
            Assert.False(music.isPlaying);
            DoLua(Media + "Media.ResumeMusic()");
            Assert.True(music.isPlaying);
            // With music switched off, neither ResumeMusic nor a fresh PlayMusic starts the
            // source. Switching music back on starts it without another play call.
            DoLua(Media + "Media.SetMusicOn(false) Media.ResumeMusic()");
            Assert.False(music.isPlaying);
            Audio.PlayMusic(100002);
            Assert.False(music.isPlaying);
            DoLua(Media + "Media.SetMusicOn(true)");
            Assert.True(music.isPlaying);
        }

        [Fact]
        public void EachPlayEffectOverloadPlacesANewInstanceUnderItsParentAndGivesItsId()
        {
            // The four calls cover the overloads in this order: position, rotation and scale;
            // position and rotation; position only; parent only.
            var ids = Ids(Media + @"local V = CS.UnityEngine.Vector3
                return Media.PlayEffect(1004, Parent, V(1, 2, 0), CS.UnityEngine.Quaternion.Euler(0, 0, 90), V(2, 2, 2)),
                    Media.PlayEffect(1005, Parent, V(0, -1, 0), CS.UnityEngine.Quaternion.Euler(0, 0, 45)),
                    Media.PlayEffect(1006, Parent, V(3, 0, 0)),
                    Media.PlayEffect(1004, Parent)");
            // Zero is the id returned for an effect with no prefab, so every valid play must give
            // a non-zero id, and all four must differ.
            Assert.DoesNotContain(0u, ids);
            Assert.Equal(4, ids.Distinct().Count());

            Assert.Equal(4, _parent.childCount);
            // Children are read in the order the calls ran, so index i matches the i-th overload.
            var poses = Enumerable.Range(0, 4).Select(i => _parent.GetChild(i)).ToArray();
            Assert.All(poses, t => Assert.Equal("hit(Clone)", t.name));
            Near(new Vector3(1, 2, 0), poses[0].localPosition);
            Assert.Equal(90f, poses[0].localEulerAngles.z, 3);
            Near(new Vector3(2, 2, 2), poses[0].localScale);
            // Local (0,-1,0) under a parent at (1,1,0) gives world (1,0,0), which shows that the
            // position argument is local.
            Near(new Vector3(1, 0, 0), poses[1].position);
            Assert.Equal(45f, poses[1].localEulerAngles.z, 3);
            Near(new Vector3(3, 0, 0), poses[2].localPosition);
            // Without a scale argument the instance keeps unit scale.
            Near(Vector3.one, poses[2].localScale);
            // The parent-only overload puts the instance at the parent's origin with no rotation.
            Near(_parent.position, poses[3].position);
            Assert.Equal(Quaternion.identity, poses[3].localRotation);
        }

        [Fact]
        public void StopEffectPoolsTheInstanceForTheNextPlayAndAnUnknownEffectGivesZero()
        {
            uint id = Ids(Media + "return Media.PlayEffect(1004, Parent)")[0];
            var hit = _parent.GetChild(0);
            // Stopping the same id twice and stopping an id never issued are both tolerated. The
            // stopped instance is detached from Parent and deactivated.
            DoLua(Media + "Media.StopEffect(" + id + ") Media.StopEffect(" + id + ") Media.StopEffect(12345)");
            Assert.Equal(0, _parent.childCount);
            Assert.False(hit.gameObject.activeInHierarchy);

            // The next play of the same effect takes the pooled transform back but issues a new
            // id.
            uint again = Ids(Media + "return Media.PlayEffect(1004, Parent)")[0];
            Assert.NotEqual(id, again);
            Assert.Same(hit, _parent.GetChild(0));
            Assert.True(hit.gameObject.activeInHierarchy);

            // An effect id with no prefab returns 0 and logs a message. It adds no child, so
            // Parent still holds only the reused instance.
            string log = CaptureLog(() => Assert.Equal(0u, Ids(Media + "return Media.PlayEffect(999, Parent)")[0]));
            Assert.Contains("Effect 999 has no prefab", log);
            Assert.Equal(1, _parent.childCount);
        }

        [Fact]
        public void StopEmitLeavesTheInstanceInPlaceForASecondAndPreloadFillsThePool()
        {
            // Preloading two instances fills the pool before any play, so the play below takes one
            // of them.
            DoLua(Media + "Media.PreloadEffect(1004, 2)");
            uint id = Ids(Media + "return Media.PlayEffect(1004, Parent)")[0];
            var hit = _parent.GetChild(0);
            DoLua(Media + "Media.StopEmitEffect(" + id + ")");
            // After StopEmitEffect the instance is still under Parent 50 frames later.
            Host.Frames(50);
            Assert.Same(_parent, hit.parent);

            // Fifteen more frames, 65 in all, pass the linger and return the instance to the pool.
            Host.Frames(15);
            // Back in the pool beside the other preloaded instance.
            Assert.Equal(0, _parent.childCount);
            Assert.Equal(2, hit.parent.childCount);
            Assert.Equal("Effects", hit.parent.name);
        }

        [Fact]
        public void LuaHidesAndShowsTheUIEffectLayer()
        {
            var layer = UILayer();
            // Visibility toggles the layer object's own active flag.
            DoLua(Media + "Media.SetUIEffectLayerVisible(false)");
            Assert.False(layer.activeSelf);
            DoLua(Media + "Media.SetUIEffectLayerVisible(true)");
            Assert.True(layer.activeSelf);
        }

        [Fact]
        public void UITweenEffectFliesFromScreenPointToScreenPointAlongItsCurve()
        {
            var layer = UILayer();
            // With a 720x1280 design size, screen (180,320) and (540,960) map to world (-1.8,-3.2)
            // and (1.8,3.2). Each is the offset from the screen centre (360,640) divided by 100.
            Vector3 from = new Vector3(-1.8f, -3.2f, 0), to = new Vector3(1.8f, 3.2f, 0);
            // Curve ids 0, 1 and 3 are paired with the easing functions that the expected
            // positions are computed with.
            foreach (var (curve, ease) in new (int, Func<float, float>)[] { (0, t => t), (1, Curve.EaseIn), (3, Curve.EaseInOut) })
            {
                // A curve set before the first flight replaces the one given at construction.
                var fx = (UITweenEffect)XLuaManager.Instance.GetLuaEnv().DoString(@"
                    local fx = CS.ImmortalSword.LuaApi.UITweenEffect(2)
                    fx:SetCurve(" + curve + @")
                    Ends = {}
                    fx:OnCompleteOne('+', function(at) table.insert(Ends, at) end)
                    fx:Emit(1004, 180, 320, 540, 960, 1)
                    return fx")[0];
                // Emit adds a carrier as the layer's last child, holds the effect instance as the
                // carrier's first child, and starts at the from point.
                var carrier = layer.transform.GetChild(layer.transform.childCount - 1);
                Assert.Equal("hit(Clone)", carrier.GetChild(0).name);
                Near(from, carrier.position);

                // Twenty-four frames are 0.4 of the one-second flight. The carrier therefore sits
                // at the eased fraction of the path, and no end callback has run yet.
                Host.Frames(24);
                Near(Vector3.LerpUnclamped(from, to, ease(0.4f)), carrier.position);
                Near(carrier.position, carrier.GetChild(0).position);
                Assert.Empty(Lua<Vector3[]>("Ends"));

                // RunUntil waits at most 60 more frames for the callback registered under '+' to
                // record the landing point.
                Assert.True(Host.RunUntil(() => Lua<Vector3[]>("Ends").Length > 0, 60));
                Near(to, Lua<Vector3[]>("Ends").Single());
                Near(to, carrier.position);
                // The effect stays at the end point on the layer until its emission has lingered out.
                var hit = layer.transform.Cast<Transform>().Single(t => t.name == "hit(Clone)");
                // On landing the effect moves off the carrier onto the layer, which leaves the
                // carrier empty but not destroyed.
                Assert.Equal(0, carrier.childCount);
                Near(to, hit.position);
                // Seventy frames pass the linger, after which the instance is back under the
                // Effects pool.
                Host.Frames(70);
                Assert.Equal("Effects", hit.parent.name);
                // Clear destroys the idle carrier. After a frame, Unity's equality for destroyed
                // objects makes it compare equal to null.
                fx.Clear();
                Host.Frame();
                Assert.True(carrier == null);
            }
        }

        [Fact]
        public void ASecondFlightReusesTheLandedCarrierAndClearDestroysOnlyIdleOnes()
        {
            var layer = UILayer();
            // The first flight goes from the screen centre to the top centre, world (0,0) to
            // (0,6.4), in 0.5 seconds. The 40 frames that follow leave it landed.
            var fx = (UITweenEffect)XLuaManager.Instance.GetLuaEnv().DoString(@"
                local fx = CS.ImmortalSword.LuaApi.UITweenEffect(0)
                fx:Emit(1004, 360, 640, 360, 1280, 0.5)
                return fx")[0];
            Host.Frames(40);
            XLuaManager.Instance.GetLuaEnv().Global.Set("Fx", fx);
            // The second flight starts where the first ended and goes to the bottom-left corner.
            DoLua("Fx:Emit(1004, 360, 1280, 0, 0, 0.5)");
            var carriers = layer.transform.Cast<Transform>().Where(t => t.name == "Carrier").ToArray();
            // Only one carrier exists, so the landed carrier was taken for the second flight
            // instead of a new one being made.
            Assert.Single(carriers);
            Near(new Vector3(0, 6.4f, 0), carriers[0].position);

            // A flying carrier is not in the pool: Clear leaves it.
            fx.Clear();
            Host.Frame();
            Assert.True(carriers[0] != null);
            // After 40 more frames the second flight has landed at (-3.6,-6.4). The carrier is
            // idle again, so the next Clear destroys it.
            Host.Frames(40);
            Near(new Vector3(-3.6f, -6.4f, 0), carriers[0].position);
            fx.Clear();
            Host.Frame();
            Assert.True(carriers[0] == null);
        }

        // The scene's part: FairyGUI's stage, made as the launch makes it (with its camera), and the layer object.
        private static GameObject UILayer()
        {
            // The 720x1280 design size is what the screen-to-world figures in the flight tests are
            // computed from.
            FairyGUI.GRoot.inst.SetContentScaleFactor(720, 1280);
            return new GameObject("UIEffectLayer").AddComponent<UIEffectLayer>().gameObject;
        }

        private static uint[] Ids(string chunk)
        {
            // Lua numbers come back as boxed numeric types, so each one is converted to uint.
            return XLuaManager.Instance.GetLuaEnv().DoString(chunk).Select(Convert.ToUInt32).ToArray();
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Vectors are compared within 1e-3 world units, so float error from rotations and
            // easing does not fail an exact comparison.
            Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
        }
    }
}
