/*
 * Popup showing one product's name, description and icon, with a confirm button labelled by its
 * price or status. setProduct must run before the popup is shown, because render and onConfirm
 * read the product it stores. It decides from the first player's inventory and the product's
 * online data whether the item is owned or available. onConfirm acts on those flags: it closes for
 * owned items, hands store items to the busy dialog, or spends credits through
 * ShopUI.purchaseProduct.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

using Sce.PlayStation.Core.Audio;

namespace AlienBreed
{
	public class ShopItemInfoWidget : PromptWidget
	{
		public ShopMgr.PRODUCT_INFO m_pi;
		private string m_price_text;
		/// <summary>
		/// Set by setProduct; onConfirm checks owned before available.
		/// </summary>
		private bool m_is_available, m_is_purchased;

		private Texture2D 	m_icons;

		public ShopItemInfoWidget( int x, int y, int w, int h ) : base( x, y, w, h, "", "", "", null, null )
		{
			m_pi						= null;
			m_price_text				= null;
			m_btn_confirm.m_text		= m_price_text;
			m_btn_confirm.m_text_w		= 65;
			m_btn_confirm.m_text_h		= 65;
			m_is_available				= false;
			m_is_purchased				= false;

			m_icons						= Game.m_icons_txtr;
		}

		public void setProduct( ShopMgr.PRODUCT_INFO pi )
		{
			Player.Inventory inv		= Player.m_inventories[0];
			m_pi 						= pi;
			m_title						= pi.m_name;
			m_subtitle					= pi.m_description;
			m_is_purchased				= false;
			m_is_available				= true;

			m_btn_confirm.m_text_x_offset = -0.3f;

			if( m_pi.m_type == (int)ShopMgr.ProductType.Type_Weapon )
			{
				// A weapon is owned when bit m_sub_type of m_available_weapons is set, e.g. sub
				// type 3 tests mask 8.
				if( (inv.m_available_weapons & (1<<m_pi.m_sub_type)) != 0 )
				{
					m_is_purchased = true;
				}
			}
			else if( m_pi.m_type == (int)ShopMgr.ProductType.Type_HandMap )
			{
				if( inv.m_has_map )
				{
					m_is_purchased = true;
				}
			}

			if( m_is_purchased )
			{
				m_price_text = TranslationMgr.get( "bought" );
			}
			else
			{
				// A product id marks a store item, which is priced only after ShopMgr has filled
				// its online price; otherwise it cannot be bought.
				if( m_pi.m_product_id != null ) // online item
				{
					if( m_pi.m_online_product_info && m_pi.m_online_price != null )
					{
						m_price_text = m_pi.m_online_price;
					}
					else
					{
						m_price_text = "UNAVAILABLE";
						m_is_available = false;
					}
				}
				else 
				{
					if( m_pi.m_type == (int)ShopMgr.ProductType.Type_MedPack )
					{
						// Med packs cannot be bought at health 100 or more.
						if( Player.m_inventories[0].m_health >= 100 )
						{
							m_price_text = TranslationMgr.get("inventory_item_full");
							m_is_available = false;
							m_btn_confirm.m_text_x_offset = -0.24f;
						}
						else
						{
							// N0 formats the cost with digit grouping and no decimals, e.g. 10000
							// shows as 10,000 in a culture that uses commas.
							m_price_text = string.Format( "{0:N0}", m_pi.m_cost );
						}
					}
					else
					{
						m_price_text = string.Format( "{0:N0}", m_pi.m_cost );
					}
				}
			}

			m_btn_confirm.m_text			= m_price_text;
		}

		public override bool onConfirm( WidgetBase b )
		{
			Player.Inventory inv		= Player.m_inventories[0];

			if( m_is_purchased )
			{
				m_visible = false;
				return true;
			}
			else if( m_is_available )
			{
				// Store items reach this branch only after ShopMgr marked them with online info;
				// the busy dialog then polls the purchase until it ends.
				if( m_pi.m_online_product_info )	// STORE ITEM TAKEN FROM THE PS STORE
				{
					ShopBusyWidget dlg = (ShopBusyWidget)ShopUI.m_busy_dialog;
					if( dlg != null )
					{
						dlg.beginPurchase( m_pi );
					}

					m_visible = false;
					return true;
				}
				else
				{
					// Leaves this popup visible and records the product in
					// ShopUI.m_get_credits_product along with the get-credits prompt.
					if( m_pi.m_cost > inv.getCredits()) // can't afford purchase!
					{
						ShopUI.m_get_credits_prompt.m_visible = true;
						ShopUI.m_get_credits_product = m_pi;

						Game.play(SFX.SFX_PURCHASE_FAILED);
						return true;
					}

					ShopUI.purchaseProduct( m_pi );

					ShopUI.m_purchase_cnt++;

					if( ShopUI.m_shop_offline_type )
					{
						ShopUI.m_purchased_prompt[0].m_visible = true;
					}
					else
					{
						ShopUI.m_purchased_prompt[1].m_visible = true;
					}

					Game.play(SFX.SFX_PURCHASE_OK);
					m_visible = false;
				}

				return true;
			}

			m_visible = false;

			return true;
		}

		public override void render( iRect clip )
		{
			base.render( clip );

			Sprites.SetColorF( 0xffffffff );
			Sprites.SetAlphaMode( true );

			Font f2                     = new Font( Game.m_font );
        	f2.m_halign             = Font.HAlign.HAlign_Left;
        	f2.m_valign             = Font.VAlign.VAlign_Top;


			// The icon is centred horizontally, and its top sits at 1000 minus half its height,
			// e.g. 1000-128 = 872 for a 256-high icon.
			int x = (m_screen_rect.right + m_screen_rect.left - m_pi.m_sizex) / 2;
			int y = 1000-m_pi.m_sizey/2;

			Texture2D product_icon_txtr = m_pi.m_type == (int)ShopMgr.ProductType.Type_Weapon ? Game.m_weapons_txtr : Game.m_all_icons_txtr;

			Sprites.AddSprite( product_icon_txtr, x, y, m_pi.m_sizex, m_pi.m_sizey,
				m_pi.m_uv.left / 65536.0f, m_pi.m_uv.top / 65536.0f, m_pi.m_uv.right / 65536.0f, m_pi.m_uv.bottom / 65536.0f );

			if( !m_is_purchased && m_is_available )
			{
				iRect price_rect = new iRect();

				// The extra icon is placed right of the button's price text, only when those text
				// bounds can be obtained.
				if( m_btn_confirm.getTextBounds( price_rect, false ) )
				{
					x = price_rect.right + 96;
					y = price_rect.bottom - 256 + 8;

					Sprites.AddSprite( Game.m_icons_txtr, x, y, 128, 256,
						 0.75f, 0.5f, 0.125f, 0.25f);
				}
			}
		}

	}
}
