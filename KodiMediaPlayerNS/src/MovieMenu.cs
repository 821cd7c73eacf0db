/*
 * Shows the movie library as a menu, sorted by title by default, with an advanced pop-up that
 * re-sorts by title, year, rating or genre. Load asks Kodi for movies with a fixed field set,
 * optionally filtered by the menu context to unwatched titles or a title search. Load also
 * subscribes once to video-library updates so a changed movie's row is rebuilt in place. Item
 * actions play, queue, favourite or toggle a movie's watched state, and the resume pop-up offers
 * either the stored position or the start. Playing clears the video, audio and picture playlists
 * and opens the video playlist at position 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.SimplSharp;
using Crestron.CRPC.MediaPlayer;

using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;

using KodiSimplSharp.List;
using KodiSimplSharp.Playlist;

using Movie = KodiSimplSharp.Video.Details.Movie;
using MovieFields = KodiSimplSharp.Video.Fields.Movie;
using MovieField = KodiSimplSharp.Video.Fields.MovieItem;
using OptionsType = KodiSimplSharp.Methods.Player.OptionsType;
using OnUpdateVideoLibraryDataType = KodiSimplSharp.Methods.VideoLibrary.OnUpdateVideoLibraryDataType;
using VideoType = KodiSimplSharp.Methods.VideoLibrary.VideoType;

///<summary>
/// On-screen menus for browsing the movies library.
///</summary>
internal class MovieMenu : KodiMenuBase
{
    /// <summary>
    /// Set only once the update handler is attached, so the subscription happens at most once per
    /// instance, and Load keeps retrying while the client or VideoLibrary is missing.
    /// </summary>
    private bool isRefreshMovieDetailsRegistered = false;

    public MovieMenu()
    {
        SetContext(new KodiMenuContext());
        SetTitleProvider(() => ResourceManager.Translate("Movies"));

        SetSubtitle("");

        SetMenuID(KodiMenuIDs.MOVIE_TITLE_MENU);
        SetAdvancedEnabled(true);
        
        SetSort(new Sort(true, Sort.methodEnum.title, Sort.orderEnum.ascending));
    }

    public override bool Load()
    {
        // A non-empty list is reused while the ready flag is false; a sort change sets it true,
        // which forces a new query. An empty or null list is always queried again.
        if ((GetItems() != null) && (GetItems().Count != 0) && !IsReady())
        {
            return true;
        }

        if (!isRefreshMovieDetailsRegistered)
        {
            RegisterRefreshMovieDetails();
        }

        // The filter is rebuilt from the context on every query, so changes to UnWatched or
        // Contains take effect; null means no filter.
        SetExtraData(BuildFilter());

        var response = GetClient().VideoLibrary.GetMovies(GetMovieFields(), GetLimits(), GetSort(), GetExtraData());
        // Kodi leaves the movie list out when nothing matches: only without a filter is that an error.
        if (response == null || (response.movies == null && GetExtraData() == null))
        {
            throw new NullReferenceException("Movie list is empty. Is Kodi's movie library empty?");
        }

        // With a filter and no matches the menu ends up empty with a "Found 0 items" subtitle.
        AddMovies(response.movies ?? new Movie[0]);

        // With search text set, the ready flag is left unchanged, so a menu already marked ready
        // queries Kodi again on its next Load.
        if (string.IsNullOrEmpty(GetContext().Contains))
        {
            SetReady(false);
        }

        return true;
    }

    protected void AddMovies(Movie[] movies)
    {
        SetItems(new List<KodiMenuItem>());
        // Set the item array to contain data.
        foreach (Movie m in movies)
        {
            var item = MakeKodiMenuItemFromKodiResponse(m);

            GetItems().Add(item);
        }

        SetSubtitle(string.Format(ResourceManager.Translate("Found {0:d} items"), GetItems().Count));
        if (GetItems().Count == 1) SetSubtitle(GetSubtitle().Replace("items", "item"));
    }

    void RegisterRefreshMovieDetails()
    {
        // If the client or VideoLibrary is not available yet, the flag stays false and the next
        // Load tries again.
        if ((GetClient() != null) && (GetClient().VideoLibrary != null))
        {
            GetClient().VideoLibrary.OnUpdate += RefreshMovieDetails;
            isRefreshMovieDetailsRegistered = true;
        }
    }

    void RefreshMovieDetails(string s, OnUpdateVideoLibraryDataType obj)
    {
        // Updates without an item, or for video types other than movies, are ignored.
        if (obj != null && obj.item != null)
        {
            var item = obj.item;
            if (item.type == VideoType.movie)
            {
                RefreshMovieDetails(item.id);
            }
        }
    }

    void RefreshMovieDetails(int id)
    {
        // Uses the same field set as Load, so the rebuilt row has the same content as one built by
        // a full load.
        var data = GetClient().VideoLibrary.GetMovieDetails(id, GetMovieFields());
        if (data == null || data.moviedetails == null)
        {
            CrestronConsole.PrintLine("KodiMovieMenu: Movie details are empty for id=" + id);
            return;
        }

        // Only the first row with a matching ID is replaced. A movie not in the current, possibly
        // filtered, list adds no row.
        for (int index = 0; index < GetItems().Count; index++)
        {
            if (GetItems()[index].ID == id)
            {
                GetItems()[index] = MakeKodiMenuItemFromKodiResponse(data.moviedetails);
                break;
            }
        }
    }

    /// <summary>
    /// Example: label "Alien", year 1979, rating 8.46, votes "900" gives "Alien (1979)" and
    /// "Rating: 8.5 (900 Votes)". Under a genre sort, or with a rating of 0, the genres are shown
    /// instead; with neither available the secondary label stays unset.
    /// </summary>
    KodiMenuItem MakeKodiMenuItemFromKodiResponse(Movie m)
    {
        var item = new KodiMenuItem();
        item.ID = m.movieid;
        item.Label = m.label;

        // Year to the right of title
        if (m.year > 0)
        {
            item.Label = item.Label + " (" + m.year + ")";
        }

        if (m.rating > 0 && GetSort().method != Sort.methodEnum.genre)
        {
            item.SecondaryLabel = string.Format("{0}: {1}", ResourceManager.Translate("Rating"), m.rating.ToString("F1"));
            if (!string.IsNullOrEmpty(m.votes))
            {
                item.SecondaryLabel += string.Format(" ({0} {1})", m.votes, ResourceManager.Translate("Votes"));
            }
        }
        else if (m.genre != null && m.genre.Length > 0)
        {
            item.SecondaryLabel = ResourceManager.Translate("Genre") + ": " + KodiMediaPlayerNS.KodiUtils.Convert1DStringArray(m.genre);
        }
        
        // The resume position is read in seconds by CreateStatus. A playcount above 0 marks the
        // movie as watched.
        item.icon = ThumbnailGenerator.DecodeThumbnailUri(m.thumbnail);

        item.watched = m.playcount > 0;
        item.resumePoint = m.resume.position;
        return item;
    }

    public override bool PlayFirst()
    {
        return false;
    }

    public override bool Play(int item)
    {
        return PlayMedia(item, null);
    }
		
    private bool PlayMedia(int item, OptionsType optionsType)
    {
        // Clearing all three playlists means the chosen movie is the only entry when the video
        // playlist opens at position 0.
        ClearPlaylist(KodiPlayerType.Video);
        ClearPlaylist(KodiPlayerType.Audio);
        ClearPlaylist(KodiPlayerType.Picture);

        var menuItem = GetItems()[item];
        var movieItem = new MovieItem(menuItem.ID);

        GetClient().Playlist.Add((int)KodiPlayerType.Video, movieItem);

        var position = new PlaylistPosition<int, int>((int)KodiPlayerType.Video, 0);
        // A null optionsType opens the player with no options, which is the path Play uses.
        if (optionsType == null)
        {
            GetClient().Player.Open(position);
        }
        else
        {
            GetClient().Player.Open(position, optionsType);
        }

        return true;
    }

    private void QueueItem(int item)
    {
        var menuItem = GetItems()[item];
        // While video plays, the movie is appended to the video playlist; otherwise Play starts it
        // at once and clears the playlists first.
        if (IsPlayerActive(KodiPlayerType.Video))
        {
            var movieItem = new MovieItem(menuItem.ID);

            GetClient().Playlist.Add((int)KodiPlayerType.Video, movieItem);
        }
        else
        {
            Play(item);
        }
    }


    /// <summary>
    /// The four entries map to cases 1 to 4 of OnListItemAction. The last entry reads "Mark as
    /// watched" or "Mark as unwatched" according to the item's current watched flag.
    /// </summary>
    public override MenuStatusMsg BuildOptions()
    {
        SetPopUpType(KodiMenuIDs.PopUPType.ListItem);
        var popup = new MenuStatusMsg
        {
            text = GetItems()[GetStartOffset()].Label,
            timeoutSec = 0,
            userInputRequired = "confirmation",
            textForItems = new string[4]{ResourceManager.Translate("Play item"),
                             ResourceManager.Translate("Queue item"),
                             ResourceManager.Translate("Add to favourites"),
                             "Mark as " +
                             ((GetItems()[GetStartOffset()].watched) ?
                             "unwatched" :
                             "watched") },
            initialUserInput = "",
            show = true,
            localExit = false
        };
        return popup;
    }

    protected override void OnListItemAction(int itemVal, int focusIndex)
    {
        // itemVal is the 1-based entry chosen from the BuildOptions pop-up.
        switch (itemVal)
        {
            case 1:
                Play(focusIndex);
                break;

            case 2:
                QueueItem(focusIndex);
                break;

            case 3:
                // List rows carry no file path, so the movie's file and thumbnail are fetched just
                // for the favourite.
                var movie = GetClient().VideoLibrary.GetMovieDetails(GetItems()[focusIndex].ID, new string[] { "file", "thumbnail" }).moviedetails;
                GetClient().Favourites.AddMediaFavourite(movie.label, movie.file, movie.thumbnail);
                break;				
            case 4: 
                ToggleWatched(focusIndex);
                break;
        }
    }



    /// <summary>
    /// Both the text and the resume point come from the item at the start offset.
    /// </summary>
    public override MenuStatusMsg CreateStatus()
    {
        SetPopUpType(KodiMenuIDs.PopUPType.Resume);
        var popup = new MenuStatusMsg
        {
            text = GetItems()[GetStartOffset()].Label,
            timeoutSec = 0,
            userInputRequired = "confirmation",
            textForItems = new string[2],
            initialUserInput = "",
            show = true,
            localExit = false,
        };

        // For example, 3725 seconds shows "01h:02m:05s". Hours is the TimeSpan hour component (0
        // to 23), so whole days are not shown.
        var resumeTimeSpan = TimeSpan.FromSeconds(GetItems()[GetStartOffset()].resumePoint);

        popup.textForItems[0] = string.Format(ResourceManager.Translate("Resume from {0:s}"),
            string.Format("{0:D2}h:{1:D2}m:{2:D2}s", resumeTimeSpan.Hours, resumeTimeSpan.Minutes, resumeTimeSpan.Seconds));
        popup.textForItems[1] = ResourceManager.Translate("Play from beginning");

        return popup;
    }

    protected override void OnResumeAction(int itemVal, int focusIndex)
    {
        switch (itemVal)
        {
            // Resuming opens the movie item directly with resume set and does not clear the
            // playlists first; choice 2 goes through Play.
            case 1:
                var opt = new OptionsType();
                opt.resume = true;
                var menuItem = GetItems()[focusIndex];
                var movieItem = new MovieItem(menuItem.ID);
                GetClient().Player.Open(movieItem, opt);
                break;

            case 2:
                Play(focusIndex);
                break;
        }
    }

    /// <summary>
    /// The four entries map to cases 1 to 4 of OnItemSelected.
    /// </summary>
    public override MenuStatusMsg GetAdvancedPopUp()
    {
        SetPopUpType(KodiMenuIDs.PopUPType.AdvancedSettings);
        var popup = new MenuStatusMsg
        {
            text = ResourceManager.Translate("Sort method"),
            timeoutSec = 0,
            userInputRequired = "confirmation",
            textForItems = new string[]{ResourceManager.Translate("Title"),
			ResourceManager.Translate("Year"),
			ResourceManager.Translate("Rating"),
			ResourceManager.Translate("Genre")},
            initialUserInput = "",
            show = true,
            localExit = false,
        };
        return popup;
    }

    /// <summary>
    /// This field set is shared by Load and RefreshMovieDetails, and
    /// MakeKodiMenuItemFromKodiResponse reads these fields.
    /// </summary>
    protected static MovieFields GetMovieFields()
    {
        MovieFields props = new MovieFields();
        props.Add(MovieField.thumbnail);
        props.Add(MovieField.tagline);
        props.Add(MovieField.genre);
        props.Add(MovieField.year);
        props.Add(MovieField.playcount);
        props.Add(MovieField.dateadded);
        props.Add(MovieField.rating);
        props.Add(MovieField.votes);
        props.Add(MovieField.resume);
        return props;
    }

    protected override void OnItemSelected(int itemVal)
    {
        // Title and genre sort ascending; year and rating sort descending, so the newest or
        // highest-rated movies come first. Setting ready makes the next Load query Kodi again.
        switch (itemVal)
        {
            case 1:
                SetSort(new Sort(true, Sort.methodEnum.title, Sort.orderEnum.ascending));
                SetReady(true);
                break;
            case 2:
                SetSort(new Sort(true, Sort.methodEnum.year, Sort.orderEnum.descending));
                SetReady(true);
                break;
            case 3:
                SetSort(new Sort(true, Sort.methodEnum.rating, Sort.orderEnum.descending));
                SetReady(true);
                break;
            case 4:
                SetSort(new Sort(true, Sort.methodEnum.genre, Sort.orderEnum.ascending));
                SetReady(true);
                break;
        }
    }
		
	/// <summary>
	/// The local flag is flipped before Kodi is told. Marking a movie watched sends playcount 1
	/// with the current local time as last played; marking it unwatched sends 0 and a null
	/// last-played time.
	/// </summary>
	void ToggleWatched(int focusIndex)
        {	
            int playcount = 0; // Default is unwatched
            string lastplayed = null;

            if (!GetItems()[focusIndex].watched)
            {
                playcount = 1; // Mark as watched
                lastplayed = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            GetItems()[focusIndex].watched = !GetItems()[focusIndex].watched;
            
            // Send message to Kodi.

            GetClient().VideoLibrary.SetMovieDetails(GetItems()[focusIndex].ID, playcount, lastplayed);
        }

    /// <summary>
    /// Both context options set give a CombinedFilter of the two rules, one option gives that rule
    /// alone, and none gives null.
    /// </summary>
    protected object BuildFilter()
    {
        IList<object> filters = new List<object>();

		if (GetContext().UnWatched)
        {   // Unwatched
            filters.Add(new FilterRule<string, string, string>("playcount", "is", "0"));
        }
		if (!string.IsNullOrEmpty(GetContext().Contains))
        {
            // Search
            filters.Add(new FilterRule<string, string, string>("title", "contains", GetContext().Contains));
        }

        if (filters.Count == 1)
        {
            return filters[0];
        }
        if (filters.Count > 1)
        {
            object[] filtArray = filters.ToArray();
            return new CombinedFilter<object[]>(filtArray);
        }
        return null;
    }
}
