using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// The decks entered as the deck list does (its loading screen, then the deck), and a deck of each logic played to its end
	// on the routes of levelgen's LEVELS.md
	public class LevelTests
	{
		// along corridor A to the wall under the lair, up into it (the boss shows), back down, and fire up at the boss
		const string Boss = "480 Right|45 Up|60 Down|480 Triangle|150";

		/// <summary>
		/// True only in the in-game section with play running, so a loading screen, the pause menu
		/// or an ending never counts.
		/// </summary>
		static bool playing()
		{
			return Play.section() is SectionInGame && SectionInGame.m_game_mode == SectionInGame.Mode.ModePlaying;
		}

		// a fresh boot, then the deck's loading screen tapped through (prologue and landing bay, or deck lift), and the
		// controls overlay a new save shows
		static void enter(int world, int deck)
		{
			Play.boot();
			Game.setMapName(world, 0);	// as the story select leaves it
			// The enter code takes a zero-based deck index, while these tests count decks from 1.
			Game.setNextSection(Game.m_section_loading_screen, SectionInGame.encodeEnterCode(world, deck - 1, false));
			Play.run("5");
			// At most five taps. Between loading screens it waits 70 frames; once in game it waits
			// one, for the controls overlay. Five covers prologue, landing bay and overlay.
			for (int i = 0; i < 5 && !playing(); i++)
				Play.run(Play.tap(480, 272), Play.section() is SectionInGame ? "1" : "70");
			Assert.True(playing());
		}

		static string logic()
		{
			return Play.field(typeof(GameLogic), "m_logic").GetType().Name;
		}

		[Fact]
		public void everyDeckOfTheFourStoriesLoadsWithItsLogicAndRuns()
		{
			// Each deck's logic class is the prefix plus the deck as two digits, e.g. world 1 deck
			// 3 is ABSELogic03.
			foreach (var (world, decks, prefix) in new[] { (0, 6, "ABLogic"), (1, 12, "ABSELogic"), (3, 4, "P2Logic"), (4, 4, "TutLogic") })
			{
				for (int deck = 1; deck <= decks; deck++)
				{
					enter(world, deck);
					Assert.Equal(prefix + deck.ToString("00"), logic());
					// A short walk, a shot and a turn; the deck must still be in play after them,
					// not ended or left.
					Play.run("120 Right", "60 Triangle", "60 Down");
					Assert.True(playing(), prefix + deck);
				}
			}
		}

		// (ab01's logic, the lift reached from the main menu, is DeckEndTests')
		[Theory]
		[InlineData(4, 2, "300 Right|30 Circle|180 Up|60")]	// fr02: the power dome, then its countdown to the lift
		[InlineData(1, 3, "180 Circle|30 Right|1 Cross|420 Right|60")]	// abse03: the three fire-door switches (and the fire-door tip on the way), then the countdown
		[InlineData(0, 3, Boss + "|240 Down|600 Left|60")]	// ab03: the boss, then the exit switch and the countdown
		[InlineData(1, 5, Boss + "|240 Down|600 Left|60")]	// abse05: the boss, then the countdown
		[InlineData(1, 9, "360|420 Right|60")]	// abse09: the countdown starts by itself
		[InlineData(0, 2, "420 Right|300|240 Down|600 Left|60")]	// ab02: the spinny boss, then the exit switch
		[InlineData(3, 2, "420 Right|60")]	// p202: the north and south switches open the lift
		[InlineData(3, 3, Boss + "|240 Down|600 Left|60")]	// p203: a switch frees a boss, the next shuts it away, a second boss
		[InlineData(3, 4, "420 Right|60")]	// p204: a countdown switch, four exit switches stop it, a second starts another
		public void aDeckOfEachLogicPlayedToItsLiftIsComplete(int world, int deck, string route)
		{
			enter(world, deck);
			// Each '|' part is one input line: a frame count, then any buttons held for those
			// frames.
			Play.run(route.Split('|'));
			Assert.Equal(SectionInGame.EndState.EndState_LevelComplete, SectionInGame.m_end_state);
			Assert.True(Countdown.isStarted());	// each of them ends on a countdown
		}

		[Fact]
		public void theCountdownRunningOutDestroysTheDeckAndTheDeathScreenFollows()
		{
			enter(1, 9);
			Play.run("4500");	// 75 s standing still: the countdown starts 5 s in, from 76 s
			Assert.True(Countdown.isStarted());
			Assert.True(playing());

			// 420 more frames, 7 s: 4920 frames is 82 s, past the 81 s at which a 76 s countdown
			// started 5 s in runs out.
			Play.run("420");
			Assert.IsType<SectionLoadingScreen>(Play.section());
			// m_mode is read by reflection, so a rename fails here at run time.
			Assert.Equal(SectionLoadingScreen.LoadMode.Mode_Dead, Play.field(typeof(SectionLoadingScreen), "m_mode"));
		}
	}
}
