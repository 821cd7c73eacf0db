// Kodi's GUI.Window: every window name Kodi 20 accepts, so that the window of a favourite parses
// by name (Enum.Parse, case-insensitive) and goes back to Kodi as the same string.
using Newtonsoft.Json;

namespace KodiSimplSharp.GUI
{
    /// <summary>
    /// KodiEnumConverter writes each member's name lower-cased, which leaves these names unchanged.
    /// When reading, it tries an exact name match first and then falls back to case-insensitive
    /// Enum.Parse, so a window name missing from this list throws during deserialization.
    /// </summary>
    [JsonConverter(typeof(KodiEnumConverter))]
    public enum Window
    {
        /// <summary>
        /// Values follow declaration order, with addon as 0. Kodi receives the names, so inserting
        /// a member renumbers the members after it without changing what is sent.
        /// </summary>
        addon, addonbrowser, addoninformation, addonsettings, appearancesettings, busydialog,
        busydialognocancel, contentsettings, contextmenu, dialogcolorpicker, eventlog,
        extendedprogressdialog, favourites, favouritesbrowser, filebrowser, filemanager,
        fullscreengame, fullscreeninfo, fullscreenlivetv, fullscreenlivetvinput,
        fullscreenlivetvpreview, fullscreenradio, fullscreenradioinput, fullscreenradiopreview,
        fullscreenvideo, gameadvancedsettings, gamecontrollers, gameosd, gamepadinput, gameports,
        games, gamesaves, gamesettings, gamestretchmode, gamevideofilter, gamevideorotation,
        gamevolume, home, infoprovidersettings, ingamesaves, interfacesettings, libexportsettings,
        locksettings, loginscreen, mediafilter, mediasettings, mediasource, movieinformation, music,
        musicinformation, musicosd, musicplaylist, musicplaylisteditor, networksetup, notification,
        numericinput, okdialog, osdaudiosettings, osdcmssettings, osdsubtitlesettings,
        osdvideosettings, peripheralsettings, pictureinfo, pictures, playercontrols,
        playerprocessinfo, playersettings, profiles, profilesettings, programs, progressdialog,
        pvrchannelguide, pvrchannelmanager, pvrchannelscan, pvrgroupmanager, pvrguidecontrols,
        pvrguideinfo, pvrguidesearch, pvrosdchannels, pvrosdguide, pvrosdteletext, pvrradiordsinfo,
        pvrrecordinginfo, pvrsettings, pvrtimersetting, pvrupdateprogress, radiochannels,
        radioguide, radiorecordings, radiosearch, radiotimerrules, radiotimers, screencalibration,
        screensaver, seekbar, selectdialog, servicesettings, settings, shutdownmenu, skinsettings,
        sliderdialog, slideshow, smartplaylisteditor, smartplaylistrule, songinformation, splash,
        startup, startwindow, submenu, subtitlesearch, systeminfo, systemsettings, teletext,
        textviewer, tvchannels, tvguide, tvrecordings, tvsearch, tvtimerrules, tvtimers,
        videobookmarks, videomenu, videoosd, videoplaylist, videos, videotimeseek, virtualkeyboard,
        /// <summary>
        /// The default value 0 is addon, so a Window field that is never set goes to Kodi as
        /// "addon".
        /// </summary>
        visualisation, visualisationpresetlist, volumebar, weather, yesnodialog
    }
}
