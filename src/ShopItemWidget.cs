/*
 * Draws one shop list row with the product icon, name, a credit icon and the price or status, and
 * opens the matching info popup when tapped. Down, up and drag events are passed to the parent so
 * the list can scroll. The row also notes whether the finger moved far enough to count as a drag,
 * and a drag cancels the tap. ShopUI.m_shop_offline_type picks which of the two info popups gets
 * the product. Store products stay disabled and hidden until ShopMgr fills their online data.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;


namespace AlienBreed
{
	public class ShopItemWidget : ButtonWidget
	{
		const UInt32 ABTextColour = 0xa6f991ff;
		const UInt32 ABDisabledTextColour = 0x547c4fff;
		/// <summary>
		/// Vertical travel beyond which a touch counts as a drag rather than a tap.
		/// </summary>
		const int DragThreshold = 32;
		const int ItemHeight = 320;
		const int OutlineHeight = 384;
		const int CreditIconSize = 128;
		const int LeftMargin = 768;
		const int TopMargin = 16;
		const int RightMargin = 64;
		const int RightTextMargin = 64;
		const int BottomMargin = 16;
		const int InfoSize = 40;
		const int ButtonSize = 256;
		const int ButtonGap = 32;
		const int LockSize = 256;
		const int InfoPos = 72;

		private Texture2D 	m_icons, m_product_icons;
		private ShopMgr.PRODUCT_INFO m_pi;
		private	string		m_bought_text;
		private bool m_dragged;

		/// <summary>
		/// The row height is fixed at ItemHeight, and getHeight adds a 96 gap, so rows step by 416.
		/// </summary>
		public ShopItemWidget(int x,int y, int w, ShopMgr.PRODUCT_INFO pi ) : base( Game.m_button_edges_txtr, x, y, w, ShopItemWidget.ItemHeight, new iRect(0,0,1024,80, 1024,256) )
		{
			m_action_filter				= (uint)(WidgetBase.Action.Action_OnTouch | WidgetBase.Action.Action_OnDrag);
			m_icons						= Game.m_icons_txtr;
			m_product_icons				= Game.m_all_icons_txtr;
			m_double_draw_on_press		= true;
			m_dragged					= false;

			m_pi						= pi;
			m_bought_text				= TranslationMgr.get( "bought" );

			// Store products start disabled until their online info arrives; local products keep
			// the base button's enabled state.
			if( m_pi.m_product_id != null )		// currently online, not yet taken from the store
			{
				m_enabled					= m_pi.m_online_product_info;
			}
		}

		public override bool onDown(int touch_x,int touch_y)
		{
			base.onDown( touch_x, touch_y );

			m_dragged = false;

			// Each new touch clears the drag flag, and the parent also receives the press so it
			// can follow the gesture.
			return m_parent.onDown( touch_x, touch_y );
		}

		public override bool onUp()
		{
			// The parent is released first; a tap opens the info popup only if no drag was
			// recorded since onDown.
			m_parent.onUp();
			base.onUp();
			
			if( !m_dragged )
			{
				Game.play(SFX.SFX_SELECT);
				
				if( ShopUI.m_shop_offline_type )
				{
					ShopUI.m_shop_item_info_widget[0].setProduct( m_pi );
					ShopUI.m_shop_item_info_widget[0].m_visible = true;
				}
				else
				{
					ShopUI.m_shop_item_info_widget[1].setProduct( m_pi );
					ShopUI.m_shop_item_info_widget[1].m_visible = true;
				}
			}

			return true;
		}

		public override bool onDrag(int touch_x,int touch_y,int drag_x,int drag_y)
		{
			// Only vertical travel counts, e.g. a touch at y 500 dragged to y 460 gives 40, which
			// is above 32, so the release scrolls instead of selecting.
			int		offset = drag_y - touch_y;

			if( offset < 0 )
				offset = -offset;

			if( offset > DragThreshold )
			{
				m_dragged = true;
			}

		    return m_parent.onDrag( touch_x, touch_y, drag_x, drag_y );
		}
		
	   	public override int getHeight()
	   	{
			// Add a gap between each element
	   		return m_h + 96;
	   	}

		public override void process(float frametime)
		{
			// Rechecked on each call, so store rows appear once ShopMgr marks them as having
			// online info after the fetch.
			if( m_pi.m_product_id != null )
			{
				m_enabled					= m_pi.m_online_product_info;
				m_visible					= m_pi.m_online_product_info;
			}
		}

		public override void render(iRect clip)
		{
			Player.Inventory inv		= Player.m_inventories[0];

			base.render(clip);

			int text_h					= 65;
			bool bought					= false;
			UInt32 text_col				= m_enabled ? 0xffffffff : 0x808080ff;
			UInt32 cost_col				= m_enabled ? ShopItemWidget.ABTextColour : ShopItemWidget.ABDisabledTextColour;

			if( m_pi.m_type == (int)ShopMgr.ProductType.Type_Weapon )
			{
				if( (inv.m_available_weapons & (1<<m_pi.m_sub_type)) != 0 )
				{
					bought					= true;
				}
			}
			else if( m_pi.m_type == (int)ShopMgr.ProductType.Type_HandMap )
			{
				if( inv.m_has_map )
				{
					bought = true;
				}
			}

			Sprites.SetColorF( text_col );
			Sprites.SetAlphaMode( true );

			int x = m_screen_rect.left;
			int y = (m_screen_rect.top + m_h/2) - OutlineHeight/2;

			x = m_screen_rect.left;

			Texture2D product_icon_txtr = m_pi.m_type == (int)ShopMgr.ProductType.Type_Weapon ? Game.m_weapons_txtr : m_product_icons;

			// The icon is centred vertically on the row; for a row 320 high and a 256 icon it
			// starts 32 below the top.
			y = (m_screen_rect.top + m_screen_rect.bottom)/2 - m_pi.m_sizey/2;

			Sprites.AddSprite( product_icon_txtr, x, y, m_pi.m_sizex, m_pi.m_sizey,
				m_pi.m_uv.left / 65536.0f, m_pi.m_uv.top / 65536.0f, m_pi.m_uv.right / 65536.0f, m_pi.m_uv.bottom / 65536.0f );

			Font f2                     = new Font( Game.m_font );
        	f2.m_halign             = Font.HAlign.HAlign_Left;
        	f2.m_valign             = Font.VAlign.VAlign_Top;


			x = m_screen_rect.left + LeftMargin;
			y = (m_screen_rect.top + m_screen_rect.bottom)/2;
			f2.m_valign = Font.VAlign.VAlign_Centre;
			f2.print2( x, y, text_h, text_h, m_pi.m_name );
			
			x = m_screen_rect.left + LeftMargin;
			y = m_screen_rect.top + 308;
			f2.m_valign = Font.VAlign.VAlign_Bottom;

			// The credit icon's left edge sits at right minus 64 minus 256, two icon widths in
			// from the right margin.
			x = m_screen_rect.right - RightMargin - CreditIconSize * 2;
			y = (m_screen_rect.top + m_screen_rect.bottom - CreditIconSize)/2;

			Sprites.AddSprite( m_icons, x, y, CreditIconSize, CreditIconSize, 113.0f/128.0f, 48.0f/128.0f, 16.0f/128.0f, 16.0f/128.0f );

			Sprites.SetColorF( cost_col );

			// The price is right-aligned to the same x, so it ends where the credit icon begins.
			x = m_screen_rect.right - RightMargin - CreditIconSize * 2;
			y = (m_screen_rect.top + m_screen_rect.bottom)/2;
			f2.m_halign = Font.HAlign.HAlign_Right;
			f2.m_valign = Font.VAlign.VAlign_Centre;

			if( bought )
			{
				f2.print2( x, y, text_h, text_h, m_bought_text );
			}
			else
			{
				// Follows the info popup's order: owned first, then full health for med packs,
				// then the store price or UNAVAILABLE, then the local credit cost.
				if( m_pi.m_type == (int)ShopMgr.ProductType.Type_MedPack )
				{
					if( Player.m_inventories[0].m_health >= 100 )
					{
						f2.print2( x, y, text_h, text_h, TranslationMgr.get("inventory_item_full") );
					}
					else
					{
						if( m_pi.m_product_id != null )
						{
							if( m_pi.m_online_product_info && m_pi.m_online_price != null )
							{
								f2.print2( x, y, text_h, text_h, m_pi.m_online_price );
							}
							else
							{
								f2.print2( x, y, text_h, text_h, "UNAVAILABLE" );
							}
						}
						else
						{
							string s = string.Format( "{0:N0}", m_pi.m_cost );
							f2.print2( x, y, text_h, text_h, s );
						}
					}
				}
				else
				{
					if( m_pi.m_product_id != null )
					{
						if( m_pi.m_online_product_info && m_pi.m_online_price != null )
						{
							f2.print2( x, y, text_h, text_h, m_pi.m_online_price );
						}
						else
						{
							f2.print2( x, y, text_h, text_h, "UNAVAILABLE" );
						}
					}
					else
					{
						string s = string.Format( "{0:N0}", m_pi.m_cost );
						f2.print2( x, y, text_h, text_h, s );
					}
				}
			}
		}
	}
}
