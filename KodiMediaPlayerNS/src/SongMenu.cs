/*
 * Lists the songs that match the current menu context, sorted by track, and starts or extends Kodi
 * audio playback from that list. Play clears both playlists. It then either queues the whole
 * album, artist or genre and opens at the chosen index, or queues only the chosen song, opens it
 * and appends the songs that follow it. The options pop-up sends play, queue and favourite actions
 * through OnListItemAction, and queueing falls back to Play when no audio player is active.
 */
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus;
using Crestron.CRPC.MediaPlayer;
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.SimplSharp;

using KodiSimplSharp;
using KodiSimplSharp.Audio.Details;
using KodiSimplSharp.Audio.Fields;
using KodiSimplSharp.List;
using KodiSimplSharp.Methods;
using KodiSimplSharp.Playlist;
using KodiSimplSharp.Player;
using KodiSimplSharp.Video.Details;
using KodiSimplSharp.Video.Fields;



internal sealed class SongMenu : MusicMenu {
    /// <summary>
    /// Caps a single-song Play at the chosen song plus up to QueueLength - 1 following ones. The
    /// default is 50 unless a constructor overrides it.
    /// </summary>
    protected int QueueLength = 50;

    public SongMenu() {
        Init();
    }
    public SongMenu(Repeat repeat) {
        this.RepeatMode = repeat;
        Init();
    }

    public SongMenu(Repeat repeat, int queueLength) {
        this.RepeatMode = repeat;
        this.QueueLength = queueLength;
        Init();
    }

    private void Init() {
        SetTitle("");
        SetSubtitle("");
        base.SetMenuID(KodiMenuIDs.MUSIC_SONG_MENU);
        SetPlayAllEnabled(true);
        // Load passes this sort to GetSongs, so the list arrives ordered by track number.
        SetSort(new Sort(true, Sort.methodEnum.track, Sort.orderEnum.ascending));
    }

    public override bool Load() {
        try {
            // The filter built from the context (album, artist, genre, search text) goes to GetSongs
            // as extra data.
            SetExtraData(base.BuildFilter());
            // Any failure, including a null response, lands in the catch below and makes Load
            // return false. A failure here, before the list is reset, leaves the previous items in
            // place.
            GetSongsResponse response = this.GetClient().AudioLibrary.GetSongs(CreateSongFields(), GetLimits(), GetSort(), GetExtraData());
            KodiSimplSharp.Audio.Details.Song[] array = response.songs;
            SetItems(new List<KodiMenuItem>());

            foreach (KodiSimplSharp.Audio.Details.Song song in array) {
                KodiMenuItem item = new KodiMenuItem {
                    ID = song.songid,
                    Label = song.track.ToString() + " - " + song.label
                };

                GetItems().Add(item);
            }

            this.SetSubtitle(string.Format(this.ResourceManager.Translate("Found {0:d} items"), GetItems().Count));
            // The singular form only takes effect if the translated text contains "items"; a
            // translation without that word stays plural.
            if (GetItems().Count == 1) {
                this.SetSubtitle(GetSubtitle().Replace("items", "item"));
            }
            return true;
        } catch (Exception e) {
            CrestronConsole.PrintLine("KodiSongMenu.RefreshItemListIfDirty error. " + e.Message + "\n" + e.StackTrace);
        }
        return false;
    }

    public override MenuStatusMsg BuildOptions() {
        this.SetPopUpType(KodiMenuIDs.PopUPType.ListItem);

        return new MenuStatusMsg {
            textForItems = new string[] { this.ResourceManager.Translate("Play item"), this.ResourceManager.Translate("Queue item"), this.ResourceManager.Translate("Add to favourites"), this.ResourceManager.Translate("Cancel") },
            text = GetItems()[GetStartOffset()].Label,
            timeoutSec = 0,
            userInputRequired = "confirmation",
            initialUserInput = "",
            show = true,
            localExit = false
        };
    }

    protected override void OnListItemAction(int action, int index) {
        // Actions 1 to 4 follow the order of the four option texts in BuildOptions. Action 4
        // (Cancel) and any other value do nothing.
        switch (action) {
            case 1:
                Play(index);
                break;
            case 2:
                QueueItem(index);
                break;
            case 3:
                // A favourite needs the song's file and thumbnail, which the menu item does not
                // hold, so they are fetched by ID first.
                KodiSimplSharp.Audio.Details.Song song = this.GetClient().AudioLibrary.GetSongDetails(this.GetItems()[index].ID, new string[] { "file", "thumbnail" }).songdetails;
                this.GetClient().Favourites.AddMediaFavourite(song.label, song.file, song.thumbnail);
                break;
            case 4:
                break;
            default:
                break;
        }
    }

