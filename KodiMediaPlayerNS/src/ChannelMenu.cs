/*
 * Lists Kodi's PVR TV channels and opens a chosen channel directly in the player. Load fetches
 * either the group named in the context or, for group ID 0, all TV channels. Each channel becomes
 * a row with its decoded icon. The raw thumbnail strings are kept in ChannelThumbnails in the same
 * order as the rows.
 */
using Crestron.SimplSharp;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;
using System.Collections.Generic;
using KodiSimplSharp.Player;
using KodiSimplSharp.Methods;
using KodiSimplSharp.Video;
using System;
using KodiSimplSharp.PVR.Fields;
using KodiSimplSharp.PVR.Details;
using KodiSimplSharp.PVR;
using KodiSimplSharp.List;

internal sealed class ChannelMenu : KodiMenuBase
{
	/// <summary>
	/// Entry i holds the raw thumbnail of GetItems()[i]. The list is rebuilt together with the
	/// items on every query.
	/// </summary>
	protected IList<string> ChannelThumbnails = new List<string>();

	public ChannelMenu()
	{
		this.SetContext(new KodiMediaPlayerNS.Menus.Data.KodiMenuContext());
		this.SetTitleProvider(() => ResourceManager.Translate("TV"));

		this.SetSubtitle("");
		this.SetMenuID(KodiMenuIDs.CHANNEL_MENU);

		this.SetSort(new Sort(true, Sort.methodEnum.label, Sort.orderEnum.ascending));
	}

	public override bool Load()
	{
		if (GetItems() != null && GetItems().Count > 0)
		{
			if (!IsReady())
			{
				return true;
			}
		}

		KodiSimplSharp.Methods.PVR.GetChannelsResponse libResponse = null;
		// Group ID 0 means no group was chosen, for example when the menu is opened from Home, so
		// "alltv" is requested instead.
		if (GetContext().LiveTvChannelGroupID != 0)
		{
			libResponse = GetClient().PVR.GetChannels(GetContext().LiveTvChannelGroupID, get_channel_fields());
		}
		else
		{
			libResponse = GetClient().PVR.GetChannels("alltv", get_channel_fields());
		}

		// A null response throws instead of returning false, and the previous items stay in place.
		if (libResponse == null || libResponse.channels == null)
			throw new NullReferenceException("Channel list is empty. Have you scanned for channels?");

		var channels = libResponse.channels;

		this.SetItems(new System.Collections.Generic.List<KodiMenuItem>());
		ChannelThumbnails = new List<string>();
		KodiMenuItem menuItemToAdd;
		foreach (var channel in channels)
		{
			menuItemToAdd = new KodiMenuItem();
			menuItemToAdd.ID = channel.channelid;
			menuItemToAdd.Label = channel.label;
			menuItemToAdd.icon = ThumbnailGenerator.DecodeThumbnailUri(channel.thumbnail);
			ChannelThumbnails.Add(channel.thumbnail);
			GetItems().Add(menuItemToAdd);
		}

		this.SetReady(false);
		return true;
	}

	public override bool Play(int id)
	{
		try
		{
			// id is a row index, not a channel id. An index out of range is caught below and
			// reported as false.
			var item = GetItems()[id];

			int channelId = item.ID;

			// The video, audio and picture playlists are all cleared before the channel is opened
			// by its channelid.
			this.ClearPlaylist(KodiPlayerType.Video);
			this.ClearPlaylist(KodiPlayerType.Audio);
			this.ClearPlaylist(KodiPlayerType.Picture);
			var optItem = new { channelid = channelId };
			GetClient().Player.Open(optItem);
		}
		catch (Exception ex)
		{
			CrestronConsole.PrintLine("KodiChannelMenu.Play error. " + ex.Message + "\n" + ex.StackTrace);
			return false;
		}

		return true;
	}

	/// <summary>
	/// A group's channels are titled by the group; from Home the title is "TV" again.
	/// </summary>
	public override void InheritFrom(KodiMenuBase menu)
	{
		// Any other source menu puts back the plain translated "TV" title provider.
		if (menu is ChannelGroupMenu)
			this.SetTitle(ResourceManager.Translate("TV") + " - " +  menu.GetSelectedItem().Label);
		else
			this.SetTitleProvider(() => ResourceManager.Translate("TV"));
	}

	private static KodiSimplSharp.PVR.Fields.Channel get_channel_fields()
	{
		// Only the thumbnail is requested, which fills both the icon and ChannelThumbnails.
		return new KodiSimplSharp.PVR.Fields.Channel { KodiSimplSharp.PVR.Fields.ChannelItem.THUMBNAIL };
	}
}
