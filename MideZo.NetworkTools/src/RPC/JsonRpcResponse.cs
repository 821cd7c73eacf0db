/*
 * Holds one JSON-RPC reply mapped from result, id and error; HttpClientWrapper deserializes single
 * replies or arrays of it.
 */
namespace MideZo.NetworkTools.RPC
{
    public class JsonRpcResponse<T>
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "result")]
        public T Result { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "id")]
        public int id { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "error")]
        public JsonRpcError Error { get; set; }
    }
}
