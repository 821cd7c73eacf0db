using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronIO;
using Crestron.SimplSharp.CrestronXml;
using Crestron.SimplSharp.CrestronXmlLinq;
using KodiMediaPlayerNS.Settings;
using KodiSimplSharp.Player;
using System;
using System.Collections.Generic;
using System.Linq;

namespace KodiMediaPlayerNS.Settings
{
    /// <summary>
    /// Concrete settings class
    /// </summary>
    public class KodiMediaPlayerSettings : IKodiMediaPlayerSettings
    {
        /// <summary>
        /// Flag whether we are using an advanced settings file
        /// </summary>
        public bool UsingAdvancedSettingsFile { get; set; }

        /// <summary>
        /// Size of the MPEG buffer in kB. 
        /// Acceptable range between 1024 (1MB) and 65535 (64Mb)
        /// </summary>
        public ushort BufferSize { get; set; }
        /// <summary>
        /// CRPC Port
        /// </summary>
        public ushort CRPCPort { get; set; }
        /// <summary>
        /// CRPC Adapter Id
        /// </summary>
        public ushort CRPCAdapterID { get; set; }
        /// <summary>
        /// CRPC Connection Type
        /// </summary>
        public ushort CRPCConnectionType { get; set; }

        /// <summary>
        /// Current Culture
        /// </summary>
        public string Culture { get; set; }

        /// <summary>
        /// The port on which Kodi sends/receives UDP packets for the Event Server
        /// </summary>
        public ushort EventServerPort { get; set; }

        /// <summary>
        /// The http port over which we listen to feedback from Kodi
        /// </summary>
        public ushort HttpPort { get; set; }

        /// <summary>
        /// Xbmc(KODI) is network based. You can fill in an IP Address, or a designated name of the target machine. 
        /// </summary>
        public string IPAddress { get; set; }

        /// <summary>
        /// Username for HTTP authentication
        /// </summary>
        public string HttpUsername { get; set; }

        /// <summary>
        /// Password for HTTP authentication
        /// </summary>
        public string HttpPassword { get; set; }

        /// <summary>
        /// By default (Yes) Kodi will jump to the item based on the letter pressed to select that value in the list.
        /// Setting this to 'no' will bypass this behaviour
        /// </summary>
        public bool JumpSearch { get; set; }

        /// <summary>
        /// Object containing menu structure for this Kodi instance
        /// </summary>
        public object Menus { get; set; }

        /// <summary>
        /// Whether Kodi user has Favourites Menu item in his Program menu ('Programs/Favourites')
        /// Used to adjust UI feedback on Kodi status
        /// </summary>
        public bool NoFavourites { get; set; }

        /// <summary>
        /// The (Osd) logo that needs to be shown for this Kodi instance
        /// </summary>
        public string OsdLogoUrl { get; set; }

        /// <summary>
        /// The port on which we send commands to Kodi to
        /// </summary>
        public ushort TCPPort { get; set; }

        /// <summary>
        /// Flag whether or not to use art in list elements
        /// </summary>
        public bool UseArtInMenuLists { get; set; }

        /// <summary>
        /// Flag whether Kodi should play only the current playlist or just the current file
        /// </summary>
        public bool JustPlayOneFile { get; set; }

        /// <summary>
        /// Flag whether Kodi should play the current playlist one time or 0 times or endlessly
        /// </summary>
        public KodiSimplSharp.Player.Repeat RepeatPlaylist { get; set; }
    }

    /// <summary>
    /// The factory containing and creating the concrete settings instances
    /// <remarks>Note that this class is an extension to the Factory pattern in that it allows to fetch an existing Settings instance by key</remarks>
    /// </summary>
    public class KodiMediaPlayerSettingsFactory
    {
        /// <summary>
        /// Filename of xml settings file
        /// </summary>
        public static readonly string SETTINGS_FILE_NAME = "\\NVRAM\\kmp_settings.xml";

        /// <summary>
        /// The single factory instance
        /// </summary>
        private static readonly KodiMediaPlayerSettingsFactory Factory = new KodiMediaPlayerSettingsFactory();
        private SortedList<long, IKodiMediaPlayerSettings> m_SettingsList = new SortedList<long, IKodiMediaPlayerSettings>();
        private string m_Filename;
        private object m_SyncObject = new object();

        /// <summary>
        /// The private (this is a singleton) constructor
        /// </summary>
        private KodiMediaPlayerSettingsFactory() { }

        /// <summary>
        /// Filename to read/write configuration file to
        /// </summary>
        public string Filename
        {
            get { return m_Filename; }
            set { m_Filename = value; }
        }

        /// <summary>
        /// Gets this instance (singleton part of factory)
        /// </summary>
        public static KodiMediaPlayerSettingsFactory Instance
        {
            get { return Factory; }
        }

