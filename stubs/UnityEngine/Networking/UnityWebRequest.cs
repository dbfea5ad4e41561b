// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest and its handlers, done for real over
// .NET's HttpClient on a background task; the request is done when the reply (or the failure) has arrived.
// Written from the project's callers.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler
    {
        internal byte[] m_Data;

        /// <summary>The bytes received, or null before the reply.</summary>
        public byte[] data => m_Data;

        /// <summary>The bytes received read as UTF-8 (a leading byte-order mark dropped).</summary>
        public string text
        {
            get
            {
                if (m_Data == null) return null;
                int skip = m_Data.Length >= 3 && m_Data[0] == 0xEF && m_Data[1] == 0xBB && m_Data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Data, skip, m_Data.Length - skip);
            }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbDELETE = "DELETE";

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false })
        {
            Timeout = Timeout.InfiniteTimeSpan,
        };

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation m_Operation;
        CancellationTokenSource m_Cancel;
        volatile bool m_Done;
        string m_Error;
        string m_Reason;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        public string url { get; }
        public string method { get; }

        public DownloadHandler downloadHandler { get; set; }

        public bool isDone => m_Done;

        /// <summary>The HTTP status, 0 until a reply arrives or when none did.</summary>
        public long responseCode { get; private set; }

        /// <summary>No reply came: the host was not reached, or the request was aborted.</summary>
        public bool isNetworkError => m_Done && responseCode == 0;

        public bool isHttpError => m_Done && responseCode >= 400;

        public string error
        {
            get
            {
                if (!m_Done) return null;
                if (responseCode == 0) return m_Error ?? "Cannot connect to destination host";
                if (responseCode >= 400) return "HTTP/1.1 " + responseCode + " " + m_Reason;
                return null;
            }
        }

        /// <summary>The status text of the reply, such as "Not Found".</summary>
        internal string reasonPhrase => m_Reason;

        public void SetRequestHeader(string name, string value) { m_RequestHeaders[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            m_Operation = new UnityWebRequestAsyncOperation();
            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e)
            {
                m_Error = e.Message;
                Finish();
                return m_Operation;
            }
            m_Cancel = new CancellationTokenSource();
            CancellationToken token = m_Cancel.Token;
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage reply = await s_Client.SendAsync(message, token).ConfigureAwait(false))
                    {
                        byte[] body = await reply.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                        if (downloadHandler != null) downloadHandler.m_Data = body;
                        m_Reason = reply.ReasonPhrase;
                        responseCode = (long)reply.StatusCode;
                    }
                }
                catch (OperationCanceledException)
                {
                    m_Error = "Request aborted";
                }
                catch (Exception)
                {
                    m_Error = "Cannot connect to destination host";
                }
                finally
                {
                    message.Dispose();
                    Finish();
                }
            });
            return m_Operation;
        }

        HttpRequestMessage BuildMessage()
        {
            // No body is ever sent, so a Content-Type header has nothing to describe and is dropped.
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            foreach (var h in m_RequestHeaders)
                if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            return message;
        }

        // Marks the request done at once; the operation's done (and its completed event) follows on the main thread.
        void Finish()
        {
            m_Done = true;
            UnityWebRequestAsyncOperation op = m_Operation;
            EngineLoop.Post(op.SetDone);
        }

        /// <summary>Aborts a request still under way.</summary>
        public void Dispose()
        {
            if (!m_Done && m_Cancel != null) m_Cancel.Cancel();
        }
    }
}
