// Stand-in for Unity's WWW and WWWForm: the request is a real HTTP request made in the background with HttpClient
// (GET, or POST when a form is given); isDone turns true when it ends, and a failure (no connection, HTTP status
// 400 or more) sets error, as Unity does. Callers poll isDone (e.g. `while (!www.isDone) yield return null;`).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> m_fields = new List<KeyValuePair<string, byte[]>>();
        private readonly List<string> m_fileNames = new List<string>();
        private readonly List<string> m_mimeTypes = new List<string>();
        private bool m_containsFiles;

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

        public void AddField(string fieldName, string value, Encoding e)
        {
            m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, (e ?? Encoding.UTF8).GetBytes(value ?? string.Empty)));
            m_fileNames.Add(null);
            m_mimeTypes.Add(null);
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_containsFiles = true;
            m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
            m_fileNames.Add(fileName ?? (fieldName + ".dat"));
            m_mimeTypes.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_containsFiles ? "multipart/form-data" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        /// <summary>The url-encoded body (fields only), as Unity gives it.</summary>
        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < m_fields.Count; i++)
                {
                    if (i > 0) sb.Append('&');
                    sb.Append(WWW.EscapeURL(m_fields[i].Key)).Append('=').Append(WWW.EscapeURL(Encoding.UTF8.GetString(m_fields[i].Value)));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        internal HttpContent ToContent()
        {
            if (!m_containsFiles)
            {
                ByteArrayContent c = new ByteArrayContent(data);
                c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                return c;
            }
            MultipartFormDataContent m = new MultipartFormDataContent();
            for (int i = 0; i < m_fields.Count; i++)
            {
                ByteArrayContent part = new ByteArrayContent(m_fields[i].Value);
                if (m_fileNames[i] != null)
                {
                    part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(m_mimeTypes[i]);
                    m.Add(part, m_fields[i].Key, m_fileNames[i]);
                }
                else m.Add(part, m_fields[i].Key);
            }
            return m;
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

        private readonly string m_url;
        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private volatile bool m_isDone;
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, (HttpContent)null, null) { }

        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.ToContent(), null) { }

        public WWW(string url, byte[] postData) : this(url, postData == null ? null : new ByteArrayContent(postData), null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
            : this(url, postData == null ? null : new ByteArrayContent(postData), headers) { }

        private WWW(string url, HttpContent content, Dictionary<string, string> headers)
        {
            m_url = url;
            Task.Run(() => Run(url, content, headers));
        }

        private async Task Run(string url, HttpContent content, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage req = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url))
                {
                    if (content != null) req.Content = content;
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> kv in headers)
                        {
                            if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
                            {
                                req.Content.Headers.Remove(kv.Key);
                                req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage resp = await s_client.SendAsync(req, m_cancel.Token).ConfigureAwait(false))
                    {
                        Dictionary<string, string> h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        h["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                        foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> kv in resp.Content.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                        m_responseHeaders = h;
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

        public string url { get { return m_url; } }
        public bool isDone { get { return m_isDone; } }
        public float progress { get { return m_isDone ? 1f : 0f; } }
        public float uploadProgress { get { return m_isDone ? 1f : 0f; } }
        public int bytesDownloaded { get { return m_isDone ? m_bytes.Length : 0; } }

        /// <summary>null while running and after a success; the failure text otherwise.</summary>
        public string error { get { return m_isDone ? m_error : null; } }

        public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }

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

        public Dictionary<string, string> responseHeaders { get { return m_isDone ? m_responseHeaders : new Dictionary<string, string>(); } }

        public void Dispose()
        {
            if (!m_isDone) m_cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            if (s == null) return null;
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            if (s == null) return null;
            return WebUtility.UrlDecode(s);
        }
    }
}
