// Stand-in for the Unity engine (not Unity itself): WWW makes real requests through
// System.Net.Http without blocking the frame; a coroutine that yields it waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class AssetBundle : Object { }

    public class WWW : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Task<Tuple<byte[], string>> _request;

        public string url { get; private set; }

        public WWW(string url) : this(url, new HttpRequestMessage(HttpMethod.Get, url)) { }

        /// <summary>Posts the form's fields.</summary>
        public WWW(string url, WWWForm form)
            : this(url, new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) }) { }

        private WWW(string url, HttpRequestMessage request)
        {
            this.url = url;
            _request = Fetch(request);
        }

        private static async Task<Tuple<byte[], string>> Fetch(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    return Tuple.Create(body, error);
                }
            }
            catch (Exception e)
            {
                return Tuple.Create(new byte[0], e.Message);
            }
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so each call starts a new download, where
        /// Unity reuses a cached copy of that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public bool isDone { get { return _request.IsCompleted; } }
        /// <summary>
        /// Jumps from 0 to 1 on completion, while Unity reports the fraction downloaded in between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        /// <summary>Null on success.</summary>
        public string error { get { return isDone ? _request.Result.Item2 : null; } }
        public byte[] bytes { get { return isDone ? _request.Result.Item1 : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public AssetBundle assetBundle
        {
            get { return isDone && error == null ? new AssetBundle { name = Path.GetFileName(new Uri(url).AbsolutePath) } : null; }
        }

        /// <summary>Nothing is drawn, so the image is not decoded.</summary>
        public void LoadImageIntoTexture(Texture2D tex) { }

        public void Dispose() { }
    }
}
