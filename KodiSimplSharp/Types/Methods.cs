// The results and notification data of Kodi's methods, named after Kodi's keys. Inside
// KodiSimplSharp.Methods the names Player, Playlist, VideoLibrary, PVR and Favourites are
// namespaces, so the data types are written with global::.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace KodiSimplSharp.Methods
{
    /// <summary>
    /// Newtonsoft fills songs and limits by matching Kodi's keys to these field names. An answer
    /// without a "songs" key leaves the array null, so check it before iterating.
    /// </summary>
    public class GetSongsResponse
    {
        public global::KodiSimplSharp.Audio.Details.Song[] songs;
        /// <summary>
        /// limits.total counts every match on Kodi's side, so it can exceed songs.Length when the
        /// request carried List.Limits.
        /// </summary>
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    public class GetAlbumsResponse
    {
        public global::KodiSimplSharp.Audio.Details.Album[] albums;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    public class GetArtistsResponse
    {
        public global::KodiSimplSharp.Audio.Details.Artist[] artists;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    /// <summary>
    /// Single-item answers wrap the details under a key named after the kind, here "songdetails".
    /// </summary>
    public class GetSongDetailsResponse
    {
        public global::KodiSimplSharp.Audio.Details.Song songdetails;
    }

    public class GetAlbumDetailsResponse
    {
        public global::KodiSimplSharp.Audio.Details.Album albumdetails;
    }

    public class GetArtistDetailsResponse
    {
        public global::KodiSimplSharp.Audio.Details.Artist artistdetails;
    }

    public class GetGenresResponse
    {
        public global::KodiSimplSharp.Library.Details.Genre[] genres;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    /// <summary>
    /// A List here, unlike the arrays in the other answers; both read from a JSON array the same
    /// way.
    /// </summary>
    public class GetSourcesResponse
    {
        public List<global::KodiSimplSharp.Files.Source> sources;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    public class GetDirectoryResponse
    {
        public global::KodiSimplSharp.List.Item.FileBaseFile[] files;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    /// <summary>
    /// Wraps Addon.Details under "addon", which supplies only its thumbnail and path.
    /// </summary>
    public class GetAddonDetailsResponse
    {
        public global::KodiSimplSharp.Addon.Details addon;
    }

    public class GetSettingValueResponse
    {
        public string value;
    }
}

namespace KodiSimplSharp.Methods.VideoLibrary
{
    public class GetMoviesResponse
    {
        public global::KodiSimplSharp.Video.Details.Movie[] movies;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    public class GetTVShowsResponse
    {
        public global::KodiSimplSharp.Video.Details.TVShow[] tvshows;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    public class GetEpisodesResponse
    {
        public global::KodiSimplSharp.Video.Details.Episode[] episodes;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    public class GetMovieDetailsResponse
    {
        public global::KodiSimplSharp.Video.Details.Movie moviedetails;
    }

    public class GetEpisodeDetailsResponse
    {
        public global::KodiSimplSharp.Video.Details.Episode episodedetails;
    }

    public class GetSeasonsResponse
    {
        public global::KodiSimplSharp.Video.Details.Season[] seasons;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    /// <summary>Data of VideoLibrary.OnUpdate: {"item": {"id", "type"}, "playcount"}.</summary>
    public class OnUpdateVideoLibraryDataType
    {
        public OnUpdateItem item;
        /// <summary>
        /// An int, so a notification without playcount reads as 0, and 0 cannot be told apart from
        /// "not sent".
        /// </summary>
        public int playcount;
    }

    public class OnUpdateItem
    {
        public int id;
        public VideoType type;
    }

    /// <summary>
    /// Read by exact name match from Kodi's lower-case strings. A type not listed here reaches
    /// case-insensitive Enum.Parse and throws while the notification data is deserialized.
    /// </summary>
    [JsonConverter(typeof(global::KodiSimplSharp.KodiEnumConverter))]
    public enum VideoType
    {
        movie,
        tvshow,
        episode,
        musicvideo
    }
}

namespace KodiSimplSharp.Methods.Playlist
{
    public class GetItemsResponse
    {
        public List<global::KodiSimplSharp.List.Item.All> items;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    /// <summary>Data of Playlist.OnClear.</summary>
    public class OnCleardataType
    {
        public int playlistid;
    }

    /// <summary>Data of Playlist.OnAdd; item is a MovieItem, an AudioItem or a plain Item, by its type.</summary>
    public class OnAdddataType
    {
        /// <summary>
        /// NotificationItemConverter loads the item as a JObject and picks the class by its "type".
        /// For example, {"type":"song","id":12} becomes an AudioItem with type Song and id 12.
        /// Callers downcast to reach title or artist.
        /// </summary>
        [JsonConverter(typeof(global::KodiSimplSharp.NotificationItemConverter))]
        public global::KodiSimplSharp.Notifications.Item item;
        public int playlistid;
        /// <summary>
        /// The item's index within the playlist given by playlistid.
        /// </summary>
        public int position;
    }

    /// <summary>Data of Playlist.OnRemove.</summary>
    public class OnRemoveFromPlaylistDataType
    {
        public int playlistid;
        public int position;
    }
}

namespace KodiSimplSharp.Methods.Favourites
{
    public class GetFavouritesResponse
    {
        public List<global::KodiSimplSharp.Favourite.Details.Favourite> favourites;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }
}

namespace KodiSimplSharp.Methods.PVR
{
    public class GetChannelsResponse
    {
        /// <summary>
        /// Null when the answer has no "channels" key; limits.total gives the full count on Kodi's
        /// side.
        /// </summary>
        public global::KodiSimplSharp.PVR.Details.Channel[] channels;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }

    public class GetChannelGroupsResponse
    {
        public global::KodiSimplSharp.PVR.Details.ChannelGroup[] channelgroups;
        public global::KodiSimplSharp.List.LimitsReturned limits;
    }
}

namespace KodiSimplSharp.Methods.Player
{
    /// <summary>
    /// The "options" of Player.Open: {"shuffled", "repeat", "resume"}; options left unset are not
    /// sent, so Kodi keeps its own defaults for them.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class OptionsType
    {
        /// <summary>
        /// Nullable so each option can be left out. NullValueHandling.Ignore drops nulls, so a new
        /// OptionsType() serializes as {}.
        /// </summary>
        public bool? shuffled;
        public global::KodiSimplSharp.Player.Repeat? repeat;
        public bool? resume;

        public OptionsType()
        {
        }

        /// <summary>
        /// Sets all three, so all three are sent. For example, (true, Repeat.all, false) gives
        /// {"shuffled":true,"repeat":"all","resume":false}.
        /// </summary>
        public OptionsType(bool shuffled, global::KodiSimplSharp.Player.Repeat repeat, bool resume)
        {
            this.shuffled = shuffled;
            this.repeat = repeat;
            this.resume = resume;
        }
    }

    /// <summary>Party mode for Player.Open: the item {"partymode": "music"} or {"partymode": "video"}.</summary>
    public sealed class PartyModeType
    {
        /// <summary>
        /// The private constructor makes these two the only instances. Music serializes as
        /// {"partymode":"music"} and VideoType as {"partymode":"video"}.
        /// </summary>
        public static readonly PartyModeType Music = new PartyModeType("music");
        public static readonly PartyModeType VideoType = new PartyModeType("video");

        public string partymode;

        private PartyModeType(string partymode)
        {
            this.partymode = partymode;
        }
    }
}
