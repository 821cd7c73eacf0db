/*
 * Browses picture sources and folders. With an empty context Label, Load lists Kodi's picture
 * sources: paths starting with "addons" lead to the add-on menu and others lead back into this
 * menu. Otherwise the Label is the directory whose listing becomes the items, with folders leading
 * deeper and files getting thumbnails. Play puts every listed entry into the picture playlist and
 * opens a looping slideshow at the chosen index. Load failures are logged and reported as false.
 * CloneContext sets the picture media type when the selected item is the translated "Add-ons"
 * entry.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;

using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;

using KodiSimplSharp.List;
using KodiSimplSharp.List.Item;
using KodiSimplSharp.Playlist;

using Media = KodiSimplSharp.Files.Media;
using OptionsType = KodiSimplSharp.Methods.Player.OptionsType;
using PlaylistItem = KodiSimplSharp.Playlist.Item;
using Repeat = KodiSimplSharp.Player.Repeat;

///<summary>
/// On-screen menus for browsing the Files>Pictures.
///</summary>
internal sealed class PictureMenu : KodiLabeledMenu
{
    public PictureMenu() : base()
    {
        SetContext(new KodiMenuContext());
        SetTitleProvider(() => ResourceManager.Translate("Pictures"));
        SetSubtitle("");
        SetMenuID(KodiMenuIDs.PICTURE_MENU);
        SetPlayAllEnabled(true);
        SetSort(new Sort(true, Sort.methodEnum.label, Sort.orderEnum.ascending));
    }

    public override bool Load()
    {
        try
        {
            // The context Label holds the directory path to list; an empty Label means the root,
            // where the sources are shown.
            if (string.IsNullOrEmpty(GetContext().Label))
            {
                // At the root of the tree listing.
				var response = GetClient().Files.GetSources(Media.Pictures);
				var sources = response.sources;
				SetItems(new List<KodiMenuItem>());
                foreach (var s in sources)
                {
                    var item = new KodiMenuItem
                    {
                        Label = s.label,
                        File = s.file,
                    };

                    if(s.file.StartsWith("addons"))
                    {
                        item.GoToMenuID = KodiMenuIDs.ADDON_MENU;
                    }
                    else
                    {
                        item.GoToMenuID = KodiMenuIDs.PICTURE_MENU;
                    }

                    GetItems().Add(item);
                }
            }
            else
            {
                // Deeper into the tree.
                var fileJson = GetClient().Files.GetDirectory(GetContext().Label, Media.Pictures, GetSort());
                // An empty directory becomes one placeholder item pointing at the same path, so
                // the list is never empty and choosing the placeholder reopens that directory.
                if (fileJson.limits.total == 0)
                {
                    var item = new KodiMenuItem();
                    item.Label = "<Empty Directory>";
                    item.File = GetContext().Label;
                    item.GoToMenuID = KodiMenuIDs.PICTURE_MENU;
                    SetItems(new List<KodiMenuItem>());
                    GetItems().Add(item);
                }
                else
                {
                    var fileThumbnails = fileJson.files;
                    SetItems(new List<KodiMenuItem>());
                    foreach (var file in fileThumbnails)
                    {
                        var item = new KodiMenuItem();

                        item.Label = file.label;
                        item.File = file.file;

                        /* If the file is a directory, go to the next menu implicitly. 
                         * If it's a file set information related to the file. */
                        if (file.filetype == filetypeEnum.directory)
                        {
                            item.GoToMenuID = KodiMenuIDs.PICTURE_MENU;
                        }
                        else
                        {
                            // A file's thumbnail is derived from its path and the picture type,
                            // replacing any thumbnail in the listing. Directories get no icon.
                            file.thumbnail = KodiUtils.ThumbnailFromFilenameAndType(file.file, Media.Pictures);
                            item.icon = ThumbnailGenerator.DecodeThumbnailUri(file.thumbnail);
                        }

                        GetItems().Add(item);
                    }
                }
            }
            SetReady(false);
            return true;
        }
        catch (Exception e)
        {
            // Any failure while loading, including a null response, ends here and makes Load
            // return false.
            CrestronConsole.PrintLine("RefreshItemListIfDirty error. " + e.Message + "\n" + e.StackTrace);
            return false;
        }
    }

    public override bool PlayFirst()
    {
        return Play(0);
    }

    /// <summary>
    /// Every item, directories included, is added to picture playlist 2, and the slideshow opens at
    /// the chosen index with repeat-all so it loops. Errors are logged and false is returned.
    /// </summary>
    public override bool Play(int item)
    {
        try
        {
            // Only the picture playlist is cleared; audio and video playlists are left as they
            // are.
            ClearPlaylist(KodiPlayerType.Picture);
            // Kodi ends this clear (a slideshow stop) in the background: an Open right after it is now and then closed at once.
            CrestronEnvironment.Sleep(100);

            var files = new List<PlaylistItem>();

            var items = GetItems();

            // Items are added in list order, so the menu index passed in is also the playlist
            // position the slideshow opens at.
            foreach (var menuItem in items)
            {
                var filePlayItem = new FileItem(menuItem.File);
                files.Add(filePlayItem);
            }
            GetClient().Playlist.Add((int)KodiPlayerType.Picture, files);
            var optionsType = new OptionsType();
            optionsType.shuffled = false;
            optionsType.resume = false;
            // Repeat-all restarts the slideshow from the first entry after the last one.
            optionsType.repeat = Repeat.all;

            var open = new PlaylistPosition<int, int>((int)KodiPlayerType.Picture, item);
            GetClient().Player.Open(open, optionsType);
        }
        catch (Exception e)
        {
            KodiUtils.SendErrorMessageToConsole(e.Message);
            CrestronConsole.PrintLine("KodiPictureMenu.Play error. " + e.Message + "\n" + e.StackTrace);
            return false;
        }
        return true;
    }

    public override KodiMenuContext CloneContext()
    {
        var kodiMenuContextRecord = base.CloneContext();
        // The selected label is compared with the translated "Add-ons" text, so the match follows
        // the current translation.
        if(GetSelectedItem().Label == ResourceManager.Translate("Add-ons"))
        {
            kodiMenuContextRecord.FilesType = Media.Pictures;
        }
        return kodiMenuContextRecord;
    }
}
