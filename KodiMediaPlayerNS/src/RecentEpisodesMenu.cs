/*
 * A menu listing recently added TV episodes, newest first, which reuses the season-episode menu's
 * play, queue and popup handling. The constructor fixes the title, the menu ID and a date-added
 * descending sort. Load asks the video library for recent episodes, builds one item per episode
 * and sets a subtitle with the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;
using KodiSimplSharp;
using KodiSimplSharp.List;
using KodiSimplSharp.List.Fields;
using KodiSimplSharp.Methods;
using KodiSimplSharp.Video.Details;
using Newtonsoft.Json.Linq;

internal sealed class RecentEpisodesMenu : SeasonEpisodesMenu
{
	public RecentEpisodesMenu()
	{
		this.SetContext(new KodiMenuContext());
		this.SetTitleProvider(() => this.ResourceManager.Translate("Recently added episodes"));
		this.SetSubtitle("");
		this.SetMenuID(KodiMenuIDs.TV_EPISODES_RECENT_MENU);
		this.SetPlayAllEnabled(true);
		this.SetSort(new Sort(true, Sort.methodEnum.dateadded, Sort.orderEnum.descending));
	}

	public override bool Load()
	{
		try
		{
			var result = this.GetClient().VideoLibrary.GetRecentlyAddedEpisodes(SeasonEpisodesMenu.GetEpisodeFields(), this.GetSort());	
			Episode[] episodes = result.episodes;
			
			this.SetItems(new List<KodiMenuItem>());
			foreach (Episode e in episodes)
			{
				// The recent-episodes query takes no filter, so the unwatched-only option is
				// applied here by skipping any episode whose play count is above zero.
				if (this.GetContext().UnWatched == true && e.playcount > 0)
					continue;
				
				var item = new KodiMenuItem();
				item.ID = e.episodeid;
				
				// Show title and episode label are joined with font markup, the title in a light
				// colour and the label in grey at size 12.
				item.Label = "<font color='#fefefe'>"+e.showtitle +" - </font><font color='#bfbfbf' size='12'>"+ e.label + "</font>";
				item.SecondaryLabel = e.dateadded;
				
				item.watched = e.playcount > 0;
				item.resumePoint = e.resume.position;
				this.GetItems().Add(item);
			}
			
			this.SetSubtitle(string.Format(this.ResourceManager.Translate("Found {0:d} items"), this.GetItems().Count));
			if (this.GetItems().Count == 1)
				this.SetSubtitle(this.GetSubtitle().Replace("items", "item"));

			return true;
		}
		catch (Exception ex)
		{
			// Any failure is printed to the console and reported as false instead of being thrown.
			Crestron.SimplSharp.CrestronConsole.PrintLine("RefreshItemListIfDirty error. " + ex.Message + "\n" + ex.StackTrace);
			return false;
		}
	}
	
}
