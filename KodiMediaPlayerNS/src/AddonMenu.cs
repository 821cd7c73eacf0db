using System;
using Crestron.SimplSharp;
using Newtonsoft.Json;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Languages;
using KodiMediaPlayerNS.Menus.Data;
using KodiSimplSharp.Files;
using KodiSimplSharp.List;
using KodiSimplSharp.Methods;
using KodiSimplSharp.List.Fields;
using KodiSimplSharp.List.Item;
using KodiSimplSharp.Playlist;
using KodiSimplSharp.Player;
using Files = KodiSimplSharp.List.Fields.Files;
using FilesItem = KodiSimplSharp.List.Fields.FilesItem;
using Fields = KodiSimplSharp.List.Fields;

class AddonMenu : KodiFilesMenu
{
    public AddonMenu()
    {
        SetTitleProvider(() => ResourceManager.Translate("Add-ons"));
        SetMenuID(KodiMenuIDs.ADDON_MENU);
    }

    private string GetAddonReference(Media mediaType)
    {
        // Music maps to audio sources and Pictures to image sources; every other media type,
        // including the default branch, lists video sources.
        switch (mediaType)
        {
            case Media.Video:
                return "addons://sources/video"; //Video addons
            case Media.Music:
                return "addons://sources/audio";
            case Media.Pictures:
                return "addons://sources/image"; //Image addons
            case Media.Videos:
                return "addons://sources/video"; //Video addons
            case Media.Files:
                return "addons://sources/video"; //Video addons
            default:
                return "addons://sources/video";
        }
    }

    private string ExtractAddonId(string file)
    {
        int index = file.IndexOf("//");
        // Paths inside an add-on carry "/?..." after its id.
        return file.Substring(index + 2).Split('/', '?')[0];
    }

    public override bool Load()
    {
        FileBaseFile[] list = null;
        bool result;

        try
        {
            // An empty Label is set to "videos" before fetching; the fetch itself uses the source
            // URI, not the Label.
            if(string.IsNullOrEmpty(GetContext().Label))
                GetContext().Label = "videos";

            list = FetchDirectory(
                GetAddonReference(GetContext().FilesType), 
                GetContext().FilesType,
                CreateFilesField(),
                GetSort(),
                null
            );

            PopulateItems(list);
            SetReady(false);

            result = true;
        }
        catch (Exception e)
        {
            // Failures are printed with the stack trace and reported as false.
            CrestronConsole.PrintLine("KodiAddonMenu: RefreshItemListIfDirty error. " + e.Message + "\n" + e.StackTrace);
            result = false;
        }

        return result;
    }

    protected virtual void PopulateItems(FileBaseFile[] response)
    {
        // A null response shows a single "No results found" row.
        if (response == null)
        {
            SetNoResultsItem();
            return;
        }

        // Rows are rebuilt from scratch on each call, so earlier rows are dropped.
        SetItems(new System.Collections.Generic.List<KodiMenuItem>());

        foreach (var item in response)
        {
            var menuItem = new KodiMenuItem();

            menuItem.Label = item.label;
            menuItem.File = item.file;

            // Rows without a thumbnail get no icon.
            if (!string.IsNullOrEmpty(item.thumbnail))
                menuItem.icon = ThumbnailGenerator.DecodeThumbnailUri(item.thumbnail);

            // Only directories get a target menu; the label checks ignore case, two labels have
            // dedicated menus and every other directory goes to ADDON_ITEMS_MENU.
            if (item.filetype == filetypeEnum.directory)
            {
                if (item.label.ToLower() == "spotify")
                {
                    menuItem.GoToMenuID = KodiMenuIDs.ADDON_SPOTIFY_MENU;
                }
                else if (item.label.ToLower() == "exodus")
                {
                    menuItem.GoToMenuID = KodiMenuIDs.ADDON_EXODUS_MENU;
                }
                else
                {
                    menuItem.GoToMenuID = KodiMenuIDs.ADDON_ITEMS_MENU;
                }
            }

            GetItems().Add(menuItem);
        }
    }

    public override bool PlayFirst()
    {
        // Plays nothing; AddonItemsMenu calls it after queuing and returns its true.
        return true;
    }

    protected virtual Files CreateFilesField()
    {
        // Requests only the thumbnail property, which PopulateItems decodes into each row's icon.
        var items = new Files();
        items.Add(FilesItem.thumbnail);

        return items;
    }

    public override Crestron.CRPC.MediaPlayer.MenuStatusMsg BuildOptions()
    {
        // The prompt names the row at the start offset and offers add-to-favourites or cancel; the
        // chosen action comes back through OnListItemAction.
        SetPopUpType(KodiMenuIDs.PopUPType.ListItem);

        var msg = new Crestron.CRPC.MediaPlayer.MenuStatusMsg
        {
            text = GetItems()[GetStartOffset()].Label,
            timeoutSec = 0,
            userInputRequired = "confirmation",
            initialUserInput = "",
            show = true,
            textForItems = new[]{ResourceManager.Translate("Add to favourites"), ResourceManager.Translate("Cancel")},
            localExit = false
        };          

        return msg;
    }

    protected override void OnListItemAction(int id, int indexSelected)
    {
        switch (id)
        {
            case KodiMenuIDs.Confirmation.AddToFavourites:

                KodiSimplSharp.Methods.Addons addons = GetClient().Addons;

                // indexSelected indexes the current rows; the add-on id is cut from that row's
                // path to fetch its details, and only the thumbnail from them is used.
                KodiSimplSharp.Addon.Details addon = addons.GetAddonDetails(ExtractAddonId(GetItems()[indexSelected].File), new[] {
                    "thumbnail", 
                    "path", 
                }).addon;

                // The Kodi window name follows the media type; Videos and Files add no favourite,
                // though the details lookup above has already run.
                switch (GetContext().FilesType)
                {
                    case Media.Video:
                        GetClient().Favourites.AddWindowFavourite(GetItems()[indexSelected].Label, "videos", GetItems()[indexSelected].File, addon.thumbnail);
                        break;
                    case Media.Music:
                        GetClient().Favourites.AddWindowFavourite(GetItems()[indexSelected].Label, "music", GetItems()[indexSelected].File, addon.thumbnail);
                        break;
                    case Media.Pictures:
                        GetClient().Favourites.AddWindowFavourite(GetItems()[indexSelected].Label, "pictures", GetItems()[indexSelected].File, addon.thumbnail);
                        break;
                    case Media.Videos:
                    case Media.Files:
                        break;
                }
                break;
        }
    }    
}
