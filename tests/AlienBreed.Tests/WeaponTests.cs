using System;
using System.Reflection;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// Shots as a player fires them, in the decks the game ships
	public class WeaponTests
	{
		// frames with the buttons held, the alien kept where it was put
		static void hold(Alien alien, int wx, int wy, int frames, string buttons)
		{
			for (int i = 0; i < frames; i++)
			{
				// The alien is put back every frame, so it is still in the shot's path and cannot
				// walk off.
				alien.setPos(wx, wy);
				Play.run("1 " + buttons);
			}
		}

		[Fact]
		public void aShotKillsAnAlienInItsPathAndTheKillCounts()
		{
			// ab01: the player starts at (136,264) in a corridor open 120 px to the left
			Player player = Play.enterDeck(0, 0);
			Alien alien = new Alien(Alien.Alien_Type.Type_Normal, 56, 264, false);
			hold(alien, 56, 264, 60, "Square");
			Play.run("30");

			int health = Game.getConfig().m_alien_initial_health;
			int damage = Game.getConfig().m_weapon_damages[(int)Projectile.Projectile_Type.Type_Bullet];
			// Hits to kill, rounded up: health 10 and damage 3 take 4 hits.
			Assert.Equal((health + damage - 1) / damage, player.m_inventory.getAliensHit());
			Assert.Equal(1, player.m_inventory.getNormalKills());
			Assert.Equal(Game.getConfig().m_points_per_alien, player.m_inventory.getScore());
			Assert.True(Achievements.getAchievement((int)Achievements.AchId.First).getComplete());
			// Positions are 16.16 fixed point. No alien is left within 8 of where it stood.
			Assert.Null(Alien.checkCollision(56 << 16, 264 << 16, 8));
		}

		[Fact]
		public void aShotStopsAtAWall()
		{
			// ab01: a room above the start corridor, behind the wall of row 9 (y 144..160) and in the bullet's range
			Player player = Play.enterDeck(0, 0);
			Alien alien = new Alien(Alien.Alien_Type.Type_Normal, 136, 120, false);
			hold(alien, 136, 120, 60, "Triangle");

			Assert.True(player.m_inventory.getShotsFired() > 1);
			Assert.Equal(0, player.m_inventory.getAliensHit());
			// The alien is still there: the wall took every shot.
			Assert.Same(alien, Alien.checkCollision(136 << 16, 120 << 16, 0));
		}

		[Fact]
		public void shotsOpenADoorAfterItsHits()
		{
			// ab02: the key door of row 13 (x 16..48, y 208) is right above the start (32,264)
			Player player = Play.enterDeck(0, 1);
			Door door = Array.Find(Door.m_doors, d => d != null && d.m_type == Door.Door_Type.Type_Horizontal);
			Assert.Equal(208, door.m_wy);
			// Each hit takes 4 from the door's health.
			int hits = door.m_health / 4;

			// Capped at 600 frames so the test ends even if shots never land.
			for (int i = 0; i < 600 && player.m_inventory.getShotsFired() < hits; i++)
				Play.run("1 Triangle");
			Play.run("30");
			Assert.Equal(0, door.m_health);
			Assert.False(door.m_active || door.m_open);
			// A broken door stays solid (0xffff) until one more shot opens it.
			Assert.Equal(0xffff, Game.m_tilemap.getTileCollisionData(32, 216));

			Play.run("1 Triangle", "30");
			Assert.True(door.m_open);
			Assert.Equal(0, Game.m_tilemap.getTileCollisionData(32, 216));
			Assert.Equal(1, Achievements.getAchievement((int)Achievements.AchId.BornInABarn).getProgress());
		}

		[Fact]
		public void aShotSetsAFireDoorSwitch()
		{
			// abse03: the first of three fire-door switches is in the corridor, 64 px right of the start (32,264)
			Play.enterDeck(1, 2);
			TriggerObj fire_door = TriggerObj.findNearestTrigger("short_fire_door", 96, 208, 1);
			// The low 4 bits of the tile's collision data change when the fire door closes.
			Assert.Equal(0, Game.m_tilemap.getTileCollisionData(96, 208) & 15);

			Play.run("1 Circle", "30");

			Assert.True(fire_door.isTriggered());
			Assert.NotEqual(0, Game.m_tilemap.getTileCollisionData(96, 208) & 15);
			Assert.False(TriggerObj.findNearestTrigger("short_fire_door", 160, 208, 1).isTriggered());
			Assert.Equal(1, Achievements.getAchievement((int)Achievements.AchId.ShutThatDoor).getProgress());
		}

		[Fact]
		public void eachWeaponFiresAtItsOwnRate()
		{
			Player player = Play.enterDeck(0, 0);
			Player.Inventory inventory = player.m_inventory;
			// One bit for each of the 13 weapons.
			inventory.m_available_weapons = (1 << 13) - 1;	// all bought in the shop
			FieldInfo fire_delay = typeof(Player).GetField("m_fire_delay", BindingFlags.NonPublic | BindingFlags.Instance);

			for (int w = 0; w < 13; w++)
			{
				float rate = Game.getConfig().m_weapon_fire_rates[w];
				// Each L at the end of a pass moves on one weapon, so pass w holds weapon w.
				Assert.Equal((Projectile.Projectile_Type)w, inventory.m_curr_weapon);
				Play.run("60");

				int shots = inventory.getShotsFired();
				Play.run("1 Square");
				Assert.Equal(rate, (float)fire_delay.GetValue(player));

				// held down, the next round leaves once the delay has run out: the rate, to within a frame
				int frames = 0;
				do
				{
					Play.run("1 Square");
					frames++;
				} while (inventory.getShotsFired() == shots + 1 && frames < 60);
				// Within two frames over the configured rate.
				Assert.InRange(frames / 60.0f, rate, rate + 2 / 60.0f);

				// L is held one frame, then released, to switch to the next weapon.
				Play.run("1 L", "1");
			}
		}

		[Fact]
		public void aMuzzleFlareAndAnExplosionRemoveThemselvesWhenPlayed()
		{
			Play.enterDeck(0, 0);
			Explosion flare = new Explosion(Explosion.Explosion_Type.Type_MuzzleFlare, 136, 264, 3072);
			Explosion blast = new Explosion(Explosion.Explosion_Type.Type_BigExplosion, 200, 264, 0);

			Play.run("1");
			Assert.False(flare.m_remove || blast.m_remove);

			Play.run("60");
			Assert.True(flare.m_remove && blast.m_remove);
		}
	}
}
