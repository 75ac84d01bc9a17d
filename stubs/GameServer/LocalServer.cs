// Stands in for the game's servers (game, update, real-name), which can't be had: a plain HTTP
// listener on the address the client settings name. It records every request and answers each
// path with the reply set for it (200 with an empty body otherwise). No game logic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace GameServer
{
    public class LocalServer : IDisposable
    {
        public class Request
        {
            public string Method;
            public string Path;
            public string Query;
            public Dictionary<string, string> Headers = new Dictionary<string, string>();
            public byte[] Body;
        }

        public class Reply
        {
            public int Status = 200;
            public byte[] Body = new byte[0];
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Func<Request, Reply>> _replies = new Dictionary<string, Func<Request, Reply>>();
        private readonly List<Request> _requests = new List<Request>();

        /// <summary>
        /// prefix: the server's root, e.g. "http://127.0.0.1:47321/".
        /// </summary>
        public LocalServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        public List<Request> Requests
        {
            get
            {
                lock (_requests)
                {
                    return new List<Request>(_requests);
                }
            }
        }

        public void Answer(string path, Func<Request, Reply> reply)
        {
            lock (_replies)
            {
                _replies[path] = reply;
            }
        }

        public void Answer(string path, int status, byte[] body)
        {
            Answer(path, _ => new Reply { Status = status, Body = body });
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                var request = new Request
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Query = Uri.UnescapeDataString(context.Request.Url.Query)
                };
                foreach (string key in context.Request.Headers.AllKeys)
                {
                    request.Headers[key] = context.Request.Headers[key];
                }
                using (var body = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(body);
                    request.Body = body.ToArray();
                }
                lock (_requests)
                {
                    _requests.Add(request);
                }
                Console.WriteLine("[LocalServer] " + request.Method + " " + request.Path + request.Query);

                Func<Request, Reply> answer;
                lock (_replies)
                {
                    _replies.TryGetValue(request.Path, out answer);
                }
                var reply = answer != null ? answer(request) : new Reply();
                context.Response.StatusCode = reply.Status;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
