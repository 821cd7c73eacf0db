// Stand-in for the Crestron SDK (namespace Crestron.SimplSharp.Net.Http): a synchronous HTTP client on
// System.Net.Http, only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace Crestron.SimplSharp.Net.Http
{
    public enum RequestType { Get, Post, Put, Delete, Head }

    public enum ContentSource { ContentString, ContentBytes, ContentStream }

    public class UrlParser
    {
        internal Uri Uri { get; private set; }
        public void Parse(string url) { Uri = new Uri(url); }
    }

    public class HttpHeader
    {
        public HttpHeader(string name, string value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public class HttpHeaders
    {
        internal readonly List<HttpHeader> Headers = new List<HttpHeader>();
        public string ContentType { get; set; }
        public void AddHeader(HttpHeader header) { Headers.Add(header); }
    }

    public class HttpClientRequest
    {
        public HttpClientRequest() { Url = new UrlParser(); Header = new HttpHeaders(); }
        public UrlParser Url { get; private set; }
        public HttpHeaders Header { get; private set; }
        public Encoding Encoding { get; set; }
        public RequestType RequestType { get; set; }
        public byte[] ContentBytes { get; set; }
        public ContentSource ContentSource { get; set; }
    }

    /// <summary>The whole body, read at once.</summary>
    public class HttpClientResponse : IDisposable
    {
        internal HttpClientResponse(byte[] body) { ContentBytes = body; }
        public byte[] ContentBytes { get; private set; }
        public int ContentLength { get { return ContentBytes.Length; } }
        /// <summary>A new stream over the body, from its start.</summary>
        public Stream ContentStream { get { return new MemoryStream(ContentBytes, false); } }
        public void Dispose() { }
    }

    public class HttpClient
    {
        /// <summary>One System.Net.Http.HttpClient for all, so no sockets leak when clients are rebuilt.</summary>
        private static readonly System.Net.Http.HttpClient shared =
            new System.Net.Http.HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public bool KeepAlive { get; set; }
        public bool TimeoutEnabled { get; set; }
        /// <summary>Seconds; used when TimeoutEnabled.</summary>
        public int Timeout { get; set; }

        /// <summary>Sends the request and waits for the whole answer, whatever its status; throws on transport errors and timeouts.</summary>
        public HttpClientResponse Dispatch(HttpClientRequest request)
        {
            using (var message = new HttpRequestMessage(new HttpMethod(request.RequestType.ToString().ToUpperInvariant()), request.Url.Uri))
            using (var cancel = TimeoutEnabled && Timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(Timeout)) : new CancellationTokenSource())
            {
                // Only byte content is sent here: with ContentString or ContentStream the request
                // goes out with no body, and request.Encoding is never used, whereas Crestron's
                // client sends the content that ContentSource names.
                if (request.ContentSource == ContentSource.ContentBytes && request.ContentBytes != null)
                {
                    message.Content = new ByteArrayContent(request.ContentBytes);
                    if (!string.IsNullOrEmpty(request.Header.ContentType))
                        message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.Header.ContentType);
                }
                foreach (HttpHeader header in request.Header.Headers)
                    message.Headers.TryAddWithoutValidation(header.Name, header.Value);
                message.Headers.ConnectionClose = !KeepAlive;

                using (HttpResponseMessage response = shared.Send(message, cancel.Token))
                {
                    var body = new MemoryStream();
                    response.Content.ReadAsStream(cancel.Token).CopyTo(body);
                    return new HttpClientResponse(body.ToArray());
                }
            }
        }
    }
}
