/*
 * Lists the music library's genres, asking Kodi for each genre with its thumbnail, sorted by genre
 * in ascending order. Each genre becomes a menu item that leads to the genre album menu. Load
 * rebuilds the item list on every call and writes a "Found N items" subtitle. The list-item action
 * saves the focused genre as a Kodi music window favourite built from its id. CloneContext carries
 * the selected genre's id forward, and InheritFrom titles this menu after the selected item of the
 * menu passed in.
 */
using System;
using System.Collections.Generic;

using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;

using KodiSimplSharp.List;

using GenreFields = KodiSimplSharp.Library.Fields.Genre;
using GenreField = KodiSimplSharp.Library.Fields.GenreItem;

///<summary>
/// On-screen menus for browsing the music genres of the Kodi Library.
///</summary>
internal class GenreMenu : MusicMenu
{
    public GenreMenu() : base()
    {
        SetTitleProvider(() => ResourceManager.Translate("Genres"));
        SetSubtitle("");
        SetMenuID(KodiMenuIDs.MUSIC_GENRE_MENU);
        SetPlayAllEnabled(true);
        SetSort(new Sort(true, Sort.methodEnum.genre, Sort.orderEnum.ascending));
    }

    public override bool Load()
    {
        var response = GetClient().AudioLibrary.GetGenres(GetGenreFields(), GetLimits(), GetSort());
        if (response == null || response.genres == null)
        {
            // A null response or a missing genre list raises an exception instead of showing an
            // empty menu.
            throw new NullReferenceException("Genre list is empty. Is Kodi's library empty?");
        }
        var genres = response.genres;

        SetItems(new List<KodiMenuItem>());

        foreach (var g in genres)
        {
            GetItems().Add(new KodiMenuItem
            {
                ID = g.genreid,
                Label = g.label,
                GoToMenuID = KodiMenuIDs.MUSIC_GENRE_ALBUM_MENU,
            });
        }

		SetSubtitle(string.Format(ResourceManager.Translate("Found {0:d} items"), GetItems().Count));
		// The Replace acts on the translated text, so "1 items" becomes "1 item" only where the
		// translation contains "items".
		if (GetItems().Count == 1) SetSubtitle(GetSubtitle().Replace("items", "item"));

        SetReady(false);
        return true;
    }

    private static GenreFields GetGenreFields()
    {
        GenreFields props = new GenreFields();
        props.Add(GenreField.thumbnail);
        return props;
    }

    protected override void OnListItemAction(int itemVal, int focusIndex)
    {
        switch (itemVal)
        {
            case 1:
                GetClient().Favourites.AddWindowFavourite(GetItems()[focusIndex].Label, "music",
                    string.Format("musicdb://genres/{0}/", GetItems()[focusIndex].ID), null);
                break;
        }
    }

    public override KodiMenuContext CloneContext()
    {
        var kodiMenuContextRecord = base.CloneContext();
        kodiMenuContextRecord.GenreID = GetSelectedItem().ID;
        return kodiMenuContextRecord;
    }

    public override void InheritFrom(KodiMenuBase menu)
    {
        SetTitle(menu.GetSelectedItem().Label);
    }
}
