/*
 * Tests the jump-to-row and search behaviour of the player's menu against the Kodi test host, and
 * the home menu's scan and clean popup. Each test opens a KodiPlayerFixture, drives its Menu, and
 * checks the visible labels, the Errors list and the library state read back through Rpc. The
 * advanced test also opens its own TCP connection to hear Kodi's library notifications while the
 * popup's rows are answered one by one.
 */
using System;
using System.Linq;
using System.Text;
using MideZo.NetworkTools;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// Find (jump and search), the search menu (31) and the home menu's library scan and clean popup.
    /// </summary>
    public class SearchTests
    {
        [Fact]
        public void JumpFindsTheRowOfTheFirstTitleStartingWithTheText()
        {
            // The third argument is a settings fragment that turns jumpsearch on, so Find moves to
            // a row and returns it instead of opening the search menu as in the tests below.
            using (var kodi = new KodiPlayerFixture(KodiPlayerFixture.AllHomeItems, 0, "<jumpsearch>true</jumpsearch>"))
            {
                kodi.Menu.Select(kodi.IndexOf("Movies"));

                // The movies are listed as Blue Harbour, Night Train, Silent Forest, so "Ni" lands
                // on row 2.
                Assert.Equal(2, kodi.Menu.Find("Ni")["item"]);
                // Letters are dropped from the end until a title matches ("sil"), in any case.
                Assert.Equal(3, kodi.Menu.Find("silx")["item"]);
                // No title starts with "q", and the expected row is 1.
                Assert.Equal(1, kodi.Menu.Find("q")["item"]);
            }
        }

        [Fact]
        public void SearchCountsTheMatchesOfEachTypeAndListsOnlyThem()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                // "a": Blue Harbour, Night Train, Maple Street, Steam, Aurora Lane, Morning Road; "ne": New Neighbours, Aurora Lane.
                Assert.Equal(new[] { "Movies (2)", "TV shows (1)", "Albums (1)", "Artists (1)", "Songs (1)" }, Search(kodi, "a"));
                Assert.Equal(new[] { "Episodes (1)", "Artists (1)" }, Search(kodi, "ne"));
                // This row does not end with ")", so Search opens no sub-list for it.
                Assert.Equal(new[] { "'zzq' not found" }, Search(kodi, "zzq"));
                Assert.Empty(kodi.Errors);
            }
        }

        /// <summary>Finds the text, then opens each row of the search menu and checks that its list holds only the matches.</summary>
        private static string[] Search(KodiPlayerFixture kodi, string text)
        {
            // Without jumpsearch, Find returns null and fills the search menu.
            Assert.Null(kodi.Menu.Find(text));
            // Waits until the subtitle is the quoted text, e.g. "\"ne\"", and at least one row is
            // listed. This guards against reading the previous menu's labels.
            kodi.WaitForList(items => kodi.Menu.Subtitle == "\"" + text + "\"" && items.Length > 0);
            string[] rows = kodi.Labels();
            // Stops at the first row not ending in ")". That covers the not-found row, and rows
            // are 1-based for Select.
            for (int i = 1; i <= rows.Length && rows[i - 1].EndsWith(")"); i++)
            {
                kodi.Menu.Select(i);
                string[] found = kodi.Labels();
                // Splitting "Movies (2)" on both brackets gives ["Movies ", "2", ""], so the count
                // is element 1.
                Assert.Equal(rows[i - 1].Split('(', ')')[1], found.Length.ToString());
                Assert.All(found, l => Assert.Contains(text, l, StringComparison.OrdinalIgnoreCase));
                kodi.Menu.Back();
            }
            return rows;
        }

        [Fact]
        public void AdvancedScansAndCleansTheLibraries()
        {
            var heard = new StringBuilder();
            // A separate listener on Kodi's TCP port with a 65535-byte buffer. It collects the
            // library notifications that the player's own connection would not expose.
            var tcp = new TcpClientWrapper(KodiPlayerFixture.Host, KodiPlayerFixture.TcpPort, 65535);
            // The text is read under the same lock by the polling loop below, so appends and reads
            // never overlap.
            tcp.DataReceived += (s, e) => { lock (heard) heard.Append(e.Data); };
            string[] rows = null;
            using (var kodi = new KodiPlayerFixture())
            {
                tcp.StartListening();
                try
                {
                    // Captures the popup rows handed out when the menu changes, so the first row
                    // can be checked right after Advanced.
                    kodi.Menu.StatusMsgMenuChanged += (s, e) => rows = e.TextForItems;
                    kodi.Menu.Advanced();
                    Assert.Equal("Scan for new content : Videos", rows[0]);

                    string[] started = { "VideoLibrary.OnScanStarted", "AudioLibrary.OnScanStarted", "VideoLibrary.OnCleanStarted", "AudioLibrary.OnCleanStarted" };
                    // Popup rows 1 to 4 match the order of started: video scan, audio scan, video
                    // clean, audio clean.
                    for (int row = 1; row <= 4; row++)
                    {
                        kodi.Menu.StatusMsgResponseMenu(row, "", 0, false);
                        string done = started[row - 1].Replace("Started", "Finished");
                        // Waits up to 15000 ms for the matching Finished notification. Only after
                        // that is the Started one checked, so each job runs to its end before the
                        // next row is answered.
                        Assert.True(Until(() => { lock (heard) return heard.ToString().Contains(done); }, 15000), "no " + done);
                        lock (heard) Assert.Contains(started[row - 1], heard.ToString());
                    }
                    Assert.Empty(kodi.Errors);
                }
                finally { tcp.StopListening(); }
            }
            // After scanning and cleaning, the sample library must still hold 3 movies and 7
            // songs.
            Assert.Equal(3, (int)Rpc("VideoLibrary.GetMovies")["limits"]["total"]);
            Assert.Equal(7, (int)Rpc("AudioLibrary.GetSongs")["limits"]["total"]);
        }
    }
}
