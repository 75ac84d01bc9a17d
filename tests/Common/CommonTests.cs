/*
 * Checks four shared helpers from the outside. NetworkEncrypt must give fixed bytes and round-trip
 * through Decrypt. LargeNumber must render plain, thousand and million values. ScrollNumber must
 * tween a TextMesh across frames, and IPv6SupportMidleware must report the address family.
 */
using System.Net.Sockets;
using System.Text;
using ImmortalSword.Common;
using UnityEngine;
using Xunit;

namespace Tests.Common
{
    public class CommonTests : World
    {
        [Fact]
        public void NetworkEncryptRoundTripsAndIsStable()
        {
            // Each call uses a fresh NetworkEncrypt, so the expected bytes pin what a new instance
            // produces: five bytes for the five ASCII characters.
            var bytes = new NetworkEncrypt().Encrypt("Hello");
            Assert.Equal(new byte[] { 105, 219, 138, 242, 233 }, bytes);

            // A long multi-byte string must come back whole through separate encryptor and
            // decryptor instances, and its output must differ from the plain UTF-8 bytes.
            var text = new string('剑', 400) + "end";
            var encrypted = new NetworkEncrypt().Encrypt(text);
            Assert.NotEqual(Encoding.UTF8.GetBytes(text), encrypted);
            Assert.Equal(text, new NetworkEncrypt().Decrypt(encrypted));
        }

        [Fact]
        public void LargeNumberFormatsUnitsKAndM()
        {
            Assert.Equal("999", LargeNumber.Dispose(999));
            Assert.Equal("1.50K", LargeNumber.Dispose(1500));
            Assert.Equal("2.50M", LargeNumber.Dispose(2500000));
        }

        [Fact]
        public void ScrollNumberRollsItsTextToTheNewValue()
        {
            var go = new GameObject("Score");
            var scroll = go.AddComponent<ScrollNumber>();
            var text = go.GetComponent<TextMesh>();
            scroll.SetValue(10);
            Assert.Equal("10", text.text);

            // Fifteen frames in, the text must lie strictly between 10 and 20; sixty frames later
            // it must read 20.
            scroll.TweenTo(20);
            Host.Frames(15);
            var middle = int.Parse(text.text);
            Assert.InRange(middle, 11, 19);

            Host.Frames(60);
            Assert.Equal("20", text.text);
        }

        [Fact]
        public void IpTypeFollowsTheAddressFamily()
        {
            IPv6SupportMidleware.getIPType("127.0.0.1", "80", out var v4);
            IPv6SupportMidleware.getIPType("::1", "80", out var v6);

            Assert.Equal(AddressFamily.InterNetwork, v4);
            Assert.Equal(AddressFamily.InterNetworkV6, v6);
        }
    }
}
