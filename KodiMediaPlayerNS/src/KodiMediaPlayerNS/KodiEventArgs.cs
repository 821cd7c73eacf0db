/*
 * Event argument types that each carry one value, either the numeric ID of the menu now shown or
 * an error message, set in the constructor and writable afterwards.
 */
using System;

namespace KodiMediaPlayerNS
{
	public class KodiCurrentMenuEventArgs : EventArgs
	{
		private int currentMenu;
		public KodiCurrentMenuEventArgs(int currentMenuID)
		{
			this.CurrentMenuID = currentMenuID;
		}
		public int CurrentMenuID
		{
			get
			{
				return currentMenu;
			}
			set
			{
				this.currentMenu = value;
			}
		}
	}

	public class KodiErrorEventArgs : EventArgs
	{
		private string errorMsg;
		public KodiErrorEventArgs(string msg)
		{
			this.ErrorMessage = msg;
		}
		public string ErrorMessage
		{
			get
			{
				return this.errorMsg;
			}
			set
			{
				this.errorMsg = value;
			}
		}
	}
}
