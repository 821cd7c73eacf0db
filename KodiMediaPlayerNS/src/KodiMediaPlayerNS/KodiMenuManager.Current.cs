namespace KodiMediaPlayerNS
{
	public partial class KodiMenuManager
	{
		/// <summary>
		/// Loads the menu and sends its list to the panels: clear, then the whole list from item 1.
		/// A load that throws passes the exception on to the caller.
		/// </summary>
		private void SetCurrentMenu(KodiMenuBase menu)
		{
			menu.Load();
			menu.SetLoaded(true);
			TriggerClearEvent();
			TriggerUpdateEvent(1, menu.GetItems().Count);
		}
	}
}
