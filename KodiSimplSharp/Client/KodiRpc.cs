using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MideZo.NetworkTools;
using MideZo.NetworkTools.RPC;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace KodiSimplSharp.Client
{
    /// <summary>
    /// Sends JSON-RPC 2.0 requests to Kodi's web server and returns the typed result. A JSON-RPC
    /// error is thrown as a KodiRpcException carrying Kodi's message.
    /// </summary>
    internal class KodiRpc
    {
        private readonly HttpClientWrapper http;
        private int lastId;

        /// <summary>
        /// Null parameters are left out (Kodi rejects e.g. "tvshowid":null). Property names start in
        /// lower case, as all of Kodi's keys do, so PascalCase anonymous filters such as
        /// { Field, Operator, Value } reach Kodi as field/operator/value.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }
        };

        public static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

        public KodiRpc(string ipAddress, uint httpPort, string username, string password)
        {
            http = new HttpClientWrapper(ipAddress, httpPort, username, password);
        }

        private string Request(string method, object parameters, int id)
        {
            return JsonConvert.SerializeObject(new { jsonrpc = "2.0", method = method, @params = parameters, id = id }, Settings);
        }

        /// <summary>Calls one Kodi method; parameters is an object whose members are Kodi's parameter names, or null.</summary>
        public T Call<T>(string method, object parameters)
        {
            return Result(method, http.QueryKodiRpc<T>(Serializer, Request(method, parameters, Interlocked.Increment(ref lastId))), "no answer");
        }

        /// <summary>Calls one Kodi method once per parameter object in a single batch; the results keep the order of the parameters.</summary>
        public T[] CallBatch<T>(string method, IEnumerable<object> parameters)
        {
            var ids = new List<int>();
            var requests = new List<string>();
            foreach (object p in parameters)
            {
                int id = Interlocked.Increment(ref lastId);
                ids.Add(id);
                requests.Add(Request(method, p, id));
            }
            if (requests.Count == 0)
                return new T[0];

            JsonRpcResponse<T>[] responses = http.BatchQueryKodiRpc<T>(Serializer, "[" + string.Join(",", requests) + "]");
            if (responses == null)
                throw new KodiRpcException(method, 0, "no answer");
            var result = new T[ids.Count];
            for (int i = 0; i < ids.Count; i++)
                result[i] = Result(method, responses.FirstOrDefault(r => r != null && r.id == ids[i]), "no answer for request " + ids[i]);
            return result;
        }

        /// <summary>Kodi's result, or its JSON-RPC error (or the missing answer) thrown.</summary>
        private static T Result<T>(string method, JsonRpcResponse<T> response, string missing)
        {
            if (response == null)
                throw new KodiRpcException(method, 0, missing);
            if (response.Error != null)
                throw new KodiRpcException(method, response.Error.Code, response.Error.Message);
            return response.Result;
        }
    }

    /// <summary>A JSON-RPC error answered by Kodi.</summary>
    public class KodiRpcException : Exception
    {
        /// <summary>Kodi's JSON-RPC error code, e.g. -32602 for invalid parameters.</summary>
        public int Code { get; private set; }

        public KodiRpcException(string method, int code, string message)
            : base(string.Format("Kodi {0}: {1} ({2})", method, message, code))
        {
            Code = code;
        }
    }
}
