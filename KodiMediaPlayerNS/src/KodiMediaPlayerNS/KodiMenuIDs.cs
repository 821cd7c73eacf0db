/*
 * Shared constants and small enums for the media-player module: integer menu IDs, list-function
 * names, popup kinds, player types and states, a mouse flag and log levels. Every member is a
 * compile-time constant or an enum value. Nothing here holds state, so nothing depends on call
 * order.
 */
namespace KodiMediaPlayerNS
{
	public class KodiMenuIDs
    {
        /// <summary>A row whose GoToMenuID is NO_MENU opens no menu.</summary>
        public const int NO_MENU = 0;
        /// <summary>
        /// Menu IDs are not contiguous. 10, 14 to 19 and 33 to 39 are unused, the home group starts
        /// at 20 and the add-on menus start at 40, so the IDs cannot serve as dense array indices.
        /// </summary>
        public const int MOVIE_TITLE_MENU = 1;
        public const int TV_SHOW_MENU = 2;
        public const int TV_SEASON_MENU = 3;
        public const int TV_EPISODE_MENU = 4;
        public const int MUSIC_ARTIST_MENU = 5;
        public const int MUSIC_ALBUM_MENU = 6;
        public const int MUSIC_SONG_MENU = 7;
        public const int MUSIC_GENRE_MENU = 8;
        public const int MUSIC_ARTIST_ALBUM_MENU = 9;
        public const int MUSIC_GENRE_ALBUM_MENU = 11;
        public const int MOVIE_RECENT_MENU = 12;
        public const int TV_EPISODES_RECENT_MENU = 13;
        public const int HOME_MENU = 20;
        public const int MUSIC_MENU = 21;
        public const int PICTURE_MENU = 22;
        public const int ADDON_MENU = 23;
        public const int ADDON_ITEMS_MENU = 24;
        public const int CHANNEL_MENU = 25;
        public const int CHANNEL_GROUPS_MENU = 26;
        public const int FILES_MENU = 27;
        public const int VIDEOS_MENU = 28;
        public const int PLAYLISTS_MENU = 29;
        public const int FAVORITES_MENU = 30;
        public const int SEARCH_MENU = 31;
        public const int SEARCH_MOVIE_RESULTS_MENU = 32;
        public const int ADDON_SPOTIFY_MENU = 40;
        public const int ADDON_EXODUS_MENU = 41;

        public const string LIST_BACK_TO_TOP_FUNCTION = "BackToTop";
        public const string LIST_ADVANCED_FUNCTION = "Advanced";
        public const string LIST_FIND_FUNCTION = "Find";
        public const string LIST_PLAYALL_FUNCTION = "PlayAll";
        public const string LIST_CREATE_FUNCTION = "Create";
        public const string LIST_QUICKLIST_FUNCTION = "QuickList";
        public const string LIST_FAVORITES_FUNCTION = "Favorites";

        public enum PopUPType
        {
            /// <summary>
            /// None shares the value 0 with AdvancedSettings, so the two compare equal and cannot
            /// both appear as case labels in one switch.
            /// </summary>
            AdvancedSettings = 0,
            ListItem = 1,
            Resume = 2,
            /// <summary>No list-item popup open: the answer goes to OnItemSelected, as the advanced popup's does.</summary>
            None = AdvancedSettings

        }

        /// <summary>Rows of the list-item popups, counted from 1.</summary>
        public static class Confirmation
        {
            public const int AddToFavourites = 1;
        }

    }

    /// <summary>
    /// Unknown is -1, and Audio, Video and Picture then take 0, 1 and 2 by implicit increment. None
    /// is 255, so default(KodiPlayerType) is Audio, not None or Unknown.
    /// </summary>
    public enum KodiPlayerType
    {
        Unknown = -1,
        Audio,
        Video,
        Picture,
        None = 0xff
    }

	public sealed class MediaplayerPlayerState 
	{
	    /// <summary>
	    /// The state names are lowercase strings. A plain == comparison is ordinal and
	    /// case-sensitive, so other casings will not match.
	    /// </summary>
	    public const string PLAYING = "playing";
	    public const string PAUSED = "paused";
	    public const string STOPPED = "stopped";
	    public const string REWINDING = "rewinding";
	    public const string FORWARDING = "forwarding";
	}

    public enum MouseFlagsType
    {
        MS_ABSOLUTE = 0x0001
    };

    /// <summary>
    /// In declaration order, the levels take the values 0 for LOGDEBUG through 7 for LOGNONE.
    /// </summary>
    public enum LogTypeEnum { LOGDEBUG, LOGINFO, LOGNOTICE, LOGWARNING, LOGERROR, LOGSEVERE, LOGFATAL, LOGNONE };
}
