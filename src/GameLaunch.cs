/*
 * Boots the game from a scene object. Awake fixes the frame rate and the UI design size. The Start
 * coroutine then runs the startup steps in sequence, and each yield holds back the next step. It
 * prepares the bundle manager, creates an updater and waits for it, then spawns the game prefab
 * and sets up debug output and version bookkeeping. Last, it loads the Lua bundle, initializes
 * Lua, and starts the update check and the native layer. The updater field is set by
 * InitBundleUpdater and read later in Start.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;
using System.IO;
using ImmortalSword;
using ImmortalSword.LuaApi;

[XLua.Hotfix]
[XLua.LuaCallCSharp]
public class GameLaunch : MonoBehaviour
{
    public GameObject _gamePrefab;
    public GameObject _reporterPrefab;

    AssetBundleUpdater _updater;

    void Awake()
    {
        Application.targetFrameRate = 60;
        // UI is laid out against a 720 by 1280 design size and scaled to the real screen from it.
        GRoot.inst.SetContentScaleFactor(720, 1280);
    }

    IEnumerator Start()
    {
        LoggerHelper.Instance.Startup();
        FairyGUI.FontManager.RegisterFont(FairyGUI.FontManager.GetFont("FZCuHeiSong"), "FZCuHeiSongS-B-GB");
        FairyGUI.FontManager.RegisterFont(FairyGUI.FontManager.GetFont("ZhiZunShuFaTi"), "SSZhiZunShuFaTi");
        ComponentExts.RegisterExts();

        // Order matters: bundle manager, then updater, then game prefab and Lua, each waiting for
        // selmetix before.
        yield return AssetBundles.AssetBundleManager.Instance.Initialize_login();

        yield return InitBundleUpdater();


        LuaUtils.SendLaunchEvent(800002);
        Instantiate(_gamePrefab);
        InitDebug();
        InitAppVersion();

        string assetBundleName = XLuaManager.Instance.AssetbundleName;
        // The Lua bundle is flagged resident before its load starts, and Lua is initialized only
        // after the load has finished.
        AssetBundles.AssetBundleManager.Instance.SetAssetBundleResident(assetBundleName, true);
        AssetBundles.BaseAssetBundleAsyncLoader abloader = AssetBundles.AssetBundleManager.Instance.LoadAssetBundleAsync(assetBundleName);
        yield return abloader;
        abloader.Dispose();
        
        XLuaManager.Instance.OnInit();

        if (_updater != null) {
            _updater.StartCheckUpdate();
        }

        Native.NativeApi.Instance.Startup();
    }

    void InitDebug()
    {
        // Debug builds get the reporter object; other builds switch off Unity logging entirely.
        if (LuaMacro.Debug) 
        {
            Instantiate(_reporterPrefab);
        }
        else
        {
            Debug.unityLogger.logEnabled = false;
        }
    }

    static void InitAppVersion()
    {
        string appVersion = Application.version;
        Game.AppVersion = appVersion;
        int newBuildId = ClientSetting.Instance.GetIntValue("BuildId");

        // A fresh install reads the default 0, so with BuildId 12 the downloaded bundle folder is
        // deleted if present and 12 is stored; later launches with 12 skip this.
        if (PlayerPrefs.GetInt("InstallId", 0) != newBuildId)
        {
            PlayerPrefs.SetInt("InstallId", newBuildId);

            string bundleDir = Path.Combine(Application.persistentDataPath, "AssetBundles");
            if (Directory.Exists(bundleDir))
            {
                // 删除已经下载过的资源
                GameUtility.DeleteDirectory(bundleDir);
            }
        }

        string appVersionFilePath = AssetBundles.AssetBundleUtility.GetPersistentDataPath("app_version.bytes");
        string lastAppVersion = GameUtility.SafeReadAllText(appVersionFilePath);
        // Clears only when an earlier version was recorded and is below the current one, compared
        // part by part as numbers (by ordinal character comparison when either is not a dotted
        // number). A missing or empty file clears nothing.
        System.Version lastVersion, currentVersion;
        // Example: last "1.2.9" and current "1.2.10" parse as versions, and 9 < 10 clears the
        // data, whereas an ordinal text compare would rank "1.2.9" higher.
        if (!string.IsNullOrEmpty(lastAppVersion) && (System.Version.TryParse(lastAppVersion, out lastVersion) && System.Version.TryParse(appVersion, out currentVersion)
            ? lastVersion < currentVersion : string.CompareOrdinal(lastAppVersion, appVersion) < 0))
        {
            GameUtility.SafeDeleteDir(AssetBundles.AssetBundleUtility.GetPersistentDataPath(null));
        }
        // The current version is always written back, so the next launch compares against it.
        GameUtility.SafeWriteAllText(appVersionFilePath, appVersion);
        
    }

    IEnumerator InitBundleUpdater()
    {
        var go = new GameObject("AssetBundleUpdater");
        _updater = go.AddComponent<AssetBundleUpdater>();
        // WaitUntil polls IsReady once per frame until it returns true.
        yield return new WaitUntil(_updater.IsReady);
    }
}
