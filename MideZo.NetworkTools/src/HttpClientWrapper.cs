using System;
using System.Text;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronIO;
using Crestron.SimplSharp.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MideZo.NetworkTools.RPC;

namespace MideZo.NetworkTools
{
    public class HttpClientWrapper
    {
        #region Fields, Events, Properties, etc...
        ///<summary>Simple object used for locking between multiple threads for send vs. receive HttpRequest increments protection</summary>
        private object thisLock = new object();

        private HttpClient httpClient;
        private HttpClientRequest httpRequest;
        
        /// <summary>Event Handler for when the Client Executes Method: QueryKodi(xxx)</summary>
        public event EventHandler LoadingStarted;

        /// <summary>Event Handler for when the Client finishes executing: QueryKodi(xxx)</summary>
        public event EventHandler LoadingFinished;

        /// <summary>Called when client is about to execute QueryKodi({method}, {params})</summary>
        /// <param name="e">Response Arguments</param>
        protected virtual void OnLoadingStarted(EventArgs e)
        {
            EventHandler handler = LoadingStarted;
            if (handler != null) handler(this, e);
        }

        /// <summary>Called when client finishes loading after QueryKodi({method}, {params}) is executed</summary>
        protected virtual void OnLoadingFinished(EventArgs e)
        {
            EventHandler handler = LoadingFinished;
            if (handler != null) handler(this, e);
        }

        /// <summary>Port of the HTTP Server</summary>
        public uint Port { get; set; }

        /// <summary>IP Address of the HTTP Server we'll connect to</summary>
        public string IPAddress { get; set; }

        /// <summary>Username for Basic Authentication (if used)</summary>
        public string Username { get; set; }

        /// <summary>Password for Basic Authentication (if used)</summary>
        public string Password { get; set; }

        /// <summary>Http Client Timeout Value</summary>
        public int Timeout { get; set; }

        /// <summary>Http Client Timeout Value Enabled/Disabled</summary>
        public bool TimeoutEnabled { get; set; }
        #endregion

        // ReSharper disable once UnusedMember.Local
        private HttpClientWrapper() { }

        public HttpClientWrapper(string IPAddress)
        {
            // Defaults to port 80 with no login.
            Init(IPAddress, 80, string.Empty, string.Empty);
        }

        public HttpClientWrapper(string IPAddress, uint Port)
        {
            Init(IPAddress, Port, string.Empty, string.Empty);
        }

        public HttpClientWrapper(string IPAddress, uint Port, string Username, string Password)
        {
            Init(IPAddress, Port, Username, Password);
        }

        protected void Init(string IPAddress, uint Port, string Username, string Password)
        {
            this.IPAddress = IPAddress;
            this.Port = Port;
            this.Username = Username;
            this.Password = Password;

            InitializeHttpObjects();
        }

        /// <summary>Initializes the HttpObjects.  Sets initial Port, IPAddress, Username, and Password/Authorization handler.</summary>
        protected void InitializeHttpObjects()
        {
            if (string.IsNullOrEmpty(IPAddress))
                throw new ArgumentNullException("IPAddress", @"IP address cannot be null.");

            if (Port == 0)
                throw new ArgumentOutOfRangeException("Port", @"HTTP Port cannot be zero.");

            // KeepAlive reuses the HTTP connection between queries.
            httpClient = new HttpClient {KeepAlive = true};

            httpRequest =new HttpClientRequest();
            httpRequest.Url.Parse(string.Format(@"http://{0}:{1}/jsonrpc", IPAddress, Port));
            
            httpRequest.Encoding = UTF8Encoding.UTF8;
            httpRequest.Header.ContentType = @"application/json";

            httpRequest.RequestType = RequestType.Post;

            //Add Basic Authentication - if user specified.
            if (!string.IsNullOrEmpty(Username))
            {
                // A user name with an empty password adds no Authorization header at all, so the
                // request is sent without a login.
                if (string.IsNullOrEmpty(Password))
                    return;

                // Basic auth encodes "user:pass" in ISO-8859-1, then Base64; e.g. "kodi:pw"
                // becomes "a29kaTpwdw==".
                string userAuthentication = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(Username + ":" + Password));
                httpRequest.Header.AddHeader(new HttpHeader(@"Authorization", @"Basic " + userAuthentication));
            }
        }


