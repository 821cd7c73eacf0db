/*
 * A menu item that also records the favourite's kind, the window it opens and that window's
 * parameter, all as plain settable properties added to the base item.
 */
using System;
using KodiSimplSharp;

namespace KodiMediaPlayerNS
{
	public class KodiFavouriteMenuItem : KodiMenuItem
	{

		private Favourite.Type type;
		private string window;
		private string windowParameter;		
		public Favourite.Type Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}
		public string Window
		{
			get
			{
				return this.window;
			}
			set
			{
				this.window = value;
			}
		}
		public string WindowParameter
		{
			get
			{
				return this.windowParameter;
			}
			set
			{
				this.windowParameter = value;
			}
		}

	}
}
