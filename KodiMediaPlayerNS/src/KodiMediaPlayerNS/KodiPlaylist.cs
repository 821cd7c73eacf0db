/*
 * Mirrors the player's audio, video and picture playlists as lists of KodiListItem. The
 * notification handlers Clear, Add and Remove change these lists, and RetrievePlaylists rebuilds
 * them from the player. Every new item goes through QueueItem, which appends it to its list. For a
 * song, movie or episode with a nonzero library id, QueueItem also queues the id and arms a 500 ms
 * timer for that kind. When a timer fires, one batch details request goes out through MP.Client,
 * and the answers fill title, thumbnail and labels of items that still have no title. MP must be
 * set before a timer fires or RetrievePlaylists runs, as both reach the client through it.
 */
using System;
using System.Collections.Generic;
using KodiSimplSharp.Methods;
using KodiSimplSharp.List.Item;
using Crestron.SimplSharp;
using KodiMediaPlayerNS;
using KodiSimplSharp.Methods.Playlist;

namespace KodiMediaPlayerNS
{
    public class KodiPlaylist
    {
        /// <summary>
        /// Created by the first queued song id and reset to 500 ms by each later one, so a burst of
        /// additions leads to one lookup once 500 ms pass without a new song id.
        /// </summary>
        CTimer audioTimer;
        CTimer videoTimer;
        CTimer episodeTimer;
        KodiMediaPlayer mediaPlayer;
        IList<KodiListItem> audioPlaylist = new List<KodiListItem>();
        IList<KodiListItem> videoPlaylist = new List<KodiListItem>();
        IList<KodiListItem> picturePlaylist = new List<KodiListItem>();
        /// <summary>
        /// Maps the int value of each KodiPlayerType to its list, so the playlistid of a
        /// notification indexes it directly; an id not among the three throws KeyNotFoundException.
        /// The object itself is the lock for all lists and id queues.
        /// </summary>
        SortedList<int, IList<KodiListItem>> playlists = new SortedList<int, IList<KodiListItem>>();
        /// <summary>
        /// Library ids waiting for a details lookup; each batch lookup sends a copy of the list, then
        /// removes the ids it sent after a pass that does not throw. The lists and the playlists are
        /// changed and read under a lock on playlists, since notifications and timers run on other
        /// threads.
        /// </summary>
        IList<int> songIds = new List<int>();
        IList<int> episodeIds = new List<int>();
        IList<int> movieIds = new List<int>();

        public KodiPlaylist()
        {
            playlists.Add((int)KodiPlayerType.Audio, audioPlaylist);
            playlists.Add((int)KodiPlayerType.Video, videoPlaylist);
            playlists.Add((int)KodiPlayerType.Picture, picturePlaylist);
        }

