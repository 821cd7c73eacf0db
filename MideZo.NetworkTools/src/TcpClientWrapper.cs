using System;
using System.Text;
using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronSockets;

namespace MideZo.NetworkTools
{
    /// <summary>
    /// Keeps a TCP link to the server for push notifications and, while KeepAlive is set,
    /// reconnects whenever the socket drops.
    /// </summary>
    public class TcpClientWrapper
    {
        #region Properties, Fields, Events, Etc...
        private TCPClient client;

        /// <summary>IP Address of the TCP Server we'll connect to</summary>
        public string IPAddress { get; set; }

        /// <summary>Port of the TCP Server</summary>
        public uint Port { get; set; }

        /// <summary>Size of the Buffer.  Should exceed 2048 per Kodi TCP JSON RCP recommendation.</summary>
        public ushort BufferSize { get; set; }

        /// <summary>IP Socket status will be checked at regular intervals to ensure Kodi connection stays alive and session is available for push notifications from Kodi.</summary>
        public bool KeepAlive { get; protected set; }

        /// <summary>Indicates if the socket is connected</summary>
        public bool IsConnected { get; set; }

        /// <summary>Count of failed connection attempts, used to throttle ErrorLog entries and to decide when to give up.</summary>
        private ushort _failedConnections;

        /// <summary>Event Handler for When the Client Connects to Server</summary>
        public event EventHandler Connected;

        /// <summary>Event Handler for when the Client Disconnects from Server</summary>
        public event EventHandler Disconnected;

        /// <summary>Event Handler for when the Client Receives Data</summary>
        public event EventHandler<NotificationEventArgs> DataReceived;

        /// <summary>Called when client successfully connects to remote host</summary>
        /// <param name="e">Response Arguments</param>
        protected virtual void OnConnected(EventArgs e)
        {
            EventHandler handler = Connected;
            if (handler != null) handler(this, e);
        }

        /// <summary>Called when client disconnects from remote host</summary>
        /// <param name="e">Response Arguments</param>
        protected virtual void OnDisconnected(EventArgs e)
        {
            EventHandler handler = Disconnected;
            if (handler != null) handler(this, e);
        }

        /// <summary>Called when remote socket data is received from remote host</summary>
        /// <param name="e">Response Arguments</param>
        protected virtual void OnDataReceived(NotificationEventArgs e)
        {
            EventHandler<NotificationEventArgs> handler = DataReceived;
            if (handler != null) handler(this, e);
        }
        #endregion

        public TcpClientWrapper() {}

        public TcpClientWrapper(string IPAddress, uint port, ushort bufferSize)
        {
            Init(IPAddress, port, bufferSize);
        }

        /// <summary>Initializes client tcp settings</summary>
        /// <param name="IPAddress"></param>
        /// <param name="Port"></param>
        /// <param name="BufferSize"></param>
        public void Init(string IPAddress, uint Port, ushort BufferSize)
        {
            this.IPAddress = IPAddress;
            this.Port = Port;
            this.BufferSize = BufferSize;

            // Each call builds a new TCPClient and hooks its status event; the previous client is
            // not disconnected here.
            client = new TCPClient(IPAddress, (int)Port, BufferSize);
            client.SocketStatusChange += new TCPClientSocketStatusChangeEventHandler(client_SocketStatusChange);
        }


        /// <summary>Hooks into TCPClient.  Fires on client status change, notifies via events and fires set method if client is disconnected and KeepAlive is true</summary>
        /// <param name="myTCPClient"></param>
        /// <param name="clientSocketStatus"></param>
        private void client_SocketStatusChange(TCPClient myTCPClient, SocketStatus clientSocketStatus)
        {
            //Check to see if we are connected
            switch (clientSocketStatus)
            {
                case SocketStatus.SOCKET_STATUS_CONNECTED:
                    IsConnected = true;
                    OnConnected(new EventArgs());
                    break;

                // Every status other than connected, including connect failures, is treated as a
                // disconnect and raises Disconnected.
                default:
                    IsConnected = false;
                    OnDisconnected(new EventArgs());

                    //Oops when we get disconnected we'll want to try again.
                    if (KeepAlive)
                        client.ConnectToServerAsync(this.ConnectCallback);

                    break;
            }
        }


        /// <summary>Starts listening to incoming tcp connection</summary>
        public void StartListening()
        {
            if (client != null && client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED)
            {
                ErrorLog.Notice("KODI_MEDIA_PLAYER: StartListening() Kodi Notification Client is already connected.");
                return;
            }

            //Are we already setup?
            if (client != null && client.ClientStatus != SocketStatus.SOCKET_STATUS_CONNECTED)
            {
                // KeepAlive is set before connecting, so a drop after this point starts the async
                // reconnect loop.
                KeepAlive = true;

                // This first connect is synchronous and throws on failure; only later drops are
                // retried in the background.
                SocketErrorCodes err = client.ConnectToServer();
                if (err == SocketErrorCodes.SOCKET_OK)
                {
                    client.ReceiveDataAsync(ReceiveCallback);
                }
                else
                    throw new ApplicationException(
                        string.Format("Unable to connect to Kodi at {0} on port {1}",
                        client.AddressClientConnectedTo,
                        client.PortNumber));
            }
        }

