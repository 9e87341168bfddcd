using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
// PSM Specific Includes
#if PSM
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Flash;
#endif
//-----------------------------------------------------------------------------

namespace AlienBreed
{
	//-----------------------------------------------------------------------------

	public class TutorialMgr
	{
		public enum TutorialTrigger
		{
			Trig_OPEN_DOOR_NEED_KEY = TileInfo.TileTypes.Type_Door_Top,
			Trig_OPEN_DOOR_NO_KEY = TileInfo.TileTypes.Type_Door_Left,
		};

		//-----------------------------------------------------------------------------

		public class TutTrigger
		{
			public int	m_type;
			public int	m_x;
			public int	m_y;
			public int	m_w;
			public int	m_h;
			public int	m_cx;
			public int	m_cy;

			//-----------------------------------------------------------------------------

			public TutTrigger()
			{
			}

			//-----------------------------------------------------------------------------

			public	TutTrigger(int type, int x, int y, int w, int h)
			{
				m_type = type;
				m_x    = x;
				m_y    = y;
				m_w    = w;
				m_h    = h;
				m_cx   = x + (w >> 1);
				m_cy   = y + (h >> 1);
			}

			//-----------------------------------------------------------------------------

			public bool isInTrigger(int px,int py)
			{
				if (   px >= m_x
				    && px <  m_x + m_w
				    && py >= m_y
				    && py <  m_y + m_h )
				{
					return(true);
				}
				return(false);
			}

			//-----------------------------------------------------------------------------
		};

		//-----------------------------------------------------------------------------

		public class TutItem
		{
			public string	m_name;
			public string	m_image_name;
			public int		m_type_id;
			public string	m_screen_text;
			public string	m_description;
			public int		m_icon_number;
			public int		m_hide_cnt;

			//-----------------------------------------------------------------------------

			public TutItem( string n, string imn, int t, string st, string d, int i )
			{
				m_name        = n;
				m_image_name  = imn;
				m_type_id     = t;
				m_screen_text = st;
				m_description = d;
				m_icon_number = i;
				m_hide_cnt    = 0;
			}
		};

		//-----------------------------------------------------------------------------

		public class TutorialOverlayWidget : WidgetBase
		{
			//-----------------------------------------------------------------------------

			public TutorialOverlayWidget( int x, int y, int w, int h)
			    : base( x, y, w, h)
			{
			}

			//-----------------------------------------------------------------------------
			// public

			public override void process(float frametime)
			{
				uint confirm_buttons=0xff0;
					
				if (((uint)Controller.getDebouncedButtons() & confirm_buttons)!=0)
				{
					onUp();
				}
			}

			//-----------------------------------------------------------------------------

			public override bool onUp()
			{
				SectionInGame.m_game_mode = SectionInGame.Mode.ModePlaying;
				Game.play(SFX.SFX_SELECT);	
				return(true);
			}

			//-----------------------------------------------------------------------------

			private void drawAngleLine( float fromx, float fromy, float tox, float toy )
			{
				// we don't draw diagonal lines -
				// however this is catered for with a bit of flipping about
				// resulting in a slightly strange stepped line
				// which is acceptable-ish for this screen
				if (fromx==tox)
				{
					//almost vertical (entirely, actually)
					tox=8;
					toy-=fromy;
					if (toy<0)
					{
						fromy+=toy;
						toy*=-1;
					}
					Sprites.AddSprite( Game.m_icons_txtr, (int)fromx, (int)fromy, (int)tox, (int)toy, 0.125f, 200.0f / 1024.0f, 2.0f / 1024.0f, 2.0f / 1024.0f );
					return;
				}
				if (fromy==toy)
				{
					//almost horizontal (entirely, actually)
					tox-=fromx;
					toy=8;
					if (tox<0)
					{
						fromx+=tox;
						tox*=-1;
					}
					Sprites.AddSprite( Game.m_icons_txtr, (int)fromx, (int)fromy, (int)tox, (int)toy, 0.125f, 200.0f / 1024.0f, 2.0f / 1024.0f, 2.0f / 1024.0f );
					return;
				}
				// not straight at all, soooo we do two lines
				float x=fromx;
				float y=fromy;
				float xs=tox-fromx;
				float ys=8;
				if (xs<0)
				{
					x+=xs;
					xs*=-1;
				}
				Sprites.AddSprite( Game.m_icons_txtr,(int)x, (int)y, (int)xs, (int)ys, 0.125f, 200.0f / 1024.0f, 2.0f / 1024.0f, 2.0f / 1024.0f );
				x=tox;
				y=toy;
				ys=fromy-toy;
				xs=8;
				if (ys<0)
				{
					y+=ys;
					ys*=-1;
				}
				Sprites.AddSprite( Game.m_icons_txtr,(int)x, (int)y, (int)xs, (int)ys, 0.125f, 200.0f / 1024.0f, 2.0f / 1024.0f, 2.0f / 1024.0f );
			}

