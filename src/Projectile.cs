using System;
using Sce.PlayStation.Core;

namespace AlienBreed
{
	public class Projectile : Entity
	{
		// The order is the weaponcfg order of gamecfg.xml and the bit order of Inventory.m_available_weapons
		public enum Projectile_Type
		{
			Type_Bullet = 0,
			Type_Twinshot,
			Type_Flamebow,
			Type_Plasma,
			Type_Flamethrower,
			Type_Rocket,
			Type_Laser,
			Type_Twinshot_SE,
			Type_Flamebow_SE,
			Type_Plasma_SE,
			Type_Flamethrower_SE,
			Type_Rocket_SE,
			Type_Laser_SE
		};

		private const int NumTypes = 13;
		private const int MaxProjectiles = 32;	// live shots; a launch over the cap fires nothing
		private const int StepPixels = 8;		// longest move between two collision tests
		private const int VelDirs = 4096;

		// The weapon effects sheet (characters/weapons*.png) is read as a grid of 8x8 equal cells:
		// row 0 and 1 hold one picture per projectile type, cell = type
		private const int EffectsGrid = 8;

		private const int HitX = 1;
		private const int HitY = 2;

		// Default tuning, copied into every GAME_CONFIG by setDefaults (a weaponcfg line in gamecfg.xml overrides it).
		// These are read before initialise() (new ShopMgr(), GameInfo.initialise), so they stay plain initialisers.

		// hit points taken from an alien by one projectile
		public static int[] m_damages = new int[]
		{
			34,		// bullet
			25,		// twinshot, two side by side
			40,		// flamebow
			45,		// plasma, a fan of three
			25,		// flamethrower
			100,	// rocket, a fan of three
			60,		// laser
			35,		// twinshot se
			55,		// flamebow se
			65,		// plasma se
			35,		// flamethrower se
			150,	// rocket se
			100,	// laser se
		};

		// world px per second
		public static float[] m_speeds = new float[]
		{
			320.0f, 360.0f, 340.0f, 260.0f, 200.0f, 300.0f, 640.0f,
			400.0f, 380.0f, 300.0f, 240.0f, 340.0f, 800.0f,
		};

		// seconds before the shot fades
		public static float[] m_lifes = new float[]
		{
			0.75f, 0.75f, 0.7f, 0.6f, 0.45f, 1.0f, 0.5f,
			0.8f, 0.75f, 0.65f, 0.5f, 1.0f, 0.55f,
		};

		// seconds from one shot to the next
		public static float[] m_fire_rates = new float[]
		{
			0.15f, 0.12f, 0.12f, 0.45f, 0.08f, 0.6f, 0.2f,
			0.1f, 0.1f, 0.4f, 0.07f, 0.5f, 0.15f,
		};

		// HUD and shop pictures in ui/weapons_all: 16.16 normalised x, y, width, height
		// of a 4x4 grid of 2:1 cells (the pictures are drawn 680x340), cell = type
		public static iRect[] m_weapon_display_uvs = new iRect[]
		{
			new iRect(0,0, 1,1, 4,4),
			new iRect(1,0, 1,1, 4,4),
			new iRect(2,0, 1,1, 4,4),
			new iRect(3,0, 1,1, 4,4),
			new iRect(0,1, 1,1, 4,4),
			new iRect(1,1, 1,1, 4,4),
			new iRect(2,1, 1,1, 4,4),
			new iRect(3,1, 1,1, 4,4),
			new iRect(0,2, 1,1, 4,4),
			new iRect(1,2, 1,1, 4,4),
			new iRect(2,2, 1,1, 4,4),
			new iRect(3,2, 1,1, 4,4),
			new iRect(0,3, 1,1, 4,4),
		};

		// Translated in initialise()
		public static string[] m_weapon_names = new string[NumTypes];
		public static string[] m_weapon_descs = new string[NumTypes];

		private static string[] m_name_keys = new string[]
		{
			"weapon_bullet", "weapon_twinfire", "weapon_flamebow", "weapon_plasma", "weapon_flamethrower", "weapon_missile", "weapon_laser",
			"weapon_se_twinfire", "weapon_se_flamebow", "weapon_se_plasma", "weapon_se_flamethrower", "weapon_se_missile", "weapon_se_laser",
		};

		private static string[] m_desc_keys = new string[]
		{
			"single_shot", "rapid_fire", "rapid_fire", "pump_action", "flame_thrower", "triple_barrel", "laser",
			"rapid_fire", "rapid_fire", "pump_action", "flame_thrower", "triple_barrel", "laser",
		};

		// How one round leaves the gun
		private enum Pattern
		{
			Pattern_Single,
			Pattern_Twin,	// two shots side by side, m_spreads px either side of the aim
			Pattern_Fan,	// three shots, the outer two m_spreads direction units off the aim
			Pattern_Stream,	// one shot, up to m_spreads direction units off the aim at random
		};

