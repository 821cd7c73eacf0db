/*
 * Turns the playlist files in FileItems into menu items, trimming the file extension from each
 * label. Play sends the chosen playlist to the audio playlist and opens it at position 0 with the
 * menu's repeat mode. The list-item action saves the playlist as a music window favourite. Errors
 * during Play are logged and reported as false.
 */
using System;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronIO;

using KodiMediaPlayerNS;

using KodiSimplSharp.List.Item;
using KodiSimplSharp.Playlist;

using OptionsType = KodiSimplSharp.Methods.Player.OptionsType;

///<summary>
/// On-screen menus for browsing the Files>Playlists.
///</summary>
internal sealed class PlaylistMenu : KodiFilesMenu
{
    public PlaylistMenu() : base()
    {
        SetTitleProvider(() => ResourceManager.Translate("Playlists"));
        SetSubtitle("");
        SetMenuID(KodiMenuIDs.PLAYLISTS_MENU);
    }

    protected override void BuildMenuItems()
    {
        foreach (FileBaseFile file in FileItems)
        {
            KodiMenuItem item = new KodiMenuItem();
            item.File = file.file;
            // Example: label "Party.m3u" with extension ".m3u" becomes "Party". LastIndexOf trims
            // only the last occurrence, and a label without the extension is kept whole.
            string extension = Path.GetExtension(file.file);
            if(extension.Length > 0 && file.label.EndsWith(extension))
            {
                item.Label = file.label.Substring(0, file.label.LastIndexOf(extension));
            }
            else
            {
                item.Label = file.label;
            }
            GetItems().Add(item);
        }
    }

    public override bool Play(int item)
    {
        try
        {
            // The video and audio playlists are cleared so the chosen playlist plays alone; the
            // picture playlist is left untouched.
            ClearPlaylist(KodiPlayerType.Video);
            ClearPlaylist(KodiPlayerType.Audio);
            {
                // The playlist's path is added to the audio playlist as a directory item, and
                // playback then opens at position 0 of that playlist.
                var playlistJSON = new DirectoryItem(GetItems()[item].File);
                GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlistJSON);
                var opt = new OptionsType();
                opt.shuffled = false;
                opt.resume = false;
                opt.repeat = RepeatMode;
                var open = new PlaylistPosition<int, int>((int)KodiPlayerType.Audio, 0);
                GetClient().Player.Open(open, opt);
            }
        }
        catch (Exception e)
        {
            CrestronConsole.PrintLine("KodiPlaylistMenu.Play error. " + e.Message + "\n" + e.StackTrace);
            return false;
        }

        return true;
    }

    protected override void OnListItemAction(int itemVal, int focusIndex)
    {
        switch(itemVal)
        {
            case 1:
                // The favourite stores the playlist's file path and the item's icon.
                GetClient().Favourites.AddWindowFavourite(GetItems()[focusIndex].Label, "music",
                    GetItems()[focusIndex].File, GetItems()[focusIndex].icon);
                break;
        }
    }
}
