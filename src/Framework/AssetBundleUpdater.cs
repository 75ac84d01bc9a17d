using System.Collections;
using System.IO;
using ImmortalSword;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Knows the resource version: the shipped one once it is ready, then the server's once the
/// update check has asked the update server for it.
/// </summary>
public class AssetBundleUpdater : MonoBehaviour
{
    private const string ResVersionFile = "res_version.bytes";

    private bool _ready;

    public bool IsReady()
    {
        return _ready;
    }

    private void Start()
    {
        var version = GameUtility.SafeReadAllText(Path.Combine(Application.streamingAssetsPath, ResVersionFile));
        Game.ResVersion = version?.Trim();
        _ready = true;
    }

    public void StartCheckUpdate()
    {
        StartCoroutine(CheckUpdate());
    }

    private IEnumerator CheckUpdate()
    {
        var url = ClientSetting.Instance.GetStringValue("UpdateUrl") + "?app_version=" + Application.version;
        using (var request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.LogError("Check update failed: " + request.error);
                yield break;
            }

            Game.ResVersion = request.downloadHandler.text.Trim();
            Debug.Log("Resource version: " + Game.ResVersion);
        }
    }
}
