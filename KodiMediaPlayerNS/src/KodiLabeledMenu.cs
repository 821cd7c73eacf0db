using KodiMediaPlayerNS.Menus.Data;

/// <summary>
/// Menu that is titled after the item selected in the menu it was opened from
/// </summary>
internal abstract class KodiLabeledMenu : KodiMenuBase
{
    public override KodiMenuContext CloneContext()
    {
        var result = base.CloneContext();
        // A menu opened from here browses the path of the selected item, so a selected item must
        // exist before cloning.
        result.Label = this.GetSelectedItem().File;
        return result;
    }

    public override void InheritFrom(KodiMenuBase newMenu)
    {
        // The title is the label of the item picked in the parent menu.
        this.SetTitle(newMenu.GetSelectedItem().Label);
    }
}
