/*
 * Defines the menu widgets built on WidgetBase: a full-screen backdrop with an optional title,
 * text labels, a border frame with an optional back button, a vertically scrolling list with a
 * track indicator, text buttons, a confirm/cancel prompt, word-wrapped text, a toggle button and a
 * carousel button. Each widget keeps its layout in m_x, m_y, m_w and m_h and draws at
 * m_screen_rect through the Sprites and Font calls. VScrollTrackWidget reads its VScrollWidget's
 * m_top and m_item_height on every render, so the indicator always follows the list's current
 * scroll state. PromptWidget's buttons reach their owner through static callbacks that cast the
 * button's m_user_object back to the prompt.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;


namespace AlienBreed
{
	/// <summary>
	/// Full-screen menu backdrop; each process call asks Game to advance the background effect, and
	/// render draws the backdrop under the widget's children along with an optional title.
	/// </summary>
	public class ScreenRootWidget : WidgetBase
	{
		public Texture2D m_bitmap_bg;
		public String m_title;

		public ScreenRootWidget(int x, int y, int w, int h)
		{
			m_bitmap_bg = Game.m_ui_bg;
			m_x = x;
			m_y = y;
			m_w = w;
			m_h = h;
			m_title = null;
		}
		public void setTitle(String title)
		{
			m_title = title;
		}

		override public void process(float frametime)
		{
			Game.requestProcessBackgroundEffect();
		}

		public override void render( iRect clip )
		{
			// In retro mode a sprite with no texture, colour 0 and alpha blending off covers the
			// widget's whole screen rect before the starfield is drawn; otherwise the normal
			// background is drawn. The interlace effect follows in both cases.
			if ( SaveMgr.isRetroMode() )
			{
				Sprites.SetColorF( 0 );
				Sprites.SetAlphaMode(false);
				Sprites.AddSprite( null, m_screen_rect.left, m_screen_rect.top, m_screen_rect.right - m_screen_rect.left,  m_screen_rect.bottom - m_screen_rect.top, 0.5f,0.5f,0,0 );
				Game.renderStarfield();
			}
			else
			{
				Game.drawBackground();
			}

			Game.drawInterlaceEffect();

			// Alpha is turned back on here because the retro branch left it off and the title text
			// is drawn next.
			Sprites.SetAlphaMode(true);

			if ( m_title != null )
			{
				int border = 88;
				Sprites.SetColorF(0xa6f991ff);
				// Alignment is set on a new Font built from Game.m_font, not on Game.m_font
				// itself. The title is anchored 88 px in from the left and 320 px down, at size
				// 80.
				Font f = new Font(Game.m_font);
				f.m_halign = Font.HAlign.HAlign_Left;
				f.m_valign = Font.VAlign.VAlign_Top;
				int x = m_screen_rect.left + border;
				int y = m_screen_rect.top + 320;
				int text_size = 80;
				f.print2( x, y, text_size,text_size, m_title );
				
			}

		}
	}

	/// <summary>
	/// Text label that draws m_text at an anchor picked from its font's alignment, wrapped to m_w
	/// when m_line_break is set.
	/// </summary>
	public class TextWidget : WidgetBase
	{
		public Font m_font;
		public String m_text;
		public int m_buff_size;
		public UInt32 m_text_colour;
		public int m_text_size;
		public bool m_line_break;

		public void setText(String text)
		{
			m_text = text;
		}

		/// <summary>
		/// Shared by both constructors. A null text becomes an empty string, so render always has a
		/// string to print.
		/// </summary>
		public void initialise(int x=0,int y=0,int w=64,int h=64,String text=null,Font font=null,int text_size=64,UInt32 text_colour=0xffffffff,bool line_break=false)
		{
			m_x = x;
			m_y = y;
			m_w = w;
			m_h = h;
			m_buff_size =0;
			m_text = null;
			if ( text == null )
			{
				text = "";
			}
			m_text_size = text_size;
			m_text_colour = text_colour;
			m_line_break = line_break;

			m_font = new Font(font);

			setText( text );
		}

		public TextWidget()
		{
			initialise();
		}
		public TextWidget(int x,int y,int w,int h,String text,Font font, int text_size,UInt32 text_colour, bool line_break)
		{
			initialise(x,y,w,h,text,font,text_size,text_colour,line_break);
		}

		~TextWidget()
		{
			m_text = null;
			m_font = null;
		}

		public override void render( iRect clip )
		{
			Sprites.SetColorF( m_text_colour );


			int x;
			// The anchor matches the alignment: left edge, midpoint or right edge. For example,
			// left 100 and right 300 with centre alignment gives x = 200. Unknown values fall back
			// to the left edge, and to the top edge in the vertical switch below.
			switch (m_font.m_halign)
			{
			case Font.HAlign.HAlign_Left:
				x = m_screen_rect.left;
				break;
			case Font.HAlign.HAlign_Centre:
				x = (m_screen_rect.left+m_screen_rect.right)>>1;
				break;
			case Font.HAlign.HAlign_Right:
				x = m_screen_rect.right;
				break;
			default:
				x = m_screen_rect.left;
				break;
			}

			int y;
			switch (m_font.m_valign)
			{
			case Font.VAlign.VAlign_Top:
				y = m_screen_rect.top;
				break;
			case Font.VAlign.VAlign_Centre:
				y = (m_screen_rect.top+m_screen_rect.bottom)>>1;
				break;
			case Font.VAlign.VAlign_Bottom:
				y = m_screen_rect.bottom;
				break;
			default:
				y = m_screen_rect.top;
				break;
			}

			// With line breaks on, the text wraps at the widget width m_w.
			if ( m_line_break)
			{
				m_font.print2Break( x, y,m_text_size,m_text_size, m_w, m_text,-1);
			}
			else
			{
				m_font.print2( x, y,m_text_size,m_text_size, m_text );
			}
		}
	}

	/// <summary>
	/// Non-interactive frame (action filter 0) drawn as a top strip and a bottom strip from one
	/// texture, with an optional back button.
	/// </summary>
	public class BorderWidget : WidgetBase
	{
		public Texture2D	m_bitmap_borders;
		public bool	m_ignore_aspect;

        public BorderWidget(int x,int y,int w,int h,ButtonWidget.cbButton cb_back)
		{
			m_bitmap_borders = Game.m_borders_txtr;
			m_x = x;
			m_y = y;
			m_w = w;
			m_h = h;

			m_action_filter = 0x00;

			m_ignore_aspect = true;

			if ( cb_back != null )
			{
				// As a result of scaling these screens we need to stretch the size of this button.
				int max_w = 128 * m_w / 2048;
				ButtonWidget b = new ButtonWidget( Game.m_icons_txtr, 0, m_h - max_w, max_w,max_w,new iRect(0,128,128,128,512,512), null,  cb_back );
				addChildLast(b);

			}
		}


		/// <summary>
		/// The top strip samples the upper half of the texture (v 0 to 0.5), and the bottom strip
		/// samples from row 257 of 512 downward. Both span the full texture width.
		/// </summary>
		override public void render( iRect clip )
		{
			Sprites.SetColorF(0xffffffff);
			Sprites.SetAlphaMode(true);
			
			float x_left;
			float y_top;
			float w = m_w;
			float h;

			// m_ignore_aspect is set true in the constructor, so the strips are 512 high unless it
			// is changed later. Otherwise the height is 256*m_w/2048, computed in integers before
			// the cast: m_w 2048 gives 256.
			if ( m_ignore_aspect )
			{
				h = 512.0f;
			}
			else
			{
				h = (float) ( 256 * m_w / 2048 ) ;
			}

			x_left = m_screen_rect.left;
			y_top =  m_screen_rect.top;

			
			Sprites.AddSprite( m_bitmap_borders,(int)x_left,(int)y_top,(int)w,(int)h,0,0,1,0.5f);

			float x_right;
			float y_bottom;

			w = m_w;

			if ( m_ignore_aspect )
			{
				h = 512.0f;
			}
			else
			{
				h = (float) ( 256 * m_w / 2048 );
			}
			
			// The bottom strip is one pixel shorter and placed at bottom - h, so its lower edge
			// lines up with the widget's bottom.
			h -= 1.0f;

			x_right =  m_screen_rect.left;
			y_bottom = m_screen_rect.bottom - h;

			Sprites.AddSprite( m_bitmap_borders,(int)x_right,(int)y_bottom,(int)w,(int)h, 0,(float)257 / 512,1,0.5f);
		}
	}


	/// <summary>
	/// Vertically scrolling list with drag and fling. Items are also added as children, and
	/// clipping hides the parts that fall outside the view.
	/// </summary>
	public class VScrollWidget : WidgetBase
	{

		// list item management.
		public List<WidgetBase>	m_list_items = new List<WidgetBase>();
		public int	m_item_height;

		// scrolling state
		public int	m_top;
		public int	m_top_on_touch;
		public int	m_last_top;
		public bool m_touched;
		public float m_vel;
		public int m_padding=0;

        public VScrollWidget(int x, int y, int w, int h, int padding = 0) : base(x, y, w, h)
        {
			m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag); // touch and slide interaction.
			m_clip_children = true;
			m_padding = padding;
            m_item_height = 0;
            m_touched = false;
			m_vel = 0.0f;
			// Both m_item_height and the item count are zero at this point, so this sets m_top to
			// 0.
			setScrollPos(0);

		}

		// internal list state

		public void layoutChanged()
		{
			m_item_height = m_padding;
			for ( int i = 0; i < m_list_items.Count; i++ )
			{
				if ( m_list_items[i].m_visible )
				{
					m_item_height += m_list_items[i].getHeight();
				}
			}
		}

		/// <summary>
		/// Returns the new item's index. Its m_y is only set on the next setScrollPos call.
		/// </summary>
		public int addListItem( WidgetBase w )
		{
			m_list_items.Add(w);
			addChildLast( w );

			layoutChanged();

			return m_list_items.Count - 1;
		}

		/// <summary>
		/// The upper clamp runs before the lower one, so content shorter than the view always ends
		/// at 0. For example, with m_item_height 1500 and m_h 1000, a pos of 800 becomes 500.
		/// </summary>
		public void setScrollPos( int pos )
		{
			m_top = pos;
			if ( m_top > m_item_height - m_h )
			{
				m_top = m_item_height - m_h;
			}
			if ( m_top < 0 )
			{
				m_top = 0;
			}

			// Items are stacked from -m_top down. A hidden item gets the same y as the next item
			// but does not move y forward.
			int y = -m_top;
			for ( int i = 0; i < m_list_items.Count; i++ )
			{
				m_list_items[i].m_y = y;
				if ( m_list_items[i].m_visible )
				{
					y += m_list_items[i].getHeight();
				}
			}
		}

		/// <summary>
		/// Scrolls so that item ix starts at the top, using the summed heights of the visible items
		/// before it. An ix past the end is clamped to the count, and ix 0 or below gives 0.
		/// setScrollPos may still clamp the result near the end of the list.
		/// </summary>
		virtual public void setTopItem( int ix )
		{
			int new_top = 0;

			if ( m_list_items.Count < ix )
			{
				ix = m_list_items.Count;
			}

			for ( int i = 0; i < ix; i++ )
			{
				if ( m_list_items[i].m_visible )
				{
					new_top += m_list_items[i].getHeight();
				}
			}

			setScrollPos( new_top );
		}

		// scroll interaction event handling

		override public bool onDown( int touch_x, int touch_y  ) 
		{
			// These snapshots feed both the drag offset and the per-frame velocity measured in
			// process.
			m_touched = true;
			m_top_on_touch = m_top;
			m_last_top = m_top;

			return true;
		}

		override public bool onDrag( int touch_x, int touch_y, int drag_x, int drag_y )
		{
			// The offset is measured from the touch-down point and applied to the top saved at
			// touch time, so small per-event errors don't add up. Dragging the finger down 100 px
			// lowers m_top by 100, so the content follows the finger.
			int total_drag = drag_y-touch_y;

			setScrollPos( m_top_on_touch-total_drag );
			return true;
		}

		override public bool onUp() 
		{
			// Releasing keeps the last measured m_vel, and process then plays it out as a fling.
			m_touched = false;
			return true;
		}

		// scroll update
		override public void process(float frametime)
		{
			// While touched, the velocity is the movement since the last frame divided by
			// frametime, with frametime floored at 0.01 so tiny frames don't inflate it: 20 px
			// over 0.016 s gives 1250 px/s. Once released, the position advances and the velocity
			// decays by 2000 px/s per second toward zero without changing sign, so 1250 px/s stops
			// after 0.625 s.
			float decel = 2000;

			if ( m_touched )
			{
				m_vel = m_top - m_last_top;
				if ( frametime < 0.01f )
				{
					m_vel /= 0.01f;
				}
				else
				{
					m_vel /= frametime;
				}
				m_last_top = m_top;
			}
			else
			{
				// The (int) cast truncates toward zero, so a step of less than one pixel leaves
				// m_top where it is.
				float new_top = m_top + m_vel * frametime;
				setScrollPos( (int)new_top );

				if ( m_vel > 0 )
				{
					m_vel -= decel * frametime;
					if ( m_vel < 0 )
					{
						m_vel = 0;
					}
				}
				else
					if ( m_vel < 0 )
					{
						m_vel += decel * frametime;
						if ( m_vel > 0 )
						{
							m_vel = 0;
						}
					}
			}
		}
	};


	/// <summary>
	/// Non-interactive scroll bar that draws a track sprite, then an indicator sprite whose size
	/// and position follow the linked VScrollWidget.
	/// </summary>
	public class VScrollTrackWidget : WidgetBase
	{
		public VScrollWidget	m_track_widget;

		Texture2D	m_bitmap;

		float m_uv_posx;
		float m_uv_posy;
		float m_uv_sizex;
		float m_uv_sizey;

		float m_uv_track_posx;
		float m_uv_track_posy;
		float m_uv_track_sizex;
		float m_uv_track_sizey;

		bool m_auto_hide;

		public VScrollTrackWidget(Texture2D bitmap, int x, int y, int w, int h,
				iRect indicator_uv,
				iRect track_uv,
				VScrollWidget track_widget,
				bool auto_hide=false)
		{
			m_bitmap = bitmap;

			m_x = x;
			m_y = y;
			m_w = w;
			m_h = h;

			m_action_filter = 0x00; // no interaction

			m_track_widget = track_widget;
			m_auto_hide = auto_hide;

			// Each iRect field is divided by 1<<16 to give a float texture coordinate. right and
			// bottom are passed to AddSprite as the size arguments.
			m_uv_posx = (float)(indicator_uv.left)  / (float)(1<<16);
			m_uv_posy = (float)(indicator_uv.top)  / (float)(1<<16);
			m_uv_sizex = (float)(indicator_uv.right)  / (float)(1<<16);
			m_uv_sizey = (float)(indicator_uv.bottom)  / (float)(1<<16);

			m_uv_track_posx = (float)(track_uv.left)  / (float)(1<<16);
			m_uv_track_posy = (float)(track_uv.top)  / (float)(1<<16);
			m_uv_track_sizex = (float)(track_uv.right)  / (float)(1<<16);
			m_uv_track_sizey = (float)(track_uv.bottom)  / (float)(1<<16);

		}
			
		public override void render( iRect clip )
		{
			// When there is no linked list, nothing is drawn.
			if ( m_track_widget != null )
			{
				int top = m_track_widget.m_top;
				int client_height = m_track_widget.getHeight();
				int item_height = m_track_widget.m_item_height;

				if ( (item_height < client_height) && m_auto_hide )
				{
					// dont render.
					return;
				}
				// The indicator height is the visible fraction of the track: with m_h 400, a view
				// of 1000 and content of 4000 it is 100. With empty content it stays at m_h, and
				// it is never taller than m_h.
				int ind_height = m_h;

				if ( item_height!= 0 )
				{
					ind_height = m_h*client_height / item_height;
				}

				if ( m_h < ind_height )
				{
					ind_height = m_h;
				}

				int ind_y = 0;
				// The indicator's offset is the scroll fraction times the free track length. With
				// the numbers above and top 1500, it is 300*1500/3000 = 150. Skipping this when
				// the content fits avoids dividing by zero or a negative range.
				if ( item_height > client_height )
				{
					ind_y = (m_h-ind_height) * top / (item_height-client_height);
				}

				Sprites.SetColorF( 0xffffffff );
				Sprites.SetAlphaMode(true);
				// render the widget itself
				Sprites.AddSprite( m_bitmap, m_screen_rect.left,m_screen_rect.top, m_w, m_h, m_uv_track_posx,m_uv_track_posy,m_uv_track_sizex,m_uv_track_sizey );
				// render the indicator
				Sprites.AddSprite( m_bitmap, m_screen_rect.left,m_screen_rect.top+ind_y, m_w,ind_height, m_uv_posx,m_uv_posy,m_uv_sizex,m_uv_sizey );

			}
		}
	}

	/// <summary>
	/// Button drawn from a texture region with centred text on top. It reports presses through
	/// optional down and up delegates.
	/// </summary>
	public class TextButtonWidget : WidgetBase
	{
		public int			m_text_w;
		public int			m_text_h;
		public float		m_text_x_offset;

		UInt32 m_base_colour;
		UInt32	m_text_colour;

		Texture2D	m_bitmap;
		iRect		m_uv = new iRect();


		/// <summary>
		/// The delegate's return value becomes the result of onDown or onUp. Without a delegate,
		/// both return false.
		/// </summary>
		public delegate bool cbTextButton(WidgetBase w);
		cbTextButton m_cbDown;
		cbTextButton m_cbUp;

		Font m_font;
		public string m_text;

		bool m_pressed;
		
		public bool m_double_draw_on_press;

		void initialise(	Texture2D bitmap=null,
			                int x=0,int y=0,int w=64,int h=64,
			                iRect uv=null,
			                cbTextButton cb_down=null, cbTextButton cb_up=null,Font font=null,int text_w=0,int text_h=0,string text=null)
		{
			m_base_colour = 0xffffffff;
			m_text_colour = 0xffffffff;
			m_bitmap = bitmap;
			// When uv is null, the default empty iRect is kept.
			if ( uv!= null)
			{
				m_uv = uv;
			}
			m_x = x;
			m_y = y;
			m_w = w;
			m_h = h;
			m_cbDown = cb_down;
			m_cbUp = cb_up;
			m_font = new Font(font);
			// Centre alignment is forced so the text anchor in render and getTextBounds is the
			// button centre.
			m_font.m_valign = Font.VAlign.VAlign_Centre;
			m_font.m_halign = Font.HAlign.HAlign_Centre;
			m_text_w = text_w;
			m_text_h = text_h;
			m_text_x_offset = 0;
			m_text = text;
			m_double_draw_on_press = false;

			m_pressed = false;

		}

		public TextButtonWidget()
		{
			initialise();
		}
		public TextButtonWidget(Texture2D bitmap, int x,int y, int w, int h, iRect uv, Font font,int text_w,int text_h, string text )
		{
			initialise( bitmap, x,y,w,h,uv,null,null,font,text_w,text_h,text );
		}

		public TextButtonWidget(Texture2D bitmap, int x,int y, int w, int h, iRect uv, cbTextButton cb_down, cbTextButton cb_up, Font font,int text_w,int text_h, string text )
		{
			initialise( bitmap, x,y,w,h,uv,cb_down,cb_up,font,text_w,text_h,text );
		}

		~TextButtonWidget()
		{
			if ( m_font != null )
			{
				m_font = null;
			}
		}

		override public bool onDown( int touch_x, int touch_y )
		{
			// m_pressed changes before the callback runs, so a callback already sees the new press
			// state.
			m_pressed = true;
			if ( m_cbDown != null )
			{
				return m_cbDown(this);
			}
			return false;
		}

		override public bool onUp()
		{
			m_pressed = false;
			if ( m_cbUp != null )
			{
				return m_cbUp(this);
			}

			return false;
		}

		public override void render( iRect clip )
		{
			// When there is no bitmap, nothing is drawn, and that includes the text.
			if ( m_bitmap != null )
			{
				Sprites.SetColorF( m_base_colour );

				int num_renders=1;
				// While pressed with double draw enabled, the same sprite is added twice in the
				// same place.
				if ( m_pressed && m_double_draw_on_press )
				{
					num_renders = 2;
				}

				for ( int i=0;i<num_renders;i++ )
				{
					Sprites.AddSprite( m_bitmap, m_screen_rect.left, m_screen_rect.top, m_w, m_h,
						(float)(m_uv.left) / (1<<16), (float)(m_uv.top) / (1<<16) , (float)(m_uv.right) / (1<<16), (float)(m_uv.bottom) / (1<<16) );
				}

				if ( m_text != null && m_font != null )
				{
					Sprites.SetColorF( m_text_colour );

					int x = ( m_screen_rect.left + m_screen_rect.right ) / 2;
					// The offset is a fraction of the button width: -0.3 on a 1000 px button moves
					// the text 300 px left.
					if ( m_text_x_offset != 0.0f )
					{
						x += (int)( m_text_x_offset * ( m_screen_rect.right - m_screen_rect.left ) );
					}
					int y = ( m_screen_rect.top + m_screen_rect.bottom ) / 2;
					m_font.print2( x,y,m_text_w,m_text_h, m_text );
				}
			}
		}

		/// <summary>
		/// Computes the text box from the same anchor render uses, measured with the font. The
		/// parent-relative option subtracts m_x and m_y. With null text, r is left unchanged and
		/// the method returns false. Halving the width with integer division drops one pixel when
		/// len is odd.
		/// </summary>
		virtual public bool getTextBounds( iRect r, bool parent_relative )
		{
			if ( m_text != null )
			{
				int x = ( m_screen_rect.left + m_screen_rect.right ) / 2;
				if ( m_text_x_offset != 0.0f )
				{
					x += (int)( m_text_x_offset * ( m_screen_rect.right - m_screen_rect.left ) );
				}
				int y = ( m_screen_rect.top + m_screen_rect.bottom ) / 2;
				if ( parent_relative )
				{
					x-=m_x;
					y-=m_y;
				}

				int len = m_font.getLenSubPixel(m_text_w,m_text_h,m_text);
				int height = m_font.getHeight2(m_text_h);
				
				r.left = x - len/2;
				r.right =x + len/2;
				r.top = y - height/2;
				r.bottom = y + height/2; 

				return true;
			}
			return false;
		}
	};


	/// <summary>
	/// Full-screen prompt with a title, an optional subtitle, and either a confirm/cancel pair or a
	/// single confirm button. The result is passed to m_on_pressed as true or false.
	/// </summary>
	public class PromptWidget : WidgetBase
	{
		const UInt32 ABTextColour = 0x91F9A6ff;

		public string	m_title;
		public string	m_subtitle;

		public delegate bool cbprompt(bool confirmed);
		cbprompt m_on_pressed;
		bool m_remove_on_press;
		bool m_hide_on_press;

		public TextButtonWidget m_btn_confirm;
		public TextButtonWidget m_btn_cancel;
		Texture2D	m_bitmap;

		/// <summary>
		/// The cast relies on the constructor having set each button's m_user_object to this
		/// prompt.
		/// </summary>
		static bool onConfirmStatic(WidgetBase b)
		{
			PromptWidget s = (PromptWidget)b.m_user_object;
			return s.onConfirm(b);
		}

		static bool onCancelStatic(WidgetBase b)
		{
			PromptWidget s = (PromptWidget)b.m_user_object;
			return s.onCancel(b);
		}


		/// <summary>
		/// Runs the callback with true, then removes the prompt or, failing that, hides it; removal
		/// wins when both flags are set. The constructor sets only hiding. onCancel follows the
		/// same order with false and the back sound.
		/// </summary>
		public virtual bool onConfirm(WidgetBase b)
		{
			if ( m_on_pressed != null )
			{
				m_on_pressed(true);
			}
			if ( m_remove_on_press )
			{
				remove();
			}
			else
				if ( m_hide_on_press )
				{
					m_visible = false;
				}
			Game.play( SFX.SFX_SELECT );
			return true;
		}

		public virtual bool onCancel(WidgetBase b)
		{
			if ( m_on_pressed != null )
			{
				m_on_pressed(false);
			}
			if ( m_remove_on_press )
			{
				remove();
			}
			else
				if ( m_hide_on_press )
				{
					m_visible = false;
				}
			Game.play( SFX.SFX_BACK );

			return true;
		}



		public PromptWidget(int x, int y, int w, int h, string title,string subtitle, 
		    string msg_confirm, string msg_cancel,cbprompt on_pressed) : base( x, y, w, h )
		{
			m_bitmap = Game.m_icons_txtr;

			m_title = title;
			m_subtitle = subtitle;
			m_on_pressed = on_pressed;
			m_remove_on_press = false;
			m_hide_on_press = true;

			// Both values scale with width: w 2048 gives a margin of 758 and a border_width of
			// (2048-758)*2048/2048 = 1290, which is capped at 2048.
			int margin = 758 * w / 2048;
			int btn_y = 2200;

			int border_width = ( w - margin ) * 2048 / w;
			if ( border_width > 2048 )
			{
				border_width = 2048;
			}



			m_btn_confirm=null;
			m_btn_cancel=null;
			// With both labels present, two 1144-wide buttons sit 16 px either side of the centre
			// line, 32 px apart. Both buttons use the up callback, so they fire on release.
			if ( msg_confirm!= null && msg_cancel!= null)
			{
				m_btn_confirm = new TextButtonWidget( Game.m_button_edges_txtr,w/2-1144-16,btn_y,1144,320,new iRect(0,192,572,160,2048,512),null,onConfirmStatic,Game.m_font,50,50,msg_confirm );

				m_btn_cancel = new TextButtonWidget( Game.m_button_edges_txtr,w/2+16,btn_y,1144,320,new iRect(0,192,572,160,2048,512),null,onCancelStatic,Game.m_font,50,50,msg_cancel );

				addChildLast(m_btn_confirm);
				addChildLast(m_btn_cancel);

				m_btn_confirm.m_user_object=this;
				m_btn_confirm.m_double_draw_on_press = true;

				m_btn_cancel.m_user_object=this;
				m_btn_cancel.m_double_draw_on_press = true;

			}
			else
			{
				// With a label missing, one confirm button runs from the margin to the right edge.
				// Its texture width is border_width and its text is shifted left by 0.3 of the
				// button width.
				m_btn_confirm = new TextButtonWidget( Game.m_button_edges_txtr,margin,btn_y,w-margin,320,new iRect(0,0,border_width,160,2048,512),null,onConfirmStatic,Game.m_font,50,50,msg_confirm );

				m_btn_confirm.m_text_x_offset = -0.3f;

				m_btn_cancel = null;

				addChildLast(m_btn_confirm);

				m_btn_confirm.m_user_object=this;
				m_btn_confirm.m_double_draw_on_press = true;
			}
		}

		override public void render( iRect clip )
		{
			if ( SaveMgr.isRetroMode() )
			{
				Sprites.SetColorF( 0 );
				Sprites.SetAlphaMode(false);
				Sprites.AddSprite( null, m_screen_rect.left, m_screen_rect.top, m_screen_rect.right - m_screen_rect.left,  m_screen_rect.bottom - m_screen_rect.top, 0.5f,0.5f,0,0 );
				Game.renderStarfield();
			}
			else
			{
				Sprites.SetColorF( 0xffffffff );
				Game.drawBackground();
			}

			Game.drawInterlaceEffect();
			Sprites.SetAlphaMode(true);


			// background border
			Sprites.AddSprite( m_bitmap, 0,1000,m_w,32, 0.9765625f,0.0f,0.0078125f,0.03125f  );
			Sprites.AddSprite( m_bitmap, 0,2000,m_w,32, 0.9765625f,0.0f,0.0078125f,0.03125f  );

			Font font = new Font( Game.m_font );

			font.m_halign = Font.HAlign.HAlign_Centre;
			font.m_valign = Font.VAlign.VAlign_Bottom;

			int vx = (m_screen_rect.left+m_screen_rect.right)/2;
			int vy = (m_screen_rect.top+m_screen_rect.bottom)/2;
			int textw = 80;
			int subw = 50;

			if ( m_title != null )
			{
				Sprites.SetColorF( 0xffffffff );
				// With a subtitle, the title is bottom-aligned and the subtitle top-aligned at the
				// same centre y, so they meet on the centre line. Without one, the title is
				// centred on that line.
				if ( m_subtitle != null )
				{
					font.m_valign = Font.VAlign.VAlign_Bottom;
				}
				else
				{
					font.m_valign = Font.VAlign.VAlign_Centre;
				}
				font.print2(vx,vy,textw,textw,m_title);
			}

			if( m_subtitle != null )
			{
				Sprites.SetColorF( ABTextColour );
				font.m_valign = Font.VAlign.VAlign_Top;
				font.print2(vx,vy,subw,subw, m_subtitle);
			}

		}
	};


	/// <summary>
	/// Non-interactive wrapped text whose height grows to fit its text.
	/// </summary>
	public class BreakingTextWidget : WidgetBase
	{
		public UInt32	m_text_colour;
		public Font		m_font;
		int				m_text_width;
		int				m_text_height;
		public float	m_centre_offset;
		String			m_text;


		public BreakingTextWidget(int x, int y, int w, int h, Font font, UInt32 text_colour,int text_width,int text_height, string text)
		{
			m_x = x;
			m_y = y;
			m_w = w;
			m_h = h;

			m_action_filter = 0x00; // no interaction

			m_font = new Font(font);
			m_font.m_halign = Font.HAlign.HAlign_Left;
			m_font.m_valign = Font.VAlign.VAlign_Top;

			m_centre_offset = 0;

			m_text_colour = text_colour;

			m_text_width = text_width;
			m_text_height = text_height;

			setText(text);
		}

		/// <summary>
		/// Sets m_h to the result of getHeight2Break times the line height from getHeight2, for
		/// example 3 * 60 = 180. A null text is ignored, so the previous text and height remain.
		/// </summary>
		public virtual void setText( string text )
		{
			// calculate required height. [ inefficient but infrequent]
			if ( text != null )
			{
				m_text = text;
				int num_lines = m_font.getHeight2Break( m_text_width, m_w, m_text );
				int required_height = m_font.getHeight2( m_text_height );
				m_h = num_lines * required_height;
			}
		}

		override public void render( iRect clip )
		{
			Sprites.SetAlphaMode(true);
			Sprites.SetColorF(  m_text_colour );

			// m_centre_offset shifts the left edge by a fraction of the widget width.
			int x = m_screen_rect.left + (int)(m_centre_offset * (m_screen_rect.right-m_screen_rect.left) );


			// The vertical bounds of the clip rect are passed through with the text.
			m_font.print2BreakClip( x, m_screen_rect.top, m_text_width,m_text_height, m_w,m_text, clip.top, clip.bottom );

		}

	}

	/// <summary>
	/// Button that flips between two texture regions on each press.
	/// </summary>
	public class ToggleButtonWidget : ButtonWidget
	{
		public bool m_checked;

		/// <summary>
		/// Index 0 is the unchecked region and index 1 the checked one; m_checked picks which one
		/// is shown.
		/// </summary>
		iRect[]		m_uvs = new iRect[2];		// unselected, selected

		public ToggleButtonWidget()
		{
			m_uvs[0] = new iRect(0,0,64,64);
			m_uvs[1] = new iRect(0,0,64,64);
			m_checked = false;
		}

		public ToggleButtonWidget(Texture2D bitmap, int x, int y, int w, int h,
			          iRect uv_unchecked, iRect uv_checked, bool check,
			          cbButton cb_down, cbButton cb_up )
		{
			m_uvs[0] = uv_unchecked;
			m_uvs[1] = uv_checked;
			// The button starts with the region for the initial state.
			initialise(bitmap,x,y,w,h,m_uvs[check ? 1 : 0],cb_down,cb_up);
			m_checked = check;
		}

		override public bool onDown( int touch_x, int touch_y )
		{
			// State and region flip before the down callback runs, so the callback sees the new
			// value.
			m_checked = !m_checked;
			m_uv = m_uvs[m_checked?1:0];

			if ( m_cbDown != null )
			{
				return m_cbDown(this);
			}
			return false;
		}
	};

	/// <summary>
	/// Carousel button that stores a title and blurb for each display mode: index 0 holds the
	/// enhanced texts and index 1 the retro texts.
	/// </summary>
	public class MMCarouselButton : CarouselButton
	{
		private const int DragThreshold = 32;
		public bool m_dragged;
		public float m_scale;

		public String[] m_title = new String[2];
		public String[] m_blurb = new String[2];

		public MMCarouselButton( Texture2D txtr, int w, int h, iRect uv, cbButton cb_up, String enhanced_title, String enhanced_blurb, String retro_title, String retro_blurb) : base(txtr,w,h,uv,cb_up)
		{
			m_title[0] = enhanced_title;
			m_blurb[0] = enhanced_blurb;
			m_title[1] = retro_title;
			m_blurb[1] = retro_blurb;
		}
	}

}
