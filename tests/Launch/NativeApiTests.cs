/*
 * Drives NativeApi and checks its wiring to Android in both directions against the recorded Java
 * call log. Each C# method must reach the device under its Java method name, with the right call
 * kind and arguments. Answers invoked on an AndroidJavaProxy must reach the C# callbacks. Messages
 * sent to the NativeApi object through UnitySendMessage must reach the login, download and video
 * callbacks. Several C# names differ from the Java names they reach, as the name list in the first
 * test shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Native;
using UnityEngine;
using Xunit;

namespace Tests.Launch
{
    public class NativeApiTests : World
    {
        /// <summary>
        /// Takes the newest recorded call with that Java name, so earlier calls of the same name
        /// cannot mask the one just made; Enumerable.Last throws when there is none.
        /// </summary>
        private static AndroidJavaCall Last(string name)
        {
            return AndroidJavaObject.Calls.Last(c => c.Name == name);
        }

        [Fact]
        public void EachCallReachesTheDeviceWithItsNameAndArguments()
        {
            NativeApi.Instance.Startup();
            Assert.Equal("Call", Last("ReadySdk").Kind);

            NativeApi.UnityLaunchOver();
            NativeApi.GetChannel();
            NativeApi.GetOpenInstallChannel();
            NativeApi.GetSystemVersion();
            NativeApi.AliSign("key");
            NativeApi.OpenShare("https://share", 2);
            NativeApi.ShowAd(3);
            NativeApi.Instance.PreloadAd(4);
            NativeApi.SwitchAdSegment("channelRiskB");
            NativeApi.SetAdUser("user7");
            NativeApi.CheckAlreadyInstallApp("com.other");
            NativeApi.Logout();
            // InstallGame is given two nulls here and must still reach InstallApk with no
            // arguments.
            NativeApi.Instance.InstallGame(null, null);

            // Only GetOpenInstallChannel is checked to be a static call; the others are checked by
            // name and arguments.
            Assert.Equal("CallStatic", Last("GetOpenInstallChannel").Kind);
            foreach (var name in new[] { "UnityLaunchOver", "getChannel", "getAndroidVersion", "WeChatLogout", "InstallApk" })
            {
                Assert.Empty(Last(name).Args);
            }
            Assert.Equal(new object[] { "key" }, Last("SignText").Args);
            Assert.Equal(new object[] { "https://share", 2 }, Last("UnityOpenShare").Args);
            Assert.Equal(new object[] { 3 }, Last("ShowAd").Args);
            Assert.Equal(new object[] { 4 }, Last("PreloadAd").Args);
            Assert.Equal(new object[] { "channelRiskB" }, Last("SwitchAdSegment").Args);
            Assert.Equal(new object[] { "user7" }, Last("SetAdUser").Args);
            Assert.Equal(new object[] { "com.other" }, Last("checkAlreadyInstallApp").Args);
        }

        [Fact]
        public void ProxyAnswersReachTheirCallbacks()
        {
            var results = new List<string>();
            // Each callback goes to the device wrapped in a proxy as the first argument; invoking
            // onResponse on that proxy delivers the answer.
            NativeApi.ShowPrivacy(msg => results.Add("privacy " + msg));
            NativeApi.WeChatAuth((code, msg) => results.Add("auth " + code + " " + msg));

            ((AndroidJavaProxy)Last("ShowPrivacy").Args[0]).Invoke("onResponse", new object[] { "agreed" });
            ((AndroidJavaProxy)Last("WeChatAuth").Args[0]).Invoke("onResponse", new object[] { 0, "token" });

            Assert.Equal(new[] { "privacy agreed", "auth 0 token" }, results);
        }

        [Fact]
        public void NativeMessagesReachLoginDownloadAndVideoCallbacks()
        {
            NativeApi.Instance.Startup();
            var results = new List<string>();
            NativeApi.WeChatLogin((code, msg) => results.Add("login " + code + " " + msg));
            // A cancel message reaches the WeChat callback as code 1 and a success message reaches
            // the Alipay callback as code 0, each with the message text.
            AndroidHost.UnitySendMessage("NativeApi", "LoginCancelCallback", "back");
            NativeApi.AlipayLogin((code, msg) => results.Add("alipay " + code + " " + msg));
            AndroidHost.UnitySendMessage("NativeApi", "LoginSucceedCallback", "abc");

            NativeApi.StartDownloadGame("https://apk", () => results.Add("done"), () => results.Add("failed"),
                p => results.Add("progress " + p), s => results.Add("speed " + s), "game.apk");
            Assert.Equal(new object[] { "https://apk", "game.apk" }, Last("DownloadGame").Args);
            AndroidHost.UnitySendMessage("NativeApi", "DownloadGameProgressValueChangeCallback", "40");
            AndroidHost.UnitySendMessage("NativeApi", "DownloadGameProgressSpeedChangeCallback", "512");
            // Progress and speed texts reach their callbacks unchanged, and a DownloadGameCallback
            // of "0" ends in the done callback, not the failed one.
            AndroidHost.UnitySendMessage("NativeApi", "DownloadGameCallback", "0");

            Action<int, int, string> onVideo = (kind, code, msg) => results.Add("video " + kind + " " + code + " " + msg);
            NativeApi.OnVideoResponse += onVideo;
            // The text "1closed" arrives as code 1 and message "closed", with kind 2 taken from
            // outside the text; the handler is removed straight after so it outlives only this
            // message.
            AndroidHost.UnitySendMessage("NativeApi", "OnFullVideoResp", "1closed");
            NativeApi.OnVideoResponse -= onVideo;

            Assert.Equal(new[] { "login 1 back", "alipay 0 abc", "progress 40", "speed 512", "done", "video 2 1 closed" }, results);
        }
    }
}
