using Crestron.SimplSharp;
using Crestron.SimplSharp.CrestronXmlLinq;
using KodiSimplSharp.Player;
using System;
using System.Linq;

namespace KodiMediaPlayerNS.Settings
{
    /// <summary>
    /// Defines the exposed properties of this plugin
    /// </summary>
    public interface IKodiMediaPlayerSettings
    {
        /// <summary>
        /// Flag whether we are using an advanced settings file
        /// </summary>
        bool UsingAdvancedSettingsFile { get; set; }
        /// <summary>
        /// Size of the MPEG buffer in kB
        /// Acceptable range from 1024 (1MB) to 65535 (64MB)
        /// </summary>
        ushort BufferSize { get; set; }
        /// <summary>
        /// CRPC Port
        /// </summary>
        ushort CRPCPort { get; set; }
        /// <summary>
        /// CRPC Adapter ID
        /// </summary>
        ushort CRPCAdapterID { get; set; }
        /// <summary>
        /// CRPC Connection Type
        /// </summary>
        ushort CRPCConnectionType { get; set; }
        /// <summary>
        /// Current Culture
        /// </summary>
        string Culture { get; set; }
        /// <summary>
        /// The port on which KODI sends/received UDP packets
        /// </summary>
        ushort EventServerPort { get; set; }
        /// <summary>
        /// The http port over which we listen to feedback from Kodi
        /// </summary>
        ushort HttpPort { get; set; }
        /// <summary>
        /// Xbmc(KODI) is network based. You can fill in an IP Address, or a designated name of the target machine. 
        /// </summary>
        string IPAddress { get; set; }
        /// <summary>
        /// Username for HTTP authentication
        /// </summary>
        string HttpUsername { get; set; }
        /// <summary>
        /// Password for HTTP authentication
        /// </summary>
        string HttpPassword { get; set; }
        /// <summary>
        /// By default (Yes) Kodi will jump to the item based on the letter pressed to select that value in the list.
        /// Setting this to 'no' will bypass this behaviour
        /// </summary>
        bool JumpSearch { get; set; }
        /// <summary>
        /// Object containing menu structure for this Kodi instance
        /// </summary>
        object Menus { get; set; }
        /// <summary>
        /// Whether Kodi user has Favourites Menu item in his Program menu ('Programs/Favourites')
        /// Used to adjust UI feedback on Kodi status
        /// </summary>
        bool NoFavourites { get; set; }
        /// <summary>
        /// The (Osd) logo that needs to be shown for this Kodi instance
        /// </summary>
        string OsdLogoUrl { get; set; }
        /// <summary>
        /// The port on which to send commands to Kodi
        /// </summary>
        ushort TCPPort { get; set; }
        /// <summary>
        /// Flag whether or not to use art in list elements
        /// </summary>
        bool UseArtInMenuLists { get; set; }
        /// <summary>
        /// Flag whether the Kodi should play the current file or the current playlist
        /// or wheter the current playlist should be turned to 1 element
        /// </summary>
        bool JustPlayOneFile { get; set; }
        /// <summary>
        /// Whether the current playlist should be played 0 times, 1 time or endlessly
        /// </summary>
        Repeat RepeatPlaylist { get; set; }
    }
}
