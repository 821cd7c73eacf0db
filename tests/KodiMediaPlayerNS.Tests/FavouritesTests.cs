/*
 * Drives KodiMediaPlayer's favourites menu against the live Kodi test host. Each test checks the
 * outcome through the menu (titles, labels, popups, errors) and through Kodi's own favourites,
 * players and windows. Each test opens its own KodiPlayerFixture. Tests that change Kodi put it
 * back in a finally block: favourites restored or removed, playlist 1 stopped and cleared, the
 * home window reopened. The tests expect the host to hold exactly the two sample favourites, in
 * the order Night Train, Movies.
 */
using System.Collections.Generic;
using System.Linq;
using Crestron.CRPC.MediaPlayer;
using Xunit;
using Favourite = KodiSimplSharp.Favourite.Details.Favourite;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The favourites jobs (Favorites(), menu 30) on the sample favourites "Night Train" (media) and "Movies" (window).
    /// </summary>
    public class FavouritesTests
    {
        [Fact]
        public void FavoritesListsKodisFavouritesOrSaysThereAreNone()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                // The list is kept so the same entries can be toggled back afterwards, whatever
                // the outcome of the checks.
                List<Favourite> saved = kodi.Player.Client.Favourites.GetFavourites().favourites;
                try
                {
                    // Kodi's AddFavourite on an existing favourite removes it (and adds it back the second time).
                    saved.ForEach(f => kodi.Player.Client.Favourites.RemoveFavourite(f));
                    // With no favourites, Favorites() still returns true, but it reports the
                    // message through ErrorOcurred and leaves the menu on Home instead of opening
                    // a list.
                    Assert.True(kodi.Menu.Favorites());
                    Assert.Equal(new[] { "There are no Favourites saved yet." }, kodi.Errors);
                    Assert.Equal("Home", kodi.Menu.Title);
                }
                finally
                {
                    // Passing the same saved entries through RemoveFavourite a second time toggles
                    // them back in, so the checks after this block see the two sample favourites
                    // again.
                    saved.ForEach(f => kodi.Player.Client.Favourites.RemoveFavourite(f));
                }
                Assert.True(kodi.Menu.Favorites());
                Assert.Equal("Favourites", kodi.Menu.Title);
                Assert.Equal("Found 2 items", kodi.Menu.Subtitle);
                Assert.Equal(new[] { "Night Train", "Movies" }, kodi.Labels());
            }
        }

        [Fact]
        public void SelectingAFavouritePlaysItsMediaOrOpensItsWindow()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Favorites();
                    Assert.True(kodi.Menu.Select(kodi.IndexOf("Night Train")));
                    // Selecting a media favourite starts playback in the background, so the test
                    // polls for video player 1 before reading its playlist.
                    FilesTests.WaitFor(() => kodi.Player.Client.Player.GetActivePlayers().Any(p => p.playerid == 1));
                    Assert.Equal(new[] { "Night Train" }, kodi.Player.Client.Playlist.GetItems(1).items.Select(i => i.label));
                    FilesTests.StopAndClear(1);
                    // Waiting for Home after the stop keeps the next window check from reading a
                    // window left over from playback.
                    FilesTests.WaitFor(() => kodi.Player.Client.XBMC.GetInfoLabel("System.CurrentWindow") == "Home");

                    Assert.True(kodi.Menu.Select(kodi.IndexOf("Movies")));
                    FilesTests.WaitFor(() => kodi.Player.Client.XBMC.GetInfoLabel("System.CurrentWindow") == "Videos");
                    Assert.Equal("videodb://movies/titles/", kodi.Player.Client.XBMC.GetInfoLabel("Container.FolderPath"));
                    Assert.Empty(kodi.Errors);
                }
                finally
                {
                    FilesTests.StopAndClear(1);
                    kodi.Player.Client.GUI.ActivateWindow(KodiSimplSharp.GUI.Window.home);
                }
            }
        }

        [Fact]
        public void HoldOffersRemoveFromFavouritesWhichRemovesIt()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                var favourites = kodi.Player.Client.Favourites;
                string nightTrain = favourites.GetFavourites().favourites[0].path;
                // The extra favourite reuses the first favourite's path with the folder name
                // swapped, so it points at a file beside Night Train; this relies on Night Train
                // being listed first.
                string blueHarbour = nightTrain.Replace("Night Train (2001)", "Blue Harbour (2005)");
                favourites.AddMediaFavourite("Blue Harbour", blueHarbour, "");
                try
                {
                    kodi.Menu.Favorites();
                    MenuStatusMsgEventArgs popup = null;
                    kodi.Menu.StatusMsgMenuChanged += (s, e) => popup = e;
                    Assert.True(kodi.Menu.PressAndHold(kodi.IndexOf("Blue Harbour")));
                    Assert.Equal(new[] { "Play item", "Remove from favourites" }, popup.TextForItems);
                    // A hold only opens the popup: nothing starts playing.
                    Assert.Empty(kodi.Player.Client.Player.GetActivePlayers());

                    // Choice 2, Remove from favourites, removes the entry from Kodi, and the menu
                    // refreshes to show only the two sample entries.
                    Assert.True(kodi.Menu.StatusMsgResponseMenu(2, "", 0, false));
                    Assert.Equal(new[] { "Night Train", "Movies" }, favourites.GetFavourites().favourites.Select(f => f.title));
                    Assert.Equal(new[] { "Night Train", "Movies" }, kodi.Labels());
                    Assert.Empty(kodi.Errors);
                }
                finally
                {
                    // Removes the extra favourite, matched by path, only if a failed check left it
                    // in.
                    foreach (Favourite f in favourites.GetFavourites().favourites.Where(f => f.path == blueHarbour))
                        favourites.RemoveFavourite(f);
                }
            }
        }

        [Fact]
        public void NoFavouritesSettingLeavesOutTheFavoritesButton()
        {
            using (var kodi = new KodiPlayerFixture())
                Assert.Contains("Favorites", kodi.Menu.ListSpecificFunctions);
            // The third argument adds elements to the settings file; with nofavourites set, the
            // button is missing both on Home and in a Files list.
            using (var kodi = new KodiPlayerFixture(KodiPlayerFixture.AllHomeItems, 0, "<nofavourites>true</nofavourites>"))
            {
                Assert.DoesNotContain("Favorites", kodi.Menu.ListSpecificFunctions);
                FilesTests.Open(kodi, "Files - Videos");
                Assert.Equal(new[] { "Create", "BackToTop", "Find" }, kodi.Menu.ListSpecificFunctions);
            }
        }
    }
}
