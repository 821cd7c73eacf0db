using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Crestron.CRPC.MediaPlayer;

using KodiMediaPlayerNS;
using KodiMediaPlayerNS.Languages;
using KodiMediaPlayerNS.Menus.Data;
using KodiMediaPlayerNS.Settings;

using KodiSimplSharp;
using KodiSimplSharp.List;

internal abstract class KodiMenuBase
{
    protected IResourceManager ResourceManager = ResourceProvider.Instance();

    public IKodiThumbnailGenerator ThumbnailGenerator;

    private EventHandler<EventArgs> changed;

    private string title;

    private string subtitle;

    private Func<string> titleProvider;

    private Func<string> subtitleProvider;

    private object sync;

    protected string[] ContextOptions;

    private List<KodiMenuItem> items;

    private KodiMenuItem selectedItem;

    private int menuID;

    private int pageNumber;

    private KodiMenuIDs.PopUPType popUpType;

    private KodiClient client;

    private Sort sort;

    private object extraData;

    private Limits limits;

    private int startOffset;

    private bool quickListEnabled;

    private bool playAllEnabled;

    private bool advancedEnabled;

    private KodiMenuContext context;

    private bool loaded;

    private bool ready;

    public abstract bool Load();

    public virtual bool PlayFirst() { return false; }

    public virtual bool Play(int i) { return false; }

    public virtual bool SelectItem(int i) { return false; }

    protected KodiMenuBase()
    {
        // Starting from an empty delegate means OnChanged can invoke the event without a null
        // check, even when no handler has been added.
        this.changed = (sender, e) => { };
        this.sync = new object();
    }

