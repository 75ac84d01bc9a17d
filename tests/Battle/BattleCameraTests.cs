/*
 * Checks that LuaMedia, reached from Lua through CS, turns the battle scene's camera off and on,
 * and that Camera.main follows it.
 */
using ImmortalSword.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class BattleCameraTests : BattleWorld
    {
        [Fact]
        public void LuaSwitchesTheBattleCameraOffAndOn()
        {
            var camera = BattleSystem.Camera;
            // The battle camera must be the scene's Main Camera, or disabling it would not empty
            // Camera.main.
            Assert.Same(GameObject.Find("Main Camera").GetComponent<Camera>(), camera);

            RunLua("CS.ImmortalSword.LuaApi.LuaMedia.SetBattleCameraEnable(false)");
            Assert.False(camera.enabled);
            // Camera.main is the first enabled camera tagged MainCamera: none is left.
            Assert.Null(Camera.main);

            RunLua("CS.ImmortalSword.LuaApi.LuaMedia.SetBattleCameraEnable(true)");
            Assert.True(camera.enabled);
            Assert.Same(camera, Camera.main);
        }
    }
}
