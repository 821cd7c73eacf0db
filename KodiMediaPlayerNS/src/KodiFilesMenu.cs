/*
 * Presents Kodi file sources and directories as a menu and starts playback from it. Load fills the
 * rows either from the source list, when the context Label is empty, or from a listing of the
 * directory path held in Label. Load also rebuilds Thumbnails so it has one entry per row at the
 * same index. Rows whose GoToMenuID is FILES_MENU stand for sources or directories, and Play
 * relies on that mark to leave them out when it queues a music or video folder. BuildOptions and
 * OnListItemAction together offer adding the row at the start offset to Kodi favourites, using
 * that row's Thumbnails entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Crestron.CRPC.MediaPlayer;
using Crestron.SimplSharp;

using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;

using KodiSimplSharp.List;
using KodiSimplSharp.List.Fields;
using KodiSimplSharp.List.Item;
using KodiSimplSharp.Playlist;

/// <summary>
/// Files Menu
/// </summary>
internal class KodiFilesMenu : KodiLabeledMenu
{
    #region Fields




    /// <summary>
    /// true if only the selected item is played
    /// </summary>
    protected bool SingleItemMode;

    /// <summary>
    /// Repeat mode on playlist
    /// </summary>
    protected KodiSimplSharp.Player.Repeat RepeatMode;

    /// <summary>
    /// Raw listing from the last directory load; BuildMenuItems walks it, so it must be assigned
    /// before that call.
    /// </summary>
    protected FileBaseFile[] FileItems;

    /// <summary>
    /// One entry per menu row at the same index, null for sources and directories. OnListItemAction
    /// indexes it by row number, so any code that adds rows must add a matching entry.
    /// </summary>
    protected IList<string> Thumbnails = new List<string>();

    #endregion

    #region Constructors

    /// <summary>
    /// SingleItemMode and RepeatMode keep their default values here.
    /// </summary>
    public KodiFilesMenu()
    {
        this.Init();
    }

    public KodiFilesMenu(bool singleItemMode, KodiSimplSharp.Player.Repeat repeat)
    {
        this.SingleItemMode = singleItemMode;
        this.RepeatMode = repeat;
        this.Init();
    }

    /// <summary>
    /// A fresh context has an empty Label, so the first Load lists sources. The title provider
    /// yields "Files" until SetTitle, called from InheritFrom, replaces it and clears the provider.
    /// </summary>
    private void Init()
    {
        this.SetContext(new KodiMenuContext());
        this.SetTitleProvider(this.FilesTitle);
        this.SetSubtitle(string.Empty);
        this.SetMenuID(KodiMenuIDs.FILES_MENU);
        // GetDirectory is passed this sort, so directory rows arrive ordered by label, ascending.
        this.SetSort(new Sort(true, Sort.methodEnum.label, Sort.orderEnum.ascending));
    }

    #endregion

    #region Overrides

    public override bool Load()
    {
        // An empty Label means the root. Otherwise Label holds a directory path, which
        // CloneContext copies from the selected row's File.
        if (string.IsNullOrEmpty(this.GetContext().Label))
        {
            var filesSources = this.GetClient().Files.GetSources(this.GetContext().FilesType);
            if (filesSources == null || filesSources.sources == null || filesSources.sources.Count == 0)
            {
                // No sources is reported as an exception, not as an empty menu.
                throw new NullReferenceException("No sources found. Have you added any to Kodi?");
            }

            var sources = filesSources.sources;

            // Reset the current menu item list
            this.SetItems(new List<KodiMenuItem>());
            this.Thumbnails = new List<string>();

            // Populate with new values
            foreach (var source in sources)
            {
                // Instantiate new KodiMenuItem
                var newMenuItem = new KodiMenuItem();
                newMenuItem.Label = source.label;
                newMenuItem.File = source.file;
                newMenuItem.icon = @"\images\source.png";
                // Sources are marked like directories, so Play never queues them.
                newMenuItem.GoToMenuID = KodiMenuIDs.FILES_MENU;

                this.GetItems().Add(newMenuItem);
                this.Thumbnails.Add(null);
            }
        }
        else
        {
            // Get files
            var filesDir = this.GetClient().Files.GetDirectory(
                this.GetContext().Label,
                this.GetContext().FilesType,
                GetFileFields(),
                this.GetSort());

            if (filesDir.limits.total == 0)
            {
                var emptyFileItem = new KodiMenuItem();
                emptyFileItem.Label = "<Empty Directory>";
                // The placeholder keeps the directory's own path and the FILES_MENU mark, so Play
                // treats it as a directory row.
                emptyFileItem.File = this.GetContext().Label;
                emptyFileItem.GoToMenuID = KodiMenuIDs.FILES_MENU;

                // Reset Current Entries
                this.SetItems(new List<KodiMenuItem>());
                this.GetItems().Add(emptyFileItem);
                // A single null thumbnail matches the single placeholder row.
                this.Thumbnails = new List<string> { null };
            }
            else
            {
                // Reset the current menu item list
                this.SetItems(new List<KodiMenuItem>());
                this.Thumbnails = new List<string>();

                this.FileItems = filesDir.files;
                this.BuildMenuItems();
            }
        }

        this.SetReady(false);
        // Every path that does not throw reports success.
        return true;
    }

    protected virtual void BuildMenuItems()
    {
        foreach (var fileitem in this.FileItems)
        {
            // Change Label so directories just show name of directory, not the full path of the directory
            var newMenuItem = new KodiMenuItem();
            newMenuItem.File = fileitem.file;

            // Directory rows get no icon and a null thumbnail. File rows append a readable size to
            // the label, e.g. "song.mp3 - " followed by the size text.
            if (fileitem.filetype == filetypeEnum.directory)
            {
                newMenuItem.Label = fileitem.label;
                newMenuItem.GoToMenuID = KodiMenuIDs.FILES_MENU;
                this.Thumbnails.Add(null);
            }
            else
            {
                newMenuItem.Label = fileitem.label + " - " + KodiMediaPlayerNS.KodiUtils.GetBytesReadable(fileitem.size);

                if (string.IsNullOrEmpty(fileitem.thumbnail))
                {
                    // A missing thumbnail is derived from the file name and media type and written
                    // back into the FileItems entry.
                    fileitem.thumbnail = KodiMediaPlayerNS.KodiUtils.ThumbnailFromFilenameAndType(fileitem.file, this.GetContext().FilesType);
                }

                this.Thumbnails.Add(fileitem.thumbnail);
                // ThumbnailGenerator is a public field and must be assigned before a directory
                // holding files is loaded.
                newMenuItem.icon = this.ThumbnailGenerator.DecodeThumbnailUri(fileitem.thumbnail);
            }

            this.GetItems().Add(newMenuItem);
        }
    }

    public override bool PlayFirst()
    {
        return this.Play(0);
    }

    public override bool Play(int i)
    {
        try
        {
            // All three playlists are emptied first, so nothing queued earlier plays on after the
            // new item.
            this.ClearPlaylist(KodiPlayerType.Video);
            this.ClearPlaylist(KodiPlayerType.Audio);
            this.ClearPlaylist(KodiPlayerType.Picture);

            // Any other media type goes straight to the single-item open below, whatever the mode.
            if (this.GetContext().FilesType == KodiSimplSharp.Files.Media.Music || this.GetContext().FilesType == KodiSimplSharp.Files.Media.Video)
            {
                // Outside single-item mode, music and video queue every file in the folder and
                // start at row i; for example, with 5 files and i = 2, playback starts at the
                // third file and continues through the rest.
                if (!this.SingleItemMode)
                {
                    List<Item> playItems = new List<Item>();
                    // Directory rows are not queued, so each one above row i moves the start back.
                    int position = i - this.GetItems().Take(i).Count(row => row.GoToMenuID == KodiMenuIDs.FILES_MENU);

                    foreach (var item in this.GetItems())
                    {
                        if (item.GoToMenuID == KodiMenuIDs.FILES_MENU)
                            continue;
                        var fileItem = new FileItem(item.File);
                        playItems.Add(fileItem);
                    }

                    if (this.GetContext().FilesType == KodiSimplSharp.Files.Media.Music)
                    {
                        // The playlist id is the player type cast to int, the same id cleared
                        // above.
                        this.GetClient().Playlist.Add((int)KodiPlayerType.Audio, playItems);
                    }
                    else
                    {
                        this.GetClient().Playlist.Add((int)KodiPlayerType.Video, playItems);
                    }

                    // The repeat mode applies to the whole queue; shuffle and resume are turned
                    // off.
                    var options = new KodiSimplSharp.Methods.Player.OptionsType
                    {
                        shuffled = false,
                        resume = false,
                        repeat = this.RepeatMode,
                    };

                    if (this.GetContext().FilesType == KodiSimplSharp.Files.Media.Music)
                    {
                        var start = new PlaylistPosition<int, int>((int)KodiPlayerType.Audio, position);
                        this.GetClient().Player.Open(start, options);
                    }
                    else
                    {
                        var start = new PlaylistPosition<int, int>((int)KodiPlayerType.Video, position);
                        this.GetClient().Player.Open(start, options);
                    }

                    // Returning here keeps the folder path from also opening row i alone.
                    return true;
                }
            }

            // Row i is opened on its own. An index out of range throws and ends in the catch
            // below, which returns false.
            var menuItem = this.GetItems()[i];
            var mediaPath = new FileItem(menuItem.File);

            // Only Repeat.One passes options; every other mode opens the file with no options.
            if (this.RepeatMode == KodiSimplSharp.Player.Repeat.One)
            {
                var options = new KodiSimplSharp.Methods.Player.OptionsType
                {
                    shuffled = false,
                    resume = false,
                    repeat = this.RepeatMode,
                };

                this.GetClient().Player.Open(mediaPath, options);
            }
            else
            {
                this.GetClient().Player.Open(mediaPath);
            }
            return true;
        }
        catch (Exception e)
        {
            // Errors are logged to both outputs and turned into a false result instead of being
            // rethrown.
            KodiMediaPlayerNS.KodiUtils.SendErrorMessageToConsole(e.Message);
            CrestronConsole.PrintLine("KodiFilesMenu.Play error. " + e.Message + "\n" + e.StackTrace);
            return false;
        }
    }

    public override bool SelectItem(int i)
    {
        // Every call throws, unlike the base method, which returns false.
        throw new NotSupportedException();
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Asks Kodi for thumbnail, file and size, which BuildMenuItems reads for file rows.
    /// </summary>
    protected static Files GetFileFields()
    {
        return new Files
        {
            FilesItem.thumbnail,
            FilesItem.file,
            FilesItem.size
        };
    }

    /// <summary>
    /// Unlike Load, this passes limits through. It returns the files array, or throws when Kodi
    /// returns no result.
    /// </summary>
    protected virtual FileBaseFile[] FetchDirectory(string directory, KodiSimplSharp.Files.Media media, Files filesList, Sort sortItem, Limits limits)
    {
        var resultFiles = this.GetClient().Files.GetDirectory(directory, media, filesList, sortItem, limits);
        if (resultFiles != null)
        {
            return resultFiles.files;
        }

        throw new ApplicationException("Null value returned from Files.GetDirectory using directory = " + directory);
    }

    /// <summary>
    /// Replaces the list with a single "No results found" row.
    /// </summary>
    protected void SetNoResultsItem()
    {
        // Reset the current menu item list
        this.SetItems(new List<KodiMenuItem>());

        // The single row leads to the home menu. Thumbnails is not touched here.
        var noMediaItems = new KodiMenuItem { GoToMenuID = KodiMenuIDs.HOME_MENU, Label = this.ResourceManager.Translate("No results found"), SecondaryLabel = string.Empty };
        this.GetItems().Add(noMediaItems);
    }

    public override MenuStatusMsg BuildOptions()
    {
        // ListItem makes HandleContextAction pass the chosen option to OnListItemAction, with the
        // start offset as the row index.
        this.SetPopUpType(KodiMenuIDs.PopUPType.ListItem);
        return new MenuStatusMsg
        {
            text = this.GetItems()[base.GetStartOffset()].Label,
            textForItems = new string[] { this.ResourceManager.Translate("Add to Favourites"), this.ResourceManager.Translate("Cancel") },
            timeoutSec = 0,
            userInputRequired = "confirmation",
            initialUserInput = string.Empty,
            show = true,
            localExit = false
        };
    }

    protected override void OnListItemAction(int index, int itemIndex)
    {
        switch (index)
        {
            // Only option index 1 acts; any other index does nothing.
            case 1:
                var mediaItem = this.GetItems()[itemIndex];
                // Rows marked NO_MENU are added as media favourites. Any other row becomes a
                // window favourite: the videos window for Video media, and the music window for
                // all other media types.
                if (mediaItem.GoToMenuID == KodiMenuIDs.NO_MENU)
                {
                    this.GetClient().Favourites.AddMediaFavourite(mediaItem.Label, mediaItem.File, this.Thumbnails[itemIndex]);
                }
                else
                {
                    this.GetClient().Favourites.AddWindowFavourite(mediaItem.Label, this.GetContext().FilesType == KodiSimplSharp.Files.Media.Video ? "videos" : "music", mediaItem.File, this.Thumbnails[itemIndex]);
                }

                break;
        }
    }

    private string FilesTitle()
    {
        // The title is translated each time GetTitle calls this provider.
        return this.ResourceManager.Translate("Files");
    }

    #endregion
}
