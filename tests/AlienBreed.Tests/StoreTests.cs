/*
 * Drives the store screen through Play's scripted taps and frame counts, starting each test from
 * the main menu through toStore. It then checks the listed packs, an unpaid purchase and a paid
 * purchase against ShopUI, ShopMgr and the first player's inventory.
 */
using System;
using AlienBreed;
using Sce.PlayStation.Core.Services;
using Xunit;

namespace AlienBreed.Tests
{
	// Main menu > Get credits: the store stand-in lists the credit packs; tap a pack, tap its price
	public class StoreTests
	{
		static void toStore()
		{
			Play.toMainMenu();
			Play.mainMenu(3);
			Assert.True(ShopUI.onlineShopVisible());
		}

		[Fact]
		public void theCreditPacksAreListedWithTheirPrices()
		{
			toStore();
			// The pack list is taken as the shop root's second child, so this cast fails if that
			// child order changes.
			VScrollWidget list = (VScrollWidget)ShopUI.m_online_shop_root.m_child.m_next;
			Assert.Equal(5, list.m_list_items.Count);
			Assert.All(list.m_list_items, item => Assert.True(item.m_visible && item.m_enabled));
			Assert.Equal("$0.99", ShopMgr.m_online_products[0].m_online_price);
			Assert.Equal("$24.99", ShopMgr.m_online_products[4].m_online_price);
		}

		[Fact]
		public void aPurchaseAnsweredUnpaidEndsInTheFailurePrompt()
		{
			toStore();
			Play.run(Play.tap(480, 134), "5", Play.tap(650, 420), "1");
			Assert.True(ShopUI.m_busy_dialog.m_visible);
			Play.run("30");
			Assert.True(ShopUI.m_purchase_failed_prompt.m_visible);
			Assert.Equal(0, Player.m_inventories[0].getCredits());

			Play.run(Play.tap(650, 420), "5");
			Assert.False(ShopUI.m_purchase_failed_prompt.m_visible);
		}

		[Fact]
		public void aPaidPurchaseAddsThePacksCreditsAndSavesThem()
		{
			toStore();
			InAppPurchaseDialog.AnswerPaid = true;
			try
			{
				Play.run(Play.tap(480, 208), "5", Play.tap(650, 420), "30");	// 50,000
			}
			finally
			{
				// The flag is static, so the finally block clears it even when the run throws;
				// otherwise later purchases in other tests would also come back paid.
				InAppPurchaseDialog.AnswerPaid = false;
			}
			Assert.True(ShopUI.m_purchased_prompt[1].m_visible);
			Assert.Equal(50000, Player.m_inventories[0].getCredits());

			Play.boot(false);
			Assert.Equal(50000, Player.m_inventories[0].getCredits());
		}
	}
}
