// Kodi's Files.Media and source entries, GUI.Window, and Library.* (genres).
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace KodiSimplSharp.Files
{
    /// <summary>
    /// Files is 0, Kodi's own default, because an unset media type is sent as it is. Video, Music,
    /// Pictures, Videos and Files are distinct (they are switch labels); Videos has no Kodi value
    /// of its own and goes as "video". The names Music and Video appear in image:// addresses.
    /// </summary>
    [JsonConverter(typeof(KodiEnumConverter))]
    public enum Media
    {
        Files,
        Video,
        Music,
        Pictures,
        [EnumMember(Value = "video")]
        Videos,
        Programs
    }

    /// <summary>One entry of Files.GetSources.</summary>
    public class Source
    {
        public string label;
        public string file;
    }
}

namespace KodiSimplSharp.Library.Fields
{
    public class Genre : List<GenreItem>
    {
    }

    [JsonConverter(typeof(KodiEnumConverter))]
    public enum GenreItem
    {
        thumbnail
    }
}

namespace KodiSimplSharp.Library.Details
{
    public class Genre
    {
        public int genreid;
        public string label;
    }
}