			//-----------------------------------------------------------------------------
			//
			private int xFix( int x )
			{
				// conversion of pixels to the widget's resolution
				return(x*m_w/4096);
			}

			//-----------------------------------------------------------------------------

			public override void render(iRect clip)
			{
				iRect r = m_screen_clip_rect;
				Sprites.SetAlphaMode(true);
				Font font=new Font(Game.m_font);
				font.m_halign=Font.HAlign.HAlign_Centre;
				font.m_valign=Font.VAlign.VAlign_Top;
				float xc=(m_screen_rect.right+m_screen_rect.left)/2;
				Sprites.SetColorF(ABTextColour);

				int x,y;
				int fs=60;
				x=xFix(148);
				y=834;
				font.m_halign=Font.HAlign.HAlign_Left;
				font.print2(0,y,fs,fs,TranslationMgr.get("tutorial_overlay_health") );
				drawAngleLine(x,y,x,240);

				x=xFix(532);
				y=344;
				font.m_halign=Font.HAlign.HAlign_Centre;
				font.print2(x,y,fs,fs,TranslationMgr.get("tutorial_overlay_lives") );
				drawAngleLine(x,y,x,240);

				x=xFix(854);
				y=544;
				font.print2(x,y,fs,fs,TranslationMgr.get("tutorial_overlay_ammo") );
				drawAngleLine(x,y,x,240);

				x=xFix(1478);
				y=340;
				font.print2(x,y,fs,fs,TranslationMgr.get("tutorial_overlay_keys") );
				drawAngleLine(x,y,x,240);

				x=xFix(1892);
				y=546;
				font.print2(x,y,fs,fs,TranslationMgr.get("tutorial_overlay_credits") );
				drawAngleLine(x,y,x,240);

				// the Select button indicator
				x=xFix(2056);
				y=2296; // bottom left
				font.m_valign=Font.VAlign.VAlign_Bottom;
				Sprites.SetColorF(ABTextColour);
				font.print2(x,y,fs,fs,TranslationMgr.get("psm_select_button") );
				font.m_valign=Font.VAlign.VAlign_Top;
				Sprites.SetColorF(uint.MaxValue);
				font.print2(x,y,fs,fs,TranslationMgr.get("tutorial_overlay_weaponselect") );

				// move the char
				
				font.m_valign=Font.VAlign.VAlign_Top;
				font.m_halign=Font.HAlign.HAlign_Left;
				x=xFix(560);
				y=1900;
				font.print2(x,y,fs,fs,TranslationMgr.get("tutorial_overlay_moveplayer") );
				font.m_valign=Font.VAlign.VAlign_Bottom;
				Sprites.SetColorF(ABTextColour);
				font.print2(x,y,fs,fs,TranslationMgr.get("psm_left_stick") );
	
				// aim and fire
				font.m_halign=Font.HAlign.HAlign_Right;
				x=xFix(3528);
				y=1900; // bottom left
				font.m_valign=Font.VAlign.VAlign_Bottom;
				font.print2(x,y,fs,fs,TranslationMgr.get("psm_right_stick") );
				font.m_valign=Font.VAlign.VAlign_Top;
				Sprites.SetColorF(uint.MaxValue);
				font.print2(x,y,fs,fs,TranslationMgr.get("tutorial_overlay_aimfire") );


				// R button: hand map
				x=xFix(3752);
				y=916; // bottom left
				font.m_valign=Font.VAlign.VAlign_Top;
				font.print2(x,y,fs,fs,"HAND MAP" );
				font.m_valign=Font.VAlign.VAlign_Bottom;
				Sprites.SetColorF(ABTextColour);
				font.print2(x,y,fs,fs,TranslationMgr.get("psm_r_button") );
				drawAngleLine(x,y,xFix(3820),440);

				// top centre: start button
				font.m_halign=Font.HAlign.HAlign_Centre;
				x=xFix(2056);
				y=1448; // bottom left
				font.m_valign=Font.VAlign.VAlign_Bottom;
				font.print2(x,y,fs,fs,TranslationMgr.get("psm_start_button") );
				Sprites.SetColorF(uint.MaxValue);
				font.m_valign=Font.VAlign.VAlign_Top;
				font.print2(x,y,fs,fs,TranslationMgr.get("tutorial_overlay_access_shop") );
			}
		}

