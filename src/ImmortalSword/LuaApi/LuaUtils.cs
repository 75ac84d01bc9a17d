using System.IO;
using System.Collections;
using System.Text.RegularExpressions;

using UnityEngine;
using FairyGUI;
using XLua;

using ZXing;
using ZXing.QrCode;

using Native;
using ImmortalSword.Common;
using TweenTime = SelmeTix.Time;


namespace ImmortalSword.LuaApi
{
    [LuaCallCSharp(GenFlag.No)]
    public static class LuaUtils
    {
        private static Md5Encoding _md5;

        public static string AppVersion => Game.AppVersion;
        public static string ResVersion => Game.ResVersion;

        private static Md5Encoding Md5 => _md5 ?? (_md5 = new Md5Encoding(2048));
        private static int _requestorId = 2048;


        public static string Md5Encrypt16(string content)
        {
            return Md5.EncryptBase16(content);
        }


        private static Color32[] Encode(string textForEncoding, int width, int height)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions
                {
                    Height = height,
                    Width = width
                }
            };
            return writer.Write(textForEncoding);
        }


        public static Sprite CreatQRCode(string url, int width, int height)
        {
            var color = Encode(url, width, height);
            var texture = new Texture2D(width, height);
            texture.SetPixels32(color);
            texture.Apply();

            var rect = new Rect(0, 0, texture.width, texture.height);
            return Sprite.Create(texture, rect, new Vector2(0, 0));
        }


        public static void SaveShareImage(GComponent comp)
        {
            TweenTime.Timer.SetCoroutine(RuntimeSaveShareImage(comp));
        }


        private static IEnumerator RuntimeSaveShareImage(GComponent comp)
        {
            var graph = comp.displayObject;
            graph.EnterPaintingMode(_requestorId);
            yield return null;

            var nativeTexture = (RenderTexture)graph.paintingGraphics.texture.nativeTexture;
            graph.LeavePaintingMode(_requestorId);

            // Each save takes the next flag bit; past the top bit it starts again at 2048.
            _requestorId = _requestorId == int.MinValue ? 2048 : _requestorId * 2;
            var active = RenderTexture.active;
            RenderTexture.active = nativeTexture;

            var texture = new Texture2D(nativeTexture.width, nativeTexture.height, TextureFormat.RGBA32, false);
            texture.ReadPixels(new Rect(0, 0, nativeTexture.width, nativeTexture.height), 0, 0);
            RenderTexture.active = active;
            var bytes = texture.EncodeToPNG();
            Object.Destroy(texture);

            var dir = Application.persistentDataPath; // /Android/data/<package name>/files
            // On an Android device the image goes to the gallery's folder; elsewhere it stays in the app's.
#if UNITY_ANDROID && !UNITY_EDITOR
            dir = "/storage/emulated/0/DCIM/bigSword";
#endif

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            var filePath = string.Format("{0}/{1}.png", dir, "Share");
            Debug.Log("Save Share Image Complete ------ FilePath = " + filePath);
            File.WriteAllBytes(filePath, bytes);

            NativeApi.RefreshShareToPicture(filePath);
        }


        public static void SendLaunchEvent(int eventId)
        {
            var content = string.Format("?param={{\"MsgID\":11,\"UserID\":0,\"TokenID\":0,\"EventID\":{0}}}", eventId);
            C_UnityWebRequest.Instance.Get(LuaMacro.ServerUrl + content, null);
        }

        public static bool VerifyIdentifyNumber(string number)
        {
           var pattern1 = @"(^[1-9]\d{5}(18|19|([23]\d))\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\d{3}[0-9Xx]$)";
           var pattern2 = @"(^[1-9]\d{5}\d{2}((0[1-9])|(10|11|12))(([0-2][1-9])|10|20|30|31)\d{2}[0-9Xx]$)";
           var valid = Regex.IsMatch(number, pattern1) || Regex.IsMatch(number, pattern2);
           return valid;
        }

        public static bool VerifyNameString(string name)
        {
            var pattern = @"^[\u4e00-\u9fa5]{2,15}$";
            return Regex.IsMatch(name, pattern);
        }
    }
}