		private static Pattern[] m_patterns = new Pattern[]
		{
			Pattern.Pattern_Single, Pattern.Pattern_Twin, Pattern.Pattern_Single, Pattern.Pattern_Fan, Pattern.Pattern_Stream, Pattern.Pattern_Fan, Pattern.Pattern_Single,
			Pattern.Pattern_Twin, Pattern.Pattern_Single, Pattern.Pattern_Fan, Pattern.Pattern_Stream, Pattern.Pattern_Fan, Pattern.Pattern_Single,
		};

		private static int[] m_spreads = new int[]
		{
			0, 5, 0, 160, 96, 128, 0,
			6, 0, 160, 96, 128, 0,
		};

		// reach against an alien's box, in px
		private static int[] m_radii = new int[]
		{
			3, 3, 4, 5, 6, 4, 3,
			3, 4, 6, 7, 5, 3,
		};

		// flames burn through every alien in their way, once each
		private static bool[] m_pierces = new bool[]
		{
			false, false, false, false, true, false, false,
			false, false, false, true, false, false,
		};

		// walls a shot glances off before it is spent
		private static int[] m_max_bounces = new int[]
		{
			0, 0, 0, 0, 0, 0, 1,
			0, 0, 0, 0, 0, 2,
		};

		// drawn size in world px
		private static int[] m_draw_w = new int[]
		{
			8, 8, 12, 12, 16, 8, 4,
			8, 12, 14, 16, 10, 6,
		};

		private static int[] m_draw_h = new int[]
		{
			8, 8, 12, 12, 16, 16, 20,
			8, 12, 14, 16, 18, 24,
		};

		private static SFX[] m_sfx = new SFX[]
		{
			SFX.SFX_BULLET, SFX.SFX_TWINSHOT, SFX.SFX_FLAMEBOW, SFX.SFX_PLASMA, SFX.SFX_FLAMETHROWER, SFX.SFX_ROCKET, SFX.SFX_LASER,
			SFX.SFX_TWINSHOT, SFX.SFX_FLAMEBOW, SFX.SFX_PLASMA, SFX.SFX_FLAMETHROWER, SFX.SFX_ROCKET, SFX.SFX_LASER,
		};

		// The shots of one launch share one of these, so a round counts as one hit at most
		private class Volley
		{
			public bool m_hit = false;
		};

		// Live projectiles (they are entities: Entity's list holds them)
		private static int m_num_projectiles = 0;
		private static int m_stream_shots = 0;

		private Projectile_Type m_type;
		private bool m_by_player;
		private Volley m_volley;
		private Alien[] m_hit_aliens = new Alien[4];	// a piercing shot hurts each alien once
		private int m_hit_cnt = 0;

		// 16.16 world px, and 16.16 world px per second
		private int m_ix;
		private int m_iy;
		private float m_vx;
		private float m_vy;

		private int m_irot;
		private float m_life;
		private int m_damage;
		private int m_radius;
		private int m_bounces;

		public static void initialise()
		{
			for (int i = 0; i < NumTypes; i++)
			{
				m_weapon_names[i] = TranslationMgr.get(m_name_keys[i]);
				m_weapon_descs[i] = TranslationMgr.get(m_desc_keys[i]);
			}

			m_num_projectiles = 0;
		}

		// nothing of its own to drop: the Entity.close() that follows deletes the shots, and deleteme keeps the count
		public static void leaveWorld()
		{
		}

		// Fire one round of the weapon from (ix,iy), 16.16 world px, towards dir (0..4095, 0 up, clockwise).
		// Returns the seconds to wait before the next round.
		public static float launch(Projectile_Type type, int ix, int iy, int dir, bool by_player)
		{
			int t = (int)type;
			int spread = m_spreads[t];
			Volley volley = new Volley();

			switch (m_patterns[t])
			{
			case Pattern.Pattern_Twin:
				{
					float a = dir * AppMain.PI2 / VelDirs;
					int sx = (int)(FMath.Cos(a) * spread * 65536.0f);
					int sy = (int)(FMath.Sin(a) * spread * 65536.0f);
					spawn(type, ix - sx, iy - sy, dir, by_player, volley);
					spawn(type, ix + sx, iy + sy, dir, by_player, volley);
				}
				break;

			case Pattern.Pattern_Fan:
				spawn(type, ix, iy, dir - spread, by_player, volley);
				spawn(type, ix, iy, dir, by_player, volley);
				spawn(type, ix, iy, dir + spread, by_player, volley);
				break;

			case Pattern.Pattern_Stream:
				spawn(type, ix, iy, dir + AppMain.rnd.Next(-spread, spread + 1), by_player, volley);
				break;

			default:
				spawn(type, ix, iy, dir, by_player, volley);
				break;
			}

			// a stream fires too fast for a sample per round
			if (m_patterns[t] != Pattern.Pattern_Stream || (m_stream_shots++ & 3) == 0)
				Game.play(m_sfx[t]);

			return Game.getConfig().m_weapon_fire_rates[t];
		}