		//---------------------------------------------------------------------
		// overlay the top of the screen with where things are

		private const	uint ABTextColour = 0x91f9a6ff;
		static	private TutorialOverlayWidget m_overlay_root=null;
		static	private string	m_confirm_text=null;

		//-----------------------------------------------------------------------------

		public class TutorialInfoWidget : WidgetBase
		{
			public TutItem	m_tutorial_type;
			public Texture2D m_image = null;

			//-----------------------------------------------------------------------------

			public TutorialInfoWidget( int x, int y, int w, int h)
			    : base( x, y, w, h)
			{
				m_tutorial_type=null;
				m_image = null;
			}

			//-----------------------------------------------------------------------------

			public void setType( TutItem tutorial_type )
			{
				if (this==null)
				{
					return;
				}
				m_visible = true;
				m_tutorial_type = tutorial_type;
				m_image = new Sce.PlayStation.Core.Graphics.Texture2D( Game.jpgName("/Application/" + m_tutorial_type.m_image_name), false);
			}

			//-----------------------------------------------------------------------------
			// public

			public override void process(float frametime)
			{
				uint confirm_buttons=0xff0;

				if (((uint)Controller.getDebouncedButtons() & confirm_buttons)!=0)
				{
					onUp();
				}
			}

			//-----------------------------------------------------------------------------

			public override bool onUp()
			{
				if (m_image != null)
				{
					m_image.Dispose();
					m_image = null;
				}
				SectionInGame.m_game_mode = SectionInGame.Mode.ModePlaying;
				clearTrigger();
				Game.play(SFX.SFX_SELECT);	
				m_tutorial_type.m_hide_cnt=0;
				m_tutorial_type = null;
				return(true);
			}

			//-----------------------------------------------------------------------------

			public override void render(iRect clip)
			{
				iRect r = m_screen_clip_rect;
				Sprites.SetColorF(uint.MaxValue);
				Sprites.SetAlphaMode(true);
				Font font=new Font(Game.m_font);
				font.m_halign=Font.HAlign.HAlign_Centre;
				font.m_valign=Font.VAlign.VAlign_Top;
				int xc=(m_screen_rect.right+m_screen_rect.left)/2;

				// top (in flipped coordinate system) grey border
				Sprites.AddSprite( Game.m_icons_txtr, 0,568,m_w,32, 1000.0f / 1024.0f, 0.0f, 8.0f / 1024.0f, 32.0f / 1024.0f );

				// white image box
				if (m_image != null)
				{
					Sprites.AddSprite( m_image, xc-512, 1604, 1024, 1024, 0.0f, 0.0f, 1.0f, 1.0f );
				}
				
				// bottom border
				Sprites.AddSprite( Game.m_icons_txtr, 0,1524,m_w,32, 1000.0f / 1024.0f, 0.0f, 8.0f / 1024.0f, 32.0f / 1024.0f );
				Sprites.AddSprite( Game.m_icons_txtr, 0,2676,m_w,32, 1000.0f / 1024.0f, 0.0f, 8.0f / 1024.0f, 32.0f / 1024.0f );

				// tutorial
				if (m_tutorial_type!=null)
				{
					Sprites.SetColorF(uint.MaxValue);
					font.print2(xc,260,90,90,m_tutorial_type.m_screen_text);
					Sprites.SetColorF(ABTextColour);
					font.print2Break(xc,612,70,70,m_screen_rect.right - m_screen_rect.left - 256,m_tutorial_type.m_description,-1);
				}
				
				Sprites.SetColorF(uint.MaxValue);
				font.print2(xc,2756,60,60,m_confirm_text);
			}
		};

