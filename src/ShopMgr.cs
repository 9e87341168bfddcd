/*
 * Holds the shop's product tables and runs in-app store work as a state machine advanced by
 * repeated process calls. getOnlineProducts fetches product and ticket info, then copies store
 * prices into m_online_products. BuyProduct rereads tickets, purchases when none is left to
 * consume, then consumes a ticket. Each step retries a few times before setting the error flag and
 * going back to Idle. Callers start the work, poll isBusy until it is false, then read isError;
 * process does nothing while the store dialog is running.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Services;

namespace AlienBreed
{
	public class ShopMgr
	{
		public enum ProductType
		{
			Type_None,
			Type_Weapon,
			Type_HandMap,
			Type_AmmoPack,
			Type_MedPack,
			Type_KeyPack,
			Type_LifePack,
			Type_CreditPack,

			Type_Cnt
		};

		/// <summary>
		/// Integer aliases of the ProductType values stored in PRODUCT_INFO.m_type.
		/// </summary>
		public const int PRODUCT_WEAPON = (int)ProductType.Type_Weapon;
		public const int PRODUCT_MAP = (int)ProductType.Type_HandMap;
		public const int PRODUCT_AMMO = (int)ProductType.Type_AmmoPack;
		public const int PRODUCT_FIRSTAID = (int)ProductType.Type_MedPack;
		public const int PRODUCT_KEY = (int)ProductType.Type_KeyPack;
		public const int PRODUCT_EXTRA_LIFE = (int)ProductType.Type_LifePack;

		/// <summary>
		/// Steps of process; Idle means no store work is pending.
		/// </summary>
		public enum State
		{
			Idle,
			GetProductInfo,
			GetTicketInfo,
			ReadyData,
			PrePurchase,
			Purchase,
			Consume,
			WaitConsume,
		};

		private ShopMgr.State m_state;

		/// <summary>
		/// One shop entry; a null m_product_id marks a product bought with in-game credits, and a
		/// non-null id is looked up in the store's product list.
		/// </summary>
		public class PRODUCT_INFO
		{
			public string		m_name;
			public string		m_description;
			public string		m_product_id;
			public int			m_type;
			/// <summary>
			/// For weapons this is the bit index in m_available_weapons; for credit packs it is the
			/// credit amount granted.
			/// </summary>
			public int			m_sub_type;
			public int			m_cost;
			public iRect		m_uv;
			public int			m_sizex;
			public int			m_sizey;

			/// <summary>
			/// Both are filled by ReadyData, only for products the store lists as consumable with a
			/// price.
			/// </summary>
			public bool			m_online_product_info;
			public string		m_online_price;

			public PRODUCT_INFO( string n, string d, string pid, ProductType t, int st, int c, iRect uv, int sx, int sy)
			{
				m_name						= n;
				m_description				= d;
				m_product_id				= pid;
				m_type						= (int)t;
				m_sub_type					= st;
				m_cost						= c;
				m_uv						= uv;
				m_sizex						= sx;
				m_sizey						= sy;

				m_online_product_info		= false;
				m_online_price				= null;
			}
		}


		/// <summary>
		/// Local catalogue, ending in a Type_None entry with a null name.
		/// </summary>
		public static ShopMgr.PRODUCT_INFO [] m_products = new PRODUCT_INFO[]
		{

			new PRODUCT_INFO( "med_pack_name",				"med_pack_info",				null, 										ProductType.Type_MedPack,		0, 		500,		new iRect( 5,0, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "hand_map_name",				"hand_map_info",				null, 										ProductType.Type_HandMap, 		0, 		10000,		new iRect( 2,2, 1,1, 8,8),		256,256 ),

			new PRODUCT_INFO( "ammo_name_x4",				"ammo_pack_info_x4",			null, 										ProductType.Type_AmmoPack,		4, 		2500,		new iRect( 3,2, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "ammo_name_x10",				"ammo_pack_info_x10",			null, 										ProductType.Type_AmmoPack,		10, 	6000,		new iRect( 4,2, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "ammo_name_x24",				"ammo_pack_info_x24",			null, 										ProductType.Type_AmmoPack,		24, 	14000,		new iRect( 5,2, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "ammo_name_x50",				"ammo_pack_info_x50",			null, 										ProductType.Type_AmmoPack,		50, 	28500,		new iRect( 6,2, 1,1, 8,8),		256,256 ),

			new PRODUCT_INFO( "key_pack_name_x2",			"key_pack_info_x2",				null, 										ProductType.Type_KeyPack,		2, 		1200,		new iRect( 4,1, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "key_pack_name_x6",			"key_pack_info_x6",				null, 										ProductType.Type_KeyPack,		6, 		3400,		new iRect( 5,1, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "key_pack_name_x15",			"key_pack_info_x15",			null, 										ProductType.Type_KeyPack,		15, 	8200,		new iRect( 6,1, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "key_pack_name_x35",			"key_pack_info_x35",			null, 										ProductType.Type_KeyPack,		35, 	18500,		new iRect( 7,1, 1,1, 8,8),		256,256 ),

			new PRODUCT_INFO( "life_pack_name_x1",			"life_pack_info_x1",			null, 										ProductType.Type_LifePack,		1, 		5000,		new iRect( 6,0, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "life_pack_name_x4",			"life_pack_info_x4",			null, 										ProductType.Type_LifePack,		4, 		18000,		new iRect( 7,0, 1,1, 8,8),		256,256 ),
			new PRODUCT_INFO( "life_pack_name_x10",			"life_pack_info_x10",			null, 										ProductType.Type_LifePack,		10, 	40000,		new iRect( 3,1, 1,1, 8,8),		256,256 ),

			new PRODUCT_INFO( "weapon_twinfire",			"rapid_fire",					null, 										ProductType.Type_Weapon,		1, 		25000,		Projectile.m_weapon_display_uvs[1],	680,340 ),
			new PRODUCT_INFO( "weapon_flamebow",			"rapid_fire",					null, 										ProductType.Type_Weapon,		2, 		25000,		Projectile.m_weapon_display_uvs[2],	680,340 ),
			new PRODUCT_INFO( "weapon_plasma",				"pump_action",					null, 										ProductType.Type_Weapon,		3, 		25000,		Projectile.m_weapon_display_uvs[3],	680,340 ),
			new PRODUCT_INFO( "weapon_flamethrower",		"flame_thrower",				null, 										ProductType.Type_Weapon,		4, 		25000,		Projectile.m_weapon_display_uvs[4],	680,340 ),
			new PRODUCT_INFO( "weapon_missile",				"triple_barrel",				null,										ProductType.Type_Weapon,		5, 		25000,		Projectile.m_weapon_display_uvs[5],	680,340 ),
			new PRODUCT_INFO( "weapon_laser",				"laser",						null,										ProductType.Type_Weapon,		6, 		25000,		Projectile.m_weapon_display_uvs[6],	680,340 ),

			new PRODUCT_INFO( "weapon_se_twinfire",			"rapid_fire",					null, 										ProductType.Type_Weapon,		7, 		25000,		Projectile.m_weapon_display_uvs[7],	680,340 ),
			new PRODUCT_INFO( "weapon_se_flamebow",			"rapid_fire",					null, 										ProductType.Type_Weapon,		8, 		25000,		Projectile.m_weapon_display_uvs[8],	680,340 ),
			new PRODUCT_INFO( "weapon_se_plasma",			"pump_action",					null, 										ProductType.Type_Weapon,		9, 		25000,		Projectile.m_weapon_display_uvs[9],	680,340 ),
			new PRODUCT_INFO( "weapon_se_flamethrower",		"flame_thrower",				null, 										ProductType.Type_Weapon,		10, 	25000,		Projectile.m_weapon_display_uvs[10], 680,340 ),
			new PRODUCT_INFO( "weapon_se_missile",			"triple_barrel",				null, 										ProductType.Type_Weapon,		11, 	25000,		Projectile.m_weapon_display_uvs[11], 680,340 ),
			new PRODUCT_INFO( "weapon_se_laser",			"laser",						null, 										ProductType.Type_Weapon,		12, 	25000,		Projectile.m_weapon_display_uvs[12], 680,340 ),
				
			new PRODUCT_INFO( null,					null,						null, 										ProductType.Type_None,		0, 				0,		new iRect( 0,0, 0,0 ),		0,0 ),
		};

		/// <summary>
		/// Store catalogue that ReadyData walks until the null-name entry; without that entry the
		/// loop would index past the end of the array.
		/// </summary>
		public static ShopMgr.PRODUCT_INFO [] m_online_products = new PRODUCT_INFO[]
		{
			new PRODUCT_INFO( "credit_pack_1_name",			"credit_pack_1_info",			"I0020K", 									ProductType.Type_CreditPack,	20000, 		0,			new iRect( 7,2, 1,1, 8,8 ),			256,256 ),
			new PRODUCT_INFO( "credit_pack_2_name",			"credit_pack_2_info",			"I0050K", 									ProductType.Type_CreditPack,	50000, 		0,			new iRect( 3,3, 1,1, 8,8 ),			256,256 ),
			new PRODUCT_INFO( "credit_pack_3_name",			"credit_pack_3_info",			"I0100K", 									ProductType.Type_CreditPack,	100000, 	0,			new iRect( 4,3, 1,1, 8,8 ),			256,256 ),
			new PRODUCT_INFO( "credit_pack_4_name",			"credit_pack_4_info",			"I0250K", 									ProductType.Type_CreditPack,	250000, 	0,			new iRect( 5,3, 1,1, 8,8 ),			256,256 ),
			new PRODUCT_INFO( "credit_pack_5_name",			"credit_pack_5_info",			"I1000K", 									ProductType.Type_CreditPack,	1000000,	0,			new iRect( 6,3, 1,1, 8,8 ),			256,256 ),

			new PRODUCT_INFO( null,							null,							null, 										ProductType.Type_None,		0, 				0,			new iRect( 0,0, 0,0 ),				0,0 ),
		};

		/// <summary>
		/// List being filled by the current fetch; it is non-null while a fetch is in progress and
		/// reset to null when the fetch ends.
		/// </summary>
		private ShopMgr.PRODUCT_INFO [] m_pi;
		/// <summary>
		/// Product being bought; it is non-null while a purchase is in progress.
		/// </summary>
		private ShopMgr.PRODUCT_INFO m_get_pi;

		public InAppPurchaseDialog m_IAPDialog;


		/*
		////////////////////////////////////////////////////////////////////////////
		/// Retrieve shop items that are online
		////////////////////////////////////////////////////////////////////////////
		*/
		public bool getOnlineProducts()
		{
			// already in progress?
			if( m_state == ShopMgr.State.GetProductInfo )
			{
				// A repeated call during a fetch reports success without restarting it.
				return true;
			}
			else
			{
				if( m_IAPDialog == null )
				{
					m_IAPDialog = new InAppPurchaseDialog();
				}

				if( m_IAPDialog != null )
				{
					m_pi = m_online_products;
					m_state = ShopMgr.State.GetProductInfo;

					// Allows two retries: the counter is pre-decremented (2, 1, 0), so the third
					// incomplete check reaches -1 and fails.
					m_trycount = 2;
					m_is_error = false;

					return true;
				}

				m_is_error = true;
				return false;
			}

		}

		/*
		////////////////////////////////////////////////////////////////////////////
		/// Initiates a purchase of the online product
		////////////////////////////////////////////////////////////////////////////
		*/
		public void BuyProduct( PRODUCT_INFO pi )
		{
			if( pi != null )
			{
				// Every stage's retry count is reset so a new purchase is not limited by an
				// earlier one; a null product leaves the state unchanged.
				m_get_pi = pi;
				m_state = ShopMgr.State.PrePurchase;
				m_trycount = 2;
				m_tryPcount = 2;
				m_tryCcount = 2;
				m_tryWcount = 2;
				m_is_error = false;
			}
		}

		public bool isBusy()
		{
			// Either pending reference or a non-Idle state counts as busy, so callers see the work
			// as finished only after process has cleared all three.
			if( m_pi != null )					// busy retrieving products
			{
				return true;
			}

			if( m_get_pi != null )				// busy buying a product
			{
				return true;
			}

			if( m_state != ShopMgr.State.Idle )	// busy doing something else!
			{
				return true;
			}

			return false;
		}

		public bool isError()
		{
			return m_is_error;
		}

		/// <summary>
		/// m_trycount limits info and ticket checks; the others limit Purchase, Consume and
		/// WaitConsume failures.
		/// </summary>
		private int m_trycount, m_tryPcount, m_tryCcount, m_tryWcount;
		private bool m_is_error;

		public void process()
		{
			if( m_IAPDialog != null )
			{
				// While the system dialog is on screen nothing advances; each step runs between
				// dialog sessions.
				if( m_IAPDialog.State == Sce.PlayStation.Core.Environment.CommonDialogState.Running )
					return;

				switch( m_state )
				{
					case ShopMgr.State.GetProductInfo:
					{
						// Each incomplete check asks the dialog again, and the next call, after
						// the dialog stops running, checks once more.
						if( !m_IAPDialog.IsProductInfoComplete )
						{
							if( --m_trycount < 0 )
							{
								m_is_error = true;
								m_state = ShopMgr.State.Idle;
								m_pi = null;
								break;
							}

							m_IAPDialog.GetProductInfo();
						}
						else
						{
							m_state = ShopMgr.State.GetTicketInfo;
							m_trycount = 2;
						}

						break;
					}
					case ShopMgr.State.GetTicketInfo:
					{

						if( !m_IAPDialog.IsTicketInfoComplete )
						{
							if( --m_trycount < 0 )
							{
								m_is_error = true;
								m_state = ShopMgr.State.Idle;
								m_pi = null;
								break;
							}

							m_IAPDialog.GetTicketInfo();
						}
						else
						{
							m_state = ShopMgr.State.ReadyData;
						}

						break;
					}
					case ShopMgr.State.ReadyData:
					{
						int i = 0;
						// Walks the catalogue up to the null-name terminator and copies the store
						// price into each entry the store lists as consumable with a price; other
						// entries keep their earlier values.
						ShopMgr.PRODUCT_INFO pi = m_pi[i++];
						while( pi.m_name != null )
						{
							int searchindex = m_IAPDialog.ProductList.IndexOf( pi.m_product_id );

							InAppPurchaseProduct invd = null;
							if( searchindex >= 0 && searchindex < m_IAPDialog.ProductList.Count )
							{
								invd = m_IAPDialog.ProductList[searchindex];
							}

							if( invd != null )
							{
								if( invd.TicketType == InAppPurchaseTicketType.Consumable )
								{
									if( invd.Price != null )
									{
										pi.m_online_product_info = true;
										pi.m_online_price = invd.Price;
									}
								}
							}

							pi = m_pi[i++];
						}

						// Clearing m_pi is what makes isBusy report the fetch as done.
						m_state = ShopMgr.State.Idle;
						m_pi = null;
						break;
					}
					case ShopMgr.State.PrePurchase:
					{
						// Tickets are reread first, so an unconsumed ticket from an earlier
						// purchase is consumed instead of being bought again.
						if( !m_IAPDialog.IsTicketInfoComplete )
						{
							if( --m_trycount < 0 )
							{
								m_is_error = true;
								m_state = ShopMgr.State.Idle;
								m_get_pi = null;
								break;
							}

							m_IAPDialog.GetTicketInfo();
						}
						else
						{
							int searchindex = m_IAPDialog.ProductList.IndexOf( m_get_pi.m_product_id );

							InAppPurchaseProduct invd = null;
							if( searchindex >= 0 && searchindex < m_IAPDialog.ProductList.Count )
							{
								invd = m_IAPDialog.ProductList[searchindex];
							}

							if( invd != null )
							{
								if( invd.IsTicketValid )
								{
									if( invd.ConsumableTicketCount > 0 )
									{
										System.Console.WriteLine( "CAN CONSUME " + invd.ConsumableTicketCount + " TIMES!" );
										m_state = ShopMgr.State.Consume;
										break;
									}
								}
							}

							// No usable ticket, including a product missing from the list, leads
							// to a fresh purchase.
							m_state = ShopMgr.State.Purchase;
						}
						break;
					}
					case ShopMgr.State.Purchase:
					{
						try
						{
							// On success the next call consumes the ticket just bought; an
							// exception returns to PrePurchase to reread tickets, allowed twice
							// through m_tryPcount before the error.
							m_IAPDialog.Purchase( m_get_pi.m_product_id );
							m_state = ShopMgr.State.Consume;
						}
						catch( Exception )
						{
							{
								if( --m_tryPcount < 0 )
								{
									m_is_error = true;
									m_state = ShopMgr.State.Idle;
									m_get_pi = null;
								}
								else
								{
									m_trycount = 2;
									m_state = ShopMgr.State.PrePurchase;
								}
							}
						}

						break;
					}
					case ShopMgr.State.Consume:
					{
						// Consumes only when the store reports a valid ticket with a positive
						// count; otherwise it returns to PrePurchase while m_tryCcount allows, a
						// counter it shares with Consume exceptions.
						int searchindex = m_IAPDialog.ProductList.IndexOf( m_get_pi.m_product_id );

						InAppPurchaseProduct invd = null;
						if( searchindex >= 0 && searchindex < m_IAPDialog.ProductList.Count )
						{
							invd = m_IAPDialog.ProductList[searchindex];
						}

						if( invd != null )
						{
							if( invd.IsTicketValid )
							{
								if( invd.ConsumableTicketCount > 0 )
								{
									// we good, consume away!
									try
									{
										m_IAPDialog.Consume( m_get_pi.m_product_id );
										// Completion is checked in WaitConsume after the dialog
										// finishes.
										m_state = ShopMgr.State.WaitConsume;
									}
									catch( Exception )
									{
										if( --m_tryCcount < 0 )
										{
											m_is_error = true;
											m_state = ShopMgr.State.Idle;
											m_get_pi = null;
										}
										else
										{
											m_trycount = 2;
											m_state = ShopMgr.State.PrePurchase;
										}
									}

									break;
								}
							}
						
							if( --m_tryCcount >= 0 )
							{
								m_trycount = 2;
								m_state = ShopMgr.State.PrePurchase;
								return;
							}
						}

						// Reached when the product is not in the list at all, or when the Consume
						// retries are used up.
						m_is_error = true;
						m_state = ShopMgr.State.Idle;
						m_get_pi = null;
						break;
					}
					case ShopMgr.State.WaitConsume:
					{
						// A non-OK dialog result or incomplete ticket info goes back to
						// PrePurchase up to twice, then sets the error flag; either way the
						// purchase ends by clearing m_get_pi.
						if( m_IAPDialog.Result != Sce.PlayStation.Core.Environment.CommonDialogResult.OK || !m_IAPDialog.IsTicketInfoComplete )
						{
							if( --m_tryWcount >= 0 )
							{
								m_trycount = 2;
								m_state = ShopMgr.State.PrePurchase;
								return;
							}
							m_is_error = true;
						}

						m_state = ShopMgr.State.Idle;
						m_get_pi = null;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Starts idle with no fetch or purchase pending; m_IAPDialog is created on demand by
		/// getOnlineProducts.
		/// </summary>
		public ShopMgr()
		{
			m_state = ShopMgr.State.Idle;
			m_is_error = false;

			m_pi = null;
			m_get_pi = null;
		}
	};

}