		private static void spawn(Projectile_Type type, int ix, int iy, int dir, bool by_player, Volley volley)
		{
			if (m_num_projectiles >= MaxProjectiles)
				return;

			new Projectile(type, ix, iy, dir & (VelDirs - 1), by_player, volley);
		}

		// Appended to the entity list, so shots are drawn over the player and the aliens
		private Projectile(Projectile_Type type, int ix, int iy, int dir, bool by_player, Volley volley) : base(true)
		{
			m_num_projectiles++;

			int t = (int)type;
			GameInfo.GAME_CONFIG cfg = Game.getConfig();

			m_type = type;
			m_by_player = by_player;
			m_volley = volley;

			m_damage = cfg.m_weapon_damages[t];
			m_life = cfg.m_weapon_lifes[t];
			m_radius = m_radii[t];
			m_bounces = m_max_bounces[t];

			float a = dir * AppMain.PI2 / VelDirs;
			m_vx = FMath.Sin(a) * cfg.m_weapon_speeds[t] * 65536.0f;
			m_vy = -FMath.Cos(a) * cfg.m_weapon_speeds[t] * 65536.0f;
			m_irot = dir;

			m_ix = ix;
			m_iy = iy;
			m_pos_x = m_ix / 65536.0f;
			m_pos_y = m_iy / 65536.0f;

			m_local_offset_x = -0.5f;
			m_local_offset_y = -0.5f;

			AnimSet anim_set = new AnimSet(Game.getWeaponEffectsTexture(), EffectsGrid, EffectsGrid, m_draw_w[t], m_draw_h[t]);
			addAnimSet(anim_set);
			anim_set.addFrameR(new iRect(t % EffectsGrid, t / EffectsGrid, 1, 1), 0);
			m_curr_anim = 0;
		}

		protected override void deleteme()
		{
			m_num_projectiles--;
			base.deleteme();
		}

		public override void process(float timestep)
		{
			m_life -= timestep;
			if (m_life <= 0.0f)
			{
				m_remove = true;
				return;
			}

			// move in steps short enough not to jump a tile or an alien
			int dx = (int)(m_vx * timestep);
			int dy = (int)(m_vy * timestep);
			int dist = Math.Max(Math.Abs(dx), Math.Abs(dy)) >> 16;
			int steps = 1 + dist / StepPixels;
			dx /= steps;
			dy /= steps;

			for (int i = 0; i < steps; i++)
			{
				if (!move(ref dx, ref dy))
				{
					m_remove = true;
					break;
				}
			}

			m_pos_x = m_ix / 65536.0f;
			m_pos_y = m_iy / 65536.0f;

			base.process(timestep);
		}

		// One step of (dx,dy), 16.16; false when the shot is spent
		private bool move(ref int dx, ref int dy)
		{
			TileMap tm = Game.m_tilemap;
			if (tm == null)
				return false;

			int nx = m_ix + dx;
			int ny = m_iy + dy;
			int px = nx >> 16;
			int py = ny >> 16;

			if (px < 0 || py < 0 || px >= tm.getNumColumns() * tm.getTileWidth() || py >= tm.getNumRows() * tm.getTileHeight())
				return false;

			// switches and power domes
			if (ShootableManager.collide(px, py, m_radius) != null)
			{
				impact();
				return false;
			}

			// walls and closed doors
			int hit_x = 0;
			int hit_y = 0;
			int hit = wallHit(nx, ny, ref hit_x, ref hit_y);
			if (hit != 0)
			{
				if (tm.getTileCollisionData(hit_x, hit_y) == 0xffff)
				{
					Door.shoot(hit_x, hit_y);
				}
				else if (m_bounces > 0)
				{
					m_bounces--;
					if ((hit & HitX) != 0)
					{
						m_vx = -m_vx;
						dx = -dx;
					}
					if ((hit & HitY) != 0)
					{
						m_vy = -m_vy;
						dy = -dy;
					}
					m_irot = vel2Dir(m_vx, m_vy, VelDirs);
					Game.play(SFX.SFX_LASER_RICOCHET);
					return true;
				}

				impact();
				return false;
			}

			m_ix = nx;
			m_iy = ny;

			// aliens, the bosses' parts among them
			Alien alien = Alien.checkCollision(m_ix, m_iy, m_radius);
			if (alien != null && !hasHit(alien))
			{
				hitAlien(alien);
				impact();
				if (!m_pierces[(int)m_type] || m_hit_cnt == m_hit_aliens.Length)
					return false;
				m_hit_aliens[m_hit_cnt++] = alien;
			}

			return true;
		}

