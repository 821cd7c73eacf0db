/*
 * Wraps Kodi's Files methods over the shared KodiRpc; null arguments are left out of the request,
 * and errors arrive as KodiRpcException.
 */
using KodiSimplSharp.List;
using KodiSimplSharp.Methods;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's Files.* methods.</summary>
    public class FilesMethods
    {
        private readonly KodiRpc rpc;

        internal FilesMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        public GetSourcesResponse GetSources(global::KodiSimplSharp.Files.Media media)
        {
            return rpc.Call<GetSourcesResponse>("Files.GetSources", new { media = media });
        }

        public GetDirectoryResponse GetDirectory(string directory, global::KodiSimplSharp.Files.Media media, Sort sort)
        {
            // Forwards to the full overload with properties and limits null, so neither appears in
            // the request and Kodi's defaults apply.
            return GetDirectory(directory, media, null, sort, null);
        }

        public GetDirectoryResponse GetDirectory(string directory, global::KodiSimplSharp.Files.Media media, global::KodiSimplSharp.List.Fields.Files properties, Sort sort, Limits limits = null)
        {
            return rpc.Call<GetDirectoryResponse>("Files.GetDirectory", new { directory = directory, media = media, properties = properties, sort = sort, limits = limits });
        }
    }
}