        /// <summary>Queries Kodi web server for a JSON RPC object with a string response.</summary>
        /// <param name="method">method to use for query (or message handler for debugging)</param>
        /// <param name="jsonRequest">JSON Command to send to Kodi</param>
        /// <returns></returns>
        public string QueryKodi(string method, string jsonRequest)
        {
            if (string.IsNullOrEmpty(jsonRequest))
                return null;

            // The lock guards the shared httpRequest body; without it two threads could overwrite
            // each other's ContentBytes before Dispatch.
            lock (thisLock)
            {
                try
                {
                    httpRequest.ContentBytes = UTF8Encoding.UTF8.GetBytes(jsonRequest);
                    httpRequest.ContentSource = ContentSource.ContentBytes;

                    // Timeout is applied only when enabled; turning TimeoutEnabled off later does
                    // not reset httpClient, which keeps its last values.
                    if (TimeoutEnabled)
                    {
                        httpClient.TimeoutEnabled = true;
                        httpClient.Timeout = Timeout;
                    }

                    using (HttpClientResponse rsp = httpClient.Dispatch(httpRequest))
                    {
                        return UTF8Encoding.UTF8.GetString(rsp.ContentBytes, 0, rsp.ContentLength);
                    }
                }
                catch
                {
                    // On any failure the client and request are rebuilt so the next query does not
                    // reuse a broken connection, then the original error is rethrown.
                    InitializeHttpObjects();
                    throw;
                }
            }
        }


        /// <summary>Queries Kodi web server for a JSON RPC object with a batched response.</summary>
        /// <typeparam name="T">Expecting a collection of objects to be returned - should be a collection such as ListView or ActiveListView. </typeparam>
        /// <param name="serializer">Preconfigured JSON Serializer</param>
        /// <param name="jsonRequest">JSON Command to send to Kodi</param>
        /// <returns></returns>
        public JsonRpcResponse<T>[] BatchQueryKodiRpc<T>(JsonSerializer serializer, string jsonRequest)
        {
            // Null or empty input returns null instead of sending a request.
            if (string.IsNullOrEmpty(jsonRequest))
                return null;

            lock (thisLock)
            {
                httpRequest.ContentBytes = UTF8Encoding.UTF8.GetBytes(jsonRequest);
                httpRequest.ContentSource = ContentSource.ContentBytes;

                if (TimeoutEnabled)
                {
                    httpClient.TimeoutEnabled = true;
                    httpClient.Timeout = Timeout;
                }

                try
                {
                    using (var rsp = httpClient.Dispatch(httpRequest))
                    using (var stream = rsp.ContentStream)
                    using (var sr = new StreamReader(stream, UTF8Encoding.UTF8))
                    using (var jtr = new JsonTextReader(sr))
                    {
                        // Expects a JSON array with one reply object per request in the batch.
                        return serializer.Deserialize<JsonRpcResponse<T>[]>(jtr);
                    }
                }
                catch
                {
                    InitializeHttpObjects();
                    throw;
                }
            }
        }

        /// <summary>Queries Kodi web server for a JSON RPC object with a single response.</summary>
        /// <typeparam name="T">Expecting a single object to be returned - should be a collection such as ListView or ActiveListView. </typeparam>
        /// <param name="serializer">Preconfigured JSON Serializer</param>
        /// <param name="jsonRequest">JSON Command to send to Kodi</param>
        /// <returns></returns>
        public JsonRpcResponse<T> QueryKodiRpc<T>(JsonSerializer serializer, string jsonRequest)
        {
            if (string.IsNullOrEmpty(jsonRequest))
                return null;

            JsonRpcResponse<T> rpcResponse;
            
            lock (thisLock)
            {
                httpRequest.ContentBytes = UTF8Encoding.UTF8.GetBytes(jsonRequest);
                httpRequest.ContentSource = ContentSource.ContentBytes;

                if (TimeoutEnabled)
                {
                    httpClient.TimeoutEnabled = true;
                    httpClient.Timeout = Timeout;
                }

                try
                {
                    using (var rsp = httpClient.Dispatch(httpRequest))
                    using (var stream = rsp.ContentStream)
                    using (var sr = new StreamReader(stream, UTF8Encoding.UTF8))
                    using (var jtr = new JsonTextReader(sr))
                        rpcResponse = serializer.Deserialize<JsonRpcResponse<T>>(jtr);
                }
                catch (Exception ex)
                {
                    // Unlike the other queries, this one wraps the error in an
                    // ApplicationException; the original is kept as InnerException.
                    InitializeHttpObjects();
                    throw new ApplicationException("Error in HttpClientWrapper.QueryKodiRpc()", ex);
                }
            }
            return rpcResponse;
        }
    }
}
