// Stand-in for the Unity engine's web access: WWW, WWWForm, UnityWebRequest, DownloadHandler(Texture)
// and UnityWebRequestTexture. Real HTTP through one HttpClient, done at once when sent so a run is
// repeatable; file:// URLs (however many slashes follow) and plain paths read the disk; SERVER_URL redirects every http(s) URL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, string value, byte[] data, string file, string mime)> fields = new();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? "", null, null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
            fields.Add((fieldName, null, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

        // multipart/form-data when there is a file, else application/x-www-form-urlencoded.
        internal HttpContent Content()
        {
            if (fields.All(f => f.data == null))
                return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
            var content = new MultipartFormDataContent();
            foreach (var f in fields)
            {
                if (f.data == null) { content.Add(new StringContent(f.value), f.name); continue; }
                var file = new ByteArrayContent(f.data);
                file.Headers.ContentType = MediaTypeHeaderValue.Parse(f.mime);
                content.Add(file, f.name, f.file);
            }
            return content;
        }
    }

    public class WWW : IDisposable
    {
        readonly string url;
        readonly Http.Reply reply;
        Texture2D image;

        public WWW(string url) { this.url = url; reply = Http.Fetch(url); }
        public WWW(string url, WWWForm form) { this.url = url; reply = Http.Fetch(url, form.Content()); }

        public bool isDone => true;
        public string error => reply.error;
        public byte[] bytes => reply.data;
        public string text => Encoding.UTF8.GetString(reply.data);
        public Texture2D texture => image ??= Texture2D.Decode(reply.data, Http.FileName(url));
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    internal static class Http
    {
        static readonly HttpClient client = new HttpClient();

        internal sealed class Reply
        {
            public byte[] data = new byte[0];
            public string error;
            public bool networkError;
        }

        internal static Reply Fetch(string url, HttpContent body = null, Dictionary<string, string> headers = null)
        {
            var reply = new Reply();
            try
            {
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    reply.data = File.ReadAllBytes(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri("file:///" + url.Substring(7).TrimStart('/')).LocalPath : url);
                    return reply;
                }
                string server = Environment.GetEnvironmentVariable("SERVER_URL");
                if (!string.IsNullOrEmpty(server)) url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
                using var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = body };
                foreach (var h in headers ?? new())
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) body?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using HttpResponseMessage response = client.Send(request);
                using var stream = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(stream);
                reply.data = stream.ToArray();
                if ((int)response.StatusCode >= 400) reply.error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                reply.error = e.Message;
                reply.networkError = true;
            }
            return reply;
        }

        // The file name a URL or path ends with, for a texture's name.
        internal static string FileName(string url) => Path.GetFileName((url ?? "").Split('?', '#')[0].TrimEnd('/'));
    }

    public class DownloadHandler
    {
        internal byte[] bytes = new byte[0];
        public byte[] data => bytes;
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D image;

        // Throws on a failed request, as the engine does.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.isNetworkError || www.isHttpError)
                throw new InvalidOperationException("Cannot get content from an unsuccessful UnityWebRequest: " + www.error);
            var handler = (DownloadHandlerTexture)www.downloadHandler;
            return handler.image ??= Texture2D.Decode(handler.bytes, Http.FileName(www.url));
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly WWWForm form; // null for a GET
        readonly Dictionary<string, string> headers = new();

        UnityWebRequest(string url, WWWForm form, DownloadHandler handler)
        {
            this.url = url;
            this.form = form;
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, null, new DownloadHandler());
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, formData ?? new WWWForm(), new DownloadHandler());
        internal static UnityWebRequest Texture(string uri) => new UnityWebRequest(uri, null, new DownloadHandlerTexture());

        public string url { get; }
        public DownloadHandler downloadHandler { get; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        /// <summary>
        /// Stored only, since Fetch never reads it; Unity adds an Expect: 100-continue header when
        /// this is true.
        /// </summary>
        public bool useHttpContinue { get; set; } = true;

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Http.Reply reply = Http.Fetch(url, form?.Content(), headers);
            downloadHandler.bytes = reply.data;
            error = reply.error;
            isNetworkError = reply.networkError;
            isHttpError = reply.error != null && !reply.networkError;
            isDone = true;
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        /// <summary>
        /// Empty here; Unity's Dispose releases the request and its download handler.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => UnityWebRequest.Texture(uri);
    }
}
