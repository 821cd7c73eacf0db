// Kodi's Audio.Details.* (answers) and Audio.Fields.* (the "properties" of a request).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace KodiSimplSharp.Audio.Details
{
    /// <summary>
    /// Filled from Kodi's answer by matching field names to keys; a key missing from the answer
    /// leaves its field at 0 or null.
    /// </summary>
    public class Song
    {
        public int songid;
        public string label;
        public string title;
        public int track;
        /// <summary>
        /// An array, because Kodi sends a song's artists as a list of names.
        /// </summary>
        public string[] artist;
        public string album;
        public string file;
        public string thumbnail;
    }

    public class Album
    {
        public int albumid;
        public string label;
        public int year;
        public string thumbnail;
    }

    public class Artist
    {
        public int artistid;
        public string label;
        public string thumbnail;
    }
}

namespace KodiSimplSharp.Audio.Fields
{
    public class Album : List<AlbumItem>
    {
    }

    /// <summary>
    /// KodiEnumConverter lower-cases the upper-case members when writing, so THUMBNAIL goes to Kodi
    /// as "thumbnail".
    /// </summary>
    [JsonConverter(typeof(KodiEnumConverter))]
    public enum AlbumItem
    {
        THUMBNAIL,
        ARTIST,
        YEAR,
        GENRE
    }

    public class Artist : List<ArtistItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum ArtistItem
    {
        GENRE,
        YEARSACTIVE,
        STYLE,
        THUMBNAIL
    }

    public class Song : List<SongItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum SongItem
    {
        /// <summary>
        /// Already lower case, so each name goes to Kodi exactly as written.
        /// </summary>
        track,
        playcount,
        artist,
        album,
        duration,
        title,
        thumbnail
    }
}
