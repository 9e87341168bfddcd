/*
 * Pauses deck 1 with Start and opens each pause row, checking SectionNewShop's current panel by
 * reflection. Rows are tapped at y 134 Shop, 208 Get credits, 281 briefing, 355 Options and 429
 * Quit game, and (30, 520) is Back. The last two tests quit to the deck list and check how
 * Continue and Restart treat the saved checkpoint.
 */
using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// Start in a deck pauses; the pause list's rows: Shop, Get credits, Mission briefing, Options, Quit game
	public class PauseTests
	{
		static object shown()
		{
			return Play.field(typeof(SectionNewShop), "m_curr_ui");
		}

		static object pauseMenu()
		{
			return Play.field(typeof(SectionNewShop), "m_pause_root_widget");
		}

		/// <summary>
		/// Start, then 5 frames; the shop section must be current with the pause list as its panel
		/// before any row is tapped.
		/// </summary>
		static void pause()
		{
			Play.run("1 Start", "5");
			Assert.IsType<SectionNewShop>(Play.section());
			Assert.Same(pauseMenu(), shown());
		}

		[Fact]
		public void startPausesAndStartOrBackResumes()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			pause();
			Play.run("1 Start", "5");
			Assert.IsType<SectionInGame>(Play.section());
			Assert.Equal(SectionInGame.Mode.ModePlaying, SectionInGame.m_game_mode);

			pause();
			Play.run(Play.tap(30, 520), "5");
			Assert.IsType<SectionInGame>(Play.section());
		}

		[Fact]
		public void theBriefingShowsTheDecksBriefingAndBackReturnsToThePause()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			pause();
			Play.run(Play.tap(480, 281), "5");
			Assert.IsType<SectionNewShop.BriefingWidget>(shown());
			// The briefing's private m_ld must be the very level info object for world 0, deck 1.
			Assert.Same(GameInfo.getLevelInfo(0, 1), shown().GetType().GetField("m_ld", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(shown()));

			Play.run(Play.tap(30, 520), "5");
			Assert.Same(pauseMenu(), shown());
		}

		[Fact]
		public void theShopStoreAndOptionsOpenFromThePauseAndBackReturnsToIt()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			pause();
			Play.run(Play.tap(480, 134), "5");
			Assert.True(ShopUI.m_offline_shop_root.m_visible);
			Play.run(Play.tap(30, 520), "5");
			Assert.Same(pauseMenu(), shown());

			Play.run(Play.tap(480, 208), "5");
			Assert.True(ShopUI.onlineShopVisible());
			// Two Backs, 5 frames apart, lead from the online shop to the pause list.
			Play.run(Play.tap(30, 520), "5", Play.tap(30, 520), "5");
			Assert.Same(pauseMenu(), shown());

			Play.run(Play.tap(480, 355), "5");
			Assert.Same(SectionNewShop.m_options_root_widget, shown());
			Play.run(Play.tap(30, 520), "5");
			Assert.Same(pauseMenu(), shown());
		}

		[Fact]
		public void quitKeepsTheCheckpointOverARestartAndContinueResumesFromIt()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			// 40 frames right move the player off the start; x is where Continue must put them
			// back.
			Play.run("40 Right");
			int x = Play.playerX();
			pause();
			Play.run(Play.tap(480, 429), "30");
			Assert.IsType<SectionNewLevelSelect>(Play.section());
			// Quit keeps a checkpoint for world 0, deck 1.
			Assert.True(SaveMgr.isDeckValid(0, 1));

			Play.boot(false);
			Play.run("900");
			Play.mainMenu(0);
			Play.run(Play.tap(480, 180), "30", Play.tap(480, 134), "10");
			SectionNewLevelSelect.LevelInfoWidget info = (SectionNewLevelSelect.LevelInfoWidget)Play.field(typeof(SectionNewLevelSelect), "m_current_display");
			Assert.False(((ButtonWidget)info.m_child).m_visible);	// Start gives way to Restart and Continue
			// The buttons chain through m_next from info.m_child, so the third one along is
			// Continue.
			Assert.True(((ButtonWidget)info.m_child.m_next.m_next).m_visible);

			// (650, 450) taps Continue; two taps 90 frames apart pass the loading screens into
			// play.
			Play.run(Play.tap(650, 450), "30", Play.tap(480, 272), "90", Play.tap(480, 272), "90");
			Assert.Equal(SectionInGame.Mode.ModePlaying, SectionInGame.m_game_mode);
			Assert.Equal(x, Play.playerX());
		}

		[Fact]
		public void restartStartsTheDeckAfreshInPlaceOfTheCheckpoint()
		{
			Play.toMainMenu();
			Play.intoDeck1();
			// x is taken before walking, since Restart must bring the player back to the start.
			int x = Play.playerX();
			Play.run("40 Right");
			pause();
			Play.run(Play.tap(480, 429), "30", Play.tap(480, 134), "10");
			// (650, 385), Start's place on a deck with no checkpoint, is Restart here.
			Play.run(Play.tap(650, 385), "30", Play.tap(480, 272), "90", Play.tap(480, 272), "90");
			Assert.Equal(SectionInGame.Mode.ModePlaying, SectionInGame.m_game_mode);
			Assert.Equal(x, Play.playerX());
		}
	}
}
