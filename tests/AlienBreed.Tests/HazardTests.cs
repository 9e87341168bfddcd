using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// The hazards of the shipped decks, walked onto as a player walks: ab01's tiles, abse01's laser door, ab04's mashers
	public class HazardTests
	{
		static Player.Inventory inv()
		{
			return Player.m_inventories[0];
		}

		[Fact]
		public void aHarmTileHurtsAndAKillTileCostsALife()
		{
			// ab01: the floor's bottom row holds a harm tile under the start (136,264) and a kill tile 64 px to the right
			Play.enterDeck(0, 0);
			Play.run("60 Down");
			// Harm lowers health without killing, and the lives stay at 4.
			Assert.InRange(inv().m_health, 1, 90);
			Assert.Equal(4, inv().m_lives);

			Play.enterDeck(0, 0);
			Play.run("40 Right", "60 Down", "120");
			// The kill tile costs exactly one life, bringing 4 to 3.
			Assert.Equal(3, inv().m_lives);
		}

		[Fact]
		public void theLaserDoorLetsThePlayerByOneWayAndPushesBackAndKillsTheOther()
		{
			// abse01: a laser door across the corridor at x 416-432; its tip shows on the way
			Play.enterDeck(1, 0);
			Play.run("210 Right", "1 Cross", "100 Right");
			Assert.True(Play.playerX() > 432);

			int x = Play.playerX();
			Play.run("60 Left");
			Assert.True(Play.playerX() > 432 && Play.playerX() < x);
			Play.run("150");
			Assert.Equal(3, inv().m_lives);
		}

		[Fact]
		public void aMasherHurtsOnItsCrushingFrame()
		{
			// ab04: past the boss and down the shaft, then along the bottom corridor to beside the mashers' lowest tile
			Play.enterDeck(0, 3);
			Play.run("480 Right", "45 Up", "60 Down", "480 Triangle", "150", "240 Down", "270 Left");
			int hurts = 0;
			for (int i = 0; i < 200; i++)
			{
				int health = inv().m_health;
				Play.run("1");
				if (inv().m_health < health)
				{
					hurts++;
					// The hazard is read back from the bits above the four direction bits, where
					// createWorld stored it.
					Assert.Equal((int)AnimManager.HazardType.Hazard_Harm, Game.m_tilemap.getTileCollisionData(160, 464) >> 4);
				}
			}
			// At least three hurts in 200 frames shows the masher hurts repeatedly as it cycles.
			Assert.True(hurts >= 3);
		}
	}
}
