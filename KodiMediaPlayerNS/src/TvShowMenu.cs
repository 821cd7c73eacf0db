/*
 * Lists TV shows from the Kodi video library sorted by title, optionally filtered by a title
 * substring and by unwatched status from the shared context. Load fetches the shows and builds one
 * item per kept show, each leading to the season menu. It records a poster URL or null beside each
 * item, so posterUrls stays index-aligned with the items for the favourites action. CloneContext
 * hands the selected show's ID to the next menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;
using KodiSimplSharp.Files;
using KodiSimplSharp.List;
using KodiSimplSharp.Methods.VideoLibrary;
using KodiSimplSharp.Video.Details;
using KodiSimplSharp.Video.Fields;

internal sealed class TvShowMenu : KodiMenuBase
{
    protected IList<String> posterUrls = new List<string>();

    public TvShowMenu()
    {
        SetContext(new KodiMenuContext());
        SetMenuID(KodiMenuIDs.TV_SHOW_MENU);
        SetTitleProvider(() => ResourceManager.Translate("TV Shows"));
        SetSubtitle(String.Empty);
        SetSort(new KodiSimplSharp.List.Sort(true, KodiSimplSharp.List.Sort.methodEnum.title,
            KodiSimplSharp.List.Sort.orderEnum.ascending));
    }

    public override bool Load()
    {
        // Refetching is skipped only when items exist and the menu is not flagged ready; any other
        // state reloads from the library.
        if (GetItems() != null && GetItems().Count != 0 && !IsReady())
            return true;

        var tvShows = GetClient().VideoLibrary.GetTVShows(GetFieldsForTVShows(), GetLimits(), GetSort(), BuildFilterArgs());

        if (tvShows == null || tvShows.tvshows == null)
        {
            throw new NullReferenceException("TV Show list is empty. Is Kodi's library empty?");
        }
        var tvShowsArray = tvShows.tvshows;
        SetItems(new List<KodiMenuItem>());
        posterUrls = new List<string>();
        foreach (var tvshow in tvShowsArray)
        {
            // Skipping a show here also skips its poster entry, so both lists drop it together and
            // stay aligned.
            if (GetContext().UnWatched && tvshow.playcount > 0) continue;
            var item = new KodiMenuItem
            {
                // create our list item
                ID = tvshow.tvshowid,
                Label = tvshow.label,
            };
            if (tvshow.art != null && !String.IsNullOrEmpty(tvshow.art.poster))
            {
                item.icon = ThumbnailGenerator.DecodeThumbnailUri(tvshow.art.poster);
                posterUrls.Add(tvshow.art.poster);
            }
            else
                posterUrls.Add(null);
            item.GoToMenuID = KodiMenuIDs.TV_SEASON_MENU;
            GetItems().Add(item);
        }
        // With no title filter the menu is marked not ready, so the next Load with items present
        // returns early; a filtered load leaves the flag unchanged.
        if (String.IsNullOrEmpty(GetContext().Contains))
        {
            SetReady(false);
        }
        SetSubtitle(String.Format(ResourceManager.Translate("Found {0:d} items"), GetItems().Count));
        // Example: one show gives "Found 1 items", which becomes "Found 1 item"; the Replace only
        // matches if the translation keeps the English word.
        if (GetItems().Count == 1)
            SetSubtitle(GetSubtitle().Replace("items", "item"));
        return true;
    }

    public override bool PlayFirst()
    {
        if (!GetContextOptions().Contains("PlayAll"))
            return false;
        // Opens the player in video party mode rather than queueing the listed shows.
        GetClient().Player.Open(KodiSimplSharp.Methods.Player.PartyModeType.VideoType);
        return true;
    }

    private static KodiSimplSharp.Video.Fields.TVShow GetFieldsForTVShows()
    {
        return new KodiSimplSharp.Video.Fields.TVShow { TVShowItem.Art, TVShowItem.Genre, TVShowItem.Year, TVShowItem.Playcount };
    }

    /// <summary>
    /// Creates the pop up menu for a TV show.
    /// </summary>
    public override MenuStatusMsg BuildOptions()
    {
        SetPopUpType(KodiMenuIDs.PopUPType.ListItem);
        // The title comes from the item at GetStartOffset(), not from an index passed in.
        var mu = new MenuStatusMsg
        {
            text = GetItems()[GetStartOffset()].Label,
            timeoutSec = 0,
            userInputRequired = "confirmation",
            initialUserInput = String.Empty,
            textForItems = new[] { "Add to Favorites", "Cancel" },
            localExit = false,
            show = true
        };

        return mu;
    }

    protected override void OnListItemAction(int option, int itemIndex)
    {
        switch (option)
        {
            case 1:
                // Add to favorites
                var path = String.Format("videodb://tvshows/titles/{0}/", GetItems()[itemIndex].ID);
                GetClient().Favourites.AddWindowFavourite(GetItems()[itemIndex].Label, "videos", path, posterUrls[itemIndex]);
                break;
        }
    }

    public override KodiMenuContext CloneContext()
    {
        var context = base.CloneContext();
        context.TvShowID = GetSelectedItem().ID;
        return context;
    }

    protected object BuildFilterArgs()
    {
        // Without search text the request carries no filter argument.
        if (String.IsNullOrEmpty(GetContext().Contains))
            return null;
        return new FilterRule<string, string, string>("title", "contains", GetContext().Contains);
    }
}
