/*
 * Runs Unity web requests as coroutines on one persistent object and passes the results to C#
 * callbacks or to Lua through xLua delegates. Each public entry point starts a coroutine. The
 * coroutine builds a UnityWebRequest, yields on SendWebRequest, checks isNetworkError and
 * isHttpError, and calls back before its using block disposes the request, so callers must read
 * the request inside the callback. LuaToPost and LuaProtoBufPost both go through _Post and its
 * retries, and LuaToPost also encrypts and decrypts through the static _encrypt that Awake
 * creates. GetAllPostInfo puts an 18-byte header before a payload, and the two GetProto methods
 * parse replies that start with an 18-byte header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Native;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using XLua;
using SocketFrame;
using SelmeTix.Unity;
using ImmortalSword.Common;

[LuaCallCSharp(GenFlag.No)]
public class C_UnityWebRequest : MonoBehaviour
{
    private static C_UnityWebRequest instance;
    /// <summary>
    /// Keeps the object across scene loads and sets ins and the static _encrypt. Because _encrypt
    /// is static, each later Awake replaces the one that all instances share, and LuaToPost needs
    /// some Awake to have run first.
    /// </summary>
    private void Awake()
    {
        DontDestroyOnLoad(this);
        ins = this;
        _encrypt = new NetworkEncrypt();
    }

    /// <summary>
    /// Creates a GameObject with this component on first use and caches the component in instance.
    /// AddComponent runs Awake at once, so ins and _encrypt are set as well.
    /// </summary>
    public static C_UnityWebRequest Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("C_UnityWebRequest");
                instance = go.AddComponent<C_UnityWebRequest>();
            }
            return instance;
        }
    }

    public static C_UnityWebRequest ins;

    /// <summary>
    /// Splits an int into four bytes, low byte first: 0x01020304 gives 04 03 02 01.
    /// </summary>
    byte[] ConvertHex(int vel)
    {
        int value = vel;
        byte code1 = (byte)(value & 0xFF);
        byte code2 = (byte)((value >> 8) & 0xFF);
        byte code3 = (byte)((value >> 16) & 0xFF);
        byte code4 = (byte)((value >> 24) & 0xFF);
        return new[] { code1, code2, code3, code4 };
    }

    private static NetworkEncrypt _encrypt;

    /// <summary>
    /// CSharpCallLua lets a Lua function be passed where this delegate is expected. error is true
    /// when data holds the request's error text instead of a reply.
    /// </summary>
    [CSharpCallLua]
    public delegate void WebResponse(bool error, string data);

    /// <summary>
    /// Encrypts the string, posts it through Post with the waiting window on, and answers rsp once
    /// _Post hands back its final result. rsp is checked for null only after the request, so the
    /// post is sent either way. On success the raw body bytes are decrypted, and on error rsp gets
    /// uwr.error.
    /// </summary>
    public void LuaToPost(string serverURL, string data, WebResponse rsp)
    {
        var uncompressData = _encrypt.Encrypt(data);
        Post(serverURL, uncompressData, (uwr) =>
        {
            if (rsp == null) return;

            var error = false;
            string respStr = null;
            if (uwr.isHttpError || uwr.isNetworkError)
            {
                error = true;
                respStr = uwr.error;
            }
            else
            {
                respStr = _encrypt.Decrypt(uwr.downloadHandler.data);
            }
            rsp(error, respStr);
        });
    }

    /// <summary>
    /// A plain GET with no retry. Lua receives the request as an object and must read it during the
    /// callback, because _Get disposes it right afterwards.
    /// </summary>
    public void LuaToGet(string url, ObjectDelegate callback)
    {
        StartCoroutine(_Get(url, (uwr) =>
        {
            if (callback != null)
            {
                callback(uwr);
            }
        }));
    }

    /// <summary>
    /// Lays out head_1 and head_2 as four bytes each, then two zero bytes, then head_3 and head_4
    /// as four bytes each, then data. The header is 4+4+2+4+4 = 18 bytes, so a 3-byte payload gives
    /// a 21-byte array.
    /// </summary>
    public byte[] GetAllPostInfo(int head_1, int head_2, int head_3, int head_4, byte[] data)
    {
        return ConvertHex(head_1).Concat(ConvertHex(head_2)).ToArray().Concat(new[] { (byte)0 }).ToArray().Concat(new[] { (byte)0 })
            .ToArray().Concat(ConvertHex(head_3)).ToArray().Concat(ConvertHex(head_4)).ToArray().Concat(data).ToArray();
    }

    public struct protoToLua
    {
        public UnityWebRequest uwr;
        public int msgId;
        public int nMessageSize;
        public UInt16 uAssistantID;
        public UInt16 uHandleCode;
        public int dwParam;
        public int uCheck;
        public byte[] proByte;
    }

    /// <summary>
    /// Reads the bytes back through ByteBuffer.ReadBytes, takes msgId from bytes 4 to 7 and takes
    /// the payload from byte 18 on, which matches the head_2 slot and header size of
    /// GetAllPostInfo. A 25-byte reply gives a 7-byte payload. At 18 bytes or fewer the struct
    /// stays default: msgId is 0 and proByte is null.
    /// </summary>
    public protoToLua GetProtoToLua(byte[] data)
    {
        protoToLua _protolua = new protoToLua();
        var hexByte = new ByteBuffer(data);
        var reponseData = hexByte.ReadBytes();
        if (reponseData.Length > 18)
        {
            byte[] protoByte = new Byte[reponseData.Length - 18];
            Array.Copy(reponseData, 18, protoByte, 0, reponseData.Length - 18);
            byte[] msgByte = new Byte[4];
            Array.Copy(reponseData, 4, msgByte, 0, 4);

            int msgNum = BitConverter.ToInt32(msgByte, 0);
            _protolua.msgId = msgNum;
            _protolua.proByte = protoByte;
        }
        return _protolua;
    }

    /// <summary>
    /// Reads an 18-byte header in order: nMessageSize, msgId, one byte each for uAssistantID and
    /// uHandleCode, then dwParam and uCheck. It needs at least 18 bytes, and shorter data makes
    /// BitConverter or the indexer throw.
    /// </summary>
    public protoToLua GetWSProtoToLua(byte[] data)
    {
        protoToLua _protolua = new protoToLua();
        var hexByte = new ByteBuffer(data);
        var reponseData = hexByte.ReadBytes();
        int index = 0;
        _protolua.nMessageSize = BitConverter.ToInt32(reponseData, index);
        index += 4;
        _protolua.msgId = BitConverter.ToInt32(reponseData, index);
        index += 4;
        _protolua.uAssistantID = reponseData[index];
        index += 1;
        _protolua.uHandleCode = reponseData[index];
        index += 1;
        _protolua.dwParam = BitConverter.ToInt32(reponseData, index);
        index += 4;
        _protolua.uCheck = BitConverter.ToInt32(reponseData, index);
        index += 4;

        // nMessageSize counts the header too, so the payload length is nMessageSize minus 18. A
        // negative or too large value falls back to the bytes that remain: with nMessageSize 30
        // but only 25 bytes read, 12 is cut to 7.
        int proLen = _protolua.nMessageSize - index;
        int available = reponseData.Length - index;
        if (proLen < 0 || proLen > available)
        {
            proLen = Math.Max(available, 0);
        }
        _protolua.proByte = new Byte[proLen];
        // With nothing past the header, proByte is left as an empty array rather than null.
        if (reponseData.Length > index)
        {
            XLua.Utils.CopyTo(reponseData, index, _protolua.proByte, 0, proLen);
        }
        return _protolua;
    }


    /// <summary>
    /// Sends raw bytes with no encryption and hands Lua the request object itself, disposed once
    /// the callback returns.
    /// </summary>
    public void LuaProtoBufPost(string serverURL, byte[] data, ObjectDelegate callback)
    {
        Post(serverURL, data, (uwr) =>
        {
            if (callback != null)
            {
                callback(uwr);
            }
        }, true);
    }

    public void Get(string url, Action<UnityWebRequest> actionResult)
    {
        StartCoroutine(_Get(url, actionResult));
    }

    public void DownloadFile(string url, string downloadFilePathAndName, Action<UnityWebRequest> actionResult)
    {
        StartCoroutine(_DownloadFile(url, downloadFilePathAndName, actionResult));
    }

    public void GetTexture(string url, Action<Texture2D> actionResult)
    {
        StartCoroutine(_GetTexture(url, actionResult));
    }

    public void GetAssetBundle(string url, Action<AssetBundle> actionResult)
    {
        StartCoroutine(_GetAssetBundle(url, actionResult));
    }

    public void GetAudioClip(string url, Action<AudioClip> actionResult, AudioType audioType = AudioType.WAV)
    {
        StartCoroutine(_GetAudioClip(url, actionResult, audioType));
    }

    public void Post(string serverURL, byte[] data, Action<UnityWebRequest> actionResult, bool bOpenWaitWind = true)
    {
        StartCoroutine(_Post(serverURL, data, actionResult, bOpenWaitWind));
    }

    /// <summary>
    /// Passes an empty content type rather than the octet-stream default of _UploadByPut.
    /// </summary>
    public void UploadByPut(string url, byte[] contentBytes, Action<bool> actionResult)
    {
        StartCoroutine(_UploadByPut(url, contentBytes, actionResult, ""));
    }

    /// <summary>
    /// There is no error check here: the callback gets the request in both cases, and the using
    /// block disposes it as soon as the callback returns.
    /// </summary>
    static IEnumerator _Get(string url, Action<UnityWebRequest> actionResult)
    {
        using (UnityWebRequest uwr = UnityWebRequest.Get(url))
        {
            yield return uwr.SendWebRequest();
            actionResult?.Invoke(uwr);
        }
    }

    public delegate void ObjectDelegate(System.Object uwr);
    /// <summary>
    /// Signs key through NativeApi.AliSign and sends the result as the wToken header. rsp gets
    /// either the body text or the error text, with no retry.
    /// </summary>
    public void SafeGet(string url, string key, WebResponse rsp)
    {
        var wToken = NativeApi.AliSign(key);
        StartCoroutine(SafeGetRoutine(url, wToken, rsp));
    }

    static IEnumerator SafeGetRoutine(string url, string token, WebResponse rsp)
    {
        using (UnityWebRequest req = UnityWebRequest.Get(url))
        {
            req.SetRequestHeader("sign-token", "YOUR_SIGN_TOKEN");
            req.SetRequestHeader("wToken", token);
            yield return req.SendWebRequest();

            var error = false;
            string respStr = null;
            if (req.isHttpError || req.isNetworkError)
            {
                error = true;
                respStr = req.error;
            }
            else
            {
                respStr = req.downloadHandler.text;
            }
            rsp?.Invoke(error, respStr);
        }
    }

    /// <summary>
    /// The body is written straight to the given path, and the callback gets the request whether or
    /// not it succeeded; the request is disposed once the callback returns.
    /// </summary>
    IEnumerator _DownloadFile(string url, string downloadFilePathAndName, Action<UnityWebRequest> actionResult)
    {
        using UnityWebRequest uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
        uwr.downloadHandler = new DownloadHandlerFile(downloadFilePathAndName);
        yield return uwr.SendWebRequest();

        if (actionResult != null)
        {
            actionResult(uwr);
        }
    }

    /// <summary>
    /// The texture handler is created readable. actionResult gets null on a network or HTTP error.
    /// </summary>
    IEnumerator _GetTexture(string url, Action<Texture2D> actionResult)
    {
        using UnityWebRequest uwr = new UnityWebRequest(url);
        DownloadHandlerTexture downloadTexture = new DownloadHandlerTexture(true);
        uwr.downloadHandler = downloadTexture;
        yield return uwr.SendWebRequest();

        Texture2D texture = null;
        if (!uwr.isNetworkError && !uwr.isHttpError)
        {
            texture = downloadTexture.texture;
        }

        if (actionResult != null)
        {
            actionResult(texture);
        }
    }

    IEnumerator _GetAssetBundle(string url, Action<AssetBundle> actionResult)
    {
        using UnityWebRequest www = new UnityWebRequest(url);
        // 0 skips the CRC check: no checksum of the bundle is known here.
        DownloadHandlerAssetBundle handler = new DownloadHandlerAssetBundle(www.url, 0);
        www.downloadHandler = handler;
        yield return www.SendWebRequest();

        AssetBundle bundle = null;
        if (!www.isNetworkError && !www.isHttpError)
        {
            bundle = handler.assetBundle;
        }
        if (actionResult != null)
        {
            actionResult(bundle);
        }
    }

    /// <summary>
    /// Unlike the texture and bundle loaders, nothing is called on failure, so a caller waiting on
    /// this callback gets no answer.
    /// </summary>
    IEnumerator _GetAudioClip(string url, Action<AudioClip> actionResult, AudioType audioType = AudioType.WAV)
    {
        using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(url, audioType))
        {
            yield return uwr.SendWebRequest();
            if (!uwr.isNetworkError && !uwr.isHttpError)
            {
                actionResult?.Invoke(DownloadHandlerAudioClip.GetContent(uwr));
            }
        }
    }

    // Requests that fail are sent again after RetryDelay seconds, up to MaxTries sends in all.
    private const int MaxTries = 3;
    private const float RetryDelay = 1f;

    /// <summary>
    /// tries counts sends and starts at 1, and each send times out after 3 seconds. With MaxTries
    /// at 3, failures on tries 1 and 2 each wait RetryDelay and resend, and the third result goes
    /// to the callback whatever it is.
    /// </summary>
    IEnumerator _Post(string serverURL, byte[] data, Action<UnityWebRequest> actionResult, bool bOpenWaitWind, int tries = 1)
    {
        using UnityWebRequest uwr = new UnityWebRequest(serverURL, UnityWebRequest.kHttpVerbPOST)
        {
            uploadHandler = new UploadHandlerRaw(data),
            downloadHandler = new DownloadHandlerBuffer(),
            timeout = 3
        };
        yield return uwr.SendWebRequest();

        // Any error except this exact 502 text opens the waiting window if asked and, after a
        // pause, sends the same bytes again in a new coroutine. So the callback runs only on
        // success, on that 502 or on the last try's error, and then only once.
        if (!string.IsNullOrEmpty(uwr.error) && uwr.error != "HTTP/1.1 502 Bad Gateway" && tries < MaxTries)
        {
            Debug.Log("NetError1 --------- : " + uwr.error);

            if (bOpenWaitWind)
            {
                // Opens the window by running a Lua string in the shared Lua environment, once on
                // each retry.
                MonoSingleton<XLuaManager>.Instance.GetLuaEnv().DoString("UIManager:OpenWindow('WaitingWind', nil, WindowLayer.Top)");
            }

            yield return new WaitForSecondsRealtime(RetryDelay);
            // The retry runs in a fresh coroutine, and this one then ends and disposes its own
            // request. The callback therefore always sees the request from the last send.
            StartCoroutine(_Post(serverURL, data, actionResult, bOpenWaitWind, tries + 1));
        }
        else
        {
            actionResult?.Invoke(uwr);
        }
    }

    /// <summary>
    /// Sets only the upload body. result is true when neither a network error nor an HTTP error
    /// occurred.
    /// </summary>
    static IEnumerator _UploadByPut(string url, byte[] contentBytes, Action<bool> actionResult, string contentType = "application/octet-stream")
    {
        using UnityWebRequest uwr = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPUT);
        {
            UploadHandler uploadHandlerRaw = new UploadHandlerRaw(contentBytes)
            {
                contentType = contentType,
            };
            uwr.uploadHandler = uploadHandlerRaw;
        }

        yield return uwr.SendWebRequest();

        bool result = !uwr.isNetworkError && !uwr.isHttpError;
        actionResult?.Invoke(result);
        yield break;
    }

    // 请求实名认证
    public void RequestRealName(string args, Action<string> callback)
    {
        StartCoroutine(RequestRealNameWrap(args, callback));
    }

    /// <summary>
    /// Runs the routine inside this coroutine and then passes result.Value to callback, which is
    /// null after the last failed try.
    /// </summary>
    static IEnumerator RequestRealNameWrap(string args, Action<string> callback)
    {
        var result = new YieldResult<string>();
        yield return RequestRealNameRoutine(args, result);
        if (callback != null)
        {
            callback(result.Value);
        }
    }

    /// <summary>
    /// The caller can yield on the returned result; it completes with the reply, or with null once
    /// MaxTries requests have failed.
    /// </summary>
    public YieldResult<string> RequestRealName(string args)
    {
        var result = new YieldResult<string>();
        StartCoroutine(RequestRealNameRoutine(args, result));
        return result;
    }

    /// <summary>
    /// args is appended to LuaMacro.RealNameUrl with no encoding added, and the GameID and Key
    /// headers go with every try.
    /// </summary>
    static IEnumerator RequestRealNameRoutine(string args, YieldResult<string> result, int tries = 1)
    {
        var real_name_url = LuaMacro.RealNameUrl + args;
        using UnityWebRequest req = UnityWebRequest.Get(real_name_url);
        req.SetRequestHeader("GameID", "YOUR_GAME_ID");
        req.SetRequestHeader("Key", "YOUR_API_KEY");
        req.timeout = 3;
        yield return req.SendWebRequest();
        // Any error repeats the whole request inside the same coroutine after a pause, so the
        // result is set by a request that succeeds, or to null by the last try's error.
        if (req.error != null && tries < MaxTries)
        {
            yield return new WaitForSecondsRealtime(RetryDelay);
            // Yielding the nested routine makes this coroutine wait for it, so the result is
            // already completed when this one ends.
            yield return RequestRealNameRoutine(args, result, tries + 1);
            yield break;
        }

        result.Complete(req.error == null ? req.downloadHandler.text : null);
    }
}
