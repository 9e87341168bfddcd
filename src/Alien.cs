/*
 * Runs the enemy aliens. Each instance links itself into a static doubly linked list when
 * constructed and unlinks in deleteme. That list is walked for alien-to-alien overlap, weapon hit
 * tests and spawn vacancy checks. Positions are kept in 16.16 fixed point in m_ix/m_iy and copied
 * to the float m_pos_x/m_pos_y at the end of each process call. process drives a per-alien state
 * machine (grow-in spawn, random seeking, timed patrol, following player 0, dying) whose moves are
 * checked against tile collision masks, while processAll polls the static spawn points added by
 * addSpawnPoint to create aliens near the view until MaxAliens is reached.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace AlienBreed
{
	/// <summary>
	/// Each alien stays reachable from m_first from construction until deleteme; m_num_aliens
	/// counts those list members and is what processAll compares with MaxAliens.
	/// </summary>
	public class Alien : Entity
	{
		/// <summary>
		/// Head of the list of live aliens; new aliens are pushed at the front, so every walk
		/// visits the newest first.
		/// </summary>
		static public Alien m_first = null;
		public Alien m_next;
		public Alien m_prev;

		/// <summary>
		/// Incremented in both constructors and decremented in deleteme; enterWorld also forces it
		/// back to 0.
		/// </summary>
		static public int m_num_aliens = 0;
		/// <summary>
		/// Population cap: processAll creates no new aliens while m_num_aliens is at or above this.
		/// </summary>
		static public int MaxAliens = 15;

		/// <summary>
		/// Compared with the squared pixel distance to player 0 in process; beyond it the alien
		/// flags itself for removal.
		/// </summary>
		static public int AlienThrowoutRange = 921600; //960 * 960

		/// <summary>
		/// Position in 16.16 fixed point: a pixel coordinate shifted left 16, so one pixel is 65536
		/// and one 16-pixel tile is 1&lt;&lt;20.
		/// </summary>
		protected int m_ix;
		protected int m_iy;

		/// <summary>
		/// Rotation handed to Sprites.SetRot in postRender, derived from m_curr_dir as 4095*dir/8,
		/// e.g. Right (index 2) gives 1023.
		/// </summary>
		public int m_irot;

		/// <summary>
		/// World size in pixels, used for terrain boxes, alien overlap and hit tests; the typed
		/// constructor copies it from the ALIEN_DEF.
		/// </summary>
		protected int m_width;
		protected int m_height;

		/// <summary>
		/// Indexes into m_animsets of the run and death anim sets built by the typed constructor.
		/// </summary>
		private int m_run_anims;
		private int m_die_anims;
		private int m_spawn_anims;

		/// <summary>
		/// Played when the death animation finishes; HD facehuggers and maggots switch it to the
		/// worm variant.
		/// </summary>
		private SFX m_death_sfx = SFX.SFX_ALIEN_DEATH;

		/// <summary>
		/// Indexes m_alien_speeds directly, so the enum order must match that table.
		/// </summary>
		public enum Alien_Type
		{
			Type_Normal,
			Type_Normal_Fast,
			Type_FaceHugger,
			Type_FaceHugger_Fast,
			Type_Maggot,
			Type_Maggot_Fast,
			Type_BossAlien,
			Type_BossSpinny,
			Type_Cnt
		};

		static public float Alien_SpawnAnimSpeed = 0.25f; //spawn anim length in seconds
		static public float Alien_RunAnimSpeed = 0.1f; //run anim speed, seconds per frame
		static public float FastAlien_RunAnimSpeed = 0.025f; //run anim speed, seconds per frame
		static public float Alien_DieAnimSpeed = 0.1f; //death anim speed, seconds per frame 

		public Alien_Type m_type;

		/// <summary>
		/// Eight directions clockwise from up; the value indexes x_offs/y_offs and scales m_irot.
		/// Seeking only ever picks the even (cardinal) values.
		/// </summary>
		public enum DirCode
		{
			DirCode_Up,
			DirCode_UpRight,
			DirCode_Right,
			DirCode_DownRight,
			DirCode_Down,
			DirCode_DownLeft,
			DirCode_Left,
			DirCode_UpLeft,
			DirCode_Cnt
		};

		/// <summary>
		/// States of the per-alien machine in process; once Dying, damage and hit tests ignore the
		/// alien.
		/// </summary>
		public enum AIMode
		{
			AIMode_Spawning,
			AIMode_Seeking,
			AIMode_Patrol,
			AIMode_Follow,
			AIMode_Dying,
			AIMode_Cnt
		};

		protected DirCode m_curr_dir;
		protected AIMode m_ai_mode;

		/// <summary>
		/// Seconds shared between states: Patrol runs until it reaches zero, and a fully blocked
		/// Follow counts it down before switching to Seeking.
		/// </summary>
		private float m_patrol_time;

		/// <summary>
		/// Draw scale during the spawn grow-in, starting at 0.1 and rising by the frame time until
		/// it reaches 1.
		/// </summary>
		private float m_spawn_scale;

		/// <summary>
		/// Set from the game config by alien size in the typed constructor; damage subtracts from
		/// it.
		/// </summary>
		protected int m_health;
		public int m_damage_amt = 1;

		/// <summary>
		/// Per-type sprite description: world size, texture size and the texture cell rectangles of
		/// the run and death animations. Cells are in texture pixels and can be larger than the
		/// world size (HD normal cells are 192 against a world size of 32).
		/// </summary>
		private class ALIEN_DEF
		{
			public int m_width;
			public int m_height;

			public int m_txtr_w;
			public int m_txtr_h;

			public int m_run_cnt;
			public iRect[] m_run_anim;

			public int m_die_cnt;
			public iRect[] m_die_anim;

			public ALIEN_DEF(int w, int h, int tw, int th,
				int rc, iRect[] ra, int dc, iRect[] da)
			{
				m_width = w;
				m_height = h;

				m_txtr_w = tw;
				m_txtr_h = th;

				m_run_cnt = rc;
				m_run_anim = ra;

				m_die_cnt = dc;
				m_die_anim = da;
			}
		};

		//HD CELL RECTS
		static iRect[] m_normal_hd_run = new iRect[]
		{
			new iRect(000,000,192,192),
			new iRect(192,000,192,192),
			new iRect(384,000,192,192),
			new iRect(576,000,192,192),
			new iRect(768,000,192,192)
		};

		static iRect[] m_normal_hd_die = new iRect[]
		{
			new iRect(000,192,192,192),
			new iRect(192,192,192,192)
		};

		static ALIEN_DEF m_normal_hd =
			new ALIEN_DEF(32, 32, 1024, 512, 5, m_normal_hd_run, 2, m_normal_hd_die);

		static iRect[] m_facehugger_hd_run = new iRect[]
		{
			new iRect(384,192,96,96), 
			new iRect(480,192,96,96),
			new iRect(576,192,96,96),
			new iRect(672,192,96,96),
			new iRect(768,192,96,96)
		};

		static iRect[] m_facehugger_hd_die = new iRect[]
		{
			new iRect(864,192,96,96),
			new iRect(384,288,96,96)
		};

		static ALIEN_DEF m_facehugger_hd =
			new ALIEN_DEF(16, 16, 1024, 512, 5, m_facehugger_hd_run, 2, m_facehugger_hd_die);

		static iRect[] m_maggot_hd_run = new iRect[]
		{
			new iRect(480,288,96,96),
			new iRect(576,288,96,96),
			new iRect(672,288,96,96),
			new iRect(768,288,96,96),
			new iRect(864,288,96,96)
		};

		static iRect[] m_maggot_hd_die = new iRect[]
		{
			new iRect(384,384,96,96),
			new iRect(480,384,96,96)
		};

		static ALIEN_DEF m_maggot_hd =
			new ALIEN_DEF(16, 16, 1024, 512, 5, m_maggot_hd_run, 2, m_maggot_hd_die);

		//RETRO CELL RECTS
		static iRect[] m_normal_retro_run = new iRect[]
		{
			new iRect(000,000,32,32),
			new iRect(000,032,32,32),
			new iRect(000,064,32,32)
		};

		static iRect[] m_normal_retro_die = new iRect[]
		{
			new iRect(000,096,32,32),
			new iRect(000,128,32,32)
		};

		static ALIEN_DEF m_normal_retro =
			new ALIEN_DEF(32, 32, 64, 160, 3, m_normal_retro_run, 2, m_normal_retro_die);

		static iRect[] m_facehugger_retro_run = new iRect[]
		{
			new iRect(032,000,16,16),
			new iRect(032,016,16,16),
			new iRect(032,032,16,16)
		};

		static iRect[] m_facehugger_retro_die = new iRect[]
		{
			new iRect(032,048,16,16),
			new iRect(032,064,16,16)
		};

		static ALIEN_DEF m_facehugger_retro =
			new ALIEN_DEF(16, 16, 64, 160, 3, m_facehugger_retro_run, 2, m_facehugger_retro_die);

		static iRect[] m_maggot_retro_run = new iRect[]
		{
			new iRect(048,000,16,16),
			new iRect(048,016,16,16),
			new iRect(048,032,16,16)
		};

		static iRect[] m_maggot_retro_die = new iRect[]
		{
			new iRect(048,048,16,16),
			new iRect(048,064,16,16)
		};

		static ALIEN_DEF m_maggot_retro =
			new ALIEN_DEF(16, 16, 64, 160, 3, m_maggot_retro_run, 2, m_maggot_retro_die);

		/// <summary>
		/// Speed in pixels per second, one entry per Alien_Type in enum order; fast variants move
		/// at twice the base rate.
		/// </summary>
		static public float[] m_alien_speeds = new float[]
		{
			70.0f, 140.0f, 70.0f, 140.0f, 70.0f, 140.0f, 70.0f, 70.0f
		};

		/// <summary>
		/// Unit direction vectors indexed by DirCode; y grows downward, so Up is -1. The 0.71
		/// diagonals approximate 1/sqrt(2) so diagonal steps are about as long as straight ones.
		/// </summary>
		static public float[] x_offs = new float[]
		{
			0.0f, 0.71f, 1.0f, 0.71f, 0.0f, -0.71f, -1.0f, -0.71f
		};

		static public float[] y_offs = new float[]
		{
			-1.0f, -0.71f, 0.0f, 0.71f, 1.0f, 0.71f, 0.0f, -0.71f
		};

		/////////////////////////////////////////////////////////////////////////////
		//
		public void setPos(float wx, float wy)
		{
			// Only the integer part reaches the fixed-point position, so m_ix/m_iy drop the
			// fraction kept here; process later overwrites m_pos_x/m_pos_y from m_ix/m_iy.
			m_pos_x		= wx;
			m_pos_y		= wy;

			m_ix = ((int)wx) << 16;
			m_iy = ((int)wy) << 16;
		}

		/// <summary>
		/// Links the alien at the list head but builds no anim sets and sets no type; m_ai_mode
		/// starts at Patrol.
		/// </summary>
		public Alien()
		{
			// Push onto the list head: the old head's back link must point here before m_first
			// changes.
			m_next = m_first;
			if (m_next != null)
				m_next.m_prev = this;
			m_prev = null;
			m_first = this;

			m_num_aliens++;

			m_local_offset_x	= -0.5f;
			m_local_offset_y	= -0.5f;

			m_width = 32;
			m_height = 32;
			m_irot = 0;

			m_health = 100;

			m_curr_dir = DirCode.DirCode_Up;
			m_ai_mode = AIMode.AIMode_Patrol;

			m_hit_id = 0;
		}

		/// <summary>
		/// Links into the list, sets health and damage from config by type, picks HD or retro
		/// sprite data, builds the ping-pong run set and play-once death set, then starts in
		/// Spawning when animate_spawn is set or Seeking otherwise.
		/// </summary>
		public Alien(Alien_Type atype, int wx, int wy, bool animate_spawn)
		{
			m_pos_x		= wx;
			m_pos_y		= wy;
			m_vel_x		= 0;
			m_vel_y		= 0;

			m_next = m_first;
			if (m_next != null)
				m_next.m_prev = this;
			m_prev = null;
			m_first = this;

			m_num_aliens++;

			// wx/wy are whole pixels; shifting by 16 gives the fixed-point position.
			m_ix = wx << 16;
			m_iy = wy << 16;

			m_local_offset_x	= -0.5f;
			m_local_offset_y	= -0.5f;

			m_type = atype;

			m_curr_dir = DirCode.DirCode_Down;
			m_health = 100;

			switch(m_type)
			{
			case Alien_Type.Type_FaceHugger:
			case Alien_Type.Type_FaceHugger_Fast:
			case Alien_Type.Type_Maggot:
			case Alien_Type.Type_Maggot_Fast:
				m_health = Game.getConfig().m_small_alien_initial_health;
				m_damage_amt = Game.getConfig().m_small_alien_damage_amt;
				break;

			default:
				m_health = Game.getConfig().m_alien_initial_health;
				m_damage_amt = Game.getConfig().m_alien_damage_amt;
				break;
			}

			ALIEN_DEF def;

			// Retro and HD textures use different cell layouts, so the definition is chosen per
			// mode.
			if(SaveMgr.isRetroMode())
			{
				switch(m_type)
				{
				case Alien_Type.Type_FaceHugger:
				case Alien_Type.Type_FaceHugger_Fast:
					def = m_facehugger_retro;
					break;

				case Alien_Type.Type_Maggot:
				case Alien_Type.Type_Maggot_Fast:
					def = m_maggot_retro;
					break;

				default:
					def = m_normal_retro;
					break;
				}
			}
			else
			{
				switch(m_type)
				{
				case Alien_Type.Type_FaceHugger:
				case Alien_Type.Type_FaceHugger_Fast:
					def = m_facehugger_hd;
					m_death_sfx = SFX.SFX_EN_DEATH_WORM;
					break;

				case Alien_Type.Type_Maggot:
				case Alien_Type.Type_Maggot_Fast:
					def = m_maggot_hd;
					m_death_sfx = SFX.SFX_EN_DEATH_WORM;
					break;

				default:
					def = m_normal_hd;
					break;
				}
			}

			m_hit_id = 0;

			m_bitmap = Game.getMainAlienTexture();

			m_width = def.m_width;
			m_height = def.m_height;

			//build anims
			m_run_anims = 0;
		
			AnimSet anim_set = new AnimSet(m_bitmap,
				def.m_txtr_w, def.m_txtr_h,
				m_width , m_height);

			// Spreads a fixed 0.3 s cycle over the frame count: 5 HD frames give 0.06 s each, 3
			// retro frames 0.1 s each.
			anim_set.m_frame_delay = Alien_RunAnimSpeed * 3.0f / (float)def.m_run_cnt;
			anim_set.m_mode = AnimSet.AnimSetMode.ModePingPong;
		
			addAnimSet(anim_set);

			for(int anim = 0 ; anim < def.m_run_cnt ; anim++)
				anim_set.addFrameR(def.m_run_anim[anim], 0);

			//----------------------------------------------

			m_die_anims = m_animsets.GetLength(0);

			// m_die_anims was read as the array length just before this set is added, so it is the
			// index this set receives.
			AnimSet die_set = new AnimSet(m_bitmap,
				def.m_txtr_w, def.m_txtr_h,
				m_width, m_height);
        
			// Two death frames at 0.1 s each; play-once lets isFinished end the Dying state in
			// process.
			die_set.m_frame_delay = Alien_DieAnimSpeed * 2.0f / (float)def.m_die_cnt;
			die_set.m_mode = AnimSet.AnimSetMode.ModePlayOnce;
        
			addAnimSet(die_set);
        
			for(int anim = 0 ; anim < def.m_die_cnt ; anim++)
				die_set.addFrameR(def.m_die_anim[anim], 0);

			// Hole spawns grow in from 0.1 scale before chasing; other spawns start seeking at
			// full size.
			if(animate_spawn)
			{
				m_curr_anim = m_run_anims;
				// Down (index 4) gives 4095*4/8 = 2047.
				m_irot = (4*1024-1) * (int)m_curr_dir / (int)DirCode.DirCode_Cnt;
				m_spawn_scale = 0.1f;
				m_scale_w = m_scale_h = m_spawn_scale;

				m_ai_mode = AIMode.AIMode_Spawning;
			}
			else
			{
				m_curr_anim = m_run_anims;
				m_irot = (4*1024-1) * (int)m_curr_dir / (int)DirCode.DirCode_Cnt;

				m_ai_mode = AIMode.AIMode_Seeking;
			}
		}

		/// <summary>
		/// Unlinks from the alien list before base cleanup; leaveWorld relies on this advancing
		/// m_first.
		/// </summary>
		override protected void deleteme()
		{
			m_num_aliens--;

			// The head has no m_prev, so removing it moves m_first to the next alien.
			if(m_prev != null)
				m_prev.m_next = m_next;
			else
				m_first = m_next;

			if(m_next != null)
				m_next.m_prev = m_prev;

			m_next = m_prev = null;

			base.deleteme();
		}


		public enum CastVal
		{
			CastVal_None	= 0,
			CastVal_Impact	= 1,
			CastVal_SlideLeft	= 2,
			CastVal_SlideRight	= 4,
			CastVal_SlideUp	= 8,
			CastVal_SlideDown	= 16
		};

		private CastVal castX(int dx)
		{
			int col;
			CastVal cv = CastVal.CastVal_None;

			int pixdx = dx;

			int newx = m_ix + dx;

			int currtile = m_ix>>20;
			int newtile = newx>>20;

			if(dx > 0)
			{
				col = 0;

{
				if((Game.m_tilemap.getTileCollisionData((newx>>16)+32, m_iy>>16) & (int)TileMap.TileMask.TileMask_RightWall) != 0)
					col = 1;

				if((Game.m_tilemap.getTileCollisionData((newx>>16)+32, (m_iy>>16)+16) & (int)TileMap.TileMask.TileMask_RightWall) != 0)
					col |= 2;

				if(((m_iy>>16)&0xf) != 0 && (Game.m_tilemap.getTileCollisionData((newx>>16)+32, (m_iy>>16)+32) & (int)TileMap.TileMask.TileMask_RightWall) != 0)
					col |= 4;
}
				if(col != 0)
				{
					dx = (newx & ~((1 << 20)-1)) - m_ix;
					cv |= CastVal.CastVal_Impact;

					switch(col)
					{
					case 1:
						cv |= CastVal.CastVal_SlideDown;
						break;

					case 2:
					case 4:
						cv |= CastVal.CastVal_SlideUp;
						break;
					}
				}
			}
			else if(dx < 0)
			{
				if(newtile != currtile)
				{
					col = 0;

{
					if((Game.m_tilemap.getTileCollisionData(newx>>16, m_iy>>16) & (int)TileMap.TileMask.TileMask_LeftWall) != 0)
						col = 1;

					if((Game.m_tilemap.getTileCollisionData(newx>>16, (m_iy>>16)+16) & (int)TileMap.TileMask.TileMask_LeftWall) != 0)
						col |= 2;

					if(((m_iy>>16)&0xf) != 0 && (Game.m_tilemap.getTileCollisionData(newx>>16, (m_iy>>16)+32) & (int)TileMap.TileMask.TileMask_LeftWall) != 0)
						col |= 4;
}
					if(col != 0)
					{
						int xpos = m_ix & ((1<<20)-1);
						dx = -xpos;
						cv |= CastVal.CastVal_Impact;

						switch(col)
						{
						case 1:
							cv |= CastVal.CastVal_SlideDown;
							break;

						case 2:
						case 4:
							cv |= CastVal.CastVal_SlideUp;
							break;
						}
					}
				}
			}

			int newpixdx = dx - pixdx;
			if(newpixdx < 0)
				newpixdx = -newpixdx;

			m_ix += dx;

			return cv;
		}

		private CastVal castY(int dy)
		{
			int row;
			CastVal cv = CastVal.CastVal_None;

			int pixdy = dy;

			int newy = m_iy + dy;

			int currtile = m_iy>>20;
			int newtile = newy>>20;

			

			if(dy > 0)
			{
				row = 0;

{
				if((Game.m_tilemap.getTileCollisionData(m_ix>>16, (newy>>16)+32) & (int)TileMap.TileMask.TileMask_Ceiling) != 0)
					row = 1;

				if((Game.m_tilemap.getTileCollisionData((m_ix>>16)+16, (newy>>16)+32) & (int)TileMap.TileMask.TileMask_Ceiling) != 0)
					row |= 2;

				if(((m_ix>>16)&0xf) != 0 && (Game.m_tilemap.getTileCollisionData((m_ix>>16)+32, (newy>>16)+32) & (int)TileMap.TileMask.TileMask_Ceiling) != 0)
					row |= 4;
}
				if(row != 0)
				{
					dy = (int)((uint)(newy & ~((1<<20)-1)) - m_iy);
					cv |= CastVal.CastVal_Impact;

					switch(row)
					{
					case 1:
						cv |= CastVal.CastVal_SlideRight;
						break;

					case 2:
					case 4:
						cv |= CastVal.CastVal_SlideLeft;
						break;
					}
				}
			}
			else if(dy < 0)
			{
				if(newtile != currtile)
				{
					row = 0;

{
					if((Game.m_tilemap.getTileCollisionData(m_ix>>16, newy>>16) & (int)TileMap.TileMask.TileMask_Floor) != 0)
						row = 1;

					if((Game.m_tilemap.getTileCollisionData((m_ix>>16)+16, newy>>16) & (int)TileMap.TileMask.TileMask_Floor) != 0)
						row |= 2;

					if(((m_ix>>16)&0xf) != 0 && (Game.m_tilemap.getTileCollisionData((m_ix>>16)+32, newy>>16) & (int)TileMap.TileMask.TileMask_Floor) != 0)
						row |= 4;
}
					if(row != 0)
					{
						int ypos = m_iy & ((1<<20)-1);
						dy = -ypos;
						cv |= CastVal.CastVal_Impact;

						switch(row)
						{
						case 1:
							cv |= CastVal.CastVal_SlideRight;
							break;

						case 2:
						case 4:
							cv |= CastVal.CastVal_SlideLeft;
							break;
						}
					}
				}
			}
	
			int newpixdy = dy - pixdy;
			if(newpixdy < 0)
				newpixdy = -newpixdy;

			m_iy += dy;

			return cv;
		}

		/// <summary>
		/// Low byte of a checkTerrainCollision result: the DamageType bits still open after the
		/// corner samples.
		/// </summary>
		private int GET_CLEAR_MASK(int a)
		{
			return ((a>>0)&0xff);
		}

		/// <summary>
		/// High byte: DamageType bits of the sides touching a wall at any of the eight samples;
		/// process treats any nonzero value as blocked.
		/// </summary>
		private int GET_COL_MASK(int a)
		{
			return ((a>>8)&0xff);
		}

		/// <summary>
		/// Tests a w by h pixel box centred at fixed-point (x, y) against tile flags at its four
		/// corners and four edge midpoints. Each side or diagonal has its DamageType bit cleared in
		/// the low byte when a corner sample blocks it, and set in the high byte when a corner or
		/// midpoint does. Example: centre pixel 100 with w 30 samples columns 85, 100 and 114.
		/// </summary>
		private int checkTerrainCollision(int x, int y, int w, int h)
		{
			int left, right, up, down;

			x >>=16;
			y >>=16;

			left = x - (w/2);
			right = x + (w/2) - 1;

			up = y - (h/2);
			down = y + (h/2) - 1;

			ushort[] tiles = new ushort[8];

			tiles[0] = Game.m_tilemap.getTileCollisionData(left, up);
			tiles[1] = Game.m_tilemap.getTileCollisionData(right, up);
			tiles[2] = Game.m_tilemap.getTileCollisionData(left, down);
			tiles[3] = Game.m_tilemap.getTileCollisionData(right, down);

			tiles[4] = Game.m_tilemap.getTileCollisionData(left, y);
			tiles[5] = Game.m_tilemap.getTileCollisionData(right, y);
			tiles[6] = Game.m_tilemap.getTileCollisionData(x, up);
			tiles[7] = Game.m_tilemap.getTileCollisionData(x, down);

			// mask starts with all eight bits open; cmask starts with none set.
			int mask = 0xff;
			int cmask = 0;

			// Left side: a wall flag on either left corner closes it; the left midpoint also
			// counts toward the collision byte.
			if(((tiles[0] | tiles[2]) & (int)TileMap.TileMask.TileMask_LeftWall) != 0)
				mask &= ~(int)DamageType.DamageType_Left;

			if(((tiles[0] | tiles[2] | tiles[4]) & (int)TileMap.TileMask.TileMask_LeftWall) != 0)
				cmask |= (int)DamageType.DamageType_Left;

			if(((tiles[1] | tiles[3]) & (int)TileMap.TileMask.TileMask_RightWall) != 0)
				mask &= ~(int)DamageType.DamageType_Right;

			if(((tiles[1] | tiles[3] | tiles[5]) & (int)TileMap.TileMask.TileMask_RightWall) != 0)
				cmask |= (int)DamageType.DamageType_Right;

			if(((tiles[0] | tiles[1]) & (int)TileMap.TileMask.TileMask_Floor) != 0)
				mask &= ~(int)DamageType.DamageType_Up;

			if(((tiles[0] | tiles[1] | tiles[6]) & (int)TileMap.TileMask.TileMask_Floor) != 0)
				cmask |= (int)DamageType.DamageType_Up;

			if(((tiles[2] | tiles[3]) & (int)TileMap.TileMask.TileMask_Ceiling) != 0)
				mask &= ~(int)DamageType.DamageType_Down;

			if(((tiles[2] | tiles[3] | tiles[7]) & (int)TileMap.TileMask.TileMask_Ceiling) != 0)
				cmask |= (int)DamageType.DamageType_Down;

			// Diagonals combine the flags of their two adjoining sides over three corners, plus
			// the two adjoining midpoints for the collision byte.
			if(((tiles[0] | tiles[1] | tiles[2]) & ((int)TileMap.TileMask.TileMask_LeftWall | (int)TileMap.TileMask.TileMask_Floor)) != 0)
				mask &= ~(int)DamageType.DamageType_UpLeft;

			if(((tiles[0] | tiles[1] | tiles[2] | tiles[4] | tiles[6]) & ((int)TileMap.TileMask.TileMask_LeftWall | (int)TileMap.TileMask.TileMask_Floor)) != 0)
				cmask |= (int)DamageType.DamageType_UpLeft;

			if(((tiles[0] | tiles[1] | tiles[3]) & ((int)TileMap.TileMask.TileMask_RightWall | (int)TileMap.TileMask.TileMask_Floor)) != 0)
				mask &= ~(int)DamageType.DamageType_UpRight;

			if(((tiles[0] | tiles[1] | tiles[3] | tiles[5] | tiles[6]) & ((int)TileMap.TileMask.TileMask_RightWall | (int)TileMap.TileMask.TileMask_Floor)) != 0)
				cmask |= (int)DamageType.DamageType_UpRight;

			if(((tiles[0] | tiles[2] | tiles[3]) & ((int)TileMap.TileMask.TileMask_Ceiling | (int)TileMap.TileMask.TileMask_LeftWall)) != 0)
				mask &= ~(int)DamageType.DamageType_DownLeft;

			if(((tiles[0] | tiles[2] | tiles[3] | tiles[4] | tiles[7]) & ((int)TileMap.TileMask.TileMask_Ceiling | (int)TileMap.TileMask.TileMask_LeftWall)) != 0)
				cmask |= (int)DamageType.DamageType_DownLeft;

			if(((tiles[1] | tiles[2] | tiles[3]) & ((int)TileMap.TileMask.TileMask_Ceiling | (int)TileMap.TileMask.TileMask_RightWall)) != 0)
				mask &= ~(int)DamageType.DamageType_DownRight;

			if(((tiles[1] | tiles[2] | tiles[3] | tiles[5] | tiles[7]) & ((int)TileMap.TileMask.TileMask_Ceiling | (int)TileMap.TileMask.TileMask_RightWall)) != 0)
				cmask |= (int)DamageType.DamageType_DownRight;

			// Collision bits go above the clear bits, to be read back with GET_COL_MASK and
			// GET_CLEAR_MASK.
			return (cmask << 8)| mask;
		}

		/// <summary>
		/// Returns the first other alien whose box overlaps this alien's box centred at fixed-point
		/// (x, y), or null; dying aliens are included.
		/// </summary>
		private Alien checkAlienCollision(int x, int y)
		{
			for(Alien alien = Alien.m_first ; alien != null ;  alien = alien.m_next)
			{
				if(alien == this)
					continue;

				// Shifting by 15 instead of 16 halves the summed sizes, so two 32-pixel aliens
				// collide when their centres are under 32 pixels apart.
				int w = (alien.m_width + m_width) << (16 - 1);
				int h = (alien.m_height + m_height) << (16 - 1);

				int xdif = alien.m_ix - x;
				if(xdif < 0)
					xdif = -xdif;
                
				if(xdif < w)
				{
					int ydif = alien.m_iy - y;
					if(ydif < 0)
						ydif = -ydif;
                    
					if(ydif < h)
					{
						return alien;
					}
				}
			}

			return null;
		}
		/////////////////////////////////////////////////////////////////////////////
        //
        public override void process(float timestep)
        {
            // Only player 0 is used, both for the throw-out range and as the Follow target.
            Player player = Player.m_players[0];

            //check range
            int rd = (player.m_ix - m_ix >> 16) * (player.m_ix - m_ix >> 16) +
                     (player.m_iy - m_iy >> 16) * (player.m_iy - m_iy >> 16);

            // Subtraction binds before the shift, so each term is a pixel difference; e.g. 1000
            // pixels away on one axis gives 1,000,000 > 921600, and the alien is removed without
            // moving.
            if(rd > AlienThrowoutRange)
            {
                m_remove = true;
                return;
            }

            // Terrain is tested with a box two pixels smaller than the world size, so a 32-pixel
            // alien is checked as 30 pixels.
            int w = m_width - 2;
            int h = m_height - 2;

            float alien_speed = m_alien_speeds[(int)m_type];

            switch (m_ai_mode)
            {
                case AIMode.AIMode_Spawning:
                    // Grows from 0.1 to full size over about 0.9 s, then switches to Follow with a
                    // 0.25 s blocked timer.
                    m_spawn_scale += timestep;

                    if (m_spawn_scale >= 1.0f)
                    {
                        m_scale_w = 1.0f;
                        m_scale_h = 1.0f;
                       
                        m_curr_anim = m_run_anims;
                        m_irot = (4 * 1024 - 1) * (int)m_curr_dir / (int)DirCode.DirCode_Cnt;

                        m_ai_mode = AIMode.AIMode_Follow;
                        m_patrol_time = 0.25f;
                    }
                    else
                    {
                        m_scale_w = m_spawn_scale;
                        m_scale_h = m_spawn_scale;
                    }
                    break;
                case AIMode.AIMode_Seeking:
                    {
                        // Addition binds before &, so this is (dir + random) & 6: a random
                        // cardinal direction of 0, 2, 4 or 6.
                        int curr_dir = (int)m_curr_dir + AppMain.rnd.Next() & 0x6;

                        // Rotates each probe 90 degrees, clockwise or counter-clockwise at random.
                        int off = (AppMain.rnd.Next() & 1) != 0 ? 2 : -2;

                        for (int i = 0; i < 4; ++i)
                        {
                            // Wraps after rotation: 6+2=8 becomes 0, and 0-2=-2 becomes 6.
                            curr_dir &= 6;

                            // Probes twice one frame's step ahead, so the chosen direction has
                            // some clearance.
                            int dx = (int)(x_offs[curr_dir] * alien_speed * timestep * 2.0f * 65536);
                            int dy = (int)(y_offs[curr_dir] * alien_speed * timestep * 2.0f * 65536);

                            int newx = m_ix + dx;
                            int newy = m_iy + dy;

                            int cg = checkTerrainCollision(newx, newy, w, h);
                            // The first clear direction starts a Patrol lasting 0.25 to 1 s; if
                            // all four are blocked, the alien stays Seeking and retries next
                            // frame.
                            if (GET_COL_MASK(cg) == 0)
                            {
                                m_curr_dir = (DirCode)curr_dir;
                                m_patrol_time = 0.25f + ((float)AppMain.rnd.NextDouble()) * 0.75f;
                                m_ai_mode = AIMode.AIMode_Patrol;
                                break;
                            }
                            else
                            {
                                curr_dir += off;
                            }
                        }
                    }
                    break;
                case AIMode.AIMode_Patrol:
                    {
                        // When the patrol time runs out, the alien goes back to chasing the
                        // player.
                        m_patrol_time -= timestep;
                        if (m_patrol_time <= 0)
                        {
                            m_ai_mode = AIMode.AIMode_Follow;
                            m_patrol_time = 0.25f;

                            break;
                        }

                        // Step in fixed point: 70 px/s at 1/60 s is about 1.167 pixels, or 76458
                        // units.
                        int dx = (int)(x_offs[(int)m_curr_dir] * alien_speed * timestep * 65536);
                        int dy = (int)(y_offs[(int)m_curr_dir] * alien_speed * timestep * 65536);

                        int newx = m_ix + dx;
                        int newy = m_iy + dy;

                        int cg = checkTerrainCollision(newx, newy, w, h);
                        // Hitting terrain ends the patrol and returns to Follow; bumping another
                        // alien instead seeks a new direction.
                        if (GET_COL_MASK(cg) != 0)
                        {
                            m_ai_mode = AIMode.AIMode_Follow;
                            m_patrol_time = 0.25f;

                            break;
                        }

                        Alien c = checkAlienCollision(newx, newy);
                        if(c != null)
                        {
                            m_ai_mode = AIMode.AIMode_Seeking;
                            m_patrol_time = 0.25f;

                            break;
                        }

                        // The run animation and rotation advance only on frames where the alien
                        // actually moves.
                        m_curr_anim = m_run_anims;
                        AnimSet cs = m_animsets[m_curr_anim];

                        m_irot = (4 * 1024 - 1) * (int)m_curr_dir / (int)DirCode.DirCode_Cnt;

                        cs.process(timestep);

                        m_ix = newx;
                        m_iy = newy;
                    }
                    break;
                case AIMode.AIMode_Follow:
                    {
                        DirCode bestdir = DirCode.DirCode_Down;

                        // Aims at the player position offset by 16 pixels on each axis.
                        float xdist = player.m_pos_x + 16 - m_pos_x;
                        float ydist = player.m_pos_y + 16 - m_pos_y;

                        // Within one alien size of the target it keeps its heading, rather than
                        // turning on a near-zero vector.
                        if (Math.Abs(xdist) < m_width && Math.Abs(ydist) < m_height)
                        {
                            bestdir = m_curr_dir;
                        }
                        else
                        {
                            float mag = (float)Math.Sqrt(xdist * xdist + ydist * ydist);

                            if (mag > 0)
                            {
                                xdist /= mag;
                                ydist /= mag;

                                // The normalised vector is mapped to one of the eight directions.
                                bestdir = (DirCode)Entity.vel2Dir(xdist, ydist, (int)DirCode.DirCode_Cnt);
                            }
                            else
                            {
                                bestdir = m_curr_dir;
                            }
                        }

                        int cdx = (int)(x_offs[(int)bestdir] * alien_speed * timestep * 65536);
                        int cdy = (int)(y_offs[(int)bestdir] * alien_speed * timestep * 65536);

                        int newx = m_ix + cdx;
                        int newy = m_iy + cdy;

                        int cg = checkTerrainCollision(newx, newy, w, h);
                        // When the full step is blocked, it tries x only and then y only, so the
                        // alien slides along walls.
                        if (GET_COL_MASK(cg) != 0)
                        {
                            int cgx = checkTerrainCollision(newx, m_iy, w, h);
                            int cgy = checkTerrainCollision(m_ix, newy, w, h);

                            if (GET_COL_MASK(cgx) == 0)
                            {
                                newy = m_iy;

                                // The heading follows the remaining axis; a zero x step means the
                                // x-only move goes nowhere, so the alien stays put and seeks.
                                if (cdx < 0)
                                    bestdir = DirCode.DirCode_Left;
                                else if (cdx > 0)
                                    bestdir = DirCode.DirCode_Right;
                                else
                                {
                                    m_ai_mode = AIMode.AIMode_Seeking;

                                    newx = m_ix;
                                    newy = m_iy;
                                }

                                m_curr_dir = bestdir;
                            }
                            else if (GET_COL_MASK(cgy) == 0)
                            {
                                newx = m_ix;

                                if (cdy < 0)
                                    bestdir = DirCode.DirCode_Up;
                                else if (cdy > 0)
                                    bestdir = DirCode.DirCode_Down;
                                else
                                {
                                    m_ai_mode = AIMode.AIMode_Seeking;

                                    newx = m_ix;
                                    newy = m_iy;
                                }

                                m_curr_dir = bestdir;
                            }
                            else
                            {
                                // Fully blocked: it stays put and spends m_patrol_time, switching
                                // to Seeking once that runs out.
                                newx = m_ix;
                                newy = m_iy;

                                m_patrol_time -= timestep;
                                if (m_patrol_time <= 0)
                                {
                                    m_ai_mode = AIMode.AIMode_Seeking;
                                }
                            }
                        }
                        else
                        {
                            m_curr_dir = bestdir;
                        }

                        //check other aliens

                        Alien ab = checkAlienCollision(newx, newy);
                        // Overlapping another alien cancels this frame's move and starts a new
                        // seek.
                        if (ab != null)
                        {
                            m_ai_mode = AIMode.AIMode_Seeking;
                            m_patrol_time = 0.25f;

                            break;
                        }

                        if (m_ix != newx || m_iy != newy)
                        {
                            m_curr_anim = m_run_anims;
                            AnimSet anim_set = m_animsets[m_curr_anim];

                            m_irot = (4 * 1024 - 1) * (int)m_curr_dir / (int)DirCode.DirCode_Cnt;

                            anim_set.process(timestep);
                        }

                        m_ix = newx;
                        m_iy = newy;
                    }
                    break;
                case AIMode.AIMode_Dying:
                default:
                    {
                        // Entered through damage, which selects the death set; when that set
                        // finishes, the alien is flagged for removal and its death sound plays.
                        AnimSet anim_set = m_animsets[m_curr_anim];

                        anim_set.process(timestep);

                        if (anim_set.isFinished())
                        {
                            m_remove = true;
                            Game.play(m_death_sfx);
                        }
                    }
                    break;
            }

            //----------------------------

            m_pos_x = m_ix / 65536.0f;
            m_pos_y = m_iy / 65536.0f;

            // Drawing is culled when the alien is more than 64 pixels outside the view clipping
            // region; process still runs either way.
            bool vis = true;

            iRect rect = new iRect();
            ViewManager.getClippingRegion(rect);

            if (m_pos_x < rect.left - 64)
                vis = false;
            else if (m_pos_x > rect.right + 64)
                vis = false;

            if (m_pos_y < rect.top - 64)
                vis = false;
            else if (m_pos_y > rect.bottom + 64)
                vis = false;

            m_visible = vis;
        }

        //////////////////////////////////////////////////////////////////////////
        //
        public virtual bool damage(int damage_val, DamageType damage_type = DamageType.DamageType_Unspecified, int damage_parm = -1)
        {
            // Dying aliens ignore damage, so a kill is reported once; the method returns true only
            // on the hit that drops health to 0 or below.
            if (m_ai_mode != AIMode.AIMode_Dying)
            {
                m_health -= damage_val;

                if (m_health <= 0)
                {
                    // Selecting the death set and Dying makes process play it out and then remove
                    // the alien.
                    m_curr_anim = m_die_anims;
                    m_irot = (4 * 1024 - 1) * (int)m_curr_dir / (int)DirCode.DirCode_Cnt;
                    m_ai_mode = AIMode.AIMode_Dying;
                    new Explosion(Explosion.Explosion_Type.Type_BigExplosion,
                        m_ix >> 16,
                        m_iy >>16,
                        0);

                    return true;
                }
            }

            return false;
        }

		/// <summary>
		/// Resets the spawn point table to one empty slot with a count of zero.
		/// </summary>
		static public void constructWorld()
		{
			m_spawn_points[0] = null;
			m_c_spawn_points = 0;
			Array.Resize(ref m_spawn_points, 1);
		}

		/// <summary>
		/// Removes every alien and every spawn point.
		/// </summary>
		static public void destroyWorld()
		{
			Alien.leaveWorld();

			Alien.constructWorld();
		}

		/// <summary>
		/// Creates the single spawn-hole animation instance for the level, shared by every hole
		/// spawn point.
		/// </summary>
		static public void enterWorld()
		{
			m_num_aliens = 0;

			m_spawn_hole_anim_inst = AnimManager.addAnimInstance(Game.m_tilemap, "base", "spawn_hole", 0, 0, true);

			// m_dir 0 marks it finished; SpawnPoint.spawn only starts it in that state, by setting
			// 1.
			if(m_spawn_hole_anim_inst != null)
				m_spawn_hole_anim_inst.m_dir = 0; //finished
		}

		static public void leaveWorld()
		{
			// deleteme unlinks the head, so each pass removes one alien until the list is empty.
			while(m_first != null)	
				m_first.deleteme();

			Alien.constructWorld();
		}

		static public void initialise()
		{
		}

		static public void close()
		{
			Alien.destroyWorld();
		}

		/// <summary>
		/// Grows the array one slot at a time. From the single initial slot, the first add stores
		/// at index 0 without growing, the second grows the array to 2, and the third to 3.
		/// </summary>
		static public void addSpawnPoint(Alien_Type spawn_type, int wx, int wy, bool is_hole)
		{
			SpawnPoint p = new SpawnPoint(spawn_type, wx, wy, is_hole);

			if(m_c_spawn_points + 1 >= m_spawn_points.GetLength(0))
				Array.Resize(ref m_spawn_points, m_c_spawn_points + 1);

			m_spawn_points[m_c_spawn_points++] = p;
		}

		/////////////////////////////////////////////////////////////////////////////
		//
		virtual public bool checkObjectCollision(int wx, int wy, int range)
		{
			// wx/wy are fixed point; range is extra pixels added to each half size.
			if(m_ai_mode != AIMode.AIMode_Dying)
			{
				// E.g. a 32-pixel alien with range 8 is hit within 24 pixels on both axes.
				int widi = (m_width >> 1) + range;
				int hidi = (m_height >> 1) + range;

				widi <<= 16;
				hidi <<= 16;

				int xdif = m_ix - wx;
				if(xdif < 0) xdif = -xdif;
				if(xdif < widi)
				{
					xdif = m_iy - wy;
					if(xdif < 0) xdif = -xdif;
					if(xdif < hidi)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the first alien in list order (newest first) that the point hits, or null.
		/// </summary>
		static public Alien checkCollision(int wx, int wy, int range)
		{
			for(Alien i = m_first; i != null; i = i.m_next)
			{
				if(i.checkObjectCollision(wx, wy, range))
				{
					return i;
				}
			}

			return null;
		}

		/// <summary>
		/// Creates new aliens from spawn points each frame; movement happens in each alien's
		/// process.
		/// </summary>
		static public void processAll(float frametime)
		{
			if(m_num_aliens >= MaxAliens)
				return;

			iRect vp = new iRect();
			iRect tvp = new iRect();

			ViewManager.getClippingRegion(vp);

			// Spawn points more than 128 pixels outside the view are skipped, apart from counting
			// down their delay.
			tvp.top = vp.top - 128;
			tvp.bottom = vp.bottom + 128;
			tvp.left = vp.left - 128;
			tvp.right = vp.right + 128;

			for(int i = 0 ; i < m_c_spawn_points ; i++)
			{
				if(m_num_aliens >= MaxAliens)
					return;

				SpawnPoint sp = m_spawn_points[i];

				if(sp.m_x < tvp.left || sp.m_y < tvp.top || sp.m_x > tvp.right || sp.m_y > tvp.bottom)
				{
					if(sp.m_spawn_delay > 0)
						sp.m_spawn_delay -= frametime;
					continue;
				}

				// Hole points spawn only while inside the view, while plain points spawn only when
				// at least 16 pixels outside it, in the band up to 128 pixels out.
				if(sp.m_is_hole)
				{
					if(sp.m_x < vp.left || sp.m_x > vp.right || sp.m_y < vp.top || sp.m_y > vp.bottom)
						continue;
				}
				else
				{
					if(sp.m_x > vp.left-16 && sp.m_x < vp.right +16 && sp.m_y > vp.top-16 && sp.m_y < vp.bottom+16)
						continue;
				}

				// A point within range still has to wait out its delay before spawning.
				if(sp.m_spawn_delay > 0)
				{
					sp.m_spawn_delay -= frametime;
					continue;
				}

				// Vacant means no alien within 64 pixels on both axes.
				if(sp.isVacant())
				{
					sp.spawn();
				}
			}
		}

		/// <summary>
		/// A fixed spawn location in pixels, with an alien type, a hole flag and a cooldown in
		/// seconds.
		/// </summary>
		public class SpawnPoint
		{
			public SpawnPoint(Alien_Type spawn_type, int x, int y, bool is_hole)
			{
				m_spawn_type = spawn_type;
				m_x = x;
				m_y = y;
				m_is_hole = is_hole;

				m_has_spawned = false;
				m_spawn_delay = 0;
			}

			public bool isVacant()
			{
				// Converts the spawn point's pixels to fixed point for comparison with alien
				// positions.
				int px = m_x << 16;
				int py = m_y << 16;

				for(Alien alien = Alien.m_first ; alien != null ; alien = alien.m_next)
				{
					int dist = alien.m_ix - px;
					if(dist < 0) dist = -dist;
					if(dist < (64 << 16))
					{
						dist = alien.m_iy - py;
						if(dist < 0) dist = -dist;
						if(dist < (64 << 16))
							return false;
					}
				}

				return true;
			}

			public void spawn()
			{
				// The first spawn at a hole only plays the shared hole animation and sets a 2 s
				// delay; the alien appears on a later call after that delay. If the animation is
				// still running, the hole waits.
				if(m_is_hole && Alien.m_spawn_hole_anim_inst != null && !m_has_spawned)
				{
					if(Alien.m_spawn_hole_anim_inst.m_dir != 0)
						return;

					//re-use spawn hole animation
					switch(m_spawn_type)
					{
					case Alien_Type.Type_Normal:
					case Alien_Type.Type_Normal_Fast:
						// setPos takes tile coordinates (pixels / 16); for normal-size aliens the
						// hole is shifted 8 pixels up and left.
						Alien.m_spawn_hole_anim_inst.setPos(Game.m_tilemap, "base", (m_x-8) >> 4, (m_y-8) >> 4);
						break;

					default:
						Alien.m_spawn_hole_anim_inst.setPos(Game.m_tilemap, "base", (m_x) >> 4, (m_y) >> 4);
						break;
					}

					Alien.m_spawn_hole_anim_inst.setFrame(0, true);
					Alien.m_spawn_hole_anim_inst.m_dir = 1; //start

					m_has_spawned = true;
					m_spawn_delay = 2;

					return;
				}

				// Hole spawns pass true so the alien grows in; the point then rests for 5 s.
				new Alien(m_spawn_type, m_x, m_y, m_is_hole);
				m_spawn_delay = 5;
			}

			public int m_x;
			public int m_y;
			public Alien_Type m_spawn_type;
			public bool m_is_hole;
			public bool m_has_spawned;
			public float m_spawn_delay;
		};

		/// <summary>
		/// Starts with one empty slot; addSpawnPoint grows it so that the first m_c_spawn_points
		/// entries are filled.
		/// </summary>
		static public SpawnPoint[] m_spawn_points = new SpawnPoint[1];
		static public int m_c_spawn_points = 0;

		static public AnimManager.AnimInst m_spawn_hole_anim_inst = null;
        private float m_fire_delay;
        public int m_hit_id;

		public override void postRender()
		{
            // The rotation is global sprite state, so it is reset to 0 after this alien draws.
            Sprites.SetRot(m_irot);

			base.postRender();

            Sprites.SetRot(0);
		}
	}
}
