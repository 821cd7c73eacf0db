/*
 * Lists the entries inside one add-on directory and plays them on a Kodi client. Load fetches the
 * directory named by the context Label, and AddonMenu's PopulateItems turns each entry into a menu
 * row. Play either runs a script add-on or puts one file alone in the playlist for the context's
 * media type and opens it. PlayFirst queues every loaded row (plugin paths) or the whole
 * directory, then opens that playlist. Both playing paths first call GetPlayerType and
 * PrepareActivePlayers, so the player type and the cleared playlists both follow the context
 * FilesType.
 */
using Crestron.SimplSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using KodiMediaPlayerNS;
using KodiSimplSharp.Library;
using KodiSimplSharp.List;
using KodiSimplSharp.Methods;
using KodiSimplSharp.List.Fields;
using KodiSimplSharp.Files;
using Newtonsoft.Json;
using KodiSimplSharp.List.Item;
using KodiSimplSharp.Playlist;
using KodiSimplSharp.Player;
using Files = KodiSimplSharp.List.Fields.Files;
using FilesItem = KodiSimplSharp.List.Fields.FilesItem;
using Fields = KodiSimplSharp.List.Fields;

class AddonItemsMenu : AddonMenu
{
    public AddonItemsMenu() : base()
    {
        SetTitle("ADDON ITEMS");
        SetMenuID(KodiMenuIDs.ADDON_ITEMS_MENU);
    }

    public override bool Load()
    {
        FileBaseFile[] list = null;
        try
        {
            // The context Label holds the directory path being listed; only the thumbnail property
            // is requested, with no sort and no limits.
            list = FetchDirectory(
                GetContext().Label,
                GetContext().FilesType,
                CreateFilesField(),
                null,
                null
            );

            // A null listing shows a single "No results found" row; the menu is
            // still marked as loaded.
            if (list != null)
            {
                PopulateItems(list);
            }
            else
            {
                SetNoResultsItem();
            }

            SetReady(false);
        }
        catch (Exception e)
        {
            // Any failure while fetching or building rows is printed to the console and reported
            // to the caller as false.
            CrestronConsole.PrintLine("KodiAddonItemsMenu: RefreshItemListIfDirty error. " + e.Message);
            return false;
        }
        return true;
    }

    public override bool Play(int item)
    {
        try
        {
            KodiMenuItem playItem = GetItems()[item];
            if (playItem.File.StartsWith("script:"))
            {
                int indx = playItem.File.IndexOf("://");

                String addonUri = playItem.File.Substring(indx + 3);
                KodiSimplSharp.Methods.Addons addons = GetClient().Addons;
                  
                addons.ExecuteAddon(addonUri);

                return true;
            }

            // Any other entry is treated as a playable file path.
            KodiSimplSharp.Playlist.FileItem file = new KodiSimplSharp.Playlist.FileItem(playItem.File);
            KodiPlayerType kpt = GetPlayerType();

            PrepareActivePlayers();
            // Videos and Files map to no player type, so nothing is queued or opened here and the
            // method still returns true.
            if (kpt != KodiPlayerType.None)
            {
                // Emptying the target playlist first means the add below leaves this file as its
                // only entry.
                GetClient().Playlist.Clear((int) kpt);
                AddToPlaylist(file, kpt);

                // The same three options (false, Repeat.off, false) are used by PlayFirst.
                KodiSimplSharp.Methods.Player.OptionsType options = new KodiSimplSharp.Methods.Player.OptionsType(
                    false,
                    Repeat.off,
                    false);

                var position = new PlaylistObject((int) kpt);

                // Only this one file is in the cleared playlist, so it starts at position 0.
                position.position = 0;

                GetClient().Player.Open(position, options);
            }
            return true;
        }
        catch (Exception ex)
        {
            // Errors, including an item index outside the loaded rows, go to the console helper
            // and are printed with the stack trace; the caller sees false.
            KodiUtils.SendErrorMessageToConsole(ex.Message);
            CrestronConsole.PrintLine("KodiAddonItemsMenu.Play error. " + ex.Message + "\n" + ex.StackTrace);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the player type for the context's media type.
    /// </summary>
    protected KodiPlayerType GetPlayerType()
    {
        // Videos and Files stay None; Play checks for None before queuing.
        KodiPlayerType kpt = KodiPlayerType.None;

        switch (GetContext().FilesType)
        {
            case Media.Video:
                kpt = KodiPlayerType.Video;
                break;
            case Media.Music:
                kpt = KodiPlayerType.Audio;
                break;
            case Media.Pictures:
                kpt = KodiPlayerType.Picture;
                break;
            case Media.Videos:
                break;
            case Media.Files:
                break;
        }
        return kpt;
    }

    protected void PrepareActivePlayers()
    {
        // Video clears both the video and picture playlists, Music clears only the audio one;
        // Pictures, Videos and Files clear nothing.
        switch (GetContext().FilesType)
        {
            case Media.Video:
                ClearPlaylist(KodiPlayerType.Video);
                ClearPlaylist(KodiPlayerType.Picture);
                break;
            case Media.Music:
                ClearPlaylist(KodiPlayerType.Audio);
                break;
            case Media.Pictures:
            case Media.Videos:
            case Media.Files:
                break;
        }
    }

    /// <summary>
    /// Virtual so a subclass can change how the single file from Play is queued; PlayFirst adds to
    /// the playlist directly and does not go through it.
    /// </summary>
    protected virtual void AddToPlaylist(KodiSimplSharp.Playlist.FileItem item, KodiPlayerType playType)
    {
        GetClient().Playlist.Add((int) playType, item);
    }

    public override bool PlayFirst()
    {
        List<KodiSimplSharp.Playlist.Item> itemList;

        KodiPlayerType kpt = GetPlayerType();
        PrepareActivePlayers();

        // Plugin paths are queued item by item from the rows already loaded; any other path is
        // queued as a single directory item.
        if (GetContext().Label.StartsWith("plugin"))
        {
            itemList = new List<KodiSimplSharp.Playlist.Item>();

            foreach (var item in GetItems())
            {
                KodiSimplSharp.Playlist.FileItem file = new KodiSimplSharp.Playlist.FileItem(item.File);
                itemList.Add(file);
            }

            // Long lists are added in chunks of 25 per call: 60 items give remainder 10 and (60 -
            // 10) / 25 = 2 full chunks, plus one for the remainder, so three calls of 25, 25 and
            // 10.
            if (itemList.Count > 25)
            {
                const int pagetrim = 25;
                int remainder = itemList.Count % pagetrim;
                int truncCount = (itemList.Count - remainder) / pagetrim;

                if (remainder != 0)
                    truncCount++;

                for (int i = 0; i < truncCount; i++)
                    GetClient().Playlist.Add((int) kpt, itemList.Skip(i*pagetrim).Take(pagetrim).ToList());
            }
            else
            {
                GetClient().Playlist.Add((int) kpt, itemList);
            }
        }
        else
        {
            var item = new DirectoryItem(GetContext().Label);
            GetClient().Playlist.Add((int) kpt, item);
        }
        
        KodiSimplSharp.Methods.Player.OptionsType options = new KodiSimplSharp.Methods.Player.OptionsType(
            false,
            Repeat.off,
            false);

        // No position is set here, unlike in Play.
        var op = new PlaylistObject((int) kpt);

        GetClient().Player.Open(op, options);

        // AddonMenu.PlayFirst only returns true, so this returns true once the calls above
        // succeed; exceptions from them are not caught in this method.
        return base.PlayFirst();
    }
}
