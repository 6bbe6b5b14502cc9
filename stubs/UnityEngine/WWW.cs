// Stand-in for UnityEngine.WWW and WWWForm (Unity 4): real HTTP requests. A request runs in the
// background; the player loop waits for it at the end of the frame it was made in, so a
// coroutine that yields it goes on in the next frame. Response header names are upper-cased, as
// Unity's are; a refused connection reads as Unity's. (WWWForm.fields and binaryFields are the stand-in's own, for the SDK stand-ins.)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<WWW> _pending = new List<WWW>();
        readonly Task _task;
        byte[] _bytes = new byte[0];
        string _error;
        Texture2D _texture;
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) message.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            _task = Send(message);
            lock (_pending) _pending.Add(this);
        }

        async Task Send(HttpRequestMessage message)
        {
            try
            {
                using (var response = await _client.SendAsync(message).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    _headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (var h in response.Headers.Concat(response.Content.Headers))
                        _headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.ConnectionError)
            {
                _error = "couldn't connect to host";
            }
            catch (Exception e)
            {
                _error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        /// <summary>Waits for the requests made so far; the player loop calls it each frame.</summary>
        internal static void WaitForPending()
        {
            WWW[] pending;
            lock (_pending) { pending = _pending.ToArray(); _pending.Clear(); }
            foreach (var www in pending) www._task.Wait();
        }

        public string url { get; private set; }
        public bool isDone { get { return _task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public float uploadProgress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? _headers : new Dictionary<string, string>(); } }
        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(bytes);
                }
                return _texture;
            }
        }
        public Texture2D textureNonReadable { get { return texture; } }
        public AudioClip audioClip { get { return null; } }
        public AssetBundle assetBundle { get { return null; } }

        public void Dispose() { }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
    }

    /// <summary>The fields of a form; the game hands its forms to the Facebook SDK's calls.</summary>
    public sealed class WWWForm
    {
        public readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public readonly Dictionary<string, byte[]> binaryFields = new Dictionary<string, byte[]>();

        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) { binaryFields[fieldName] = contents; }
    }
}
