// Stand-in of the PlayStation Mobile runtime (Sce.PlayStation.Core.Environment): the system's events and parameters.
// CheckEvents starts a frame: it takes the next input line when the current one is used up (see Input.cs), and ends
// the program with exit code 0 at the end of the input, as the system's quit would.
using System;
using System.IO;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
	public enum CommonDialogState { None, Running, Finished }
	public enum CommonDialogResult { OK, Canceled, Error }

	public static class SystemParameters
	{
		// the system's language from LANG: fr_FR.UTF-8 gives fr-FR; unset or C gives en-US
		public static string Language
		{
			get
			{
				string lang = System.Environment.GetEnvironmentVariable( "LANG" );
				if ( lang == null || lang.Length < 5 || lang[2] != '_' )
					return "en-US";
				return lang.Substring( 0, 2 ) + "-" + lang.Substring( 3, 2 );
			}
		}
	}

	public static class SystemEvents
	{
		public static TextReader Input = Console.In;
		public static Action Quit = () => System.Environment.Exit( 0 );

		internal static GamePadButtons m_buttons;
		internal static TouchStatus m_touch;
		internal static float m_touch_x, m_touch_y;

		static int m_frames_left = 0;
		static bool m_line_touch = false;

		public static void CheckEvents()
		{
			bool was_touching = m_line_touch;

			while ( m_frames_left <= 0 )
			{
				string line = Input.ReadLine();
				if ( line == null )
				{
					m_buttons = 0;
					m_line_touch = false;
					m_touch = TouchStatus.None;
					Quit();
					return;
				}
				int hash = line.IndexOf( '#' );
				if ( hash >= 0 )
					line = line.Substring( 0, hash );
				string[] words = line.Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
				if ( words.Length == 0 )
					continue;

				m_frames_left = int.Parse( words[0] );
				m_buttons = 0;
				m_line_touch = words.Length == 4 && words[1] == "touch";
				if ( m_line_touch )
				{
					m_touch_x = float.Parse( words[2] );
					m_touch_y = float.Parse( words[3] );
				}
				else
				{
					for ( int i = 1; i < words.Length; i++ )
						m_buttons |= (GamePadButtons)Enum.Parse( typeof( GamePadButtons ), words[i] );
				}
			}
			m_frames_left--;

			if ( m_line_touch )
				m_touch = was_touching ? TouchStatus.Move : TouchStatus.Down;
			else
				m_touch = was_touching ? TouchStatus.Up : TouchStatus.None;
		}
	}
}
