/*
 * Builds the top-level home menu from a bit mask. Each enabled HomeMenuTypes flag adds one entry,
 * in a fixed order, that points at its target menu. The menu is complete once constructed, so
 * Load, Play, PlayFirst and SelectItem do no work. The advanced popup offers library scan and
 * clean commands and a toggle for the context's UnWatched flag, which OnItemSelected carries out.
 * CloneContext maps the selected entry's label back to a media type for the next menu.
 */
using Crestron.SimplSharp;
using System.Collections.Generic;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Languages;
using KodiSimplSharp.Files;

internal sealed class HomeMenu : KodiMenuBase
{
	public HomeMenu(ushort menuOptions)
	{
		this.SetContext(new KodiMediaPlayerNS.Menus.Data.KodiMenuContext());
		// A mask of zero falls back to the default mask 2014.
		if (menuOptions == 0)
		{
			menuOptions = 2014;
		}
		base.SetMenuID(KodiMenuIDs.HOME_MENU);
		this.SetTitleProvider(() => this.GetMenuTitle());
		this.SetSubtitle("");
		// The menu counts as loaded from construction because all its entries are built here.
		this.SetLoaded(true);
		this.SetAdvancedEnabled(true);
		this.SetItems(new List<KodiMenuItem>());
		KodiMenuItem kodiMenuItem;
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.Movies))
		{
			this.GetItems().Add(new KodiLanguageMenuItem
			{
				GoToMenuID = KodiMenuIDs.MOVIE_TITLE_MENU,
				Label = "Movies",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.RecentMovies))
		{
			this.GetItems().Add(new KodiLanguageMenuItem
			{
				GoToMenuID = KodiMenuIDs.MOVIE_RECENT_MENU,
				Label = "Recently added movies",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.TVShows))
		{
			this.GetItems().Add(new KodiLanguageMenuItem
			{
				GoToMenuID = KodiMenuIDs.TV_SHOW_MENU,
				Label = "TV shows",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.RecentEpisodes))
		{
			this.GetItems().Add(new KodiLanguageMenuItem
			{
				GoToMenuID = KodiMenuIDs.TV_EPISODES_RECENT_MENU,
				Label = "Recently added episodes",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.Music))
		{
			this.GetItems().Add(new KodiLanguageMenuItem
			{
				GoToMenuID = KodiMenuIDs.MUSIC_MENU,
				Label = "Music",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.LiveTV))
		{
			this.GetItems().Add(new KodiLanguageMenuItem
			{
				GoToMenuID = KodiMenuIDs.CHANNEL_MENU,
				Label = "TV",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.LiveTVGroups))
		{
			// Unlike the other library entries, this one is a plain KodiMenuItem.
			this.GetItems().Add(new KodiMenuItem
			{
				GoToMenuID = KodiMenuIDs.CHANNEL_GROUPS_MENU,
				Label = "TV - Groups",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.Pictures))
		{
			this.GetItems().Add(new KodiLanguageMenuItem
			{
				GoToMenuID = KodiMenuIDs.PICTURE_MENU,
				Label = "Pictures",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.Video_Addons))
		{
			this.GetItems().Add(new KodiLanguageMenuItem
			{
				GoToMenuID = KodiMenuIDs.ADDON_MENU,
				Label = "Video add-ons",
				SecondaryLabel = ""
			});
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.Files_Video))
		{
			// All three file entries open FILES_MENU and differ only by their translated label.
			// CloneContext compares against that label later, so it must be built the same way in
			// both places.
			kodiMenuItem = new KodiMenuItem();
			kodiMenuItem.GoToMenuID = KodiMenuIDs.FILES_MENU;
			// The joined translation serves as the format string with no arguments.
			kodiMenuItem.Label = string.Format(this.ResourceManager.Translate("Files") + " - " + this.ResourceManager.Translate("Videos"), new object[0]);
			kodiMenuItem.SecondaryLabel = "";
			this.GetItems().Add(kodiMenuItem);
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.Files_Audio))
		{
			kodiMenuItem = new KodiMenuItem();
			kodiMenuItem.GoToMenuID = KodiMenuIDs.FILES_MENU;
			kodiMenuItem.Label = string.Format(this.ResourceManager.Translate("Files") + " - " + this.ResourceManager.Translate("Music"), new object[0]);
			kodiMenuItem.SecondaryLabel = "";
			this.GetItems().Add(kodiMenuItem);
		}
		if (this.IsOptionEnabled(menuOptions, HomeMenuTypes.Files_Pictures))
		{
			kodiMenuItem = new KodiMenuItem();
			kodiMenuItem.GoToMenuID = KodiMenuIDs.FILES_MENU;
			kodiMenuItem.Label = string.Format(this.ResourceManager.Translate("Files") + " - " + this.ResourceManager.Translate("Pictures"), new object[0]);
			kodiMenuItem.SecondaryLabel = "";
			this.GetItems().Add(kodiMenuItem);
		}
	}

	/// <summary>
	/// A flag counts as enabled only if all of its bits are set in the mask. For example, options 6
	/// with a type of 2 gives 6 &amp; 2 = 2, which is enabled, while a type of 8 gives 0, which is
	/// not.
	/// </summary>
	private bool IsOptionEnabled(int options, HomeMenuTypes type)
	{
		return (options & (int)type) == (int)type;
	}

	public override bool Load()
	{
		return true;
	}

	public override bool PlayFirst()
	{
		return false;
	}

	public override bool Play(int index)
	{
		return false;
	}

	public override bool SelectItem(int index)
	{
		return false;
	}

	public override MenuStatusMsg GetAdvancedPopUp()
	{
		this.SetPopUpType(KodiMenuIDs.PopUPType.AdvancedSettings);
		IResourceManager resources = ResourceProvider.Instance();
		MenuStatusMsg menuStatusMsg = new MenuStatusMsg
		{
			text = resources.Translate("Content scanning options"),
			timeoutSec = 0,
			userInputRequired = "confirmation",
			initialUserInput = "",
			show = true,
			textForItems = new string[]
			{
				resources.Translate("Scan for new content") + " : " + resources.Translate("Videos"),
				resources.Translate("Scan for new content") + " : " + resources.Translate("Music"),
				resources.Translate("Clean library") + " : " + resources.Translate("Videos"),
				resources.Translate("Clean library") + " : " + resources.Translate("Music"),
				"Display "
			},
			localExit = false
		};
		// The fifth entry names the state the toggle would switch to: "Display all" while
		// UnWatched is true, otherwise "Display unwatched only".
		menuStatusMsg.textForItems[4] += (this.GetContext().UnWatched ? "all" : "unwatched only");
		return menuStatusMsg;
	}

	protected override void OnItemSelected(int option)
	{
		// Options are 1-based, matching textForItems positions 0 to 4. For example, option 1 scans
		// the video library, and values outside 1 to 5 are ignored.
		switch (option)
		{
		case 1:
			this.GetClient().VideoLibrary.Scan(true);
			break;
		case 2:
			this.GetClient().AudioLibrary.Scan(true);
			break;
		case 3:
			this.GetClient().VideoLibrary.Clean(true);
			break;
		case 4:
			this.GetClient().AudioLibrary.Clean(true);
			break;
		case 5:
			this.GetContext().UnWatched = !this.GetContext().UnWatched;
			break;
		}
	}

	public override KodiMediaPlayerNS.Menus.Data.KodiMenuContext CloneContext()
	{
		KodiMediaPlayerNS.Menus.Data.KodiMenuContext context = base.CloneContext();
		// Labels are compared against the same translated strings the constructor built. If none
		// matches, FilesType keeps the value cloned by the base class.
		if (this.GetSelectedItem().Label == this.ResourceManager.Translate("Video add-ons"))
		{
			context.FilesType = Media.Video;
		}
		else
		{
			if (this.GetSelectedItem().Label == string.Format(this.ResourceManager.Translate("Files") + " - " + this.ResourceManager.Translate("Videos"), new object[0]))
			{
				context.FilesType = Media.Video;
			}
			else
			{
				if (this.GetSelectedItem().Label == string.Format(this.ResourceManager.Translate("Files") + " - " + this.ResourceManager.Translate("Music"), new object[0]))
				{
					context.FilesType = Media.Music;
				}
				else
				{
					if (this.GetSelectedItem().Label == string.Format(this.ResourceManager.Translate("Files") + " - " + this.ResourceManager.Translate("Pictures"), new object[0]))
					{
						context.FilesType = Media.Pictures;
					}
					else
					{
						if (this.GetSelectedItem().Label == string.Format(this.ResourceManager.Translate("Files") + " - " + this.ResourceManager.Translate("Programs"), new object[0]))
						{
							context.FilesType = Media.Programs;
						}
					}
				}
			}
		}
		return context;
	}

	private string GetMenuTitle()
	{
		return this.ResourceManager.Translate("Home");
	}
}
