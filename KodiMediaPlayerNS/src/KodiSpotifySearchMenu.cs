/*
 * Presents the Spotify addon's search and browse pages as a menu and drives Kodi's own screen for
 * the steps that only work there. FetchDirectory decides the mode from the requested plugin path.
 * For a path ending in "search" it returns four fixed category entries, hooks the input-finished
 * event and steers Kodi onto the addon's search button; once input finishes,
 * update_labels_from_screen copies the labels and paths Kodi then shows into those entries. For
 * album, playlist and saved-track paths it opens the same view on Kodi and sets play_on_screen, so
 * Play selects the item on Kodi's screen instead of using base playback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.SimplSharp;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Commands;
using KodiSimplSharp.Files;
using KodiSimplSharp.List;
using KodiSimplSharp.List.Fields;
using KodiSimplSharp.List.Item;

internal sealed class KodiSpotifySearchMenu : AddonItemsMenu
{
    /* Used to store the menu structure information in a dict[key] = value */
    private Dictionary<string, string> _query_params;

    /* FileBaseFile contains a list of all artists/albums/tracks etc.
     * This is used to store information related to these directly with each
     * object since the objects are pushed to the display.
     */
    private FileBaseFile[] _fileList;

    /* flag: set when the listed items must be opened through the player's screen */
    private bool play_on_screen = false;

    /* flag: to indicate we have connected our GUI handler */
    private bool _guiInputHandlerConnected = false;

    /// <summary>
    /// Reads Kodi's current skin setting. Both navigation builders branch on it: "skin.estuary"
    /// takes one path, and any other value takes the Confluence focus chain.
    /// </summary>
    private string get_skin_name()
    {
        return GetClient().Settings.GetSettingValue("lookandfeel.skin").value;
    }
    /// <summary>
    /// Builds, but does not run, the key sequence that leaves the search button focused and
    /// selected. For Estuary, get_ListItem_ButtonId is called while the sequence is being built, so
    /// Kodi is queried at that point and the call can block for up to about 2 s.
    /// </summary>
    private CommandSequence FindSpotifySearch()
    {
        var commandCollection = new CommandSequence();
        var clickButtonCommand = new KodiEventServerButton();

        var eventServerCommand = new ActionCommand();
        eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);

        var skin_name = get_skin_name();
        if (skin_name == "skin.estuary")
        {
            /* Estuary */
            var searchButtonId = get_ListItem_ButtonId();
            // "firstpage" is an action name, not a remote button, so it goes as a button action.
            var firstPageCommand = new ActionCommand();
            firstPageCommand.SetActionType(ActionType.ACTION_BUTTON);
            firstPageCommand.SetParameter("firstpage");
            commandCollection.AddWithDelay(firstPageCommand, 200);

            /* Just move the focus over Spotify search button */
            eventServerCommand.SetParameter(string.Format("Control.Move(55,{0})", searchButtonId));
            // The move target is the list index from get_ListItem_ButtonId. For example, if the
            // second entry's label is "Search", the parameter is "Control.Move(55,2)".
            commandCollection.AddWithDelay(eventServerCommand, 200);
        }
        else
        {
            // A skin that is not Estuary still gets the Confluence chain. The warning is logged
            // only for skins that are neither.
            if (skin_name != "skin.confluence")
            {
                ErrorLog.Warn("KODI_MEDIA_PLAYER: Spotify search is only supported on Confluence and Estuary skins.");
            }

            /* Confluence Skin */
            eventServerCommand.SetParameter("SetFocus(50,3)");
            commandCollection.AddWithDelay(eventServerCommand, 50);
            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            eventServerCommand.SetParameter("SetFocus(51,3)");
            commandCollection.AddWithDelay(eventServerCommand, 50);
            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            eventServerCommand.SetParameter("SetFocus(55,3)");
            commandCollection.AddWithDelay(eventServerCommand, 50);
            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            eventServerCommand.SetParameter("SetFocus(500,3)");
            commandCollection.AddWithDelay(eventServerCommand, 50);
            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            eventServerCommand.SetParameter("SetFocus(506,3)");
            commandCollection.AddWithDelay(eventServerCommand, 200);
        }

        /* Finally, send the select press on the clicked search button */
        clickButtonCommand = new KodiEventServerButton();
        clickButtonCommand.ButtonName = "select";
        // Select is added last and without a delay, so it activates whatever control the earlier
        // steps left focused.
        commandCollection.Add(clickButtonCommand);

        return commandCollection;
    }
    /// <summary>
    /// Returns a 1-based list index as text. It reads how many items the container holds, then
    /// scans the labels of items 1 to 4 for "search", ignoring case. Without a match, it returns
    /// the clamped item count. Example: NumItems "6" is clamped to "3", and a "Search" label at
    /// position 2 returns "2".
    /// </summary>
    private string get_ListItem_ButtonId()
    {
        /*
         * This function looks through the list and finds
         * the Spotify search entry, and returns it's list
         * index.
         */
        string number_of_items = default(string);

        try
        {
            number_of_items = GetClient().XBMC.GetInfoLabel("Container.NumItems");

            // Re-queries up to 10 times while the count is "0", sleeping 200 ms after each
            // re-query.
            for (int i = 0; i < 10; i++)
            {
                if (number_of_items == "0")
                {
                    number_of_items = GetClient().XBMC.GetInfoLabel("Container.NumItems");
                    /* Give it more time for the container to fill */
                    CrestronEnvironment.Sleep(200);
                }
                else
                {
                    break;
                }
            }
            // An empty count, or one still "0" after polling, falls back to index "3".
            if (string.IsNullOrEmpty(number_of_items) || number_of_items == "0")
            {
                number_of_items = "3";
            }
            /* return only the first 4 items */
            if (TryParseInt(number_of_items, out int count))
            {
                // Counts above 4 also become "3", for example "6" becomes "3". A count from 1 to 4
                // is kept, and non-numeric text passes through unchanged.
                if (count > 4)
                {
                    number_of_items = "3";
                }
            }
            var label_info_query_strings = get_label_info_query_strings();
            var label_info = GetClient().XBMC.GetInfoLabelsDict(label_info_query_strings);
            if (label_info == null || label_info.Count == 0)
            {
                KodiUtils.SendErrorMessageToConsole("KodiSpotifyAddonItemsMenu: Navigation to Spotify home page failed");
                return number_of_items;
            }
            // The 8 query strings give 8/2+1 = 5, so the loop checks positions 1 to 4.
            var list_items = label_info.Keys.Count / 2 + 1;
            var list_button_id = number_of_items;
            for (int i = 1; i < list_items; i++)
            {
                var key_name = "Container.ListItemAbsolute("+ i + ").Label";

                // If a key is missing or a label is null, this line throws, and the catch below
                // returns "3".
                if (label_info[key_name].ToLower() == "search")
                {
                    list_button_id = i.ToString();
                    break;
                }
            }
            return list_button_id;
        }
        catch 
        {
            KodiUtils.SendErrorMessageToConsole("KodiSpotifyAddonItemsMenu: Unable to find Spotify 'search' menu.");
        }

        return "3";
    }

    /* Update the labels and paths of the search items from the player's screen */
    private void update_labels_from_screen(string sender)
    {
        // The 1 s pause runs before the labels are read, so they are taken from the list Kodi
        // shows after input ends.
        int milliseconds_to_sleep = 1000;
        try
        {
            // The handler removes itself first, so each registration made by FetchDirectory's
            // search branch yields a single update.
            set_event(false);

            CrestronEnvironment.Sleep(milliseconds_to_sleep);
            string[] label_info_query_strings = get_label_info_query_strings();
            var label_info = GetClient().XBMC.GetInfoLabelsDict(label_info_query_strings);
            // Check for null and empty
            if (label_info == null || label_info.Count == 0)
            {
                return;
            }
            // Copies screen items 1 to 4 into the first four menu items by position. If the menu
            // holds fewer than four items, the indexer throws. Earlier items stay updated,
            // OnChanged is skipped, and the message goes to the console.
            for (int i = 1; i < 5; i++)
            {
                /* Copy over the updated labels so we can show a proper searched menu */
                string label_key = "Container.ListItemAbsolute(" + i.ToString() + ").Label";
                string file_key = "Container.ListItemAbsolute(" + i.ToString() + ").FileNameAndPath";
                var item = GetItems()[i - 1];
                string label = label_info[label_key];
                if (!string.IsNullOrEmpty(label))
                {
                    item.Label = label;
                }
                // The path is always overwritten, while an empty label keeps the translated
                // default set by FetchDirectory.
                item.File = label_info[file_key];
            }
            OnChanged(new EventArgs());
        }
        catch (Exception e)
        {
            CrestronConsole.PrintLine("Spotify Search Error: {0}", e.Message);
        }
    }
    /// <summary>
    /// Returns 8 keys in pairs, Label then FileNameAndPath, for items 1 to 4. Both readers look up
    /// the result dictionary by these exact strings.
    /// </summary>
    private static string[] get_label_info_query_strings()
    {
        var query_strings = new List<string>();
        for (int i = 1; i < 5; i++)
        {
            query_strings.Add("Container.ListItemAbsolute(" + i.ToString() + ").Label");
            query_strings.Add("Container.ListItemAbsolute(" + i.ToString() + ").FileNameAndPath");
        }

        return query_strings.ToArray();
    }
    /* Need this to get the artwork. */
    protected override Files CreateFilesField()
    {
        // The thumbnail field is what PopulateItems turns into an item icon.
        var props =
            new Files()
            {
                FilesItem.thumbnail, // Needed to display artwork 
                FilesItem.artist,
                FilesItem.album,
                FilesItem.title,
                FilesItem.track
            };

        return props;
    }
    protected override FileBaseFile[] FetchDirectory(string addressIn, Media mediaType, Files properties, Sort sort, KodiSimplSharp.List.Limits limits)
    {
        play_on_screen = false;
        /*
         * Parse the query parameters of the plugin path so they can be
         * passed on to the addon.
         */
        _query_params = KodiUtils.DecodeQueryParameters(new Uri(addressIn));
        // Flattens the decoded pairs into "key=value" strings, for example {action: browse_album}
        // becomes "action=browse_album". Only the browse branch passes them on to the addon. new
        // Uri above needs an absolute address and throws for any other before any branch is
        // chosen.
        var query_params = _query_params.Select(kvp => string.Format("{0}={1}", kvp.Key, kvp.Value)).ToArray();
        /* if the current address is the last path in the heiarchy.
         * Unfortunately, this currently assumes that /search will always be
         * the last path submitted from the query string. */
        if (addressIn.EndsWith("search"))
        {
            // The search branch opens the addon's main page on Kodi and returns the four fixed
            // category entries. Their labels and paths stay the defaults until
            // update_labels_from_screen overwrites them.
            var spotifyAddon = GetClient().Addons;

            var parameters = new string[] { "action=browse_main" };
            spotifyAddon.ExecuteAddon("plugin.audio.spotify", parameters, true);

            // Each entry carries an empty id parameter and the directory type, so PopulateItems
            // links it to another ADDON_SPOTIFY_MENU.
            var fileList = new FileBaseFile[4]; /* limit to 4 */
            fileList[0] = new FileBaseFile { label = ResourceManager.Translate("Artists"), /* "Artists" */ filetype = KodiSimplSharp.List.Item.filetypeEnum.directory, file = "plugin://plugin.audio.spotify/?action=search_artists&artistid=" };
            fileList[1] = new FileBaseFile { label = ResourceManager.Translate("Playlists"), /* "Playlists" */ filetype = KodiSimplSharp.List.Item.filetypeEnum.directory, file = "plugin://plugin.audio.spotify/?action=search_playlists&playlistid=" };
            fileList[2] = new FileBaseFile { label = ResourceManager.Translate("Albums"), /* "Albums" */ filetype = KodiSimplSharp.List.Item.filetypeEnum.directory, file = "plugin://plugin.audio.spotify/?action=search_albums&albumid=" };
            fileList[3] = new FileBaseFile { label = ResourceManager.Translate("Songs"), filetype = KodiSimplSharp.List.Item.filetypeEnum.directory, file = "plugin://plugin.audio.spotify/?action=search_tracks&trackid=" };

            // The handler is registered before the sequence runs, so the input-finished event that
            // follows the select press is caught.
            set_event(true); /* attempt delegate registration */

            var commandCollection = FindSpotifySearch();
            commandCollection.Execute();

            return fileList;
        }
        else if (addressIn.Contains("browse_playlist") || addressIn.Contains("browse_album") || addressIn.Contains("browse_savedtracks"))
        {
            // Opens the same view on Kodi with the decoded parameters, passing false as the third
            // argument where the search branch passes true. It then lists it through base and
            // enables on-screen play.
            GetClient().Addons.ExecuteAddon("plugin.audio.spotify", query_params, false);
            _fileList = base.FetchDirectory(addressIn, mediaType, properties, sort, limits);
            play_on_screen = true;
            
            return _fileList;
        }

        // Any other path uses the base fetch, with play_on_screen left false.
        return base.FetchDirectory(addressIn, mediaType, properties, sort, limits);
    }
    protected override void PopulateItems(FileBaseFile[] items)
    {
        // The list is rebuilt on each call, one item per fetched entry in fetch order, so menu
        // indexes follow the fetched order.
        SetItems(new List<KodiMenuItem>());
        foreach (FileBaseFile fileBaseFile in items)
        {
            var item = new KodiMenuItem()
            {
                Label = fileBaseFile.label,
                File = fileBaseFile.file
            };

            if (!string.IsNullOrEmpty(fileBaseFile.thumbnail))
            {
                // An icon is set only when a thumbnail was returned.
                item.icon = ThumbnailGenerator.DecodeThumbnailUri(fileBaseFile.thumbnail);
            }

            if (fileBaseFile.filetype == KodiSimplSharp.List.Item.filetypeEnum.directory)
            {
                // Only directories get a follow-on menu. Other file types keep the item's default
                // GoToMenuID.
                item.GoToMenuID = KodiMenuIDs.ADDON_SPOTIFY_MENU;
            }

            GetItems().Add(item);
        }
    }
    /* Our overridden Play semantics */
    public override bool Play(int itemNumber)
    {
        try
        {
            // In on-screen mode, it steers Kodi to item itemNumber+1 and presses select, returning
            // true once the sequence has run. Any exception prints the message and stack trace and
            // returns false.
            if (play_on_screen)
            {
                var commandCollection = get_ListItemCommandCollection(itemNumber);
                commandCollection.Execute();
            }
            else
            {
                return base.Play(itemNumber);
            }
        }
        catch (Exception ex)
        {
            KodiUtils.SendErrorMessageToConsole("KodiSpotifyAddonItemsMenu.Play error. {0}", ex.Message);
            CrestronConsole.PrintLine(ex.StackTrace);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Converts the zero-based itemNumber to a one-based screen position. For example, 0 becomes
    /// "Control.Move(55,1)" on Estuary, or "SetFocus(50,1)" through "SetFocus(506,1)" otherwise.
    /// </summary>
    private CommandSequence get_ListItemCommandCollection(int itemNumber)
    {
        var commandCollection = new CommandSequence();

        var eventServerCommand = new ActionCommand();
        eventServerCommand.SetActionType(ActionType.ACTION_BUTTON);

        /*
         * Press the first item on the list
         */
        eventServerCommand.SetParameter("firstpage");
        commandCollection.AddWithDelay(eventServerCommand, 50);

        var skin_name = get_skin_name();
        if (skin_name == "skin.estuary")
        {
            /* Estuary */
            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            eventServerCommand.SetParameter(string.Format("Control.Move(55,{0})", itemNumber + 1));
            commandCollection.Add(eventServerCommand);
        }
        else
        {
            if (skin_name != "skin.confluence")
            {
                ErrorLog.Warn("KODI_MEDIA_PLAYER: Spotify search is only supported on Confluence and Estuary skins.");
            }

            /* These work on Confluence */
            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            // This is the same Confluence chain as FindSpotifySearch, with the item position in
            // place of the fixed 3. The first two steps are added without a delay.
            eventServerCommand.SetParameter("SetFocus(50," + (itemNumber + 1).ToString() + ")");
            commandCollection.Add(eventServerCommand);

            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            eventServerCommand.SetParameter("SetFocus(51," + (itemNumber + 1).ToString() + ")");
            commandCollection.Add(eventServerCommand);

            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            eventServerCommand.SetParameter("SetFocus(500," + (itemNumber + 1).ToString() + ")");
            commandCollection.AddWithDelay(eventServerCommand, 50);

            eventServerCommand = new ActionCommand();
            eventServerCommand.SetActionType(ActionType.ACTION_EXECBUILTIN);
            eventServerCommand.SetParameter("SetFocus(506," + (itemNumber + 1).ToString() + ")");
            commandCollection.AddWithDelay(eventServerCommand, 200);
        }

        /* Finally, send the select press on the clicked search button */
        var clickButtonCommand = new KodiEventServerButton();
        clickButtonCommand.ButtonName = "select";
        commandCollection.Add(clickButtonCommand);

        return commandCollection;
    }
    /// <summary>
    /// Adds or removes update_labels_from_screen on the client's OnInputFinished according to
    /// register. The flag makes repeated calls in the same direction do nothing.
    /// </summary>
    private void set_event(bool register)
    {
        if (register)
        {
            if (!this._guiInputHandlerConnected)
            {
                GetClient().Input.OnInputFinished += update_labels_from_screen;
                this._guiInputHandlerConnected = true;
            }
        }
        else
        {
            if (this._guiInputHandlerConnected)
            {
                GetClient().Input.OnInputFinished -= update_labels_from_screen;
                this._guiInputHandlerConnected = false;
            }
        }

        return;
    }

    /// <summary>
    /// Wraps Convert.ToInt32. A null string yields 0 and true. A FormatException or
    /// InvalidCastException yields 0 and false. An OverflowException is not caught here; in
    /// get_ListItem_ButtonId it reaches the catch-all, which returns "3".
    /// </summary>
    public static bool TryParseInt (string what, out int b)
    {
        var ret_value = false;
        try
        {
            b = Convert.ToInt32(what);
            ret_value = true;
        }
        catch (FormatException)
        {
            b = 0;
        }
        catch (InvalidCastException)
        {
            b = 0;
        }
        return ret_value;
    }
}
