using KodiSimplSharp.Methods.Favourites;

namespace KodiSimplSharp.Client
{
    /// <summary>Kodi's Favourites.* methods.</summary>
    public class FavouritesMethods
    {
        private readonly KodiRpc rpc;

        internal FavouritesMethods(KodiRpc rpc)
        {
            this.rpc = rpc;
        }

        /// <summary>Favourites.GetFavourites with window, windowparameter, thumbnail and path, which Kodi leaves out unless asked.</summary>
        public GetFavouritesResponse GetFavourites()
        {
            return rpc.Call<GetFavouritesResponse>("Favourites.GetFavourites", new { properties = new[] { "window", "windowparameter", "thumbnail", "path" } });
        }

        /// <summary>Adds a favourite that plays a file or library path.</summary>
        public string AddMediaFavourite(string title, string path, string thumbnail)
        {
            return rpc.Call<string>("Favourites.AddFavourite", new { title = title, type = "media", path = path, thumbnail = thumbnail });
        }

        /// <summary>Adds a favourite that opens a window (e.g. "videos", "music", "pictures") at windowparameter.</summary>
        public string AddWindowFavourite(string title, string window, string windowparameter, string thumbnail)
        {
            return rpc.Call<string>("Favourites.AddFavourite", new { title = title, type = "window", window = window, windowparameter = windowparameter, thumbnail = thumbnail });
        }

        /// <summary>
        /// Kodi has no remove call: Favourites.AddFavourite with an existing favourite's type, path,
        /// window and windowparameter removes it.
        /// </summary>
        public string RemoveFavourite(global::KodiSimplSharp.Favourite.Details.Favourite favourite)
        {
            return rpc.Call<string>("Favourites.AddFavourite", new
            {
                title = favourite.title,
                type = favourite.type,
                path = favourite.path,
                window = favourite.window,
                windowparameter = favourite.windowparameter,
                thumbnail = favourite.thumbnail
            });
        }
    }
}
