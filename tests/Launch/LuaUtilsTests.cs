/*
 * Exercises LuaUtils helpers exposed to Lua. It checks an MD5 hex digest of UTF-8 text and a QR
 * code sprite that ZXing must decode back to its URL. It also checks identity-number and name
 * validation, and saving a FairyGUI component as a PNG followed by an Android scanFile call on
 * that path.
 */
using System.IO;
using System.Linq;
using FairyGUI;
using ImmortalSword.LuaApi;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Tests.Launch
{
    public class LuaUtilsTests : World
    {
        [Fact]
        public void Md5Encrypt16GivesTheHexDigestOfTheUtf8Bytes()
        {
            Assert.Equal("089b4943ea034acfa445d050c7913e55", LuaUtils.Md5Encrypt16("中文测试"));
        }

        [Fact]
        public void QrCodeSpriteHasTheAskedSizeAndDecodesBackToTheUrl()
        {
            const string url = "https://example.com/invite?code=42";
            var sprite = LuaUtils.CreatQRCode(url, 256, 256);

            var texture = sprite.texture;
            Assert.Equal(256, texture.width);
            Assert.Equal(256, texture.height);
            var pixels = texture.GetPixels32();
            // GetPixels32 gives RGBA; dropping alpha yields the three-bytes-per-pixel RGB24 layout
            // the luminance source is told to expect, 256 by 256 pixels.
            var rgb = pixels.SelectMany(p => new[] { p.r, p.g, p.b }).ToArray();
            var source = new RGBLuminanceSource(rgb, 256, 256, RGBLuminanceSource.BitmapFormat.RGB24);
            var result = new MultiFormatReader().decode(new BinaryBitmap(new HybridBinarizer(source)));
            Assert.Equal(url, result.Text);
        }

        [Fact]
        public void IdentityNumbersAndNamesAreVerified()
        {
            // Both an 18-character and a 15-character number pass; the rejected 18-character one
            // differs from the first in a single digit, and a five-digit string fails on length
            // alone.
            Assert.True(LuaUtils.VerifyIdentifyNumber("11010519491231002X"));
            Assert.True(LuaUtils.VerifyIdentifyNumber("110105491231002"));
            Assert.False(LuaUtils.VerifyIdentifyNumber("11010519491331002X"));
            Assert.False(LuaUtils.VerifyIdentifyNumber("12345"));

            // A two-character Chinese name passes, while a single character or Latin letters fail.
            Assert.True(LuaUtils.VerifyNameString("张三"));
            Assert.False(LuaUtils.VerifyNameString("张"));
            Assert.False(LuaUtils.VerifyNameString("Tom"));
        }

        [Fact]
        public void SaveShareImageWritesAPngAndAsksTheDeviceToIndexIt()
        {
            var path = Application.persistentDataPath + "/Share.png";
            var comp = new GComponent();
            comp.SetSize(64, 32);

            LuaUtils.SaveShareImage(comp);
            // Two frames pass before the file is read; the check then compares its first four
            // bytes with the PNG signature.
            Host.Frames(2);

            var png = File.ReadAllBytes(path);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
            Assert.Contains(AndroidJavaObject.Calls, c => c.Name == "scanFile" && (string)c.Args[0] == path);
        }
    }
}
