/*
 * Drives the story carousel and the deck list with taps and drags, reading SectionNewLevelSelect's
 * private statics to see which panel is up. A tap at (480, 180) picks the centred story. Taps at
 * (480, 134) and (480, 208) hit the first and second deck rows, and (30, 520) is Back throughout.
 */
using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// Main menu > Play: the story carousel, then the story's deck list and a deck's info
	public class LevelSelectTests
	{
		/// <summary>
		/// When the deck list is the panel shown, shown() and deckList() return the same object,
		/// which Assert.Same checks.
		/// </summary>
		static object shown()
		{
			return Play.field(typeof(SectionNewLevelSelect), "m_current_display");
		}

		static object deckList()
		{
			return Play.field(typeof(SectionNewLevelSelect), "m_list_root_widget");
		}

		[Fact]
		public void tappingTheCentredStoryListsItsDecks()
		{
			Play.toMainMenu();
			Play.mainMenu(0);
			// A 142 px drag left centres the next story, world 1.
			Play.run(Play.drag(620, 180, 478, 180), Play.tap(480, 180), "30");	// Special Edition
			Assert.IsType<SectionNewLevelSelect>(Play.section());
			Assert.Equal(1, Game.getWorldID());
			// Twelve rows, one per deck of this story.
			Assert.Equal(12, ((VScrollWidget)((WidgetBase)deckList()).m_child).m_list_items.Count);
		}

		[Fact]
		public void comingSoonCannotBeChosenAndBackReturnsToTheMainMenu()
		{
			Play.toMainMenu();
			Play.mainMenu(0);
			// A longer drag left, 568 px, centres the coming-soon item; tapping it must leave the
			// story select current.
			Play.run(Play.drag(800, 180, 232, 180), Play.tap(480, 180), "30");
			Assert.IsType<SectionLevelSelect>(Play.section());

			Play.run(Play.tap(30, 520), "30");
			Assert.IsType<SectionNewMainMenu>(Play.section());
		}

		[Fact]
		public void aLockedDeckRefusesAndAnUnlockedOneShowsItsInfoWithStart()
		{
			Play.toMainMenu();
			Play.mainMenu(0);
			Play.run(Play.tap(480, 180), "30");
			// Deck 2 is locked on a fresh save, so this tap leaves the list shown.
			Play.run(Play.tap(480, 208), "10");	// deck 2
			Assert.Same(deckList(), shown());

			Play.run(Play.tap(480, 134), "10");	// deck 1
			SectionNewLevelSelect.LevelInfoWidget info = (SectionNewLevelSelect.LevelInfoWidget)shown();
			Assert.Equal(GameInfo.getLevelInfo(0, 1), info.m_ld);
			Assert.True(((ButtonWidget)info.m_child).m_visible);	// Start, no Restart or Continue
			Assert.False(((ButtonWidget)info.m_child.m_next).m_visible);

			// The first Back closes the deck info, the second leaves the deck list for the story
			// select.
			Play.run(Play.tap(30, 520), "10");
			Assert.Same(deckList(), shown());
			Play.run(Play.tap(30, 520), "30");
			Assert.IsType<SectionLevelSelect>(Play.section());
		}

		[Fact]
		public void startOpensThePrologueAndATapLandsInTheBay()
		{
			Play.toMainMenu();
			Play.mainMenu(0);
			// (650, 385) is the deck info's Start button.
			Play.run(Play.tap(480, 180), "30", Play.tap(480, 134), "10", Play.tap(650, 385), "30");
			Assert.IsType<SectionLoadingScreen>(Play.section());
			Assert.Equal(SectionLoadingScreen.LoadMode.Mode_Prologue, Play.field(typeof(SectionLoadingScreen), "m_mode"));

			// A tap ends the prologue; 90 frames later the landing bay is the mode.
			Play.run(Play.tap(480, 272), "90");
			Assert.Equal(SectionLoadingScreen.LoadMode.Mode_LandingBay, Play.field(typeof(SectionLoadingScreen), "m_mode"));
		}
	}
}
