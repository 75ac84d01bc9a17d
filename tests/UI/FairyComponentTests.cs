/*
 * Builds the project's FairyGUI components in a Lua-enabled world and checks how each one maps its
 * properties onto child objects, controllers, transitions and materials. The constructor sets the
 * 720 by 1280 design size and registers the component extensions before any test runs, so
 * CreateObject returns the project's own classes such as LoadingComponent and ProBarHPComponent.
 */
using FairyGUI;
using Tests.XLua;
using UnityEngine;
using Xunit;

namespace Tests.UI
{
    // The project's FairyGUI components, built from their packages as the launch registers them.
    public class FairyComponentTests : LuaWorld
    {
        public FairyComponentTests()
        {
            GRoot.inst.SetContentScaleFactor(720, 1280);
            // The casts and IsType checks below depend on this registration.
            ComponentExts.RegisterExts();
        }

        [Fact]
        public void LuaDrivesTheLoadingScreensTextsAndProgressBar()
        {
            // The setup runs from Lua to show that the component's properties and SetTabBarValue
            // are reachable from script; the range string is read before ProBarMax is changed.
            var result = XLuaManager.Instance.GetLuaEnv().DoString(@"
                CS.FairyGUI.UIPackage.AddPackage('Loading')
                local loading = CS.FairyGUI.UIPackage.CreateObject('Loading', 'LoadingComponent')
                CS.FairyGUI.GRoot.inst:AddChild(loading)
                local range = loading.ProBarMin .. '-' .. loading.ProBarMax
                loading.StatusText = 'Checking'
                loading.SpeedText = '1 MB/s'
                loading.AppVersionText = 'app 1.0'
                loading.ResVersionText = 'res 2'
                loading.ProBarMax = 200
                loading:SetTabBarValue(150)
                return loading, range");

            var loading = Assert.IsType<LoadingComponent>(result[0]);
            // Lua's concatenation of the float bounds gives 0.0-100.0, the bar's starting range.
            Assert.Equal("0.0-100.0", result[1]);
            Assert.Equal(("Checking", "1 MB/s"), (loading.GetChild("Text_Status").text, loading.GetChild("Text_Speed").text));
            Assert.Equal(("app 1.0", "res 2"), (loading.GetChild("Text_AppVersion").text, loading.GetChild("Text_ResVersion").text));
            var bar = loading.GetChild("pro_Loding").asProgress;
            // SetTabBarValue shows the bar and sets its value, while the max of 200 comes from
            // Lua.
            Assert.Equal((true, 150.0, 200.0), (bar.visible, bar.value, bar.max));
        }

        [Fact]
        public void HpBarPushesRisingAndFallingValuesToItsWaveMaterial()
        {
            UIPackage.AddPackage(ComponentExts.Battle);
            var hp = (ProBarHPComponent)UIPackage.CreateObject(ComponentExts.Battle, "ProBarHPComponent");
            GRoot.inst.AddChild(hp);
            // The bar's material uses the wave shader and starts with a UV height of 1 and a wave
            // height of 0.5.
            var material = hp.ImageBar.material;
            Assert.Equal(ShaderConfig.imageWaveShader, material.shader.name);
            Assert.Equal((1f, 0.5f), (material.GetFloat("_UVHeight"), material.GetFloat("_WaveHeight")));

            // SetValue(80) pushes a wave height of 0.8 and a fill of 80, which is 80 / 100.
            hp.SetValue(80);
            Assert.Equal((0.8f, 80f), (material.GetFloat("_WaveHeight"), material.GetFloat("_FillValue")));

            // A lower value, after damage, lowers the wave and the fill.
            hp.SetValue(30);
            Assert.Equal((0.3f, 30f), (material.GetFloat("_WaveHeight"), material.GetFloat("_FillValue")));

            // A value written directly reaches the material on the stage's next update.
            hp.value = 90;
            Host.Frame();
            Assert.Equal((0.9f, 90f), (material.GetFloat("_WaveHeight"), material.GetFloat("_FillValue")));
        }

        [Fact]
        public void FlyTextPicksItsPagePlaysAndRemovesItselfBeforeCallingBack()
        {
            UIPackage.AddPackage(ComponentExts.Battle);
            // Each FlyTextType gets a fresh popup, and its enum value selects the same index on
            // the ctr_Type controller.
            foreach (FlyTextType type in System.Enum.GetValues(typeof(FlyTextType)))
            {
                var fly = (ItemFlyTextComponent)UIPackage.CreateObject(ComponentExts.Battle, "ItemFlyTextComponent");
                GRoot.inst.AddChild(fly);
                fly.SetXY(5, 6);
                int calls = 0;
                bool removedFirst = false;
                // A zero position keeps the popup where it is.
                var at = type == FlyTextType.Normal ? Vector3.zero : new Vector3(100, 200, 0);
                fly.SetText("-12", at, type, () =>
                {
                    calls++;
                    removedFirst = fly.parent == null;
                });

                Assert.Equal((int)type, fly.GetController("ctr_Type").selectedIndex);
                Assert.Equal("-12", fly.FlyText.text);
                Assert.Equal(type == FlyTextType.Normal ? new Vector3(5, 6, 0) : at, fly.position);
                Assert.True(fly.GetTransition("Fly_Action").playing);
                // The transition must call back within 120 frames.
                Assert.True(Host.RunUntil(() => calls > 0, 120));
                Host.Frames(5);
                // After five more frames, the callback has run once, it found the popup already
                // removed from its parent, and the text has ended fully faded.
                Assert.Equal((1, true, 0f), (calls, removedFirst, fly.FlyText.alpha));
            }
        }
    }
}
