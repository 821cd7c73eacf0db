using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using KodiMediaPlayerNS.Commands;
using KodiMediaPlayerNS.Menus.Data;
using Newtonsoft.Json.Linq;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The add-on jobs: video add-ons (menus 23, 24), the Spotify search on Kodi's screen (40) with the
    /// stand-in add-on, the add-on search list (41) with the Exodus stand-in, and KodiJsonAddonCommand.
    /// </summary>
    public class AddonTests
    {
        private const string Spotify = "plugin://plugin.audio.spotify/?action=browse_main";

        [Fact]
        public void VideoAddonFolderOpensItsItemsPlayAloneOrAllHoldAddsFavouritesAndBackRestoresEachLevel()
        {
            Run(kodi =>
            {
                Go(kodi, "Video add-ons");
                Assert.Equal(new[] { "Exodus", "Test Clips" }, kodi.Labels());
                Hold(kodi, "Test Clips", 1);
                Go(kodi, "Test Clips");
                Assert.Equal(new[] { "Nature", "City" }, kodi.Labels());
                Hold(kodi, "City", 1);
                Assert.Equal(new[] { "plugin://plugin.video.testclips", "plugin://plugin.video.testclips/?folder=City" },
                    Favourites().Where(f => (string)f["window"] == "videos" && ((string)f["windowparameter"]).Contains("testclips")).Select(f => (string)f["windowparameter"]).OrderBy(p => p));
                Go(kodi, "Nature");
                Assert.Equal(new[] { "River", "Meadow" }, kodi.Labels());
                Go(kodi, "Meadow");
                Assert.True(Until(() => PlayingFile(1).Contains("meadow"), 15000));
                Assert.Equal(new[] { "clip=meadow" }, Playlist(1));
                kodi.Menu.PlayAll();
                Assert.True(Until(() => PlayingFile(1).Contains("river"), 15000));
                Assert.Equal(new[] { "clip=river", "clip=meadow" }, Playlist(1));
                kodi.Menu.Back();
                Assert.Equal("Test Clips", kodi.Menu.Title);
                Assert.Equal(new[] { "Nature", "City" }, kodi.Labels());
                kodi.Menu.Back();
                Assert.Equal("Video add-ons", kodi.Menu.Title);
                Assert.Equal(new[] { "Exodus", "Test Clips" }, kodi.Labels());
                Assert.Equal(0, LabelDepth(kodi));
            });
        }

        [Fact]
        public void SpotifySearchRunsOnKodisScreenRelabelsFromItAndAFolderOpensAndASongPlays()
        {
            // Addons.ExecuteAddon opens Kodi's Music window "returning" to its last place: put it on the main page.
            // (Kodi refuses a window while a dialog, e.g. its busy one, is up: ask again each second.)
            Assert.True(Until(() => Info("Container.FolderPath") == Spotify || Rpc("GUI.ActivateWindow", new { window = "music", parameters = new[] { Spotify } }) == null, 15000, 1000));
            Assert.True(Until(() => Info("Container.NumItems") == "3", 15000));
            Home();
            Run(kodi =>
            {
                Go(kodi, "Music", "Add-ons", "Spotify");
                Assert.Equal(new[] { "Playlists", "Saved tracks", "Search" }, kodi.Labels());
                int changes = 0;
                kodi.Menu.ListChanged += (s, e) => Interlocked.Increment(ref changes);
                // While Kodi shows its "connected" toast it renders slowly and can miss a 50 ms button press.
                Assert.True(Until(() => !(bool)Rpc("XBMC.GetInfoBooleans", new { booleans = new[] { "Window.IsVisible(notification)" } })["Window.IsVisible(notification)"], 15000));
                Go(kodi, "Search");
                Assert.Equal(new[] { "Artists", "Playlists", "Albums", "Songs" }, kodi.Labels());
                Assert.True(Until(() => Window() == 10103, 15000)); // the keyboard that Kodi's Search entry opens
                int before = changes;
                Rpc("Input.SendText", new { text = "road", done = true });
                kodi.WaitForList(items => items[0].L1 != "Artists");
                Assert.Equal(new[] { "Artists (0)", "Playlists (0)", "Albums (0)", "Songs (1)" }, kodi.Labels());
                Assert.True(changes > before);
                // Kodi 20.1 can deadlock when Home comes back after music played under another window: Home first.
                Home();
                Go(kodi, "Songs (1)");
                Assert.Equal(new[] { "Morning Road" }, kodi.Labels());
                Go(kodi, "Morning Road");
                Assert.True(Until(() => PlayingFile(0).EndsWith("01 Morning Road.mp3"), 15000));
            });
        }

        [Fact]
        public void AddonSearchListLeavesOutSearchAndItsFoldersOpenMenu40()
        {
            Run(kodi =>
            {
                var menus = new List<int>();
                kodi.Menu.MenuChanged += (s, e) => menus.Add(e.CurrentMenuID);
                Go(kodi, "Video add-ons", "Exodus");
                Assert.Equal(new[] { "Movies" }, kodi.Labels());
                Go(kodi, "Movies");
                Assert.Equal(new[] { "Bridge", "Meadow", "River", "Street" }, kodi.Labels());
                Assert.Equal(new[] { 23, 41, 40 }, menus);
                Go(kodi, "River");
                Assert.True(Until(() => PlayingFile(1).Contains("river"), 15000));
                kodi.Menu.Back();
                Assert.Equal("Exodus", kodi.Menu.Title);
                Assert.Equal(new[] { "Movies" }, kodi.Labels());
                kodi.Menu.Back();
                Assert.Equal(0, LabelDepth(kodi));
            });
        }

        [Fact]
        public void JsonAddonCommandRunsTheAddonWithItsParametersInKodi()
        {
            Run(kodi =>
            {
                // A new path each run: ExecuteAddon would "return" a window to its last place on a path it opened before.
                string path = "plugin://plugin.video.testclips/?folder=City&run=" + Guid.NewGuid().ToString("N");
                new KodiJsonAddonCommand(kodi.Player.Client) { AddonID = "plugin.video.testclips", Parameters = new[] { "folder=City", path.Substring(path.LastIndexOf('&') + 1) }, Wait = true }.Execute();
                Assert.True(Until(() => Info("Container.FolderPath") == path && Info("Container.NumItems") == "2", 15000));
            });
        }

        // Runs a job as the fixture's Run does, then puts the screen on Home.
        private static void Run(Action<KodiPlayerFixture> job)
        {
            try
            {
                KodiPlayerFixture.Run(job);
            }
            finally
            {
                Home();
            }
        }

        // Puts Kodi's screen on Home: Back closes the keyboard; Home is refused while a dialog is open.
        private static void Home()
        {
            for (int i = 0; i < 50 && Window() != 10000; i++, Thread.Sleep(300))
                if (Window() == 10103 || Window() / 100 != 101) Rpc(Window() == 10103 ? "Input.Back" : "Input.Home", new { });
            Assert.Equal(10000, Window());
        }

        // Labels pushed on the way down and not yet popped on the way back.
        private static int LabelDepth(KodiPlayerFixture kodi)
        {
            return ((KodiLabelStack)typeof(KodiMenuManager).GetField("labelStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kodi.Menu)).Count;
        }

        private static string PlayingFile(int player)
        {
            var item = Rpc("Player.GetItem", new { playerid = player, properties = new[] { "file" } });
            return item == null ? "" : (string)item["item"]["file"] ?? "";
        }

        private static string[] Playlist(int id)
        {
            var items = Rpc("Playlist.GetItems", new { playlistid = id, properties = new[] { "file" } })["items"];
            return items == null ? new string[0] : items.Select(i => ((string)i["file"]).Split('&').Last()).ToArray();
        }

        private static string Info(string label)
        {
            return (string)Rpc("XBMC.GetInfoLabels", new { labels = new[] { label } })[label];
        }

        private static int Window()
        {
            return (int)Rpc("GUI.GetProperties", new { properties = new[] { "currentwindow" } })["currentwindow"]["id"];
        }
    }
}
