/*
 * Boots a fresh save and checks the current section after 60 frames (one second), then after 900
 * frames in all.
 */
using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	public class BootTests
	{
		[Fact]
		public void bootsThroughTheLegalScreensToTheMainMenu()
		{
			Play.boot();
			Play.run("60");
			Assert.IsType<SectionLegal>(Play.section());
			Play.run("840");
			Assert.IsType<SectionNewMainMenu>(Play.section());
		}
	}
}