		//-----------------------------------------------------------------------------
		// tutorial items, terminated by an entry with a null name

		public static TutItem []	m_items=new TutItem[]{
		                                              new TutItem("credits"
		                                                ,"tutorial/credits"
		                                                ,5
		                                                ,null,null,0) ,
		                                              new TutItem("key"
		                                                ,"tutorial/key"
		                                                ,3
		                                                ,null,null,0) ,
		                                              new TutItem("ammo"
		                                                ,"tutorial/ammo"
		                                                ,4
		                                                ,null,null,0) ,
		                                              new TutItem("firstaid"
		                                                ,"tutorial/firstaid"
		                                                ,2
		                                                ,null,null,0) ,
		                                              new TutItem("life"
		                                                ,"tutorial/life"
		                                                ,1
		                                                ,null,null,0) ,
		                                              new TutItem("door"
		                                                ,"tutorial/door"
		                                                ,8
		                                                ,null,null,0) ,
		                                              new TutItem("door"
		                                                ,"tutorial/door"
		                                                ,16
		                                                ,null,null,0) ,
		                                              new TutItem("arcdoor"
		                                                ,"tutorial/arcdoor"
		                                                ,24
		                                                ,null,null,0) ,
		                                              new TutItem("firedoor"
		                                                ,"tutorial/firedoor"
		                                                ,-1
		                                                ,null,null,0) ,
		                                              new TutItem("decklift"
		                                                ,"tutorial/decklift"
		                                                ,-1
		                                                ,null,null,0) ,
		                                              new TutItem("laserdoor"
		                                                ,"tutorial/laserdoor"
		                                                ,-1
		                                                ,null,null,0) ,
		                                              new TutItem(null,null,0,null,null,0)
		   };

		//-----------------------------------------------------------------------------

		static TutTrigger		m_null_trigger = new TutTrigger();
		static TutTrigger[]		m_triggers = new TutTrigger[1];
		static int				m_triggers_c = 0;
		static TutTrigger		m_curr_trigger = null;
		static TutTrigger		m_debounce_trigger = null;
		private const int       m_tutorial_latch_on_dist     = 96*96;
		private const int       m_tutorial_latch_off_dist    = 112*112;

		//-----------------------------------------------------------------------------

		static TutorialInfoWidget m_info_root=null;

		//-----------------------------------------------------------------------------

		public static void reset()
		{
			m_curr_trigger = null;
		}

		//-----------------------------------------------------------------------------

		static private void constructWorld() 
		{
			Array.Resize(ref m_triggers, 0 );
			m_triggers_c=0;
			m_curr_trigger=null;
		}

		//-----------------------------------------------------------------------------

		static public void destroyWorld()
		{
			Array.Resize(ref m_triggers, 0 );
			m_triggers_c=0;
			m_curr_trigger=null;
		}

		//-----------------------------------------------------------------------------

		static public int addTrigger(string name, int x, int y, int w, int h)
		{
			if (SaveMgr.isRetroMode())
			{
				return(-1);
			}
			if (w==0 && h==0)
			{
				x-=8;
				y-=8;
				w=16;
				h=16;
			}
			int i = 0;
			TutItem item = m_items[i];
			while (item.m_name!=null)
			{
				if (name == item.m_name)
				{
					TutTrigger n = new TutTrigger( i, x, y, w, h );
					if (m_triggers_c+1 > m_triggers.Length)
					{
						Array.Resize(ref m_triggers, m_triggers_c+1 );
					}
					m_triggers[m_triggers_c++] = n;
					return(m_triggers_c-1);
				}
				i++;
				item = m_items[i];
			}
			return(-1);
		}

		//-----------------------------------------------------------------------------

