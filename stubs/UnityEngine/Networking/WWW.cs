// Stand-in for the Unity engine (UnityEngine): WWW, the older web request, a yield instruction over UnityWebRequest. Written from the project's callers.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_Request;

        /// <summary>Starts a GET of the url at once.</summary>
        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public string url => m_Request.url;
        public bool isDone => m_Request.isDone;
        public override bool keepWaiting => !m_Request.isDone;

        /// <summary>Null on success; otherwise what went wrong, e.g. "404 Not Found".</summary>
        public string error
        {
            get
            {
                if (!m_Request.isDone) return null;
                if (m_Request.isNetworkError) return m_Request.error;
                if (m_Request.isHttpError) return m_Request.responseCode + " " + m_Request.reasonPhrase;
                return null;
            }
        }

        public byte[] bytes => m_Request.isDone ? m_Request.downloadHandler.data ?? new byte[0] : new byte[0];
        public string text => m_Request.isDone ? m_Request.downloadHandler.text ?? "" : "";

        /// <summary>
        /// A new texture from the bytes received (a PNG or JPEG gets its size; see Texture2D.LoadImage); data that
        /// is no image gives a small 8 x 8 texture, as in Unity.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }

        public void Dispose() => m_Request.Dispose();

        /// <summary>Escapes a string for a URL: spaces become '+', other reserved characters %xx of their UTF-8 bytes.</summary>
        public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s);
    }
}
