/*
 * Loads one language's strings from an ISO-8859-1 XML file into a growing array of tag and text
 * pairs and looks them up by tag. Each translation element needs an id attribute and a CDATA first
 * child; others log "tagerr". Lookups are linear, return the first match, and give "<null>" for
 * unknown tags. close empties the table; calling initialise again without close appends after the
 * existing entries.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace AlienBreed
{
	public class TranslationMgr
	{
		public enum Language
		{
			LANGUAGE_ENGLISH,
			LANGUAGE_FRENCH,
			LANGUAGE_ITALIAN,
			LANGUAGE_GERMAN,
			LANGUAGE_SPANISH
		}


		static string m_null_string = "<null>";

		public class Translation
		{
			public string m_tag;
			public string m_text;

			public Translation( string tag, string text )
			{
				m_tag = tag;
				m_text = text;

				// Only scans for suspect characters and logs them; the stored text is left
				// unchanged.
				for ( int i = 0; i < text.Length; i++ )
				{
					const string error_str = "..> <..";
					char[] ers = error_str.ToCharArray();

					char c = text[i];

					// Carriage returns and line feeds count as spaces here so ordinary line breaks
					// are never reported.
					if (c == '\r')
					{
						c = ' ';
					}
					if (c == '\n')
					{
						c = ' ';
					}

					// Flags control characters, anything above 255, and the 127 to 191 range.
					if (c < 32 || c > 255 || (c >= 127 && c <= 160) || (c >= 160 && c <= 191))
					{
						// Puts the suspect character in the gap between the markers so the log
						// shows it in place.
						ers[3] = c;
						System.String errs = new System.String( ers );

						Console.WriteLine( "poss err in " + tag + ": " + errs + " (" + ((int)c) + ")");
					}
				}
			}
			public void release()
			{
				if (m_text != null)
				{
					m_text = null;
				}
				if (m_tag != null)
				{
					m_tag = null;
				}
			}
		}

		/// <summary>
		/// Starts with one slot; m_translations_c counts the filled entries.
		/// </summary>
		static Translation[] m_translations = new Translation[1];
		static int m_translations_c = 0;

		public static string get( string tag )
		{
			for ( int i = 0; i < m_translations_c; i++ )
			{
				if (m_translations[i].m_tag == tag)
				{
					return m_translations[i].m_text;
				}
			}

			return m_null_string;
		}

		/// <summary>
		/// Releases entries from last to first, then shrinks the array back to its initial single
		/// slot.
		/// </summary>
		public static void close()
		{
			while (m_translations_c != 0)
			{
				m_translations_c--;
				m_translations[m_translations_c].release();
				m_translations[m_translations_c] = null;
			}
			Array.Resize<Translation>( ref m_translations, 1 );
		}

		public static bool initialise( Language lang )
		{
			string language_name;
			switch ( lang )
			{
				case Language.LANGUAGE_ENGLISH:
				// Values outside the enum fall back to English.
				default:
					language_name = "english";
				break;
				case Language.LANGUAGE_FRENCH:
					language_name = "french";
				break;
				case Language.LANGUAGE_ITALIAN:
					language_name = "italian";
				break;
				case Language.LANGUAGE_GERMAN:
					language_name = "german";
				break;
				case Language.LANGUAGE_SPANISH:
					language_name = "spanish";
				break;

			}

			String translations_tag = null;
			String translations = null;

			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;

			FileStream fs = File.OpenRead("Application/xml/"+language_name+".xml");

			Encoding encode = System.Text.Encoding.GetEncoding("ISO-8859-1");
			StreamReader sr = new StreamReader(fs, encode);
			string xml = sr.ReadToEnd();
			sr.Close();
			fs.Close();

			doc.LoadXml(xml);

			XmlNode node = doc["translations"];
			if ( node != null )
			{
				foreach ( XmlNode cn in node.ChildNodes )
				{
					if ( cn.Name == "translation" )
					{
						// Entries without an id or whose text is not the first child as CDATA are
						// skipped.
						if ((cn.Attributes["id"] != null) && (cn.FirstChild != null) && (cn.FirstChild.NodeType == XmlNodeType.CDATA))
						{
							translations_tag = cn.Attributes["id"].Value;
							translations = cn.FirstChild.Value;

							Translation t = new Translation( translations_tag, translations );

							// Grows the array one slot at a time: from length 1, the first entry
							// fits at index 0, and the second forces a resize to 2.
							if (m_translations_c+1 >= m_translations.GetLength(0))
							{
								Array.Resize<Translation>( ref m_translations, m_translations_c+1 );
							}

							m_translations[m_translations_c++] = t;
						}
						else
						{
							Console.WriteLine( "tagerr");
						}
					}
				}
			}

			// Returns true whenever the file could be read and parsed, even if no entries were
			// found.
			return true;
		}

	}

}
