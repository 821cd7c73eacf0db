/*
 * Wraps Kodi's VideoLibrary methods and raises the VideoLibrary.OnUpdate notification. Requests go
 * through the shared KodiRpc, which leaves null members out of the parameter object, so null
 * optional arguments fall back to Kodi's defaults; errors are thrown as KodiRpcException. OnUpdate
 * is not fed by any request here: KodiClient parses the notification stream and calls
 * RaiseOnUpdate from its receive handler, inside the lock on its splitter, so subscribers run on
 * that thread one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KodiSimplSharp.List;
using KodiSimplSharp.Methods.VideoLibrary;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's VideoLibrary.* methods and notifications.</summary>
    public class VideoLibraryMethods
    {
        private readonly KodiRpc rpc;

        /// <summary>Notification VideoLibrary.OnUpdate (sender, data).</summary>
        public event Action<string, OnUpdateVideoLibraryDataType> OnUpdate;

        internal VideoLibraryMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        public GetMoviesResponse GetMovies(global::KodiSimplSharp.Video.Fields.Movie properties = null, Limits limits = null, Sort sort = null, object filter = null)
        {
            return rpc.Call<GetMoviesResponse>("VideoLibrary.GetMovies", new { properties = properties, limits = limits, sort = sort, filter = filter });
        }

        /// <summary>
        /// The two GetMovieDetails overloads build the same request; this one takes the typed field
        /// set and the next one raw field names.
        /// </summary>
        public GetMovieDetailsResponse GetMovieDetails(int movieid, global::KodiSimplSharp.Video.Fields.Movie properties)
        {
            return rpc.Call<GetMovieDetailsResponse>("VideoLibrary.GetMovieDetails", new { movieid = movieid, properties = properties });
        }

        public GetMovieDetailsResponse GetMovieDetails(int movieid, string[] properties)
        {
            return rpc.Call<GetMovieDetailsResponse>("VideoLibrary.GetMovieDetails", new { movieid = movieid, properties = properties });
        }

        /// <summary>One VideoLibrary.GetMovieDetails per id, sent as one batch; the answers keep the order of the ids.</summary>
        public GetMovieDetailsResponse[] GetMovieDetailsArray(IEnumerable<int> movieids, global::KodiSimplSharp.Video.Fields.Movie properties)
        {
            // Each movie id becomes its own request in one batch. An empty movieids returns an
            // empty array without a call to Kodi, and a missing or failed answer for any id makes
            // the whole call throw.
            return rpc.CallBatch<GetMovieDetailsResponse>("VideoLibrary.GetMovieDetails", movieids.Select(id => (object)new { movieid = id, properties = properties }));
        }

        /// <summary>
        /// Limits and filter are not passed, so only properties and sort reach Kodi.
        /// </summary>
        public GetMoviesResponse GetRecentlyAddedMovies(global::KodiSimplSharp.Video.Fields.Movie properties, Sort sort)
        {
            return rpc.Call<GetMoviesResponse>("VideoLibrary.GetRecentlyAddedMovies", new { properties = properties, sort = sort });
        }

        public GetTVShowsResponse GetTVShows(global::KodiSimplSharp.Video.Fields.TVShow properties = null, Limits limits = null, Sort sort = null, object filter = null)
        {
            return rpc.Call<GetTVShowsResponse>("VideoLibrary.GetTVShows", new { properties = properties, limits = limits, sort = sort, filter = filter });
        }

        public GetSeasonsResponse GetSeasons(int tvshowid, global::KodiSimplSharp.Video.Fields.Season properties, Limits limits, Sort sort)
        {
            // tvshowid is a plain int, so it is always sent, even 0; only null properties, limits
            // or sort are dropped.
            return rpc.Call<GetSeasonsResponse>("VideoLibrary.GetSeasons", new { tvshowid = tvshowid, properties = properties, limits = limits, sort = sort });
        }

        /// <summary>VideoLibrary.GetEpisodes; a null or 0 tvshowid (a context with no show, e.g. a search) leaves out the show and the season: all episodes.</summary>
        public GetEpisodesResponse GetEpisodes(int? tvshowid = null, int? season = null, global::KodiSimplSharp.Video.Fields.Episode properties = null, Limits limits = null, Sort sort = null, object filter = null)
        {
            // A null compares as not greater than 0, so null and 0 (and negatives) take this
            // branch. For example, tvshowid 0 with season 2 becomes null and null, and both keys
            // vanish from the request; tvshowid 7 with season 2 is sent unchanged. A season given
            // without a valid show is discarded.
            if (!(tvshowid > 0))
                tvshowid = season = null;
            return rpc.Call<GetEpisodesResponse>("VideoLibrary.GetEpisodes", new { tvshowid = tvshowid, season = season, properties = properties, limits = limits, sort = sort, filter = filter });
        }

        public GetEpisodeDetailsResponse GetEpisodeDetails(int episodeid, string[] properties)
        {
            return rpc.Call<GetEpisodeDetailsResponse>("VideoLibrary.GetEpisodeDetails", new { episodeid = episodeid, properties = properties });
        }

        /// <summary>One VideoLibrary.GetEpisodeDetails per id, sent as one batch; the answers keep the order of the ids.</summary>
        public GetEpisodeDetailsResponse[] GetEpisodeDetailsArray(IEnumerable<int> episodeids, global::KodiSimplSharp.Video.Fields.Episode properties)
        {
            // The same batch pattern as the movie variant: answers are matched to the ids by
            // request id and returned in the order of episodeids.
            return rpc.CallBatch<GetEpisodeDetailsResponse>("VideoLibrary.GetEpisodeDetails", episodeids.Select(id => (object)new { episodeid = id, properties = properties }));
        }

        public GetEpisodesResponse GetRecentlyAddedEpisodes(global::KodiSimplSharp.Video.Fields.Episode properties, Sort sort)
        {
            return rpc.Call<GetEpisodesResponse>("VideoLibrary.GetRecentlyAddedEpisodes", new { properties = properties, sort = sort });
        }

        /// <summary>Sets the watched state; a null lastplayed is left out.</summary>
        public string SetMovieDetails(int movieid, int playcount, string lastplayed)
        {
            // playcount is always sent, so 0 marks the movie unwatched; a null lastplayed is left
            // out rather than sent as null.
            return rpc.Call<string>("VideoLibrary.SetMovieDetails", new { movieid = movieid, playcount = playcount, lastplayed = lastplayed });
        }

        public string SetEpisodeDetails(int episodeid, int playcount, string lastplayed)
        {
            // The same rule as SetMovieDetails: playcount is always sent and a null lastplayed is
            // dropped.
            return rpc.Call<string>("VideoLibrary.SetEpisodeDetails", new { episodeid = episodeid, playcount = playcount, lastplayed = lastplayed });
        }

        /// <summary>VideoLibrary.Scan; without showdialogs Kodi's default applies.</summary>
        public string Scan(bool? showdialogs = null)
        {
            return rpc.Call<string>("VideoLibrary.Scan", new { showdialogs = showdialogs });
        }

        public string Clean(bool? showdialogs = null)
        {
            // As with Scan, a null showdialogs leaves params empty.
            return rpc.Call<string>("VideoLibrary.Clean", new { showdialogs = showdialogs });
        }

        internal void RaiseOnUpdate(string sender, OnUpdateVideoLibraryDataType data)
        {
            // Copying the delegate to a local first means an unsubscribe between the check and the
            // call cannot turn it null.
            var handler = OnUpdate;
            if (handler != null) handler(sender, data);
        }
    }
}
