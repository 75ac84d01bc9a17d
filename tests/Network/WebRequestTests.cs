/*
 * Runs C_UnityWebRequest from Lua against a local HTTP server whose routes each test sets, then
 * waits for Lua globals that the callbacks fill. The tests cover encrypted posts and their retry
 * limits, plain, Lua and signed gets, and the packing and reading of protobuf headers. They also
 * cover file, texture, bundle, audio and PUT transfers, real-name requests with their headers and
 * retries, and the launch event. Zip and Wav build the bundle and audio bodies the server returns,
 * and Frame prefixes a reply with its length.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Example;
using GameServer;
using ImmortalSword.Common;
using ImmortalSword.LuaApi;
using SelmeTix.Unity;
using Tests.XLua;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests.Network
{
    public class WebRequestTests : LuaWorld
    {
        private const string Root = "http://127.0.0.1:47321";
        /// <summary>
        /// The server lives as long as the test instance; Dispose shuts it before the base Lua
        /// world goes.
        /// </summary>
        private readonly LocalServer _server = new LocalServer(Root + "/");

        public override void Dispose()
        {
            _server.Dispose();
            base.Dispose();
        }

        private static void Wait(Func<bool> done)
        {
            // Each wait fails the test if the condition does not hold within the 3000 budget given
            // to RunUntil.
            Assert.True(Scenes.RunUntil(done, 3000));
        }

        [Fact]
        public void LuaToPostEncryptsAndHandsLuaTheDecryptedReplyOrTheError()
        {
            // The /login route decrypts the body, prefixes "welcome " and encrypts the reply, so
            // Lua reads "welcome player1" only if the post was encrypted and the reply decrypted;
            // Decrypt gets a copy, leaving the recorded body as sent for the last check.
            _server.Answer("/login", r => new LocalServer.Reply
            {
                Body = new NetworkEncrypt().Encrypt("welcome " + new NetworkEncrypt().Decrypt((byte[])r.Body.Clone()))
            });
            _server.Answer("/down", 502, new byte[0]);

            DoLua(@"replies = {}
                local web = CS.C_UnityWebRequest.Instance
                web:LuaToPost('" + Root + @"/login', 'player1', function(err, text) replies.ok = tostring(err) .. ' ' .. text end)
                web:LuaToPost('" + Root + @"/down', 'player1', function(err, text) replies.down = tostring(err) .. ' ' .. text end)");
            // Both callbacks must have run: err prints "false" on success and "true" on the 502,
            // where the text is the status line.
            Wait(() => Lua<string>("replies.ok") != null && Lua<string>("replies.down") != null);

            Assert.Equal("false welcome player1", Lua<string>("replies.ok"));
            Assert.Equal("true HTTP/1.1 502 Bad Gateway", Lua<string>("replies.down"));
            Assert.NotEqual(Encoding.UTF8.GetBytes("player1"), _server.Requests.First(r => r.Path == "/login").Body);
        }

        [Fact]
        public void AFailedPostOpensTheWaitingWindowAndTriesAgain()
        {
            int calls = 0;
            // The first request gets 500 and later ones 200, so one retry succeeds; two requests
            // and the WaitingWind entry in UIManager.opened show the failure opened the waiting
            // window before retrying.
            _server.Answer("/save", r => new LocalServer.Reply { Status = ++calls == 1 ? 500 : 200, Body = Encoding.UTF8.GetBytes("saved") });
            DoLua("CS.C_UnityWebRequest.Instance:Post('" + Root + "/save', 'ab', function(uwr) saved = uwr.downloadHandler.text end)");
            Wait(() => Lua<string>("saved") != null);

            Assert.Equal("saved", Lua<string>("saved"));
            Assert.Equal(2, _server.Requests.Count(r => r.Path == "/save"));
            Assert.Equal(2, Lua<int>("UIManager.opened.WaitingWind.layer"));
        }

        [Fact]
        public void APostThatKeepsFailingHandsLuaTheErrorAfterItsLastTry()
        {
            _server.Answer("/broken", 500, new byte[0]);
            DoLua("CS.C_UnityWebRequest.Instance:LuaToPost('" + Root + "/broken', 'ab', function(err, text) broken = tostring(err) .. ' ' .. text end)");
            Wait(() => Lua<string>("broken") != null);

            Assert.Equal("true HTTP/1.1 500 Internal Server Error", Lua<string>("broken"));
            // With the route always failing, LuaToPost stops after three requests and hands Lua
            // the error flag with the status line.
            Assert.Equal(3, _server.Requests.Count(r => r.Path == "/broken"));
        }

        [Fact]
        public void GetsHandTheirCallbacksTheReply()
        {
            _server.Answer("/notice", 200, Encoding.UTF8.GetBytes("maintenance at 5"));
            DoLua(@"notice = {}
                local web = CS.C_UnityWebRequest.Instance
                web:LuaToGet('" + Root + @"/notice', function(uwr) notice.lua = uwr.downloadHandler.text end)
                web:SafeGet('" + Root + @"/notice', 'key', function(err, text) notice.safe = text end)");
            // The wait needs all three texts; SafeGet's key must reach the device's SignText, and
            // some request must carry a sign-token header.
            DoLua("CS.C_UnityWebRequest.Instance:Get('" + Root + "/notice', function(uwr) notice.plain = uwr.downloadHandler.text end)");
            Wait(() => Lua<string>("notice.plain") != null && Lua<string>("notice.lua") != null && Lua<string>("notice.safe") != null);

            Assert.Equal("maintenance at 5", Lua<string>("notice.plain"));
            Assert.Equal("maintenance at 5", Lua<string>("notice.lua"));
            Assert.Equal("maintenance at 5", Lua<string>("notice.safe"));
            Assert.Contains(_server.Requests, r => r.Headers.ContainsKey("sign-token"));
            Assert.Contains(AndroidJavaObject.Calls, c => c.Name == "SignText" && (string)c.Args[0] == "key");
        }

        [Fact]
        public void ProtoBufPostCarriesTheHeaderAndRepliesAreReadBack()
        {
            // The route echoes the request body behind a length prefix, the framing GetProtoToLua
            // reads back.
            _server.Answer("/proto", r => new LocalServer.Reply { Body = Frame(r.Body) });
            DoLua(@"proto = {}
                local web = CS.C_UnityWebRequest.Instance
                proto.body = web:GetAllPostInfo(0x01020304, 77, 5, 6, '\9\8')
                web:LuaProtoBufPost('" + Root + @"/proto', proto.body, function(uwr)
                    local reply = web:GetProtoToLua(uwr.downloadHandler.data)
                    proto.msgId, proto.payload = reply.msgId, reply.proByte
                    -- Byte arrays are Lua strings both ways, also to the method first given a literal.
                    proto.read = #proto.body .. ' ' .. string.byte(reply.proByte) .. ' ' .. #web:GetAllPostInfo(0, 0, 0, 0, reply.proByte)
                end)");
            Wait(() => Lua<object>("proto.msgId") != null);

            // Eighteen header bytes precede the two-byte payload, 20 in all, the first number
            // proto.read reports; packing the echoed payload again with zero fields gives 20
            // again.
            var body = new byte[] { 4, 3, 2, 1, 77, 0, 0, 0, 0, 0, 5, 0, 0, 0, 6, 0, 0, 0, 9, 8 };
            Assert.Equal(body, Lua<byte[]>("proto.body"));
            Assert.Equal(body, _server.Requests.Last().Body);
            Assert.Equal(77, Lua<int>("proto.msgId"));
            Assert.Equal(new byte[] { 9, 8 }, Lua<byte[]>("proto.payload"));
            Assert.Equal("20 9 20", Lua<string>("proto.read"));

            // The header starts with its own size, 20; GetWSProtoToLua is given it behind the
            // Frame prefix and the tuple pins each field it reads.
            var header = new byte[] { 20, 0, 0, 0, 12, 0, 0, 0, 3, 4, 1, 0, 0, 0, 2, 0, 0, 0, 7, 7 };
            var ws = C_UnityWebRequest.Instance.GetWSProtoToLua(Frame(header));
            Assert.Equal((20, 12, (ushort)3, (ushort)4, 1, 2), (ws.nMessageSize, ws.msgId, ws.uAssistantID, ws.uHandleCode, ws.dwParam, ws.uCheck));
            Assert.Equal(new byte[] { 7, 7 }, ws.proByte);
        }

        /// <summary>
        /// A reply as the server frames it: the length, then the bytes.
        /// </summary>
        private static byte[] Frame(byte[] data)
        {
            return BitConverter.GetBytes(data.Length).Concat(data).ToArray();
        }

        [Fact]
        public void DownloadsAndUploadsHandBackWhatTheServerSent()
        {
            // A small PNG whose size the test expects as 3 by 2.
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAYAAACddGYaAAAAEUlEQVR4nGNgYPj/nwEKMBgAJ/sB/6FHmT0AAAAASUVORK5CYII=");
            _server.Answer("/apk", 200, Encoding.UTF8.GetBytes("apk bytes"));
            _server.Answer("/avatar.png", 200, png);
            _server.Answer("/ui", 200, Zip("notice.txt", "hello"));
            _server.Answer("/voice.wav", 200, Wav(8000, 800));
            // Only PUT gets 200 and anything else 405, so got.uploaded is true only if UploadByPut
            // used PUT.
            _server.Answer("/upload", r => new LocalServer.Reply { Status = r.Method == "PUT" ? 200 : 405 });

            // Forward slashes let the path sit in a single-quoted Lua string without escapes.
            var file = Path.Combine(RunFolder, "downloads", "game.apk").Replace('\\', '/');
            DoLua(@"got = {}
                local web = CS.C_UnityWebRequest.Instance
                web:DownloadFile('" + Root + @"/apk', '" + file + @"', function(uwr) got.file = uwr.responseCode end)
                web:GetTexture('" + Root + @"/avatar.png', function(t) got.texture = t end)
                web:GetAssetBundle('" + Root + @"/ui', function(b) got.bundle = b end)
                web:GetAudioClip('" + Root + @"/voice.wav', function(c) got.clip = c end)
                web:UploadByPut('" + Root + @"/upload', 'x', function(ok) got.uploaded = ok end)");
            Wait(() => Lua<object>("got.file") != null && Lua<object>("got.texture") != null && Lua<object>("got.bundle") != null
                && Lua<object>("got.clip") != null && Lua<object>("got.uploaded") != null);
            var texture = Lua<Texture2D>("got.texture");
            var bundle = Lua<AssetBundle>("got.bundle");
            var clip = Lua<AudioClip>("got.clip");
            var uploaded = Lua<bool>("got.uploaded");

            Assert.Equal("apk bytes", File.ReadAllText(file));
            Assert.Equal((3, 2), (texture.width, texture.height));
            Assert.Equal("hello", bundle.LoadAsset<TextAsset>("notice.txt").text);
            // 800 samples at 8000 Hz last 0.1 s, compared to three decimal places.
            Assert.Equal(0.1f, clip.length, 3);
            Assert.True(uploaded);
        }

        /// <summary>
        /// leaveOpen keeps the stream usable for ToArray after the archive closes, and the inner
        /// writer is disposed first so the entry is flushed.
        /// </summary>
        private static byte[] Zip(string name, string text)
        {
            var stream = new MemoryStream();
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(text);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Mono 16-bit PCM of silent samples: the RIFF size of 36 plus data covers everything after
        /// it, with rate*2 bytes per second, block align 2 and samples*2 zero data bytes.
        /// </summary>
        private static byte[] Wav(int rate, int samples)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + samples * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(samples * 2);
            w.Write(new byte[samples * 2]);
            return stream.ToArray();
        }

        [Fact]
        public void RealNameRequestsSendTheirHeadersAndHandBackTheReply()
        {
            // The reply echoes the query, so each text shows which request it answers.
            _server.Answer("/realname", r => new LocalServer.Reply { Body = Encoding.UTF8.GetBytes("verified " + r.Query) });
            DoLua(@"realName = {}
                local web = CS.C_UnityWebRequest.Instance
                web:RequestRealName('?id=7', function(text) realName.callback = text end)
                realName.result = web:RequestRealName('?id=8')");
            // Without a callback RequestRealName returns a YieldResult whose keepWaiting turns
            // false once Value holds the reply.
            Wait(() => Lua<string>("realName.callback") != null && !Lua<YieldResult<string>>("realName.result").keepWaiting);

            Assert.Equal("verified ?id=7", Lua<string>("realName.callback"));
            Assert.Equal("verified ?id=8", Lua<YieldResult<string>>("realName.result").Value);
            // Every recorded request must carry the GameID and Key headers.
            Assert.All(_server.Requests, r => Assert.True(r.Headers.ContainsKey("GameID") && r.Headers.ContainsKey("Key")));
        }

        [Fact]
        public void ARealNameRequestThatKeepsFailingCallsBackWithNull()
        {
            _server.Answer("/realname", 500, new byte[0]);
            DoLua("CS.C_UnityWebRequest.Instance:RequestRealName('?id=7', function(text) realNameDone, realNameText = true, text end)");
            // The flag is set in the same callback as the text, so the wait ends only after the
            // third failed request hands back null.
            Wait(() => Lua<bool>("realNameDone"));

            Assert.Null(Lua<string>("realNameText"));
            Assert.Equal(3, _server.Requests.Count(r => r.Path == "/realname"));
        }

        [Fact]
        public void LaunchEventIsSentWithItsEventId()
        {
            // The event id must appear as a JSON field in the /game query.
            LuaUtils.SendLaunchEvent(800123);
            Wait(() => _server.Requests.Any(r => r.Path == "/game"));

            Assert.Contains("\"EventID\":800123", _server.Requests.Last(r => r.Path == "/game").Query);
        }
    }
}
