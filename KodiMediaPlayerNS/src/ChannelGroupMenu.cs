/*
 * Lists Kodi's PVR TV channel groups. Each row leads to the channel menu, and CloneContext stores
 * the chosen group ID in LiveTvChannelGroupID. ChannelMenu.Load uses that ID to fetch only that
 * group's channels. A non-empty list that is not ready is reused, and any failure in Load is
 * logged and returned as false.
 */
using Crestron.SimplSharp;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;
using System.Collections.Generic;
using KodiSimplSharp.Player;
using KodiSimplSharp.Methods;
using KodiSimplSharp.Video;
using System;
using KodiSimplSharp.List;
using KodiSimplSharp.PVR;

internal sealed class ChannelGroupMenu : KodiMenuBase
{
	public ChannelGroupMenu()
	{
		this.SetContext(new KodiMediaPlayerNS.Menus.Data.KodiMenuContext());
		// The title is fixed at construction, for example "TV - GROUPS" with the translated word
		// for TV.
		this.SetTitle(string.Format("{0} - GROUPS", ResourceManager.Translate("TV")));

		this.SetSubtitle("");
		SetMenuID(KodiMenuIDs.CHANNEL_GROUPS_MENU);

		this.SetSort(new Sort(true, Sort.methodEnum.label, Sort.orderEnum.ascending));
	}

	public override bool Load()
	{
		try
		{
			if (GetItems() != null && GetItems().Count > 0)
			{
				if (!IsReady())
				{
					return true;
				}
			}

			//PVR.GetChannelGroups kodi method
			var libResponse = GetClient().PVR.GetChannelGroups(KodiSimplSharp.PVR.Channel.ChannelType.TV);

			// A null channelgroups throws in the foreach, and the catch below turns it into false.
			var directories = libResponse.channelgroups;

			this.SetItems(new System.Collections.Generic.List<KodiMenuItem>());
			KodiMenuItem menuItemToAdd;
			foreach (var directory in directories)
			{
				menuItemToAdd = new KodiMenuItem();
				menuItemToAdd.ID = directory.channelgroupid;
				menuItemToAdd.Label = directory.label;
				menuItemToAdd.GoToMenuID = KodiMenuIDs.CHANNEL_MENU;

				GetItems().Add(menuItemToAdd);
			}

			// After every successful load the list is marked not ready, so later calls reuse it.
			this.SetReady(false);

			return true;
		}
		catch (Exception ex)
		{
			CrestronConsole.PrintLine("RefreshItemListIfDirty error. " + ex.Message + "\n" + ex.StackTrace);
			return false;
		}
	}

	public override KodiMediaPlayerNS.Menus.Data.KodiMenuContext CloneContext()
	{
		var context = base.CloneContext();
		// ChannelMenu.Load treats a non-zero LiveTvChannelGroupID as the group to list.
		context.LiveTvChannelGroupID = GetSelectedItem().ID;

		return context;
	}
}
