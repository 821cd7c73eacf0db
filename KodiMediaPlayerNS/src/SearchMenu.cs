/*
 * Runs one text search across the Kodi video and audio libraries and turns the results into a
 * summary menu. Load sends the search text from the menu context to six library queries in turn
 * and adds one entry for each category with matches, pointing at that category's menu and showing
 * the match count. If no category matches, a single entry with no target menu reports that nothing
 * was found.
 */
using KodiMediaPlayerNS.Menus.Data;

using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus;
using Crestron.CRPC.MediaPlayer;
using System.Collections.Generic;

using KodiSimplSharp;
using KodiSimplSharp.Audio.Details;
using KodiSimplSharp.Audio.Fields;
using KodiSimplSharp.List;
using KodiSimplSharp.Methods;
using KodiSimplSharp.Playlist;
using KodiSimplSharp.Player;
using KodiSimplSharp.Video.Details;
using KodiSimplSharp.Video.Fields;

using Crestron.SimplSharp;

internal sealed class SearchMenu : KodiMenuBase {
    public SearchMenu() {
        SetContext(new KodiMenuContext());
        SetMenuID(KodiMenuIDs.SEARCH_MENU);

        // The title is a delegate, so Translate runs each time the title is requested rather than
        // once here.
        SetTitleProvider(() => this.ResourceManager.Translate("Search"));
        SetSubtitle("");
        SetLoaded(false);

        SetItems(new List<KodiMenuItem>());
    }


    /// <summary>
    /// The item list is rebuilt from scratch on every call, so results from an earlier search never
    /// carry over.
    /// </summary>
    public override bool Load() {
        SetItems(new List<KodiMenuItem>());

        // This one filter object is reused by every query below. Its Value stays the search text,
        // while Field is reassigned before each call, so each query uses whichever field was set
        // last.
        var filter = new KodiFilterObject { Field = "title", Operator = "contains", Value = GetContext().Contains };

        KodiSimplSharp.Methods.VideoLibrary.GetMoviesResponse movies = this.GetClient().VideoLibrary.GetMovies(filter: filter);
        // A null response skips that category instead of adding an entry.
        if (movies != null) {
            if (movies.limits.total > 0) {
                // For example, 3 matching movies give the label "Movies (3)" when the resource is
                // untranslated.
                GetItems().Add(new KodiMenuItem { GoToMenuID = KodiMenuIDs.MOVIE_TITLE_MENU, Label = string.Format("{0} ({1})", this.ResourceManager.Translate("Movies"), movies.limits.total), SecondaryLabel = "" });
            }
        }

        KodiSimplSharp.Methods.VideoLibrary.GetTVShowsResponse tvshows = this.GetClient().VideoLibrary.GetTVShows(filter: filter);
        if (tvshows != null) {
            if (tvshows.limits.total > 0) {
                GetItems().Add(new KodiMenuItem { GoToMenuID = KodiMenuIDs.TV_SHOW_MENU, Label = string.Format("{0} ({1})", this.ResourceManager.Translate("TV Shows"), tvshows.limits.total), SecondaryLabel = "" });
            }
        }

        filter.Field = "title";
        KodiSimplSharp.Methods.VideoLibrary.GetEpisodesResponse episodes = this.GetClient().VideoLibrary.GetEpisodes(filter: filter);
        if (episodes != null) {
            if (episodes.limits.total > 0) {
                GetItems().Add( new KodiMenuItem { GoToMenuID = KodiMenuIDs.TV_EPISODE_MENU, Label = string.Format("{0} ({1})", this.ResourceManager.Translate("Episodes"), episodes.limits.total), SecondaryLabel = "" });
            }
        }

        filter.Field = "album";
        GetAlbumsResponse albums = this.GetClient().AudioLibrary.GetAlbums(filter: filter);
        if (albums != null) {
            if (albums.limits.total > 0) {
                GetItems().Add(new KodiMenuItem { GoToMenuID = KodiMenuIDs.MUSIC_ALBUM_MENU, Label = string.Format("{0} ({1})", this.ResourceManager.Translate("Albums"), albums.limits.total), SecondaryLabel = "" });
            }
        }

        filter.Field = "artist";
        GetArtistsResponse artists = this.GetClient().AudioLibrary.GetArtists(false, false, null, null, null, filter);
        if (artists != null) {
            if (artists.limits.total > 0) {
                GetItems().Add(new KodiMenuItem { GoToMenuID = KodiMenuIDs.MUSIC_ARTIST_MENU, Label = string.Format("{0} ({1})", this.ResourceManager.Translate("Artists"), artists.limits.total), SecondaryLabel = "" });
            }
        }

        filter.Field = "title";
        GetSongsResponse songs = this.GetClient().AudioLibrary.GetSongs(filter: filter);
        if (songs != null) {
            if (songs.limits.total > 0) {
                GetItems().Add(new KodiMenuItem { GoToMenuID = KodiMenuIDs.MUSIC_SONG_MENU, Label = string.Format("{0} ({1})", this.ResourceManager.Translate("Songs"), songs.limits.total), SecondaryLabel = "" });
            }
        }

        // This is reached only when no category had a positive total. The translated pattern gets
        // the search text in single quotes, so a search for star shows 'star' not found.
        if (GetItems().Count == 0) {
            GetItems().Add(new KodiMenuItem { GoToMenuID = KodiMenuIDs.NO_MENU, Label = string.Format(this.ResourceManager.Translate("{0:s} not found"), $"'{GetContext().Contains}'"), SecondaryLabel = "" });
        }

        // Returns true whether or not any category matched.
        return true;
    }


    /// <summary>
    /// Play, PlayFirst and SelectItem all return false, because this summary list's entries carry
    /// GoToMenuID targets rather than playable IDs.
    /// </summary>
    public override bool PlayFirst() {
        return false;
    }

    public override bool Play(int index) {
        return false;
    }

    public override bool SelectItem(int index) {
        return false;
    }

    public override KodiMenuContext CloneContext() {
        // Sets TvSeasonID on the object that Clone returned, then hands that object to the caller.
        var rc = (KodiMenuContext)GetContext().Clone();
        rc.TvSeasonID = 999999;
        return rc;
    }
}
