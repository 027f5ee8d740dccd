// Stand-in for UnityEngine.Networking (UnityWebRequest, its handlers, multipart sections) and WWWForm/WWW:
// real HTTP through HttpClient; a request finished on a worker thread completes on the main thread at the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        private static readonly CookieContainer cookies = new CookieContainer();
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, UseCookies = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private static readonly List<UnityWebRequest> running = new List<UnityWebRequest>();

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> responseHeaders;
        private UnityWebRequestAsyncOperation operation;
        private CancellationTokenSource cancel;
        private Task<(long code, Dictionary<string, string> headers, byte[] body, string error, Result result)> task;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) { this.uri = uri; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) { this.uri = uri; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => string.IsNullOrEmpty(url) ? null : new Uri(url); set => url = value?.OriginalString; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;

        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public long responseCode { get; private set; } = -1;
        public string error { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Post(string uri, WWWForm formData)
            => Post(uri, formData.data, formData.headers["Content-Type"]);
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            if (formFields != null) foreach (var f in formFields) form.AddField(f.Key, f.Value);
            return Post(uri, form);
        }
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            var boundary = GenerateBoundary();
            return Post(uri, SerializeFormSections(multipartFormSections, boundary), "multipart/form-data; boundary=" + Encoding.ASCII.GetString(boundary));
        }
        private static UnityWebRequest Post(string uri, byte[] body, string contentType)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = contentType });

        internal static byte[] GenerateBoundary() => Encoding.ASCII.GetBytes("----" + Guid.NewGuid().ToString("N"));

        internal static byte[] SerializeFormSections(List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var b = Encoding.ASCII.GetString(boundary);
            var body = new MemoryStream();
            void Write(string s) { var bytes = Encoding.UTF8.GetBytes(s); body.Write(bytes, 0, bytes.Length); }
            foreach (var section in multipartFormSections ?? new List<IMultipartFormSection>())
            {
                Write("--" + b + "\r\nContent-Disposition: form-data; name=\"" + section.sectionName + "\"");
                if (section.fileName != null) Write("; filename=\"" + section.fileName + "\"");
                Write("\r\n");
                if (section.contentType != null) Write("Content-Type: " + section.contentType + "\r\n");
                Write("\r\n");
                var data = section.sectionData ?? new byte[0];
                body.Write(data, 0, data.Length);
                Write("\r\n");
            }
            Write("--" + b + "--\r\n");
            return body.ToArray();
        }

        public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => s == null ? null : WebUtility.UrlDecode(s);

        /// <summary>Forgets the cookies kept for the URL's host, or all cookies when it is null.</summary>
        public static void ClearCookieCache(Uri uri)
        {
            foreach (Cookie c in cookies.GetAllCookies())
                if (uri == null || uri.Host.EndsWith(c.Domain.TrimStart('.'), StringComparison.OrdinalIgnoreCase)) c.Expired = true;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be changed");
            requestHeaders[name] = value;
        }
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent twice");
            operation = new UnityWebRequestAsyncOperation(this);
            cancel = new CancellationTokenSource();
            task = Task.Run(() => Send(cancel.Token));
            lock (running) running.Add(this);
            var loop = Engine.EngineLoop.frameStartActions;
            if (!loop.Contains(CompleteFinished)) loop.Add(CompleteFinished);
            return operation;
        }

        /// <summary>Called by the loop's Reset: requests still running are dropped, as a process exit drops them.</summary>
        internal static void DropRunning() { lock (running) { running.ForEach(r => r.cancel.Cancel()); running.Clear(); } }

        /// <summary>Called by the loop at the start of each frame: finished requests complete on the main thread.</summary>
        private static void CompleteFinished()
        {
            List<UnityWebRequest> done;
            lock (running) { done = running.Where(r => r.task.IsCompleted).ToList(); running.RemoveAll(done.Contains); }
            foreach (var r in done) r.Finish();
        }

        private void Finish()
        {
            if (isDone) return;
            var (code, headers, body, err, res) = task.Result;
            responseCode = code;
            responseHeaders = headers;
            error = err;
            result = res;
            if (body != null && downloadHandler != null) downloadHandler.Receive(body, this);
            if (result == Result.Success && downloadHandler?.error != null) { result = Result.DataProcessingError; error = downloadHandler.error; }
            isDone = true;
            operation.Finish();
        }

        private async Task<(long, Dictionary<string, string>, byte[], string, Result)> Send(CancellationToken token)
        {
            try
            {
                var target = uri;
                if (target.IsFile) return (200, new Dictionary<string, string>(), File.ReadAllBytes(target.LocalPath), null, Result.Success);
                using var message = new HttpRequestMessage(new HttpMethod(method), target);
                var body = uploadHandler?.data;
                if (body != null)
                {
                    message.Content = new ByteArrayContent(body);
                    var type = requestHeaders.TryGetValue("Content-Type", out var t) ? t : uploadHandler.contentType ?? "application/octet-stream";
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                foreach (var h in requestHeaders)
                {
                    if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value)) message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var response = await client.SendAsync(message, token);
                var bytes = await response.Content.ReadAsByteArrayAsync(token);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(", ", h.Value);
                var code = (long)response.StatusCode;
                return code >= 400
                    ? (code, headers, bytes, $"HTTP/1.1 {code} {response.ReasonPhrase}", Result.ProtocolError)
                    : (code, headers, bytes, null, Result.Success);
            }
            catch (OperationCanceledException) { return (0, null, null, "Request aborted", Result.ConnectionError); }
            catch (Exception e) { return (0, null, null, e.InnerException?.Message ?? e.Message, Result.ConnectionError); }
        }

        public void Dispose()
        {
            cancel?.Cancel();
            lock (running) running.Remove(this);
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        internal void Finish() => Complete();
    }

    public abstract class DownloadHandler : IDisposable
    {
        public string error { get; protected set; }
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => null;
        protected virtual string GetText() { var d = GetData(); return d == null ? null : Encoding.UTF8.GetString(d); }
        /// <summary>
        /// The value returned is ignored here; in Unity, returning false from ReceiveData aborts
        /// the download.
        /// </summary>
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }
        protected virtual void CompleteContent() { }

        /// <summary>
        /// The whole body is read before any handler call, so ReceiveData runs once with all of it,
        /// or not at all for an empty body, and only when the request completes; Unity calls it
        /// repeatedly as chunks arrive during the download.
        /// </summary>
        internal virtual void Receive(byte[] body, UnityWebRequest request)
        {
            ReceiveContentLengthHeader((ulong)body.Length);
            if (body.Length > 0) ReceiveData(body, body.Length);
            CompleteContent();
        }

        public virtual void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        private byte[] bytes;
        protected override byte[] GetData() => bytes;
        internal override void Receive(byte[] body, UnityWebRequest request) { bytes = body; base.Receive(body, request); }
    }

    public abstract class DownloadHandlerScript : DownloadHandler
    {
        protected DownloadHandlerScript() { }
        /// <summary>
        /// The preallocated buffer is ignored and ReceiveData gets the full body array; Unity
        /// delivers each chunk in the preallocated buffer.
        /// </summary>
        protected DownloadHandlerScript(byte[] preallocatedBuffer) { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private byte[] bytes;
        private Texture2D decoded;
        private readonly bool readable = true;
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }
        public Texture2D texture => decoded;
        protected override byte[] GetData() => bytes;
        internal override void Receive(byte[] body, UnityWebRequest request)
        {
            bytes = body;
            if (request.responseCode < 400)
            {
                var t = new Texture2D(2, 2);
                if (t.LoadImage(body, !readable)) { t.name = Path.GetFileName(request.uri.AbsolutePath); decoded = t; }
                else error = "Failed to decode the image";
            }
            base.Receive(body, request);
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private byte[] bytes;
        private readonly AudioType audioType;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { this.audioType = audioType; }
        /// <summary>The clip keeps its name; no sound is decoded.</summary>
        private AudioClip clip;
        public bool streamAudio { get; set; }
        protected override byte[] GetData() => bytes;
        internal override void Receive(byte[] body, UnityWebRequest request)
        {
            bytes = body;
            if (request.responseCode < 400) clip = new AudioClip { name = Path.GetFileNameWithoutExtension(request.uri.AbsolutePath) };
            base.Receive(body, request);
        }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.clip;
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    /// <summary>Certificates are checked by HttpClient as usual; a handler set here is only kept.</summary>
    public abstract class CertificateHandler : IDisposable
    {
        public void Dispose() { }
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, byte[] data, string contentType) { sectionName = name; sectionData = data; this.contentType = contentType; }
        public MultipartFormDataSection(string name, string data) : this(name, Encoding.UTF8.GetBytes(data ?? ""), "text/plain; charset=utf-8") { }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType { get; }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
        {
            sectionName = name ?? "file"; sectionData = data; this.fileName = fileName ?? "file.dat"; this.contentType = contentType ?? "application/octet-stream";
        }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType { get; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    /// <summary>A form to post: URL-encoded fields, or multipart/form-data once binary data is added.</summary>
    public class WWWForm
    {
        private readonly List<(string name, byte[] data, string fileName, string type)> fields = new List<(string, byte[], string, string)>();
        private readonly byte[] boundary = UnityWebRequest.GenerateBoundary();
        private bool multipart;

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => fields.Add((fieldName, (e ?? Encoding.UTF8).GetBytes(value ?? ""), null, "text/plain; charset=\"" + (e ?? Encoding.UTF8).WebName + "\""));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            multipart = true;
            fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + Encoding.ASCII.GetString(boundary) + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (multipart)
                    return UnityWebRequest.SerializeFormSections(fields.Select(f => f.fileName == null
                        ? (IMultipartFormSection)new MultipartFormDataSection(f.name, f.data, f.type)
                        : new MultipartFormFileSection(f.name, f.data, f.fileName, f.type)).ToList(), boundary);
                return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f =>
                    WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.data)))));
            }
        }
    }

    /// <summary>The legacy download class: it starts at once and is waited for with yield return.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest request;
        public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }
        public override bool keepWaiting => !request.isDone;
        public string error => request.error;
        public byte[] bytes => request.downloadHandler?.data ?? new byte[0];
        public void Dispose() => request.Dispose();
    }
}
