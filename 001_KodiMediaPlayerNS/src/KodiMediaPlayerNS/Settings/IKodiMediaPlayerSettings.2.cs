using KodiSimplSharp.Player;


namespace KodiMediaPlayerNS.Settings
{
    public interface IKodiMediaPlayerSettings
    {
        ushort BufferSize { get; set; }
        ushort CRPCPort { get; set; }
        ushort CRPCAdapterID { get; set; }
        ushort CRPCConnectionType { get; set; }
        string Culture { get; set; }
        ushort EventServerPort { get; set; }
        ushort HttpPort { get; set; }
        string IPAddress { get; set; }
        string HttpUsername { get; set; }
        string HttpPassword { get; set; }
        bool JumpSearch { get; set; }
        /// <summary>
        /// Typed as object, so callers must cast it to whatever menu structure they expect.
        /// </summary>
        object Menus { get; set; }
        bool NoFavourites { get; set; }
        string OsdLogoUrl { get; set; }
        ushort TCPPort { get; set; }
        bool UseArtInMenuLists { get; set; }
        bool JustPlayOneFile { get; set; }
        /// <summary>
        /// The type comes from KodiSimplSharp.Player, so this setting depends on that library.
        /// </summary>
        Repeat RepeatPlaylist { get; set; }
    }
}
