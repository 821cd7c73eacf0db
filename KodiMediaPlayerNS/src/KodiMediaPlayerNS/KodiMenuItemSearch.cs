/*
 * Holds a search prefix and tests menu item labels against it.
 */
using System;

namespace KodiMediaPlayerNS
{
    public class KodiMenuItemSearch 
    {
        private string _stringItem;

        public KodiMenuItemSearch (string s)
        {
            _stringItem = s;
        }
        public bool StartsWith(KodiMenuItem item)
        {
            // Case-insensitive, so "star" matches "Star Wars".
            return item.Label.StartsWith(_stringItem, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
