/*
 * Tests that the player starts against the Kodi test host with an English home menu, and that
 * selecting Movies lists the sample library with titles, years and ratings.
 */
using System.Linq;
using Xunit;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The start job: the player comes up against the Kodi test host and browses its library.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartShowsTheHomeMenuInEnglish()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                Assert.Equal("Home", kodi.Menu.Title);
                string[] labels = kodi.Labels();
                // Only the first five home entries are fixed in order; "Files - Videos" may appear
                // anywhere.
                Assert.Equal(new[] { "Movies", "Recently added movies", "TV shows", "Recently added episodes", "Music" }, labels.Take(5));
                Assert.Contains("Files - Videos", labels);
                Assert.Empty(kodi.Errors);
            }
        }

        [Fact]
        public void SelectingMoviesListsTheSampleMovies()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                Assert.True(kodi.Menu.Select(kodi.IndexOf("Movies")));

                Assert.Equal("Movies", kodi.Menu.Title);
                // The subtitle gives the count before the rows are read.
                Assert.Equal("Found 3 items", kodi.Menu.Subtitle);
                // Waits for all 3 rows, since the list may fill after the title and subtitle are
                // set.
                var movies = kodi.WaitForList(items => items.Length == 3);
                // L1 is the title with the year in brackets, in alphabetical order.
                Assert.Equal(new[] { "Blue Harbour (2005)", "Night Train (2001)", "Silent Forest (2012)" }, movies.Select(m => m.L1));
                Assert.StartsWith("Rating: ", movies[0].L2);
                Assert.Empty(kodi.Errors);
            }
        }
    }
}
