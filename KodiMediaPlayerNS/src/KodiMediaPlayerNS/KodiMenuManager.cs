/*
 * Exposes Kodi library browsing to a Crestron CRPC client as a stack of menus. Each screen is a
 * KodiMenuBase registered by ID in menu_holder, and menu_stack holds the IDs along the path, with
 * the current menu on top. Select, Back, Reset and the direct jumps move along that stack. They
 * copy the reached menu's title, subtitle, item count and level into envHash, which
 * TriggerStateChangedEvent hands to StateChanged subscribers and then empties. GetData pages the
 * current menu's items out in 1-based windows of at most 20, and Find either returns a match index
 * or opens a search menu after a delay. Initialize must run before any navigation call, because it
 * builds menu_holder and seeds the stack with the home menu.
 */
using System.Collections.Generic;
using Crestron.CRPC;
using Crestron.CRPC.Common;
using Crestron.CRPC.MediaPlayer;
using Crestron.SimplSharp;
using KodiSimplSharp.Methods;
using System;
using KodiMediaPlayerNS.Menus.Lobjects;
using KodiMediaPlayerNS.Menus.Data;
using KodiMediaPlayerNS.Languages;
using KodiMediaPlayerNS.Settings;

namespace KodiMediaPlayerNS
{
	[CrpcObject("5D6EDCCB-DE76-4CB1-8FC4-650320398530")]
	public partial class KodiMenuManager : IMenu
	{
	
		/// <summary>
		/// Owning player, set by Initialize. It supplies the client, settings, thumbnail generator
		/// and slideshow state used throughout.
		/// </summary>
		private KodiMediaPlayer ParentClass;
		/// <summary>
		/// Shared by every instance to number Name. Guarded by nameCounterLock.
		/// </summary>
		private static int BaseObjectCounter=1;
		/// <summary>
		/// Pending state changes keyed by CRPC member name. Setters write here under stateHashLock,
		/// and TriggerStateChangedEvent sends and empties it.
		/// </summary>
		private Dictionary<string, object> envHash = new Dictionary<string, object>();
		readonly private static XLockObject nameCounterLock = new XLockObject();
		readonly private XLockObject stateHashLock = new XLockObject();
		readonly private XLockObject actionHashLock = new XLockObject();
		private string _Title;
		private string _Subtitle;
        private int _ItemCnt;
		private int _Level;
		/// <summary>
		/// IDs of the menus from home to the current one. Peek gives the current menu in most
		/// methods, so the stack must not be empty once Initialize has run.
		/// </summary>
		private Stack<int> menu_stack = new Stack<int>();
		/// <summary>
		/// Label and title pairs, pushed in ActionSelectMenu and popped in Back.
		/// </summary>
		private KodiLabelStack labelStack = new KodiLabelStack();
		private IResourceManager rm = ResourceProvider.Instance();
		/// <summary>
		/// One menu instance per KodiMenuIDs value, reused on every visit, so a menu keeps its
		/// context between visits. Null until Initialize.
		/// </summary>
		private Dictionary<int, KodiMenuBase> menu_holder;
		public readonly string Name;
		/// <summary>
		/// Last query passed to FilterMenu. It is applied to the search menu whenever
		/// ActionSelectMenu opens it.
		/// </summary>
		private string filter = "";
        private MediaPlayerCrpcEventHandler<MenuUpdateEventArgs> ListChangedEvent = null;
		private MediaPlayerCrpcEventHandler<MenuClearEventArgs> ClearChangedEvent = null;
		private MediaPlayerCrpcEventHandler<MenuBusyEventArgs> BusyChangedEvent = null;
		private MediaPlayerCrpcEventHandler<MenuStateChangedEventArgs> StateChangedEvent = null;
		private MediaPlayerCrpcEventHandler<MenuStatusMsgEventArgs> StatusMsgMenuChangedEvent = null;
		/// <summary>
		/// Starts with the empty static MenuChangedEventHandler attached.
		/// </summary>
		private EventHandler<KodiCurrentMenuEventArgs> _MenuChanged = MenuChangedEventHandler;

        [CrpcMember("Version")]
        public int Version { get; set; }

        [CrpcMember("Language")]
        public string Language { get; set; }

        [CrpcMember("Instance")]
        public int Instance { get; set; }

