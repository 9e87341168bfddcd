/*
 * Plays deck 1 to its end and through the loss of its last life. It checks the results tally, the
 * loading screen's mode (read by reflection) and what the save records and reads back after a
 * restart. Each test starts from toMainMenu's fresh boot, so no save carries over between them.
 */
using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// A deck's end: deck 1's lift is a walk to the right of the start; the last life's loss is the game's own call
	public class DeckEndTests
	{
		/// <summary>
		/// Reads the loading screen's static mode by reflection; it tells which screen the game
		/// chose after the results or a death.
		/// </summary>
		static SectionLoadingScreen.LoadMode loading()
		{
			return (SectionLoadingScreen.LoadMode)Play.field(typeof(SectionLoadingScreen), "m_mode");
		}

		[Fact]
		public void theResultsTallyThenATapLiftsToTheNextDeckNowUnlocked()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			Play.run("300 Right");
			Assert.Equal(SectionInGame.Mode.ModeResults, SectionInGame.m_game_mode);
			// A tap 5 frames into the results lands inside the tally, so the mode must stay
			// ModeResults.
			Play.run(Play.tap(480, 272), "5");
			Assert.Equal(SectionInGame.Mode.ModeResults, SectionInGame.m_game_mode);	// a tap waits for the 3 s tally

			// 180 frames are 3 s at 60 frames a second, enough for the tally to finish before
			// Cross is pressed.
			Play.run("180", "1 Cross", "90");	// any button, or a tap
			Assert.Equal(SectionLoadingScreen.LoadMode.Mode_DeckLift, loading());
			// The enter code's low byte plus one is the deck number, so for deck 2 the byte must
			// hold 1.
			Assert.Equal(2, ((int)Play.field(typeof(SectionLoadingScreen), "m_entercode") & 0xff) + 1);
			Assert.True(SaveMgr.isDeckUnlocked(0, 2));
			Assert.True(SaveMgr.getDeckComplete(0, 1));

			// boot(false) keeps the Documents folder that a fresh boot deletes, so the unlock must
			// come back from the save.
			Play.boot(false);	// a restart reads it back
			Assert.True(SaveMgr.isDeckUnlocked(0, 2));
		}

		[Fact]
		public void theLastDecksResultsLeadToTheEpilogueThenTheMainMenu()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			SectionInGame.m_deck_id = 6;	// as if on Alien Breed's last deck
			// 300 frames right reach the lift and 190 frames outlast the tally, so the tap here
			// moves on at once.
			Play.run("300 Right", "190", Play.tap(480, 272), "90");
			Assert.Equal(SectionLoadingScreen.LoadMode.Mode_Epilogue, loading());

			Play.run(Play.tap(480, 272), "90");
			Assert.IsType<SectionNewMainMenu>(Play.section());
		}

		[Fact]
		public void buyingALifeWhenAskedResumesTheDeck()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			// 5000 credits buys exactly one life, the price ShopTests charges for it.
			Player.m_inventories[0].setCredits(5000);
			// Lives at -1 plus a death make the game offer a life; buying one brings the count to
			// 0, as asserted below.
			Player.m_inventories[0].m_lives = -1;
			SectionInGame.setPlayerDied();
			Play.run("5", Play.tap(380, 420), "5");	// Yes
			Assert.IsType<SectionNewShop>(Play.section());

			// Row y 208 is the life; each tap at (650, 420) hits first the price, then OK.
			Play.run(Play.tap(480, 208), "5", Play.tap(650, 420), "5", Play.tap(650, 420), "5");	// 1 life, shown second
			Assert.Equal(0, Player.m_inventories[0].m_lives);
			// (30, 520) is Back; from this shop it returns to the deck, now playing again.
			Play.run(Play.tap(30, 520), "5");
			Assert.IsType<SectionInGame>(Play.section());
			Assert.Equal(SectionInGame.Mode.ModePlaying, SectionInGame.m_game_mode);
		}

		[Fact]
		public void leavingThatShopWithoutALifeEndsTheGame()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			Player.m_inventories[0].m_lives = -1;
			SectionInGame.setPlayerDied();
			// Back with no life bought leads, 90 frames on, to the death loading screen.
			Play.run("5", Play.tap(380, 420), "5", Play.tap(30, 520), "90");
			Assert.Equal(SectionLoadingScreen.LoadMode.Mode_Dead, loading());
		}

		[Fact]
		public void refusingALifeShowsTheDeathScreenThenTheDeckListWithoutTheCheckpoint()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			Player.m_inventories[0].m_lives = -1;
			SectionInGame.setPlayerDied();
			Play.run("5", Play.tap(580, 420), "90");	// No
			Assert.Equal(SectionLoadingScreen.LoadMode.Mode_Dead, loading());

			// 400 frames let the death screen run out into the deck list.
			Play.run("400");
			Assert.IsType<SectionNewLevelSelect>(Play.section());
			// Unlike Quit in PauseTests, a refused life leaves no checkpoint for world 0, deck 1.
			Assert.False(SaveMgr.isDeckValid(0, 1));
		}
	}
}
