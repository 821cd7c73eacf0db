/*
 * Exercises the movie menus end to end. Each test drives the menu through KodiPlayerFixture, then
 * reads Kodi's own state through Rpc to confirm what played, what was queued, which favourites
 * exist and which library fields changed. Tests that change resume points or play counts restore
 * them in finally. Tests that start playback stop it there through Video.Stop, which also clears
 * playlist 1, so the three-movie library looks the same to the next test. The Video helpers hold
 * the shared polling and popup code, used in the order: open a popup, then Answer it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Crestron.CRPC.MediaPlayer;
using Newtonsoft.Json.Linq;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The movie jobs: list, play, resume, item options, sort, refresh, recently added.
    /// </summary>
    public class MovieTests
    {
        [Fact]
        public void MoviesListTitleYearRatingAndKodiArt()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                // With art on, every row gets a URL. Movies that Kodi has no thumbnail for get the
                // local 1x1 placeholder, and the others get a link to Kodi's HTTP image endpoint
                // on HttpPort, checked per movie below.
                kodi.Player.Settings.UseArtInMenuLists = true;
                kodi.Menu.Select(kodi.IndexOf("Movies"));
                var movies = kodi.WaitForList(items => items.Length == 3);
                Assert.Equal("Night Train (2001)", movies[1].L1);
                Assert.Equal("Rating: 7.4 (120 Votes)", movies[1].L2);
                foreach (JToken m in Rpc("VideoLibrary.GetMovies", new { properties = new[] { "thumbnail" } })["movies"])
                {
                    // Rows are matched by label prefix because the menu appends the year; for
                    // example, Night Train is listed as Night Train (2001).
                    string url = movies.First(i => i.L1.StartsWith((string)m["label"])).URL;
                    if ((string)m["thumbnail"] == "")
                        Assert.Equal(@"\images\1x1.png", url);
                    else
                        Assert.Matches(@"^http://.+:" + KodiPlayerFixture.HttpPort + "/image/image://video%40", url);
                }
                kodi.Player.Settings.UseArtInMenuLists = false;
                // Turning the setting off empties the URL of the rows already listed, without
                // selecting the menu again.
                Assert.All(kodi.Items(), i => Assert.Equal("", i.URL));
            }
        }

        [Fact]
        public void SelectingAMoviePlaysItFromPlaylistOne()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("Movies"));
                    kodi.Menu.Select(kodi.IndexOf("Night Train (2001)"));
                    Assert.Equal(Video.MovieId("Night Train"), Video.Playing().Item1);
                    Assert.Equal(new[] { Video.MovieId("Night Train") }, Video.PlaylistIds());
                }
                finally { Video.Stop(); }
            }
        }

        [Fact]
        public void ResumePopupResumesOrPlaysFromTheBeginning()
        {
            int id = Video.MovieId("Night Train");
            Rpc("VideoLibrary.SetMovieDetails", new { movieid = id, resume = new { position = 6, total = 10 } });
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("Movies"));
                    int row = kodi.IndexOf("Night Train (2001)");
                    // IndexOf gives a 1-based row, so Items()[row - 1] is the same row. The resume
                    // point of 6 of 10 seconds set above marks it as partly watched.
                    Assert.EndsWith("(Partial Watched)", kodi.Items()[row - 1].L2);
                    Assert.Equal(new[] { "Night Train (2001)", "Resume from 00h:00m:06s", "Play from beginning" },
                        Video.Popup(kodi, () => kodi.Menu.Select(row)));
                    Video.Answer(kodi, 1);
                    // Resuming from the 6 s point leaves the player between 4.5 and 10 s, while
                    // starting over (below) must stay under 4.5 s.
                    Assert.InRange(Video.Playing().Item2, 4.5, 10);
                    Video.Stop();
                    kodi.Menu.Select(row);
                    Video.Answer(kodi, 2);
                    var playing = Video.Playing();
                    Assert.Equal(id, playing.Item1);
                    Assert.InRange(playing.Item2, 0, 4.5);
                    Assert.Equal(new[] { id }, Video.PlaylistIds());
                }
                finally { Video.Stop(); Rpc("VideoLibrary.SetMovieDetails", new { movieid = id, resume = new { position = 0, total = 0 } }); }
            }
        }

        [Fact]
        public void HoldOnAMoviePlaysQueuesAddsAFavouriteAndMarksWatched()
        {
            int blue = Video.MovieId("Blue Harbour"), silent = Video.MovieId("Silent Forest");
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("Movies"));
                    int row = kodi.IndexOf("Blue Harbour (2005)");
                    Assert.Equal(new[] { "Blue Harbour (2005)", "Play item", "Queue item", "Add to favourites", "Mark as watched" },
                        Video.Popup(kodi, () => kodi.Menu.PressAndHold(row)));
                    // Popup rows are 1-based after the header: 1 is Play item, 2 is Queue item, 3
                    // is Add to favourites and 4 is Mark as watched.
                    Video.Answer(kodi, 1);
                    Assert.Equal(blue, Video.Playing().Item1);
                    kodi.Menu.PressAndHold(kodi.IndexOf("Silent Forest (2012)"));
                    // Queuing while Blue Harbour plays appends to playlist 1 and leaves playback
                    // alone.
                    Video.Answer(kodi, 2);
                    Assert.Equal(new[] { blue, silent }, Video.PlaylistIds());
                    Video.Stop();
                    kodi.Menu.PressAndHold(kodi.IndexOf("Silent Forest (2012)"));
                    // After Stop has cleared playlist 1, Queue item with nothing playing starts
                    // the movie and leaves it as the only entry.
                    Video.Answer(kodi, 2);
                    Assert.Equal(silent, Video.Playing().Item1);
                    Assert.Equal(new[] { silent }, Video.PlaylistIds());

                    kodi.Menu.PressAndHold(row);
                    Video.Answer(kodi, 3);
                    Assert.Contains("Blue Harbour (2005).mp4", Video.FavouritePaths());
                    kodi.Menu.PressAndHold(row);
                    // The same row toggles, so a second Add to favourites removes the entry again.
                    Video.Answer(kodi, 3);
                    Assert.DoesNotContain("Blue Harbour (2005).mp4", Video.FavouritePaths());

                    kodi.Menu.PressAndHold(row);
                    Video.Answer(kodi, 4);
                    Assert.Equal(1, (int)Rpc("VideoLibrary.GetMovieDetails", new { movieid = blue, properties = new[] { "playcount" } })["moviedetails"]["playcount"]);
                    kodi.Menu.Back();
                    // The list is loaded again so the row shows the new play count, and index 4 of
                    // the popup (counting the header as 0) now reads Mark as unwatched.
                    kodi.Menu.Select(kodi.IndexOf("Movies"));
                    Assert.EndsWith("(Watched)", kodi.Items()[row - 1].L2);
                    Assert.Equal("Mark as unwatched", Video.Popup(kodi, () => kodi.Menu.PressAndHold(row))[4]);
                    Video.Answer(kodi, 4);
                    Assert.Equal(0, (int)Rpc("VideoLibrary.GetMovieDetails", new { movieid = blue, properties = new[] { "playcount" } })["moviedetails"]["playcount"]);
                    Assert.Empty(kodi.Errors);
                }
                finally { Video.Stop(); Rpc("VideoLibrary.SetMovieDetails", new { movieid = blue, playcount = 0 }); }
            }
        }

        [Fact]
        public void AdvancedSortsTheMovies()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                kodi.Menu.Select(kodi.IndexOf("Movies"));
                // Advanced opens the sort popup. Answer 2 (Year) lists the newest first, and
                // answer 4 (Genre) orders the rows by the genre shown in L2.
                Assert.Equal(new[] { "Sort method", "Title", "Year", "Rating", "Genre" }, Video.Popup(kodi, () => kodi.Menu.Advanced()));
                Video.Answer(kodi, 2);
                Assert.Equal(new[] { "Silent Forest (2012)", "Blue Harbour (2005)", "Night Train (2001)" }, kodi.Labels());
                kodi.Menu.Advanced();
                Video.Answer(kodi, 4);
                Assert.Equal(new[] { "Genre: Documentary", "Genre: Drama", "Genre: Thriller" }, kodi.Items().Select(i => i.L2));
            }
        }

        [Fact]
        public void LibraryUpdateFromKodiRefreshesTheRow()
        {
            int id = Video.MovieId("Silent Forest");
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("Movies"));
                    // The minus one is needed because WaitForList's items are 0-based. The play
                    // count is changed in Kodi directly, and the open list must pick it up without
                    // a new Select.
                    int row = kodi.IndexOf("Silent Forest (2012)") - 1;
                    Rpc("VideoLibrary.SetMovieDetails", new { movieid = id, playcount = 1 });
                    kodi.WaitForList(items => items[row].L2.EndsWith("(Watched)"));
                }
                finally { Rpc("VideoLibrary.SetMovieDetails", new { movieid = id, playcount = 0 }); }
            }
        }

        [Fact]
        public void RecentlyAddedMoviesListPlayAndResume()
        {
            int id = Video.MovieId("Silent Forest");
            Rpc("VideoLibrary.SetMovieDetails", new { movieid = id, resume = new { position = 6, total = 10 } });
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("Recently added movies"));
                    // Only membership is checked, so the labels are sorted before comparing.
                    Assert.Equal(new[] { "Blue Harbour (2005)", "Night Train (2001)", "Silent Forest (2012)" }, kodi.Labels().OrderBy(l => l));
                    kodi.Menu.Select(kodi.IndexOf("Night Train (2001)"));
                    Assert.Equal(Video.MovieId("Night Train"), Video.Playing().Item1);
                    Video.Stop();
                    Assert.Equal("Resume from 00h:00m:06s", Video.Popup(kodi, () => kodi.Menu.Select(kodi.IndexOf("Silent Forest (2012)")))[1]);
                    Video.Answer(kodi, 1);
                    var playing = Video.Playing();
                    Assert.Equal(id, playing.Item1);
                    Assert.InRange(playing.Item2, 4.5, 10);
                }
                finally { Video.Stop(); Rpc("VideoLibrary.SetMovieDetails", new { movieid = id, resume = new { position = 0, total = 0 } }); }
            }
        }
    }

    /// <summary>
    /// Helpers of the movie and TV tests: raw JSON-RPC on the test host, popups, and what Kodi plays.
    /// </summary>
    internal static class Video
    {

        /// <summary>
        /// Looks the id up by the exact label, without the year, and First throws when no movie has
        /// that label.
        /// </summary>
        public static int MovieId(string title)
        {
            return (int)Rpc("VideoLibrary.GetMovies")["movies"].First(m => (string)m["label"] == title)["movieid"];
        }

        /// <summary>Header and rows of the popup that open() brings up (null if none).</summary>
        public static string[] Popup(KodiPlayerFixture kodi, Action open)
        {
            // The handler keeps only the last popup raised while open() runs. It is removed right
            // after, so a popup raised later is not seen and rows stays null.
            string[] rows = null;
            MediaPlayerCrpcEventHandler<MenuStatusMsgEventArgs> handler = (s, e) => rows = new[] { e.Text }.Concat(e.TextForItems).ToArray();
            kodi.Menu.StatusMsgMenuChanged += handler;
            open();
            kodi.Menu.StatusMsgMenuChanged -= handler;
            return rows;
        }

        /// <summary>Chooses row n (1-based) of the open popup, as a panel answers it.</summary>
        public static void Answer(KodiPlayerFixture kodi, int n)
        {
            kodi.Menu.StatusMsgResponseMenu(n, "", 0, false);
        }

        /// <summary>The video player's item id and its time in seconds once it runs (waits up to 10 s).</summary>
        public static Tuple<int, double> Playing()
        {
            // Polls up to 100 times, 100 ms apart, until the video player (id 1) is active, past 0
            // s and reporting an item id. For example, 0 min 6 s 250 ms gives 6.25 seconds.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
            {
                if (!Rpc("Player.GetActivePlayers").Any(p => (int)p["playerid"] == 1))
                    continue;
                JToken t = Rpc("Player.GetProperties", new { playerid = 1, properties = new[] { "time" } })["time"];
                double seconds = (int)t["minutes"] * 60 + (int)t["seconds"] + (int)t["milliseconds"] / 1000.0;
                JToken item = Rpc("Player.GetItem", new { playerid = 1 })["item"];
                if (seconds > 0 && item["id"] != null)
                    return Tuple.Create((int)item["id"], seconds);
            }
            throw new TimeoutException("No video plays");
        }

        public static int[] PlaylistIds()
        {
            // Kodi leaves items out when playlist 1 is empty, which yields an empty array here.
            return (Rpc("Playlist.GetItems", new { playlistid = 1 })["items"] ?? new JArray()).Select(i => (int)i["id"]).ToArray();
        }

        public static string[] FavouritePaths()
        {
            // File favourites are compared by file name. Window favourites have no path, so
            // Path.GetFileName returns null and the window parameter is used instead.
            return Rpc("Favourites.GetFavourites", new { properties = new[] { "path", "windowparameter" } })["favourites"]
                .Select(f => Path.GetFileName((string)f["path"]) ?? (string)f["windowparameter"]).ToArray();
        }

        /// <summary>Stops the video player, waits until it has stopped, and clears playlist 1.</summary>
        public static void Stop()
        {
            // Sends Player.Stop to the video player every 100 ms, up to 50 times, while any player
            // is still active. Playlist 1 is cleared afterwards in either case.
            for (int i = 0; i < 50 && Rpc("Player.GetActivePlayers").Any(); i++, Thread.Sleep(100))
                Rpc("Player.Stop", new { playerid = 1 });
            Rpc("Playlist.Clear", new { playlistid = 1 });
        }
    }
}
