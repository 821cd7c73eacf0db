/*
 * A movie menu listing recently added movies, newest first. Load fetches them with the movie field
 * set and the sort, throws when the reply or its movie array is null, passes the array to
 * AddMovies and then marks the menu not ready.
 */
using System;
using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Menus.Data;
using KodiSimplSharp;
using KodiSimplSharp.List;
using KodiSimplSharp.List.Fields;
using Newtonsoft.Json.Linq;

internal sealed class RecentMoviesMenu : MovieMenu
{
	public RecentMoviesMenu()
	{
		this.SetContext(new KodiMenuContext());
		this.SetTitleProvider(() => this.ResourceManager.Translate("Recently added movies"));
		this.SetSubtitle("");
		this.SetMenuID(KodiMenuIDs.MOVIE_RECENT_MENU);
		this.SetAdvancedEnabled(true);
		this.SetSort(new Sort(true, Sort.methodEnum.dateadded, Sort.orderEnum.descending));
	}

	public override bool Load()
	{
		var result = this.GetClient().VideoLibrary.GetRecentlyAddedMovies(MovieMenu.GetMovieFields(), this.GetSort());	
		if (result == null || result.movies == null)
			throw new NullReferenceException("Recent Movie list is empty. Is Kodi's movie library empty?");
		
		this.AddMovies(result.movies);
		
		this.SetReady(false);
		return true;
	}
	
}
