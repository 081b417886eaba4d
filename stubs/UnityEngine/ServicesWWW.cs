// Stand-in for Unity's WWW and WWWForm: the request is a real HTTP request made in the background with HttpClient
// (GET, or POST when a form is given); isDone turns true when it ends, and a failure (no connection, HTTP status
// 400 or more) sets error, as Unity does. Callers poll isDone (e.g. `while (!www.isDone) yield return null;`).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        // The url-encoded body, as Unity sends it.
        internal HttpContent ToContent()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_fields.Count; i++)
            {
                if (i > 0) sb.Append('&');
                sb.Append(WWW.EscapeURL(m_fields[i].Key)).Append('=').Append(WWW.EscapeURL(m_fields[i].Value));
            }
            ByteArrayContent c = new ByteArrayContent(Encoding.UTF8.GetBytes(sb.ToString()));
            c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
            return c;
        }
    }

    public sealed class WWW : IDisposable
    {
        private static readonly HttpClient s_client = CreateClient();

        private static HttpClient CreateClient()
        {
            HttpClient c = new HttpClient();
            c.Timeout = TimeSpan.FromSeconds(60);
            return c;
        }

        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private volatile bool m_isDone;
        private byte[] m_bytes = new byte[0];
        private string m_error;

        public WWW(string url) : this(url, (HttpContent)null) { }

        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.ToContent()) { }

        private WWW(string url, HttpContent content)
        {
            Task.Run(() => Run(url, content));
        }

        private async Task Run(string url, HttpContent content)
        {
            try
            {
                using (HttpRequestMessage req = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url))
                {
                    if (content != null) req.Content = content;
                    using (HttpResponseMessage resp = await s_client.SendAsync(req, m_cancel.Token).ConfigureAwait(false))
                    {
                        m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if ((int)resp.StatusCode >= 400) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                m_error = m_cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                m_error = string.IsNullOrEmpty(inner.Message) ? e.Message : inner.Message;
                if (string.IsNullOrEmpty(m_error)) m_error = "Unknown Error";
            }
            finally
            {
                m_isDone = true;
            }
        }

        public bool isDone { get { return m_isDone; } }

        /// <summary>null while running and after a success; the failure text otherwise.</summary>
        public string error { get { return m_isDone ? m_error : null; } }

        public string text
        {
            get
            {
                if (!m_isDone) return string.Empty;
                byte[] b = m_bytes;
                if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
                return Encoding.UTF8.GetString(b);
            }
        }

        public void Dispose()
        {
            if (!m_isDone) m_cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            return WebUtility.UrlEncode(s);
        }
    }
}
