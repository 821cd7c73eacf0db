/*
 * Wraps Kodi's AudioLibrary methods over the KodiRpc that KodiClient shares among all of its
 * sub-objects. Each method builds an anonymous object whose member names are Kodi's parameter
 * names and hands it to Call or CallBatch. Those drop null members, so an omitted optional
 * argument lets Kodi's default apply. A JSON-RPC error or a missing answer is thrown as a
 * KodiRpcException rather than returned as null.
 */
using System.Collections.Generic;
using System.Linq;
using KodiSimplSharp.List;
using KodiSimplSharp.Methods;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's AudioLibrary.* methods.</summary>
    public class AudioLibraryMethods
    {
        /// <summary>
        /// Shared with the other sub-objects, so request ids from its single counter stay unique
        /// across all of them.
        /// </summary>
        private readonly KodiRpc rpc;

        internal AudioLibraryMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        /// <summary>
        /// With no arguments every member is null, and the request carries an empty params object,
        /// so all four fall back to Kodi's defaults.
        /// </summary>
        public GetAlbumsResponse GetAlbums(global::KodiSimplSharp.Audio.Fields.Album properties = null, Limits limits = null, Sort sort = null, object filter = null)
        {
            return rpc.Call<GetAlbumsResponse>("AudioLibrary.GetAlbums", new { properties = properties, limits = limits, sort = sort, filter = filter });
        }

        public GetAlbumDetailsResponse GetAlbumDetails(int albumid, string[] properties)
        {
            return rpc.Call<GetAlbumDetailsResponse>("AudioLibrary.GetAlbumDetails", new { albumid = albumid, properties = properties });
        }

        /// <summary>
        /// The two bools are not nullable, so false is always sent explicitly; only null object
        /// arguments are left out.
        /// </summary>
        public GetArtistsResponse GetArtists(bool albumartistsonly, bool allroles, global::KodiSimplSharp.Audio.Fields.Artist properties, Limits limits, Sort sort, object filter)
        {
            return rpc.Call<GetArtistsResponse>("AudioLibrary.GetArtists", new { albumartistsonly = albumartistsonly, allroles = allroles, properties = properties, limits = limits, sort = sort, filter = filter });
        }

        public GetArtistDetailsResponse GetArtistDetails(int artistid, string[] properties)
        {
            return rpc.Call<GetArtistDetailsResponse>("AudioLibrary.GetArtistDetails", new { artistid = artistid, properties = properties });
        }

        public GetGenresResponse GetGenres(global::KodiSimplSharp.Library.Fields.Genre properties, Limits limits, Sort sort)
        {
            return rpc.Call<GetGenresResponse>("AudioLibrary.GetGenres", new { properties = properties, limits = limits, sort = sort });
        }

        public GetSongsResponse GetSongs(global::KodiSimplSharp.Audio.Fields.Song properties = null, Limits limits = null, Sort sort = null, object filter = null)
        {
            return rpc.Call<GetSongsResponse>("AudioLibrary.GetSongs", new { properties = properties, limits = limits, sort = sort, filter = filter });
        }

        public GetSongDetailsResponse GetSongDetails(int songid, string[] properties)
        {
            return rpc.Call<GetSongDetailsResponse>("AudioLibrary.GetSongDetails", new { songid = songid, properties = properties });
        }

        /// <summary>One AudioLibrary.GetSongDetails per id, sent as one batch; the answers keep the order of the ids.</summary>
        public GetSongDetailsResponse[] GetSongDetailsArray(IEnumerable<int> songids, global::KodiSimplSharp.Audio.Fields.Song properties)
        {
            // Each id becomes its own request with a fresh request id. An empty songids returns an
            // empty array without contacting Kodi. If any one answer is missing or an error, the
            // whole call throws and no partial array comes back.
            return rpc.CallBatch<GetSongDetailsResponse>("AudioLibrary.GetSongDetails", songids.Select(id => (object)new { songid = id, properties = properties }));
        }

        /// <summary>AudioLibrary.Scan; without showdialogs Kodi's default applies.</summary>
        public string Scan(bool? showdialogs = null)
        {
            // A null showdialogs is dropped by the serializer and params is sent empty; true or
            // false is sent as given.
            return rpc.Call<string>("AudioLibrary.Scan", new { showdialogs = showdialogs });
        }

        public string Clean(bool? showdialogs = null)
        {
            return rpc.Call<string>("AudioLibrary.Clean", new { showdialogs = showdialogs });
        }
    }
}
