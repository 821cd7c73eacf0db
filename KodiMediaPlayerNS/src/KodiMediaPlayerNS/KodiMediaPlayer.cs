using System;
using KodiMediaPlayerNS.Settings;
using KodiSimplSharp;

namespace KodiMediaPlayerNS
{
    /// <summary>
    /// The player the Crestron host creates: Start reads the settings and starts the Kodi client,
    /// the event-server client, the menus and the playlist mirror. Errors reach the host through
    /// ErrorOcurred.
    /// </summary>
    public class KodiMediaPlayer
    {
        private IKodiMediaPlayerSettings settings;
        private KodiClient client;
        private ActionExecutor eventClient;
        private IKodiThumbnailGenerator thumbnailGenerator;
        private KodiMenuManager menuManager;
        private KodiPlaylist playlist;

        public event EventHandler<KodiErrorEventArgs> ErrorOcurred;

        /// <summary>
        /// Raised after a culture change, so the menus re-send their lists.
        /// </summary>
        public event EventHandler CultureChanged;

        /// <summary>
        /// Raised when a menu item is played.
        /// </summary>
        public event EventHandler StateChangedByBrowseContext;

        /// <summary>
        /// Raised by the panel's Create button after RemoteControlVisible has been toggled.
        /// </summary>
        public event EventHandler RemoteControlRequested;

        /// <summary>
        /// Whether the host shows its remote control; the panel's Create button toggles it.
        /// </summary>
        public bool RemoteControlVisible { get; private set; }

        public IKodiMediaPlayerSettings Settings { get { return settings; } }

        public KodiClient Client { get { return client; } }

        public IKodiThumbnailGenerator ThumbnailGenerator { get { return thumbnailGenerator; } }

        /// <summary>
        /// The menus the touch panels browse; null until Start has run.
        /// </summary>
        public KodiMenuManager MenuManager { get { return menuManager; } }

        /// <summary>
        /// Copies of Kodi's audio, video and picture playlists; null until Start has run.
        /// </summary>
        public KodiPlaylist Playlist { get { return playlist; } }

        /// <summary>
        /// True while Kodi's picture player is active.
        /// </summary>
        public bool SlideshowIsPlaying
        {
            get
            {
                var players = client.Player.GetActivePlayers();
                return players != null && Array.Exists(players, p => p.playerid == (int)KodiPlayerType.Picture);
            }
        }

        /// <summary>
        /// Takes the parameters of KodiMediaPlayerSettingsFactory.CreateSettings; the settings file
        /// (SettingsFilename, or \NVRAM\kmp_settings.xml when empty) may override them and adds the
        /// HTTP login. HomeMenu: 1 Movies, 2 Music, else the home menu; enabledHomeItems: a
        /// HomeMenuTypes mask (0 for the default).
        /// </summary>
        public void Start(string SettingsFilename, string IPAddress, ushort TCPPort, ushort HttpPort, ushort EventServerPort,
            string OsdLogoUrl, ushort CRPCPort, ushort enabledHomeItems, ushort HomeMenu, string Culture, ushort BufferSize)
        {
            try
            {
                settings = KodiMediaPlayerSettingsFactory.Instance.CreateSettings(SettingsFilename, IPAddress, TCPPort, HttpPort,
                    EventServerPort, OsdLogoUrl, CRPCPort, enabledHomeItems, HomeMenu, Culture, BufferSize);
                ResourceProvider.Instance().Initialize();
                ResourceProvider.Instance().SetCulture(settings.Culture);

                client = new KodiClient(settings.IPAddress, settings.HttpPort, settings.TCPPort, settings.HttpUsername,
                    settings.HttpPassword, settings.BufferSize);
                client.Connect();

                eventClient = AppHost.Instance().GetClient(settings.IPAddress, settings.EventServerPort);
                eventClient.ConnectDefault();

                thumbnailGenerator = new KodiThumbnailGenerator(settings);

                menuManager = new KodiMenuManager();
                menuManager.HomeMenuID = HomeMenu;
                menuManager.Initialize(this, enabledHomeItems);

                playlist = new KodiPlaylist { MP = this };
                client.Playlist.OnClear += playlist.Clear;
                client.Playlist.OnAdd += playlist.Add;
                client.Playlist.OnRemove += playlist.Remove;
                playlist.RetrievePlaylists();
            }
            catch (Exception e)
            {
                KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Start failed. " + e.Message);
                OnErrorOcurred(new KodiErrorEventArgs(e.Message));
            }
        }

        /// <summary>
        /// Switches the menus' language (a key of KodiDictionaries.json, e.g. "en" or "de") and
        /// has the menus re-send the current list.
        /// </summary>
        public void SetCulture(string Culture)
        {
            settings.Culture = Culture;
            ResourceProvider.Instance().SetCulture(Culture);
            EventHandler handler = CultureChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void OnErrorOcurred(KodiErrorEventArgs e)
        {
            EventHandler<KodiErrorEventArgs> handler = ErrorOcurred;
            if (handler != null)
                handler(this, e);
        }

        public void TriggerStateChangedByBrowseContextEvent()
        {
            EventHandler handler = StateChangedByBrowseContext;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void ShowOrHideRemoteControl()
        {
            RemoteControlVisible = !RemoteControlVisible;
            EventHandler handler = RemoteControlRequested;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