        [CrpcMember("Title")]
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
                // Locked because TriggerStateChangedEvent reads and clears the same dictionary
                // while holding this lock.
                using (new XLock(stateHashLock))
                {
                    envHash["Title"] = _Title;
                }
            }
        }

        [CrpcMember("Subtitle")]
        public string Subtitle
        {
            get
            {
                return _Subtitle;
            }
            set
            {
                _Subtitle = value;
                using (new XLock(stateHashLock))
                {
                    envHash["Subtitle"] = _Subtitle;
                }
            }
        }

        private ushort _HomeMenuID;
        /// <summary>
        /// 1 - Videos
        /// 20 - Video -> Music -> Pictures
        /// 21 - Music -> Video -> Pictures
        /// </summary>

        public ushort HomeMenuID
        {
            get
            {
                // Before any set, the field is zero, so the getter logs and stores HOME_MENU. The
                // setter never stores zero, so after a set this branch is skipped.
                if (_HomeMenuID == 0)
                {
                    CrestronConsole.PrintLine("HomeMenuID not set");
                    _HomeMenuID = KodiMenuIDs.HOME_MENU;
                }

                return _HomeMenuID;
            }
            set
            {
                // Example: setting 2 stores MUSIC_MENU, while setting 0 or 7 stores HOME_MENU.
                switch (value)
                {
                    case 1:
                        _HomeMenuID = KodiMenuIDs.MOVIE_TITLE_MENU;
                        break;
                    case 2: // go to 21 - Music -> Video -> Pictures. Music is default player when 2 is selected.
                        _HomeMenuID = KodiMenuIDs.MUSIC_MENU;
                        break;
                    case 0: //fall through to case 20 for default Home Menu (20)
                    default: // go to 20 - Video -> Music -> Pictures
                        _HomeMenuID = KodiMenuIDs.HOME_MENU;
                        break;
                }
            }
        }

		[CrpcMember("ItemCnt")]
		public int ItemCnt
        {
            get { return _ItemCnt; }
            set
            {
                _ItemCnt = value;
                using (new XLock(stateHashLock))
                {
                    envHash["ItemCnt"] = _ItemCnt;
                }
            }
        }

		/// <summary>
		/// Depth marker kept in step with menu_stack. Initialize sets it to 0, Reset to 1,
		/// ActionSelectMenu adds one and Back subtracts one.
		/// </summary>
		[CrpcMember("Level")]
		public int Level
        {
            get { return _Level; }
            set
            {
                _Level = value;
                using (new XLock(stateHashLock))
                {
                    envHash["Level"] = _Level;
                }
            }
        }

		[CrpcMember("Sorted")]
		public string Sorted { get; set; }

		/// <summary>
		/// Set to 20 in the constructor, the same cap GetData applies to count.
		/// </summary>
		[CrpcMember("MaxReqItems")]
		public int MaxReqItems { get; set; }

		[CrpcMember("ListSpecificFunctions")]
		public string[] ListSpecificFunctions { get; set; }

		/// <summary>
		/// Chooses how Find matches: "start" uses prefix matching with trimming, and "substring"
		/// uses containment. Any other value leaves the index at 0, so Find returns item 1.
		/// </summary>
		[CrpcMember("FindDesired")]
		public string FindDesired { get; set; }

		[CrpcMember("FindSupported")]
		public string[] FindSupported { get; set; }

		[CrpcMember("FindAvailable")]
		public bool FindAvailable { get; set; }

		[CrpcMember("ActionsAvailable")]
		public string[] ActionsAvailable { get; set; }

		[CrpcMember("ActionsSupported")]
		public string[] ActionsSupported { get; set; }

		[CrpcMember("IsMenuAvailable")]
		public bool IsMenuAvailable { get; set; }

		[CrpcMember("Busy")]
		public MenuBusy Busy { get; set; }

		[CrpcMember("TransactionId")]
		public int TransactionId { get; set; }

		[CrpcMember("StatusMsgMenu")]
		public MenuStatusMsg StatusMsgMenu { get; set; }

		[CrpcMember("EditMode")]
		public bool EditMode { get; set; }

		[CrpcMember("ListItemIcons")]
		public bool ListItemIcons { get; set; }

		/// <summary>
		/// These events keep their handlers in private delegates. The Trigger methods invoke them
		/// only when they are non-null.
		/// </summary>
		[CrpcMember("ListChanged")]
        public event MediaPlayerCrpcEventHandler<MenuUpdateEventArgs> ListChanged
        {
            add { ListChangedEvent += value; }
            remove { ListChangedEvent -= value; }
        }

		[CrpcMember("ClearChanged")]
		public event MediaPlayerCrpcEventHandler<MenuClearEventArgs> ClearChanged
        {
            add { ClearChangedEvent += value; }
            remove { ClearChangedEvent -= value; }
        }

		[CrpcMember("BusyChanged")]
		public event MediaPlayerCrpcEventHandler<MenuBusyEventArgs> BusyChanged
        {
            add { BusyChangedEvent += value; }
            remove { BusyChangedEvent -= value; }
        }

		[CrpcMember("StateChanged")]
		public event MediaPlayerCrpcEventHandler<MenuStateChangedEventArgs> StateChanged
        {
            add { StateChangedEvent += value; }
            remove { StateChangedEvent -= value; }
        }

		[CrpcMember("StatusMsgMenuChanged")]
		public event MediaPlayerCrpcEventHandler<MenuStatusMsgEventArgs> StatusMsgMenuChanged
        {   
            add { StatusMsgMenuChangedEvent += value; }
            remove { StatusMsgMenuChangedEvent -= value; }
        }

		public event EventHandler<KodiCurrentMenuEventArgs> MenuChanged
        {
            add { _MenuChanged += value; }
            remove { _MenuChanged -= value; }
        }

		/// <summary>
		/// ActionSelectMenu raises this with the target ID once the ID is found in menu_holder. The
		/// handler is copied to a local so that a removal between the check and the call cannot
		/// make it null.
		/// </summary>
		protected virtual void OnMenuChanged(KodiCurrentMenuEventArgs e)
        {
            EventHandler<KodiCurrentMenuEventArgs> handler = this._MenuChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

		private static void MenuChangedEventHandler(object sender, KodiCurrentMenuEventArgs e)
        {

        }

        /// <summary>
        /// Sets defaults only. The menus and the navigation stack are built later by Initialize.
        /// </summary>
        public KodiMenuManager()
        {
            using (new XLock(nameCounterLock))
            {
                // Names start at 01. The counter is static and shared by all instances, hence the
                // static lock.
                if(BaseObjectCounter==0)
                    BaseObjectCounter++;
                Name = string.Format("KodiMediaMenu-{0:00}", BaseObjectCounter++);
            }
			MaxReqItems = 20;
            // Replaced by a one-element array in Initialize.
            FindSupported = new string[3];
            FindSupported[0] = "start";
            FindAvailable = true;
            // Busy starts off, so a first TriggerBusyEvent with false is ignored.
            Busy = new MenuBusy();
            Busy.on = false;
            Busy.timeoutSec = 0;
        }

		/// <summary>
		/// Builds every menu and seeds the stack with the home menu. enabledHomeItems is passed on
		/// to HomeMenu. Navigation methods index menu_holder and peek menu_stack, so they need this
		/// to have run.
		/// </summary>
		public void Initialize(KodiMediaPlayer mediaPlayer, ushort enabledHomeItems)
        {
            ParentClass = mediaPlayer;
			Level = 0;
            menu_stack.Push(HomeMenuID);
            menu_holder = new Dictionary<int, KodiMenuBase>();
			// Dictionary.Add throws on a repeated key, so every KodiMenuIDs value used below must
			// be distinct.
			menu_holder.Add(KodiMenuIDs.HOME_MENU, new HomeMenu(enabledHomeItems));
            menu_holder.Add(KodiMenuIDs.MUSIC_MENU, new MusicMenu());
            menu_holder.Add(KodiMenuIDs.MOVIE_TITLE_MENU, new MovieMenu());
			menu_holder.Add(KodiMenuIDs.MUSIC_ARTIST_MENU, new ArtistMenu());
			menu_holder.Add(KodiMenuIDs.MUSIC_ALBUM_MENU, new AlbumMenu(ParentClass.Settings.RepeatPlaylist));
            menu_holder.Add(KodiMenuIDs.MUSIC_GENRE_MENU, new GenreMenu());
            menu_holder.Add(KodiMenuIDs.MUSIC_ARTIST_ALBUM_MENU, new ArtistAlbumMenu(ParentClass.Settings.RepeatPlaylist));
            menu_holder.Add(KodiMenuIDs.MUSIC_GENRE_ALBUM_MENU, new AlbumsMenu(ParentClass.Settings.RepeatPlaylist)); 
            menu_holder.Add(KodiMenuIDs.MUSIC_SONG_MENU, new SongMenu(ParentClass.Settings.RepeatPlaylist));
			menu_holder.Add(KodiMenuIDs.TV_SHOW_MENU, new TvShowMenu());
			menu_holder.Add(KodiMenuIDs.TV_SEASON_MENU, new KodiTvShowSeasonsMenu());
			menu_holder.Add(KodiMenuIDs.TV_EPISODE_MENU, new SeasonEpisodesMenu());
			menu_holder.Add(KodiMenuIDs.CHANNEL_MENU, new  ChannelMenu());
			menu_holder.Add(KodiMenuIDs.CHANNEL_GROUPS_MENU, new ChannelGroupMenu());
            menu_holder.Add(KodiMenuIDs.PICTURE_MENU, new PictureMenu());
            menu_holder.Add(KodiMenuIDs.FILES_MENU, new KodiFilesMenu(ParentClass.Settings.JustPlayOneFile, ParentClass.Settings.RepeatPlaylist));
			menu_holder.Add(KodiMenuIDs.VIDEOS_MENU, new MainVideoMenu());
            menu_holder.Add(KodiMenuIDs.MOVIE_RECENT_MENU, new RecentMoviesMenu());
            menu_holder.Add(KodiMenuIDs.TV_EPISODES_RECENT_MENU, new RecentEpisodesMenu());
            menu_holder.Add(KodiMenuIDs.ADDON_MENU, new AddonMenu());
            menu_holder.Add(KodiMenuIDs.ADDON_ITEMS_MENU, new AddonItemsMenu());
            menu_holder.Add(KodiMenuIDs.PLAYLISTS_MENU, new PlaylistMenu());
            menu_holder.Add(KodiMenuIDs.ADDON_SPOTIFY_MENU, new KodiSpotifySearchMenu());
            // Changes reported by the Spotify search menu itself are forwarded as a ListChanged
            // for its whole list.
            menu_holder[KodiMenuIDs.ADDON_SPOTIFY_MENU].AddChangedHandler(new EventHandler<EventArgs>(this.SetupMenu_NotifyUpdate));
            menu_holder.Add(KodiMenuIDs.FAVORITES_MENU, new FavouritesMenu());
            menu_holder.Add(KodiMenuIDs.SEARCH_MENU, new SearchMenu());
            menu_holder.Add(KodiMenuIDs.SEARCH_MOVIE_RESULTS_MENU, new KodiMusicVideoGenreSearchMenu());
            menu_holder.Add(KodiMenuIDs.ADDON_EXODUS_MENU, new ExodusAddonMenu());
            // Every menu gets the player's client and thumbnail generator, and starts with null
            // extra data and null limits.
            foreach (KeyValuePair<int, KodiMenuBase> pair in menu_holder)
            {
                pair.Value.SetClient(ParentClass.Client);
                pair.Value.ThumbnailGenerator = ParentClass.ThumbnailGenerator;
				pair.Value.SetExtraData(null);
				pair.Value.SetLimits(null);
			}
            FindSupported = new string[] { "start" };
            FindDesired = "start";
            // Publishes the home menu's attributes. If no StateChanged subscriber is attached yet,
            // envHash keeps them until the next event.
            SetMenuAttributes(menu_holder[HomeMenuID]);
            TriggerStateChangedEvent();

			// Subscribed last, because the handler reads menu_stack and menu_holder.
			ParentClass.CultureChanged += ParentClass_CultureChanged;
           
        }

		private void ParentClass_CultureChanged(object sender, EventArgs e)
		{
			// Asks the client to reread the current menu from item 1 through its full count, so
			// its labels are fetched again after the culture changes.
			int menuID = menu_stack.Peek();
			KodiMenuBase menu = menu_holder[menuID];
			if (menu != null)
				TriggerUpdateEvent(1, menu.GetItems().Count);
		}

		public void SetListSpecificFunctions(string[] functions)
        {
            ListSpecificFunctions = functions;
            using (new XLock(stateHashLock))
            {
                envHash["ListSpecificFunctions"] = ListSpecificFunctions;
            }
        }

		public void TriggerStateChangedEvent()
        {

            // The dictionary is sent and cleared only when a subscriber exists. Otherwise changes
            // accumulate until one attaches. The lock is held while handlers run.
            using (new XLock(stateHashLock))
            {
                if (StateChangedEvent != null)
                {
                    MenuStateChangedEventArgs e = new MenuStateChangedEventArgs(envHash);
                    StateChangedEvent(this, e);
                    envHash.Clear();
                }
            }

        }

		/// <summary>
		/// Fires only on a real transition: true while already busy and false while already idle
		/// are both dropped. Example: when idle, (true, 60) fires and sets Busy; a second (true,
		/// 60) returns; (false, 0) fires and clears Busy. With no subscriber, Busy is not updated
		/// at all.
		/// </summary>
		public void TriggerBusyEvent(bool busy, int timeoutval)
        {
            if (BusyChangedEvent != null)
            {
                var e = new MenuBusyEventArgs(busy, timeoutval);

                if (Busy.on == busy && Busy.on == true)
                    return;

                if ((Busy.on == false) && (busy == false))
                    return;

                Busy.on = busy;
                Busy.timeoutSec = timeoutval;

                BusyChangedEvent(this, e);
            }
        }

		/// <summary>
		/// item is the 1-based first entry and count the number of entries the client should
		/// reread.
		/// </summary>
		public void TriggerUpdateEvent(int item, int count)
        {
            if (ListChangedEvent != null)
            {
                var e = new MenuUpdateEventArgs(item, count);
                ListChangedEvent(this, e);
            }
        }

		public void TriggerClearEvent()
        {
            if (ClearChangedEvent != null)
            {
                var e = new MenuClearEventArgs();
                ClearChangedEvent(this, e);
            }
        }

		public void TriggerStatusMsgMenuChangedEvent(MenuStatusMsg menuStatusMsg)
        {
            if (StatusMsgMenuChangedEvent != null)
            {
                // Copies each field of the message into the event arguments.
                var e = new MenuStatusMsgEventArgs(
                    menuStatusMsg.text,
                    menuStatusMsg.timeoutSec,
                    menuStatusMsg.userInputRequired,
                    menuStatusMsg.initialUserInput,
                    menuStatusMsg.show,
                    menuStatusMsg.textForItems,
                    menuStatusMsg.localExit);

                StatusMsgMenuChangedEvent(this, e);
            }
        }

		[CrpcMember("BackToTop")]
		public bool BackToTop()
        {
            // With the movie list as home, the stack is left as it is, and the current menu is
            // cleared and shown again. Otherwise this behaves as Reset. Returns true in both
            // cases.
            if (HomeMenuID == KodiMenuIDs.MOVIE_TITLE_MENU)
            {
                TriggerClearEvent();
                int menu = menu_stack.Peek();
                KodiMenuBase currentMenu = menu_holder[menu];
                SetCurrentMenu(currentMenu);
                SetMenuAttributes(currentMenu);
                TriggerStateChangedEvent();
            }
            else
            {
                Reset();
            }
            return true;
        }

		[CrpcMember("Reset")]
		public bool Reset()
        {
            KodiMenuBase currentMenu;
            try
            {
                if (menu_stack == null)
					this.menu_stack = new Stack<int>();
				if (menu_stack.Count > 0)
                {
                    menu_stack.Clear();
                    menu_stack.Push(HomeMenuID);
                    labelStack.Clear();
                }
                else
                    menu_stack.Push(HomeMenuID);

                Level = 1;
                currentMenu = menu_holder[menu_stack.Peek()];
                SetMenuAttributes(currentMenu);
                TriggerStateChangedEvent();
            }
            catch (Exception e)
            {
                KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: " + e);
            }
            return true;
        }

		[CrpcMember("Select")]
		public bool Select(int item)
        {
            int menuID = menu_stack.Peek();
            // The client counts from 1. Example: item 3 selects index 2.
            int realItem = item - 1;
            KodiMenuBase currentMenu = menu_holder[menuID];
            if (currentMenu.GetItems() != null)
            {
                // An item beyond the list, or a null list, does nothing and returns true.
                if (currentMenu.GetItems().Count > realItem)
                {
                    currentMenu.GetItemAt(realItem);

                    KodiMenuItem menuItem = currentMenu.GetItems()[realItem];

                    // NO_MENU marks a playable leaf. Any other ID is a submenu to open.
                    int goToMenuID = menuItem.GoToMenuID;
                    if (goToMenuID == KodiMenuIDs.NO_MENU)
                    {
						return ActionSelectItem(realItem, currentMenu);
					}
                    else
                    {
                        return ActionSelectMenu(currentMenu, goToMenuID);
                    }
                }
            }
            return true;
        }

		/// <summary>
		/// Opens goToMenuID on top of the stack. currentMenu is null for direct jumps such as
		/// Favorites and the search filter, which start the target with a fresh context and push no
		/// label. Busy is raised for 60 seconds and cleared on every exit, through the not-found
		/// return or the finally block.
		/// </summary>
		private bool ActionSelectMenu(KodiMenuBase currentMenu, int goToMenuID)
        {
			TriggerBusyEvent(true, 60);
            KodiMenuBase nextMenu = null;
            if (menu_holder.ContainsKey(goToMenuID))
            {
                nextMenu = menu_holder[goToMenuID];
				OnMenuChanged(new KodiCurrentMenuEventArgs(goToMenuID));
			}
            else
            {
                KodiUtils.SendErrorMessageToConsole(string.Format("KODI_MEDIA_PLAYER Error selecting menu: menu with ID = {0} not found.", goToMenuID));
				TriggerBusyEvent(false, 60);
				return true;
            }

            // The context from before it is replaced, for the unwatched test below.
            KodiMenuContext oldContext = nextMenu.GetContext();
            if (currentMenu != null)
            {
                // A label is pushed only when both menus are labeled. Back pops one only for menus
                // 22, 23, 24, 27, 40 and 41, so the two lists must stay matched.
                if (nextMenu is KodiLabeledMenu && currentMenu is KodiLabeledMenu)
				{

					if (currentMenu.GetContext().Label == null)
					{
						labelStack.Push("", currentMenu.GetTitle());
					}
					else
					{
						labelStack.Push(currentMenu.GetContext().Label, currentMenu.GetTitle());
					}  
				}

                // The target gets a copy of the current context, so choices made along the path
                // carry into the next menu.
                nextMenu.SetContext(currentMenu.CloneContext());
                nextMenu.InheritFrom(currentMenu);


            }
            else
            {
                nextMenu.SetContext(new KodiMenuContext());
            }

            if (nextMenu is SearchMenu)
            {
                // Example: filter abc sets Contains to abc and the subtitle to "abc", including
                // the quotes.
                nextMenu.GetContext().Contains = filter;
                nextMenu.SetSubtitle(string.Format("\"{0}\"", filter));
            }

            try
            {
                // && binds tighter than ||. The target is marked ready when it is the movie or
                // episode list and the unwatched setting differs from its old context, when it is
                // a channel or channel-group menu, or when the current menu is the search menu.
                if (((goToMenuID == KodiMenuIDs.MOVIE_TITLE_MENU) ||
                    (goToMenuID == KodiMenuIDs.TV_EPISODE_MENU)) &&
                    oldContext.UnWatched != currentMenu.GetContext().UnWatched ||
                    (nextMenu is ChannelGroupMenu ||
                    nextMenu is ChannelMenu ||
                    currentMenu is SearchMenu))
                {
                    nextMenu.SetReady(true);
                }

                // SetCurrentMenu runs before the push, so if it throws, menu_stack and Level stay
                // on the previous menu.
                SetCurrentMenu(nextMenu);

                menu_stack.Push(goToMenuID);
                Level++;
                SetMenuAttributes(nextMenu);
                TriggerStateChangedEvent();
            }
            catch (Exception e)
            {
				// Errors are reported to the player and the console, not rethrown. The method
				// still returns true.
				ParentClass.OnErrorOcurred(new KodiErrorEventArgs(e.Message));
				KodiUtils.SendErrorMessageToConsole("KODI_MEDIA_PLAYER: " + e.Message);                
            }
            finally
            {
                TriggerBusyEvent(false, 60);
            }
            return true;
        }

		/// <summary>
		/// Plays the chosen 0-based item after notifying the player of the browse context.
		/// </summary>
		private bool ActionSelectItem(int realItem, KodiMenuBase currentMenu)
        {

            ParentClass.TriggerStateChangedByBrowseContextEvent();

            switch (currentMenu.GetMenuID())
            {
                case KodiMenuIDs.TV_EPISODE_MENU:
                case KodiMenuIDs.MOVIE_RECENT_MENU:
                case KodiMenuIDs.TV_EPISODES_RECENT_MENU:
				case KodiMenuIDs.MOVIE_TITLE_MENU:
				case KodiMenuIDs.FAVORITES_MENU:
                    // For these lists, an item with a resume point gets the CreateStatus pop-up
                    // instead of starting playback at once.
                    switch (currentMenu.GetItems()[realItem].resumePoint > 0)
                    {
                        case true:
                            ActionPressAndHoldKodiMenu(realItem);
                            break;
                        case false:
                            currentMenu.Play(realItem);
                            break;
                    }
                    break;
                default:

                    // Captured before Play, so it reflects whether a slideshow was running before
                    // the music started. The picture player is then opened again at playlist
                    // position 0.
                    bool slideshowIsPlaying = ParentClass.SlideshowIsPlaying && (currentMenu is MusicMenu);
                    currentMenu.Play(realItem);

                    if (slideshowIsPlaying)
                    {
                        PlaylistPosition<int, int> playoptions = new PlaylistPosition<int, int>((int)KodiPlayerType.Picture, 0);
                        ParentClass.Client.Player.Open(playoptions);
                    }
                    break;
            }
            return true;
        }

		[CrpcMember("PressAndHold")]
		public bool PressAndHold(int item)
        {
            // Converts to 0-based. ActionPressAndHold falls back to a plain play when the menu
            // offers no options.
            int realItem = item - 1;
            return ActionPressAndHold(realItem);
        }

		[CrpcMember("Back")]
		public bool Back()
        {
            // Returns true only when a level was popped. At the root with the movie list as home,
            // it redraws through BackToTop but still returns false.
            if (menu_stack.Count > 1)
            {
                menu_stack.Pop();
                int menu = menu_stack.Peek();
                KodiMenuBase currentMenu = menu_holder[menu];

                Level--;
				// Only these menus restore their label and title from labelStack and rerun
				// SetCurrentMenu. Other menus are shown from the state they kept.
				if (menu == KodiMenuIDs.PICTURE_MENU || menu == KodiMenuIDs.ADDON_MENU ||
					menu == KodiMenuIDs.ADDON_ITEMS_MENU ||
					menu == KodiMenuIDs.FILES_MENU || menu == KodiMenuIDs.ADDON_SPOTIFY_MENU || menu == KodiMenuIDs.ADDON_EXODUS_MENU)
				{
					KodiMediaPlayerNS.Menus.Data.Tuple<string, string> iconLabelCTid = labelStack.Pop();
					currentMenu.GetContext().Label = iconLabelCTid.Item1;
					currentMenu.SetTitle(iconLabelCTid.Item2);
					SetCurrentMenu(currentMenu);
				}
                SetMenuAttributes(currentMenu);
                TriggerStateChangedEvent();
                return true;
            }
			else if (HomeMenuID == KodiMenuIDs.MOVIE_TITLE_MENU)
			{
				BackToTop();
			}
			return false;
        }

		[CrpcMember("GetData")]
		public MenuItem[] GetData(int count, int item)
		{
			List<MenuItem> returnValues = new List<MenuItem>();
			if (count > 0)
			{
				TriggerBusyEvent(true, 60);
			}

			if (count > 20)
                count = 20;
        

			int currentMenuID, counter;
			currentMenuID = this.menu_stack.Peek();
			int realItem = item - 1;
			int len = realItem + count;
			if (len > this.menu_holder[currentMenuID].GetItems().Count)
			{
				len = this.menu_holder[currentMenuID].GetItems().Count;
			}
			for (counter = realItem; counter < len; ++counter)
			{
				MenuItem menuItem = new MenuItem();
				menuItem.L1 = this.menu_holder[currentMenuID].GetItems()[counter].Label;
				if (this.menu_holder[currentMenuID].GetItems()[counter].SecondaryLabel == null)
				{
					menuItem.L2 = "";
				}

                // Recent lists show a formatted date, and movie and episode lists show the
                // secondary label. Both add a suffix, and a resume point takes precedence over
                // watched.
                switch (currentMenuID)
                {
					case KodiMenuIDs.MOVIE_RECENT_MENU:
					case KodiMenuIDs.TV_EPISODES_RECENT_MENU:
						menuItem.L2 = KodiUtils.GetPrettyDate(this.menu_holder[currentMenuID].GetItems()[counter].SecondaryLabel);
                        if (menu_holder[currentMenuID].GetItems()[counter].resumePoint > 0)
                        {
                            menuItem.L2 += " (Partial Watched)";
                        }
                        else if (menu_holder[currentMenuID].GetItems()[counter].watched)
                        {
                            menuItem.L2 += " (Watched)";
                        }
                        break;
                    case KodiMenuIDs.MOVIE_TITLE_MENU:
                    case KodiMenuIDs.TV_EPISODE_MENU:
                        menuItem.L2 = this.menu_holder[currentMenuID].GetItems()[counter].SecondaryLabel;
                        if (menu_holder[currentMenuID].GetItems()[counter].resumePoint > 0)
                        {
                            menuItem.L2 += " (Partial Watched)";
                        }
                        else if (menu_holder[currentMenuID].GetItems()[counter].watched)
                        {
                            menuItem.L2 += " (Watched)";
                        }
                        break;
                    default:
                        menuItem.L2 = this.menu_holder[currentMenuID].GetItems()[counter].SecondaryLabel;
                        break;
                }

                // Art URLs are sent only when the UseArtInMenuLists setting is on.
                if (ParentClass.Settings.UseArtInMenuLists == true)
                    menuItem.URL = this.menu_holder[currentMenuID].GetItems()[counter].icon;
                else
                    menuItem.URL = "";

                returnValues.Add(menuItem);
            }

		    if (count > 0)
		    {
				// Busy is cleared with (false, 0) through CrpcService post-processing rather than
				// directly. The busy flag is therefore cleared by that service after this method
				// has returned its data.
				CrpcService.AddPostProcessing(new Action<bool, int>(this.TriggerBusyEvent), new object[] { false, 0 });
		    }

			return returnValues.ToArray();
		    
		}

        /// <summary>
        /// Delay in milliseconds before FilterMenu runs when jump search is off.
        /// </summary>
        private const int time_constraint = 500;

		public void RefreshAllMenuItems()
        {
            // Flags every registered menu with SetReady(true).
            foreach(KodiMenuBase km in this.menu_holder.Values)
            {
                km.SetReady(true);
            }
        }

        public void RefreshMenuItems(int menuID)
        {
            // Same as above for a single menu. An ID that is not registered throws
            // KeyNotFoundException.
            KodiMenuBase cMenu = this.menu_holder[menuID];
            cMenu.SetReady(true);
        }

        [CrpcMember("Find")]
        public Dictionary<string, int> Find(string query)
        {
            // With jump search off, FilterMenu is scheduled on a CTimer after 500 ms and null is
            // returned, so the outcome is a menu change rather than an index. Otherwise the result
            // is {"item": 1-based index}, with 1 when nothing matches.
            if (KodiMediaPlayerSettingsFactory.Instance.Settings.JumpSearch == false)
            {
                CTimerCallbackFunction filterCallback = delegate
                {
                    FilterMenu(query);
                };
                new CTimer(filterCallback, time_constraint);
                return null;
            }
            string newQuery = query;
            Dictionary<string, int> hash = new Dictionary<string,int>();
            int item = 0;
            int cMenuID = this.menu_stack.Peek();
            if (FindDesired == "start")
            {
                KodiMenuItemSearch kms = new KodiMenuItemSearch(newQuery);
                item = this.menu_holder[cMenuID].GetItems().FindIndex(kms.StartsWith);
                // Trims one character at a time. Example: with "Star Wars" listed, "Starx" fails
                // and "Star" matches. The loop stops at one character, so a lone unmatched letter
                // yields -1 and item 1.
                while(item < 0 && newQuery.Length > 1)
                {
                    newQuery = newQuery.Substring(0, (newQuery.Length - 1));
                    kms = new KodiMenuItemSearch(newQuery);
                    item = this.menu_holder[cMenuID].GetItems().FindIndex(kms.StartsWith);
                }
            }
            else if (FindDesired == "substring")
            {
                // string.Contains is ordinal and case-sensitive, so "war" does not match "War".
                item = this.menu_holder[cMenuID].GetItems().FindIndex(x => x.Label.Contains(query));
            }

            if (item < 0)
            {
                hash.Add("item", 1);
            }
            else
            {
                hash.Add("item", item + 1);
            }
            return hash;
        }

		private void FilterMenu(string query)
		{
            // The query is stored even when empty, but the search menu opens only for non-empty
            // text. It opens from a null current menu, so it starts with a fresh context.
            filter = query;
            if (!string.IsNullOrEmpty(query))
            {
                ActionSelectMenu(null, KodiMenuIDs.SEARCH_MENU);
            }
		}

		[CrpcMember("Create")]
		public bool Create()
        {
            ParentClass.ShowOrHideRemoteControl();
            return true;
        }

		[CrpcMember("Search")]
		public bool Search()
        {
			return true;
        }

		[CrpcMember("Advanced")]
		public bool Advanced()
        {
            // Shows the current menu's advanced pop-up when it has one.
            SetupMenuActions();
            return true;
        }

		[CrpcMember("PlayAll")]
		public bool PlayAll()
        {
            // Starts the current menu from its first item, with the same slideshow handling as
            // ActionSelectItem.
            int menuID = menu_stack.Peek();
            KodiMenuBase currentMenu = menu_holder[menuID];
            bool slideshowIsPlaying = ParentClass.SlideshowIsPlaying && (currentMenu is MusicMenu);
            currentMenu.PlayFirst();

            if (slideshowIsPlaying)
            {
                PlaylistPosition<int, int> playoptions = new PlaylistPosition<int, int>((int)KodiPlayerType.Picture, 0);
                ParentClass.Client.Player.Open(playoptions);
            }
            return true;
        }

		[CrpcMember("Favorites")]
		public bool Favorites()
        {
            // Jumps to favorites from any depth and pushes it onto the stack with a fresh context.
            return ActionSelectMenu(null, KodiMenuIDs.FAVORITES_MENU);
            
        }

		[CrpcMember("Edit")]
		public bool Edit()
        {
			return true;
        }

		[CrpcMember("StatusMsgResponseMenu")]
		public bool StatusMsgResponseMenu(int id, string userInput, int state, bool localExit)
        {
            // Passes the user's pop-up choice to the current menu, then reruns SetCurrentMenu so
            // any change is shown. localExit is not used.
            int menuID = menu_stack.Peek();
            KodiMenuBase currentMenu = menu_holder[menuID];

            currentMenu.HandleContextAction(id, userInput, state);
            SetCurrentMenu(currentMenu);
            return true;
        }

		[CrpcMember("StatusMsgResponse")]
		public bool StatusMsgResponse(int id, string userInput, bool localExit)
        {
            return true;
        }

		[CrpcMember("QuickList")]
		public bool QuickList()
        {
			return false;
        }

		private void SetupMenu_NotifyUpdate(object sender, EventArgs e)
		{
			// Senders that are not a KodiMenuBase are ignored.
			KodiMenuBase currentMenu = sender as KodiMenuBase;
			if (currentMenu != null)
				TriggerUpdateEvent(1, currentMenu.GetItems().Count);
		}

		private void SetMenuAttributes(KodiMenuBase currentMenu)
        {
            // Each setter records its value in envHash, so callers follow this with
            // TriggerStateChangedEvent. IsMenuAvailable is set but is not added to envHash.
            Title = currentMenu.GetTitle();
            Subtitle = currentMenu.GetSubtitle();
            IsMenuAvailable = !currentMenu.IsLoaded();
            if (currentMenu.GetItems() != null)
                ItemCnt = currentMenu.GetItems().Count;
            else
                ItemCnt = 0;

            SetListSpecificFunctions(currentMenu.GetContextOptions());
        }

		private void SetupMenuActions()
        {
            int menuID = menu_stack.Peek();
            KodiMenuBase currentMenu = menu_holder[menuID];
            if (currentMenu.GetAdvancedPopUp() != null)
            {
                TriggerStatusMsgMenuChangedEvent(currentMenu.GetAdvancedPopUp());
            }
            return;
        }

		private bool ActionPressAndHold(int item)
        {
            int menuID = menu_stack.Peek();
            KodiMenuBase currentMenu = menu_holder[menuID];
            // The 0-based item is stored as the menu's start offset before BuildOptions runs, so
            // the options refer to that item.
            this.menu_holder[menuID].SetStartOffset(item);
            MenuStatusMsg returnMenu = currentMenu.BuildOptions();

            if (returnMenu != null)
            {
                TriggerStatusMsgMenuChangedEvent(returnMenu);
                return true;
            }
            else
            {
                return ActionSelectItem(item, currentMenu);
            }
        }

		private void ActionPressAndHoldKodiMenu(int item)
        {
            int menuID = menu_stack.Peek();
            KodiMenuBase currentMenu = menu_holder[menuID];
            // Stores the same offset, but asks CreateStatus for the resume pop-up. When no pop-up
            // is returned, nothing plays.
            this.menu_holder[menuID].SetStartOffset(item);
            MenuStatusMsg returnMenu = currentMenu.CreateStatus();

            if (returnMenu != null)
            {
                TriggerStatusMsgMenuChangedEvent(returnMenu);
            }
            return;
        }
    }
}
