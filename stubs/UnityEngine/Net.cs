// Stand-in for Unity's legacy WWW and WWWForm: real HTTP, done as the request is made (deterministic frames).
// The game's server hosts are pointed at the server stand-in by Engine.ServerUrl (env GAME_SERVER_URL).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly string[] gameHosts = { "game-api.example", "game-server.example", "game.example" };

        public string url { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : 0f; } }

        public WWW(string url) : this(url, (byte[])null) { }
        /// <summary>
        /// Unity's WWW starts the request and fills isDone, text and error over later frames. This
        /// constructor blocks until the response or a failure arrives, so isDone is already true
        /// when it returns and progress never shows a value between 0 and 1.
        /// </summary>
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            var target = Resolve(url);
            try
            {
                HttpResponseMessage resp;
                if (postData == null) resp = client.GetAsync(target).GetAwaiter().GetResult();
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    resp = client.PostAsync(target, content).GetAwaiter().GetResult();
                }
                bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = "Cannot connect to destination host (" + e.GetBaseException().Message + ")";
                bytes = new byte[0];
            }
            isDone = true;
        }

        static string Resolve(string url)
        {
            if (!string.IsNullOrEmpty(Engine.ServerUrl))
                foreach (var h in gameHosts)
                    foreach (var scheme in new[] { "http://", "https://" })
                        if (url.StartsWith(scheme + h, StringComparison.OrdinalIgnoreCase)) return Engine.ServerUrl.TrimEnd('/') + url.Substring(scheme.Length + h.Length);
            return url;
        }

        public void Dispose() { }
    }
}
