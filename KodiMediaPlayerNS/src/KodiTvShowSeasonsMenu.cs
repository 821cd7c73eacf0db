/*
 * Lists the seasons of the TV show held in the menu context and plays, queues or bookmarks the
 * episodes of a chosen season. Load fills the items and a parallel artworkUrls list, skipping
 * watched seasons when the context asks for unwatched ones. BuildOptions offers four choices, and
 * OnListItemAction maps choices 1 to 3 onto Play, QueueItem or a favourite. Every action keys off
 * the item ID, which holds the season number. CloneContext passes that number on to the episode
 * menu.
 */
using Crestron.CRPC.MediaPlayer;
using Crestron.SimplSharp;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;
using KodiSimplSharp.List;
using KodiSimplSharp.List.Fields;
using KodiSimplSharp.Methods;
using KodiSimplSharp.Methods.VideoLibrary;
using KodiSimplSharp.Video.Details;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class KodiTvShowSeasonsMenu : KodiMenuBase
{
    /// <summary>
    /// Kept index-aligned with the items, with null where a season has no poster, so
    /// OnListItemAction can look up a poster by the selected item's index.
    /// </summary>
    protected IList<string> artworkUrls;

    public KodiTvShowSeasonsMenu()
    {
        artworkUrls = new List<string>();
        SetContext(new KodiMenuContext());
        SetTitle("");
        SetSubtitle("");
        SetMenuID(KodiMenuIDs.TV_SEASON_MENU);
        SetSort(new Sort(true, KodiSimplSharp.List.Sort.methodEnum.label, KodiSimplSharp.List.Sort.orderEnum.ascending));
    }
    public override bool Load()
    {
        try
        {
            // Seasons come back sorted by label, ascending, as set in the constructor.
            GetSeasonsResponse tvSeasonMenu = GetClient().VideoLibrary.GetSeasons(GetContext().TvShowID, KodiGetTvSeasonsProperties(), GetLimits(), GetSort());

            Season[] seasons = tvSeasonMenu.seasons;
            SetItems(new List<KodiMenuItem>());
            artworkUrls = new List<string>();
            foreach (Season tvSeason in seasons)
            {
                // When UnWatched is set, seasons with a play count above zero are skipped.
                // playAddEpisodes applies the same rule to episodes.
                if (!(GetContext().UnWatched && tvSeason.playcount > 0))
                {
                    var item = new KodiMenuItem();
                    item.ID = tvSeason.season;
                    item.Label = tvSeason.label;

                    if (tvSeason.art != null && !string.IsNullOrEmpty(tvSeason.art.seasonposter))
                    {
                        item.icon = ThumbnailGenerator.DecodeThumbnailUri(tvSeason.art.seasonposter);
                        artworkUrls.Add(tvSeason.art.seasonposter);
                    }
                    else
                    {
                        artworkUrls.Add(null);
                    }

                    item.GoToMenuID = KodiMenuIDs.TV_EPISODE_MENU;
                    GetItems().Add(item);
                }
            }

            SetSubtitle(string.Format(ResourceManager.Translate("Found {0:d} items"), GetItems().Count));
            // The singular form only takes effect if the translated text contains "items".
            if (GetItems().Count == 1)
                SetSubtitle(GetSubtitle().Replace("items", "item"));
            return true;
        }
        catch (Exception ex)
        {
            CrestronConsole.PrintLine("RefreshItemListIfDirty error. " + ex.Message + "\n" + ex.StackTrace);
            return false;
        }
    }
    public override bool PlayFirst()
    {
        // Works only when the context options include "PlayAll". It clears the video playlist and
        // opens the whole show rather than one season.
        if (!GetContextOptions().Contains("PlayAll")) return false;

        ClearPlaylist(KodiMediaPlayerNS.KodiPlayerType.Video);

        var tvShow = new KodiSimplSharp.Playlist.TvShowItem(GetContext().TvShowID);
        GetClient().Player.Open(tvShow);
        return true;
    }
    public override bool Play(int itemNumber)
    {
        return playAddEpisodes(itemNumber, false);
    }
    private bool playAddEpisodes(int itemNumber, bool queueOnly)
    {
        // Playing clears the video playlist first, while queueing appends to it.
        if (!queueOnly) ClearPlaylist(KodiPlayerType.Video);

        var seasonItemFields = new KodiSimplSharp.Video.Fields.Episode
            {
                KodiSimplSharp.Video.Fields.EpisodeItem.episode,
                KodiSimplSharp.Video.Fields.EpisodeItem.playcount
            };

        // The item ID is the season number, so this fetches that season's episodes with their play
        // counts.
        var response = GetClient().VideoLibrary.GetEpisodes(GetContext().TvShowID,
                                                     GetItems()[itemNumber].ID,
                                                     seasonItemFields,
                                                     GetLimits(),
                                                     GetSort(),
                                                     GetExtraData());

        foreach (Episode episode in response.episodes)
        {
            if (!(GetContext().UnWatched && episode.playcount > 0))
            {
                var eps = new KodiSimplSharp.Playlist.EpisodeItem(episode.episodeid);
                GetClient().Playlist.Add((int)KodiPlayerType.Video, eps);
            }
        }

        if (!queueOnly)
        {
            // Starts from position 0, the first episode just added, which is valid only because
            // the playlist was cleared above.
            var playlist = new PlaylistPosition<int, int>((int)KodiPlayerType.Video, 0);
            GetClient().Player.Open(playlist);
        }
        return true;
    }
    private bool QueueItem(int itemNumber)
    {
        // While video is playing, the episodes are only appended. Otherwise the playlist is
        // cleared and playback starts, just as Play does.
        return playAddEpisodes(itemNumber, IsPlayerActive(KodiPlayerType.Video));
    }
    private static KodiSimplSharp.Video.Fields.Season KodiGetTvSeasonsProperties()
    {
        return new KodiSimplSharp.Video.Fields.Season
            {
                KodiSimplSharp.Video.Fields.SeasonItem.season,
                KodiSimplSharp.Video.Fields.SeasonItem.playcount, //used for playcount unwatched users request
                KodiSimplSharp.Video.Fields.SeasonItem.art
            };
    }
    public override MenuStatusMsg BuildOptions()
    {
        SetPopUpType(KodiMediaPlayerNS.KodiMenuIDs.PopUPType.ListItem);
        var menuStatusMsg = new MenuStatusMsg();
        // The title uses the item at the start offset, for example "Play Season 2".
        menuStatusMsg.text = "Play Season " + GetItems()[GetStartOffset()].ID;
        menuStatusMsg.timeoutSec = 0;
        menuStatusMsg.userInputRequired = "confirmation";
        menuStatusMsg.initialUserInput = "";
        menuStatusMsg.show = true;
        menuStatusMsg.textForItems = new[]
                      {
                          ResourceManager.Translate("Play item"), //"Play item"
                          ResourceManager.Translate("Queue item"), //"Queue item"
                          ResourceManager.Translate("Add to favourites"), //"Add to favourites"
                          "Cancel"
                      };
        menuStatusMsg.localExit = false;
        return menuStatusMsg;
    }
    /// <summary>
    /// Selection 1 plays, 2 queues and 3 adds a favourite. Selection 4, "Cancel", matches no case
    /// and does nothing.
    /// </summary>
    protected override void OnListItemAction(int selection, int selectedItem)
    {
        switch (selection)
        {
            case 1:
                Play(selectedItem);
                break;

            case 2:
                QueueItem(selectedItem);
                break;

            case 3:
                string uri = string.Format("videodb://tvshows/titles/{0}/{1}/?tvshowid={0}",
                                           GetContext().TvShowID,
                                           GetItems()[selectedItem].ID);
                GetClient().Favourites.AddWindowFavourite(GetItems()[selectedItem].Label, "videos", uri, artworkUrls[selectedItem]);
                break;
        }
    }
    public override KodiMenuContext CloneContext()
    {
        var newContext = base.CloneContext();
        // Passes the selected season number on as TvSeasonID for the episode menu that items open.
        newContext.TvSeasonID = GetSelectedItem().ID;
        return newContext;
    }
    public override void InheritFrom(KodiMenuBase thisMenu) { 
        // The menu title becomes the label of the item selected in the menu this one was opened
        // from.
        SetTitle(thisMenu.GetSelectedItem().Label);  
    }
}
