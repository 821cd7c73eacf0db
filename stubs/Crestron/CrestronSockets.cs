// Stand-in for the Crestron SDK (namespace Crestron.SimplSharp.CrestronSockets): TCP client and UDP sender
// on System.Net.Sockets, only the members this project calls.
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Crestron.SimplSharp.CrestronSockets
{
    public enum SocketStatus
    {
        SOCKET_STATUS_NO_CONNECT,
        SOCKET_STATUS_WAITING,
        SOCKET_STATUS_CONNECTED,
        SOCKET_STATUS_CONNECT_FAILED,
        SOCKET_STATUS_BROKEN_REMOTELY,
        SOCKET_STATUS_BROKEN_LOCALLY
    }

    public enum SocketErrorCodes
    {
        SOCKET_OK,
        SOCKET_NOT_CONNECTED,
        SOCKET_CONNECTION_IN_PROGRESS,
        SOCKET_CONNECT_FAILED
    }

    public delegate void TCPClientSocketStatusChangeEventHandler(TCPClient myTCPClient, SocketStatus clientSocketStatus);
    public delegate void TCPClientConnectCallback(TCPClient myTCPClient);
    public delegate void TCPClientReceiveCallback(TCPClient myTCPClient, int numberOfBytesReceived);

    /// <summary>
    /// TCP client. SocketStatusChange is raised only when the client enters or leaves the connected state,
    /// not on each failed attempt, and a failed async attempt takes at least a second: callers that retry
    /// from the event and from the connect callback then make no storm of attempts.
    /// </summary>
    public class TCPClient
    {
        private const int MinFailedAttemptMs = 1000;
        private readonly object sync = new object();
        private System.Net.Sockets.TcpClient tcp;
        private SocketStatus status = SocketStatus.SOCKET_STATUS_NO_CONNECT;

        public event TCPClientSocketStatusChangeEventHandler SocketStatusChange;

        public TCPClient(string addressToConnectTo, int portNumber, int bufferSize)
        {
            AddressClientConnectedTo = addressToConnectTo;
            PortNumber = portNumber;
            IncomingDataBuffer = new byte[bufferSize];
        }

        public string AddressClientConnectedTo { get; private set; }
        public int PortNumber { get; private set; }
        public byte[] IncomingDataBuffer { get; private set; }
        public SocketStatus ClientStatus { get { return status; } }

        public SocketErrorCodes ConnectToServer()
        {
            var t = new System.Net.Sockets.TcpClient();
            try
            {
                t.Connect(AddressClientConnectedTo, PortNumber);
            }
            catch (SocketException)
            {
                t.Dispose();
                SetStatus(null, SocketStatus.SOCKET_STATUS_CONNECT_FAILED);
                return SocketErrorCodes.SOCKET_CONNECT_FAILED;
            }
            SetStatus(t, SocketStatus.SOCKET_STATUS_CONNECTED);
            return SocketErrorCodes.SOCKET_OK;
        }

        /// <summary>Connects in the background, then calls back on success or failure.</summary>
        public SocketErrorCodes ConnectToServerAsync(TCPClientConnectCallback callback)
        {
            if (status == SocketStatus.SOCKET_STATUS_CONNECTED)
                return SocketErrorCodes.SOCKET_CONNECTION_IN_PROGRESS;
            Task.Run(() =>
            {
                var started = DateTime.UtcNow;
                if (ConnectToServer() != SocketErrorCodes.SOCKET_OK)
                {
                    int left = MinFailedAttemptMs - (int)(DateTime.UtcNow - started).TotalMilliseconds;
                    if (left > 0) Thread.Sleep(left);
                }
                callback(this);
            });
            return SocketErrorCodes.SOCKET_OK;
        }

        /// <summary>Arms one receive: calls back with the byte count, or with 0 once the server has closed.</summary>
        public SocketErrorCodes ReceiveDataAsync(TCPClientReceiveCallback callback)
        {
            var t = tcp;
            if (t == null || status != SocketStatus.SOCKET_STATUS_CONNECTED)
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            Task.Run(async () =>
            {
                int n = 0;
                try { n = await t.GetStream().ReadAsync(IncomingDataBuffer, 0, IncomingDataBuffer.Length); }
                catch (Exception) { }
                if (n == 0)
                {
                    lock (sync)
                    {
                        if (tcp != t) t = null;
                    }
                    if (t != null) { t.Dispose(); SetStatus(null, SocketStatus.SOCKET_STATUS_BROKEN_REMOTELY); }
                }
                callback(this, n);
            });
            return SocketErrorCodes.SOCKET_OK;
        }

        public SocketErrorCodes SendData(byte[] dataToSend, int lengthToSend)
        {
            var t = tcp;
            if (t == null)
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            try
            {
                t.GetStream().Write(dataToSend, 0, lengthToSend);
                return SocketErrorCodes.SOCKET_OK;
            }
            catch (Exception)
            {
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            }
        }

        public SocketErrorCodes DisconnectFromServer()
        {
            var t = tcp;
            SetStatus(null, SocketStatus.SOCKET_STATUS_NO_CONNECT);
            if (t != null) t.Dispose();
            return SocketErrorCodes.SOCKET_OK;
        }

        /// <summary>Sets the socket and status; raises SocketStatusChange only when "connected" changes.</summary>
        private void SetStatus(System.Net.Sockets.TcpClient newTcp, SocketStatus newStatus)
        {
            bool changed;
            lock (sync)
            {
                changed = (status == SocketStatus.SOCKET_STATUS_CONNECTED) != (newStatus == SocketStatus.SOCKET_STATUS_CONNECTED);
                tcp = newTcp;
                status = newStatus;
            }
            var handler = SocketStatusChange;
            if (changed && handler != null)
                handler(this, newStatus);
        }
    }

    /// <summary>UDP sender on a socket bound to a free local port.</summary>
    public class UDPServer
    {
        private UdpClient udp;

        public SocketStatus ServerStatus { get; private set; }

        /// <summary>
        /// Here the port argument is ignored and the address is used only for its address family,
        /// so this socket neither listens on that port nor filters by that address, as Crestron's
        /// UDPServer does.
        /// </summary>
        public SocketErrorCodes EnableUDPServer(IPAddress addressToAcceptConnectionFrom, int port)
        {
            udp = new UdpClient(0, addressToAcceptConnectionFrom.AddressFamily);
            ServerStatus = SocketStatus.SOCKET_STATUS_CONNECTED;
            return SocketErrorCodes.SOCKET_OK;
        }

        public SocketErrorCodes SendData(byte[] dataToSend, int lengthToSend, IPEndPoint ipToSendTo)
        {
            var u = udp;
            if (u == null)
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            try
            {
                u.Send(dataToSend, lengthToSend, ipToSendTo);
                return SocketErrorCodes.SOCKET_OK;
            }
            catch (Exception)
            {
                return SocketErrorCodes.SOCKET_NOT_CONNECTED;
            }
        }

        public SocketErrorCodes DisableUDPServer()
        {
            var u = udp;
            udp = null;
            ServerStatus = SocketStatus.SOCKET_STATUS_NO_CONNECT;
            if (u != null) u.Dispose();
            return SocketErrorCodes.SOCKET_OK;
        }
    }
}
