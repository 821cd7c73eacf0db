/*
 * Walks KodiMediaPlayer's file menus against the live Kodi test host: opening sources and folders,
 * going back, playing a file or picture with its folder queued, and adding favourites by press and
 * hold. The static helpers are also used by the favourites tests. Open selects a row by label and
 * returns the list it opens. WaitFor polls Kodi, because players and windows change in the
 * background. Tests that start playback or add favourites undo it in finally blocks, since every
 * test works on the same Kodi host.
 */
using System;
using System.Linq;
using System.Threading;
using Crestron.CRPC.MediaPlayer;
using Newtonsoft.Json.Linq;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The file jobs: Files - Videos/Music/Pictures (menu 27) and Pictures (menu 22): browse, play, favourites, slideshow.
    /// </summary>
    public class FilesTests
    {
        [Fact]
        public void FilesEntriesBrowseSourcesFoldersAndBackAgain()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                Assert.Equal(new[] { "Movies", "TV Shows" }, Open(kodi, "Files - Videos"));
                // Reset returns to the home items, so the next Files entry can be found by its
                // label.
                kodi.Menu.Reset();
                Assert.Equal(new[] { "Pictures" }, Open(kodi, "Files - Pictures"));
                kodi.Menu.Reset();
                Assert.Equal(new[] { "Music" }, Open(kodi, "Files - Music"));
                Assert.Equal(new[] { "Aurora Lane", "Copper Kettle", "Empty" }, Open(kodi, "Music"));
                Assert.Equal(new[] { "Evening Tide", "First Light" }, Open(kodi, "Aurora Lane"));
                Assert.True(kodi.Menu.Back());
                // An empty folder still gets one row, the <Empty Directory> placeholder, and the
                // menu title is the folder's name.
                Assert.Equal(new[] { "<Empty Directory>" }, Open(kodi, "Empty"));
                Assert.Equal("Empty", kodi.Menu.Title);

                // Each Back goes up one level, restoring that level's title and its full list.
                Assert.True(kodi.Menu.Back());
                Assert.Equal("Music", kodi.Menu.Title);
                Assert.Equal(new[] { "Aurora Lane", "Copper Kettle", "Empty" }, kodi.Labels());
                Assert.True(kodi.Menu.Back());
                Assert.Equal("Files - Music", kodi.Menu.Title);
                Assert.Equal(new[] { "Music" }, kodi.Labels());
                Assert.Empty(kodi.Errors);
            }
        }

        [Fact]
        public void SelectingAFilePlaysItsFolderFromItOrOnlyItWithJustPlayOneFile()
        {
            try
            {
                // The repeatplaylist setting goes in through the settings file; the check below
                // reads it back from Kodi's video player.
                using (var kodi = new KodiPlayerFixture(KodiPlayerFixture.AllHomeItems, 0, "<repeatplaylist>all</repeatplaylist>"))
                {
                    Open(kodi, "Files - Videos");
                    Open(kodi, "Movies");
                    // The folder row is not queued: Night Train is the second movie queued.
                    Assert.Equal("Extras", kodi.Labels()[0]);
                    Assert.StartsWith("Night Train - ", kodi.Labels()[2]);
                    // Select is 1-based: item 3 is the row at Labels()[2], Night Train.
                    Assert.True(kodi.Menu.Select(3));
                    Assert.Equal(new[] { "Blue Harbour", "Night Train", "Silent Forest" }, PlaylistLabels(kodi, 1));
                    WaitFor(() => kodi.Player.Client.Player.GetActivePlayers().Any(p => p.playerid == 1));
                    JToken video = Rpc("Player.GetProperties", new { playerid = 1, properties = new[] { "position", "repeat" } });
                    // Repeat is switched off right after being read, so it does not carry over to
                    // later tests.
                    Rpc("Player.SetRepeat", new { playerid = 1, repeat = "off" });
                    // Position is 0-based within the queue of three movies, so 1 means playback
                    // began at Night Train rather than at the first movie.
                    Assert.Equal(1, (int)video["position"]);
                    Assert.Equal("all", (string)video["repeat"]);
                }
                // Playlist 1 is cleared between the two fixtures, so the second check sees only
                // what the second selection queued.
                StopAndClear(1);
                using (var kodi = new KodiPlayerFixture(KodiPlayerFixture.AllHomeItems, 0, "<justplayonefile>true</justplayonefile>"))
                {
                    Open(kodi, "Files - Videos");
                    Open(kodi, "Movies");
                    // With justplayonefile set, selecting row 4 queues that one file alone.
                    Assert.True(kodi.Menu.Select(4));
                    Assert.Equal(new[] { "Silent Forest" }, PlaylistLabels(kodi, 1));
                    WaitFor(() => kodi.Player.Client.Player.GetActivePlayers().Any(p => p.playerid == 1));
                    Assert.Empty(kodi.Errors);
                }
            }
            finally
            {
                StopAndClear(1);
            }
        }

        [Fact]
        public void HoldAddsAFavouriteOnEveryRowKind()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                // The count marks where the added favourites start: the checks and the cleanup
                // expect new favourites to follow the existing ones.
                var before = kodi.Player.Client.Favourites.GetFavourites().favourites;
                try
                {
                    Open(kodi, "Files - Music");
                    AddFavourite(kodi, "Music");             // a source
                    Open(kodi, "Music");
                    AddFavourite(kodi, "Copper Kettle");     // a folder
                    Open(kodi, "Empty");
                    AddFavourite(kodi, "<Empty Directory>"); // the empty folder row
                    kodi.Menu.Back();
                    Open(kodi, "Copper Kettle");
                    Open(kodi, "Steam");
                    AddFavourite(kodi, kodi.Labels()[0]);    // a file

                    var added = kodi.Player.Client.Favourites.GetFavourites().favourites.Skip(before.Count).ToArray();
                    Assert.Equal(new[] { "Music", "Copper Kettle", "<Empty Directory>" }, added.Take(3).Select(f => f.title));
                    Assert.StartsWith("Boiling Point - ", added[3].title);
                    // Source, folder and empty-folder rows become favourites that open the music
                    // window (window "music", with the folder as windowparameter); the file
                    // becomes a media favourite with no window, only a path.
                    Assert.Equal(new[] { "music", "music", "music", null }, added.Select(f => f.window));
                    Assert.EndsWith("/music/Copper Kettle/", added[1].windowparameter);
                    Assert.EndsWith("/Steam/03 Boiling Point.mp3", added[3].path);
                    Assert.Empty(kodi.Errors);
                }
                finally
                {
                    // Removes everything past the old count, including entries added before a
                    // failed check.
                    foreach (var f in kodi.Player.Client.Favourites.GetFavourites().favourites.Skip(before.Count))
                        kodi.Player.Client.Favourites.RemoveFavourite(f);
                }
            }
        }

        [Fact]
        public void SelectingAPictureRunsTheSlideshowOverItsFolderFromIt()
        {
            try
            {
                using (var kodi = new KodiPlayerFixture())
                {
                    // The first Open picks the Pictures home entry, which lists one source that is
                    // also called Pictures; the second Open opens that source.
                    Assert.Equal(new[] { "Pictures" }, Open(kodi, "Pictures"));
                    Assert.Equal(new[] { "Holiday", "garden.jpg" }, Open(kodi, "Pictures"));
                    Assert.Equal(new[] { "beach.jpg", "hill.jpg" }, Open(kodi, "Holiday"));
                    Func<bool> slideshow = () => kodi.Player.Client.Player.GetActivePlayers().Any(p => p.playerid == 2 && p.type == "picture");
                    // Row 2 is hill.jpg: the whole folder goes to playlist 2, and the slideshow
                    // starts at the selected picture.
                    Assert.True(kodi.Menu.Select(2));

                    Assert.Equal(new[] { "beach.jpg", "hill.jpg" }, PlaylistLabels(kodi, 2));
                    WaitFor(slideshow);
                    // Slideshow.Filename stays empty until the first picture shows, so the test
                    // waits before comparing.
                    WaitFor(() => kodi.Player.Client.XBMC.GetInfoLabel("Slideshow.Filename") != "");
                    Assert.Equal("hill.jpg", kodi.Player.Client.XBMC.GetInfoLabel("Slideshow.Filename"));
                    Assert.Empty(kodi.Errors);
                }
            }
            finally
            {
                StopAndClear(2);
            }
        }

        [Fact]
        public void AFileWithoutArtGetsAThumbnailAddressEscapedInUtf8()
        {
            Assert.Equal("image://Music@%2Fmusic%2FCaf%C3%A9%20Noir.mp3", KodiUtils.ThumbnailFromFilenameAndType("/music/Café Noir.mp3", KodiSimplSharp.Files.Media.Music));
        }

        /// <summary>Selects the item with this label and returns the labels of the list it opens.</summary>
        internal static string[] Open(KodiPlayerFixture kodi, string label)
        {
            // IndexOf returns 0 for a missing label (Array.IndexOf gives -1), and the failure
            // message lists the labels that were there.
            int item = kodi.IndexOf(label);
            Assert.True(item > 0, label + " not in: " + string.Join(", ", kodi.Labels()));
            Assert.True(kodi.Menu.Select(item));
            return kodi.Labels();
        }

        /// <summary>Polls until Kodi shows the state (Kodi opens players and windows in the background).</summary>
        internal static void WaitFor(Func<bool> done)
        {
            Assert.True(Within(done, 5000), "Kodi did not get there in 5 s");
        }

        private static bool Within(Func<bool> done, int ms)
        {
            // Done is checked before each sleep, so with 5000 ms in 200 ms steps it is tried 26
            // times (at 0, 200, … 5000) before giving up. Time is counted in steps, not by the
            // clock, so slow checks stretch the real wait.
            for (int waited = 0; !done(); waited += 200)
            {
                if (waited >= ms)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        private static string[] PlaylistLabels(KodiPlayerFixture kodi, int playlist)
        {
            return kodi.Player.Client.Playlist.GetItems(playlist).items.Select(i => i.label).ToArray();
        }

        /// <summary>Hold on the row, then answer the popup's first choice, "Add to favourites".</summary>
        private static void AddFavourite(KodiPlayerFixture kodi, string label)
        {
            MenuStatusMsgEventArgs popup = null;
            // The handler is attached before PressAndHold, because the popup is read right after
            // that call returns.
            kodi.Menu.StatusMsgMenuChanged += (s, e) => popup = e;
            Assert.True(kodi.Menu.PressAndHold(kodi.IndexOf(label)));
            Assert.Equal("Add to favourites", popup.TextForItems[0]);
            // Popup choices are 1-based, so 1 answers the first one.
            Assert.True(kodi.Menu.StatusMsgResponseMenu(1, "", 0, false));
        }

        /// <summary>Stops the player of this playlist (0 audio, 1 video, 2 pictures) if it runs, and clears the playlist.</summary>
        internal static void StopAndClear(int playlist)
        {
            // Stop and clear are sent whether or not a player runs; the pause then gives Kodi a
            // moment before the next step reads players or windows.
            Rpc("Player.Stop", new { playerid = playlist });
            Rpc("Playlist.Clear", new { playlistid = playlist });
            Thread.Sleep(300);
        }
    }
}
