/*
 * Tests browsing TV shows through season to episode, each level's press-and-hold options, resuming
 * a partly watched episode, recently added episodes and the unwatched-only filter. The tests act
 * through the menu of a KodiPlayerFixture and check the outcome on the Kodi host via Rpc and the
 * Video helpers: what is playing, the playlist ids and the favourite paths. The first label of a
 * popup is its title, so Video.Answer(kodi, n) picks the label at index n. In the episode popup,
 * for example, 1 is "Play from here" and 4 is "Mark as watched". Tests that change watched state
 * or resume points reset them in finally.
 */
using System.Linq;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The TV jobs: show, season, episode; their options; recently added episodes; unwatched only.
    /// </summary>
    public class TvTests
    {
        /// <summary>
        /// Matches on the end of the label, e.g. "1x02. New Neighbours" ends with "New Neighbours".
        /// First throws if no episode matches.
        /// </summary>
        private static int EpisodeId(string title)
        {
            return (int)Rpc("VideoLibrary.GetEpisodes")["episodes"].First(e => ((string)e["label"]).EndsWith(title))["episodeid"];
        }

        /// <summary>
        /// Opens Maple Street's Season 1 from the home menu. The three Selects must run in this
        /// order, since each row is only present after the previous one.
        /// </summary>
        private static void OpenSeason(KodiPlayerFixture kodi)
        {
            kodi.Menu.Select(kodi.IndexOf("TV shows"));
            kodi.Menu.Select(kodi.IndexOf("Maple Street"));
            kodi.Menu.Select(kodi.IndexOf("Season 1"));
        }

        [Fact]
        public void ShowSeasonEpisodeAndPlay()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("TV shows"));
                    Assert.Equal(new[] { "Maple Street" }, kodi.Labels());
                    kodi.Menu.Select(1);
                    Assert.Equal(new[] { "Season 1" }, kodi.Labels());
                    kodi.Menu.Select(1);
                    Assert.Equal("Maple Street/Season 1", kodi.Menu.Title);
                    Assert.Equal(new[] { "1x01. Pilot", "1x02. New Neighbours" }, kodi.Labels());
                    // Selecting a single episode plays it alone; the playlist holds just its id.
                    kodi.Menu.Select(2);
                    Assert.Equal(EpisodeId("New Neighbours"), Video.Playing().Item1);
                    Assert.Equal(new[] { EpisodeId("New Neighbours") }, Video.PlaylistIds());
                    Assert.Empty(kodi.Errors);
                }
                finally { Video.Stop(); }
            }
        }

        [Fact]
        public void SeasonAndShowOptions()
        {
            // The first show's id builds the videodb paths expected in favourites.
            int show = (int)Rpc("VideoLibrary.GetTVShows")["tvshows"][0]["tvshowid"];
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    OpenSeason(kodi);
                    // Going back from the episode list puts the cursor on the season list, where
                    // the hold opens the season popup.
                    kodi.Menu.Back();
                    Assert.Equal(new[] { "Play Season 1", "Play item", "Queue item", "Add to favourites", "Cancel" },
                        Video.Popup(kodi, () => kodi.Menu.PressAndHold(1)));
                    // Answer 1 is "Play item". It starts the first episode and queues the whole
                    // season after it.
                    Video.Answer(kodi, 1);
                    Assert.Equal(EpisodeId("Pilot"), Video.Playing().Item1);
                    Assert.Equal(new[] { EpisodeId("Pilot"), EpisodeId("New Neighbours") }, Video.PlaylistIds());
                    string season = "videodb://tvshows/titles/" + show + "/1/";
                    kodi.Menu.PressAndHold(1);
                    // Answer 3 is "Add to favourites". The same answer given again removes the
                    // entry, as the next assertion shows.
                    Video.Answer(kodi, 3);
                    Assert.Contains(Video.FavouritePaths(), p => p.StartsWith(season));
                    kodi.Menu.PressAndHold(1);
                    Video.Answer(kodi, 3);
                    Assert.DoesNotContain(Video.FavouritePaths(), p => p.StartsWith(season));

                    kodi.Menu.Back();
                    // The show popup has only the favourite toggle, so its answer is 1.
                    Assert.Equal(new[] { "Maple Street", "Add to Favorites", "Cancel" }, Video.Popup(kodi, () => kodi.Menu.PressAndHold(1)));
                    Video.Answer(kodi, 1);
                    Assert.Contains("videodb://tvshows/titles/" + show + "/", Video.FavouritePaths());
                    kodi.Menu.PressAndHold(1);
                    Video.Answer(kodi, 1);
                    Assert.DoesNotContain("videodb://tvshows/titles/" + show + "/", Video.FavouritePaths());
                }
                finally { Video.Stop(); }
            }
        }

        [Fact]
        public void EpisodeOptionsAndResume()
        {
            int pilot = EpisodeId("Pilot"), next = EpisodeId("New Neighbours");
            // A resume point at 6 of 10 seconds makes the second episode partly watched for the
            // resume checks below.
            Rpc("VideoLibrary.SetEpisodeDetails", new { episodeid = next, resume = new { position = 6, total = 10 } });
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    OpenSeason(kodi);
                    Assert.Equal(new[] { "1x01. Pilot", "Play from here", "Queue item", "Add to favourites", "Mark as watched" },
                        Video.Popup(kodi, () => kodi.Menu.PressAndHold(1)));
                    Video.Answer(kodi, 1);
                    Assert.Equal(pilot, Video.Playing().Item1);
                    Assert.Equal(new[] { pilot, next }, Video.PlaylistIds());
                    kodi.Menu.PressAndHold(1);
                    // Answer 2, "Queue item", appends Pilot, so the playlist becomes pilot, next,
                    // pilot.
                    Video.Answer(kodi, 2);
                    Assert.Equal(new[] { pilot, next, pilot }, Video.PlaylistIds());
                    Video.Stop();

                    kodi.Menu.PressAndHold(1);
                    Video.Answer(kodi, 3);
                    // An episode favourite is stored by its file name, so the exact name must be
                    // present.
                    Assert.Contains("Maple Street S01E01.mp4", Video.FavouritePaths());
                    kodi.Menu.PressAndHold(1);
                    Video.Answer(kodi, 3);
                    Assert.DoesNotContain("Maple Street S01E01.mp4", Video.FavouritePaths());

                    kodi.Menu.PressAndHold(1);
                    Video.Answer(kodi, 4);
                    Assert.Equal(" (Watched)", kodi.Items()[0].L2);
                    // Going back and reopening the season shows the watched mark comes from the
                    // library, not only from the row just changed.
                    kodi.Menu.Back();
                    kodi.Menu.Select(1);
                    Assert.Equal(" (Watched)", kodi.Items()[0].L2);
                    kodi.Menu.PressAndHold(1);
                    // Answer 4 a second time clears the watched state, leaving L2 empty.
                    Video.Answer(kodi, 4);
                    Assert.True(string.IsNullOrEmpty(kodi.Items()[0].L2));

                    Assert.EndsWith("(Partial Watched)", kodi.Items()[1].L2);
                    Assert.Equal(new[] { "1x02. New Neighbours", "Resume from 00h:00m:06s", "Start from beginning" },
                        Video.Popup(kodi, () => kodi.Menu.Select(2)));
                    Video.Answer(kodi, 1);
                    // Resuming from 6 s should put the position between 4.5 and 10. The lower
                    // bound leaves room for startup lag.
                    Assert.InRange(Video.Playing().Item2, 4.5, 10);
                    Video.Stop();
                    kodi.Menu.Select(2);
                    Video.Answer(kodi, 2);
                    var playing = Video.Playing();
                    Assert.Equal(next, playing.Item1);
                    // Starting from the beginning keeps the position under 4.5, which separates it
                    // from a resume at 6.
                    Assert.InRange(playing.Item2, 0, 4.5);
                    Assert.Empty(kodi.Errors);
                }
                finally
                {
                    Video.Stop();
                    // Playcount and resume are reset so that later tests see both episodes
                    // unwatched and unstarted.
                    Rpc("VideoLibrary.SetEpisodeDetails", new { episodeid = pilot, playcount = 0 });
                    Rpc("VideoLibrary.SetEpisodeDetails", new { episodeid = next, resume = new { position = 0, total = 0 } });
                }
            }
        }

        [Fact]
        public void RecentlyAddedEpisodesListWithDateAndPlay()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("Recently added episodes"));
                    var episodes = kodi.WaitForList(items => items.Length == 2);
                    Assert.All(episodes, e => Assert.Contains("Maple Street - ", e.L1));
                    // L2 holds a relative date, which is only Today or Yesterday for the freshly
                    // loaded sample episodes.
                    Assert.All(episodes, e => Assert.Matches("^(Today|Yesterday)$", e.L2));
                    // FindIndex is 0-based and menu rows are 1-based, so one is added.
                    int row = episodes.ToList().FindIndex(e => e.L1.Contains("1x01. Pilot")) + 1;
                    kodi.Menu.Select(row);
                    Assert.Equal(EpisodeId("Pilot"), Video.Playing().Item1);
                }
                finally { Video.Stop(); }
            }
        }

        [Fact]
        public void UnwatchedOnlyHidesWatchedMoviesAndEpisodes()
        {
            // Blue Harbour and Pilot are marked watched before the fixture starts, so the filter
            // has something to hide.
            int blue = Video.MovieId("Blue Harbour"), pilot = EpisodeId("Pilot");
            Rpc("VideoLibrary.SetMovieDetails", new { movieid = blue, playcount = 1 });
            Rpc("VideoLibrary.SetEpisodeDetails", new { episodeid = pilot, playcount = 1 });
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("Movies"));
                    // With the default "display all" setting, the watched movie is still listed.
                    Assert.Equal(3, kodi.Items().Length);
                    kodi.Menu.Back();
                    // The last row of the advanced popup toggles the filter and shows the mode it
                    // will switch to. Answer 5 selects it.
                    Assert.Equal("Display unwatched only", Video.Popup(kodi, () => kodi.Menu.Advanced()).Last());
                    Video.Answer(kodi, 5);
                    kodi.Menu.Select(kodi.IndexOf("Movies"));
                    Assert.Equal(new[] { "Night Train (2001)", "Silent Forest (2012)" }, kodi.Labels());
                    kodi.Menu.Back();
                    OpenSeason(kodi);
                    // Pilot is watched, so only the second episode remains in the season.
                    Assert.Equal(new[] { "1x02. New Neighbours" }, kodi.Labels());
                    kodi.Menu.BackToTop();
                    kodi.Menu.Select(kodi.IndexOf("Recently added episodes"));
                    // Recently added episodes are filtered too, leaving one of the two.
                    Assert.Single(kodi.Labels());
                    kodi.Menu.BackToTop();

                    // Once the filter is on, the same row offers "Display all", and answer 5 turns
                    // the filter off again.
                    Assert.Equal("Display all", Video.Popup(kodi, () => kodi.Menu.Advanced()).Last());
                    Video.Answer(kodi, 5);
                    kodi.Menu.Select(kodi.IndexOf("Movies"));
                    Assert.Equal(3, kodi.Items().Length);
                    kodi.Menu.Back();
                    OpenSeason(kodi);
                    Assert.Equal(2, kodi.Items().Length);
                }
                finally
                {
                    // Watched counts are reset even if an assertion failed, since other tests
                    // expect 3 unwatched movies.
                    Rpc("VideoLibrary.SetMovieDetails", new { movieid = blue, playcount = 0 });
                    Rpc("VideoLibrary.SetEpisodeDetails", new { episodeid = pilot, playcount = 0 });
                }
            }
        }
    }
}
