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
	// Runs the game as AppMain.Main does, a frame at a time, fed with PLAN.md's input lines
	public static class Play
	{
		class InputEnded : Exception { }

		public static void boot(bool fresh_save = true)
		{
			if (fresh_save && Directory.Exists("Documents"))
				Directory.Delete("Documents", true);
			GraphicsContext.Paced = false;
			// a new process starts with the save file closed and no texts
			typeof(SaveMgr.Serialise).GetField("m_writemode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
			TranslationMgr.close();
			SystemEvents.Quit = () => throw new InputEnded();
			AppMain.Initialize();
			Game.init();
		}

		// runs frames until the input lines are used up
		public static void run(params string[] lines)
		{
			SystemEvents.Input = new StringReader(string.Join("\n", lines));
			try
			{
				while (true)
				{
					SystemEvents.CheckEvents();
					Controller.update();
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
			return (Game.UISection)typeof(Game).GetField("m_current_section", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		// boots through the legal screens to the main menu
		public static void toMainMenu()
		{
			boot();
			run("900");
			Assert.IsType<SectionNewMainMenu>(section());
		}
	}
}