		static public int addTriggerByTypeID(int type_id, int x, int y, int w, int h)
		{
			if (SaveMgr.isRetroMode())
			{
				return(-1);
			}
			int i = 0;
			TutItem item = m_items[i];
			while (item.m_name!=null)
			{
				if (type_id == item.m_type_id)
				{
					TutTrigger n = new TutTrigger( i, x, y, w, h );
					if (m_triggers_c+1 > m_triggers.Length)
					{
						Array.Resize(ref m_triggers, m_triggers_c+1 );
					}
					m_triggers[m_triggers_c++] = n;
					return(m_triggers_c-1);
				}
				i++;
				item = m_items[i];
			}
			return(-1);
		}

		//-----------------------------------------------------------------------------

		static private TutTrigger findTrigger( string name )
		{
			// none found, return the trigger's PTR to null_trigger.. :(
			return(m_null_trigger);
		}

		//-----------------------------------------------------------------------------

		static private TutTrigger findNearestTrigger( string name, int wx, int wy, int threshold=int.MaxValue )
		{
			// none found, return the trigger's PTR to null_trigger.. :(
			return(m_null_trigger);
		}
		
		//-----------------------------------------------------------------------------

		static private void hideType(string name)
		{
			int i = 0;
			TutItem item = m_items[i++];
			while (item.m_name!=null)
			{
				if (item.m_name == name)
				{
					item.m_hide_cnt=0;
					return;
				}
				item = m_items[i++];
			}
		}
		
		//-----------------------------------------------------------------------------

		static public void popType(string name)
		{
			int i = 0;
			TutItem item = m_items[i++];
			uint itemnum=1;
			while (item.m_name!=null)
			{
				if (item.m_name == name)
				{
					if (item.m_hide_cnt>0)
					{
						if (m_curr_trigger!=null)
						{
							if (SaveMgr.getTrackedItem(SaveMgr.TutorialId_First+itemnum)!=0)
							{
								// check
								return;
							}
							// tell the savemgr we saw it
							SaveMgr.setTrackedItem(SaveMgr.TutorialId_First+itemnum,1);
							SaveMgr.write();


							// level trigger one shot
							SectionInGame.m_game_mode = SectionInGame.Mode.ModeTutorialInfo;
	
							// setup the widget						
							m_info_root.setType(item);
						}
						item.m_hide_cnt = 0;
					}
					break;
				}
				item = m_items[i++];
				itemnum++;
			}
		}

		//-----------------------------------------------------------------------------

		static private void hideByTypeID(int type_id)
		{
			int i = 0;
			TutItem item = m_items[i++];
			while (item.m_name!=null)
			{
				if (item.m_type_id == type_id)
				{
					item.m_hide_cnt=0;
					return;
				}
				item = m_items[i++];
			}
		}

		//-----------------------------------------------------------------------------

		static public void popByTypeID(int type_id)
		{
			int i = 0;
			TutItem item = m_items[i++];
			uint itemnum=1;
			while (item.m_name!=null)
			{
				if (item.m_type_id == type_id)
				{
					if (item.m_hide_cnt>0)
					{
						if (m_curr_trigger!=null)
						{
							if (SaveMgr.getTrackedItem(SaveMgr.TutorialId_First+itemnum)!=0)
							{
								// check
								return;
							}
							// tell the savemgr we saw it
							SaveMgr.setTrackedItem(SaveMgr.TutorialId_First+itemnum,1);
							SaveMgr.write();

							// level trigger one shot
							SectionInGame.m_game_mode = SectionInGame.Mode.ModeTutorialInfo;
	
							// setup the widget						
							m_info_root.setType(item);
						}
						item.m_hide_cnt = 0;
					}
					break;
				}
				item = m_items[i++];
				itemnum++;
			}
		}

		//-----------------------------------------------------------------------------

