// Kodi's Video.Details.* (answers) and Video.Fields.* (the "properties" of a request).
using System.Collections.Generic;
using Newtonsoft.Json;

namespace KodiSimplSharp.Video.Details
{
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
        public EpisodeArt art;
        public string thumbnail;
        public string file;
    }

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
        [JsonProperty("thumb")]
        public string episodethumb;
    }

    /// <summary>A season's own poster is Kodi's art key "poster".</summary>
    public class SeasonArt
    {
        [JsonProperty("poster")]
        public string seasonposter;
    }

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

    /// <summary>Upper- and lower-case spellings of one field share a value.</summary>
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
        TITLE,
        THUMBNAIL = thumbnail,
        GENRE = genre,
        YEAR = year
    }

    public class Episode : List<EpisodeItem>
    {
    }

    /// <summary>The UPPER, lower and _underscored spellings of one field share a value.</summary>
    [JsonConverter(typeof(KodiEnumConverter))]
    public enum EpisodeItem
    {
        _thumbnail,
        _showtitle,
        _runtime,
        _episode,
        _playcount,
        _firstaired,
        _season,
        _dateadded,
        _resume,
        _art,
        TITLE,
        THUMBNAIL = _thumbnail,
        SHOWTITLE = _showtitle,
        RUNTIME = _runtime,
        EPISODE = _episode,
        episode = _episode,
        playcount = _playcount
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
        Art,
        Genre,
        Year,
        Playcount
    }
}
