using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Native
{
    [XLua.Hotfix(XLua.HotfixFlag.Stateless)]
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class NativeApi : MonoSingleton<NativeApi>
    {

        static Action<int, string> _loginCallback;

        static Action onActionSucceed, onActionFailed;
        static Action<int> onActionProgressValueChange, onActionProgressSpeedChange;

        public static void InitSdk()
        {
            Android.CallActivity("ReadySdk");
        }

        public static void UnityLaunchOver()        
        {
            Android.CallActivity("UnityLaunchOver");
        }

        public static int GetChannel()
        {
            string str = Android.CallActivity<string>("getChannel");
            int outValue;
            int.TryParse(str, out outValue);
            return outValue;
        }



        public static int GetOpenInstallChannel()
        {
            return Android.CallStatic<int>("GetOpenInstallChannel");
        }

        public static int GetSystemVersion()
        {
            return Android.CallActivity<int>("getAndroidVersion");
        }

        public static string AliSign(string text)
        {
            return Android.CallActivity<string>("SignText", text);
        }

        public static void ShowPrivacy(Action<string> callback)
        {
            Android.CallActivity("ShowPrivacy", new AndroidResponse(callback));
        }

        public static void ShowUserAgree(Action<string> callback)
        {
            Android.CallActivity("ShowUserAgree", new AndroidResponse(callback));
        }

        public static bool IsAppInstalled(int type)
        {
            return true;
        }

        public static void WeChatAuth(Action<int, string> callback)
        {
            Android.CallActivity("WeChatAuth", new AndroidResponse(callback));
        }

        public static void WeChatLogin(Action<int, string> callback)
        {
            _loginCallback = callback;
            Android.CallActivity("WeChatLogin", new AndroidResponse(callback));
        }

        public static void AlipayLogin(Action<int, string> callback)
        {
            _loginCallback = callback;
            Android.CallActivity("AlipayLogin", new AndroidResponse(callback));
        }

        public static void NativeLogin(Action<int, string> callback)
        {
        }

        private void LoginSucceedCallback(string code)
        {
            _loginCallback?.Invoke(0, code);
            _loginCallback = null;
        }

        private void LoginFailedCallback(string message)
        {
            _loginCallback?.Invoke(2, message);
            _loginCallback = null;
        }

        private void LoginCancelCallback(string message)
        {
            _loginCallback?.Invoke(1, message);
            _loginCallback = null;
        }

        public static void Logout()
        {
            Android.CallActivity("WeChatLogout");
        }

        public static string PackageName
        {
            get
            {
                return Application.identifier;
            }
        }

        protected override void Init()
        {
            InitSdk();
        }

        public static void StartDownloadGame(string url,
            Action succeed = null,
            Action fail = null,
            Action<int> progress = null,
            Action<int> speed = null,
            string saveName = null)
        {
            onActionSucceed = succeed;
            onActionFailed = fail;
            onActionProgressValueChange = progress;
            onActionProgressSpeedChange = speed;
            DownloadGame(url, saveName);
        }

        public void OnDownloadGameProgressValueChange(int progress)
        {
            OnActionProgressValueChange(progress);
        }

        public void OnDownloadGameProgressSpeedChange(int progress)
        {
            OnActionProgressSpeedChange(progress);
        }

        public void OnDownloadGameFinished(bool succeed)
        {
            OnActionFinished(succeed);
        }

        public static void DownloadGame(params object[] args)
        {
            string url = args[0] as string;
            string saveName = args[1] as string;
            Android.CallActivity("DownloadGame", url, saveName);
        }

        public static void OpenStore(string url)
        {
        }

        public void InstallGame(Action succeed, Action fail)
        {
            onActionSucceed = succeed;
            onActionFailed = fail;
            Install();
        }

        public void Install()
        {
            Android.CallActivity("InstallApk");
        }

        public void OnInstallGameFinished(bool succeed)
        {
            OnActionFinished(succeed);
        }

        public static void OpenShare(string url, int type)
        {
            Android.CallActivity("UnityOpenShare", url, type);
        }

        public static void RefreshShareToPicture(string path)
        {
            Android.CallActivity("scanFile", path);
        }

        #region ad

        /// <summary>
        /// 切换广告渠道 android
        /// </summary>
        /// <param name="segment">channelRiskB,channelFlowB,channelRetainB</param>
        public static void SwitchAdSegment(string segment)
        {
#if UNITY_IOS
#else
            Android.CallActivity("SwitchAdSegment", segment);
#endif
        }

        /// <summary>
        /// 显示广告
        /// </summary>
        public static void ShowAd(int type)
        {
            Android.CallActivity("ShowAd", type);
        }

        /// <summary>
        /// 预加载广告
        /// </summary>
        public void PreloadAd(int type)
        {
            Android.CallActivity("PreloadAd", type);
        }

        /// <summary>
        /// 设置角色信息 call a lot
        /// </summary>
        public static void SetAdUser(string userId)
        {
            Android.CallActivity("SetAdUser", userId);
        }

        /// <summary>
        /// 判断是否安装某些包
        /// </summary>
        public static void CheckAlreadyInstallApp(string appString)
        {
            Android.CallActivity("checkAlreadyInstallApp", appString);
        }

        #endregion



        //回调
        private void DownloadGameCallback(string msg)
        {
            int outValue = -1;
            bool parsed = int.TryParse(msg, out outValue);
            this.OnDownloadGameFinished(parsed && outValue == 0);
        }

        private void DownloadGameProgressValueChangeCallback(string msg)
        {
            int outValue;
            int.TryParse(msg, out outValue);
            this.OnDownloadGameProgressValueChange(outValue);
        }

        private void DownloadGameProgressSpeedChangeCallback(string msg)
        {
            int outValue;
            int.TryParse(msg, out outValue);
            this.OnDownloadGameProgressSpeedChange(outValue);
        }

        private void InstallApkCallback(string msg)
        {
            int outValue = -1;
            bool parsed = int.TryParse(msg, out outValue);
            this.OnInstallGameFinished(parsed && outValue == 0);
        }

        private void OnActionProgressValueChange(int progress)
        {
            onActionProgressValueChange?.Invoke(progress);
        }

        private void OnActionProgressSpeedChange(int speed)
        {
            onActionProgressSpeedChange?.Invoke(speed);
        }


        public static void AlipayAuth(Action<int, string> callback)
        {
            Android.CallActivity("AlipayAuth", new AndroidResponse(callback));
        }

        private void OnActionFinished(bool succeed)
        {
            if (succeed)
            {
                onActionSucceed?.Invoke();
            }
            else
            {
                onActionFailed?.Invoke();
            }

            onActionSucceed = null;
            onActionFailed = null;
            onActionProgressValueChange = null;
            onActionProgressSpeedChange = null;
        }

         private void OnRewardVideoResp(string args)
        {
            if (!string.IsNullOrEmpty(args))
            {
                int respCode;
                if (!int.TryParse(args.Substring(0, 1), out respCode))
                {
                    return;
                }

                string msg = args.Substring(1);
                OnVideoResponse?.Invoke(1, respCode, msg);
            }
        }
        
        private void OnFullVideoResp(string args)
        {
            if (!string.IsNullOrEmpty(args))
            {
                int respCode;
                if (!int.TryParse(args.Substring(0, 1), out respCode))
                {
                    return;
                }

                string msg = args.Substring(1);
                OnVideoResponse?.Invoke(2, respCode, msg);
            }
        }

        private void OnInterstitialVideoResp(string args)
        {
            if (!string.IsNullOrEmpty(args))
            {
                int respCode;
                if (!int.TryParse(args.Substring(0, 1), out respCode))
                {
                    return;
                }

                string msg = args.Substring(1);
                OnVideoResponse?.Invoke(3, respCode, msg);
            }
        }

        private void OnSplashVideoResp(string args)
        {
            if (!string.IsNullOrEmpty(args))
            {
                int respCode;
                if (!int.TryParse(args.Substring(0, 1), out respCode))
                {
                    return;
                }

                string msg = args.Substring(1);
                OnVideoResponse?.Invoke(4, respCode, msg);
            }
        }

        public static event Action<int, int, string> OnVideoResponse;
    }
}
