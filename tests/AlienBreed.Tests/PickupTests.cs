using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// ab02's five pickups: past the key door above the start, first aid, ammo and a key up the left wall, then 100C and
	// 1000C along the top to the right; each kind shows its tip the first time
	public class PickupTests
	{
		static int scavenger()
		{
			return Achievements.getAchievement((int)Achievements.AchId.Scavenger).getProgress();
		}

		[Fact]
		public void scavengerCountsOnlyTheDecksOwnPickups()
		{
			Play.enterDeck(0, 1);
			// Pickups taken here, before quitting, must not count towards the deck's own
			// collection.
			Play.run("30 Up", "1 Cross", "40 Up", "1 Cross", "30 Up", "1 Cross", "40 Up", "1 Cross", "5");	// the door, first aid, ammo
			Play.run("1 Start", "5", Play.tap(480, 429), "30");	// Quit game
			Assert.IsType<SectionNewLevelSelect>(Play.section());

			// Re-entered straight, without a boot, so the same save and statics carry over.
			Game.setNextSection(Game.m_section_in_game, SectionInGame.encodeEnterCode(0, 1, false));
			Play.run("1", "110 Up");	// first aid, ammo and the key
			Assert.Equal(0, scavenger());
			Play.run("30 Up", "130 Right", "1 Cross", "40 Right");
			// Credits start at 0 with a fresh save, so 1100 is the 100C and 1000C pickups
			// together.
			Assert.Equal(1100, Player.m_inventories[0].getCredits());
			Assert.Equal(1, scavenger());
		}
	}
}
