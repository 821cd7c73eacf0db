/*
 * Menu item whose label is stored as a language resource key: setting it converts the text to a
 * key, and reading it returns the string the resource manager gives for that key.
 */
using System;
using Crestron.SimplSharp;
using KodiMediaPlayerNS.Languages;

namespace KodiMediaPlayerNS
{
	public class KodiLanguageMenuItem : KodiMenuItem
	{
		int m_languageKey;
        IResourceManager _resourceManager = ResourceProvider.Instance();

		public KodiLanguageMenuItem() : base()
		{
		}

		public override string Label
		{
			get
			{
                return _resourceManager.GetString(m_languageKey);
			}
			set
			{
				// If GetKey throws, the error is printed and the previous key stays in place.
				try
				{
                    int key = _resourceManager.GetKey(value); 
					m_languageKey = key;
				}
				catch(Exception e)
				{
					CrestronConsole.PrintLine("KodiLanguageMenuItem: Error in Set L1 to '{0}'. Message='{1}'",value,e.Message);
				}
			}

		}
	}
}