        public KodiMediaPlayer MP
        {
            get { return mediaPlayer; }
            set { mediaPlayer = value; }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller reading it without the lock on
        /// playlists can see it change; an unknown playlist id gives null rather than throwing.
        /// </summary>
        public IList<KodiListItem> Playlist(KodiPlayerType activePlaylistID)
        {
            IList<KodiListItem> itemList;
            try
            {
                itemList = playlists[(int)activePlaylistID];
            }
            catch
            {
                itemList = null;
            }
            return itemList;
        }

        /// <summary>
        /// Reads without taking the lock; an unknown playlist or a position outside 0..Count-1 is
        /// written to the console and gives null.
        /// </summary>
        public KodiListItem GetItem(KodiPlayerType playlistID, int position)
        {
            try
            {
                return playlists[(int)playlistID][position];
            }
            catch (Exception e)
            {
                KodiUtils.SendErrorMessageToConsole(e.Message);
                return null;
            }
        }

        public void Clear(string sender, OnCleardataType data)
        {
            try
            {
                // An unknown playlistid throws here and is printed with its stack trace, so the
                // caller sees no error.
                IList<KodiListItem> iList = playlists[data.playlistid];
                lock (playlists) iList.Clear();
            }
            catch (Exception e)
            {
                CrestronConsole.PrintLine("KodiPlaylist.Clear error: " + e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Builds an item from the notification and appends it to the end of the named list.
        /// Library items, those with a nonzero id, carry only id and type here; their details
        /// arrive later from the batch lookup that QueueItem arms. Items with id 0 take what the
        /// notification holds, a movie its title and a song its title, artists, album and track,
        /// but only when data.item is of the matching notification class.
        /// </summary>
        public void Add(string sender, OnAdddataType data)
        {
            KodiListItem item = new KodiListItem();

            item.ID = data.item.id;
            item.ItemType = data.item.type;

            if (item.ID == 0)
            {
                if (item.ItemType == MediaType.Movie)
                {

                    KodiSimplSharp.Notifications.MovieItem m = data.item as KodiSimplSharp.Notifications.MovieItem;
                    if (m != null)
                        item.Title = m.title;
                }
                else
                    if (item.ItemType == MediaType.Song)
                    {
                        var song = data.item as KodiSimplSharp.Notifications.AudioItem;
                        if (song != null)
                        {
                            // An empty title leaves the item's title unset, while artists, album
                            // and track are always copied.
                            if (!string.IsNullOrEmpty(song.title))
                                item.Title = song.title;
                            item.Label1 = KodiUtils.Convert1DStringArray(song.artist);
                            item.Label2 = song.album;
                            item.Label3 = song.track.ToString();
                        }
                    }
            }

            // No try guards this lookup, so an unknown playlistid throws to the caller and nothing
            // is added.
            IList<KodiListItem> iList = playlists[data.playlistid];
            this.QueueItem(item, iList);
        }

        /// <summary>
        /// Appends under the lock, then for a song, movie or episode with a nonzero id adds the id
        /// to the matching queue and arms that queue's timer; any other type, and id 0, returns
        /// after the append. Example: three songs arriving 100 ms apart create the timer, reset it
        /// twice, and one lookup for all three ids runs about 500 ms after the third.
        /// </summary>
        internal void QueueItem(KodiListItem li, IList<KodiListItem> pl)
        {
            lock (playlists)
            {
                pl.Add(li);

                switch (li.ItemType) {
                    case MediaType.Song:
                        if (li.ID == 0)
                            return;
                        else
                        {
                            songIds.Add(li.ID);
                            // The timer is built on first use; later ids restart its 500 ms wait
                            // with Reset, also after it has already fired once.
                            if (audioTimer == null)
                                audioTimer = new CTimer(new CTimerCallbackFunction(UpdateAudioPlaylist), 500);
                            else
                                audioTimer.Reset(500);
                            break;
                        }
                    case MediaType.Movie:
                        if (li.ID == 0)
                            return;
                        else
                        {
                            movieIds.Add(li.ID);
                            if (videoTimer == null)
                                videoTimer = new CTimer(new CTimerCallbackFunction(UpdateVideoPlaylistWithMovieInfo), 500);
                            else
                                videoTimer.Reset(500);
                            break;
                        }
                    case MediaType.Episode:
                        if (li.ID == 0)
                            return;
                        else
                        {
                            episodeIds.Add(li.ID);
                            if (episodeTimer == null)
                                episodeTimer = new CTimer(new CTimerCallbackFunction(UpdateVideoPlaylistWithEpisodeInfo), 500);
                            else
                                episodeTimer.Reset(500);
                            break;
                        }
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Sends every queued movie id in one request, then fills each untitled movie item whose id
        /// is among the answers with thumbnail URL, title, genres joined by Convert1DStringArray,
        /// and year. The request runs outside the lock, so notifications are not held up during the
        /// call. Example: with ids 7 and 9 queued and only 7 answered, item 7 is filled, both ids
        /// leave the queue and item 9 keeps no title.
        /// </summary>
        private void UpdateVideoPlaylistWithMovieInfo(object o)
        {
            KodiSimplSharp.Methods.VideoLibrary.GetMovieDetailsResponse[] arr = null;

            try
            {
                List<int> ids;
                lock (playlists) ids = new List<int>(movieIds);
                arr = MP.Client.VideoLibrary.GetMovieDetailsArray(ids, GetMovieFields());

                // A null result returns before the sent ids are removed, so they are sent again
                // with the next batch.
                if (arr == null)
                    return;

                lock (playlists)
                {
                    foreach (var li in videoPlaylist)
                    {
                        // Skips items that already have a title, such as id-0 items titled by Add
                        // and items filled by an earlier batch, so each item is filled once.
                        if (!string.IsNullOrEmpty(li.Title))
                            continue;
                        for (int j = 0; j < arr.Length; j++)
                        {
                            // The video list holds movies and episodes, so the type is checked
                            // along with the id.
                            if (li.ItemType == MediaType.Movie && arr[j].moviedetails.movieid == li.ID)
                            {
                                KodiSimplSharp.Video.Details.Movie m = arr[j].moviedetails;
                                li.Thumbnail = MP.ThumbnailGenerator.DecodeThumbnailUri(m.thumbnail);
                                li.Title = m.title;
                                li.Label1 = KodiUtils.Convert1DStringArray(m.genre);
                                li.Label2 = m.year.ToString();
                                break;
                            }
                        }
                    }
                    // Runs only when no exception occurred; after a failure the ids stay queued and
                    // are resent with the next batch. Ids queued during the request stay queued.
                    foreach (int id in ids) movieIds.Remove(id);
                }
            }
            catch (Exception ex)
            {
                KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: KodiPlaylist.Add().UpdateVideoPlaylistWithMovieInfo() error: " + ex.Message);
            }
        }

        /// <summary>
        /// Works like the movie lookup, but with episode ids: each untitled episode item found
        /// among the answers gets thumbnail URL, title, show title as Label1 and episode number as
        /// Label2.
        /// </summary>
        private void UpdateVideoPlaylistWithEpisodeInfo(object o)
        {
            KodiSimplSharp.Methods.VideoLibrary.GetEpisodeDetailsResponse[] arr = null;

            try
            {
                List<int> ids;
                lock (playlists) ids = new List<int>(episodeIds);
                arr = MP.Client.VideoLibrary.GetEpisodeDetailsArray(ids, GetEpisodeFields());

                // On a null answer the ids stay queued, but they are sent only when a later
                // episode id arms the timer again.
                if (arr == null)
                    return;

                lock (playlists)
                {
                    foreach (var li in videoPlaylist)
                    {
                        if (!string.IsNullOrEmpty(li.Title))
                            continue;
                        for (int j = 0; j < arr.Length; j++)
                        {
                            if (li.ItemType == MediaType.Episode && arr[j].episodedetails.episodeid == li.ID)
                            {
                                KodiSimplSharp.Video.Details.Episode m = arr[j].episodedetails;
                                li.Title = m.title;
                                li.Thumbnail = MP.ThumbnailGenerator.DecodeThumbnailUri(m.thumbnail);
                                li.Title = m.title;
                                li.Label1 = m.showtitle;
                                li.Label2 = m.episode.ToString();
                                break;
                            }
                        }
                    }
                    // An id queued twice appears twice in the copy, so each occurrence is removed.
                    foreach (int id in ids) episodeIds.Remove(id);
                }
            }
            catch (Exception ex)
            {
                KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: KodiPlaylist.Add().UpdateVideoPlaylistWithEpisodeInfo() error: " + ex.Message);
            }
        }

        /// <summary>
        /// Fills untitled audio items from one batch song lookup with title, thumbnail URL, artists
        /// joined by Convert1DStringArray, album and track number as text. Matching uses the song
        /// id alone, without the type check the video lookups make.
        /// </summary>
        private void UpdateAudioPlaylist(object o)
        {
            KodiSimplSharp.Methods.GetSongDetailsResponse[] arr = null;

            try
            {
                List<int> ids;
                lock (playlists) ids = new List<int>(songIds);
                arr = MP.Client.AudioLibrary.GetSongDetailsArray(ids, GetSongFields());

                if (arr == null)
                    return;

                lock (playlists)
                {
                    foreach (var li in audioPlaylist)
                    {
                        if (!string.IsNullOrEmpty(li.Title))
                            continue;
                        for (int j = 0; j < arr.Length; j++)
                        {
                            if (arr[j].songdetails.songid == li.ID)
                            {
                                KodiSimplSharp.Audio.Details.Song s = arr[j].songdetails;
                                li.Title = s.title;
                                li.Thumbnail = MP.ThumbnailGenerator.DecodeThumbnailUri(s.thumbnail);
                                li.Label1 = KodiUtils.Convert1DStringArray(s.artist);
                                li.Label2 = s.album;
                                li.Label3 = s.track.ToString();
                                break;
                            }
                        }
                    }
                    foreach (int id in ids) songIds.Remove(id);
                }
            }
            catch (Exception ex)
            {
                KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: KodiPlaylist.Add().UpdateAudioPlaylist() error: " + ex.Message);
            }
        }

        /// <summary>
        /// A position at or past the end is ignored without a message. A negative position passes
        /// the Count check, makes RemoveAt throw, and is printed with its stack trace. The Count
        /// check runs before the lock is taken.
        /// </summary>
        public void Remove(string sender, OnRemoveFromPlaylistDataType data)
        {
            try
            {
                IList<KodiListItem> iList = playlists[data.playlistid];
                if (iList.Count > data.position)
                {
                    lock (playlists) iList.RemoveAt(data.position);
                }
            }
            catch (Exception e)
            {
                CrestronConsole.PrintLine("KodiPlaylist.Remove error: " + e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// The fill step in UpdateVideoPlaylistWithMovieInfo reads these properties, so a property
        /// it reads must be listed here to be requested.
        /// </summary>
        private static KodiSimplSharp.Video.Fields.Movie GetMovieFields()
        {
            KodiSimplSharp.Video.Fields.Movie Fields = new KodiSimplSharp.Video.Fields.Movie();

            Fields.Add(KodiSimplSharp.Video.Fields.MovieItem.thumbnail);
            Fields.Add(KodiSimplSharp.Video.Fields.MovieItem.title);
            Fields.Add(KodiSimplSharp.Video.Fields.MovieItem.genre);
            Fields.Add(KodiSimplSharp.Video.Fields.MovieItem.year);

            return Fields;
        }

        private static KodiSimplSharp.Audio.Fields.Song GetSongFields()
        {
            KodiSimplSharp.Audio.Fields.Song Fields = new KodiSimplSharp.Audio.Fields.Song();

            Fields.Add(KodiSimplSharp.Audio.Fields.SongItem.track);
            Fields.Add(KodiSimplSharp.Audio.Fields.SongItem.title);
            Fields.Add(KodiSimplSharp.Audio.Fields.SongItem.artist);
            Fields.Add(KodiSimplSharp.Audio.Fields.SongItem.album);
            Fields.Add(KodiSimplSharp.Audio.Fields.SongItem.thumbnail);

            return Fields;
        }

        private static KodiSimplSharp.Video.Fields.Episode GetEpisodeFields()
        {
            KodiSimplSharp.Video.Fields.Episode EpisodeDetailsFields = new KodiSimplSharp.Video.Fields.Episode();

            EpisodeDetailsFields.Add(KodiSimplSharp.Video.Fields.EpisodeItem.thumbnail);
            EpisodeDetailsFields.Add(KodiSimplSharp.Video.Fields.EpisodeItem.showtitle);
            EpisodeDetailsFields.Add(KodiSimplSharp.Video.Fields.EpisodeItem.runtime);
            EpisodeDetailsFields.Add(KodiSimplSharp.Video.Fields.EpisodeItem.episode);
            EpisodeDetailsFields.Add(KodiSimplSharp.Video.Fields.EpisodeItem.title);

            return EpisodeDetailsFields;
        }

        /// <summary>
        /// For populating the Playlist class with the player's current playlists
        /// </summary>
        public void RetrievePlaylists()
        {
            try
            {
                // Each playlist is fetched, cleared under the lock, then refilled through
                // QueueItem, which queues library ids again so their details are looked up anew.
                // An exception at any step is logged and ends the method, so the playlists not yet
                // reached keep their old contents.
                var audioItems = MP.Client.Playlist.GetItems((int)KodiPlayerType.Audio).items;
                // Between this clear and the refill another thread can see the list empty, since
                // each QueueItem call takes the lock separately.
                lock (playlists) audioPlaylist.Clear();
                if (audioItems != null)
                {
                    foreach (KodiSimplSharp.List.Item.All li in audioItems)
                    {
                        var kli = new KodiListItem();
                        kli.ID = li.id;
                        kli.ItemType = li.type;
                        // Only items outside the library keep the player's label: library items
                        // get title, labels and art from the details lookup QueueItem starts.
                        if (li.id == 0)
                            kli.Title = li.label;
                        this.QueueItem(kli, audioPlaylist);
                    }
                }

                var videoItems = MP.Client.Playlist.GetItems((int)KodiPlayerType.Video).items;
                // The video list holds movies and episodes, and QueueItem sends each kind to its
                // own queue and timer.
                lock (playlists) videoPlaylist.Clear();
                if (videoItems != null)
                {
                    foreach (KodiSimplSharp.List.Item.All li in videoItems)
                    {
                        var kli = new KodiListItem();
                        kli.ID = li.id;
                        kli.ItemType = li.type;
                        if (li.id == 0)
                            kli.Title = li.label;
                        this.QueueItem(kli, videoPlaylist);
                    }
                }

                var pictureItems = MP.Client.Playlist.GetItems((int)KodiPlayerType.Picture).items;
                lock (playlists) picturePlaylist.Clear();
                if (pictureItems != null)
                {
                    foreach (KodiSimplSharp.List.Item.All li in pictureItems)
                    {
                        var kli = new KodiListItem();
                        kli.ID = li.id;
                        kli.ItemType = li.type;
                        if (li.id == 0)
                            kli.Title = li.label;
                        // Items of any type but song, movie or episode are only appended, with no
                        // details lookup.
                        this.QueueItem(kli, picturePlaylist);
                    }
                }
            }
            catch (Exception ex)
            {
                KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: " + ex.ToString());
            }
        }
    }
}
