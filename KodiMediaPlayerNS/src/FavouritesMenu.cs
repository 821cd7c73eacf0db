/*
 * Lists the favourites saved on the connected Kodi instance and acts on the one the user picks.
 * Load fetches the favourites, keeps the raw list in the favourites field and builds one
 * KodiFavouriteMenuItem per entry in the same order. Play opens, activates or runs an entry
 * depending on its favourite type. BuildOptions shows a two-choice popup whose answer reaches
 * OnListItemAction. That handler reads the item list and the raw list by the same index, so both
 * lists must keep the positions Load gave them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;
using KodiSimplSharp.Playlist;
using Crestron.SimplSharp;

internal sealed class FavouritesMenu : KodiMenuBase
{
	public FavouritesMenu()
	{
		this.SetContext(new KodiMediaPlayerNS.Menus.Data.KodiMenuContext());
		this.SetTitleProvider(() => this.GetMenuTitle());
		base.SetSubtitle("");
		base.SetMenuID(KodiMenuIDs.FAVORITES_MENU);
		this.SetSort(new KodiSimplSharp.List.Sort(true, KodiSimplSharp.List.Sort.methodEnum.title, KodiSimplSharp.List.Sort.orderEnum.ascending));
	}

	public override bool Load()
	{
		KodiSimplSharp.Methods.Favourites.GetFavouritesResponse getFavouritesResponse = this.GetClient().Favourites.GetFavourites();
		// A null response or a null list throws; an empty but non-null list loads without error
		// and shows zero items.
		if (getFavouritesResponse == null || getFavouritesResponse.favourites == null)
		{
			throw new ApplicationException(string.Format("There are no {0} saved yet.", this.ResourceManager.Translate("Favourites")));
		}
		this.favourites = getFavouritesResponse.favourites;
		this.SetItems(new List<KodiMenuItem>());
		foreach (KodiSimplSharp.Favourite.Details.Favourite favourite in this.favourites)
		{
			KodiFavouriteMenuItem item = new KodiFavouriteMenuItem();
			item.Label = favourite.title;
			// Optional fields are copied only when non-empty, so a missing thumbnail, path, window
			// or parameter leaves the item's default value.
			if (!string.IsNullOrEmpty(favourite.thumbnail))
			{
				item.icon = this.ThumbnailGenerator.DecodeThumbnailUri(favourite.thumbnail);
			}
			if (!string.IsNullOrEmpty(favourite.path))
			{
				item.File = favourite.path;
			}
			item.Type = favourite.type;
			if (!string.IsNullOrEmpty(favourite.window))
			{
				item.Window = favourite.window;
			}
			if (!string.IsNullOrEmpty(favourite.windowparameter))
			{
				item.WindowParameter = favourite.windowparameter;
			}
			this.GetItems().Add(item);
		}
		// For one item, "Found 1 items" becomes "Found 1 item". The Replace works on the
		// translated text, so it changes nothing if the translation lacks the word "items".
		this.SetSubtitle(string.Format(this.ResourceManager.Translate("Found {0:d} items"), this.GetItems().Count));
		if (this.GetItems().Count == 1)
		{
			this.SetSubtitle(this.GetSubtitle().Replace("items", "item"));
		}
		this.SetReady(false);
		return true;
	}

	public override bool PlayFirst()
	{
		return false;
	}

	public override bool SelectItem(int index)
	{
		return false;
	}

	public override bool Play(int index)
	{
		bool result;
		try
		{
			// The as cast yields null for an item of any other type. An index out of range throws,
			// and the catch below handles it.
			KodiFavouriteMenuItem selectedFavourite = this.GetItems()[index] as KodiFavouriteMenuItem;
			if (selectedFavourite == null)
			{
				KodiUtils.SendErrorMessageToConsole("KodiFavouritesMenu.Play error. Selected line is not a KodiFavouriteMenuItem or item not found.");
				result = true;
			}
			else
			{
				switch (selectedFavourite.Type)
				{
				case KodiSimplSharp.Favourite.Type.media:
					{
						// All three playlists are cleared before the favourite's file is opened.
						this.ClearPlaylist(KodiPlayerType.Video);
						this.ClearPlaylist(KodiPlayerType.Audio);
						this.ClearPlaylist(KodiPlayerType.Picture);
						FileItem fi = new FileItem(selectedFavourite.File);
						this.GetClient().Player.Open(fi);
						break;
					}
				case KodiSimplSharp.Favourite.Type.window:
					{
						// The window name is parsed case-insensitively. An unknown or null name
						// throws, and the catch below logs it.
						KodiSimplSharp.GUI.Window window = (KodiSimplSharp.GUI.Window)Enum.Parse(typeof(KodiSimplSharp.GUI.Window), selectedFavourite.Window, true);
						if (string.IsNullOrEmpty(selectedFavourite.WindowParameter))
						{
							this.GetClient().GUI.ActivateWindow(window);
						}
						else
						{
							this.GetClient().GUI.ActivateWindow(window, new string[] { selectedFavourite.WindowParameter });
						}
						break;
					}
				case KodiSimplSharp.Favourite.Type.script:
					{
						this.GetClient().Addons.ExecuteAddon(selectedFavourite.File);
						break;
					}
				// Android app favourites, and any type not listed here, do nothing but still
				// report true.
				case KodiSimplSharp.Favourite.Type.androidapp:
					break;
				}
				result = true;
			}
		}
		catch (Exception ex)
		{
			KodiUtils.SendErrorMessageToConsole(ex.Message);
			// Every path returns true, including errors, which are only written to the console.
			result = true;
		}
		return result;
	}

	public override MenuStatusMsg BuildOptions()
	{
		this.SetPopUpType(KodiMenuIDs.PopUPType.ListItem);
		// The popup text is the label of the item at the start offset, not necessarily the
		// highlighted row.
		MenuStatusMsg menuStatusMsg = new MenuStatusMsg
		{
			text = this.GetItems()[this.GetStartOffset()].Label,
			timeoutSec = 0,
			userInputRequired = "confirmation",
			initialUserInput = "",
			show = true,
			textForItems = new string[]
			{
				this.ResourceManager.Translate("Play item"),
				this.ResourceManager.Translate("Remove from favourites")
			},
			localExit = false
		};
		return menuStatusMsg;
	}

	protected override void OnListItemAction(int action, int index)
	{
		// Action 1 plays the item and action 2 removes the favourite on Kodi; any other value is
		// ignored. The local lists stay as loaded until the next Load.
		if (action != 1)
		{
			if (action == 2)
			{
				this.GetClient().Favourites.RemoveFavourite(this.favourites[index]);
			}
		}
		else
		{
			this.Play(index);
		}
	}

	protected override void UpdateContextOptions()
	{
		// The three fixed options always come first, followed by each optional one whose feature
		// is enabled, in this order.
		IList<string> list = new List<string>
		{
			"Create",
			"BackToTop",
			"Find"
		};
		if (this.IsPlayAllEnabled())
		{
			list.Add("PlayAll");
		}
		if (this.IsQuickListEnabled())
		{
			list.Add("QuickList");
		}
		if (this.IsAdvancedEnabled())
		{
			list.Add("Advanced");
		}
		this.ContextOptions = list.ToArray<string>();
	}

	private string GetMenuTitle()
	{
		return this.ResourceManager.Translate("Favourites");
	}

	private List<KodiSimplSharp.Favourite.Details.Favourite> favourites;
}
