/*
 * Lists the artists in Kodi's audio library. Load reuses a cached unfiltered list or calls
 * AudioLibrary.GetArtists with the menu's filter, sort and limits. Each artist row leads to the
 * artist album menu. CloneContext stores the chosen ArtistID, which ArtistAlbumMenu.Load then
 * filters on. The popup action on a row adds the artist to Kodi's favourites.
 */
using Crestron.SimplSharp;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;
using KodiSimplSharp.Audio;
using KodiSimplSharp.Audio.Details;
using KodiSimplSharp.Player;
using KodiSimplSharp.Methods;
using KodiSimplSharp.Video;
using KodiSimplSharp.Playlist;
using KodiSimplSharp.Files;
using KodiSimplSharp.Methods.Player;
using System;
using KodiSimplSharp.List;

internal sealed class ArtistMenu : MusicMenu
{
	public ArtistMenu()
	{
		this.SetContext(new KodiMediaPlayerNS.Menus.Data.KodiMenuContext());
		this.SetTitleProvider(() => ResourceManager.Translate("Artists"));

		this.SetSubtitle("");
		SetMenuID(KodiMenuIDs.MUSIC_ARTIST_MENU);
		SetItems(new System.Collections.Generic.List<KodiMenuItem>());
		SetPlayAllEnabled(true);

		SetSort(new KodiSimplSharp.List.Sort(true, KodiSimplSharp.List.Sort.methodEnum.artist, KodiSimplSharp.List.Sort.orderEnum.ascending));
	}

	public override bool Load()
	{
		// A non-empty, not-ready list is reused without asking Kodi again.
		if (GetItems() != null && GetItems().Count > 0)
		{
			if (!IsReady())
			{
				return true;
			}
		}

		this.SetExtraData(base.BuildFilter());

		KodiMenuItem menuItemToAdd;

		//GetArtists kodi method
		var libResponse = GetClient().AudioLibrary.GetArtists(String.IsNullOrEmpty(GetContext().Contains), false, get_artist_fields(), GetLimits(), GetSort(), GetExtraData());

		// A null response throws instead of returning false, and the existing items are left as
		// they were.
		if (libResponse == null || libResponse.artists == null)
			throw new NullReferenceException("Artist list is empty. Is Kodi's library empty?");

		var artists = libResponse.artists;

		this.SetItems(new System.Collections.Generic.List<KodiMenuItem>());
		foreach (var artist in artists)
		{
			menuItemToAdd = new KodiMenuItem();
			menuItemToAdd.ID = artist.artistid;
			menuItemToAdd.Label = artist.label;
			menuItemToAdd.icon = ThumbnailGenerator.DecodeThumbnailUri(artist.thumbnail);

			menuItemToAdd.GoToMenuID = KodiMenuIDs.MUSIC_ARTIST_ALBUM_MENU;

			GetItems().Add(menuItemToAdd);
		}

		// The translated pattern is formatted with the count. With exactly one artist, "items"
		// becomes "item", as in "Found 1 item".
		this.SetSubtitle(string.Format(ResourceManager.Translate("Found {0:d} items"), GetItems().Count));
		if (GetItems().Count == 1)
		{
			this.SetSubtitle(GetSubtitle().Replace("items", "item"));
		}

		// Only unfiltered results are kept as the cache; a search result is fetched again on the
		// next Load.
		if (String.IsNullOrEmpty(GetContext().Contains))
		{
			SetReady(false);
		}

		return true;
	}

	/// <summary>
	/// Populate the fields we want returned back to us from Kodi.  Fields we
	/// don't populate just won't get returned to us.  We'll use
	/// this array of fields more than once so we'll build it
	/// here and return it.
	/// </summary>
	/// <returns>
	/// Array of fields to request back from Kodi
	/// </returns>
	private static KodiSimplSharp.Audio.Fields.Artist get_artist_fields()
	{
		return new KodiSimplSharp.Audio.Fields.Artist { KodiSimplSharp.Audio.Fields.ArtistItem.GENRE,
															   KodiSimplSharp.Audio.Fields.ArtistItem.YEARSACTIVE,
															   KodiSimplSharp.Audio.Fields.ArtistItem.STYLE,
															   KodiSimplSharp.Audio.Fields.ArtistItem.THUMBNAIL };
	}

	protected override void OnListItemAction(int itemPos, int itemIndex)
	{
		switch (itemPos)
		{
			case 1:
				string[] opts = new string[1];
				opts[0] = "thumbnail";
				var item = GetClient().AudioLibrary.GetArtistDetails(GetItems()[itemIndex].ID, opts).artistdetails;
				string path = string.Format("musicdb://artists/{0}/", item.artistid);
				GetClient().Favourites.AddWindowFavourite(item.label, "music", path, item.thumbnail);
				break;

			default:
				break;
		}
	}

	public override KodiMediaPlayerNS.Menus.Data.KodiMenuContext CloneContext()
	{
		var context = base.CloneContext();
		// ArtistAlbumMenu.Load reads this ArtistID to filter its albums.
		context.ArtistID = GetSelectedItem().ID;

		return context;
	}

	public override void InheritFrom(KodiMenuBase menu)
	{
		this.SetTitle(menu.GetSelectedItem().Label);
	}

	protected override object BuildTitleFilter()
	{
		// Matches artists whose name contains the context's search text.
		return new { Field = "artist", Operator = "contains", Value = GetContext().Contains };
	}
}
