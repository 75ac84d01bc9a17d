/*
 * Runs the launch scene against a local HTTP server and checks what a launch leaves behind. That
 * covers the install id in PlayerPrefs, the recorded app version file, the resource version from
 * the /update reply, the launch event sent to /game, the Lua main proxy and the SDK's ReadySdk
 * call. A stored install id other than 1000 removes the downloaded AssetBundles folder. An older
 * recorded app version clears persistent data, while an equal one keeps it.
 */
using System.IO;
using System.Linq;
using System.Text;
using Example;
using GameServer;
using ImmortalSword;
using ImmortalSword.XLua;
using ImmortalSword.XLua.Interface;
using UnityEngine;
using Xunit;

namespace Tests.Launch
{
    public class LaunchTests : World
    {
        /// <summary>
        /// One server per test instance on a fixed local port; Dispose shuts it before the base
        /// world is torn down.
        /// </summary>
        private readonly LocalServer _server = new LocalServer("http://127.0.0.1:47321/");

        public override void Dispose()
        {
            _server.Dispose();
            base.Dispose();
        }

        private void Launch()
        {
            Scenes.BuildLaunch();
            // Launch must finish within the 3000 budget given to RunUntil, so a stalled launch
            // fails here rather than at a later assertion.
            Assert.True(Scenes.RunUntil(Scenes.LaunchFinished, 3000));
        }

        [Fact]
        public void FirstLaunchRecordsTheInstallReportsItselfAndStartsLuaAndTheSdk()
        {
            _server.Answer("/update", 200, Encoding.UTF8.GetBytes("2.0.0"));
            Launch();
            Assert.True(Scenes.RunUntil(() => Game.ResVersion == "2.0.0", 3000));
            Assert.True(Scenes.RunUntil(() => _server.Requests.Any(r => r.Path == "/game"), 3000));

            Assert.Equal(1000, PlayerPrefs.GetInt("InstallId"));
            Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(Application.persistentDataPath, "app_version.bytes")));
            // The launch event goes out as a GET with its JSON fields in the query, so the message
            // id and event id are checked as substrings of it.
            var launchEvent = _server.Requests.Last(r => r.Path == "/game");
            Assert.Equal("GET", launchEvent.Method);
            Assert.Contains("\"MsgID\":11", launchEvent.Query);
            Assert.Contains("\"EventID\":800002", launchEvent.Query);
            Assert.NotNull(LuaHelper.GetInPath<IMainProxy>("CSharpProxy.MainProxy"));
            Assert.Contains(AndroidJavaObject.Calls, c => c.Kind == "Call" && c.Name == "ReadySdk");
            Assert.NotNull(Object.FindObjectOfType<Game>());
        }

        [Fact]
        public void ALaunchWithAnotherBuildIdDeletesTheDownloadedBundles()
        {
            PlayerPrefs.SetInt("InstallId", 999);
            var bundles = Path.Combine(Application.persistentDataPath, "AssetBundles");
            Directory.CreateDirectory(bundles);
            File.WriteAllText(Path.Combine(bundles, "ui"), "old");

            Launch();

            Assert.False(Directory.Exists(bundles));
            Assert.Equal(1000, PlayerPrefs.GetInt("InstallId"));
        }

        [Fact]
        public void AnOlderRecordedAppVersionClearsPersistentDataAndAnEqualOneKeepsIt()
        {
            var marker = Path.Combine(Application.persistentDataPath, "save.dat");
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "app_version.bytes"), "0.9.0");
            File.WriteAllText(marker, "progress");
            Launch();
            Assert.False(File.Exists(marker));

            // A second launch of the same version, in the same run folder.
            Host.Reset(RunFolder);
            // After the reset the marker is written again; with app_version.bytes now equal to the
            // app's version, the second launch must keep it and leave the same version recorded.
            File.WriteAllText(marker, "progress");
            Launch();
            Assert.True(File.Exists(marker));
            Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(Application.persistentDataPath, "app_version.bytes")));
        }
    }
}
