/*
 * Exercises the C# side of the Lua layer after the Lua main has run. It covers the Repository's
 * typed access to Lua tables, LuaHelper's handling of Lua errors, and Lua calling a static C#
 * method. It also covers the hot-fix script's start and disable hooks, the server-option demo, and
 * camera events passed through the Lua LogicManager. Results are read back from Lua globals,
 * PlayerPrefs or the objects each test built.
 */
using System.IO;
using ImmortalSword.Data;
using ImmortalSword.XLua;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.XLua
{
    public class LuaLayerTests : LuaWorld
    {
        [Fact]
        public void RepositoryReturnsLuasRowsAndDefaultsForUnknownIds()
        {
            // Unit 102 points to skill 2001 through its skill field, and the next lookup reads
            // that skill row.
            var monster = Repository.Unit.Get(102);
            Assert.Equal(102u, monster.id);
            Assert.Equal(2, monster.size);
            Assert.Equal("Ogre", monster.icon);
            Assert.Equal(2001u, monster.skill);

            var skill = Repository.Skill.Get(2001);
            Assert.Equal(3, skill.state_1);
            Assert.Equal(50, skill.value_1);
            Assert.Equal(2, skill.round_time_1);

            // The sound and effect tables map ids to asset paths.
            Assert.Equal("Sound/recovery", Repository.Sound.Get(80));
            Assert.Equal("Effect/hit", Repository.Effect.Get(1303));
            Assert.Equal(3, Repository.SystemConfig.behead_amount);
            Assert.Equal(0.1f, Repository.SystemConfig.behead_param, 3);

            // Ids with no row give null rather than throwing.
            Assert.Null(Repository.Unit.Get(999));
            Assert.Null(Repository.Sound.Get(999));
        }

        [Fact]
        public void LuaHelperLogsLuaErrorsAndReturnsDefault()
        {
            // Any index on Broken raises a Lua error, so the GetInPath below fails inside Lua.
            DoLua("Broken = setmetatable({}, { __index = function() error('broken table') end })");
            int value = -1;
            string getLog = CaptureLog(() => value = LuaHelper.GetInPath<int>("Broken.x"));
            // The Lua error is logged, and the int default 0 is returned instead of an exception.
            Assert.Equal(0, value);
            Assert.Contains("broken table", getLog);

            // DoString reports a script error through the log rather than throwing it.
            string doLog = CaptureLog(() => LuaHelper.DoString("error('script failed')"));
            Assert.Contains("script failed", doLog);

            Assert.Null(LuaHelper.Get<string>("NoSuchGlobal"));
            // Get maps the Lua table onto the row class's public field by name.
            Assert.Equal(3, LuaHelper.Get<SystemConfigRow>("SystemConfig").behead_amount);
        }

        public class SystemConfigRow
        {
            public int behead_amount;
        }

        [Fact]
        public void LuaCallsAStaticCSharpApiThroughCS()
        {
            var result = XLuaManager.Instance.GetLuaEnv()
                .DoString("return CS.ImmortalSword.Common.LargeNumber.Dispose(2500)");

            // 2500 is shown in thousands with two decimals.
            Assert.Equal("2.50K", result[0]);
        }

        [Fact]
        public void HotFixScriptRunsMainOnStartAndMainDisposeOnDisable()
        {
            // The scripts are read from PlayerGamePackage under the persistent data path. Each one
            // writes a PlayerPrefs key, so the test can see which one ran.
            var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "PlayerGamePackage")).FullName;
            File.WriteAllText(Path.Combine(folder, "main.lua.txt"), "CS.UnityEngine.PlayerPrefs.SetString('hotfix', 'main')");
            File.WriteAllText(Path.Combine(folder, "mainDispose.lua.txt"), "CS.UnityEngine.PlayerPrefs.SetString('hotfix', 'disposed')");

            var script = new GameObject("HotFix").AddComponent<HotFixScript>();
            // main runs on Start, which needs a frame. mainDispose runs inside SetActive(false)
            // itself, with no frame in between.
            Host.Frame();
            Assert.Equal("main", PlayerPrefs.GetString("hotfix"));

            script.gameObject.SetActive(false);
            Assert.Equal("disposed", PlayerPrefs.GetString("hotfix"));
        }

        [Fact]
        public void DropScriptDemoSetsSystemConfigForEachOption()
        {
            var go = new GameObject("Demo");
            var dropdown = go.AddComponent<Dropdown>();
            var demo = go.AddComponent<DropScriptDemo>();
            demo.dropdown = dropdown;
            // The listener is added by hand, so the demo's handler also runs when it is called
            // directly with an option index.
            dropdown.onValueChanged.AddListener(demo.ConsoleResult);
            Host.Frame();

            // Outside the editor Start picks option 1.
            Assert.Equal(0, Lua<int>("SystemConfig.isOpenPM"));
            Assert.Equal("https://game-server.example", Lua<string>("SystemConfig.SeverUrl"));

            // Option 0 turns isOpenPM on and sets its own server URL. Options 2 and 3 each set a
            // different URL.
            demo.ConsoleResult(0);
            Assert.Equal(1, Lua<int>("SystemConfig.isOpenPM"));
            Assert.Equal("http://dev-server.example:8031", Lua<string>("SystemConfig.SeverUrl"));
            demo.ConsoleResult(2);
            Assert.Equal("http://192.168.200.75", Lua<string>("SystemConfig.SeverUrl"));
            demo.ConsoleResult(3);
            Assert.Equal("http://192.168.200.79", Lua<string>("SystemConfig.SeverUrl"));
            // An index with no option leaves the previous URL unchanged.
            demo.ConsoleResult(9);
            Assert.Equal("http://192.168.200.79", Lua<string>("SystemConfig.SeverUrl"));
        }

        [Fact]
        public void CameraEventsBroadcastThroughLogicManagerAndFlyChangeMovesBack()
        {
            // The Lua listeners record the camera's begin and end messages in the global table
            // camera.
            DoLua(@"camera = {}
                LogicManager:GetInstance():AddListener(LogicMessageNames.ON_CAMERA_BEGIN, function() camera.begin = true end)
                LogicManager:GetInstance():AddListener(LogicMessageNames.ON_CAMERA_END, function() camera.finish = true end)");
            var go = new GameObject("Camera");
            go.AddComponent<Animator>();
            var contor = go.AddComponent<CamerContor>();
            go.transform.position = new Vector3(1, 2, 10);

            // BeginMove and EndMove each broadcast their message to the Lua listeners.
            contor.BeginMove();
            Host.Frame();
            contor.EndMove();
            // flyChange moves the camera on z by the negative of the event's float, from 10 to 8.
            contor.flyChange(new AnimationEvent { floatParameter = 2 });

            Assert.True(Lua<bool>("camera.begin"));
            Assert.True(Lua<bool>("camera.finish"));
            Assert.Equal(new Vector3(1, 2, 8), go.transform.position);
        }
    }
}
