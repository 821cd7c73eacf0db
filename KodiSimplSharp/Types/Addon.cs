// Kodi's Addon.Details, as answered by Addons.GetAddonDetails.
namespace KodiSimplSharp.Addon
{
    public class Details
    {
        public string thumbnail;
        public string path;
    }
}
