/*
 * Plain data holder for one Kodi list entry: media type, title, three labels, thumbnail file name
 * and numeric ID, each behind a get/set property with no checks.
 */
using KodiSimplSharp.List;
using KodiSimplSharp.List.Item;

namespace KodiMediaPlayerNS
{
	public class KodiListItem
	{
		MediaType m_listItemType;
		string 	m_title;
		string	m_label1;
		string	m_label2;
		string	m_label3;
		string	m_thumbnailFilename;
		int m_ID;

		public KodiListItem()
		{
			// Only Title starts as an empty string; the labels and thumbnail stay null and ID
			// stays 0 until set.
			Title = string.Empty;
		}

		public MediaType ItemType
		{ 
			get { return m_listItemType; } 
			set { m_listItemType = value ; } 
		}

		public string Title
		{ 
			get { return m_title; } 
			set { m_title = value ; } 
		}

		public string Label1
		{ 
			get { return m_label1; } 
			set { m_label1 = value ; } 
		}

		public string Label2
		{ 
			get { return m_label2; } 
			set { m_label2 = value ; } 
		}

		public string Label3
		{ 
			get { return m_label3; } 
			set { m_label3 = value ; } 
		}

		public string Thumbnail
		{ 
			get { return m_thumbnailFilename; } 
			set { m_thumbnailFilename = value ; } 
		}

		public int ID
		{ 
			get { return m_ID; } 
			set { m_ID = value ; } 
		}
	}
}
