/*
 * Lists the episodes of one TV season and plays, queues, favourites or marks them through the Kodi
 * client. Load builds a library filter from the menu context, fetches episodes with a fixed field
 * set and sort, and turns each one into a menu item. The popups built by BuildOptions and
 * CreateStatus report their chosen entry, counted from 1, to OnListItemAction and OnResumeAction
 * together with the item index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;
using KodiSimplSharp;
using KodiSimplSharp.List;
using KodiSimplSharp.List.Fields;
using KodiSimplSharp.Video.Details;
using Newtonsoft.Json.Linq;

internal class SeasonEpisodesMenu : KodiMenuBase
{
	
	public SeasonEpisodesMenu()
	{
		this.SetContext(new KodiMenuContext());
		this.SetTitle("");
		this.SetSubtitle("");
		this.SetMenuID(KodiMenuIDs.TV_EPISODE_MENU);
		this.SetPlayAllEnabled(true);
		this.SetSort(new Sort(true, Sort.methodEnum.episode, Sort.orderEnum.ascending));
	}

	public override bool Load()
	{
		try
		{
			this.SetExtraData(this.BuildFilter());
			var result = this.GetClient().VideoLibrary.GetEpisodes(this.GetContext().TvShowID, this.GetContext().TvSeasonID, SeasonEpisodesMenu.GetEpisodeFields(), this.GetLimits(), this.GetSort(), this.GetExtraData());	
			Episode[] episodes = result.episodes;
			
			this.SetItems(new List<KodiMenuItem>());
			if (this.GetItems() != null && this.GetItems().Count != 0 && !this.IsReady())
				return false;

			foreach (Episode e in episodes)
			{
				var item = new KodiMenuItem();
				item.ID = e.episodeid;
				item.Label = e.label;
				
				item.watched = e.playcount > 0;
				item.resumePoint = e.resume.position;
				
				// The episode artwork thumbnail is preferred, and the plain thumbnail is used only
				// when art is missing or its episode thumbnail is empty. With neither, the icon
				// stays unset.
				if(e.art != null && !string.IsNullOrEmpty(e.art.episodethumb))
					item.icon = this.ThumbnailGenerator.DecodeThumbnailUri(e.art.episodethumb);
				else if(!string.IsNullOrEmpty(e.thumbnail))
					item.icon = this.ThumbnailGenerator.DecodeThumbnailUri(e.thumbnail);
				
				this.GetItems().Add(item);
			}
			
			// With exactly one item, "items" in the translated text becomes "item", so "Found 1
			// items" turns into "Found 1 item".
			this.SetSubtitle(string.Format(this.ResourceManager.Translate("Found {0:d} items"), this.GetItems().Count));
			if (this.GetItems().Count == 1)
				this.SetSubtitle(this.GetSubtitle().Replace("items", "item"));

			return true;
		}
		catch (Exception ex)
		{
			Crestron.SimplSharp.CrestronConsole.PrintLine("RefreshItemListIfDirty error. " + ex.Message + "\n" + ex.StackTrace);
			return false;
		}
	}
	
	public override bool PlayFirst()
	{
		// Play-all runs only when the context options include "PlayAll", and it then plays every
		// item from index 0.
		if(this.GetContextOptions().Contains("PlayAll"))
			return this.PlayThis( 0 , this.GetItems().Count );
		return false;
	}
	
	
	public override bool SelectItem(int index)
	{
		// Plays from the chosen item to the end of the list, so index 3 of 10 queues items 3 to 9.
		return this.PlayThis( index , this.GetItems().Count );
	}

	public override MenuStatusMsg BuildOptions()
	{
		this.SetPopUpType(KodiMenuIDs.PopUPType.ListItem);
		
		// The fourth entry's wording follows the item's watched flag, and the entry order must
		// match the numbers tested in OnListItemAction.
		MenuStatusMsg s = new MenuStatusMsg() { text = this.GetItems()[this.GetStartOffset()].Label, timeoutSec = 0, userInputRequired="confirmation", initialUserInput="", show=true, textForItems = new string[] {
				this.ResourceManager.Translate("Play from here"),
				this.ResourceManager.Translate("Queue item"),
				this.ResourceManager.Translate("Add to favourites"),
				"Mark as " +(this.GetItems()[this.GetStartOffset()].watched==false ? "watched" : "unwatched"),
			}, localExit=false};

		return s;
	}
	
	public override MenuStatusMsg CreateStatus()
	{
		this.SetPopUpType(KodiMenuIDs.PopUPType.Resume);
		
		MenuStatusMsg s = new MenuStatusMsg() { text = this.GetItems()[this.GetStartOffset()].Label, timeoutSec = 0, userInputRequired="confirmation", initialUserInput="", show=true, localExit=false};
		s.textForItems = new string[2];
		
		// Resume seconds are shown as hours, minutes and seconds, so 3725 becomes 01h:02m:05s,
		// while whole days are dropped because only Hours is used.
		TimeSpan t = TimeSpan.FromSeconds(this.GetItems()[this.GetStartOffset()].resumePoint);
		string time = string.Format("{0:D2}h:{1:D2}m:{2:D2}s", t.Hours, t.Minutes, t.Seconds);
		s.textForItems[0] = string.Format(this.ResourceManager.Translate("Resume from {0:s}"), time);
		s.textForItems[1] = "Start from beginning";
		
		return s;
	}
	
	/// <summary>
	/// Toggles the watched state: an unwatched item gets play count 1 and the current local time as
	/// last played, and a watched item gets 0 and no date.
	/// </summary>
	private void MarkWatched(int index)
	{
		int playcount = 0;
		string lastDate=null;
		if( this.GetItems()[ index ].watched==false )
		{
			playcount=1;
				lastDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}
		this.GetClient().VideoLibrary.SetEpisodeDetails(this.GetItems()[index].ID , playcount , lastDate);

	}
	
	protected override void OnListItemAction(int popUpItem, int index)
	{
		if(popUpItem == 1)
			this.SelectItem( index );
		else if(popUpItem == 2)
			this.Queue( index );
		else if(popUpItem == 3)//Add as favourite
		{
			var e = this.GetClient().VideoLibrary.GetEpisodeDetails(this.GetItems()[index].ID , new string[] { "file", "thumbnail" }).episodedetails;
			this.GetClient().Favourites.AddMediaFavourite(e.label, e.file , e.thumbnail);
		}
		else if(popUpItem == 4 )//Mark as watched/unwatched
		{
			this.MarkWatched( index );
		}
		
	}
	
	protected override void OnResumeAction(int popUpItem, int index)
	{
		switch (popUpItem)
		{
			// Entry 1 reopens only this episode with resume set, and entry 2 starts it from the
			// beginning through Play.
			case 1:
				var o = new KodiSimplSharp.Methods.Player.OptionsType();
				o.resume = true;
				
				var ep = this.GetItems()[index];
				KodiSimplSharp.Playlist.EpisodeItem item = new KodiSimplSharp.Playlist.EpisodeItem( ep.ID );
				
				this.GetClient().Player.Open(item, o);
				
				break;
			case 2:
				this.Play(index);
				break;
			default:
				break;
		}
	}
	
	private void Queue(int item)
	{
		KodiMenuItem m = this.GetItems()[item];
		// With video already playing the episode is appended to the video playlist; otherwise it
		// is played on its own, which clears the playlists first.
		if(this.IsPlayerActive(KodiPlayerType.Video))
		{
			var o = new KodiSimplSharp.Playlist.EpisodeItem( m.ID );
			this.GetClient().Playlist.Add((int)KodiPlayerType.Video, o);
		}
		else
			this.Play(item);
		
	}

	/// <summary>
	/// Plays exactly one item by passing an end one past the index.
	/// </summary>
	public override bool Play(int index)
	{
		return this.PlayThis( index , index + 1 );
	}
	
	private bool PlayThis(int start, int end)
	{
		this.ClearPlaylist(KodiPlayerType.Video);
		this.ClearPlaylist(KodiPlayerType.Audio);
		this.ClearPlaylist(KodiPlayerType.Picture);
		
		// Items from start to end-1 are added in order, and with the unwatched-only option any
		// watched item is skipped before playback opens at playlist position 0.
		for (int i = start; i < end; i++)
		{
			KodiMenuItem m = this.GetItems()[i];
			if (this.GetContext().UnWatched && m.watched)
				continue;
			
			var o = new KodiSimplSharp.Playlist.EpisodeItem( m.ID );
			this.GetClient().Playlist.Add((int)KodiPlayerType.Video, o);
		}
		
		this.GetClient().Player.Open(new { playlistid = (int)KodiPlayerType.Video, position = 0 });
		return true;
	}

	protected static KodiSimplSharp.Video.Fields.Episode GetEpisodeFields()
	{
		KodiSimplSharp.Video.Fields.Episode fields = new KodiSimplSharp.Video.Fields.Episode();
		
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.thumbnail );
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.showtitle );
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.runtime);
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.episode);
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.playcount);
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.firstaired);
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.season);
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.dateadded);
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.resume);
		fields.Add( KodiSimplSharp.Video.Fields.EpisodeItem.art);
		
		return fields;
	}
	
	/// <summary>
	/// Returns null with no conditions, the single condition object with one, or an "and" wrapper
	/// with both. For example, unwatched plus a title search gives {and:[playcount is 0, title
	/// contains text]}.
	/// </summary>
	protected object BuildFilter()
	{
		List<object> filters = new List<object>();
		if(this.GetContext().UnWatched)
			filters.Add(new { field = "playcount" , @operator = "is", value = "0" });
		
		if(!string.IsNullOrEmpty(this.GetContext().Contains))
			filters.Add(new { field = "title" , @operator = "contains", value = this.GetContext().Contains });
		
		if(filters.Count == 1)
		    return filters[0];
		
		if(filters.Count >= 2)
		{
			// { and => [] }
			var f = filters.ToArray();
			return new { and = f };
		}		
		
		return null;
	}
	
	public override void InheritFrom( KodiMenuBase parent)
	{
		// The title becomes the parent's title and the selected item's label joined by a slash, so
		// "Shows" and "Season 1" give "Shows/Season 1".
		this.SetTitle(parent.GetTitle() + "/" + parent.GetSelectedItem().Label);
	}

}
