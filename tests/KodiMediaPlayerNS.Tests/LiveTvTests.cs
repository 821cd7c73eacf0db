/*
 * Drives the live TV menus through KodiPlayerFixture against a running Kodi and checks the results
 * through raw JSON-RPC. Labels and titles are read from the menu, and playback is confirmed by
 * asking Kodi which channel its video player holds. Each test stops all players in a finally
 * block, so the next test starts with nothing playing.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// Live TV jobs (menus 25 and 26) on the test host's IPTV channels: News One, News Two (group News), Cinema One
    /// (group Entertainment).
    /// </summary>
    public class LiveTvTests
    {
        [Fact]
        public void TvListsAllChannelsAndSelectingOnePlaysIt()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    Assert.True(kodi.Menu.Select(kodi.IndexOf("TV")));
                    Assert.Equal("TV", kodi.Menu.Title);
                    Assert.Equal(new[] { "News One", "News Two", "Cinema One" }, kodi.Labels());

                    // Rows are 1-based here, so row 2 is News Two. Playback starts asynchronously,
                    // so the assertion waits with Until instead of checking once.
                    kodi.Menu.Select(2);
                    Assert.True(Until(() => PlayingChannel() == "News Two"));
                    Assert.Empty(kodi.Errors);
                }
                finally { Stop(); }
            }
        }

        [Fact]
        public void GroupsListOnlyTheGroupsChannelsTitledByTheGroup()
        {
            using (var kodi = new KodiPlayerFixture())
            {
                try
                {
                    kodi.Menu.Select(kodi.IndexOf("TV - Groups"));
                    Assert.Equal(new[] { "All channels", "News", "Entertainment" }, kodi.Labels());

                    kodi.Menu.Select(kodi.IndexOf("News"));
                    Assert.Equal("TV - News", kodi.Menu.Title);
                    Assert.Equal(new[] { "News One", "News Two" }, kodi.Labels());
                    // Back returns to the group list, so Entertainment can be picked from the same
                    // rows.
                    kodi.Menu.Back();
                    kodi.Menu.Select(kodi.IndexOf("Entertainment"));
                    Assert.Equal("TV - Entertainment", kodi.Menu.Title);
                    Assert.Equal(new[] { "Cinema One" }, kodi.Labels());
                    kodi.Menu.Select(1);
                    Assert.True(Until(() => PlayingChannel() == "Cinema One"));

                    // From Home the channel list is all of TV again.
                    kodi.Menu.BackToTop();
                    // Going through Home drops the group choice, so the plain TV entry lists all
                    // three channels again.
                    kodi.Menu.Select(kodi.IndexOf("TV"));
                    Assert.Equal("TV", kodi.Menu.Title);
                    Assert.Equal(3, kodi.Labels().Length);
                    Assert.Empty(kodi.Errors);
                }
                finally { Stop(); }
            }
        }

        /// <summary>The label of the channel Kodi's video player plays, or null.</summary>
        private static string PlayingChannel()
        {
            // Returns null unless exactly one player is active and it is the video player (id 1).
            // A picture player, another player or no player gives null before Player.GetItem is
            // ever called.
            JToken players = Rpc("Player.GetActivePlayers");
            if (players.Type != JTokenType.Array || ((JArray)players).Count != 1 || (int)players[0]["playerid"] != 1)
                return null;
            JToken item = Rpc("Player.GetItem", "{\"playerid\":1}")["item"];
            return (string)item["type"] == "channel" ? (string)item["label"] : null;
        }

        private static void Stop()
        {
            // Stops every active player, whatever its id, with one Player.Stop per entry.
            foreach (JToken p in Rpc("Player.GetActivePlayers"))
                Rpc("Player.Stop", "{\"playerid\":" + p["playerid"] + "}");
        }


    }
}
