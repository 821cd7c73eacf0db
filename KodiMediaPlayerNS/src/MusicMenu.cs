/*
 * Fixed top-level music menu whose five rows lead to artist, album, genre, add-on and playlist
 * menus, so Load has nothing to fetch. Selecting Add-ons or Playlists reshapes the child menu:
 * CloneContext sets the child context (Music media type, or the music playlists path), and
 * InheritFrom picks its title through the same label match. PlayFirst starts music party mode only
 * when the context options contain PlayAll. BuildFilter and BuildTitleFilter turn the context's
 * ids and search text into one library filter.
 */
using Crestron.SimplSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using KodiMediaPlayerNS.Languages;
using KodiSimplSharp.Library;
using KodiMediaPlayerNS;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS.Menus.Data;
using KodiSimplSharp.Files;
using KodiSimplSharp.List;
using KodiSimplSharp.List.Fields;
using KodiSimplSharp.List.Item;
using KodiSimplSharp.Methods;
using KodiSimplSharp.Playlist;
using md= KodiMediaPlayerNS.Menus.Data;
using KodiSimplSharp.Player;
using Files = KodiSimplSharp.List.Fields.Files;
using FilesItem = KodiSimplSharp.List.Fields.FilesItem;
using Fields = KodiSimplSharp.List.Fields;

class MusicMenu : KodiMenuBase
{
    protected Repeat RepeatMode;

    public MusicMenu()
    {
        SetTitleProvider(() => ResourceManager.Translate("Music"));
        SetSubtitle("");
        SetMenuID(KodiMenuIDs.MUSIC_MENU);
        SetItems(new System.Collections.Generic.List<KodiMenuItem>());
        SetContext(new md.KodiMenuContext());
        // CloneContext and InheritFrom find the Add-ons and Playlists rows by comparing the
        // selected label with ResourceManager.Translate of these same words.
        var descriptions = new[]
        {
            new KodiLanguageMenuItem
            {
                GoToMenuID = KodiMenuIDs.MUSIC_ARTIST_MENU,
                Label = "Artists",
                SecondaryLabel = ""
            },
            new KodiLanguageMenuItem
            {
                GoToMenuID = KodiMenuIDs.MUSIC_ALBUM_MENU,
                Label = "Albums",
                SecondaryLabel = ""
            },
            new KodiLanguageMenuItem
            {
                GoToMenuID = KodiMenuIDs.MUSIC_GENRE_MENU,
                Label = "Genres",
                SecondaryLabel = ""
            },
            new KodiLanguageMenuItem
            {
                GoToMenuID = KodiMenuIDs.ADDON_MENU,
                Label = "Add-ons",
                SecondaryLabel = ""
            }, 
            new KodiLanguageMenuItem 
            {
                GoToMenuID = KodiMenuIDs.PLAYLISTS_MENU,
                Label = "Playlists",
                SecondaryLabel = ""
            }, 
        };

        this.GetItems().AddRange(descriptions);
    }

    public override bool Load()
    {
        return true;
    }

    public override bool PlayFirst()
    {
        // Without PlayAll nothing is opened and false is returned.
        if(GetContextOptions().Contains("PlayAll"))
        {
            GetClient().Player.Open(KodiSimplSharp.Methods.Player.PartyModeType.Music);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Builds a library filter from the context. A zero id or an empty Contains adds no filter.
    /// </summary>
    protected object BuildFilter()
    {
        // Filters are collected in the order album, artist, genre, title.
        IList<Object> filters = new List<object>();

        if(GetContext().AlbumID != 0)
        {
            filters.Add(new AlbumFilter<int>(GetContext().AlbumID));
        }

        if(GetContext().ArtistID != 0)
        {
            filters.Add(new ArtistFilter<int>(GetContext().ArtistID));
        }

        if (GetContext().GenreID != 0)
        {
            filters.Add(new GenreFilter<int>(GetContext().GenreID));
        }

        if(!string.IsNullOrEmpty(GetContext().Contains))
        {
            filters.Add(BuildTitleFilter());
        }

        // One filter is returned bare, and several are wrapped together: AlbumID 5 with Contains
        // "love" gives a CombinedFilter over an album filter for 5 and a title-contains rule for
        // "love". With none, null is returned.
        if(filters.Count == 1)
        {
            return filters[0];
        }
        else if(filters.Count > 1)
        {
            var filterArray = filters.ToArray();
            return new CombinedFilter<Object[]>(filterArray);
        }

        return null;
    }

    /// <summary>
    /// Virtual so a subclass can search another field; this version matches titles containing the
    /// context's Contains text.
    /// </summary>
    protected virtual Object BuildTitleFilter()
    {
        string searchType = "title";
        string searchOperation = "contains";
        var result = new FilterRule<string, string, string>(searchType, searchOperation, GetContext().Contains);

        return result;
    }

    public override Crestron.CRPC.MediaPlayer.MenuStatusMsg BuildOptions()
    {
        IResourceManager resourceManager = ResourceProvider.Instance();

        SetPopUpType(KodiMenuIDs.PopUPType.ListItem);

        // Unlike AddonMenu's prompt, timeoutSec here is 30 rather than 0.
        var msg = new Crestron.CRPC.MediaPlayer.MenuStatusMsg
        {
            text = GetItems()[base.GetStartOffset()].Label,
            timeoutSec = 30,
            userInputRequired = "confirmation",
            initialUserInput = "",
            show = true,
            textForItems = new[] { resourceManager.Translate("Add to Favorites"),resourceManager.Translate("Cancel") },
            localExit = false
        };

        return msg;
    }
    
    public override md.KodiMenuContext CloneContext()
    {
        // The child context starts as the base clone. For Add-ons, FilesType becomes Music, so
        // AddonMenu lists audio add-on sources and files favourites under the music window; for
        // Playlists, Label points at the music playlists location.
        var context = base.CloneContext();

        if (GetSelectedItem().Label == (ResourceManager.Translate("Add-ons")))
        {
            context.FilesType = Media.Music;
        }
        else if (GetSelectedItem().Label == (ResourceManager.Translate("Playlists")))
        {
            context.Label = "special://musicplaylists";
        }

        return context;
    }

    public override void InheritFrom(KodiMenuBase parent) 
    {
        // The title follows the parent's selected row; for any other row the title is left
        // unchanged and nothing else is inherited here.
        if (parent.GetSelectedItem().Label == ResourceManager.Translate("Add-ons"))
        {
            SetTitleProvider(() => ResourceManager.Translate("Music add-ons"));
            return;
        }

        if (parent.GetSelectedItem().Label == ResourceManager.Translate("Playlists"))
        {
            SetTitleProvider(() => ResourceManager.Translate("Music playlists"));
        }
    }
}
