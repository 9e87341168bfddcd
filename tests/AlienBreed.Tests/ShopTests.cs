/*
 * Buys items in the main menu's shop and checks the inventory and credits each purchase changes,
 * and that the save keeps them over a restart. toShop boots, sets the credits and opens the shop,
 * keeping the inventory in a static that buy and the asserts read.
 */
using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// Main menu > Shop: tap an item, tap its price, tap OK; the list scrolls six items per 442-pixel drag
	public class ShopTests
	{
		static Player.Inventory inv = null;

		static void toShop(int credits)
		{
			Play.toMainMenu();
			inv = Player.m_inventories[0];
			inv.setCredits(credits);
			Play.mainMenu(2);
			Assert.IsType<SectionNewShop>(Play.section());
		}

		/// <summary>
		/// Taps row y, its price, then OK at (650, 420); the purchased prompt must show before the
		/// last tap, so a refused buy fails here.
		/// </summary>
		static void buy(int y)
		{
			Play.run(Play.tap(480, y), "5", Play.tap(650, 420), "5");
			Assert.True(ShopUI.m_purchased_prompt[0].m_visible);
			Play.run(Play.tap(650, 420), "5");
		}

		[Fact]
		public void tooFewCreditsAreRefusedWithAnOfferOfTheStore()
		{
			toShop(9999);
			Play.run(Play.tap(480, 208), "5", Play.tap(650, 420), "5");	// the hand map, 10,000
			Assert.True(ShopUI.m_get_credits_prompt.m_visible);
			Assert.False(inv.m_has_map);
			Assert.Equal(9999, inv.getCredits());

			Play.run(Play.tap(380, 420), "5");	// Yes
			Assert.True(ShopUI.onlineShopVisible());
		}

		[Fact]
		public void eachKindOfItemDoesItsJobForItsPrice()
		{
			toShop(100000);
			inv.m_health = 40;
			inv.m_ammo = 250;
			buy(134);	// med pack
			buy(208);	// hand map
			buy(281);	// 4 clips
			Assert.Equal(100, inv.m_health);
			Assert.True(inv.m_has_map);
			Assert.Equal(700, inv.m_ammo);	// 250 rounds up to 3 clips, then 4 more

			Play.run(Play.drag(480, 520, 480, 78));
			buy(134);	// 2 keys
			buy(429);	// 1 life
			Play.run(Play.drag(480, 520, 480, 78));
			buy(208);	// the Twinfire
			Assert.Equal(6 + 2, inv.m_num_keys);
			Assert.Equal(4 + 1, inv.m_lives);
			Assert.Equal(1 | 2, inv.m_available_weapons);
			// 500 + 10000 + 2500 + 1200 + 5000 + 25000 is 44200, leaving 55800.
			Assert.Equal(100000 - 500 - 10000 - 2500 - 1200 - 5000 - 25000, inv.getCredits());

			// The Twinfire, owned already, is tapped again: no prompt and no charge.
			Play.run(Play.tap(480, 208), "5", Play.tap(650, 420), "5");	// bought already
			Assert.False(ShopUI.m_purchased_prompt[0].m_visible);
			Assert.Equal(55800, inv.getCredits());
		}

		[Fact]
		public void leavingTheShopSavesWhatWasBought()
		{
			toShop(10000);
			buy(208);
			Play.run(Play.tap(30, 520), "30");
			Assert.IsType<SectionNewMainMenu>(Play.section());

			Play.boot(false);
			Assert.True(Player.m_inventories[0].m_has_map);
			// The map cost all 10000 credits, so 0 is saved.
			Assert.Equal(0, Player.m_inventories[0].getCredits());
		}
	}
}
