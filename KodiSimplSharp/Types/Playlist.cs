// Kodi's Playlist.Item forms ({"file"}, {"directory"}, {"songid"}, ...), the playlist position
// given to Player.Open, and Player.* data.
using Newtonsoft.Json;

namespace KodiSimplSharp.Playlist
{
    /// <summary>Base of the items that Playlist.Add and Player.Open take.</summary>
    public abstract class Item
    {
    }

    public class FileItem : Item
    {
        public string file;

        public FileItem(string file)
        {
            this.file = file;
        }
    }

    public class DirectoryItem : Item
    {
        public string directory;

        public DirectoryItem(string directory)
        {
            this.directory = directory;
        }
    }

    public class AlbumItem : Item
    {
        public int albumid;

        public AlbumItem(int albumid)
        {
            this.albumid = albumid;
        }
    }

    public class ArtistItem : Item
    {
        public int artistid;

        public ArtistItem(int artistid)
        {
            this.artistid = artistid;
        }
    }

    public class GenrePlaylistItem : Item
    {
        public int genreid;

        public GenrePlaylistItem(int genreid)
        {
            this.genreid = genreid;
        }
    }

    public class SongItem : Item
    {
        public int songid;

        public SongItem(int songid)
        {
            this.songid = songid;
        }
    }

    public class MovieItem : Item
    {
        public int movieid;

        public MovieItem(int movieid)
        {
            this.movieid = movieid;
        }
    }

    public class EpisodeItem : Item
    {
        public int episodeid;

        public EpisodeItem(int episodeid)
        {
            this.episodeid = episodeid;
        }
    }

    /// <summary>
    /// A whole TV show. Kodi's items have no tvshowid form, so it goes as the show's video
    /// library folder, taken with its seasons: {"directory": "videodb://tvshows/titles/<id>/", "recursive": true}.
    /// </summary>
    public class TvShowItem : Item
    {
        public string directory;
        public bool recursive = true;

        public TvShowItem(int tvshowid)
        {
            this.directory = "videodb://tvshows/titles/" + tvshowid + "/";
        }
    }

    /// <summary>A playlist to open, from position (0 unless set): {"playlistid", "position"}.</summary>
    public class PlaylistObject
    {
        public int playlistid;
        public int position;

        public PlaylistObject(int playlistid)
        {
            this.playlistid = playlistid;
        }
    }
}

namespace KodiSimplSharp.Player
{
    /// <summary>off is 0, so an unset repeat mode is off.</summary>
    [JsonConverter(typeof(KodiEnumConverter))]
    public enum Repeat
    {
        off,
        One,
        all
    }

    /// <summary>One entry of Player.GetActivePlayers; type is "audio", "video" or "picture".</summary>
    public class ActivePlayer
    {
        public int playerid;
        public string type;
    }
}

/// <summary>
/// A playlist and position for Player.Open: {"playlistid", "position"}. It sits in the global
/// namespace because menus that share no KodiSimplSharp import use it unqualified.
/// </summary>
public class PlaylistPosition<T1, T2>
{
    public T1 playlistid;
    public T2 position;

    public PlaylistPosition(T1 playlistid, T2 position)
    {
        this.playlistid = playlistid;
        this.position = position;
    }
}