        /// <summary>
        /// Method to create a new concrete instance
        /// </summary>
        /// <param name="SettingsFilename">Filename of settings file</param>
        /// <param name="IPAddress">IP Address</param>
        /// <param name="TCPPort">TCP Port</param>
        /// <param name="HttpPort">HTTP Port</param>
        /// <param name="EventServerPort">Event Server Port</param>
        /// <param name="OsdLogoUrl">URL to the OSD logo</param>
        /// <param name="CRPCPort">CRPC Port</param>
        /// <param name="enabledHomeItems">Which home menu items are to be shown</param>
        /// <param name="HomeMenu">Which menu should be active on start up</param>
        /// <param name="Culture">Current culture</param>
        /// <param name="BufferSize">Size of MPEG buffer</param>
        /// <returns>An settings instance that implements the IKodiMediaPlayerSettings interface</returns>
        public IKodiMediaPlayerSettings CreateSettings(string SettingsFilename, string IPAddress, ushort TCPPort, ushort HttpPort,
            ushort EventServerPort, string OsdLogoUrl, ushort CRPCPort, ushort enabledHomeItems, ushort HomeMenu, string Culture, ushort BufferSize)
        {
            // One lock guards the filename, the file read and the list update together, so two
            // players being created at once cannot read each other's filename or corrupt the
            // sorted list.
            lock (m_SyncObject)
            {
                // The filename is stored on the shared singleton before the file is read, so each
                // call overwrites it for every later caller. A null or empty name makes
                // ReadAdvancedConfigurationFile fall back to the default NVRAM file.
                m_Filename = SettingsFilename;
                // Adapter id and connection type always start at zero and can only be changed by
                // the settings file. Flags and RepeatPlaylist keep their type defaults unless the
                // file sets them.
                IKodiMediaPlayerSettings SettingsInstance = new KodiMediaPlayerSettings { IPAddress = IPAddress, TCPPort = TCPPort,
                    HttpPort = HttpPort, BufferSize = BufferSize, EventServerPort = EventServerPort,  OsdLogoUrl = OsdLogoUrl, CRPCPort = CRPCPort,
                    CRPCAdapterID = 0, CRPCConnectionType = 0,   Culture = Culture};
                // File values overwrite the caller's values, so the file has the last word on
                // every setting it names.
                SettingsInstance = ReadAdvancedConfigurationFile(SettingsInstance);
                // The key is taken after the file has been read, so an "ipaddress" element in the
                // file decides which slot is used, not the address the caller passed in.
                long key = IPAddressToLong(SettingsInstance.IPAddress);
                // Creating settings twice for the same address replaces the earlier instance
                // instead of throwing, so the last call wins.
                if (m_SettingsList.Keys.Contains(key))
                    m_SettingsList[key] = SettingsInstance;
                else
                    m_SettingsList.Add(key, SettingsInstance);

                return SettingsInstance;
            }
        }

        /// <summary>
        /// Converts IP Address string value to an ordinal value suitable for sorting within the sorted list
        /// </summary>
        /// <param name="address">IP Address string</param>
        /// <returns>A long value representing the convertedIP Address string</returns>
        private static long IPAddressToLong(string address)
        {
            IPAddress ip;
            // A machine name (or no address) has no address bytes, so its text gives the key.
            try { ip = IPAddress.Parse(address); }
            catch { return (address ?? string.Empty).GetHashCode(); }
            // Packs the address bytes into an int in platform byte order, then shifts left 16
            // inside a long, so the key keeps the full 32 bits and never collides from overflow.
            long result = (long)BitConverter.ToInt32(ip.GetAddressBytes(), 0) << 16;
            return result;
        }

        /// <summary>
        /// Property to return one concrete instance from the saved collection
        /// As all instances should be the same, we return just the first one from the collection as 
        /// all settings except the ip address should be the same and the ip address is the key in this 
        /// collection
        /// </summary>
        public IKodiMediaPlayerSettings Settings
        {
            // Returns the entry with the smallest key. With an empty list Keys[0] throws, so
            // CreateSettings must have run at least once before this is read.
            get { lock (m_SyncObject) return m_SettingsList[m_SettingsList.Keys[0]]; }
        }