    /// <summary>
    /// Synchronized locks the instance, so adding and removing handlers are serialized against each
    /// other, but not against the sync object used for title and subtitle.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public void AddChangedHandler(EventHandler<EventArgs> value)
    {
        this.changed += value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    public void RemoveChangedHandler(EventHandler<EventArgs> value)
    {
        this.changed -= value;
    }

    protected virtual void OnChanged(EventArgs e)
    {
        // The changed field is read here without a lock, so a handler added or removed on another
        // thread during the call may or may not be invoked.
        this.changed(this, e);
    }

    public string GetTitle()
    {
        string value;
        lock (this.sync)
        {
            // The provider is called inside the lock, so a provider that blocks or calls back into
            // this menu holds the sync lock for that time.
            value = this.titleProvider != null ? this.titleProvider() : this.title;
        }

        return value;
    }

    public void SetTitle(string value)
    {
        lock (this.sync)
        {
            // Setting a fixed title clears any provider; otherwise the provider would keep taking
            // precedence over the value just set.
            this.title = value;
            this.titleProvider = null;
        }
    }

    public string GetSubtitle()
    {
        string value;
        lock (this.sync)
        {
            value = this.subtitleProvider != null ? this.subtitleProvider() : this.subtitle;
        }

        return value;
    }

    public void SetSubtitle(string value)
    {
        lock (this.sync)
        {
            // Setting a fixed subtitle clears any provider; otherwise the provider would keep
            // taking precedence over the value just set.
            this.subtitle = value;
            this.subtitleProvider = null;
        }
    }

    /// <summary>
    /// Menu ITems to be displayed
    /// </summary>
    public List<KodiMenuItem> GetItems()
    {
        // The live list is returned, not a copy, so callers that add to it change this menu's
        // items directly.
        return this.items;
    }

    public void SetItems(List<KodiMenuItem> value)
    {
        this.items = value;
    }

    public KodiMenuItem GetSelectedItem()
    {
        return this.selectedItem;
    }

    private void SetSelectedItem(KodiMenuItem value)
    {
        this.selectedItem = value;
    }

    public int GetMenuID()
    {
        return this.menuID;
    }

    public void SetMenuID(int value)
    {
        this.menuID = value;
    }

    public int GetPageNumber()
    {
        return this.pageNumber;
    }

    public void SetPageNumber(int value)
    {
        this.pageNumber = value;
    }

    public KodiMenuIDs.PopUPType GetPopUpType()
    {
        return this.popUpType;
    }

    public void SetPopUpType(KodiMenuIDs.PopUPType value)
    {
        this.popUpType = value;
    }

    public KodiClient GetClient()
    {
        return this.client;
    }

    public void SetClient(KodiClient value)
    {
        this.client = value;
    }

    public Sort GetSort()
    {
        return this.sort;
    }

    public void SetSort(Sort value)
    {
        this.sort = value;
    }

    public object GetExtraData()
    {
        return this.extraData;
    }

    public void SetExtraData(object value)
    {
        this.extraData = value;
    }

    public Limits GetLimits()
    {
        return this.limits;
    }

    public void SetLimits(Limits value)
    {
        this.limits = value;
    }

    public int GetStartOffset()
    {
        return this.startOffset;
    }

    public void SetStartOffset(int value)
    {
        this.startOffset = value;
    }

    public bool IsQuickListEnabled()
    {
        return this.quickListEnabled;
    }

    public void SetQuickListEnabled(bool value)
    {
        this.quickListEnabled = value;
    }

    public bool IsPlayAllEnabled()
    {
        return this.playAllEnabled;
    }

    public void SetPlayAllEnabled(bool value)
    {
        this.playAllEnabled = value;
    }

    public bool IsAdvancedEnabled()
    {
        return this.advancedEnabled;
    }

    public void SetAdvancedEnabled(bool value)
    {
        this.advancedEnabled = value;
    }

    public string[] GetContextOptions()
    {
        // The options are built lazily on first request and then cached; later changes to the
        // enabled flags or settings only show after ContextOptions is reset or
        // UpdateContextOptions runs again.
        if (this.ContextOptions == null)
        {
            this.UpdateContextOptions();
        }

        return this.ContextOptions;
    }

    public void SetContextOptions(string[] value)
    {
        this.ContextOptions = value;
    }

    public KodiMenuContext GetContext()
    {
        return this.context;
    }

    public void SetContext(KodiMenuContext value)
    {
        this.context = value;
    }

    /// <summary>
    /// Overridable method to change the buttons that are visible on this menu
    /// </summary>
    protected virtual void UpdateContextOptions()
    {
        var settings = KodiMediaPlayerSettingsFactory.Instance.Settings;

        // These three buttons are always present; the rest are appended in a fixed order, so a
        // button's position in the array depends on which flags are set.
        IList<string> buttonList = new List<string> { "Create", "BackToTop", "Find" };

        if (!settings.NoFavourites)
        {
            buttonList.Add("Favorites");
        }

        if (this.IsPlayAllEnabled())
        {
            buttonList.Add("PlayAll");
        }

        if (this.IsQuickListEnabled())
        {
            buttonList.Add("QuickList");
        }

        if (this.IsAdvancedEnabled())
        {
            buttonList.Add("Advanced");
        }

        this.ContextOptions = buttonList.ToArray();
    }

    public bool IsLoaded()
    {
        return this.loaded;
    }

    public void SetLoaded(bool value)
    {
        this.loaded = value;
    }

    public bool IsReady()
    {
        return this.ready;
    }

    public void SetReady(bool value)
    {
        this.ready = value;
    }

    #region protected methods

    /// <summary>
    /// Will clear the playlist of the type defined
    /// </summary>
    /// <param name="mediaType"></param>
    protected void ClearPlaylist(KodiPlayerType mediaType)
    {
        // The result status is discarded, so a failed clear does not stop the caller.
        this.GetClient().Playlist.Clear((int)mediaType);
    }

    /// <summary>
    /// This is used to alter the outgoing MenuStatusMsg if the message is modified in any used subclasses.
    /// </summary>
    /// <returns>BrowseListStatusMsg instance that has been altered</returns>
    public virtual MenuStatusMsg BuildOptions()
    {
        return null;
    }

    /// <summary>
    /// The popup behind the Advanced button; null when the menu has none.
    /// </summary>
    public virtual MenuStatusMsg GetAdvancedPopUp()
    {
        return null;
    }

    /// <summary>
    /// This is used to alter the outgoing MenuStatusMsg if the message is modified in any used subclasses.
    /// </summary>
    /// <returns></returns>
    public virtual MenuStatusMsg CreateFavouritesStatus()
    {
        return null;
    }

    /// <summary>
    /// This is used to alter the outgoing BrowseListStatusMsg if the message is modified in any used subclasses.
    /// </summary>
    /// <returns>BrowseListStatusMsg instance that has been altered</returns>
    public virtual MenuStatusMsg CreateStatus()
    {
        return null;
    }

    public void HandleContextAction(int index, string item, int state)
    {
        // The popup type set by the last dialog selects the handler; with no popup open, the index
        // is treated as a plain item selection.
        if (this.GetPopUpType() == KodiMenuIDs.PopUPType.None)
        {
            this.OnItemSelected(index);
            return;
        }

        if (this.GetPopUpType() == KodiMenuIDs.PopUPType.ListItem)
        {
            // The stored start offset is passed as the list item index, so it has to still hold
            // the item the popup was opened for.
            this.OnListItemAction(index, this.GetStartOffset()); return;
        }

        if (this.GetPopUpType() == KodiMenuIDs.PopUPType.Resume)
        {
            this.OnResumeAction(index, this.GetStartOffset());
        }
    }

    protected virtual void OnItemSelected(int index)
    {
    }

    /// <summary>
    /// This will get called if a popup dialog for a list item has been enabled.
    /// </summary>
    /// <param name="index">Index of the chosen popup option.</param>
    /// <param name="itemIndex">The index of the list item the popup was opened for.</param>
    protected virtual void OnListItemAction(int index, int itemIndex)
    {
    }

    protected virtual void OnResumeAction(int index, int itemIndex)
    {
    }

    /// <summary>
    /// Checks the Active Players on Kodi
    /// </summary>
    /// <param name="playerType">Enum for the Type of playlist to be checked</param>
    /// <returns>true if open, false if closed</returns>
    protected bool IsPlayerActive(KodiPlayerType playerType)
    {
        // Check for any active players of that playlist type 
        var resultActivePlayer = this.GetClient().Player.GetActivePlayers();
        // A null or empty answer counts as no active player rather than an error.
        if (resultActivePlayer == null || resultActivePlayer.Length == 0)
        {
            return false;
        }
        else
        {
            for (int i = 0; i < resultActivePlayer.Length; i++)
            {
                // The enum value is compared directly with the player id, so KodiPlayerType values
                // must match the numeric ids the media center reports.
                if (resultActivePlayer[i].playerid == (int)playerType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Will set a hook to override the base menu title if required
    /// </summary>
    /// <param name="titleFunc">lambda expression for the menu title</param>
    public virtual void SetTitleProvider(Func<string> titleFunc)
    {
        lock (this.sync)
        {
            this.titleProvider = titleFunc;
        }
    }

    /// <summary>
    /// Will set a hook to override the base menu subtitle if required
    /// </summary>
    /// <param name="labelFunc">lambda expression for the menu subtitle</param>
    public virtual void SetSubtitleProvider(Func<string> labelFunc)
    {
        lock (this.sync)
        {
            this.subtitleProvider = labelFunc;
        }
    }

    /// <summary>
    /// Will take over what is needed from the menu this one was opened from
    /// </summary>
    /// <param name="newMenu">Menu to take over from</param>
    public virtual void InheritFrom(KodiMenuBase newMenu)
    {
    }

    /// <summary>
    /// Method to return a copy of the current menu context.
    /// </summary>
    /// <returns>The menu context</returns>
    public virtual KodiMenuContext CloneContext()
    {
        var result = (KodiMenuContext)this.GetContext().Clone();
        // The search filter is cleared, so a menu opened with the cloned context does not carry
        // over the current filter.
        result.Contains = string.Empty;
        return result;
    }

    /// <summary>
    /// Method to get the underlying media file from the selected menu item
    /// </summary>
    /// <param name="selectedItemNo">index or menu item</param>
    /// <returns>KodiMenuItem that represents the selected item</returns>
    public KodiMenuItem GetItemAt(int selectedItemNo)
    {
        try
        {
            // Any failure, such as a null list or an index outside the range, returns null; in
            // that case the previous selected item stays unchanged.
            this.SetSelectedItem(this.GetItems()[selectedItemNo]);
            return this.GetSelectedItem();
        }
        catch
        {
            return null;
        }
    }

    #endregion protected methods
}