        /// <summary>Stop listening for incoming tcp connection</summary>
        public void StopListening()
        {
            try
            {
                if (client != null && client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED)
                {
                    // KeepAlive is cleared before disconnecting, otherwise the status change from
                    // the disconnect would start a reconnect.
                    KeepAlive = false;

                    if (client.DisconnectFromServer() == SocketErrorCodes.SOCKET_OK)
                        OnDisconnected(new EventArgs());
                    else
                        ErrorLog.Error("KODI_MEDIA_PLAYER: StopListening() Error disconnecting from Socket.");
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Error("KODI_MEDIA_PLAYER: StopListening() error=" + ex.Message);
            }
        }

        public void SendJsonCommand(string jsonRequest)
        {
            // Sends nothing while disconnected, and the caller gets no sign that the command was
            // dropped.
            if (client != null && client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED)
            {
                byte[] jsonRequestAsBytes = Encoding.UTF8.GetBytes(jsonRequest);
                client.SendData(jsonRequestAsBytes, jsonRequestAsBytes.Length);
            }
        }
        
        #region Async Connect/Receive CallBack Handlers
        //## This is an asynchronous call used to reconnect ##
        private void ConnectCallback(TCPClient myTCPClient)
        {
            //is our socket not null?
            if (client != null)
            {
                if (client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED)
                {
                    // A successful connect resets the failure count so the log throttling and the
                    // give-up limit start over.
                    _failedConnections = 0;
                    client.ReceiveDataAsync(ReceiveCallback);
                }
                else
                {
                    // Warnings are logged only when the count ends in 1 and is under 52 or of the
                    // form 100n+1, e.g. failures 1, 11, 21, 31, 41, 51, 101, 201.
                    _failedConnections++;
                    //Goes in a chunk of 10 error messages (number of connection attempts) before exiting.
                    if (_failedConnections % 10 == 1)
                    {
                        //After 1,000 connection attempts stop trying.
                        if (_failedConnections > 1000)
                        {
                            ErrorLog.Error("KODI_MEDIA_PLAYER: ConnectCallback() Unable to connect on port {0}. Failure #{1}. Giving Up." + CrestronEnvironment.NewLine
                                           + "To solve this ensure Kodi server is up and then restart this program.",
                                            myTCPClient.PortNumber,
                                            _failedConnections);

                            //Try to close the socket client gracefully. Normally it should already be closed, just a sanity check.
                            try
                            {
                                client.DisconnectFromServer();
                            }
                            catch
                            {
                                ErrorLog.Error("KODI_MEDIA_PLAYER: DisconnectFromServer() Error closing socket.");
                            }

                            //NOTIFY LISTENERS OF DISCONNECTED
                            OnDisconnected(new EventArgs());
                            // Returning here skips the reconnect call below and ends the retry
                            // loop; only StartListening starts it again.
                            return;
                        }
                        else
                        {
                            //Only log a message when we FIRST start failing to connect, or every 100 failures (won't fill log entries as quickly)
                            if (_failedConnections < 52 || (_failedConnections % 100 == 1))
                                ErrorLog.Warn("KODI_MEDIA_PLAYER: ConnectCallback() Unable to connect on port {0}. Failure #{1}",
                                               myTCPClient.PortNumber,
                                               _failedConnections);
                        }
                    }

                    //Attempt to Re-Establish a connection
                    client.ConnectToServerAsync(ConnectCallback);
                }
            }
        }

        /// <summary>Async Receive , Reports to OnIncomingDataReceived EventHandler, verifies socket still connected and tells socket to clientReceiveData again.</summary>
        /// <param name="myTCPClient"></param>
        /// <param name="numberOfBytesReceived"></param>
        private void ReceiveCallback(TCPClient myTCPClient, int numberOfBytesReceived)
        {
            try
            {
                // A zero-byte receive raises no event; the receive is only re-armed if the socket
                // still reports connected.
                if (numberOfBytesReceived > 0)
                {
                    string data = UTF8Encoding.UTF8.GetString(myTCPClient.IncomingDataBuffer, 0, numberOfBytesReceived);

                    //Fire off event that new data was received; a subscriber's exception is
                    //printed here, so the receive below is still re-armed.
                    try { OnDataReceived(new NotificationEventArgs(data)); }
                    catch (Exception ex) { CrestronConsole.PrintLine(ex.ToString() + "\n" + ex.StackTrace); }
                }
                
                //Call Receive data again, if our connection is still open.
                if (client != null && client.ClientStatus == SocketStatus.SOCKET_STATUS_CONNECTED)
                {
                    // Each receive arms exactly one callback, so it must be re-armed here or later
                    // notifications are never read.
                    client.ReceiveDataAsync(ReceiveCallback);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from decoding or re-arming the receive are caught here.
                CrestronConsole.PrintLine(ex.ToString() + "\n" + ex.StackTrace);
            }
        }
        #endregion
    }
}
