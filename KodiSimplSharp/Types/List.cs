// Kodi's List.* types: sort, limits and library filters of a request, the "properties" of
// Files.GetDirectory, and the items Kodi answers with.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace KodiSimplSharp.List
{
    /// <summary>Kodi's List.Sort: {"ignorearticle", "method", "order"}.</summary>
    public class Sort
    {
        public bool ignorearticle;
        public methodEnum method;
        public orderEnum order;

        public Sort(bool ignorearticle, methodEnum method, orderEnum order)
        {
            this.ignorearticle = ignorearticle;
            this.method = method;
            this.order = order;
        }

        [JsonConverter(typeof(KodiEnumConverter))]
        public enum methodEnum
        {
            label,
            title,
            track,
            year,
            rating,
            genre,
            dateadded,
            episode,
            album,
            artist
        }

        [JsonConverter(typeof(KodiEnumConverter))]
        public enum orderEnum
        {
            ascending,
            descending
        }
    }

    /// <summary>Kodi's List.Limits: {"start", "end"}; an unset end is left out, which means no end.</summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Limits
    {
        public int start;
        public int? end;
    }

    /// <summary>The "limits" of an answer.</summary>
    public class LimitsReturned
    {
        public int total;
    }

    /// <summary>One filter rule: {"field", "operator", "value"}.</summary>
    public class FilterRule<T1, T2, T3>
    {
        public T1 field;
        public T2 @operator;
        public T3 value;

        public FilterRule(T1 field, T2 @operator, T3 value)
        {
            this.field = field;
            this.@operator = @operator;
            this.value = value;
        }
    }

    /// <summary>Rules that must all match: {"and": [...]}.</summary>
    public class CombinedFilter<T>
    {
        public T and;

        public CombinedFilter(T and)
        {
            this.and = and;
        }
    }

    /// <summary>{"albumid": n}</summary>
    public class AlbumFilter<T>
    {
        public T albumid;

        public AlbumFilter(T albumid)
        {
            this.albumid = albumid;
        }
    }

    /// <summary>{"artistid": n}</summary>
    public class ArtistFilter<T>
    {
        public T artistid;

        public ArtistFilter(T artistid)
        {
            this.artistid = artistid;
        }
    }

    /// <summary>{"genreid": n}</summary>
    public class GenreFilter<T>
    {
        public T genreid;

        public GenreFilter(T genreid)
        {
            this.genreid = genreid;
        }
    }
}

namespace KodiSimplSharp.List.Fields
{
    public class Files : List<FilesItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum FilesItem
    {
        thumbnail,
        file,
        size,
        artist,
        album,
        title,
        track
    }
}

namespace KodiSimplSharp.List.Item
{
    /// <summary>One entry of Files.GetDirectory.</summary>
    public class FileBaseFile
    {
        public string label;
        public string file;
        public filetypeEnum filetype;
        public string thumbnail;
        public long size;
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum filetypeEnum
    {
        file,
        directory
    }

    /// <summary>One entry of Playlist.GetItems.</summary>
    public class All
    {
        public int id;
        public MediaType type;
        public string label;
    }

    /// <summary>Kodi's item types; unknown (0) is an item that is not in the library.</summary>
    [JsonConverter(typeof(KodiEnumConverter))]
    public enum MediaType
    {
        unknown,
        Movie,
        Episode,
        MusicVideo,
        Song,
        Picture,
        Channel,
        Recording
    }
}