		static public void process( float frametime )
		{
			if (SectionInGame.m_game_mode == SectionInGame.Mode.ModeTutorialInfo)
			{
				// tutorial is on, don't allow toggle
				return;
			}
			//
			int wx=0;
			int wy=0;

			// always get this as it bypasses (not works thru) the shoot trigger fn
			Player.m_players[0].getCentre( ref wx, ref wy );

			// debounce the trigger (once we've entered a trigger)
			if (m_debounce_trigger!=null)
			{
				if (m_debounce_trigger.isInTrigger(wx,wy))
				{
					return;
				}
				m_debounce_trigger=null;
			}
			TutItem item;
			if (m_curr_trigger!=null)
			{
				item = m_items[ m_curr_trigger.m_type ];
				if (item.m_hide_cnt <= 0)
				{
					// toggled item's been popped :)
					m_curr_trigger=null;
					return;
				}
				int dist_to_trig= (m_curr_trigger.m_cx - wx) * (m_curr_trigger.m_cx - wx)
								+ (m_curr_trigger.m_cy - wy) * (m_curr_trigger.m_cy - wy);

				if (dist_to_trig > m_tutorial_latch_off_dist)
				{
					// moved too far away from the trigger
					m_curr_trigger = null;
					return;
				}

				if (m_curr_trigger.isInTrigger(wx,wy))
				{
					// level trigger one shot
					SaveMgr.setTrackedItem((uint)(SaveMgr.TutorialId_First+(m_curr_trigger.m_type+1)),1);
					SaveMgr.write();

					// setup the widget						
					m_info_root.setType(item);
					SectionInGame.m_game_mode = SectionInGame.Mode.ModeTutorialInfo;
				}
				return;
			}
			// nothing we're near yet.. does the trigger set nothing, or a dead item
			// (filter out)
			int i = 0;
			while (i < m_triggers_c)
			{
				TutTrigger t = m_triggers[i++];
				int type=t.m_type;
				if (type>=0)
				{
					item = m_items[ type ];
					if (item.m_hide_cnt > 0)
					{
						// unseen item, we'll demand complete entry to trigger (after that, the distance check applies)
						int dist_to_trig= (t.m_cx - wx) * (t.m_cx - wx)
										+ (t.m_cy - wy) * (t.m_cy - wy);

						if (dist_to_trig<m_tutorial_latch_on_dist)
						{
							m_curr_trigger = t;
							return;
						}
					}
				}
			}
		}

		//-----------------------------------------------------------------------------

		static private void renderWorld(int left=0, int top=0)
		{
			iRect dirty = new iRect();
			ViewManager.getClippingRegion( dirty );

			if (SectionInGame.m_game_mode == SectionInGame.Mode.ModeTutorialInfo)
			{
				// tutorial is on, don't allow toggle
				return;
			}

			if (m_curr_trigger != null)
			{
				int wx=m_curr_trigger.m_cx;
				int wy=m_curr_trigger.m_cy;

				wx=(wx-left);
				wx*=3;
				wx*=4;

				wy=(wy-top);
				wy*=3;
				wy*=4;

				TutItem item = m_items[ m_curr_trigger.m_type ];

				Sprites.SetColorF(uint.MaxValue);
				Font font=new Font(Game.m_font);
				font.m_halign=Font.HAlign.HAlign_Left;
				font.m_valign=Font.VAlign.VAlign_Centre;
			}
		}

		//-----------------------------------------------------------------------------

		static private void renderHud()
		{
		}

		//-----------------------------------------------------------------------------

		public static void initialise()
		{
			m_confirm_text=TranslationMgr.get("tutorial_confirm");
			int i = 0;
			TutItem item = m_items[i++];
			uint itemnum=1;
			while (item.m_name!=null)
			{
				item.m_screen_text = TranslationMgr.get("tutorial_label_"+item.m_name);
				item.m_description = TranslationMgr.get("tutorial_text_"+item.m_name);
				if (SaveMgr.getTrackedItem(SaveMgr.TutorialId_First+itemnum)!=0)
				{
					// already seen before
					item.m_hide_cnt=0;
				}
				else
				{
					// show 3 times :)
					item.m_hide_cnt=3;
				}
				item = m_items[i++];
				itemnum++;
			}
		}

		//-----------------------------------------------------------------------------

		public static WidgetBase buildUI( iRect r )
		{
			m_info_root = new TutorialInfoWidget(0,0,r.right-r.left,r.bottom-r.top);
			return(m_info_root);
		}

		public static WidgetBase buildOverlayUI( iRect r )
		{
			m_overlay_root = new TutorialOverlayWidget(0,0,r.right-r.left,r.bottom-r.top);
			return(m_overlay_root);
		}

		//-----------------------------------------------------------------------------
		private static void clearTrigger()
		{
			m_debounce_trigger=null;
			m_curr_trigger=null;
		}
	};
}
