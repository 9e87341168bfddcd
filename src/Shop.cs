/*
 * Builds and runs the shop screens: an offline list built from ShopMgr.m_products and an online
 * list from ShopMgr.m_online_products, each with its own item info page and prompts, both held
 * under one ShopWidgetBase root. Per-list widgets sit in two-slot arrays, slot 0 for the offline
 * list and slot 1 for the online one, all in static fields that buildShopMenu fills.
 * SetOfflineShop, the back handling and the prompt callbacks read those fields, so buildShopMenu
 * must run first. SetOfflineShop chooses which list shows and closes the prompts; purchaseProduct
 * applies a product to the first player's inventory and deducts its cost.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

/*

 The shop module deals with purchasing products for the player.
 * It builds the offline and online shop menus.

*/

namespace AlienBreed
{
     /// <summary>
     /// Outer shop root; its only added behaviour is back handling.
     /// </summary>
     public class ShopWidgetBase : WidgetBase
    {
        public ShopWidgetBase(int x, int y, int w, int h) : base(x,y,w,h)
        {       
        }   

        /// <summary>
        /// Back unwinds one level per press, in this order: leave the online list for the offline
        /// one, then close the credits prompt, the offline purchase prompt, the failed-purchase
        /// prompt, and the offline item info page. Returns 1 when one of these consumed it, 0 when
        /// nothing was open.
        /// </summary>
        public override int sendMessage(MSG msg_id, int msg_parm)
        {
            switch (msg_id)
            {
                case MSG.MSG_ID_BACK:
                    if (ShopUI.m_online_shop_root.m_visible)
                    {
                        // While the busy dialog is visible, back is still consumed but changes
                        // nothing, so the online list stays open.
                        if (!ShopUI.m_busy_dialog.m_visible)
                        {
                            // Switching also hides both info pages and all prompts of both lists.
                            ShopUI.SetOfflineShop(true);
                            SectionNewShop.setCurrUI(null, TranslationMgr.get("shop_title"));
                            Game.play(SFX.SFX_BACK);
                        }
                        return 1;
                    }

                    if (ShopUI.m_get_credits_prompt.m_visible)
                    {
                        ShopUI.m_get_credits_prompt.m_visible = false;
                        Game.play(SFX.SFX_BACK);
                        return 1;
                    }

                    if(ShopUI.m_purchased_prompt[0].m_visible)
                    {
                        ShopUI.m_purchased_prompt[0].m_visible = false;
                        Game.play(SFX.SFX_BACK);
                        return 1;
                    }

                    if (ShopUI.m_purchase_failed_prompt.m_visible)
                    {
                        ShopUI.m_purchase_failed_prompt.m_visible = false;
                        Game.play(SFX.SFX_BACK);
                        return 1;
                    }

                    if(ShopUI.m_shop_item_info_widget[0].m_visible)
                    {
                        ShopUI.m_shop_item_info_widget[0].m_visible = false;
                        Game.play(SFX.SFX_BACK);
                        return 1;
                    }                    
                break;
            }

            return 0;
        }

    } // ShopWidgetBase  

   
    public class ShopUI
    {
        /// <summary>
        /// Applies the product to player 0's inventory by type, then deducts m_cost for every type.
        /// It does not check the balance and always returns true.
        /// </summary>
        public static bool purchaseProduct(ShopMgr.PRODUCT_INFO pi)
        {            
            Player.Inventory inv = Player.m_inventories[0];
            if (pi.m_type == ShopMgr.PRODUCT_WEAPON)
            {
                // Weapons are a bitmask indexed by m_sub_type: sub type 3 sets the bit with value
                // 8.
                inv.m_available_weapons |= 1<<pi.m_sub_type;
                Achievements.accrueProgress(Achievements.AchId.LockedAndLoaded, 1);
                Game.play(SFX.SFX_PURCHASE_OK);
            }
            else if (pi.m_type == ShopMgr.PRODUCT_MAP)
            {
                inv.m_has_map = true;
                Game.play(SFX.SFX_PURCHASE_OK);
            }
            else
            {
                // For every remaining type the purchase sound plays before its effect; a type not
                // listed below only costs credits.
                Game.play(SFX.SFX_PURCHASE_OK);

                switch (pi.m_type)
                {
                    case ShopMgr.PRODUCT_AMMO:
                        // A partial clip is rounded up to a whole one and m_sub_type clips are
                        // added: with 10 rounds per clip and 25 held, clips = 2 and extra = 5, so
                        // 2 + 3 (sub type) + 1 = 6 and ammo becomes 60.
                        int rounds_per_clip = Game.getConfig().m_rounds_per_clip;
                        int clips = inv.m_ammo / rounds_per_clip;
                        int extra = inv.m_ammo % rounds_per_clip;

                        clips += pi.m_sub_type;
                        if (extra != 0)
                        {
                            clips++;
                        }
                        inv.m_ammo = clips * rounds_per_clip;
                        break;
                    case ShopMgr.PRODUCT_FIRSTAID:
                        inv.m_health = 100; // assumes full health is 100
                        break;
                    case ShopMgr.PRODUCT_KEY:
                        inv.m_num_keys += pi.m_sub_type;
                        break;
                    case ShopMgr.PRODUCT_EXTRA_LIFE:
                        // Negative lives before the purchase earn the resurrection achievement;
                        // lives then rise by m_sub_type, e.g. -1 + 1 = 0.
                        if (inv.m_lives < 0)
                        {
                            Achievements.accrueProgress(Achievements.AchId.AlienResurrection, 1);
                        }
                        inv.m_lives += pi.m_sub_type;
                        break;
                }
            }

            // Cost is subtracted by adding its negative.
            inv.addCredits(-pi.m_cost);
            return true;
        }

