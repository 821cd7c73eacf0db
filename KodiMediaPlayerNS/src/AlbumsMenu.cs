/*
 * Configures an album list menu on top of AlbumMenu, optionally with a repeat mode. Both
 * constructors set the title provider and the menu ID before calling Init. Selecting an album
 * hands its ID on to the next menu through the cloned context.
 */
using Crestron.SimplSharp;
using KodiSimplSharp.List;
using KodiMediaPlayerNS;
using KodiSimplSharp.Player;

internal sealed class AlbumsMenu : AlbumMenu
{
	public AlbumsMenu(Repeat repeat)
	{
		base.RepeatMode = repeat;
		this.SetTitleProvider(() => this.GetTitleText());
		base.SetMenuID(KodiMenuIDs.MUSIC_GENRE_ALBUM_MENU);
		base.Init();
	}

	public AlbumsMenu()
	{
		this.SetTitleProvider(() => this.GetDefaultTitleText());
		base.SetMenuID(KodiMenuIDs.MUSIC_GENRE_ALBUM_MENU);
		base.Init();
	}

	/// <summary>
	/// The menu is marked ready before the base class loads its items.
	/// </summary>
	public override bool Load()
	{
		this.SetReady(true);
		return base.Load();
	}

	public override KodiMediaPlayerNS.Menus.Data.KodiMenuContext CloneContext()
	{
		KodiMediaPlayerNS.Menus.Data.KodiMenuContext kodiMenuContext = base.CloneContext();
		// The selected item's ID becomes AlbumID, and GenreID is cleared to 0 in the copy.
		kodiMenuContext.AlbumID = this.GetSelectedItem().ID;
		kodiMenuContext.GenreID = 0;
		return kodiMenuContext;
	}

	public override void InheritFrom(KodiMenuBase previousMenu)
	{
		// The base class is not called here; the title becomes the label of the item chosen in the
		// previous menu.
		this.SetTitle(previousMenu.GetSelectedItem().Label);
	}

	private string GetTitleText()
	{
		return this.ResourceManager.Translate("Albums");
	}

	private string GetDefaultTitleText()
	{
		return this.ResourceManager.Translate("Albums");
	}
}
