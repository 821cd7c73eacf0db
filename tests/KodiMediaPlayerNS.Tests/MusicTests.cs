/*
 * Runs the music menus against a library of two artists, three albums and one saved playlist, each
 * test inside Run. The outcome is checked in Kodi's audio player (id 0) and music playlist
 * (playlist 0) through Rpc. Playback and playlist changes land in Kodi asynchronously, so the
 * checks wait with Until, mostly through the Playing and Playlist helpers.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The music jobs: artists, albums, genres, songs and playlists; play, queue, play all, favourites.
    /// </summary>
    public class MusicTests
    {
        [Fact]
        public void MusicAsHomeMenuListsItsEntriesAndTheFirstSelectWorks()
        {
            // In this run the top menu is already Music, so its entries are listed without a
            // Select first, and the first Select from it must work.
            Run(kodi =>
            {
                Assert.Equal("Music", kodi.Menu.Title);
                Assert.Equal(new[] { "Artists", "Albums", "Genres", "Add-ons", "Playlists" }, kodi.Labels());
                Go(kodi, "Artists");
                Assert.Equal(new[] { "Aurora Lane", "Copper Kettle" }, kodi.Labels());
            }, 2);
        }

        [Fact]
        public void ArtistAlbumSongPlaysFromPlaylistZeroWithTheSettingsRepeat()
        {
            Run(kodi =>
            {
                Go(kodi, "Music", "Artists", "Aurora Lane");
                Assert.Equal(new[] { "All Songs", "Evening Tide", "First Light" }, kodi.Labels());
                // Play on the "All Songs" row plays all the artist's songs.
                Hold(kodi, "All Songs", 1);
                Assert.True(Until(() => Playlist().Length == 4));
                Go(kodi, "Evening Tide", "2 - Slow Current");
                Playing("Slow Current");
                var p = Rpc("Player.GetProperties", new { playerid = 0, properties = new[] { "playlistid", "position", "repeat" } });
                // Slow Current is the second song of Evening Tide, so it sits at position 1 of
                // playlist 0. The repeat mode comes from the repeatplaylist setting passed to Run.
                Assert.Equal(new object[] { 0, 1, "all" }, new object[] { (int)p["playlistid"], (int)p["position"], (string)p["repeat"] });
                // Play all starts at the song selected last.
                Go(kodi, "1 - Blue Hour");
                // Stopping first means PlayAll has to start playback itself, and Players()
                // reaching zero confirms that Kodi has stopped.
                Rpc("Player.Stop", new { playerid = 0 });
                Assert.True(Until(() => Players().Length == 0));
                kodi.Menu.PlayAll();
                Playing("Blue Hour");
            }, 0, "<repeatplaylist>all</repeatplaylist>");
        }

        [Fact]
        public void AlbumsListSongsAndHoldPlaysQueuesAndAddsAFavourite()
        {
            Run(kodi =>
            {
                Go(kodi, "Music", "Albums");
                Assert.Equal(new[] { "Evening Tide", "First Light", "Steam" }, kodi.Labels());
                Go(kodi, "Evening Tide");
                Assert.Equal(new[] { "1 - Blue Hour", "2 - Slow Current" }, kodi.Labels());
                kodi.Menu.Back();
                Hold(kodi, "First Light", 1);
                Playing("Morning Road");
                Hold(kodi, "Evening Tide", 2);
                // Queuing appends both Evening Tide songs after the two First Light songs that
                // Play item loaded.
                Assert.Equal(new[] { "Morning Road", "Open Sky", "Blue Hour", "Slow Current" }, Playlist());
                Hold(kodi, "Steam", 3);
                Assert.Contains(Favourites(), f => (string)f["windowparameter"] == "musicdb://albums/" + AlbumId("Steam") + "/");
                kodi.Menu.PlayAll();
                // Play all on the album list is checked through party mode on player 0.
                Assert.True(Until(() => (bool)Rpc("Player.GetProperties", new { playerid = 0, properties = new[] { "partymode" } })["partymode"]));
            });
        }

        [Fact]
        public void SharedGenreListsItsAlbumsFromBothArtistsAndPlaysThemAll()
        {
            Run(kodi =>
            {
                Go(kodi, "Music", "Genres");
                Assert.Equal(new[] { "Jazz", "Rock" }, kodi.Labels());
                Go(kodi, "Rock");
                // Rock holds one album from each artist, so Play all queues both: 2 + 3 songs = 5.
                Assert.Equal(new[] { "First Light", "Steam" }, kodi.Labels());
                kodi.Menu.PlayAll();
                Playing("Morning Road");
                Assert.Equal(5, Playlist().Length);
                Go(kodi, "Steam");
                Assert.Equal(new[] { "1 - Pressure", "2 - Whistle", "3 - Boiling Point" }, kodi.Labels());
            });
        }

        [Fact]
        public void PlayAllOnSongsAndAlbumsAndHoldOnSongsAndArtists()
        {
            Run(kodi =>
            {
                Go(kodi, "Music", "Artists");
                Hold(kodi, "Copper Kettle", 1);
                Assert.Contains(Favourites(), f => (string)f["title"] == "Copper Kettle" && ((string)f["windowparameter"]).StartsWith("musicdb://artists/"));
                Go(kodi, "Aurora Lane");
                kodi.Menu.PlayAll();
                Assert.True(Until(() => Playlist().Length == 4));
                Go(kodi, "Evening Tide");
                kodi.Menu.PlayAll();
                Assert.True(Until(() => Playlist().SequenceEqual(new[] { "Blue Hour", "Slow Current" })));
                Hold(kodi, "2 - Slow Current", 1);
                Playing("Slow Current");
                Hold(kodi, "1 - Blue Hour", 2);
                // Queuing Blue Hour again appends a second copy, so duplicates are kept.
                Assert.Equal(new[] { "Blue Hour", "Slow Current", "Blue Hour" }, Playlist());
                Hold(kodi, "1 - Blue Hour", 3);
                Assert.Contains(Favourites(), f => ((string)f["path"] ?? "").EndsWith("/01 Blue Hour.mp3"));
            });
        }

        [Fact]
        public void MusicPlaylistIsListedAndPlays()
        {
            Run(kodi =>
            {
                Go(kodi, "Music", "Playlists");
                Assert.Equal(new[] { "Road Trip" }, kodi.Labels());
                Go(kodi, "Road Trip");
                Playing("Morning Road");
                // The saved Road Trip playlist loads into playlist 0 in its own order, starting
                // with Morning Road.
                Assert.Equal(new[] { "Morning Road", "Pressure", "Blue Hour" }, Playlist());
            });
        }

        [Fact]
        public void StartingMusicKeepsTheSlideshowRunning()
        {
            Run(kodi =>
            {
                // The picture player (id 2) is started directly from the first picture source, so
                // music can then be started while it runs.
                string pictures = (string)Rpc("Files.GetSources", new { media = "pictures" })["sources"][0]["file"];
                Rpc("Playlist.Add", new { playlistid = 2, item = new { directory = pictures } });
                Rpc("Player.Open", new { item = new { playlistid = 2, position = 0 } });
                Assert.True(Until(() => Players().Contains(2)));
                Go(kodi, "Music", "Albums", "Steam", "1 - Pressure");
                Playing("Pressure");
                Assert.Contains(2, Players());
            });
        }

        private static void Playing(string song)
        {
            // True only while the audio player is active and its current item's label is the song.
            Assert.True(Until(() => Players().Contains(0) && (string)Rpc("Player.GetItem", new { playerid = 0 })["item"]["label"] == song));
        }

        private static string[] Playlist()
        {
            var items = Rpc("Playlist.GetItems", new { playlistid = 0, properties = new[] { "title" } })["items"];
            // Kodi omits items for an empty playlist, which yields an empty array.
            return items == null ? new string[0] : items.Select(i => (string)i["title"]).ToArray();
        }

        private static int AlbumId(string title)
        {
            // The title goes into a quoted JSONPath filter on the album labels.
            return (int)Rpc("AudioLibrary.GetAlbums", new { }).SelectToken("albums[?(@.label == '" + title + "')].albumid");
        }


    }
}