        /// <summary>
        /// Reads the advanced settings file and if it exists sets the values in the passed in settings object
        /// </summary>
        /// <param name="s">Settings instance to set</param>
        /// <returns>Settings instance</returns>
        private IKodiMediaPlayerSettings ReadAdvancedConfigurationFile(IKodiMediaPlayerSettings s)
        {


            string filename = default(string);
            // Only a missing default file is silent. A named file that is missing is logged as an
            // error. Either way the caller's values come back unchanged.
            if (string.IsNullOrEmpty(Filename))
            {
                if (File.Exists(SETTINGS_FILE_NAME))
                {
                    KodiUtils.SendNoticeToConsole("KODI_MEDIA_PLAYER: Using advanced settings file '{0}'.", new object[] { SETTINGS_FILE_NAME });
                    filename = SETTINGS_FILE_NAME;
                }
                else
                    return s;
            }
            else
            {
                if (!File.Exists(Filename))
                {
                    KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Advanced settings file '{0}' not found.", new object[] { Filename });
                    return s;
                }
                else
                {
                    KodiUtils.SendNoticeToConsole("KODI_MEDIA_PLAYER: Using advanced settings file '{0}'.", new object[] { Filename });
                    filename = Filename;
                }
            }
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    using (XmlReader r = new XmlReader(sr))
                    {
                        // Only the first "settings" element is read. Its direct children are
                        // matched by lowercased name, so element names are case-insensitive.
                        if (r.ReadToDescendant("settings"))
                        {
                            XElement node = (XElement)XNode.ReadFrom(r);

                            foreach (XElement e in node.Elements())
                            {
                                switch (e.Name.ToLower())
                                {
                                    case "buffersize":
                                        // Each value is parsed on its own. A bad value logs an
                                        // error and keeps the earlier value, and the remaining
                                        // elements are still read. BufferSize is not checked
                                        // against its stated range here.
                                        try { s.BufferSize = ushort.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a ushort.", new object[] { e.Name }); }
                                        break;
                                    case "crpcport": try { s.CRPCPort = ushort.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a ushort.", new object[] { e.Name }); }
                                        break;
                                    case "crpcadapterid":
                                        try { s.CRPCAdapterID = ushort.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a ushort.", new object[] { e.Name }); }
                                        break;
                                    case "crpcconnectiontype":
                                        try { s.CRPCConnectionType = ushort.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a ushort.", new object[] { e.Name }); }
                                        break;
                                    case "culture":
                                        try { s.Culture = e.Value; }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'.", new object[] { e.Name }); }
                                        break;
                                    case "eventserverport":
                                        try { s.EventServerPort = ushort.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a ushort.", new object[] { e.Name }); }
                                        break;
                                    case "httpport": try { s.HttpPort = ushort.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a ushort.", new object[] { e.Name }); }
                                        break;
                                    case "httppassword":
                                        try { s.HttpPassword = e.Value; }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'.", new object[] { e.Name }); }
                                        break;
                                    case "httpusername":
                                        try { s.HttpUsername = e.Value; }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'.", new object[] { e.Name }); }
                                        break;
                                    case "ipaddress": try { s.IPAddress = e.Value; }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'.", new object[] { e.Name }); }
                                        break;
                                    case "jumpsearch":
                                        try { s.JumpSearch = bool.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a boolean.", new object[] { e.Name }); }
                                        break;
                                    case "menus":
                                        // A "menus" element is logged and its value is ignored, so
                                        // Menus keeps whatever it had.
                                        KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: 'menus' settings type not implemented yet.");
                                        break;
                                    case "nofavourites":
                                        try { s.NoFavourites = bool.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a boolean.", new object[] { e.Name }); }
                                        break;
                                    case "osdlogourl": try { s.OsdLogoUrl = e.Value; }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'.", new object[] { e.Name }); }
                                        break;
                                    case "tcpport": try { s.TCPPort = ushort.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a ushort.", new object[] { e.Name }); }
                                        break;
                                    // The element name is "useartinlist", which is not the same as
                                    // the property name.
                                    case "useartinlist":
                                        try { s.UseArtInMenuLists = bool.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a boolean.", new object[] { e.Name }); }
                                        break;
                                    case "justplayonefile":
                                        try { s.JustPlayOneFile = bool.Parse(e.Value); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a boolean.", new object[] { e.Name }); }
                                        break;
                                    case "repeatplaylist":
                                        // The match ignores case. Enum.Parse also accepts numeric
                                        // strings, including numbers that are not defined members.
                                        try { s.RepeatPlaylist = (Repeat)Enum.Parse(typeof(Repeat), e.Value, true); }
                                        catch { KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid value for '{0}'. Not a valid value for this enum: the only valid values are 'off', 'one' or 'all'.", new object[] { e.Name }); }
                                        break;
                                    // An unknown element is logged and skipped. Reading does not
                                    // stop.
                                    default:
                                        KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Error parsing advanced settings xml file. '{0}' is an unknown setting.", new object[] { e.Name });
                                        break;
                                }
                            }
                        }
                        else
                            KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Invalid advanced settings file. No 'settings' element found.");
                    }
                }
            }
            catch (Exception e)
            {
                // Errors opening or parsing the file are logged, not thrown. Any values applied
                // before the failure stay in place, so the result can be a mix of file values and
                // caller values.
                KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: Exception ocurred reading advanced settings file. Error = {0}", new object[] { e.Message });
            }
            // Always returns the same instance that was passed in, changed in place.
            return s;
        }
    }
}
