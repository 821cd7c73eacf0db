/*
 * Builds the top-level video menu: a fixed list of five entries that each lead to another menu,
 * plus an advanced pop-up for library scanning, cleaning and a watched-filter toggle. Load returns
 * true without fetching anything, and PlayFirst, Play and SelectItem only return false; each entry
 * leads on through its GoToMenuID. BuildOptions lists five options, and OnItemSelected acts on
 * their 1-based position; the last one flips the UnWatched flag in the shared context, and its
 * label reads that same flag. CloneContext passes the context on and marks file browsing as video
 * when the add-ons row is selected.
 */
using Crestron.SimplSharp;
using Crestron.CRPC.MediaPlayer;
using KodiMediaPlayerNS.Menus.Data;
using System.Collections.Generic;
using KodiMediaPlayerNS;
using KodiSimplSharp.Files;

internal sealed class MainVideoMenu : KodiMenuBase
{
    public MainVideoMenu()
    {
        SetContext(new KodiMenuContext());
        SetMenuID(KodiMenuIDs.VIDEOS_MENU);
        SetTitleProvider(() => ResourceManager.Translate("Videos"));
        SetSubtitle("");
        SetAdvancedEnabled(true);

        SetItems(new List<KodiMenuItem>()
        {
            new KodiLanguageMenuItem {GoToMenuID = KodiMenuIDs.MOVIE_TITLE_MENU, Label = "Movies", SecondaryLabel = ""},
            new KodiLanguageMenuItem {GoToMenuID = KodiMenuIDs.MOVIE_RECENT_MENU, Label = "Recently added movies", SecondaryLabel = ""},
            new KodiLanguageMenuItem {GoToMenuID = KodiMenuIDs.TV_SHOW_MENU, Label = "TV Shows", SecondaryLabel = ""},
            new KodiLanguageMenuItem {GoToMenuID = KodiMenuIDs.TV_EPISODES_RECENT_MENU, Label = "Recently added episodes", SecondaryLabel = ""},
            new KodiLanguageMenuItem {GoToMenuID = KodiMenuIDs.ADDON_MENU, Label = "Video add-ons", SecondaryLabel = ""}
        });
    }

    /// <summary>
    /// Items are fixed in the constructor, so there is nothing to fetch.
    /// </summary>
    public override bool Load()
    {
        return true;
    }

    public override bool PlayFirst()
    {
        return false;
    }

    public override bool Play(int index)
    {
        return false;
    }

    public override bool SelectItem(int index)
    {
        return false;
    }

    /// <summary>
    /// Creates the pop up menu for the content scanning options.
    /// </summary>
    public override MenuStatusMsg BuildOptions()
    {
        SetPopUpType(KodiMenuIDs.PopUPType.AdvancedSettings);
        // The option order must match the case numbers in OnItemSelected: the first text is case
        // 1, so reordering one without the other runs the wrong action. With UnWatched false, the
        // last option reads "Display unwatched only".
        var mu = new MenuStatusMsg
        {
            text = ResourceManager.Translate("Content scanning options"),
            timeoutSec = 0,
            userInputRequired = "confirmation",
            initialUserInput = "",
            textForItems = new[]
            {
                ResourceManager.Translate("Scan for new content") + " : " + ResourceManager.Translate("Videos"),
                ResourceManager.Translate("Scan for new content") + " : " + ResourceManager.Translate("Music"),
                ResourceManager.Translate("Clean library") + " : " + ResourceManager.Translate("Videos"),
                ResourceManager.Translate("Clean library") + " : " + ResourceManager.Translate("Music"),
                "Display " + (GetContext().UnWatched ? "all" : "unwatched only")
            },
            localExit = false,
            show = true
        };
        return mu;
    }


    protected override void OnItemSelected(int selectedItem)
    {
        // Values outside 1 to 5 match no case and do nothing.
        switch (selectedItem)
            {
                case 1:
                    // Video Library Scan
                    GetClient().VideoLibrary.Scan();
                    break;
                case 2:
                    // Audio Library Scan
                    GetClient().AudioLibrary.Scan();
                    break;
                case 3:
                    // Clean Library
                    GetClient().VideoLibrary.Clean(true);
                    break;
                case 4:
                    // Clean Library
                    GetClient().AudioLibrary.Clean();
                    break;
                case 5:
                    // Toggle watched and unwatched.
                    GetContext().UnWatched = !GetContext().UnWatched;
                    break;
            }
    }

    public override KodiMenuContext CloneContext()
    {
        var ctx = base.CloneContext();
        // Compared with the translated text of the "Video add-ons" row.
        if (GetSelectedItem().Label == ResourceManager.Translate("Video add-ons"))
        {
            // The next menu then browses video files; other rows keep the FilesType from the base
            // clone.
            ctx.FilesType = Media.Video;
        }
        return ctx;
    }
}