    public override bool PlayFirst() {
        // If the selected item is found, play starts at it; a zero ID or a missing item starts
        // at 0.
        if (this.GetSelectedItem() != null && this.GetSelectedItem().ID != 0) {
            for (int i = 0; i < this.GetItems().Count; i++) {
                if (this.GetItems()[i] == this.GetSelectedItem()) {
                    return Play(i);
                }
            }
            return Play(0);
        } else {
            return Play(0);
        }
    }

    /// <summary>
    /// Returns false when an exception was caught and logged.
    /// </summary>
    public override bool Play(int index) {
        int position = index;
        try {
            // Both playlists are cleared first so the new audio playlist starts empty and no
            // queued video remains.
            ClearPlaylist(KodiPlayerType.Video);
            ClearPlaylist(KodiPlayerType.Audio);

            // Album takes priority over artist, and artist over genre. With a whole collection
            // queued, position stays at index, so playback opens at that offset.
            if (GetContext().AlbumID != 0) {
                KodiSimplSharp.Playlist.AlbumItem playlistItem = new KodiSimplSharp.Playlist.AlbumItem(GetContext().AlbumID);
                this.GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlistItem);
            } else if (GetContext().ArtistID != 0) {
                KodiSimplSharp.Playlist.ArtistItem playlistItem = new KodiSimplSharp.Playlist.ArtistItem(GetContext().ArtistID);
                this.GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlistItem);
            } else {
                if (GetContext().GenreID != 0) {
                    KodiSimplSharp.Playlist.GenrePlaylistItem playlistItem = new KodiSimplSharp.Playlist.GenrePlaylistItem(GetContext().GenreID);
                    this.GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlistItem);
                } else {
                    KodiSimplSharp.Playlist.SongItem playlistItem = new KodiSimplSharp.Playlist.SongItem(this.GetItems()[index].ID);
                    this.GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlistItem);
                    // Only one song is in the playlist now, so playback must open at position 0.
                    position = 0;
                }
            }


            KodiSimplSharp.Methods.Player.OptionsType options = new KodiSimplSharp.Methods.Player.OptionsType();
            options.shuffled = false;
            options.resume = false;
            options.repeat = this.RepeatMode;

            PlaylistPosition<int, int> start = new PlaylistPosition<int, int>((int)KodiPlayerType.Audio, position);
            this.GetClient().Player.Open(start, options); //open the playlist, starting at the given position

            //What this does is necessary to work around a problem in Kodi where, despite specifying repeat ALL in the Player.Open command, Kodi will not go back to the beginning of the playlist and play to the end
            if (GetContext().GenreID == 0 && GetContext().AlbumID == 0 && GetContext().ArtistID == 0) {
                // Example: with index 10, 100 items and QueueLength 50, max is 60, so songs 11 to
                // 59 are appended, 50 in total with the one playing. With 30 items, max is 30. If
                // the chosen song is last, nothing is appended.
                int max = Math.Min(GetItems().Count, index + QueueLength);
                if (index + 1 < max) {
                    for (int i = index + 1; i < max; i++) {
                        KodiSimplSharp.Playlist.SongItem playlistItem = new KodiSimplSharp.Playlist.SongItem(this.GetItems()[i].ID);
                        this.GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlistItem);
                    }
                }
            }
        } catch (Exception e) {
            CrestronConsole.PrintLine("KodiSongMenu.Play error. " + e.Message + "\n" + e.StackTrace);
            return false;
        }
        return true;
    }

    private void QueueItem(int index) {
        KodiMenuItem item = this.GetItems()[index];
        // If audio is already playing, the song is appended to the current playlist. Otherwise
        // Play clears both playlists and starts fresh from this song.
        if (this.IsPlayerActive(KodiPlayerType.Audio)) {
            KodiSimplSharp.Playlist.SongItem playlistItem = new KodiSimplSharp.Playlist.SongItem(item.ID);
            this.GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlistItem);
        } else {
            Play(index);
        }
    }

    private static KodiSimplSharp.Audio.Fields.Song CreateSongFields() {
        return new KodiSimplSharp.Audio.Fields.Song { KodiSimplSharp.Audio.Fields.SongItem.track, KodiSimplSharp.Audio.Fields.SongItem.playcount, KodiSimplSharp.Audio.Fields.SongItem.artist, KodiSimplSharp.Audio.Fields.SongItem.album, KodiSimplSharp.Audio.Fields.SongItem.duration };
    }

    public override void InheritFrom(KodiMenuBase menu) {
        // Takes the title from the previous menu's selected item, so that menu must have a
        // selected item.
        this.SetTitle(menu.GetSelectedItem().Label);
    }

}