		// Does the step to (nx,ny) cross a tile edge whose wall faces it? Returns HitX/HitY for the
		// blocked axes and a world px point inside the blocking tile.
		private int wallHit(int nx, int ny, ref int hit_x, ref int hit_y)
		{
			TileMap tm = Game.m_tilemap;
			int tw = tm.getTileWidth();
			int th = tm.getTileHeight();

			int ox = m_ix >> 16;
			int oy = m_iy >> 16;
			int px = nx >> 16;
			int py = ny >> 16;

			bool cross_x = (px / tw) != (ox / tw);
			bool cross_y = (py / th) != (oy / th);

			int mask_x = 0;
			int mask_y = 0;
			if (cross_x)
				mask_x = (px > ox) ? (int)TileMap.TileMask.TileMask_RightWall : (int)TileMap.TileMask.TileMask_LeftWall;
			if (cross_y)
				mask_y = (py > oy) ? (int)TileMap.TileMask.TileMask_Ceiling : (int)TileMap.TileMask.TileMask_Floor;

			int hit = 0;

			if (cross_x && cross_y)
			{
				// over a tile corner: the tiles beside it first, then the one beyond
				if ((tm.getTileCollisionData(px, oy) & mask_x) != 0)
				{
					hit |= HitX;
					hit_x = px;
					hit_y = oy;
				}
				if ((tm.getTileCollisionData(ox, py) & mask_y) != 0)
				{
					hit |= HitY;
					hit_x = ox;
					hit_y = py;
				}
				if (hit == 0 && (tm.getTileCollisionData(px, py) & (mask_x | mask_y)) != 0)
				{
					hit = HitX | HitY;
					hit_x = px;
					hit_y = py;
				}
			}
			else if ((tm.getTileCollisionData(px, py) & (mask_x | mask_y)) != 0)
			{
				hit = cross_x ? HitX : HitY;
				hit_x = px;
				hit_y = py;
			}

			return hit;
		}

		private bool hasHit(Alien alien)
		{
			for (int i = 0; i < m_hit_cnt; i++)
			{
				if (m_hit_aliens[i] == alien)
					return true;
			}
			return false;
		}

		private void hitAlien(Alien alien)
		{
			bool killed = alien.damage(m_damage, DamageType.DamageType_Projectile, (int)m_type);

			Player player = Player.m_players[0];
			if (!m_by_player || player == null)
				return;

			if (!m_volley.m_hit)
			{
				m_volley.m_hit = true;
				player.m_inventory.alienHit();
			}

			if (killed)
			{
				Player.Inventory.KillType kill = getKillType(alien.m_type);
				player.addKill(kill);

				// the spinner's pieces are not counted as kills
				if (kill != Player.Inventory.KillType.KillBossSpinny)
				{
					Achievements.accrueProgress(Achievements.AchId.First, 1);
					Achievements.accrueProgress(Achievements.AchId.Assault, 1);
					Achievements.accrueProgress(Achievements.AchId.WarmingUp, 1);
					Achievements.accrueProgress(Achievements.AchId.Ripley, 1);
				}
			}
		}

		private static Player.Inventory.KillType getKillType(Alien.Alien_Type alien_type)
		{
			switch (alien_type)
			{
			case Alien.Alien_Type.Type_FaceHugger:
			case Alien.Alien_Type.Type_FaceHugger_Fast:
			case Alien.Alien_Type.Type_Maggot:
			case Alien.Alien_Type.Type_Maggot_Fast:
				return Player.Inventory.KillType.KillSmall;
			case Alien.Alien_Type.Type_BossAlien:
				return Player.Inventory.KillType.KillBossAlien;
			case Alien.Alien_Type.Type_BossSpinny:
				return Player.Inventory.KillType.KillBossSpinny;
			default:
				return Player.Inventory.KillType.KillNormal;
			}
		}

		// The shot is spent where it stands
		private void impact()
		{
			if (m_type == Projectile_Type.Type_Rocket || m_type == Projectile_Type.Type_Rocket_SE)
			{
				new Explosion(Explosion.Explosion_Type.Type_BigExplosion, m_ix >> 16, m_iy >> 16, 0);
				Game.play(SFX.SFX_EXPLOSION);
			}
			else
			{
				new Explosion(Explosion.Explosion_Type.Type_Impact, m_ix >> 16, m_iy >> 16, m_irot);
			}
		}

		public override void postRender()
		{
			Sprites.SetRot(m_irot);
			base.postRender();
			Sprites.SetRot(0);
		}
	}
}
