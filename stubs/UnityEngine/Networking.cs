// Part of the stand-in for the Unity engine: WWW, WWWForm and UnityWebRequest doing real HTTP (and local file reads).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class NetResult
    {
        public byte[] data = new byte[0];
        public long code;
        public string error;
        public bool networkError;
    }

    // Requests run on the thread pool; the main thread polls the task (isDone) and reads the result.
    internal static class Net
    {
        /// <summary>
        /// Requests here time out after 30 seconds, whereas Unity's WWW, and a UnityWebRequest left
        /// at its default timeout of 0, wait without limit.
        /// </summary>
        static readonly HttpClient sClient = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

        internal static string Utf8(byte[] b)
        {
            if (b == null) return "";
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }

        // file:// and jar:file://<apk>!/<entry> (the APK stands for the folder dataPath) are local files.
        static string LocalPath(string url)
        {
            if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
            {
                string rest = Uri.UnescapeDataString(url.Substring(11));
                int i = rest.IndexOf("!/", StringComparison.Ordinal);
                return i < 0 ? rest : Path.Combine(rest.Substring(0, i), rest.Substring(i + 2));
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7));
            return null;
        }

        internal static Task<NetResult> Send(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            string local = LocalPath(url ?? "");
            if (local != null)
            {
                NetResult r = new NetResult();
                if (File.Exists(local)) { r.data = File.ReadAllBytes(local); r.code = 200; }
                else { r.error = "Couldn't open file " + local; r.networkError = true; }
                return Task.FromResult(r);
            }
            string mapped = EngineHost.MapUrl(url);
            return Task.Run(() => Http(method, mapped, body, headers));
        }

        static async Task<NetResult> Http(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            NetResult r = new NetResult();
            try
            {
                using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url))
                {
                    if (body != null) req.Content = new ByteArrayContent(body);
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                            {
                                if (req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                            }
                            else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage res = await sClient.SendAsync(req).ConfigureAwait(false))
                    {
                        r.data = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        r.code = (long)res.StatusCode;
                        if (r.code >= 400) r.error = r.code + " " + res.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                r.error = "Cannot connect to destination host (" + e.Message + ")";
                r.networkError = true;
            }
            return r;
        }
    }

    public sealed class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> mFields = new List<(string, byte[], string, string)>();
        readonly string mBoundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
        bool mMultipart;

        public void AddField(string fieldName, string value) { mFields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            mMultipart = true;
            mFields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    ["Content-Type"] = mMultipart ? "multipart/form-data; boundary=\"" + mBoundary + "\"" : "application/x-www-form-urlencoded"
                };
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream s = new MemoryStream();
                if (!mMultipart)
                {
                    List<string> parts = new List<string>();
                    foreach (var f in mFields) parts.Add(Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)));
                    return Encoding.UTF8.GetBytes(string.Join("&", parts));
                }
                foreach (var f in mFields)
                {
                    string head = "--" + mBoundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\""
                        + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime : "\r\nContent-Type: text/plain; charset=\"utf-8\"")
                        + "\r\n\r\n";
                    byte[] h = Encoding.UTF8.GetBytes(head);
                    s.Write(h, 0, h.Length);
                    s.Write(f.data, 0, f.data.Length);
                    s.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + mBoundary + "--\r\n");
                s.Write(end, 0, end.Length);
                return s.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<NetResult> mTask;
        NetResult mResult;
        AssetBundle mBundle;
        AudioClip mClip;

        public string url { get; private set; }

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Dictionary<string, string> h = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            if (postData != null && !h.ContainsKey("Content-Type")) h["Content-Type"] = "application/x-www-form-urlencoded";
            mTask = Net.Send(postData == null ? "GET" : "POST", url, postData, h);
        }

        /// <summary>
        /// Unity loads a cached asset bundle of the same version from disk. This stub records the
        /// url and version and then always starts a fresh download.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            Caching.Remember(url, version);
            return new WWW(url);
        }

        NetResult Result
        {
            get
            {
                if (mResult == null && mTask.IsCompleted) mResult = mTask.Result;
                return mResult;
            }
        }

        public bool isDone { get { return Result != null; } }
        /// <summary>
        /// Progress jumps from 0 straight to 1 here, while Unity reports the fraction downloaded so
        /// far.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return Result?.error; } }
        public byte[] bytes { get { return Result?.data ?? new byte[0]; } }
        public string text { get { return Net.Utf8(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AudioClip audioClip { get { return GetAudioClip(); } }
        public AudioClip GetAudioClip() { return GetAudioClip(true); }
        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false); }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
        /// <summary>
        /// The threeD, stream and audioType arguments are ignored in this stub, while Unity uses
        /// them when building the clip.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            if (!isDone || error != null) return null;
            return mClip ?? (mClip = AudioClip.FromBytes(bytes, Path.GetFileNameWithoutExtension(url.Split('?')[0])));
        }
        public AudioClip GetAudioClipCompressed() { return GetAudioClip(); }
        public AudioClip GetAudioClipCompressed(bool threeD) { return GetAudioClip(threeD); }
        public AudioClip GetAudioClipCompressed(bool threeD, AudioType audioType) { return GetAudioClip(threeD, false, audioType); }

        public AssetBundle assetBundle
        {
            get
            {
                if (mBundle == null && isDone && error == null) mBundle = AssetBundle.FromBytes(bytes, url);
                return mBundle;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, while Unity's aborts a running download and frees its
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] mData;
        public byte[] data { get { return mData; } }
        public string text { get { return Net.Utf8(mData); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> mHeaders = new Dictionary<string, string>();
        byte[] mBody;
        System.Threading.Tasks.Task<NetResult> mTask;
        NetResult mResult;

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>
        /// Every request gets a buffer handler here, even one built with the public constructor. In
        /// Unity, such a request has no download handler until one is set.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "POST") { mBody = formData.data };
            foreach (KeyValuePair<string, string> h in formData.headers) r.mHeaders[h.Key] = h.Value;
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            WWWForm f = new WWWForm();
            foreach (KeyValuePair<string, string> kv in formFields) f.AddField(kv.Key, kv.Value);
            return Post(uri, f);
        }

        public void SetRequestHeader(string name, string value) { mHeaders[name] = value; }

        /// <summary>
        /// A second call here only returns a new operation for the request that is already running,
        /// whereas Unity throws an exception when a request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation Send()
        {
            if (mTask == null) mTask = Net.Send(method, url, mBody, mHeaders);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        NetResult Result
        {
            get
            {
                if (mResult == null && mTask != null && mTask.IsCompleted)
                {
                    mResult = mTask.Result;
                    if (downloadHandler != null) downloadHandler.mData = mResult.data;
                }
                return mResult;
            }
        }

        public bool isDone { get { return Result != null; } }
        public bool isNetworkError { get { return Result != null && mResult.networkError; } }
        public bool isError { get { return isNetworkError; } }
        public string error { get { return Result == null ? null : mResult.networkError ? mResult.error : mResult.code >= 400 ? "HTTP/1.1 " + mResult.error : null; } }
        public long responseCode { get { return Result == null ? 0 : mResult.networkError ? -1 : mResult.code; } }
        /// <summary>
        /// Dispose is empty here, while Unity's releases the request's native resources and
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}
