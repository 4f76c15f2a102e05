// Stand-in for the admin site's web server (Debian's xsp4 crashes on this Mono): an HttpListener
// that hands each request to ASP.NET in an application domain over the site's folder, through
// System.Web.Hosting. The AdminHost assembly must be in the site's bin folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;

namespace AdminHost
{
    public static class WebServer
    {
        private static readonly object BridgeLock = new object();
        private static readonly HttpListener Listener = new HttpListener();
        private static Bridge _bridge;
        private static string _siteDirectory;

        public static void Start(string siteDirectory, int port, bool allAddresses)
        {
            lock (BridgeLock)
            {
                _siteDirectory = Path.GetFullPath(siteDirectory).TrimEnd('/') + "/";
                if (_bridge == null)
                    _bridge = NewBridge();
            }
            Listener.Prefixes.Add(string.Format("http://{0}:{1}/", allAddresses ? "*" : "127.0.0.1", port));
            if (!Listener.IsListening)
            {
                Listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }
        }

        private static Bridge NewBridge()
        {
            return (Bridge)ApplicationHost.CreateApplicationHost(typeof(Bridge), "/", _siteDirectory);
        }

        /// <summary>
        /// Stops listening on the port. The listener itself stays open: closing it would also cut off
        /// the requests being answered, among them the one that asked for a restart. (Mono's
        /// Prefixes.Clear keeps the port open; Remove closes it.)
        /// </summary>
        public static void Stop()
        {
            foreach (string prefix in Listener.Prefixes.ToArray())
                Listener.Prefixes.Remove(prefix);
        }

        /// <summary>
        /// Runs the request in the site's domain. ASP.NET unloads that domain when the site's files
        /// change (Web.config, bin); then a new host is made and the request answered there.
        /// </summary>
        private static Bridge.Answer Process(Func<Bridge, Bridge.Answer> process)
        {
            Bridge bridge = _bridge;
            try
            {
                return process(bridge);
            }
            catch (AppDomainUnloadedException)
            {
                lock (BridgeLock)
                {
                    if (_bridge == bridge)
                        _bridge = NewBridge();
                    bridge = _bridge;
                }
                return process(bridge);
            }
        }

        private static void Serve()
        {
            while (Listener.IsListening)
            {
                HttpListenerContext context;
                try { context = Listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                string path = request.Url.AbsolutePath;
                if (path.EndsWith("/"))
                    path += "Default.aspx";
                string[] headers = request.Headers.AllKeys.SelectMany(k => new[] { k, request.Headers[k] }).ToArray();
                Bridge.Answer answer = Process(bridge => bridge.Process(request.HttpMethod, path.TrimStart('/'), request.Url.Query.TrimStart('?'), headers, body, request.RemoteEndPoint.Address.ToString(), request.LocalEndPoint.Port));
                context.Response.StatusCode = answer.Status;
                for (int i = 0; i < answer.Headers.Length; i += 2)
                {
                    if (answer.Headers[i].Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        continue;
                    context.Response.AddHeader(answer.Headers[i], answer.Headers[i + 1]);
                }
                context.Response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                // No error in answering one request may end the engine.
                Console.Error.WriteLine(ex);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }
    }

    /// <summary>Lives in the site's application domain and runs one request there.</summary>
    public class Bridge : MarshalByRefObject
    {
        [Serializable]
        public class Answer
        {
            public int Status;
            public string[] Headers;
            public byte[] Body;
        }

        public Bridge()
        {
            HttpCapabilitiesBase.BrowserCapabilitiesProvider = new BrowserCapabilities();
        }

        /// <summary>
        /// Mono's default provider copies only the capabilities of what App_Browsers defines and
        /// drops its control adapters; this one hands that result on whole.
        /// </summary>
        private class BrowserCapabilities : HttpCapabilitiesProvider
        {
            public override HttpBrowserCapabilities GetBrowserCapabilities(HttpRequest request)
            {
                return (HttpBrowserCapabilities)HttpCapabilitiesBase.GetConfigCapabilities(null, request);
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public Answer Process(string verb, string page, string query, string[] headers, byte[] body, string remoteAddress, int localPort)
        {
            var worker = new Worker(verb, page, query, headers, body, remoteAddress, localPort);
            HttpRuntime.ProcessRequest(worker);
            worker.Done.WaitOne();
            return new Answer { Status = worker.Status, Headers = worker.ResponseHeaders.ToArray(), Body = worker.Output.ToArray() };
        }
    }

    internal class Worker : SimpleWorkerRequest
    {
        private readonly string _verb;
        private readonly string _page;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly byte[] _body;
        private readonly string _remoteAddress;
        private readonly int _localPort;
        internal readonly MemoryStream Output = new MemoryStream();
        internal readonly List<string> ResponseHeaders = new List<string>();
        internal readonly ManualResetEvent Done = new ManualResetEvent(false);
        internal int Status = 200;

        public Worker(string verb, string page, string query, string[] headers, byte[] body, string remoteAddress, int localPort)
            : base(page, query, TextWriter.Null)
        {
            _verb = verb;
            _page = "/" + page;
            for (int i = 0; i < headers.Length; i += 2)
                _headers[headers[i]] = headers[i + 1];
            _body = body;
            _remoteAddress = remoteAddress;
            _localPort = localPort;
        }

        public override string GetHttpVerbName() { return _verb; }
        // The base class takes all after the page's first folder as path info.
        public override string GetUriPath() { return _page; }
        public override string GetFilePath() { return _page; }
        public override string GetPathInfo() { return string.Empty; }
        public override string GetFilePathTranslated() { return Path.Combine(GetAppPathTranslated(), _page.TrimStart('/')); }
        public override string GetRemoteAddress() { return _remoteAddress; }
        public override int GetLocalPort() { return _localPort; }
        public override string GetServerName() { return "127.0.0.1"; }

        public override string GetKnownRequestHeader(int index)
        {
            string value;
            return _headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string value;
            return _headers.TryGetValue(name, out value) ? value : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return _headers.Where(h => GetKnownRequestHeaderIndex(h.Key) < 0).Select(h => new[] { h.Key, h.Value }).ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return _body; }
        public override int GetPreloadedEntityBodyLength() { return _body.Length; }
        public override int GetTotalEntityBodyLength() { return _body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { ResponseHeaders.Add(GetKnownResponseHeaderName(index)); ResponseHeaders.Add(value); }
        public override void SendUnknownResponseHeader(string name, string value) { ResponseHeaders.Add(name); ResponseHeaders.Add(value); }
        public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }

        // Response.TransmitFile hands the file over here; a length of -1 means to its end.
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Position = offset;
                var data = new byte[length < 0 ? file.Length - offset : length];
                int read, total = 0;
                while (total < data.Length && (read = file.Read(data, total, data.Length - total)) > 0)
                    total += read;
                Output.Write(data, 0, total);
            }
        }
        public override void EndOfRequest() { Done.Set(); }
    }
}
