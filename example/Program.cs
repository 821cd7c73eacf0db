// Plays the Crestron host's part: starts KodiMediaPlayer against a Kodi and makes the touch panel's
// calls from typed commands.
// Usage: dotnet run --project example [ip] [httpport] [tcpport] [eventserverport] [user] [password] [settingsfile]
// (a settingsfile, or "" for \NVRAM\kmp_settings.xml, is read instead of a written one with user and password)
using System;
using System.IO;
using System.Threading;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;

/// <summary>
/// Console harness. Main starts the player, then reads one command per line and maps it to a
/// KodiMenuManager, KodiMediaPlayer or KodiKeypressClient call. After each menu command it reprints
/// the current page.
/// </summary>
static class Program
{
    /// <summary>
    /// Set once after Start and read by Print, so Print must not run before menu is assigned and
    /// checked for null.
    /// </summary>
    static KodiMenuManager menu;

    static void Main(string[] args)
    {
        string ip = Arg(args, 0, "127.0.0.1");
        // ushort.Parse throws on a non-number or a value over 65535, which ends the program before
        // Start.
        ushort httpPort = ushort.Parse(Arg(args, 1, "8080")), tcpPort = ushort.Parse(Arg(args, 2, "9090"));
        ushort esPort = ushort.Parse(Arg(args, 3, "9777"));
        // The login has no start parameter: it comes from the settings file.
        string settingsFile = Arg(args, 6, Path.Combine(Path.GetTempPath(), "kodi-example-settings.xml"));
        // With all seven arguments the given settings file is used as it is. Otherwise a new file
        // is written at settingsFile, holding the user and password, both "kodi" by default.
        if (args.Length < 7)
            File.WriteAllText(settingsFile, "<settings><httpusername>" + Arg(args, 4, "kodi") + "</httpusername><httppassword>"
            + Arg(args, 5, "kodi") + "</httppassword></settings>");

        var player = new KodiMediaPlayer();
        player.ErrorOcurred += (s, e) => Console.WriteLine("! error: " + e.ErrorMessage);
        player.RemoteControlRequested += (s, e) => Console.WriteLine("! remote control visible: " + player.RemoteControlVisible);
        // 8191: every home item; home menu 0: the home menu; 65535: notification buffer size.
        player.Start(settingsFile, ip, tcpPort, httpPort, esPort, "", 0, 8191, 0, "en", 65535);
        menu = player.MenuManager;
        // With no menu manager from Start there is nothing to drive, so the program ends here.
        if (menu == null)
            return;
        menu.StatusMsgMenuChanged += (s, e) => Console.WriteLine("! status: " + e.Text + "  rows: " + string.Join(" | ", e.TextForItems));
        menu.BusyChanged += (s, e) => Console.WriteLine("! busy: " + e.On);
        menu.ListChanged += (s, e) => Console.WriteLine("! list changed: item " + e.Item + ", count " + e.Count);
        menu.ClearChanged += (s, e) => Console.WriteLine("! list cleared");
        var keys = new KodiKeypressClient();

        Print(20, 1);
        Console.WriteLine("commands: select N, hold N, back, top, reset, page COUNT ITEM, find TEXT, playall, favorites, advanced,"
            + " create, answer ID TEXT STATE, culture NAME, playlists, connect, key NAME, builtin TEXT, disconnect, quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splits at the first space only, so "find the wall" gives the command "find" and the
            // rest "the wall". n splits that rest again for commands that take several numbers.
            string[] p = line.Trim().Split(new[] { ' ' }, 2);
            string rest = p.Length > 1 ? p[1] : "";
            string[] n = rest.Split(' ');
            // Page settings for the reprint after this command; they reset on every line. For
            // example, "page 10 21" prints items 21 to 30 once.
            int count = 20, item = 1;
            try
            {
                switch (p[0])
                {
                    case "select": menu.Select(int.Parse(rest)); break;
                    case "hold": menu.PressAndHold(int.Parse(rest)); break;
                    case "back": menu.Back(); break;
                    case "top": menu.BackToTop(); break;
                    case "reset": menu.Reset(); break;
                    case "page": count = int.Parse(n[0]); item = int.Parse(n[1]); break;
                    case "find":
                        var found = menu.Find(rest);
                        if (found != null) Console.WriteLine("found at item " + found["item"]);
                        Thread.Sleep(1500); // without jump search the search menu opens after 500 ms
                        break;
                    case "playall": menu.PlayAll(); break;
                    case "favorites": menu.Favorites(); break;
                    case "advanced": menu.Advanced(); break;
                    case "create": menu.Create(); break;
                    case "culture": player.SetCulture(rest); break;
                    case "playlists":
                        foreach (KodiPlayerType t in new[] { KodiPlayerType.Audio, KodiPlayerType.Video, KodiPlayerType.Picture })
                            foreach (KodiListItem i in player.Playlist.Playlist(t))
                                Console.WriteLine(t + ": " + i.Title + " | " + i.Label1 + " | " + i.Label2 + " | " + i.Thumbnail);
                        // continue skips the page reprint below, as the empty and unknown cases
                        // also do.
                        continue;
                    case "answer":
                        // n splits on every space, so TEXT is a single word; a missing TEXT
                        // becomes "" and a missing STATE becomes 0. For example, "answer 3 yes 1"
                        // calls StatusMsgResponseMenu(3, "yes", 1, false).
                        menu.StatusMsgResponseMenu(int.Parse(n[0]), n.Length > 1 ? n[1] : "", n.Length > 2 ? int.Parse(n[2]) : 0, false);
                        break;
                    case "connect": keys.Connect(ip, esPort); break;
                    case "key": keys.SendButton(rest); break;
                    case "builtin": keys.BuiltInFunction(rest); break;
                    case "disconnect": keys.Disconnect(); break;
                    case "quit": return;
                    case "": continue;
                    default: Console.WriteLine("unknown command"); continue;
                }
                // Event-server commands leave the menu unchanged, so they report the connection
                // state instead of reprinting the page.
                if (p[0] == "connect" || p[0] == "key" || p[0] == "builtin" || p[0] == "disconnect")
                    Console.WriteLine("event server connected: " + keys.Connected);
                else
                    Print(count, item);
            }
            catch (Exception e)
            {
                // A parse error or a failed call prints its message, and the loop moves on to the
                // next line.
                Console.WriteLine("! " + e.Message);
            }
        }
    }

    static string Arg(string[] args, int i, string fallback)
    {
        return args.Length > i ? args[i] : fallback;
    }

    static void Print(int count, int item)
    {
        // Prints the page from item onward. For example, Print(20, 1) numbers the rows from 1.
        Console.WriteLine("== " + menu.Title + " -- " + menu.Subtitle + " (" + menu.ItemCnt + " items)");
        MenuItem[] items = menu.GetData(count, item);
        // The loop follows items.Length, not count, so a shorter result prints only the rows that
        // came back.
        for (int i = 0; i < items.Length; i++)
            Console.WriteLine(string.Format("{0,3}. {1}{2}", item + i, items[i].L1, string.IsNullOrEmpty(items[i].L2) ? "" : "  [" + items[i].L2 + "]"));
    }
}
