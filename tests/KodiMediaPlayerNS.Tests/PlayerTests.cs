/*
 * Checks KodiMediaPlayer's own behaviour outside the menus. This covers resending the list after a
 * language change, the mirror of Kodi's three playlists in Player.Playlist, the remote-control
 * flag toggled by Create, the error event on a failed menu load and the SlideshowIsPlaying flag.
 * Each test changes Kodi through the typed client or raw Rpc, then waits with Until for the player
 * to follow. Where a test changes the language, playlists or players, it restores them in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KodiSimplSharp.Files;
using KodiSimplSharp.Playlist;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The start class's own jobs: culture switch, the now-playing playlist mirror, the remote-control
    /// flag, errors and the slideshow state.
    /// </summary>
    public class PlayerTests
    {
        [Fact]
        public void SetCultureResendsTheCurrentListInTheNewLanguage()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                var sent = new List<int>();
                kodi.Menu.ListChanged += (s, e) => sent.Add(e.Count);
                try
                {
                    kodi.Player.SetCulture("de");
                    // SetCulture must raise ListChanged exactly once, with the count of the rows
                    // now shown.
                    Assert.Equal(new[] { kodi.Items().Length }, sent);
                    Assert.Equal(new[] { "Filme", "Zuletzt hinzugefügte Filme", "Serien", "Zuletzt hinzugefügte Episoden", "Musik" }, kodi.Labels().Take(5));
                    Assert.True(kodi.Menu.Select(1));
                    // Row 1 is Movies, and its subtitle counts the three movies in the new
                    // language.
                    Assert.Equal("3 Einträge gefunden", kodi.Menu.Subtitle);
                }
                finally
                {
                    kodi.Player.SetCulture("en");
                }
            }
        }

        [Fact]
        public void PlaylistMirrorIsFilledAtStartAndFollowsKodi()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                var client = kodi.Player.Client;
                int song = client.AudioLibrary.GetSongs().songs.First(s => s.label == "Morning Road").songid;
                int movie = client.VideoLibrary.GetMovies().movies.First(m => m.label == "Night Train").movieid;
                string garden = client.Files.GetSources(Media.Pictures).sources[0].file + "garden.jpg";
                try
                {
                    // Songs go to playlist 0, videos to 1 and pictures to 2; the mirror reports
                    // them as KodiPlayerType.Audio, Video and Picture.
                    client.Playlist.Add(0, new SongItem(song));
                    client.Playlist.Add(1, new MovieItem(movie));
                    // The episode with the movie's id gets its own details, not the movie's.
                    Assert.Equal("New Neighbours", (string)Rpc("VideoLibrary.GetEpisodeDetails", new { episodeid = movie, properties = new[] { "title" } })["episodedetails"]["title"]);
                    // The episode is added by raw Rpc with the same numeric id as the movie, so
                    // the mirror must tell the two video rows apart by item type.
                    Rpc("Playlist.Add", new { playlistid = 1, item = new { episodeid = movie } });
                    client.Playlist.Add(2, new FileItem(garden));
                    // Kept up by OnAdd, then filled at start by a second player.
                    CheckRows(kodi.Player.Playlist);
                    using (var started = new KodiPlayerFixture())
                    {
                        CheckRows(started.Player.Playlist);
                        // The picture row's title is the file name.
                        Assert.Equal("garden.jpg", started.Player.Playlist.GetItem(KodiPlayerType.Picture, 0).Title);
                    }
                    Rpc("Playlist.Remove", "{\"playlistid\":0,\"position\":0}");
                    client.Playlist.Clear(2);
                    // Removing the only song and clearing the pictures must empty those two
                    // mirrors, while the two video rows stay.
                    Assert.True(Until(() => kodi.Player.Playlist.Playlist(KodiPlayerType.Audio).Count == 0 && kodi.Player.Playlist.Playlist(KodiPlayerType.Picture).Count == 0, 10000));
                    Assert.Equal(2, kodi.Player.Playlist.Playlist(KodiPlayerType.Video).Count);
                }
                finally
                {
                    // Clears all three playlists, 0 to 2, whatever the test left in them.
                    for (int i = 0; i < 3; i++)
                        client.Playlist.Clear(i);
                }
            }
        }

        /// <summary>Waits for the rows of each playlist and checks the song's, movie's and episode's details and art.</summary>
        static void CheckRows(KodiPlaylist mirror)
        {
            // Counts alone are not enough because rows arrive before their details, so the wait
            // also needs non-empty titles.
            Assert.True(Until(() => mirror.Playlist(KodiPlayerType.Video).Count == 2 && mirror.Playlist(KodiPlayerType.Audio).Count == 1
                && mirror.Playlist(KodiPlayerType.Picture).Count == 1 && mirror.GetItem(KodiPlayerType.Video, 0).Title != "" && mirror.GetItem(KodiPlayerType.Video, 1).Title != "" && mirror.GetItem(KodiPlayerType.Audio, 0).Title != "", 10000));
            KodiListItem row = mirror.GetItem(KodiPlayerType.Audio, 0);
            // The song row's labels are its artist and album, and the movie row's labels are its
            // genre and year.
            Assert.Equal(new[] { "Morning Road", "Aurora Lane", "First Light", "1" }, new[] { row.Title, row.Label1, row.Label2, row.Label3 });
            Assert.NotEmpty(row.Thumbnail);
            row = mirror.GetItem(KodiPlayerType.Video, 0);
            Assert.Equal(new[] { "Night Train", "Thriller", "2001" }, new[] { row.Title, row.Label1, row.Label2 });
            Assert.NotEmpty(row.Thumbnail);
            row = mirror.GetItem(KodiPlayerType.Video, 1);
            Assert.Equal(new[] { "New Neighbours", "Maple Street", "2" }, new[] { row.Title, row.Label1, row.Label2 });
        }

        [Fact]
        public void CreateTogglesTheRemoteControlFlag()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                var seen = new List<bool>();
                kodi.Player.RemoteControlRequested += (s, e) => seen.Add(kodi.Player.RemoteControlVisible);
                // Create returns true both times, and the flag read inside the handler flips from
                // true to false.
                Assert.True(kodi.Menu.Create());
                Assert.True(kodi.Menu.Create());
                Assert.Equal(new[] { true, false }, seen);
            }
        }

        [Fact]
        public void MenuLoadErrorsReachTheErrorEventAndTheSlideshowIsReported()
        {
            // A wrong password: Kodi refuses the movie list.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<settings><httpusername>kodi</httpusername><httppassword>wrong</httppassword></settings>");
            var player = new KodiMediaPlayer();
            var errors = new List<string>();
            player.ErrorOcurred += (s, e) => errors.Add(e.ErrorMessage);
            player.Start(file, KodiPlayerFixture.Host, KodiPlayerFixture.TcpPort, KodiPlayerFixture.HttpPort, KodiPlayerFixture.EsPort, "", 0,
                KodiPlayerFixture.AllHomeItems, 0, "en", 65535);
            File.Delete(file);
            player.Client.Disconnect();
            // No error comes from Start itself; the failure shows only once Select(1) asks Kodi
            // for the movie list.
            Assert.Empty(errors);
            // Select still returns true and the menu stays on Home, with exactly one error naming
            // the failed VideoLibrary.GetMovies call.
            Assert.True(player.MenuManager.Select(1));
            Assert.Equal("Home", player.MenuManager.Title);
            Assert.Contains("VideoLibrary.GetMovies", Assert.Single(errors));

            using (var kodi = new KodiPlayerFixture())
            {
                Assert.False(kodi.Player.SlideshowIsPlaying);
                try
                {
                    // Not through the picture menu: Kodi drops its Player.Open at times when a
                    // Playlist.Clear of the pictures comes just before.
                    kodi.Player.Client.Player.Open(new { path = kodi.Player.Client.Files.GetSources(Media.Pictures).sources[0].file + "Holiday/" });
                    // The flag follows Kodi: it turns true once the folder plays, and false again
                    // after the picture player is stopped and playlist 2 is cleared.
                    Assert.True(Until(() => kodi.Player.SlideshowIsPlaying, 10000));
                }
                finally
                {
                    Rpc("Player.Stop", "{\"playerid\":2}");
                    kodi.Player.Client.Playlist.Clear(2);
                }
                Assert.True(Until(() => !kodi.Player.SlideshowIsPlaying, 10000));
                Assert.Empty(kodi.Errors);
            }
        }


    }
}
