/*
 * Checks the main menu carousel, read through its private m_carousel: which item is centred, which
 * answers a tap, and the Mode item's retro toggle kept in the save.
 */
using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	public class MainMenuTests
	{
		static int centredItem()
		{
			return ((CarouselWidget)Play.field(typeof(SectionNewMainMenu), "m_carousel")).getScrollItemIX();
		}

		[Fact]
		public void aDragCentresTheNextItemAndOnlyTheCentredItemAnswersATap()
		{
			Play.toMainMenu();
			// The drag right returns to item 0, as Play.mainMenu does; the 119 px drag left then
			// centres item 1.
			Play.run(Play.drag(420, 380, 950, 380), Play.drag(540, 380, 421, 380), "30");
			Assert.Equal(1, centredItem());

			Play.run(Play.tap(361, 380), "30");	// Play, now left of centre
			Assert.IsType<SectionNewMainMenu>(Play.section());
			Assert.False(SaveMgr.isRetroMode());

			Play.mainMenu(0);
			Assert.IsType<SectionLevelSelect>(Play.section());
		}

		[Fact]
		public void theModeItemSwitchesToClassicAndTheChoiceSurvivesARestart()
		{
			Play.toMainMenu();
			Play.mainMenu(1);
			Assert.IsType<SectionNewMainMenu>(Play.section());
			Assert.True(SaveMgr.isRetroMode());

			// boot(false) keeps the save, and 900 frames pass the legal screens again.
			Play.boot(false);
			Play.run("900");
			Assert.IsType<SectionNewMainMenu>(Play.section());
			Assert.True(SaveMgr.isRetroMode());

			Play.mainMenu(1);
			Assert.False(SaveMgr.isRetroMode());
		}
	}
}
