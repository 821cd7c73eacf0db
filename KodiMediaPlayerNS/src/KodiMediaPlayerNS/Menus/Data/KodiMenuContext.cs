using KodiSimplSharp.Files;

namespace KodiMediaPlayerNS.Menus.Data
{
    /// <summary>
    /// Holds the current browse filters so each menu level can keep its own snapshot, taken with
    /// Clone before the next level changes them.
    /// </summary>
    public class KodiMenuContext : System.ICloneable
        {
        // Instance Variables
        private int artistID;
        /// <summary>
        /// IDs default to zero until set; a cloned context carries every ID forward, so a field the
        /// next level does not use keeps its old value unless reset.
        /// </summary>
        private int albumID;
        private int genreID;
        private int tvShowID;
        private int tvSeasonID;
        private int liveTvChannelGroupID;
        private string label;
        /// <summary>
        /// Both flags default to false, so a new context has no watched or recently added filter.
        /// </summary>
        private bool unWatched;
        private bool recentlyAdded;
        /// <summary>
        /// Null by default, like the other string filters, so readers must handle null as well as
        /// empty text.
        /// </summary>
        private string startsWith;
        private string contains;
        private Media filesType;

        /// <summary>
        /// Gets or Sets the ArtistID
        /// </summary>
        public int ArtistID { get { return this.artistID; } set { this.artistID = value; } }

        /// <summary>
        /// Gets or Sets the AlbumID
        /// </summary>
        public int AlbumID { get { return this.albumID; } set { this.albumID = value; } }

        /// <summary>
        /// Gets or Sets the MusicGenreID
        /// </summary>
        public int GenreID { get { return this.genreID; } set { this.genreID = value; } }

        /// <summary>
        /// Gets or Sets the TvShowID
        /// </summary>
        public int TvShowID { get { return this.tvShowID; } set { this.tvShowID = value; } }

        /// <summary>
        /// Gets or Sets the TvSeasonID
        /// </summary>
        public int TvSeasonID { get { return this.tvSeasonID; } set { this.tvSeasonID = value; } }

        /// <summary>
        /// Gets or Sets the LiveTVChannelGroupID
        /// </summary>
        public int LiveTvChannelGroupID { get { return this.liveTvChannelGroupID; } set { this.liveTvChannelGroupID = value; } }

        /// <summary>
        /// Gets or Sets the Label
        /// </summary>
        public string Label { get { return this.label; } set { this.label = value; } }

        /// <summary>
        /// Gets or Sets UnWatched for movies and episodes
        /// </summary>
        public bool UnWatched { get { return this.unWatched; } set { this.unWatched = value; } }

        /// <summary>
        /// Gets or Sets RecentlyAdded for albums
        /// </summary>
        public bool RecentlyAdded { get { return this.recentlyAdded; } set { this.recentlyAdded = value; } }

        /// <summary>
        /// Gets or Sets the StartsWith value
        /// </summary>
        public string StartsWith { get { return this.startsWith; } set { this.startsWith = value; } }

        /// <summary>
        /// Gets or Sets the Contains value
        /// </summary>
        public string Contains { get { return this.contains; } set { this.contains = value; } }

        /// <summary>
        /// Gets or Sets the FilesType Value
        /// </summary>
        public Media FilesType { get { return this.filesType; } set { this.filesType = value; } }
        
        /// <summary>
        /// Implements ICloneable
        /// </summary>
        public object Clone()
        {
            // Shallow copy: every field is an int, bool or string, so a clone can be changed
            // without touching the original, provided Media is a value type or is replaced rather
            // than changed in place.
            return MemberwiseClone();
        }
    }
}
