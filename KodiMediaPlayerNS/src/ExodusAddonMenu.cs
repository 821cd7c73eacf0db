using Crestron.SimplSharp;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;

/// <summary>
/// Lists the entries of the Exodus add-on (menu 41), leaving out the one labelled with the translated word
/// "Search".
/// </summary>
internal sealed class ExodusAddonMenu : AddonItemsMenu
{
	protected override void PopulateItems(KodiSimplSharp.List.Item.FileBaseFile[] itemList)
	{

		this.SetItems(new System.Collections.Generic.List<KodiMenuItem>());

		KodiMenuItem menuItemToAdd;
		var searchLabel = ResourceManager.Translate("Search");
		foreach (var item in itemList)
		{
			// The comparison is exact and uses the current language, so an item labelled in
			// another language is kept.
			if (item.label != searchLabel) //add all except item search
			{
				menuItemToAdd = new KodiMenuItem();
				menuItemToAdd.Label = item.label;
				menuItemToAdd.File = item.file;
				if (!string.IsNullOrEmpty(item.thumbnail))
				{
					menuItemToAdd.icon = ThumbnailGenerator.DecodeThumbnailUri(item.thumbnail);
				}

				// Only folders get a target menu (40); files have none and are meant to be played.
				if (item.filetype == KodiSimplSharp.List.Item.filetypeEnum.directory)
				{
					menuItemToAdd.GoToMenuID = KodiMenuIDs.ADDON_SPOTIFY_MENU;
				}

				GetItems().Add(menuItemToAdd);
			}
		}
	}
}
