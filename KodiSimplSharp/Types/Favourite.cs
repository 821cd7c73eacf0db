// Kodi's Favourite.* types. Favourite is a class, not a namespace, so that "Favourite.Type" is
// reachable with only "using KodiSimplSharp;".
using Newtonsoft.Json;

namespace KodiSimplSharp
{
    public static class Favourite
    {
        [JsonConverter(typeof(KodiEnumConverter))]
        public enum Type
        {
            media,
            window,
            script,
            androidapp,
            unknown
        }

        public static class Details
        {
            /// <summary>One entry of Favourites.GetFavourites.</summary>
            public class Favourite
            {
                public string title;
                public string thumbnail;
                public string path;
                public Type type;
                public string window;
                public string windowparameter;
            }
        }
    }
}
