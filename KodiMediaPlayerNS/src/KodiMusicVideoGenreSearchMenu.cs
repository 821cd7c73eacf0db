using KodiMediaPlayerNS;

/// <summary>
/// Menu 32. No item opens it yet; it lists the genres as GenreMenu does, under its own id.
/// </summary>
internal sealed class KodiMusicVideoGenreSearchMenu : GenreMenu
{
    public KodiMusicVideoGenreSearchMenu()
    {
        SetMenuID(KodiMenuIDs.SEARCH_MOVIE_RESULTS_MENU);
    }
}
