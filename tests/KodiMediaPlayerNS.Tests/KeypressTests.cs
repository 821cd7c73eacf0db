using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;
using static KodiMediaPlayerNS.Tests.KodiPlayerFixture;

namespace KodiMediaPlayerNS.Tests
{
    /// <summary>
    /// KodiKeypressClient: remote keys, built-ins and actions through Kodi's UDP event server.
    /// </summary>
    public class KeypressTests
    {
        [Fact]
        public void ConnectSaysHelloAndDisconnectEndsTheConnection()
        {
            var keys = new KodiKeypressClient();
            Assert.Equal(0, keys.Connected);
            // Kodi shows a toast for a new event client; wait out one from an earlier start.
            Assert.True(Until(() => !Is("Window.IsVisible(notification)"), 8000));

            keys.Connect(KodiPlayerFixture.Host, KodiPlayerFixture.EsPort);
            Assert.Equal(1, keys.Connected);
            Assert.True(Until(() => Is("Window.IsVisible(notification)")));

            keys.Disconnect();
            Assert.Equal(0, keys.Connected);
        }

        [Fact]
        public void KeysReachKodiAsRemoteButtons()
        {
            var keys = new KodiKeypressClient();
            keys.Connect(KodiPlayerFixture.Host, KodiPlayerFixture.EsPort);
            Home();
            int volume = Volume();
            try
            {
                string control = Label("System.CurrentControl");
                Assert.True(Tap(keys.Down_Press, keys.Down_Release, () => Label("System.CurrentControl") != control));
                // One step down and one back up (a keyboard key): the release ended the press.
                Assert.True(Tap(() => keys.SendButton("up"), () => { }, () => Label("System.CurrentControl") == control));

                Assert.True(Tap(keys.VolumeDown_Press, keys.VolumeDown_Release, () => Volume() < volume));
                int lower = Volume();
                Assert.True(Tap(keys.VolumeUp_Press, keys.VolumeUp_Release, () => Volume() > lower));

                // In a video list a number jumps to the letters on its key: 7 = pqrs.
                keys.BuiltInFunction("ActivateWindow(Videos,videodb://movies/titles/,return)");
                Assert.True(Until(() => Label("Container.NumItems") == "3"));
                Assert.True(Tap(keys.Button_Seven, () => { }, () => Label("ListItem.Label") == "Silent Forest"));
                Assert.True(Tap(keys.Button_Guide, () => { }, () => Label("System.CurrentWindow") == "TV guide"));
            }
            finally
            {
                Rpc("Application.SetVolume", "{\"volume\":" + volume + "}");
                Home();
                keys.Disconnect();
            }
        }

        [Fact]
        public void BuiltInsAndActionsReachKodi()
        {
            var keys = new KodiKeypressClient();
            keys.Connect(KodiPlayerFixture.Host, KodiPlayerFixture.EsPort);
            Home();
            try
            {
                keys.BuiltInFunction("ActivateWindow(Pictures)");
                Assert.True(Until(() => Label("System.CurrentWindow") == "Pictures"));
                // A window that is still opening may drop an action: Tap sends it again.
                Assert.True(Tap(() => keys.SendActionID("Back"), () => { }, () => Label("System.CurrentWindow") == "Home"));

                keys.BuiltInFunction("ActivateWindow(favourites)");
                Assert.True(Until(() => Is("Window.IsVisible(favourites)")));
                Assert.True(Tap(keys.CloseFavourites, () => { }, () => !Is("Window.IsVisible(favourites)")));
                keys.BuiltInFunction("ActivateWindow(favourites)");
                Assert.True(Until(() => Is("Window.IsVisible(favourites)")));
                Assert.True(Tap(keys.CloseAllDialogs, () => { }, () => !Is("Window.IsVisible(favourites)")));
            }
            finally
            {
                Home();
                keys.Disconnect();
            }
        }

        /// <summary>
        /// The packets as they leave, read by a stand-in event server: the layout of Kodi's xbmcclient.h
        /// (header "XBMC" 2.0, type, sequence 1 of 1, payload size, token; then the payload).
        /// </summary>
        [Fact]
        public void PacketsFollowTheEventServerLayout()
        {
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                server.Client.ReceiveTimeout = 2000;
                var keys = new KodiKeypressClient();
                keys.Connect("127.0.0.1", (ushort)((IPEndPoint)server.Client.LocalEndPoint).Port);
                Func<byte[], string> payload = p => Encoding.ASCII.GetString(p, 32, p.Length - 32);
                var ep = new IPEndPoint(IPAddress.Any, 0);

                byte[] helo = server.Receive(ref ep);
                Assert.Equal(new byte[] { (byte)'X', (byte)'B', (byte)'M', (byte)'C', 2, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1, 0, 20 }, helo.Take(18));
                Assert.Equal("Crestron" + new string('\0', 12), payload(helo));

                keys.Up_Press();
                byte[] up = server.Receive(ref ep);
                Assert.Equal(new byte[] { 0, 3 }, up.Skip(6).Take(2));
                Assert.Equal("\0\0\0\u0003\0\0R1\0up\0", payload(up));
                keys.Minimize();
                Assert.Equal("\u0001Minimize\0", payload(server.Receive(ref ep)));
                keys.CloseFavourites();
                Assert.Equal("\u0001Dialog.Close(favourites)\0", payload(server.Receive(ref ep)));
                keys.SendActionID("Back");
                byte[] action = server.Receive(ref ep);
                Assert.Equal(new byte[] { 0, 10 }, action.Skip(6).Take(2));
                Assert.Equal("\u0002Back\0", payload(action));
                keys.Disconnect();
            }
        }

        /// <summary>
        /// Presses a key as a panel button does (down a moment, then up) until Kodi shows its effect. Kodi reads a
        /// button that is down once a frame, so a busy Kodi may miss a press (or a window in transition an
        /// action): it is tried three times.
        /// </summary>
        private static bool Tap(Action press, Action release, Func<bool> done)
        {
            for (int i = 0; i < 3; i++)
            {
                press();
                System.Threading.Thread.Sleep(100);
                release();
                if (Until(done, 1500))
                    return true;
            }
            return false;
        }

        /// <summary>Closes any dialog and goes back to Kodi's home window (where an earlier test may have left another).</summary>
        private static void Home()
        {
            Rpc("Input.ExecuteAction", "{\"action\":\"close\"}");
            Rpc("GUI.ActivateWindow", "{\"window\":\"home\"}");
            Until(() => Label("System.CurrentWindow") == "Home");
        }

        private static string Label(string name)
        {
            return (string)Rpc("XBMC.GetInfoLabels", "{\"labels\":[\"" + name + "\"]}")[name];
        }

        private static bool Is(string name)
        {
            return (bool)Rpc("XBMC.GetInfoBooleans", "{\"booleans\":[\"" + name + "\"]}")[name];
        }

        private static int Volume()
        {
            return (int)Rpc("Application.GetProperties", "{\"properties\":[\"volume\"]}")["volume"];
        }
    }
}
