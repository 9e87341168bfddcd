/*
 * Builds the scrolling credits screen from two parallel tables of translation keys. CreditsWidget
 * places a vertical scroller and its track where the achievements list puts them, and for each
 * table index adds a white title line, a name line in ABTextColour and a 150-high spacer, then
 * scrolls back to the top. The loop stops at the first null in either table, so both tables must
 * keep the same order and end with null at the same index.
 */
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace AlienBreed
{
	/*************************************************/
	/*****           CREDITS DETAILS             *****/
	/*************************************************/
	/*  Set the Title and Name here                  */
	/*  Make SURE the two tables match up!!!         */
	/*************************************************/
	public class CreditsUI
	{

		private const uint ABTextColour = 0x8F01DFFF;

		/// <summary>
		/// Each entry is a key, passed through TranslationMgr.get when the widget is built.
		/// </summary>
		private static string[] m_titles = new string[]
		{
			"cr_lead_programmer_title",
			"cr_producer_title",
			"cr_mproducer_title",
			"cr_design_manager_title",
			"cr_lead_designer_title",
			"cr_level_design_title",
			"cr_art_direction_manager_title",
			"cr_artists_title",
			"cr_voice_title",
			"cr_lead_audio_title",
			"cr_original_conv_title",
			"cr_original_team_title",
			null
		};

		private static string[] m_names = new string[]
		{
			"cr_lead_programmer_name",
			"cr_producer_name",
			"cr_mproducer_name",
			"cr_design_manager_name",
			"cr_lead_designer_name",
			"cr_level_design_name",
			"cr_art_direction_manager_name",
			"cr_artists_name",
			"cr_voice_name",
			"cr_lead_audio_name",
			"cr_original_conv_name",
			"cr_original_team_name",
			null
		};

		/**************************************/
		/*********** BUILD CREDITS ************/
		/**************************************/
		/**
         * builds the credits screen into the supplied rectangle. 
		 */
		public static WidgetBase build(iRect r)
		{
			// Only r.right and r.bottom are used; the screen is placed at 0, 0 whatever r's left
			// and top are.
			WidgetBase menu = new CreditsWidget (0, 0, r.right, r.bottom);

			return (menu);
		}

		/***************************/
		/***** CREDITS WIDGETS *****/
		/***************************/

		public class CreditsWidget : WidgetBase
		{
			Texture2D m_bitmap;
			VScrollWidget m_scroller;
			VScrollTrackWidget m_scroll_track;

			public CreditsWidget(int x, int y, int w, int h)
				: base(x, y, w, h)
			{
				iRect viewport = new iRect(x, y, w, h);

				m_bitmap = Game.m_icons_txtr;
				
				// Same geometry as the achievements list: the list at 260, 596 and the track at
				// left + 80, 128 wide and 2004 high.
				m_scroller = new VScrollWidget(260, 596, viewport.right - 260, viewport.bottom - 596, 476);
				m_scroll_track = new VScrollTrackWidget(Game.m_icons_txtr, viewport.left + 80, 596, 128, 2004,
					new iRect(462, 274, 40, 8, 512, 512),
					new iRect(458, 314, 48, 16, 512, 512),
					m_scroller, true);

				// The scroller is added before its items and the track after them, so the track
				// becomes the last child.
				this.addChildLast(m_scroller);
				
				// Row i pairs m_titles[i] with m_names[i]; the 12 pairs give 36 list items, title
				// and name lines each 508 high plus one spacer.
				for (int i = 0; m_titles [i] != null && m_names [i] != null; i++) {
					int title_size = 88;
					int name_size = 68;
					int gap = 150;

					{
						BreakingTextWidget title = new BreakingTextWidget(0, 0,
						                                                  m_scroller.m_w,
						                                                  508, 
						                                                  Game.m_font, 
						                                                  0xffffffff, 
						                                                  title_size, title_size, null);
						title.m_font.m_halign = Font.HAlign.HAlign_Centre;
						title.m_centre_offset = 0.5f;
						title.setText (TranslationMgr.get (m_titles [i]));
						m_scroller.addListItem (title);
					}
					{
						BreakingTextWidget name = new BreakingTextWidget(0, 0,
						                                                 m_scroller.m_w, 
						                                                 508, 
						                                                 Game.m_font, 
						                                                 ABTextColour, 
						                                                 name_size, name_size, null);
						name.m_font.m_halign = Font.HAlign.HAlign_Centre;
						name.m_centre_offset = 0.5f;
						name.setText (TranslationMgr.get (m_names [i]));
						m_scroller.addListItem (name);
					}

					WidgetBase spacer = new WidgetBase(0, 0, m_scroller.m_w, gap);
					// A zero action filter sets none of the action flags, so the spacer only adds
					// height between entries.
					spacer.m_action_filter = 0;
					m_scroller.addListItem(spacer);
				}

				// Move the scroll bar up to the top
				m_scroller.setScrollPos(0);

				this.addChildLast(m_scroll_track);
			}

		    override public void render(iRect clip)
		    {
		        Sprites.SetColorF(0xffffffff);
		        Sprites.SetAlphaMode(true);

				var nf = new Font(Game.m_font);
				nf.m_halign = Font.HAlign.HAlign_Left;
				nf.m_valign = Font.VAlign.VAlign_Bottom;

				int x = m_screen_rect.left;
				int y = m_screen_rect.top;
		    }
		}
		
	}
}
