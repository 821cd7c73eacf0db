/*
 * Tests TcpClientWrapper's listening loop against Kodi's TCP notifications. A subscriber records
 * each message and throws on the first test notification. The test then sends a second
 * notification through HTTP to check that delivery continues. Finally StopListening must raise
 * Disconnected and clear IsConnected.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace MideZo.NetworkTools.Tests
{
    public class TcpClientWrapperTests
    {
        [Fact]
        public void StartListening_raises_kodis_notifications_even_after_a_subscriber_failed_and_StopListening_disconnects()
        {
            // Listens on Kodi's TCP port with a 4096-byte receive buffer.
            var tcp = new TcpClientWrapper(KodiHost.Host, KodiHost.TcpPort, 4096);
            var received = new List<string>();
            var notified = new ManualResetEventSlim();
            var again = new ManualResetEventSlim();
            var disconnected = new ManualResetEventSlim();
            // The handler records every message under a lock, sets again on the second
            // notification, and throws only after signalling the first one.
            tcp.DataReceived += (s, e) =>
            {
                lock (received) received.Add(e.Data);
                if (e.Data.Contains("Other.tcp-again")) again.Set();
                if (!e.Data.Contains("Other.tcp-test")) return;
                notified.Set();
                // The throw checks that a failing subscriber does not stop later notifications
                // from being raised.
                throw new System.InvalidOperationException("a subscriber fails");
            };
            tcp.Disconnected += (s, e) => disconnected.Set();

            tcp.StartListening();
            Assert.True(tcp.IsConnected);

            // Kodi sends the message given to JSONRPC.NotifyAll to its TCP clients as "Other.<message>".
            KodiHost.Http().QueryKodi("JSONRPC.NotifyAll", @"{""jsonrpc"":""2.0"",""method"":""JSONRPC.NotifyAll"",""params"":{""sender"":""test"",""message"":""tcp-test""},""id"":1}");
            // Waits up to 5 seconds. Everything received so far goes into the failure message.
            Assert.True(notified.Wait(5000), "no notification; got: " + string.Join("", received));
            KodiHost.Http().QueryKodi("JSONRPC.NotifyAll", @"{""jsonrpc"":""2.0"",""method"":""JSONRPC.NotifyAll"",""params"":{""sender"":""test"",""message"":""tcp-again""},""id"":1}");
            Assert.True(again.Wait(5000), "no notification after the failed one; got: " + string.Join("", received));

            tcp.StopListening();
            // Disconnected must be raised within 2 seconds of StopListening.
            Assert.True(disconnected.Wait(2000));
            Assert.False(tcp.IsConnected);
        }
    }
}
