// Stands in for UnityEngine.Networking.UnityWebRequest, UnityWebRequestAsyncOperation, UnityWebRequestMultimedia,
// UploadHandler and UploadHandlerRaw. Real HTTP through System.Net.Http on a background task; the operation is done
// once the exchange has ended (a coroutine yielding it goes on at the first coroutine pass after that). HTTP status
// of 400 or more gives "HTTP/1.1 <code> <reason>" (isHttpError); a failure to connect, resolve or finish in time
// gives a plain message (isNetworkError). Without an upload handler no body is sent; with one its data goes out with
// its contentType (application/octet-stream when unset, no Content-Type header when empty).
// Leaves out result, downloadProgress/uploadProgress, redirectLimit, chunked transfer, certificate handlers, Abort,
// GetResponseHeader(s), Post/Put helpers, every other factory, the operation's webRequest and Dispose on the
// handlers.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends a real HTTP request through one shared HttpClient on a background task. SendWebRequest
    /// builds the message on the caller's thread, and Exchange then fills responseCode, error and
    /// the download handler. isDone turns true in Exchange's finally step, whatever the outcome,
    /// and the async operation only reads that flag. Dispose cancels the token that the exchange
    /// and its timeout share.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        private static readonly HttpClient _client = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = System.Net.DecompressionMethods.All
        })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private volatile bool _isDone;
        private bool _sent;

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        /// <summary>
        /// The url, method, timeout and handler setters here accept changes after sending, unlike
        /// Unity, which throws. A running exchange may still read timeout and downloadHandler.
        /// </summary>
        public string url { get; set; }

        public string method { get; set; }

        /// <summary>Seconds; 0 waits forever.</summary>
        public int timeout { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public bool isDone => _isDone;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            // Unlike Unity, which throws once the request has been sent, this stub takes a header
            // at any time. A header set after SendWebRequest is never sent, because Build has
            // already run.
            _headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            }

            _sent = true;
            var request = Build();
            Task.Run(() => Exchange(request));
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Dispose()
        {
            _cancel.Cancel();
        }

        private HttpRequestMessage Build()
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return null;
            }

            var request = new HttpRequestMessage(new HttpMethod(method), uri);
            if (uploadHandler != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                string type = uploadHandler.contentType ?? "application/octet-stream";
                if (type.Length > 0)
                {
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
                }
            }

            foreach (var header in _headers)
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return request;
        }

        private async Task Exchange(HttpRequestMessage request)
        {
            try
            {
                if (request == null)
                {
                    Fail("Cannot resolve destination host");
                    return;
                }

                if (timeout > 0)
                {
                    _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                }

                using (var response = await _client.SendAsync(request, _cancel.Token))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                    responseCode = (long)response.StatusCode;
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase ?? response.StatusCode.ToString()}";
                    }

                    downloadHandler?.Receive(body);
                }
            }
            catch (OperationCanceledException)
            {
                Fail(timeout > 0 ? "Request timeout" : "Request aborted");
            }
            catch (HttpRequestException e)
            {
                var socket = e.InnerException as SocketException;
                bool unresolved = socket != null && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.NoData);
                Fail(e.HttpRequestError == HttpRequestError.NameResolutionError || unresolved
                    ? "Cannot resolve destination host"
                    : e.HttpRequestError == HttpRequestError.ConnectionError ? "Cannot connect to destination host" : "Failed to receive data");
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                _isDone = true;
            }
        }

        private void Fail(string message)
        {
            isNetworkError = true;
            responseCode = 0;
            error = message;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly UnityWebRequest _request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            _request = request;
        }

        public override bool isDone => _request.isDone;
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }

    public class UploadHandler
    {
        private protected UploadHandler(byte[] data)
        {
            this.data = data;
        }

        public byte[] data { get; }

        /// <summary>Null sends application/octet-stream; an empty string sends no Content-Type.</summary>
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) : base(data)
        {
        }
    }
}
