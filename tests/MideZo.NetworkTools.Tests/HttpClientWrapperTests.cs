/*
 * Tests HttpClientWrapper against the Kodi host's JSON-RPC over HTTP: the raw answer, a typed
 * single reply, Kodi's error for an unknown method, a batch whose replies are matched by id, and
 * the empty result when the password is wrong. Each test builds a fresh wrapper through
 * KodiHost.Http.
 */
using System.Linq;
using MideZo.NetworkTools.RPC;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MideZo.NetworkTools.Tests
{
    public class HttpClientWrapperTests
    {
        /// <summary>
        /// The id 7 is checked in the reply to show that answers carry the request's id.
        /// </summary>
        private const string VersionCall = @"{""jsonrpc"":""2.0"",""method"":""JSONRPC.Version"",""id"":7}";

        [Fact]
        public void QueryKodi_returns_the_json_answer()
        {
            // QueryKodi returns the answer body as a plain string, which is parsed here.
            string answer = KodiHost.Http().QueryKodi("JSONRPC.Version", VersionCall);

            JObject reply = JObject.Parse(answer);
            Assert.Equal(7, (int)reply["id"]);
            Assert.True((int)reply["result"]["version"]["major"] > 0);
        }

        [Fact]
        public void QueryKodiRpc_returns_the_result_with_its_id()
        {
            JsonRpcResponse<JObject> reply = KodiHost.Http().QueryKodiRpc<JObject>(new JsonSerializer(), VersionCall);

            Assert.Equal(7, reply.id);
            Assert.Null(reply.Error);
            Assert.True((int)reply.Result["version"]["major"] > 0);
        }

        [Fact]
        public void QueryKodiRpc_gives_kodis_error_for_an_unknown_method()
        {
            JsonRpcResponse<JObject> reply = KodiHost.Http().QueryKodiRpc<JObject>(new JsonSerializer(),
                @"{""jsonrpc"":""2.0"",""method"":""JSONRPC.NoSuchMethod"",""id"":3}");

            // -32601 is JSON-RPC 2.0's "method not found" code, passed on in Error.
            Assert.Equal(-32601, reply.Error.Code);
        }

        [Fact]
        public void BatchQueryKodiRpc_gives_one_reply_per_call_matched_by_id()
        {
            // Replies are looked up by id with Single, so the test does not depend on their order
            // and fails on a missing or duplicate id.
            JsonRpcResponse<JToken>[] replies = KodiHost.Http().BatchQueryKodiRpc<JToken>(new JsonSerializer(),
                @"[{""jsonrpc"":""2.0"",""method"":""JSONRPC.Ping"",""id"":1},{""jsonrpc"":""2.0"",""method"":""JSONRPC.Version"",""id"":2}]");

            Assert.Equal(2, replies.Length);
            Assert.Equal("pong", (string)replies.Single(r => r.id == 1).Result);
            Assert.True((int)replies.Single(r => r.id == 2).Result["version"]["major"] > 0);
        }

        [Fact]
        public void A_wrong_password_gets_no_answer()
        {
            // Kodi answers 401 with an empty body; the wrapper raises nothing and hands on no reply.
            HttpClientWrapper http = KodiHost.Http("wrong");

            // The raw call yields an empty string, while the typed and batch calls yield null.
            Assert.Equal("", http.QueryKodi("JSONRPC.Version", VersionCall));
            Assert.Null(http.QueryKodiRpc<JObject>(new JsonSerializer(), VersionCall));
            Assert.Null(http.BatchQueryKodiRpc<JObject>(new JsonSerializer(), "[" + VersionCall + "]"));
        }
    }
}
