using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace MideZo.NetworkTools.Tests
{
    public class TcpClientWrapperTests
    {
        [Fact]
        public void StartListening_raises_kodis_notifications_and_StopListening_disconnects()
        {
            var tcp = new TcpClientWrapper(KodiHost.Host, KodiHost.TcpPort, 4096);
            var received = new List<string>();
            var notified = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            tcp.DataReceived += (s, e) =>
            {
                lock (received) received.Add(e.Data);
                if (e.Data.Contains("Other.tcp-test")) notified.Set();
            };
            tcp.Disconnected += (s, e) => disconnected.Set();

            tcp.StartListening();
            Assert.True(tcp.IsConnected);

            // Kodi sends the message given to JSONRPC.NotifyAll to its TCP clients as "Other.<message>".
            KodiHost.Http().QueryKodi("JSONRPC.NotifyAll", @"{""jsonrpc"":""2.0"",""method"":""JSONRPC.NotifyAll"",""params"":{""sender"":""test"",""message"":""tcp-test""},""id"":1}");
            Assert.True(notified.Wait(5000), "no notification; got: " + string.Join("", received));

            tcp.StopListening();
            Assert.True(disconnected.Wait(2000));
            Assert.False(tcp.IsConnected);
        }
    }
}