        public static bool onlineShopVisible()
        {
            // The null check lets this return false before buildShopMenu has run.
            if (m_online_shop_root != null && m_online_shop_root.m_visible == true)
                return true;

            return false;
        }

        public static void showOnlineShop()
        {
            // Sets the online root's first-time flag, makes the online list current with all
            // prompts closed, and sets the header title.
            OnlineShopWidgetBase osw_base = (OnlineShopWidgetBase)m_online_shop_root;
            osw_base.m_first_time_after_construct = true;
            SetOfflineShop(false);
            SectionNewShop.setCurrUI(null, TranslationMgr.get("home_title_credits"));
           
        }

        /// <summary>
        /// Scrolls the offline list to an item; requests for the online list are ignored.
        /// </summary>
        public static void setTopItem(int ix, bool online)
        {
            if (online)
            {
                return;
            }

            m_offline_shop_scroller.setTopItem(ix);
        }

        public static bool onPurchased(bool confirm)
        {
            return true;
        }

        public static bool onPurchaseFailed(bool confirm)
        {
            return true;
        }

        public static bool onOnlineFailed(bool confirm)
        {
            // Sends back to the shop root; with the online list visible and no busy dialog, that
            // returns the player to the offline list.
            m_shop_root.sendMessage(WidgetBase.MSG.MSG_ID_BACK, 0);            
            return true;
        }

        /// <summary>
        /// Translates display strings in both product tables once, guarded by initialised so a
        /// rebuild does not pass already translated text back to TranslationMgr.get as keys.
        /// Offline products with a product id keep their strings as they are; every online product
        /// is translated. Each table ends at an entry whose m_name is null, which is read but not
        /// changed.
        /// </summary>
        public static void initProducts()
        {
            int i = 0;

            if (!initialised)
            {

                ShopMgr.PRODUCT_INFO pi = ShopMgr.m_products[i++];
                while (pi.m_name != null)
                {
                    // Clears the online-info flag on every entry.
                    pi.m_online_product_info = false;
                    if (pi.m_product_id == null)
                    {
                        pi.m_name = TranslationMgr.get(pi.m_name);
                        pi.m_description = TranslationMgr.get(pi.m_description);
                    }
                    pi = ShopMgr.m_products[i++];
                }

                i = 0;
                pi = ShopMgr.m_online_products[i++];

                while (pi.m_name != null)
                {
                    pi.m_online_product_info = false;
                    pi.m_name = TranslationMgr.get(pi.m_name);
                    pi.m_description = TranslationMgr.get(pi.m_description);
                    pi = ShopMgr.m_online_products[i++];
                }
            }

            initialised = true;

        }
        
		private static bool initialised = false;
        /// <summary>
        /// Result of the insufficient-credits prompt: yes opens the online shop; otherwise nothing
        /// further happens here.
        /// </summary>
        private static bool onGetCredits(bool confirmed)
        {
            if (confirmed)
            { 
                showOnlineShop();
            }
            return true;
        }


        public static bool       m_got_products  = false;
        public static bool       m_is_buying     = false;
        
