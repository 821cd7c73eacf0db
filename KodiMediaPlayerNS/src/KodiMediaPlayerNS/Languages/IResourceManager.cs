/*
 * Declares a culture-aware string lookup contract: set the culture, fetch text by integer key,
 * translate text, and map text back to its key.
 */
namespace KodiMediaPlayerNS.Languages
{
using System.Globalization;

using Crestron.SimplSharp;
using Crestron.SimplSharp.Reflection;


    public interface IResourceManager
    {
        CultureInfo CurrentCulture { get; set; }
        void SetCulture(string culture);
        string GetString(int key);
        string Translate(string text);
        int GetKey(string text);
        void Initialize();
    }
}
