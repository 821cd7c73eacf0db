using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;
using MideZo.NetworkTools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// A KodiMediaPlayer started against the Kodi test host (env KODI_HOST, KODI_HTTP_PORT, KODI_TCP_PORT,
    /// KODI_ES_PORT, KODI_USER, KODI_PASS), and helpers to read and wait for the current list.
    /// </summary>
    public sealed class KodiPlayerFixture : IDisposable
    {
        public static readonly string Host = Env("KODI_HOST", "127.0.0.1");
        public static readonly ushort HttpPort = ushort.Parse(Env("KODI_HTTP_PORT", "8080"));
        public static readonly ushort TcpPort = ushort.Parse(Env("KODI_TCP_PORT", "9090"));
        public static readonly ushort EsPort = ushort.Parse(Env("KODI_ES_PORT", "9777"));

        /// <summary>Every home item (HomeMenuTypes), Movies included.</summary>
        public const ushort AllHomeItems = 8191;

        public KodiMediaPlayer Player { get; private set; }
        public KodiMenuManager Menu { get { return Player.MenuManager; } }
        public List<string> Errors { get; private set; }

        public KodiPlayerFixture() : this(AllHomeItems, 0) { }

        /// <param name="settings">more settings file elements, e.g. "&lt;justplayonefile&gt;true&lt;/justplayonefile&gt;"</param>
        public KodiPlayerFixture(ushort homeItems, ushort homeMenu, string settings = "")
        {
            // The login has no start parameter: it goes in through the settings file.
            string settingsFile = Path.Combine(Path.GetTempPath(), "kmp-test-settings-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(settingsFile, "<settings><httpusername>" + Env("KODI_USER", "kodi") + "</httpusername><httppassword>"
                + Env("KODI_PASS", "kodi") + "</httppassword>" + settings + "</settings>");
            Errors = new List<string>();
            Player = new KodiMediaPlayer();
            Player.ErrorOcurred += (s, e) => { lock (Errors) Errors.Add(e.ErrorMessage); };
            Player.Start(settingsFile, Host, TcpPort, HttpPort, EsPort, "", 0, homeItems, homeMenu, "en", 65535);
            File.Delete(settingsFile);
            if (Menu == null)
                throw new InvalidOperationException("KodiMediaPlayer did not start: " + string.Join("; ", Errors));
        }

        /// <summary>All items of the current menu, read page by page as a panel does.</summary>
        public MenuItem[] Items()
        {
            var items = new List<MenuItem>();
            for (int item = 1; item <= Menu.ItemCnt; item += 20)
                items.AddRange(Menu.GetData(20, item));
            return items.ToArray();
        }

        public string[] Labels()
        {
            return Items().Select(i => i.L1).ToArray();
        }

        /// <summary>The 1-based position of the first item with this label, as Select takes it.</summary>
        public int IndexOf(string label)
        {
            return Array.IndexOf(Labels(), label) + 1;
        }

        /// <summary>Polls the current list until done(list) holds; throws after the timeout.</summary>
        public MenuItem[] WaitForList(Func<MenuItem[], bool> done, int timeoutMs = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                MenuItem[] items = Items();
                if (done(items))
                    return items;
                if (watch.ElapsedMilliseconds > timeoutMs)
                    throw new TimeoutException("List not as expected: " + string.Join(", ", items.Select(i => i.L1)));
                Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            if (Player.Client != null)
                Player.Client.Disconnect();
        }

        /// <summary>
        /// Calls Kodi's JSON-RPC on the test host directly, for the tests' own set-up, checks and clean-up
        /// (stopping players, repeat, resume points). The parameters are an object or JSON text.
        /// </summary>
        public static JToken Rpc(string method, object parameters = null)
        {
            string json = parameters as string ?? JsonConvert.SerializeObject(parameters ?? new { });
            var http = new HttpClientWrapper(Host, HttpPort, Env("KODI_USER", "kodi"), Env("KODI_PASS", "kodi"));
            return JObject.Parse(http.QueryKodi(method, "{\"jsonrpc\":\"2.0\",\"id\":1,\"method\":\"" + method + "\",\"params\":" + json + "}"))["result"];
        }

        /// <summary>Polls until done holds or the time is up; returns done's last answer.</summary>
        public static bool Until(Func<bool> done, int timeoutMs = 5000, int pollMs = 100)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < timeoutMs)
                Thread.Sleep(pollMs);
            return done();
        }

        /// <summary>
        /// Runs a job on a started player, then leaves Kodi as found: players stopped (repeat off), playlists
        /// cleared, and favourites the job added toggled off again (AddFavourite on one removes it).
        /// </summary>
        public static void Run(Action<KodiPlayerFixture> job, ushort homeMenu = 0, string settings = "")
        {
            var before = Favourites().Select(f => (string)f["title"]).ToList();
            try
            {
                using (var kodi = new KodiPlayerFixture(AllHomeItems, homeMenu, settings))
                {
                    job(kodi);
                    Assert.Empty(kodi.Errors);
                }
            }
            finally
            {
                foreach (int id in Players())
                {
                    if (id == 0) Rpc("Player.SetRepeat", new { playerid = 0, repeat = "off" });
                    Rpc("Player.Stop", new { playerid = id });
                }
                Until(() => Players().Length == 0, 15000);
                foreach (int id in new[] { 0, 1, 2 }) Rpc("Playlist.Clear", new { playlistid = id });
                foreach (var f in Favourites().Where(f => !before.Contains((string)f["title"])))
                    Rpc("Favourites.AddFavourite", f);
            }
        }

        /// <summary>Selects the rows with these labels one after the other, as a panel does.</summary>
        public static void Go(KodiPlayerFixture kodi, params string[] labels)
        {
            foreach (string label in labels)
            {
                int item = kodi.IndexOf(label);
                Assert.True(item > 0, label + " not in " + string.Join(", ", kodi.Labels()));
                kodi.Menu.Select(item);
            }
        }

        /// <summary>Press and hold on a row, then pick the popup's option (1-based).</summary>
        public static void Hold(KodiPlayerFixture kodi, string label, int option)
        {
            Assert.True(kodi.Menu.PressAndHold(kodi.IndexOf(label)));
            kodi.Menu.StatusMsgResponseMenu(option, "", 0, false);
        }

        public static int[] Players()
        {
            return Rpc("Player.GetActivePlayers").Select(p => (int)p["playerid"]).ToArray();
        }

        public static JToken[] Favourites()
        {
            var favs = Rpc("Favourites.GetFavourites", new { properties = new[] { "window", "windowparameter", "path", "thumbnail" } })["favourites"];
            return favs == null ? new JToken[0] : favs.ToArray();
        }

        internal static string Env(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
