// Kodi's Video.Details.* (answers) and Video.Fields.* (the "properties" of a request).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace KodiSimplSharp.Video.Details
{
    /// <summary>
    /// Filled by key name from Kodi's movie answers; a property that is absent from the answer
    /// stays 0 or null.
    /// </summary>
    public class Movie
    {
        public int movieid;
        public string label;
        public string title;
        public int year;
        public double rating;
        public string votes;
        public string[] genre;
        public string thumbnail;
        public int playcount;
        /// <summary>
        /// Null when the answer carries no "resume" object, so check it before reading position.
        /// </summary>
        public Resume resume;
        public string file;
    }

    public class Episode
    {
        public int episodeid;
        public string label;
        public string title;
        public string showtitle;
        public int episode;
        public int playcount;
        public string dateadded;
        public Resume resume;
        /// <summary>
        /// Read through EpisodeArt, which keeps only Kodi's "thumb" key; Newtonsoft skips any other
        /// art keys in the answer.
        /// </summary>
        public EpisodeArt art;
        public string thumbnail;
        public string file;
    }

    /// <summary>
    /// A season record has no id of its own; it is known by its number within its show.
    /// </summary>
    public class Season
    {
        public int season;
        public string label;
        public int playcount;
        public SeasonArt art;
    }

    public class TVShow
    {
        public int tvshowid;
        public string label;
        public int playcount;
        public TVShowArt art;
    }

    /// <summary>Resume point in seconds.</summary>
    public class Resume
    {
        public double position;
        public double total;
    }

    /// <summary>An episode's own picture is Kodi's art key "thumb".</summary>
    public class EpisodeArt
    {
        /// <summary>
        /// Maps Kodi's key "thumb" to this field on reading, and back to "thumb" on writing.
        /// </summary>
        [JsonProperty("thumb")]
        public string episodethumb;
    }

    /// <summary>A season's own poster is Kodi's art key "poster".</summary>
    public class SeasonArt
    {
        [JsonProperty("poster")]
        public string seasonposter;
    }

    /// <summary>
    /// Only the "poster" art key is kept; other keys Kodi sends are dropped on reading.
    /// </summary>
    public class TVShowArt
    {
        public string poster;
    }
}

namespace KodiSimplSharp.Video.Fields
{
    public class Movie : List<MovieItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum MovieItem
    {
        thumbnail,
        tagline,
        genre,
        year,
        playcount,
        dateadded,
        rating,
        votes,
        resume,
        title
    }

    public class Episode : List<EpisodeItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum EpisodeItem
    {
        thumbnail,
        showtitle,
        runtime,
        episode,
        playcount,
        firstaired,
        season,
        dateadded,
        resume,
        art,
        title
    }

    public class Season : List<SeasonItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum SeasonItem
    {
        season,
        playcount,
        art
    }

    public class TVShow : List<TVShowItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum TVShowItem
    {
        /// <summary>
        /// KodiEnumConverter lower-cases the capitalized members when writing, so Art goes to Kodi
        /// as "art".
        /// </summary>
        Art,
        Genre,
        Year,
        Playcount
    }
}
