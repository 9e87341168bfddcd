/*
 * Builds the achievements menu: a root widget holding a list panel of scrolling rows and an info
 * panel for one achievement, with one of the two visible at a time. buildAchievementsMenu creates
 * both panels and stores them in static fields that the row and root widgets later read, so it has
 * to run before any row is tapped or a back message arrives. Tapping a row without dragging hides
 * the list and fills the info panel; a back message while the info panel shows swaps them back.
 * BusyWidget is a separate spinning icon.
 */
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed
{
	public class AchievementUI
	{
		private const uint ABTextColour = 0x8F01DFFF;
		private const uint m_text_colour = 0xa9eeefff;
		
		// One giant root widget
		private static WidgetBase m_root;
		/// <summary>
		/// These two panels are switched through m_visible by AchievementItemWidget.onUp and the
		/// root's sendMessage; m_info_root must be an AchievementInfoWidget because onUp casts it.
		/// </summary>
		private static WidgetBase m_list_root;
		private static WidgetBase m_info_root;
		
		/*************************************/
		/*************** UTIL ****************/
		/*************************************/
		private static bool onAchievementBack (WidgetBase btn)
		{
			return (true);
		}
		
		// the screen for the cog/spin animation
		public class BusyWidget : WidgetBase
		{
			Texture2D m_bitmap;
			float     m_rotation;

			public BusyWidget(int x, int y, int w, int h) : base(x, y, w, h)
			{
				m_bitmap = Game.m_icons_txtr;
			    m_rotation = 0f;
			}

			/// <summary>
			/// Advances 2048 per unit of frametime and subtracts 4096 once it reaches 4096, keeping
			/// the value in [0, 4096) for any frametime below 2.
			/// </summary>
			public override void process(float frametime)
			{
				m_rotation += frametime * 2048;
				
				if (m_rotation >= 2 * 2048)
				{
					m_rotation -= 2f * 2048;
				}
			}
			/// <summary>
			/// Draws the one-eighth cell at u 0, v 0.25 of the icons texture rotated, then resets
			/// rotation to 0 so later sprites are drawn upright.
			/// </summary>
			public override void render(iRect clip)
			{
				Sprites.SetColorF(0xffffffff);
				Sprites.SetAlphaMode(true);
				Sprites.SetRot((int)m_rotation);
				Sprites.AddSprite(m_bitmap, m_screen_rect.left, m_screen_rect.top, m_w, m_h, 0f, 0.25f, 0.125f, 0.125f);
				Sprites.SetRot(0);
			}
		}
		
		/**************************************/
		/********** ACHIEVEMENTS MENU *********/
		/**************************************/
		public static WidgetBase buildAchievementsMenu(iRect r)
		{
			// base root menu
			m_root = new AchievementScreenRootWidget (0, 0, r.right, r.bottom);
			
			// start with an empty sub widget
			m_list_root = new WidgetBase(0,0,r.right,r.bottom);

			int pad = (256 * (r.right - r.left)) / 2048; 

			int line_pad = (80 * (r.right - r.left)) / 2048;

			// Achievement list etc
			VScrollWidget scroller = new VScrollWidget(260,
			                                           596,
			                                           r.right - 260,
			                                           r.bottom - 596, 
			                                           476);
			
			m_list_root.addChildLast(scroller);

			// Regions of the icons sheet for the track border and button, given against a 512 by
			// 512 size; the credits screen uses the same values.
			iRect scroll_border_uv = new iRect(462, 274, 40, 8, 512, 512);
			iRect scroll_button_uv = new iRect(458, 314, 48, 16, 512, 512);

			VScrollTrackWidget scroll_track =
				new VScrollTrackWidget(Game.m_icons_txtr,
				                       r.left+80,
				                       596, 128, 2004, 
				                       scroll_border_uv,
				                       scroll_button_uv,
				                       scroller, 
				                       true);

			m_list_root.addChildLast(scroll_track);
			
			AchievementItemWidget bt;

			// Loops to Cnt rather than getNumAchievements because ids are sparse; null slots such
			// as Descent's are skipped.
			int tot_achievements = (int)Achievements.AchId.Cnt;

			if (tot_achievements != 0)
			{
				// Two passes place completed achievements above incomplete ones, each in id order;
				// a hidden achievement appears only once completed, since isHidden turns false
				// then.
				for(int i = 0; i < tot_achievements; i++)
				{
					Achievements.Achievement a = Achievements.getAchievement(i);
					if (a != null && a.isHidden()==false)
					{
						if(a.getComplete())
						{
							bt = new AchievementItemWidget(0, 0, scroller.m_w, a);
							scroller.addListItem(bt);
						}
					}
				}
				
				for(int i = 0; i < tot_achievements; i++)
				{
					Achievements.Achievement a = Achievements.getAchievement(i);
					if (a != null && a.isHidden()==false)
					{
						if(!a.getComplete())
						{
							bt = new AchievementItemWidget(0, 0, scroller.m_w, a);
							scroller.addListItem(bt);
						}
					}
				}
			}

			// Move the scroll bar up to the top
			scroller.setScrollPos(0);

			// information panel (initially not visible)
			
			m_info_root = new AchievementInfoWidget(0, 0, r.right, r.bottom);

			// The list is added before the info panel; both cover the whole rectangle, and
			// m_visible decides which one is shown.
			m_root.addChildLast(m_list_root);
			m_root.addChildLast(m_info_root);
			
			// by default, hide the info
			m_info_root.m_visible = false;
			
			return (m_root);
		}

		public class AchievementScreenRootWidget : WidgetBase
		{
			private string m_title;
			private string m_complete_num;

			/// <summary>
			/// Sets position and size fields directly instead of passing them to a base
			/// constructor. The completed count is computed once here, so it stays fixed until the
			/// menu is rebuilt; the total comes from getNumAchievements, 34 after one initialise.
			/// </summary>
			public AchievementScreenRootWidget (int x, int y, int w, int h)
			{
				m_x=x;
				m_y=y;
				m_w=w;
				m_h=h;
				
				m_title = TranslationMgr.get ("achievements_title");
				
				int tot_achievements = Achievements.getNumAchievements ();
				int tot_complete = 0;
				
				for(int i = 0; i < (int)Achievements.AchId.Cnt; i++) {
					Achievements.Achievement a = Achievements.getAchievement(i);
					// Counts a status of exactly -1, the value the progress setters store on
					// completion.
					if (a != null && a.getStatus () == -1)
						tot_complete ++;
				}
				
				m_complete_num = string.Format(AppMain.StringFix(TranslationMgr.get("achievements_complete")),tot_complete, tot_achievements);
			}
			
				/// <summary>
				/// Back while the info panel shows returns to the list, plays a sound and returns 1
				/// to mark the message handled; otherwise it returns 0 and changes nothing.
				/// </summary>
				public override int sendMessage(WidgetBase.MSG msg_id, int msg_parm)
				{
					
					switch (msg_id) 
					{
					case WidgetBase.MSG.MSG_ID_BACK:
							if(AchievementUI.m_info_root.m_visible)
							{
								AchievementUI.m_info_root.m_visible = false;
							    AchievementUI.m_list_root.m_visible = true;

								Game.play (SFX.SFX_BACK);
							    return 1;
							}
					break;
					default:
					break;
					}
					
					return 0;
				}


			public override void render(iRect clip)
			{
				Sprites.SetColorF (ABTextColour);
				Sprites.SetAlphaMode (true);
				
				Font nf = new Font (Game.m_font);
				nf.m_halign = Font.HAlign.HAlign_Left;
				nf.m_valign = Font.VAlign.VAlign_Top;
				
				int x = m_screen_rect.left + 88;
				int y = m_screen_rect.top + 320;
				int size = 80;
				
				// print2 returns a width that is scaled by the print size 80 and shifted right by
				// m_subpixel_shift to give screen distance; a 64 gap then separates the count,
				// printed 60 lower at size 60.
				int tw = nf.print2 (x, y, size, size, m_title);
				x += ((tw * 80) >> nf.m_subpixel_shift);
				x += 64;
				
				y += 60;
				nf.print2 (x, y, 60, 60, m_complete_num);
			}
		}
		
		
		public class AchievementInfoWidget : WidgetBase
		{
			Texture2D m_bitmap;
			Achievements.Achievement m_ach;
			
			iRect     m_icon_uv;
			string    m_descript;
			string    m_points;
			
			public AchievementInfoWidget(int x, int y, int w, int h)
			{
				m_x = x;
				m_y = y;
				m_w = w;
				m_h = h;

				m_bitmap = Game.m_icons_txtr;
				m_ach = null;
				m_descript = "";
				m_points = "";
			}

			/// <summary>
			/// Caches the progress text and icon region when an achievement is chosen, so render
			/// does no lookups. The real icon cell, column ia &amp; 7 and row ia &gt;&gt; 3 of the
			/// 8 by 8 grid, is used only at 100 percent with a non-negative icon id; anything else
			/// gets the cell at column 4, row 7.
			/// </summary>
			public void setAchievement (Achievements.Achievement ach)
			{
				m_ach = ach;

				if (ach != null)
				{	
					m_descript = Achievements.getFormattedAchievementProgress(ach.getID());
					m_points = "";
					
					if (ach.getPercentageComplete() >= 100)
					{
						int ia = ach.getIconID ();
						if (ia >= 0)
						{
							m_icon_uv = new iRect(ia & 7, ia>>3, 1, 1, 8, 8);
							return;
						}
					}
						
					m_icon_uv = new iRect(4,7,1,1,8,8);
				}
				else
				{
					// With no achievement a different region is stored, but render draws the icon
					// only when an achievement is set.
					m_icon_uv = new iRect(0, 0, 128, 128, 512, 512);
				}
			}

			public override void render(iRect clip)
			{
				Sprites.SetColorF(m_text_colour);
			    Sprites.SetAlphaMode(true);

				// normal

				Font nf = new Font(Game.m_font);
				nf.m_halign = Font.HAlign.HAlign_Left;
				nf.m_valign = Font.VAlign.VAlign_Centre;

				// This is 3/5 of a pixel too wide, but breaks
				// up the scaling, and the artifacts are not visible
				Sprites.AddSprite(m_bitmap, m_screen_rect.left, m_screen_rect.top + 1000, m_screen_rect.right, 32, 0.9765625f, 0.0f   , 0.0078125f,0.03125f);
				Sprites.AddSprite(m_bitmap, m_screen_rect.left, m_screen_rect.top + 2060, m_screen_rect.right, 32, 0.9765625f, 0.0f   , 0.0078125f,0.03125f);

				if (m_ach != null) 
				{
					// center horizontally
					int x = (m_screen_rect.left + m_screen_rect.right - 256)/2;
					int y = (m_screen_rect.top + 936);

					// icon
					Sprites.SetColorF(0xffffffff);
					// Each icon rect field is divided by 65536, reading the values as 16.16
					// fixed-point texture coordinates.
					Sprites.AddSprite(Game.m_all_icons_txtr, x, y, 256, 256, m_icon_uv.left/65536.0f, m_icon_uv.top/65536.0f, m_icon_uv.right/65536.0f,m_icon_uv.bottom/65536.0f);

					// both center horizontally
					// title
					nf.m_halign = Font.HAlign.HAlign_Centre;
					nf.m_valign = Font.VAlign.VAlign_Top;
					Sprites.SetColorF(0xffffffff);
					nf.print2 ((m_screen_rect.left + m_screen_rect.right)/2, m_screen_rect.top + 1200, 80, 80, m_ach.getTitle());
				
					// description
					Sprites.SetColorF(m_text_colour);
					// getDescription switches to the completed text once the status is negative.
					nf.print2 ((m_screen_rect.left + m_screen_rect.right)/2, m_screen_rect.top + 1452, 60, 60, m_ach.getDescription());

					// and the progress
					nf.print2 ((m_screen_rect.left + m_screen_rect.right)/2, m_screen_rect.top + 1660, 60, 60, m_descript);
					nf.m_halign = Font.HAlign.HAlign_Right;

					Sprites.SetColorF(0xffffffff);
				}
			}
		}
	
		/// <summary>
		/// One list row, 320 high. The scroller receives every down, drag and up that starts on a
		/// row, and a touch released without a vertical move over 32 opens the info panel for this
		/// row's achievement.
		/// </summary>
		public class AchievementItemWidget : ButtonWidget
		{
			private const int DragThreshold = 32;
			
			private const int ItemHeight = 320;
			private const int OutlineHeight = 320;

			// header bit
			private const int LeftMargin = 32;
			private const int LeftTextMargin = 512;
			private const int RightMargin = 256;
			
			private const int TopTextMargin = 20;
			private const int BottomTextMargin = 320;
			private const int TextSize = 64;
			
			private const int IconSize = 256;
			private const int TrophySize = 256;
			
			Texture2D m_icons;

			private Achievements.Achievement m_achievement;
			private iRect     m_icon_uv;
			
			private bool m_dragged;
			private string m_points;

			/*************************************/
			/********** IMPLEMENTATIONS **********/
			/*************************************/
			public AchievementItemWidget(int x, int y, int w, Achievements.Achievement ach)
			    : base(Game.m_button_edges_txtr, x, y, w, ItemHeight, new iRect(0, 0, 1024, 80, 1024, 256))
			{
				// Accepting drag as well as touch is what makes onDrag run while the list is
				// scrolled.
				m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag);
				m_double_draw_on_press = true;
				
				m_icons = Game.m_icons_txtr;
				
				m_achievement = ach;
				m_points = "";

				m_dragged = false;
				
				// Same icon choice as AchievementInfoWidget.setAchievement: the real cell only at
				// 100 percent, otherwise column 4, row 7.
				if (ach.getPercentageComplete() >= 100)
				{
					int ia = ach.getIconID ();
				
					if ( ia>= 0)
					{
						m_icon_uv = new iRect(ia & 7, ia>>3, 1, 1, 8, 8);
						return;
					}
				}
				
				m_icon_uv = new iRect(4,7,1,1,8,8);
			}
			
			/// <summary>
			/// Clears the drag flag for the new touch and forwards the touch so the scroller can
			/// start tracking; the scroller's answer becomes this method's result.
			/// </summary>
			public override bool onDown(int touch_x, int touch_y)
			{
				base.onDown (touch_x, touch_y);
				
				m_dragged = false;
				
				// Tell the scroll widget
				return (m_parent.onDown (touch_x, touch_y));
			}
			
			/// <summary>
			/// The scroller sees the release before the button does. Only a release without a drag
			/// swaps the panels, so ending a scroll on a row does not open it.
			/// </summary>
			public override bool onUp ()
			{
				// Tell the scroll widget
				m_parent.onUp ();
				
				base.onUp ();
				
				if (!m_dragged)
				{
					AchievementUI.m_list_root.m_visible = false;
					AchievementUI.m_info_root.m_visible = true;
					
					AchievementInfoWidget info = (AchievementInfoWidget)AchievementUI.m_info_root;
					
					info.setAchievement (m_achievement);
					
					// new info

					Game.play (SFX.SFX_SELECT);
				}
				
				return (true);
			}
			
			public override bool onDrag (int touch_x, int touch_y, int drag_x, int drag_y)
			{
				// Only vertical distance from the touch point counts: touch at y 500 and drag at
				// 540 gives 40, above 32, so the release will not open the row. Once set, the flag
				// stays until the next onDown.
				int d_y = drag_y - touch_y;
				
				if(d_y < 0) {d_y=-d_y;}
				
				if(d_y > DragThreshold)
				{
					m_dragged = true;
				}
				
				return (m_parent.onDrag (touch_x, touch_y, drag_x, drag_y));
			}
			
			/// <summary>
			/// Reports 96 more than the drawn height, 320 + 96 = 416.
			/// </summary>
			public override int getHeight()
			{
				return(m_h+ 96);
			}

			public override void render (iRect clip)
			{
				base.render (clip);

				Sprites.SetColorF (0xffffffff);
				Sprites.SetAlphaMode (true);
				
				int x, y;
				
				// y_pad is 0 for rows built at ItemHeight; it centres the content when the height
				// differs.
				int y_pad = (m_h - ItemHeight) / 2;
				
				x = m_screen_rect.left + LeftMargin;
				y = y_pad + (m_screen_rect.top + 32);
				
				// Achievement icon
				Sprites.AddSprite (Game.m_all_icons_txtr, x, y, IconSize, IconSize, m_icon_uv.left / 65536.0f, m_icon_uv.top / 65536.0f, m_icon_uv.right / 65536.0f,
					                              m_icon_uv.bottom / 65536.0f);

				// and written
				Font f = new Font (Game.m_font);
				
				Sprites.SetColorF (0xffffffff);
				x = m_screen_rect.left + 320;
				y = y_pad + (m_screen_rect.top + 160);
				f.m_halign = Font.HAlign.HAlign_Left;
				f.m_valign = Font.VAlign.VAlign_Centre;
				// The title starts at x 320, just past the 256-wide icon at margin 32, at size 65.
				f.print2 (x, y, TextSize+1, TextSize+1, m_achievement.getTitle ());
				
				x = m_screen_rect.right - RightMargin - TrophySize;
				y = y_pad + (m_screen_rect.top + 160 - 128 - 10);

				Sprites.SetColorF (m_text_colour);
				// score
				x = m_screen_rect.right - RightMargin - TrophySize;
				y = y_pad + (m_screen_rect.top + 160);
				f.m_halign = Font.HAlign.HAlign_Right;
				f.m_valign = Font.VAlign.VAlign_Centre;

			}
		}
		
	}
}
