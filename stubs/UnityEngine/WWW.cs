// Stand-in for the Unity engine's WWW: real HTTP through HttpClient (file:// reads the file). A request
// is finished within the frame that first asks about it, so game time does not run while it is in
// flight; an HTTP error reads "<code>: <reason>" and header names are upper-cased, as the scripts expect.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task m_task;
        byte[] m_bytes = new byte[0];
        string m_error;
        Dictionary<string, string> m_headers = new Dictionary<string, string>();
        Texture2D m_texture;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_task = System.Threading.Tasks.Task.Run(() => Fetch(url, postData, headers));
        }

        void Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (address.StartsWith("file://"))
                {
                    string path = address.Substring(7);
                    if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
                    else m_error = "Couldn't open file " + path;
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                string contentType = null;
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage response = s_client.SendAsync(request).GetAwaiter().GetResult())
                {
                    m_bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    Dictionary<string, string> found = new Dictionary<string, string>();
                    foreach (var h in response.Headers.Concat(response.Content.Headers))
                        found[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    found["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    m_headers = found;
                    if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + ": " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        public string url { get; private set; }
        /// <summary>
        /// isDone here blocks the calling thread for up to 30 seconds until the fetch ends, while
        /// Unity's isDone returns at once; a fetch still running after that reads as not done.
        /// </summary>
        public bool isDone { get { m_task.Wait(TimeSpan.FromSeconds(30)); return m_task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Progress here jumps from 0 to 1, while Unity's reports fractions during the download.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? m_error : null; } }
        public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? m_headers : new Dictionary<string, string>(); } }
        public Texture2D texture
        {
            get
            {
                if (m_texture == null) { m_texture = new Texture2D(2, 2); m_texture.LoadImage(bytes); }
                return m_texture;
            }
        }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public AudioClip GetAudioClip(bool threeD = false, bool stream = false) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
        /// <summary>
        /// threeD, stream and audioType are ignored here, while Unity uses audioType to choose how
        /// to decode the clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            if (error != null) return null;
            AudioClip clip = AudioClip.FromBytes(bytes);
            clip.name = Path.GetFileNameWithoutExtension(url);
            return clip;
        }
        /// <summary>
        /// Dispose does nothing here, while Unity's aborts a running request and frees it.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Spaces come out as %20 here, while Unity's EscapeURL turns them into +.
        /// </summary>
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> m_fields = new List<(string, byte[], string, string)>();
        const string Boundary = "----standin-form-boundary";
        public void AddField(string fieldName, string value) { m_fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_fields.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
        }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=" + Boundary } }; }
        }
        public byte[] data
        {
            get
            {
                MemoryStream s = new MemoryStream();
                foreach (var f in m_fields)
                {
                    string head = "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\""
                        + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime : "") + "\r\n\r\n";
                    byte[] h = Encoding.UTF8.GetBytes(head);
                    s.Write(h, 0, h.Length); s.Write(f.data, 0, f.data.Length); s.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + Boundary + "--\r\n");
                s.Write(end, 0, end.Length);
                return s.ToArray();
            }
        }
    }
}
