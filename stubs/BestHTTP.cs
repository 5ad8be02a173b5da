// Stand-in for BestHTTP: HTTPRequest (Send, OnProgress, Dispose), HTTPResponse (IsSuccess, Data,
// DataAsText) and HTTPMethods. Send does a real GET with .NET's HttpClient on a background task;
// progress and the finished callback run on the main thread, at the start of an engine frame. When
// the server can't be reached the callback gets a null response, as BestHTTP does. Only loopback
// hosts (127.0.0.0/8, localhost, [::1]) are contacted, without proxy or redirects: any other address
// fails at once, as unreachable, with no traffic.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Only Get exists here, whereas BestHTTP's HTTPMethods also has Head, Post, Put, Delete, Patch
    /// and others.
    /// </summary>
    public enum HTTPMethods { Get }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public class HTTPRequest : IDisposable
    {
        /// <summary>
        /// Redirect responses reach the callback as they are, whereas BestHTTP follows up to ten
        /// redirects by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public bool IsKeepAlive { get; private set; }
        public bool DisableCache { get; private set; }
        public OnRequestFinishedDelegate Callback;
        public OnDownloadProgressDelegate OnProgress;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
            : this(uri, methodType, true, false, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
        }

        public HTTPRequest Send()
        {
            if (!IsLoopback(Uri))
            {
                EngineHost.Post(() => Finish(null));
                return this;
            }
            EngineHost.BeginWork();
            Task.Run(Download);
            return this;
        }

        static bool IsLoopback(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri || (uri.Scheme != "http" && uri.Scheme != "https")) return false;
            string host = uri.Host.Trim('[', ']');
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            IPAddress ip;
            return IPAddress.TryParse(host, out ip) && IPAddress.IsLoopback(ip);
        }

        async Task Download()
        {
            HTTPResponse response = null;
            try
            {
                var msg = new HttpRequestMessage(HttpMethod.Get, Uri);
                if (!IsKeepAlive) msg.Headers.ConnectionClose = true;
                if (DisableCache) msg.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
                using (var res = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead))
                using (var stream = await res.Content.ReadAsStreamAsync())
                {
                    long length = res.Content.Headers.ContentLength ?? -1;
                    var data = new System.IO.MemoryStream();
                    var buffer = new byte[64 * 1024];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        data.Write(buffer, 0, n);
                        long done = data.Length, all = length >= 0 ? length : data.Length;
                        EngineHost.Post(() => { if (OnProgress != null) OnProgress(this, done, all); });
                    }
                    response = new HTTPResponse((int)res.StatusCode, data.ToArray());
                }
            }
            catch (Exception)
            {
                response = null;
            }
            EngineHost.Post(() => Finish(response));
            EngineHost.EndWork();
        }

        void Finish(HTTPResponse response)
        {
            if (Callback != null) Callback(this, response);
        }

        public void Dispose() { }
    }

    public class HTTPResponse : IDisposable
    {
        public int StatusCode { get; private set; }
        public byte[] Data { get; private set; }

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        /// <summary>
        /// BestHTTP also counts 304 Not Modified as a success; here only the 2xx codes do.
        /// </summary>
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }

        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }

        public void Dispose() { }
    }
}
