// Stand-in for the game engine's web requests (UnityEngine.Networking): real HTTP on a background
// thread. With the setting WEB_STANDIN (e.g. http://127.0.0.1:8765) a request for
// scheme://HOST/PATH goes to $WEB_STANDIN/PATH; unset, to the URL as written. A request sent in
// one frame is done at the start of the next (EngineHost waits for it), so runs repeat.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    /// <summary>An HTTP request and its answer.</summary>
    public class UnityWebRequest : IDisposable
    {
        Thread m_Thread;
        volatile bool m_Done;
        byte[] m_Body;
        long m_Code;
        string m_Error;

        readonly string url;
        readonly string method;

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        public bool isDone => m_Done;

        /// <summary>The connection failed (no answer).</summary>
        public bool isNetworkError => m_Done && m_Code == 0;

        /// <summary>The server answered with a status of 400 or more.</summary>
        public bool isHttpError => m_Done && m_Code >= 400;

        public string error => m_Done ? m_Error : null;

        public float downloadProgress => m_Done ? 1f : 0f;

        /// <summary>Starts the request on a background thread.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string target = Target(url);
            m_Thread = new Thread(() => Run(target)) { IsBackground = true };
            m_Thread.Start();
            EngineHost.AddRequest(this);
            return new UnityWebRequestAsyncOperation(this);
        }

        static string Target(string url)
        {
            string standin = Environment.GetEnvironmentVariable("WEB_STANDIN");
            if (string.IsNullOrEmpty(standin)) return url;
            return standin.TrimEnd('/') + new Uri(url).PathAndQuery;
        }

        void Run(string target)
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(target);
                req.Method = method;
                using (var resp = (HttpWebResponse)req.GetResponse())
                {
                    m_Code = (long)resp.StatusCode;
                    m_Body = ReadAll(resp);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse resp)
            {
                m_Code = (long)resp.StatusCode;
                m_Body = ReadAll(resp);
                m_Error = $"HTTP/1.1 {m_Code} {resp.StatusDescription}";
                resp.Dispose();
            }
            catch (Exception e)
            {
                m_Code = 0;
                m_Body = new byte[0];
                m_Error = e.Message;
            }
        }

        static byte[] ReadAll(WebResponse resp)
        {
            using (var s = resp.GetResponseStream())
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Called by the frame loop: waits for the answer and publishes it.</summary>
        internal void Finish()
        {
            m_Thread.Join();
            downloadHandler?.Receive(m_Body ?? new byte[0]);
            m_Done = true;
        }

        /// <summary>Releases the answer's buffer.</summary>
        public void Dispose() => downloadHandler = null;
    }

    /// <summary>The answer's body.</summary>
    public class DownloadHandler
    {
        byte[] m_Data;

        internal void Receive(byte[] body) => m_Data = body;

        public byte[] data => m_Data;

        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
    }

    /// <summary>What SendWebRequest returns; a coroutine may yield it to wait for the answer.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public UnityWebRequest webRequest { get; }

        public override bool isDone => webRequest.isDone;
    }
}
