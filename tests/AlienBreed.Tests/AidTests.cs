using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// What helps a player in a deck: the tutorial tips, the objectives of mission assist, the hand map
	public class AidTests
	{
		static SectionInGame.Mode mode()
		{
			return SectionInGame.m_game_mode;
		}

		// the quads the objectives and waypoints add to the world view around the player, as SectionInGame's render draws them
		static int objectiveQuads()
		{
			int x = 0, y = 0;
			Player.m_players[0].getCentre(ref x, ref y);
			ViewManager.initialiseGameScreen();
			ViewManager.setCentre(x, y);
			ViewManager.beginRender();
			// Counts only what Hud.renderObjectives adds, as the change in Sprites.m_curquad after
			// a fresh view centred on the player.
			int quads = Sprites.m_curquad;
			Hud.renderObjectives();
			return Sprites.m_curquad - quads;
		}

		[Fact]
		public void aTutorialTipShowsOnceIsSavedAsSeenAndStaysHiddenAfterARestart()
		{
			// abse03: the fire-door tip stands by the first fire door, 33 px right of the start
			Play.enterDeck(1, 2);
			Play.run("30 Right");
			Assert.Equal(SectionInGame.Mode.ModeTutorialInfo, mode());
			TutorialMgr.TutorialInfoWidget tip = (TutorialMgr.TutorialInfoWidget)Play.field(typeof(TutorialMgr), "m_info_root");
			Assert.Equal("firedoor", tip.m_tutorial_type.m_name);

			Play.run("1 Cross", "60 Left", "60 Right");
			Assert.Equal(SectionInGame.Mode.ModePlaying, mode());

			Play.enterDeck(1, 2, false);
			Assert.NotEqual(0, SaveMgr.getTrackedItem(SaveMgr.TutorialId_First + 9));	// the ninth item, firedoor
			Play.run("30 Right");
			Assert.Equal(SectionInGame.Mode.ModePlaying, mode());
		}

		[Fact]
		public void anArmedTriggersObjectiveShowsItsTitleWithMissionAssistOnAndNotOff()
		{
			// ab01: the deck lift, armed from the start, is out of view there and in view 320 px on
			Play.enterDeck(0, 0);
			// At the start the lift is out of view, so this is the waypoint's count alone.
			int waypoint = objectiveQuads();
			Play.run("200 Right");
			Assert.Equal(waypoint + TranslationMgr.get("objective_deck_lift").Length + TranslationMgr.get("objective_deck_lift_sub").Length, objectiveQuads());	// a quad a letter

			SaveMgr.setMissionAssist(false);
			// With mission assist off, nothing is drawn, not even the waypoint.
			Assert.Equal(0, objectiveQuads());
		}

		[Fact]
		public void rOpensTheHandMapOnlyOnceBoughtAndRCloses()
		{
			Play.enterDeck(0, 0);
			Player.m_inventories[0].setCredits(10000);
			// Before the hand map is bought, R leaves the deck in play.
			Play.run("1 R", "1");
			Assert.Equal(SectionInGame.Mode.ModePlaying, mode());

			// pause > shop: the hand map bought, then back to the pause and back to the deck
			Play.run("1 Start", "5", Play.tap(480, 134), "5", Play.tap(480, 208), "5", Play.tap(650, 420), "5", Play.tap(650, 420), "5", Play.tap(30, 520), "5", Play.tap(30, 520), "5");
			Play.run("1 R", "1");
			Assert.Equal(SectionInGame.Mode.ModeHandMap, mode());
			Play.run("1 R", "1");
			Assert.Equal(SectionInGame.Mode.ModePlaying, mode());
		}
	}
}
