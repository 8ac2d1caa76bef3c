// Stand-in for Unity's UnityWebRequest, WWW and WWWForm: real HTTP through HttpClient, hosts mapped by STUB_HOSTS to loopback.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder m_sb = new StringBuilder();
        public void AddField(string name, string value)
        {
            if (m_sb.Length > 0) m_sb.Append('&');
            m_sb.Append(WWW.EscapeURL(name)).Append('=').Append(WWW.EscapeURL(value));
        }
        public void AddField(string name, int value) => AddField(name, value.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(m_sb.ToString());
    }

    public class WWW
    {
        public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s ?? "");
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
        /// <summary>
        /// Progress jumps from 0 straight to 1 when the request finishes, whereas Unity reports
        /// fractional progress while the transfer runs.
        /// </summary>
        public override float progress => webRequest.isDone ? 1f : 0f;
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource m_cts = new CancellationTokenSource();
        string m_method;
        byte[] m_body;
        volatile bool m_done;
        internal static int s_InFlight;

        readonly string m_url;
        /// <summary>
        /// This setting is stored but never read, and the body always goes out as one byte array,
        /// unlike Unity, where it controls chunked transfer encoding.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => m_done;

        UnityWebRequest(string url, string method, DownloadHandler handler) { m_url = url; m_method = method; downloadHandler = handler; }
        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET", new DownloadHandler());
        public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest(url, "POST", new DownloadHandler()) { m_body = form.data };
        /// <summary>
        /// Version and crc are ignored here, while Unity uses them to cache the bundle and check
        /// its CRC.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string url, uint version, uint crc) => new UnityWebRequest(url, "GET", new DownloadHandlerAssetBundle());
        public UnityWebRequestAsyncOperation Send()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Uri target = MapHost(m_url);
            if (target == null) { Fail("Cannot resolve destination host"); return op; }
            Interlocked.Increment(ref s_InFlight);
            Task.Run(() => Run(target)).ContinueWith(t => Interlocked.Decrement(ref s_InFlight));
            return op;
        }

        async Task Run(Uri target)
        {
            try
            {
                var msg = new HttpRequestMessage(m_method == "POST" ? HttpMethod.Post : HttpMethod.Get, target);
                if (m_body != null)
                {
                    msg.Content = new ByteArrayContent(m_body);
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                using var resp = await s_http.SendAsync(msg, m_cts.Token);
                byte[] bytes = await resp.Content.ReadAsByteArrayAsync(m_cts.Token);
                responseCode = (long)resp.StatusCode;
                if (downloadHandler != null) downloadHandler.data = bytes;
                if (responseCode >= 400) { error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase; }
                m_done = true;
            }
            catch (OperationCanceledException) { Fail("Request aborted"); }
            catch (Exception) { Fail("Cannot connect to destination host"); }
        }

        void Fail(string message) { error = message; m_done = true; }

        // STUB_HOSTS="host=127.0.0.1:PORT;..." sends a known host to its loopback address; any other host is unreachable.
        static Uri MapHost(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return null;
            foreach (string entry in (Environment.GetEnvironmentVariable("STUB_HOSTS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq > 0 && string.Equals(entry.Substring(0, eq).Trim(), u.Host, StringComparison.OrdinalIgnoreCase))
                    return new Uri("http://" + entry.Substring(eq + 1).Trim() + u.PathAndQuery);
            }
            return null;
        }

        public void Dispose() { if (!m_done) m_cts.Cancel(); }
    }
}
