using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using AlienBreed;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlienBreed.Tests
{
	// Runs the game as AppMain.Main does, a frame at a time, fed with the README's input lines
	public static class Play
	{
		/// <summary>
		/// Thrown from SystemEvents.Quit when the input runs dry, and caught in run() to end the
		/// frame loop.
		/// </summary>
		class InputEnded : Exception { }

		public static void boot(bool fresh_save = true)
		{
			// A fresh save means deleting the Documents folder under the working directory, where
			// the save lives.
			if (fresh_save && Directory.Exists("Documents"))
				Directory.Delete("Documents", true);
			// the game boots once a process: clear what an earlier boot left in statics a new process starts without
			set(typeof(SaveMgr.Serialise), "m_writemode", false);
			set(typeof(Achievements), "m_tot_achievements", 0);
			set(typeof(Achievements), "m_completed_cnt", 0);
			set(typeof(Achievements), "m_completed_next", 0);
			set(typeof(Achievements), "m_completed_free", 0);
			set(typeof(Achievements), "m_display_achievement_time", 0.0f);
			ShopUI.m_got_products = false;
			GraphicsContext.Paced = false;
			// A world left entered by an earlier test is left before the game initialises again.
			if (Game.m_world_info != null)
				Game.leaveWorld();
			TranslationMgr.close();
			// Quit fires when the input lines are used up; throwing here is what returns control
			// to the test.
			SystemEvents.Quit = () => throw new InputEnded();
			AppMain.Initialize();
			Game.init();
		}

		// runs frames until the input lines are used up
		public static void run(params string[] lines)
		{
			// Lines are joined one per line; each is a frame count, optionally followed by buttons
			// or a touch.
			SystemEvents.Input = new StringReader(string.Join("\n", lines));
			try
			{
				// Each pass is one frame, in AppMain.Main's order: events, pads, a game step,
				// render.
				while (true)
				{
					SystemEvents.CheckEvents();
					Controller.update();
					// A fixed 1/60 s step makes frame counts exact time: 60 frames is 1 s whatever
					// the host speed.
					Game.process(1.0f / 60.0f);
					AppMain.Render();
				}
			}
			catch (InputEnded)
			{
			}
		}

		public static Game.UISection section()
		{
			return (Game.UISection)field(typeof(Game), "m_current_section");
		}

		// a finger put down at screen pixel (x, y) and lifted on the next frame
		public static string tap(int x, int y)
		{
			// "1" is a frame with nothing held, which lifts the finger.
			return "1 touch " + x + " " + y + "\n1";
		}

		// a finger put down at (x0, y0), moved to (x1, y1), held still there, then lifted
		public static string drag(int x0, int y0, int x1, int y1)
		{
			// Ten frames held still at the end point before the lift.
			return "1 touch " + x0 + " " + y0 + "\n10 touch " + x1 + " " + y1 + "\n1";
		}

		// a static field of the game's, public or not
		public static object field(Type type, string name)
		{
			return type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		static void set(Type type, string name, object value)
		{
			type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
		}

		// on the main menu: drags the carousel back to its first item, then on to item n (0 Play, 1 Mode, 2 Shop,
		// 3 Get credits, 4 Options), taps it and waits for its screen
		public static void mainMenu(int item)
		{
			// Item n ends 119*n px left of 540, e.g. item 2 at 302. The first drag resets the
			// carousel to item 0 whatever was centred.
			run(drag(420, 380, 950, 380), drag(540, 380, 540 - 119 * item, 380), tap(480, 380), "30");
		}

		// from the main menu: Play, Alien Breed, deck 1, Start, a tap through the prologue and the landing bay, and one
		// past the controls overlay a first deck shows (needs Application/levels/ab01)
		public static void intoDeck1()
		{
			mainMenu(0);
			// Alien Breed at 180, deck 1 at 134, Start at (650, 385), then taps through prologue,
			// landing bay and overlay.
			run(tap(480, 180), "30", tap(480, 134), "10", tap(650, 385), "30", tap(480, 272), "90", tap(480, 272), "90", tap(480, 272), "5");
			Assert.IsType<SectionInGame>(section());
			Assert.Equal(SectionInGame.Mode.ModePlaying, SectionInGame.m_game_mode);
		}

		// after a boot, enters a deck as the deck info's Start does and dismisses the first-time controls overlay
		public static Player enterDeck(int world, int deck_ix0, bool fresh_save = true)
		{
			boot(fresh_save);
			// deck_ix0 is zero-based; "1 Cross" dismisses the controls overlay.
			Game.setNextSection(Game.m_section_in_game, SectionInGame.encodeEnterCode(world, deck_ix0, false));
			run("1", "1 Cross", "1");
			Assert.Equal(SectionInGame.Mode.ModePlaying, SectionInGame.m_game_mode);
			return Player.m_players[0];
		}

		// the player's centre, x
		public static int playerX()
		{
			int x = 0, y = 0;
			Player.m_players[0].getCentre(ref x, ref y);
			return x;
		}

		// boots through the legal screens to the main menu
		public static void toMainMenu()
		{
			boot();
			// 900 frames, 15 s, pass the legal screens.
			run("900");
			Assert.IsType<SectionNewMainMenu>(section());
		}
	}
}
