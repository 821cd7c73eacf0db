// Kodi's Notifications.Item: the item of a Playlist.OnAdd notification. Kodi sends an id for a
// library item, and a title (plus year, or artist, album and track) for anything else.
namespace KodiSimplSharp.Notifications
{
    public class Item
    {
        public int id;
        public global::KodiSimplSharp.List.Item.MediaType type;
    }

    public class MovieItem : Item
    {
        public string title;
        public int year;
    }

    public class AudioItem : Item
    {
        public string title;
        public string[] artist;
        public string album;
        public int track;
    }
}
