using System;
using Crestron.SimplSharp;
using KodiSimplSharp.Client;
using MideZo.NetworkTools;
using Newtonsoft.Json.Linq;

namespace KodiSimplSharp
{
    /// <summary>
    /// Kodi JSON-RPC client: requests go over HTTP (sub-objects Player, Playlist, ...), notifications
    /// come over Kodi's TCP port once Connect() has been called and are raised as the sub-objects' events.
    /// </summary>
    public class KodiClient
    {
        private readonly TcpClientWrapper tcp;
        private readonly JsonObjectSplitter splitter = new JsonObjectSplitter();

        public global::KodiSimplSharp.Methods.Addons Addons { get; private set; }
        public AudioLibraryMethods AudioLibrary { get; private set; }
        public VideoLibraryMethods VideoLibrary { get; private set; }
        public FilesMethods Files { get; private set; }
        public FavouritesMethods Favourites { get; private set; }
        public PVRMethods PVR { get; private set; }
        public GUIMethods GUI { get; private set; }
        public InputMethods Input { get; private set; }
        public PlayerMethods Player { get; private set; }
        public PlaylistMethods Playlist { get; private set; }
        public SettingsMethods Settings { get; private set; }
        public XBMCMethods XBMC { get; private set; }

        /// <param name="ipAddress">Kodi's address</param>
        /// <param name="httpPort">Kodi's web server port (JSON-RPC over HTTP)</param>
        /// <param name="tcpPort">Kodi's JSON-RPC TCP port (notifications), normally 9090</param>
        /// <param name="username">web server user, or empty for none</param>
        /// <param name="password">web server password</param>
        /// <param name="bufferSize">receive buffer of the notification socket</param>
        public KodiClient(string ipAddress, uint httpPort, uint tcpPort, string username, string password, ushort bufferSize)
        {
            var rpc = new KodiRpc(ipAddress, httpPort, username, password);
            Addons = new global::KodiSimplSharp.Methods.Addons(rpc);
            AudioLibrary = new AudioLibraryMethods(rpc);
            VideoLibrary = new VideoLibraryMethods(rpc);
            Files = new FilesMethods(rpc);
            Favourites = new FavouritesMethods(rpc);
            PVR = new PVRMethods(rpc);
            GUI = new GUIMethods(rpc);
            Input = new InputMethods();
            Player = new PlayerMethods(rpc);
            Playlist = new PlaylistMethods(rpc);
            Settings = new SettingsMethods(rpc);
            XBMC = new XBMCMethods(rpc);

            tcp = new TcpClientWrapper(ipAddress, tcpPort, bufferSize);
            tcp.Connected += (s, e) => { lock (splitter) splitter.Reset(); };
            tcp.DataReceived += OnDataReceived;
        }

        /// <summary>Opens the notification connection (throws if Kodi's TCP port does not answer); it reconnects by itself until Disconnect().</summary>
        public void Connect()
        {
            tcp.StartListening();
        }

        /// <summary>Closes the notification connection.</summary>
        public void Disconnect()
        {
            tcp.StopListening();
        }

        private void OnDataReceived(object sender, NotificationEventArgs e)
        {
            lock (splitter)
            {
                foreach (string json in splitter.Append(e.Data))
                {
                    // A bad message or a failing handler must not stop the receive loop.
                    try
                    {
                        Dispatch(JObject.Parse(json));
                    }
                    catch (Exception ex)
                    {
                        CrestronConsole.PrintLine("KodiClient notification error: " + ex.Message);
                    }
                }
            }
        }

        /// <summary>Raises the event of a notification {"method":..,"params":{"sender":..,"data":..}}; answers and other notifications are ignored.</summary>
        private void Dispatch(JObject message)
        {
            var method = (string)message["method"];
            var parameters = message["params"] as JObject;
            if (method == null || parameters == null)
                return;

            var sender = (string)parameters["sender"];
            JToken data = parameters["data"];

            switch (method)
            {
                case "VideoLibrary.OnUpdate":
                    VideoLibrary.RaiseOnUpdate(sender, Data<global::KodiSimplSharp.Methods.VideoLibrary.OnUpdateVideoLibraryDataType>(data));
                    break;
                case "Input.OnInputFinished":
                    Input.RaiseOnInputFinished(sender);
                    break;
                case "Playlist.OnClear":
                    Playlist.RaiseOnClear(sender, Data<global::KodiSimplSharp.Methods.Playlist.OnCleardataType>(data));
                    break;
                case "Playlist.OnAdd":
                    Playlist.RaiseOnAdd(sender, Data<global::KodiSimplSharp.Methods.Playlist.OnAdddataType>(data));
                    break;
                case "Playlist.OnRemove":
                    Playlist.RaiseOnRemove(sender, Data<global::KodiSimplSharp.Methods.Playlist.OnRemoveFromPlaylistDataType>(data));
                    break;
            }
        }

        private static T Data<T>(JToken data)
        {
            return data == null ? default(T) : data.ToObject<T>(KodiRpc.Serializer);
        }
    }
}