        /// <summary>
        /// Outer root returned by buildShopMenu; the online-failure callback sends back to it.
        /// </summary>
        public static WidgetBase m_shop_root = null;

        public static WidgetBase        m_offline_shop_root = null;
        public static WidgetBase        m_online_shop_root = null;
        public static VScrollWidget     m_offline_shop_scroller = null;

        public static WidgetBase        m_busy_dialog  = null;

        /// <summary>
        /// Slot 0 belongs to the offline list, slot 1 to the online list.
        /// </summary>
        public static PromptWidget[]  m_purchased_prompt = new PromptWidget[2];
        public static PromptWidget      m_get_credits_prompt = null;
      
        public static PromptWidget      m_purchase_failed_prompt = null;
        public static PromptWidget      m_online_failed_prompt = null;
  
        /// <summary>
        /// Same slot layout as the purchase prompts.
        /// </summary>
        public static ShopItemInfoWidget[] m_shop_item_info_widget = new ShopItemInfoWidget[2];

        public static int       m_purchase_cnt = 0;

        /// <summary>
        /// Cleared on each build.
        /// </summary>
        public static ShopMgr.PRODUCT_INFO m_get_credits_product = null;

        // If false, we're online
        public static bool              m_shop_offline_type = true; 

        
        // Build the main shop menu
        public static WidgetBase buildShopMenu(iRect r)
        {
            // Product strings must be translated before the rows are built from them.
            initProducts();
            m_get_credits_product = null;

        	WidgetBase root = new WidgetBase(  0, 0, r.right, r.bottom );

            // Calculate a new edge size for the scroller
            int edge_w = 256 * (r.right - r.left) / 2048;

            int hooter_h = r.bottom-r.top;
            int header_h = r.bottom-r.top;
            // create a scroller that occupies the middle of the screen
            VScrollWidget     scroller   = new VScrollWidget( 260, 596 , r.right-260, r.bottom - 596 , 476);
            VScrollTrackWidget scroll_tw = new VScrollTrackWidget( 
                Game.m_icons_txtr,
                r.left + 80, 596, 
                128, 2004,
                new iRect(462, 274, 40,  8, 512, 512),
                new iRect(458, 314, 48, 16, 512, 512),
                scroller, true );
            
            // Kept so setTopItem can scroll the offline list later.
            m_offline_shop_scroller = scroller;
            root.addChildLast(scroller);
            root.addChildLast( scroll_tw );

            int p = 0;
            ShopMgr.PRODUCT_INFO pi = ShopMgr.m_products[p++];

            // One row per offline product, stopping at the entry with a null description.
            while( pi.m_description != null)
            {
                ShopItemWidget item = new ShopItemWidget(0, 0, scroller.m_w, pi );
                scroller.addListItem(item);
                pi = ShopMgr.m_products[p++];
            }
        
            scroller.setScrollPos(0);
            m_offline_shop_root = root;

            // Add prompts that to be shown after a purchase
            m_shop_item_info_widget[0]= new ShopItemInfoWidget(0, 0, r.right-r.left, r.bottom-r.top);
            // The info page and prompts start hidden and are added after the list, so they follow
            // it in the root's child order.
            m_shop_item_info_widget[0].m_visible = false;
            root.addChildLast( m_shop_item_info_widget[0] );

            m_purchased_prompt[0] = new PromptWidget(0, 0, r.right-r.left, r.bottom-r.top,
                                   TranslationMgr.get("shop_success"), null,
                                   TranslationMgr.get("dlg_okay"), null,
                                   onPurchased); 
            m_purchased_prompt[0].m_visible = false;
            root.addChildLast( m_purchased_prompt[0] );

            // Yes/no prompt whose callback opens the online shop on yes.
            m_get_credits_prompt = new PromptWidget(0, 0, r.right-r.left, r.bottom-r.top,
                                   TranslationMgr.get("dlg_insufficient_credits_title"),
                                   TranslationMgr.get("dlg_insufficient_credits_subtitle"),
                                   TranslationMgr.get("dlg_yes"), TranslationMgr.get("dlg_no"),
                                   onGetCredits);
            m_get_credits_prompt.m_visible = false;
            root.addChildLast(m_get_credits_prompt);

            // ONLINE SHOP
            WidgetBase root_online = new OnlineShopWidgetBase( 0, 0, r.right, r.bottom);

            // Calculate a new edge size for the scroller
            edge_w = 256 * (r.right - r.left) / 2048;
            hooter_h = r.bottom-r.top;
            header_h = r.bottom-r.top;
            edge_w =  256 * (r.right-r.left) / 2048;

            // create a scroller that occupies the middle of the screen
            scroller   = new VScrollWidget( 260, 596 , r.right-260, r.bottom - 596 , 476);
            scroll_tw = new VScrollTrackWidget( 
                Game.m_icons_txtr,
                r.left + 80, 596, // x,y,
                128, 2004, // w,h
                new iRect(462, 274, 40,  8, 512, 512),
                new iRect(458, 314, 48, 16, 512, 512),
                scroller, true
                );

            // addChildFirst puts the track ahead of the scroller at the front of the online root's
            // children, before the prompts added later.
            root_online.addChildFirst( scroller );
            root_online.addChildFirst( scroll_tw );

            p = 0;
            pi = ShopMgr.m_online_products[p++];

            // Same row construction for the online products.
            while( pi.m_description != null)
            {
                ShopItemWidget item = new ShopItemWidget(0, 0, scroller.m_w, pi );
                scroller.addListItem(item);
                pi = ShopMgr.m_online_products[p++];
            }

            scroller.setScrollPos(0);

            // Add prompts that to be shown after a purchase
            m_shop_item_info_widget[1]= new ShopItemInfoWidget(0, 0, r.right-r.left, r.bottom-r.top);
            m_shop_item_info_widget[1].m_visible = false;
            root_online.addChildLast( m_shop_item_info_widget[1] );

            m_purchased_prompt[1] = new PromptWidget(0, 0, r.right-r.left, r.bottom-r.top,
                                                  TranslationMgr.get("shop_success"), null,
                                                  TranslationMgr.get("dlg_okay"), null,
                                                  onPurchased); 
            m_purchased_prompt[1].m_visible = false;
            root_online.addChildLast( m_purchased_prompt[1] );

            m_purchase_failed_prompt = new PromptWidget(0, 0, r.right-r.left, r.bottom-r.top,
                                                        TranslationMgr.get("shop_failed"), null,
                                                        TranslationMgr.get("dlg_okay"), null,
                                                        onPurchaseFailed);
            m_purchase_failed_prompt.m_visible = false;
            root_online.addChildLast( m_purchase_failed_prompt );

            // Its callback sends back to the shop root, which leaves the online list.
            m_online_failed_prompt = new PromptWidget(0, 0, r.right-r.left, r.bottom-r.top,
                                                        TranslationMgr.get("dlg_credit_purchase_error_title"), 
                                                        TranslationMgr.get("dlg_credit_purchase_error_caption"),
                                                        TranslationMgr.get("dlg_credit_purchase_error_confirm"), null,
                                                        onOnlineFailed);
            m_online_failed_prompt.m_visible = false;
            root_online.addChildLast( m_online_failed_prompt );

            // Hidden first; SetOfflineShop then makes the offline list current. That call must
            // follow the creation of every prompt, because it sets the visibility of each one.
            m_online_shop_root = root_online;
            m_online_shop_root.m_visible = false;
            SetOfflineShop(true);

            // Outer root holding both lists; its sendMessage handles back for the whole shop.
            m_shop_root = new ShopWidgetBase(0, 0, r.right, r.bottom );
            
            m_shop_root.addChildLast( m_offline_shop_root );
            m_shop_root.addChildLast( m_online_shop_root );

            return m_shop_root;
            
        }



        /// <summary>
        /// Shows exactly one of the two lists and hides both info pages and all prompts, so
        /// switching lists never leaves a dialog from the other list open. Requires buildShopMenu
        /// to have created all of them.
        /// </summary>
        public static void SetOfflineShop(bool offline)
        {
            m_shop_offline_type = offline;

            if (offline)
            {
                m_online_shop_root.m_visible = false;
                m_offline_shop_root.m_visible = true;
            }
            else
            {   
                m_online_shop_root.m_visible = true;
                m_offline_shop_root.m_visible = false;
            }

            m_shop_item_info_widget[0].m_visible = false;
            m_shop_item_info_widget[1].m_visible = false;
            m_get_credits_prompt.m_visible = false;
            m_purchased_prompt[0].m_visible = false;
            m_purchased_prompt[1].m_visible = false;
            m_purchase_failed_prompt.m_visible = false;
            m_online_failed_prompt.m_visible = false;
                             
        }

    }  

}
