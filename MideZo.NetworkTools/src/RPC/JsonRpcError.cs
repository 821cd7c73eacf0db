namespace MideZo.NetworkTools.RPC
{
    /// <summary>
    /// Error object of a JSON-RPC response; distinct from the HTTP status, so a 200 reply can still
    /// carry one.
    /// </summary>
    public class JsonRpcError
    {
        /// <summary>Error code distinct from HTTP Status Code</summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        /// <summary>Error message returned from JSON Response</summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
