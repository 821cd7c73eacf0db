/*
 * Tests that a settings file replaces the values given at start, either a named file or the NVRAM
 * default under CRESTRON_ROOT. Start runs a player with fixed start values and captures everything
 * it writes to the console as a log. The tests then check the effective settings, the language of
 * the menu texts and the logged complaints. Every player started here is disconnected afterwards,
 * and the environment variable and temp files are restored or removed.
 */
using System;
using System.IO;
using Xunit;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// The settings-file job: a named file or \NVRAM\kmp_settings.xml overrides the start's values.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// A credentials fragment for the settings files. KODI_USER and KODI_PASS override the
        /// "kodi" defaults so that it matches the test host.
        /// </summary>
        internal static readonly string Login = "<httpusername>" + Env("KODI_USER", "kodi") + "</httpusername><httppassword>"
            + Env("KODI_PASS", "kodi") + "</httppassword>";

        [Fact]
        public void NamedFileOverridesTheStartValuesAndLogsBadAndUnknownElements()
        {
            // The file holds the right host and ports, German culture, an invalid buffersize and
            // an unknown colour element.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<settings><ipaddress>" + KodiPlayerFixture.Host + "</ipaddress><httpport>" + KodiPlayerFixture.HttpPort
                + "</httpport><tcpport>" + KodiPlayerFixture.TcpPort + "</tcpport><eventserverport>" + KodiPlayerFixture.EsPort
                + "</eventserverport>" + Login + "<culture>de</culture><buffersize>big</buffersize><colour>red</colour></settings>");
            // Wrong address and ports at the start: the player only works if the file's values win.
            string log;
            // Port 1 for HTTP and 2 for TCP. Selecting a menu row can only succeed if the file's
            // ports replace these.
            KodiMediaPlayer player = Start(file, "localhost", 1, 2, out log);
            // Deleting the file right after Start shows its values were already read.
            File.Delete(file);
            try
            {
                Assert.Contains("Invalid value for 'buffersize'", log);
                Assert.Contains("'colour' is an unknown setting", log);
                // The invalid buffersize is ignored, so the 4096 passed to Start stays.
                Assert.Equal(4096, player.Settings.BufferSize);
                Assert.Equal(KodiPlayerFixture.EsPort, player.Settings.EventServerPort);
                Assert.True(player.MenuManager.Select(1));
                // The culture "de" from the file makes the menu texts German.
                Assert.Equal("Filme", player.MenuManager.Title);
                Assert.Equal("3 Einträge gefunden", player.MenuManager.Subtitle);
            }
            finally
            {
                player.Client.Disconnect();
            }
        }

        [Fact]
        public void DefaultNvramFileIsReadWithAMachineNameAndAMissingNamedFileIsLogged()
        {
            // A unique temp directory per run stands in for the controller's root, so parallel or
            // repeated runs do not share files.
            string root = Path.Combine(Path.GetTempPath(), "kmp-crestron-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "NVRAM"));
            File.WriteAllText(Path.Combine(root, "NVRAM", "kmp_settings.xml"), "<settings>" + Login + "</settings>");
            // The old value is kept so that it can be put back in finally; null there removes the
            // variable again.
            string oldRoot = Environment.GetEnvironmentVariable("CRESTRON_ROOT"), log;
            Environment.SetEnvironmentVariable("CRESTRON_ROOT", root);
            try
            {
                // The address may be a machine name: the Kodi test host runs on this machine.
                KodiMediaPlayer player = Start("", "localhost", KodiPlayerFixture.HttpPort, KodiPlayerFixture.TcpPort, out log);
                player.Client.Disconnect();
                Assert.Equal(Env("KODI_PASS", "kodi"), player.Settings.HttpPassword);
                Assert.True(player.MenuManager.Select(1));
                // That file sets no culture, so the "en" from Start gives English texts.
                Assert.Equal("Found 3 items", player.MenuManager.Subtitle);

                // A named file that does not exist is only logged. The NVRAM file is not used
                // instead, so no username is set.
                player = Start(Path.Combine(root, "missing.xml"), KodiPlayerFixture.Host, KodiPlayerFixture.HttpPort, KodiPlayerFixture.TcpPort, out log);
                player.Client.Disconnect();
                Assert.Contains("missing.xml' not found", log);
                Assert.Null(player.Settings.HttpUsername);
            }
            finally
            {
                Environment.SetEnvironmentVariable("CRESTRON_ROOT", oldRoot);
                // The temp root is deleted recursively, including the NVRAM folder.
                Directory.Delete(root, true);
            }
        }

        /// <summary>Starts a player (event server port 3, English, buffer size 4096); log: what it printed meanwhile.</summary>
        static KodiMediaPlayer Start(string file, string host, ushort httpPort, ushort tcpPort, out string log)
        {
            // Console output is redirected to a StringWriter so that the player's log lines can be
            // asserted on.
            var player = new KodiMediaPlayer();
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The event-server port is the real one: a start registers its event client for the whole process.
                player.Start(file, host, tcpPort, httpPort, KodiPlayerFixture.EsPort, "", 0, KodiPlayerFixture.AllHomeItems, 0, "en", 4096);
            }
            finally
            {
                // Restored in finally, so a throwing Start does not leave the console redirected
                // for other tests.
                Console.SetOut(stdout);
            }
            log = output.ToString();
            // A null MenuManager means the start failed; the captured log becomes the failure
            // message.
            Assert.True(player.MenuManager != null, log);
            return player;
        }

        /// <summary>
        /// An empty variable counts as unset, just like a missing one.
        /// </summary>
        internal static string Env(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
