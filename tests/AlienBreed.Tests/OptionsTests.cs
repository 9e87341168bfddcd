/*
 * Opens the options panel from the main menu and checks each row by tapping it, reading
 * SectionNewShop's m_curr_ui to see which panel is up. The rows sit at y 134, 208, 281, 355, 429
 * and 502, about 74 px apart, in the order of the class comment, and (30, 520) is Back. Private
 * instance fields are read with mine(), static ones with Play.field.
 */
using System;
using System.Reflection;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// Main menu > Options: music, sound effects, mission assist, achievements, glossary, credits (a row each)
	public class OptionsTests
	{
		/// <summary>
		/// Carousel item 4 is Options; the assert fails early if another panel came up.
		/// </summary>
		static void toOptions()
		{
			Play.mainMenu(4);
			Assert.Same(SectionNewShop.m_options_root_widget, Play.field(typeof(SectionNewShop), "m_curr_ui"));
		}

		/// <summary>
		/// Reads a widget's private instance field; a misspelt name makes GetField return null and
		/// the GetValue call throw.
		/// </summary>
		static object mine(object widget, string name)
		{
			return widget.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(widget);
		}

		[Fact]
		public void theTogglesAreSavedAndSurviveARestart()
		{
			Play.toMainMenu();
			toOptions();
			// One tap apiece on music, sound effects and mission assist; each must end off, so a
			// fresh save has them on.
			Play.run(Play.tap(480, 134), "5", Play.tap(480, 208), "5", Play.tap(480, 281), "5");
			Assert.False(SaveMgr.isMusic() || SaveMgr.isSFX() || SaveMgr.isMissionAssistEnabled());
			Play.run(Play.tap(30, 520), "30");
			Assert.IsType<SectionNewMainMenu>(Play.section());

			// After the restart the save must read them back off, and CSound's own music flag must
			// follow.
			Play.boot(false);
			Assert.False(SaveMgr.isMusic() || SaveMgr.isSFX() || SaveMgr.isMissionAssistEnabled());
			Assert.False((bool)Play.field(typeof(CSound), "m_music_enabled"));
		}

		[Fact]
		public void anUnlockShowsItsBannerThenLeadsTheAchievementsList()
		{
			Play.toMainMenu();
			// 10000 credits pays for the hand map, a first purchase, which unlocks BigSpender.
			Player.m_inventories[0].setCredits(10000);
			Play.mainMenu(2);
			Play.run(Play.tap(480, 208), "5", Play.tap(650, 420), "5");	// the hand map: a first purchase
			Achievements.Achievement first = Achievements.getAchievement((int)Achievements.AchId.BigSpender);
			Assert.Same(first, Play.field(typeof(Achievements), "m_display_achievement"));
			// OK closes the purchase prompt; 200 frames let the banner's timer run down to zero or
			// below.
			Play.run(Play.tap(650, 420), "200");
			Assert.True((float)Play.field(typeof(Achievements), "m_display_achievement_time") <= 0);

			Play.run(Play.tap(30, 520), "30");
			toOptions();
			// Row y 355 opens achievements; the one just unlocked must lead the list.
			Play.run(Play.tap(480, 355), "5");
			Assert.Same(SectionNewShop.m_achievement_root_widget, Play.field(typeof(SectionNewShop), "m_curr_ui"));
			VScrollWidget list = (VScrollWidget)((WidgetBase)Play.field(typeof(AchievementUI), "m_list_root")).m_child;
			Assert.Same(first, mine(list.m_list_items[0], "m_achievement"));

			Play.run(Play.tap(480, 134), "5");
			WidgetBase info = (WidgetBase)Play.field(typeof(AchievementUI), "m_info_root");
			Assert.True(info.m_visible);
			Assert.Same(first, mine(info, "m_ach"));
			Assert.Equal("Complete", mine(info, "m_descript"));

			// The first Back hides the info panel, the second returns to options.
			Play.run(Play.tap(30, 520), "5");
			Assert.False(info.m_visible);
			Play.run(Play.tap(30, 520), "5");
			Assert.Same(SectionNewShop.m_options_root_widget, Play.field(typeof(SectionNewShop), "m_curr_ui"));
		}

		[Fact]
		public void aGlossaryTopicOpensItsText()
		{
			Play.toMainMenu();
			toOptions();
			// The glossary row, then its second topic.
			Play.run(Play.tap(480, 429), "5", Play.tap(480, 208), "5");
			GlossaryUI.InfoWidget info = (GlossaryUI.InfoWidget)Play.field(typeof(GlossaryUI), "m_info_widget");
			Assert.True(info.m_visible);
			Assert.Equal("Health and Lives", mine(info, "m_title"));

			Play.run(Play.tap(30, 520), "5");
			Assert.False(info.m_visible);
			Assert.Same(SectionNewShop.m_glossary_root_widget, Play.field(typeof(SectionNewShop), "m_curr_ui"));
		}

		[Fact]
		public void theStaffCreditsScrollByDrag()
		{
			Play.toMainMenu();
			toOptions();
			Play.run(Play.tap(480, 502), "5");
			Assert.Same(SectionNewShop.m_credits_root_widget, Play.field(typeof(SectionNewShop), "m_curr_ui"));
			VScrollWidget list = (VScrollWidget)SectionNewShop.m_credits_root_widget.m_child;
			Assert.Equal(12 * 3, list.m_list_items.Count);

			// Dragging up by 350 px scrolls the list, so its top moves past 0.
			Play.run(Play.drag(480, 500, 480, 150));
			Assert.True(list.m_top > 0);
			Play.run(Play.tap(30, 520), "5");
			Assert.Same(SectionNewShop.m_options_root_widget, Play.field(typeof(SectionNewShop), "m_curr_ui"));
		}
	}
}
