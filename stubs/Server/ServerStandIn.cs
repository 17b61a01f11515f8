// Stand-in of the app's web server. An HttpListener on 127.0.0.1 (a free port) answers every .asp/.aspx
// that src/ posts to (see ServerStandIn.Endpoints.cs), keeps members, profiles, histories and device
// records in memory, and serves the content folder's update files by GET.
//
// The app builds its URLs as "http://" + AppConfig.App_ServerIP + "/" + name (Connection.addServerIP),
// so App_ServerIP takes the value of Address: "127.0.0.1:PORT" (no scheme, no trailing slash).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public sealed partial class ServerStandIn : IDisposable
    {
        private readonly object _gate = new object();
        private HttpListener _listener;
        private Task _loop;
        private int _port;

        /// <summary>contentFolder holds the update files: &lt;contentFolder&gt;/&lt;version&gt;/{Books,Words,Previews,Others,Roots}/*.zip.
        /// It need not exist (then no update is offered).</summary>
        public ServerStandIn(string contentFolder)
        {
            if (contentFolder == null)
            {
                throw new ArgumentNullException(nameof(contentFolder));
            }
            ContentFolder = Path.GetFullPath(contentFolder);
        }

        public string ContentFolder { get; }

        /// <summary>The port bound by Start (0 before).</summary>
        public int Port => _port;

        /// <summary>The value for AppConfig.App_ServerIP: "127.0.0.1:PORT".</summary>
        public string Address => "127.0.0.1:" + _port;

        /// <summary>"http://127.0.0.1:PORT/", the root the app's URLs start with.</summary>
        public string BaseUrl => "http://" + Address + "/";

        public bool IsRunning => _listener != null && _listener.IsListening;

        /// <summary>Binds a free port on 127.0.0.1 and serves in the background.</summary>
        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            HttpListenerException last = null;
            for (int attempt = 0; attempt < 10; attempt++)
            {
                int port = FindFreePort();
                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException e)
                {
                    // Another process took the port between the probe and the bind: try another.
                    last = e;
                    listener.Close();
                    continue;
                }
                _listener = listener;
                _port = port;
                _loop = Task.Run(() => Serve(listener));
                return;
            }
            throw new InvalidOperationException("No free port on 127.0.0.1 for the server stand-in.", last);
        }

        public void Stop()
        {
            HttpListener listener = _listener;
            if (listener == null)
            {
                return;
            }
            _listener = null;
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                _loop?.Wait(TimeSpan.FromSeconds(5));
            }
            catch (AggregateException)
            {
            }
            _loop = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FindFreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                HttpListenerRequest request = context.Request;
                // "http://127.0.0.1:PORT//Device.asp" (App_ServerIP given with a trailing '/') reaches the same endpoint.
                string endpoint = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
                Dictionary<string, string> form = ParseForm(request.Url.Query.TrimStart('?'));
                if (request.HttpMethod == "POST" && request.HasEntityBody)
                {
                    string body;
                    using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    string contentType = request.ContentType ?? string.Empty;
                    if (contentType.Length == 0 || contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (KeyValuePair<string, string> pair in ParseForm(body))
                        {
                            form[pair.Key] = pair.Value;
                        }
                    }
                }

                lock (_gate)
                {
                    _requests.Add(new ServerRequest(endpoint, request.HttpMethod, form));
                }

                Dictionary<string, object> result = null;
                if (request.HttpMethod == "POST")
                {
                    result = Answer(endpoint, form);
                }
                if (result != null)
                {
                    Dictionary<string, object> reply = new Dictionary<string, object> { { "result", result } };
                    WriteBytes(response, 200, "application/json; charset=utf-8", JsonSerializer.SerializeToUtf8Bytes(reply, JsonOptions));
                    return;
                }
                if (request.HttpMethod == "GET")
                {
                    string file = ContentFile(endpoint);
                    if (file != null)
                    {
                        WriteBytes(response, 200, file.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? "application/zip" : "application/octet-stream", File.ReadAllBytes(file));
                        return;
                    }
                }
                WriteBytes(response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("Not found: " + endpoint));
            }
            catch (Exception e)
            {
                try
                {
                    WriteBytes(response, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(e.ToString()));
                }
                catch (Exception)
                {
                }
            }
        }

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        private static void WriteBytes(HttpListenerResponse response, int status, string contentType, byte[] bytes)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }

        /// <summary>application/x-www-form-urlencoded: "a=1&amp;b=x+y" ('+' is a space); a repeated name keeps its last value.</summary>
        private static Dictionary<string, string> ParseForm(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
            {
                return form;
            }
            foreach (string part in text.Split('&'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                int eq = part.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
                string value = eq < 0 ? string.Empty : WebUtility.UrlDecode(part.Substring(eq + 1));
                form[name] = value;
            }
            return form;
        }

        /// <summary>The file under the content folder that a GET path names, or null (also for paths leaving the folder).</summary>
        private string ContentFile(string relativePath)
        {
            if (relativePath.Length == 0)
            {
                return null;
            }
            string full = Path.GetFullPath(Path.Combine(ContentFolder, relativePath));
            string root = ContentFolder.EndsWith(Path.DirectorySeparatorChar) ? ContentFolder : ContentFolder + Path.DirectorySeparatorChar;
            if (!full.StartsWith(root, StringComparison.Ordinal) || !File.Exists(full))
            {
                return null;
            }
            return full;
        }

        // ---------------------------------------------------------------- what arrived (read-only snapshots)

        private readonly List<ServerRequest> _requests = new List<ServerRequest>();

        /// <summary>Every request in arrival order (POSTs and file GETs).</summary>
        public IReadOnlyList<ServerRequest> Requests
        {
            get { lock (_gate) { return _requests.ToList(); } }
        }

        /// <summary>The requests to one endpoint, e.g. RequestsTo("DeviceHistory.asp").</summary>
        public IReadOnlyList<ServerRequest> RequestsTo(string endpoint)
        {
            lock (_gate)
            {
                return _requests.Where(r => string.Equals(r.Endpoint, endpoint, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        // ---------------------------------------------------------------- host settings

        private readonly ConcurrentDictionary<string, string> _config = new ConcurrentDictionary<string, string>();

        /// <summary>Entries sent as result.Config by CheckUpdate*.asp (the app writes each into PlayerPrefs), e.g.
        /// ForceUpdateTitle, ForceUpdateMessage, ForceUpdateButton, ForceUpdateButton_Cancel, ForceUpdateLink.</summary>
        public IDictionary<string, string> Config => _config;

        /// <summary>Config["ForceUpdate"]: a version other than the app's makes it show the required-update alert; null removes it.</summary>
        public string ForceUpdate
        {
            get { return _config.TryGetValue("ForceUpdate", out string v) ? v : null; }
            set { SetConfig("ForceUpdate", value); }
        }

        /// <summary>Config["CanUpdate"]: a version other than the app's makes it show the optional-update alert; null removes it.</summary>
        public string CanUpdate
        {
            get { return _config.TryGetValue("CanUpdate", out string v) ? v : null; }
            set { SetConfig("CanUpdate", value); }
        }

        private void SetConfig(string key, string value)
        {
            if (value == null)
            {
                _config.TryRemove(key, out _);
            }
            else
            {
                _config[key] = value;
            }
        }
    }
}
