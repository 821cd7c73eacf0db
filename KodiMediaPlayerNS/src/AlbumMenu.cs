/*
 * Builds the album menus from Kodi's audio library. Load asks AudioLibrary.GetAlbums for a fixed
 * field list, using the menu's limits, sort and filter. It turns each album into a KodiMenuItem
 * that leads to the song menu. Play, PlayFirst and QueueItem place an album, artist or genre item
 * in the audio playlist, and Play and PlayFirst then open the player at position 0 with
 * RepeatMode. BuildOptions shows a popup, and OnListItemAction maps the chosen row to play, queue
 * or favourite. ArtistAlbumMenu narrows the list to the context's ArtistID and puts an "All Songs"
 * row with ID 0 first.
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

internal class AlbumMenu : MusicMenu
{
	/// <summary>
	/// RepeatMode is set before Init and later becomes opt.repeat when Play or PlayFirst opens the
	/// player.
	/// </summary>
	public AlbumMenu(KodiSimplSharp.Player.Repeat repeat)
	{
		RepeatMode = repeat;
		SetMenuID(KodiMenuIDs.MUSIC_ALBUM_MENU);

		this.SetTitleProvider(() => ResourceManager.Translate("Albums"));

		Init();
	}

	/// <summary>
	/// Leaves RepeatMode as it is. Only the menu ID, title provider and Init state are set.
	/// </summary>
	public AlbumMenu()
	{
		SetMenuID(KodiMenuIDs.MUSIC_ALBUM_MENU);

		this.SetTitleProvider(() => ResourceManager.Translate("Albums"));

		Init();
	}

	/// <summary>
	/// Resets the context, subtitle, item list and sort. It runs from both AlbumMenu constructors,
	/// and ArtistAlbumMenu runs it a second time after changing the menu ID.
	/// </summary>
	protected void Init()
	{
		this.SetContext(new KodiMediaPlayerNS.Menus.Data.KodiMenuContext());
		this.SetSubtitle("");

		this.SetItems(new System.Collections.Generic.List<KodiMenuItem>());
		base.SetPlayAllEnabled(true);

		this.SetSort(new KodiSimplSharp.List.Sort(true, KodiSimplSharp.List.Sort.methodEnum.album, KodiSimplSharp.List.Sort.orderEnum.ascending));
	}

	public override bool Load()
	{
		// A non-empty list that is not ready is returned as it is, with no query. An unfiltered
		// Load marks the list not ready, so later calls reuse the cached albums.
		if (GetItems() != null && GetItems().Count > 0)
		{
			if (!IsReady())
			{
				return true;
			}
		}

		// The stored extra data becomes the filter argument of GetAlbums below.
		this.SetExtraData(base.BuildFilter());

		KodiMenuItem menuItemToAdd;

		//GetAlbums kodi method
		var libResponse = GetClient().AudioLibrary.GetAlbums(get_album_fields(), GetLimits(), GetSort(), GetExtraData());

		// A null response is thrown rather than returned as false, so the caller must handle the
		// exception. The list is replaced only after this check, so a failed query keeps the old
		// items.
		if (libResponse == null || libResponse.albums == null)
			throw new NullReferenceException("Album list is empty. Is Kodi's library empty?");

		var albums = libResponse.albums;

		this.SetItems(new System.Collections.Generic.List<KodiMenuItem>());
		foreach (var album in albums)
		{
			menuItemToAdd = new KodiMenuItem();
			menuItemToAdd.ID = album.albumid;
			menuItemToAdd.Label = album.label;
			// The year is shown in brackets; for example, 1999 gives "(1999)".
			menuItemToAdd.SecondaryLabel = "(" + album.year.ToString() + ")";
			menuItemToAdd.icon = ThumbnailGenerator.DecodeThumbnailUri(album.thumbnail);

			menuItemToAdd.GoToMenuID = KodiMenuIDs.MUSIC_SONG_MENU;

			GetItems().Add(menuItemToAdd);
		}

		// The placeholder is replaced as text in the translated pattern. With 12 albums this gives
		// "Found 12 items", but only if the translation keeps "{0:d}".
		this.SetSubtitle(ResourceManager.Translate("Found {0:d} items").Replace("{0:d}", GetItems().Count.ToString()));

		// Only unfiltered results are cached. A list found by search text stays ready, so the next
		// Load queries Kodi again.
		if (String.IsNullOrEmpty(GetContext().Contains))
		{
			SetReady(false);
		}

		return true;
	}

	/// <summary>
	/// menuId is an index into the current item list, not a library id; an index out of range is
	/// caught and logged, and the method returns false.
	/// </summary>
	public override bool Play(int menuId)
	{
		// menuId is a row index. An out-of-range index, or any failure from Kodi, is logged here
		// and reported as false.
		try
		{
			KodiSimplSharp.Playlist.Item playlist;
			// Both playlists are cleared so that only the chosen album or artist is in the audio
			// playlist when the player opens.
			this.ClearPlaylist(KodiPlayerType.Video);
			this.ClearPlaylist(KodiPlayerType.Audio);
			playlist = GetPlaylistItem(menuId);
			GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlist);

			KodiSimplSharp.Methods.Player.OptionsType opt = new KodiSimplSharp.Methods.Player.OptionsType();
			opt.shuffled = false;
			opt.resume = false;
			opt.repeat = RepeatMode;
			// Opens the audio playlist at its first entry, which is the item just added.
			var playlistPosition = new { playlistid = (int)KodiPlayerType.Audio, position = 0 };
			GetClient().Player.Open(playlistPosition, opt);
		}
		catch (Exception ex)
		{
			CrestronConsole.PrintLine("KodiAlbumMenu.Play error. " + ex.Message + "\n" + ex.StackTrace);
			return false;
		}
		return true;
	}

	/// <summary>
	/// The album of the row; the "All Songs" row (ID 0) stands for all the artist's songs.
	/// </summary>
	private KodiSimplSharp.Playlist.Item GetPlaylistItem(int menuId)
	{
		// Row ID 0 is the "All Songs" row that only ArtistAlbumMenu adds. It turns into an
		// ArtistItem for the context's ArtistID instead of an album.
		if (GetItems()[menuId].ID == 0)
			return new KodiSimplSharp.Playlist.ArtistItem(GetContext().ArtistID);
		return new KodiSimplSharp.Playlist.AlbumItem(GetItems()[menuId].ID);
	}

	public override bool PlayFirst()
	{
		try
		{
			this.ClearPlaylist(KodiPlayerType.Video);
			this.ClearPlaylist(KodiPlayerType.Audio);

			// A genre in the context takes precedence over an artist. With neither set,
			// MusicMenu's PlayFirst is used and the Open below is skipped.
			if (GetContext().GenreID != 0)
			{
				KodiSimplSharp.Playlist.GenrePlaylistItem playlist;
				playlist = new KodiSimplSharp.Playlist.GenrePlaylistItem(GetContext().GenreID);
				GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlist);
			}
			else if (GetContext().ArtistID != 0)
			{
				var playlist = new KodiSimplSharp.Playlist.ArtistItem(GetContext().ArtistID);
				GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlist);
			}
			else 
				return base.PlayFirst();

			KodiSimplSharp.Methods.Player.OptionsType opt = new KodiSimplSharp.Methods.Player.OptionsType();
			opt.shuffled = false;
			opt.resume = false;
			opt.repeat = RepeatMode;
			var playlistPosition = new { playlistid = (int)KodiPlayerType.Audio, position = 0 };
			GetClient().Player.Open(playlistPosition, opt);


		}
		catch (Exception ex)
		{
			CrestronConsole.PrintLine("KodiAlbumMenu.PlayAll error. " + ex.Message + "\n" + ex.StackTrace);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Appends the row to the audio playlist if audio is already playing; otherwise it starts
	/// playback through Play, which clears the playlists first. Unlike Play, the append branch does
	/// not catch exceptions.
	/// </summary>
	private void QueueItem(int menuId)
	{
		if (IsPlayerActive(KodiPlayerType.Audio))
		{
			var playlist = GetPlaylistItem(menuId);
			GetClient().Playlist.Add((int)KodiPlayerType.Audio, playlist);
		}
		else
		{
			this.Play(menuId);
		}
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
	private static KodiSimplSharp.Audio.Fields.Album get_album_fields()
	{
		// YEAR feeds SecondaryLabel and THUMBNAIL feeds the icon in Load.
		return new KodiSimplSharp.Audio.Fields.Album { KodiSimplSharp.Audio.Fields.AlbumItem.THUMBNAIL,
															  KodiSimplSharp.Audio.Fields.AlbumItem.ARTIST,
															  KodiSimplSharp.Audio.Fields.AlbumItem.YEAR,
															  KodiSimplSharp.Audio.Fields.AlbumItem.GENRE };
	}

	public override MenuStatusMsg BuildOptions()
	{
		// The popup rows are numbered from 1 in OnListItemAction: 1 plays, 2 queues, 3 adds to
		// favourites, and 4 (Cancel) does nothing.
		SetPopUpType(KodiMenuIDs.PopUPType.ListItem);

		MenuStatusMsg msg = new MenuStatusMsg()
		{
			text = GetItems()[GetStartOffset()].Label,
			timeoutSec = 30,
			userInputRequired = "confirmation",
			initialUserInput = "",
			textForItems = new string[] { ResourceManager.Translate("Play item"), 
											ResourceManager.Translate("Queue item"), 
											ResourceManager.Translate("Add to favourites"),
											ResourceManager.Translate("Cancel") },
			show = true,
			localExit = false
		};

		return msg;
	}

	protected override void OnListItemAction(int itemPos, int itemIndex)
	{
		switch (itemPos)
		{
			case 1:
				this.Play(itemIndex);
				break;
			case 2:
				this.QueueItem(itemIndex);
				break;
			case 3:
				string[] opts = new string[1];
				opts[0] = "thumbnail";
				var item = GetClient().AudioLibrary.GetAlbumDetails(GetItems()[itemIndex].ID, opts).albumdetails;
				string path = string.Format("musicdb://albums/{0}/", item.albumid);
				GetClient().Favourites.AddWindowFavourite(item.label, "music", path, item.thumbnail);
				break;
			default:
				break;
		}
	}

	public override KodiMediaPlayerNS.Menus.Data.KodiMenuContext CloneContext()
	{
		// GenreID is cleared so the context passed on holds the chosen album rather than the genre
		// this list came from.
		var context = base.CloneContext();
		context.AlbumID = GetSelectedItem().ID;
		context.GenreID = 0;

		return context;
	}

	public override void InheritFrom(KodiMenuBase menu)
	{
		// The title becomes the label of the row chosen in the menu this one was opened from.
		this.SetTitle(menu.GetSelectedItem().Label);
	}

	protected override object BuildTitleFilter()
	{
		// Matches albums whose name contains the context's search text.
		return new { Field = "album", Operator = "contains", Value = GetContext().Contains };
	}
}

/// <summary>
/// Lists one artist's albums, taken from the ArtistID that ArtistMenu.CloneContext stores. It adds
/// an "All Songs" row (ID 0) that plays or browses all of the artist's songs.
/// </summary>
internal sealed class ArtistAlbumMenu : AlbumMenu
{
	public ArtistAlbumMenu(KodiSimplSharp.Player.Repeat repeat)
		: base()
	{
		RepeatMode = repeat;
		this.SetTitle("");

		this.SetMenuID(KodiMenuIDs.MUSIC_ARTIST_ALBUM_MENU);
		base.Init();
	}

	public ArtistAlbumMenu()
		: base()
	{
		this.SetTitle("");

		this.SetMenuID(KodiMenuIDs.MUSIC_ARTIST_ALBUM_MENU);
		base.Init();
	}

	public override bool Load()
	{
		try
		{
			// Load filters only by artist, so search text is ignored. It also has no cache check,
			// so every call queries Kodi.
			var artistIdFilter = new { artistid = GetContext().ArtistID };
			this.SetExtraData(artistIdFilter);

			KodiMenuItem menuItemToAdd;

			//GetAlbums kodi method
			var libResponse = GetClient().AudioLibrary.GetAlbums(get_album_fields(), GetLimits(), GetSort(), GetExtraData());

			// If albums is null, the foreach below throws. The catch block logs it and returns
			// false.
			var albums = libResponse.albums;

			this.SetItems(new System.Collections.Generic.List<KodiMenuItem>());

			{
				// This row always comes first, with ID 0. GetPlaylistItem and CloneContext treat
				// ID 0 as the whole artist.
				var artistMenuItem = new KodiMenuItem();
				artistMenuItem.ID = 0;
				artistMenuItem.Label = String.Format("{0} {1}", ResourceManager.Translate("All"), ResourceManager.Translate("Songs"));
				artistMenuItem.GoToMenuID = KodiMenuIDs.MUSIC_SONG_MENU;

				GetItems().Add(artistMenuItem);
			}

			foreach (var album in albums)
			{
				menuItemToAdd = new KodiMenuItem();
				menuItemToAdd.ID = album.albumid;
				menuItemToAdd.Label = album.label;
				menuItemToAdd.SecondaryLabel = "(" + album.year.ToString() + ")";
				menuItemToAdd.icon = ThumbnailGenerator.DecodeThumbnailUri(album.thumbnail);

				menuItemToAdd.GoToMenuID = KodiMenuIDs.MUSIC_SONG_MENU;

				GetItems().Add(menuItemToAdd);
			}

			// The count includes the "All Songs" row, so an artist with three albums gives "Found
			// 4 items".
			this.SetSubtitle(string.Format(ResourceManager.Translate("Found {0:d} items"), GetItems().Count));
			// A count of 1 means only the "All Songs" row exists, and the subtitle then reads
			// "Found 1 item".
			if (GetItems().Count == 1)
			{
				this.SetSubtitle(GetSubtitle().Replace("items", "item"));
			}
			// Marked not ready after every load, but that has no effect, because this Load never
			// checks the cache.
			this.SetReady(false);
			return true;
		}
		catch (Exception ex)
		{
			CrestronConsole.PrintLine("RefreshItemListIfDirty error. " + ex.Message + "\n" + ex.StackTrace);
			return false;
		}
	}

	/// <summary>
	/// The same four fields as AlbumMenu's private copy, which this class cannot reach.
	/// </summary>
	private static KodiSimplSharp.Audio.Fields.Album get_album_fields()
	{
		return new KodiSimplSharp.Audio.Fields.Album { KodiSimplSharp.Audio.Fields.AlbumItem.THUMBNAIL,
															KodiSimplSharp.Audio.Fields.AlbumItem.ARTIST,
															KodiSimplSharp.Audio.Fields.AlbumItem.YEAR,
															KodiSimplSharp.Audio.Fields.AlbumItem.GENRE };
	}

	public override KodiMediaPlayerNS.Menus.Data.KodiMenuContext CloneContext()
	{
		var context = base.CloneContext();
		context.AlbumID = GetSelectedItem().ID;
		// For a real album, ArtistID is cleared so the next menu works from the album. The "All
		// Songs" row keeps ArtistID and passes AlbumID 0.
		if (GetSelectedItem().ID != 0)
			context.ArtistID = 0; //reset the artist id

		return context;
	}

	public override void InheritFrom(KodiMenuBase menu)
	{
		this.SetTitle(menu.GetSelectedItem().Label);
	}

}
