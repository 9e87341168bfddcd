/*
 * Shows a dimmed overlay with a status message while store work runs, then handles that work's
 * outcome. beginPurchase or beginGetProducts hands the work to the shared Game.m_shop_mgr and sets
 * the mode, and process polls the manager until isBusy turns false. It then reads isError to pick
 * the result. A successful purchase credits the first player's inventory, records and saves it,
 * and shows a ShopUI prompt, while a failure shows a failure prompt.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;


namespace AlienBreed
{
	class ShopBusyWidget : WidgetBase
	{

		public enum BuyMode
		{
			Mode_Idle,
			Mode_Buying,
			Mode_Failed,
			Mode_Success,
			Mode_GetProducts,

			Mode_Cnt
		};

		private ShopMgr.PRODUCT_INFO m_pi;
		/// <summary>
		/// Current step that process and render switch on; beginGetProducts only starts from
		/// Mode_Idle.
		/// </summary>
		private BuyMode m_mode;
		private float m_timer;

		public ShopBusyWidget( int x, int y, int w, int h )
		{
			m_action_filter				= (uint)(WidgetBase.Action.Action_OnTouch | WidgetBase.Action.Action_OnDrag);

			m_x							= x;
			m_y							= y;
			m_w							= w;
			m_h							= h;
			m_pi						= null;
			m_mode						= BuyMode.Mode_Idle;
			m_timer						= 0.0f;
			m_visible					= false;
		}

		/// <summary>
		/// A null product sets Mode_Failed and plays the failure sound without calling the manager,
		/// and returns false instead of true.
		/// </summary>
		public bool beginPurchase( ShopMgr.PRODUCT_INFO pi )
		{
			m_pi = pi;

			if( pi != null )
			{
				ShopMgr sm = Game.m_shop_mgr;

				sm.BuyProduct( m_pi );

				m_mode = BuyMode.Mode_Buying;
				m_visible = true;

				return true;
			}
			else
			{
				m_mode = BuyMode.Mode_Failed;
				Game.play( SFX.SFX_PURCHASE_FAILED );

				return false;
			}
		}

		public bool beginGetProducts()
		{
			// Ignored unless idle, so a fetch cannot restart over a fetch or purchase already
			// under way.
			if( m_mode == BuyMode.Mode_Idle )
			{
				if( Game.m_shop_mgr.getOnlineProducts() )
				{
					m_mode = BuyMode.Mode_GetProducts;
					m_visible = true;

					return true;
				}
			}

			return false;
		}

		public override void process(float frametime)
		{
			Player.Inventory inv		= Player.m_inventories[0];

			switch( m_mode )
			{
				case BuyMode.Mode_GetProducts:
				{
					// Stays in this mode, polling each call, until the manager finishes; only then
					// is the outcome read.
					if( Game.m_shop_mgr.isBusy() )
					{
						break;
					}

					m_visible = false;
					if( !Game.m_shop_mgr.isError() )
					{
						// OnlineShopWidgetBase checks this flag and skips its fetch once it is
						// set.
						ShopUI.m_got_products = true;
					}
					else
					{
						ShopUI.m_online_failed_prompt.m_visible = true;
					}

					m_mode = BuyMode.Mode_Idle;
					break;
				}
				case BuyMode.Mode_Buying:
				{
					if( Game.m_shop_mgr.isBusy() )
						break;

					if( !Game.m_shop_mgr.isError() )
					{
						// The online products shown are credit packs whose m_sub_type is the
						// credit amount, e.g. 20000 for the first pack, so the inventory gains
						// that many credits before the save is written.
						inv.addCredits( m_pi.m_sub_type );
						SaveMgr.addPurchasedCredits( m_pi.m_sub_type );

						SaveMgr.preserveInventory(inv);
						SaveMgr.write();

						Achievements.accrueProgress( Achievements.AchId.LetMeSpongeSomeCash, 1 );
						Hud.reset( false );

						ShopUI.m_purchased_prompt[1].m_visible = true;
						Game.play(SFX.SFX_PURCHASE_OK);
						m_visible = false;
						m_mode = BuyMode.Mode_Idle;
					}
					else
					{
						ShopUI.m_purchase_failed_prompt.m_visible = true;
						Game.play(SFX.SFX_PURCHASE_FAILED);
						m_visible = false;
						m_mode = BuyMode.Mode_Idle;
					}
					break;
				}

				case BuyMode.Mode_Idle:
				{
					break;
				}
				// Mode_Failed and Mode_Success land here and hide the overlay once m_timer counts
				// down to zero or below.
				default:
				{	
					m_timer -= frametime;

					if( m_timer <= 0.0f )
					{
						m_visible = false;
						m_mode = BuyMode.Mode_Idle;
					}

					break;
				}
			}
		}

		public override void render( iRect clip )
		{
			Sprites.SetAlphaMode( true );
			// A translucent dark fill over the whole widget rectangle goes under the centred
			// status text.
			Sprites.SetColorF( 0x00000080 );
			Sprites.AddSprite( null, m_screen_rect.left, m_screen_rect.top, m_screen_rect.right-m_screen_rect.left, m_screen_rect.bottom-m_screen_rect.top,
				0.5f, 0.5f, 0.0f, 0.0f );

			int x = (m_screen_rect.right+m_screen_rect.left)/2;
			int y = (m_screen_rect.bottom+m_screen_rect.top)/2;

			Sprites.SetColorF( 0xffffffff );

			Font f2             = new Font( Game.m_font );
        	f2.m_halign         = Font.HAlign.HAlign_Centre;
        	f2.m_valign         = Font.VAlign.VAlign_Centre;

			switch( m_mode )
			{
				case BuyMode.Mode_GetProducts:
				{
					f2.print2( x, y, 56, 56, TranslationMgr.get("psm_get_prod_info") );
					break;
				}
				case BuyMode.Mode_Buying:
				{
					f2.print2( x, y, 56, 56, TranslationMgr.get("shop_buying") );
					break;
				}
				case BuyMode.Mode_Success:
				{
					f2.print2( x, y, 56, 56, TranslationMgr.get("shop_success") );
					break;
				}
				case BuyMode.Mode_Failed:
				{
					f2.print2( x, y, 56, 56, TranslationMgr.get("shop_failed") );
					break;
				}
			}
		}
	}
}
