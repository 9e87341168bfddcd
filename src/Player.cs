using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed
{
	public class Player : Entity
	{
    	private const int VStickDeadZone  = 48*48;  // sqrt of deadzone -- 48
		private static float PlayerSpeed = 96.0f;
		private static float Player_RunAnimSpeed = 0.05f;
		
		// keep track of how long since last spoken, to avoid over annoying the player
		private static float SpeechRepeatTime	= 2.0f;
		private static float FirstaidRepeatTime = 20.0f;
		private static float AmmoRepeatTime		= 20.0f;
		private static float KeysRepeatTime		= 1.0f;

		private static float m_speech_repeat_delay = 0.0f;
		private static float m_firstaid_repeat_delay = 0.0f;
		private static float m_ammo_repeat_delay = 0.0f;
		private static float m_keys_repeat_delay = 0.0f;
		
		private static float[] m_retro_dirs_x = new float[8] { 0, 0.7f, 1.0f, 0.7f, 0, -0.7f,-1.0f,-0.7f };
		private static float[] m_retro_dirs_y = new float[8] {-1.0f, -0.7f,0, 0.7f, 1.0f, 0.7f, 0, -0.7f };
		
		public enum MaxPlayers { MaxPlayers = 2 };
		
		
		public class Inventory
		{
			// These have a default initialisation so that the hud can use them when no level is active
			public int m_lives = 4;
			public int m_health = 100;
			public int	m_num_keys = 6;
			public int m_ammo = Game.getConfig().m_rounds_per_clip * 3;
			public int	m_available_weapons = 1;
			
			public enum KillType
			{
				KillSmall,
				KillNormal,
				KillBossSpinny,
				KillBossAlien,
			};
			
			int m_credits;
			
			int m_score;
			
			int m_normal_kills;	// basic alien kills
			int m_small_kills;	// alien pods require 2 kills
			int m_boss_kills;	// doesn't include boss spinny 360, it's a secret bonus
			
			int m_shots_fired;	// these two for accuracy score
			int m_aliens_hit;
			
			public Projectile.Projectile_Type m_curr_weapon;
			
			public bool m_has_map;
			
	        public void initialise()
	        {
	            m_credits = 0;
	            m_score = 0;
				m_normal_kills  = 0;
				m_small_kills   = 0;
				m_boss_kills    = 0;
				m_shots_fired   = 0;
				m_aliens_hit    = 0;
	            m_lives = 4;
	            m_health = 100;
	            m_num_keys = 6;
	            m_ammo = Game.getConfig().m_rounds_per_clip * 3;
				m_available_weapons = 1;
				m_curr_weapon = Projectile.Projectile_Type.Type_Bullet;
				m_has_map = false;
	        }
			
	        public void Copy( Inventory orig )
	        {
	            m_credits = orig.m_credits;
	            m_score = orig.m_score;
				m_normal_kills  = orig.m_normal_kills;
				m_small_kills   = orig.m_small_kills;
				m_boss_kills    = orig.m_boss_kills;
				m_shots_fired   = orig.m_shots_fired;
				m_aliens_hit    = orig.m_aliens_hit;
				m_lives = orig.m_lives;
				m_health = orig.m_health;
				m_num_keys = orig.m_num_keys;
				m_ammo = orig.m_ammo;
	            m_available_weapons = orig.m_available_weapons;
				m_curr_weapon = orig.m_curr_weapon;
				m_has_map = orig.m_has_map;
	        }
	
			public void writesavedata()
			{
	            SaveMgr.Serialise.WriteInt(m_credits);
	            SaveMgr.Serialise.WriteInt(m_score);
				SaveMgr.Serialise.WriteInt(m_normal_kills);
				SaveMgr.Serialise.WriteInt(m_small_kills);
				SaveMgr.Serialise.WriteInt(m_boss_kills);
				SaveMgr.Serialise.WriteInt(m_shots_fired);
				SaveMgr.Serialise.WriteInt(m_aliens_hit);
	            SaveMgr.Serialise.WriteInt(m_lives);
	            SaveMgr.Serialise.WriteInt(m_health);
	            SaveMgr.Serialise.WriteInt(m_num_keys);
	            SaveMgr.Serialise.WriteInt(m_ammo);
				SaveMgr.Serialise.WriteInt(m_available_weapons);
				SaveMgr.Serialise.WriteInt((int)m_curr_weapon);
				SaveMgr.Serialise.WriteBool(m_has_map);
			}
	
			public void readsavedata()
			{
	            m_credits = SaveMgr.Serialise.ReadInt();
	            m_score = SaveMgr.Serialise.ReadInt();
				m_normal_kills = SaveMgr.Serialise.ReadInt();
				m_small_kills = SaveMgr.Serialise.ReadInt();
				m_boss_kills = SaveMgr.Serialise.ReadInt();
				m_shots_fired = SaveMgr.Serialise.ReadInt();
				m_aliens_hit = SaveMgr.Serialise.ReadInt();
	            m_lives = SaveMgr.Serialise.ReadInt();
	            m_health = SaveMgr.Serialise.ReadInt();
	            m_num_keys = SaveMgr.Serialise.ReadInt();
	            m_ammo = SaveMgr.Serialise.ReadInt();
				m_available_weapons = SaveMgr.Serialise.ReadInt();
				m_curr_weapon = (Projectile.Projectile_Type)SaveMgr.Serialise.ReadInt();
				m_has_map = SaveMgr.Serialise.ReadBool();
			}
	
			public void reset()
			{
	            m_score = 0;
				m_normal_kills  = 0;
				m_small_kills   = 0;
				m_boss_kills    = 0;
				m_shots_fired   = 0;
				m_aliens_hit    = 0;
	            m_lives = 4;
	            m_health = 100;
	            if (m_num_keys > 6)
	            {
	                m_num_keys = 6;
	            }
	            if (Game.getConfig().m_rounds_per_clip * 3 > m_ammo)
	            {
	                m_ammo = Game.getConfig().m_rounds_per_clip * 3;
	            }
			}
			
			public void resetScore(int amount = 0, int normal_kills = 0,int small_kills = 0,int boss_kills = 0,int shots_fired = 0,int aliens_hit = 0)
			{
				m_score = amount;
				m_normal_kills  = normal_kills;
				m_small_kills   = small_kills;
				m_boss_kills    = boss_kills;
				m_shots_fired   = shots_fired;
				m_aliens_hit    = aliens_hit;
			}
			
			public int getFinalScore()
			{
	            int normalkills = getNormalKills();
	            int smallkills = getSmallKills();
	            int bosskills = getBossKills();
	            int totalkills = normalkills + smallkills + bosskills;
	            int normalscore = normalkills * Game.getConfig().m_points_per_alien;
	            int smallscore = smallkills * Game.getConfig().m_points_per_small_alien;
	            int bossscore = bosskills * Game.getConfig().m_points_per_boss;
	            int hits = 0;
	            int allshots = getShotsFired();
	
	            if (allshots != 0) hits = 100 * getAliensHit() / allshots;
	
	            int bonus = Game.getConfig().m_bonus * totalkills * hits / 100;

				
				int classic_bonus = ((SaveMgr.isRetroMode())?(Game.getConfig().m_classic_bonus):0);
	            int score1 = normalscore + smallscore + bossscore;
	
				return score1 + bonus + classic_bonus;
			}
			
			public void	addKill(KillType kill_type)
			{
				int kill_points = 0;
				switch(kill_type)
				{
				default:
					return;
	            case KillType.KillNormal:
					m_normal_kills++;
					kill_points = Game.getConfig().m_points_per_alien;
					break;
				case KillType.KillSmall:
					m_small_kills++;
					kill_points = Game.getConfig().m_points_per_small_alien;
					break;
				case KillType.KillBossSpinny:
					return; // the spinner shouldn't normally be killable, so ignore for now
	            case KillType.KillBossAlien:
					m_boss_kills++;
					kill_points = Game.getConfig().m_points_per_boss;
					break;
				}
				
				m_score += kill_points;
			}
			
			public void	setCredits( int amount )
			{
	            m_credits = amount;
				if(m_credits >= 20000)
					Achievements.accrueProgress( Achievements.AchId.Ebeneezer, 1 );
	        }
	
			public void	addCredits( int amount )
			{
				if(amount < 0)
				{
					Achievements.accrueProgress( Achievements.AchId.BigSpender, 1 );
					Achievements.accrueProgress( Achievements.AchId.Brewster, -amount);
				}
	            amount += m_credits;
	            setCredits(amount);
	        }

			public void fired()
			{
				m_shots_fired ++;
			}

			public void alienHit()
			{
				m_aliens_hit ++;
			}

			public int getScore() {return m_score;}
			
			public int getNormalKills() {return m_normal_kills;}
			public int getSmallKills()	{return m_small_kills;}
			public int getBossKills()	{return m_boss_kills;}	

			public int getShotsFired() {return m_shots_fired;}
			public int getAliensHit() {return m_aliens_hit;}

	        public int getCredits() { return m_credits; }
		};	

		public static Player[]	m_players = new Player[(int)MaxPlayers.MaxPlayers];
		public static Inventory[] m_inventories = new Inventory[(int)MaxPlayers.MaxPlayers];
		
		private static float	GradientFactor = 32.0f;
		private const int VelDirs = 4096;
		
		private static int m_fire_dir = 0;
		private static bool m_fire_lock = false;
		
		private static bool m_fire_was_pressed = false;
		
		public static void initialise()
		{
			for(int ix=0;ix<(int)MaxPlayers.MaxPlayers;ix++)
			{
				m_inventories[ix] = new Inventory();
				m_players[ix] = null;
			}
		}
		
		public static void close()
		{
			for(int ix=0;ix<(int)MaxPlayers.MaxPlayers;ix++)
			{
				m_players[ix] = null;
				m_inventories[ix] = null;
			}
		}
		
		public static void enterWorld( int wx, int wy, int player_id = 0 )
		{
			if ( m_players[player_id]!=null )
			{
				leaveWorld(player_id);
			}
			
			m_players[player_id] = new Player(wx, wy,m_inventories[player_id] );
		}
		
		public static void leaveWorld( int player_id = 0 )
		{
			if (m_players[player_id] != null)
			{
				m_players[player_id].m_remove = true;
			}
			
			m_players[player_id] = null;
		}		

		
    	protected override void deleteme()
    	{
    		if(m_bitmap != null)
    		{
    			m_bitmap.Dispose();
    			m_bitmap = null;
    		}
    		base.deleteme();
    	}

		public Player(float x, float y, Inventory inventory)
		{
			m_pos_x = x;
			m_pos_y = y;
			m_vel_x = m_vel_y = 0;
            m_inventory = inventory;
			m_fire_delay = 0.0f;

			m_safe_timer = 0.0f;
			m_dead_timer = 0.0f;
			m_freeze_timer = 0.0f;

			m_local_offset_x = -0.5f;
			m_local_offset_y = -0.5f;

			m_ix = (int)x << 16;
			m_iy = (int)y << 16;
			m_irot = 0;

			if(SaveMgr.isRetroMode())
			{
				iRect rr = new iRect(0,0,32,32);
				m_bitmap = new Texture2D("Application/characters/player.png",false);
	            if (m_bitmap != null)
	            {
	               m_bitmap.SetFilter(TextureFilterMode.Nearest);
	            }
	            m_run_anims = 0;
				int tx = 0;
				AnimSet anim_set = new AnimSet(m_bitmap,32*6, 32,32,32);
				anim_set.m_frame_delay = Player_RunAnimSpeed;
				anim_set.m_mode = AnimSet.AnimSetMode.ModePingPong;
				addAnimSet(anim_set);
				for(int ix=0;ix<5;ix++)
				{
					anim_set.addFrameR(rr,0);
					tx += 32;
					rr.left = tx;
				}
				
			    m_hit_anims = m_animsets.GetLength(0);
				int t3x = 5*32;
				AnimSet anim_set3 = new AnimSet(m_bitmap,32*6, 32,32,32);
				anim_set3.m_frame_delay = Player_RunAnimSpeed;
				anim_set3.m_mode = AnimSet.AnimSetMode.ModePingPong;
				addAnimSet(anim_set3);
				rr.left = t3x;
				anim_set3.addFrameR(rr,0);
				anim_set3.addFrameR(rr,0);
				
			    m_dead_anim = m_animsets.GetLength(0);
				int tx2 = 5*32;
				AnimSet anim_set2 = new AnimSet(m_bitmap,32*6, 32,32,32);
				anim_set2.m_frame_delay = 0.1f;
				addAnimSet(anim_set2);
				rr.left = tx2;
				anim_set2.addFrameR(rr,0);
			} else {

				if(Game.isHires())
				{
					m_bitmap = new Texture2D("/Application/characters/player_hd.png",false);
				}else{
					m_bitmap = new Texture2D("/Application/characters/player_sd.png",false);
				}
				
				iRect rr = new iRect(0,0,192,192);
				
	            m_run_anims = 0;
				int tx = 0;
				int ty = 0;
				AnimSet anim_set = new AnimSet(m_bitmap,1024,512, 32,32);
				anim_set.m_frame_delay = Player_RunAnimSpeed/2;
				anim_set.m_mode = AnimSet.AnimSetMode.ModePingPong;
				addAnimSet(anim_set);
				for(int ix=0;ix<9;ix++)
				{
					anim_set.addFrameR(rr,0);
					tx += 192;
					if(tx >= 5*192)
					{
						tx = 0;
						ty += 192;
					}
					rr.left = tx; rr.top = ty;
				}
				
			    m_hit_anims = m_animsets.GetLength(0);
				int t3x = 4*192;
				int t3y = 192;
				AnimSet anim_set3 = new AnimSet(m_bitmap,1024,512, 32,32);
				anim_set3.m_frame_delay = Player_RunAnimSpeed;
				anim_set3.m_mode = AnimSet.AnimSetMode.ModePingPong;
				addAnimSet(anim_set3);
				rr.left = t3x; rr.top = t3y;
				anim_set3.addFrameR(rr,0);
				anim_set3.addFrameR(rr,0);
				
			    m_dead_anim = m_animsets.GetLength(0);
				int tx2 = 4*192;
				int ty2 = 192;
				AnimSet anim_set2 = new AnimSet(m_bitmap,1024,512, 32,32);
				anim_set2.m_frame_delay = Player_RunAnimSpeed;
				anim_set2.m_mode = AnimSet.AnimSetMode.ModePingPong;
				addAnimSet(anim_set2);
				rr.left = tx2; rr.top = ty2;
				anim_set2.addFrameR(rr,0);
			}

			m_curr_dir = 2 * VelDirs / (int)DirCode.DirCode_Cnt;
			m_irot = m_curr_dir;
            m_curr_anim = m_run_anims;

			m_has_fired = false;
			m_damaged = false;
		}

		public enum CastVal
		{
			CastVal_None        = 0,
			CastVal_Impact      = 1,
			CastVal_SlideLeft   = 2,
			CastVal_SlideRight  = 4,
			CastVal_SlideUp     = 8,
			CastVal_SlideDown   = 16,
		};

		private CastVal castX(int dx)
		{
			const int mask = (1 << 20) - 1;
			int h0=0,h1=0,h2=0,v=0;
			int hit_v;
            int x = m_ix - (16 << 16);
            int y = m_iy - (16 << 16);
			
			int x1 = x + dx;
			int col0 = x>>20;
			int col1 = x1>>20;
			int new_dx = dx;
			
			int num_cols = Game.m_tilemap.getNumColumns();

			CastVal collided = CastVal.CastVal_None;		

			if(dx > 0)
			{
				// cast right side -- need to check 2 trys of it		
				if((Game.m_tilemap.getTileCollisionData(((x1>>16) +32), (y >> 16)) & (int)TileMap.TileMask.TileMask_RightWall) != 0) h0 = 1;
				if((Game.m_tilemap.getTileCollisionData(((x1>>16) +32), ((y >> 16) + 16)) & (int)TileMap.TileMask.TileMask_RightWall) != 0) h1 = 2;

                if (((y >> 16) & 0xf) != 0)
                {
                    if (h1 != 0)
                    {
                        if ((Game.m_tilemap.getTileCollisionData(((x1>>16) + 32), ((y >> 16) + 32)) & (int)TileMap.TileMask.TileMask_RightWall) != 0) h2 = 4;
                    }else{
                        // clear the corners around the point of impact
                        h0 = 0;
                        if((Game.m_tilemap.getTileCollisionData(((x1>>16) + 32), (y >> 16)) & (int)WorldInfo.DirectionCode.UPRIGHT_CODE) == (int)WorldInfo.DirectionCode.UPRIGHT_CODE) h0 = 1;
                        if((Game.m_tilemap.getTileCollisionData(((x1>>16) + 32), ((y >> 16) + 32)) & (int)WorldInfo.DirectionCode.DOWNRIGHT_CODE) == (int)WorldInfo.DirectionCode.DOWNRIGHT_CODE) h2 = 4;
                    }
                }

				hit_v = h0 | h1 | h2;

				if(hit_v != 0)
				{
					new_dx = ((x1 & ~mask) - x) ;
					collided |= CastVal.CastVal_Impact;
					switch(hit_v)
					{
						case 1:
							collided |= CastVal.CastVal_SlideDown;
							break;
						case 2:
						case 4:
							collided |= CastVal.CastVal_SlideUp;
							break;
					}
				}
			}else if(dx < 0)
			{
				// cast left side -- need to check 2 trys of it		
				if(col0 != col1)
				{
	                if ((Game.m_tilemap.getTileCollisionData((x1 >> 16), (y >> 16)) & (int)TileMap.TileMask.TileMask_LeftWall) != 0) h0 = 1;
	                if ((Game.m_tilemap.getTileCollisionData((x1 >> 16), ((y >> 16) + 16)) & (int)TileMap.TileMask.TileMask_LeftWall) != 0) h1 = 2;

	                if (((y >> 16) & 0xf) != 0)
	                {
	                    if (h1 != 0)
	                    {
	                        if ((Game.m_tilemap.getTileCollisionData((x1 >> 16), ((y >> 16) + 32)) & (int)TileMap.TileMask.TileMask_LeftWall) != 0) h2 = 4;
	                    }else{
	                        // clear the corners around the point of impact
	                        h0 = 0;
	                        if ((Game.m_tilemap.getTileCollisionData((x1 >> 16), (y >> 16)) & (int)WorldInfo.DirectionCode.UPLEFT_CODE) == (int)WorldInfo.DirectionCode.UPLEFT_CODE) h0 = 1;
	                        if ((Game.m_tilemap.getTileCollisionData((x1 >> 16), ((y >> 16) + 32)) & (int)WorldInfo.DirectionCode.DOWNLEFT_CODE) == (int)WorldInfo.DirectionCode.DOWNLEFT_CODE) h2 = 4;
	                    }

	                }

					hit_v = h0 | h1 | h2;

					if(hit_v != 0)
					{
						v = -(x & mask);

						new_dx = v;
						collided |= CastVal.CastVal_Impact;
						switch(hit_v)
						{
							case 1:
								collided |= CastVal.CastVal_SlideDown;
								break;
							case 2:
							case 4:
								collided |= CastVal.CastVal_SlideUp;
								break;
						}
					}
				}
			}

			v = new_dx - dx; if(v<0)v=-v;
			m_ix += new_dx; 
			
			return collided;
		}
		
		private CastVal castY(int dy)
		{
			const int mask = (1 << 20) - 1;
			int h0=0,h1=0,h2=0,v=0;
			int hit_v;
            int x = m_ix - (16 << 16);
            int y = m_iy - (16 << 16);
			int y1 = y + dy;
			int row0 = (y) >> 20;
			int row1 = y1 >> 20;
			int new_dy = dy;
			
			CastVal collided = CastVal.CastVal_None;
	
			if(dy > 0)
			{
				// cast bottom side -- need to check 2 trys of it		
                if ((Game.m_tilemap.getTileCollisionData((x >> 16), ((y1 >> 16) + 32)) & (int)TileMap.TileMask.TileMask_Ceiling) != 0) h0 = 1;
                if ((Game.m_tilemap.getTileCollisionData(((x >> 16) + 16), ((y1 >> 16) + 32)) & (int)TileMap.TileMask.TileMask_Ceiling) != 0) h1 = 2;

                if (((x >> 16) & 0xf) != 0)
                {
                    if (h1 != 0)
                    {
                        if ((Game.m_tilemap.getTileCollisionData(((x >> 16) + 32), ((y1 >> 16) + 32)) & (int)TileMap.TileMask.TileMask_Ceiling) != 0) h2 = 4;
                    }else{
                        // clear the corners around the point of impact
                        h0 = 0;
                        if ((Game.m_tilemap.getTileCollisionData((x >> 16), ((y1 >> 16) + 32)) & (int)WorldInfo.DirectionCode.DOWNLEFT_CODE) == (int)WorldInfo.DirectionCode.DOWNLEFT_CODE) h0 = 1;
                        if ((Game.m_tilemap.getTileCollisionData(((x >> 16) + 32), ((y1 >> 16) + 32)) & (int)WorldInfo.DirectionCode.DOWNRIGHT_CODE) == (int)WorldInfo.DirectionCode.DOWNRIGHT_CODE) h2 = 4;
                    }

                }

				hit_v = h0 | h1 | h2;

				if(hit_v != 0)
				{
					new_dy = (y1 & ~mask) - y;
					collided |= CastVal.CastVal_Impact;
					switch(hit_v)
					{
						case 1:
							collided |= CastVal.CastVal_SlideRight;
							break;
						case 2:
						case 4:
							collided |= CastVal.CastVal_SlideLeft;
							break;
					}
				}
			}else if(dy < 0)
			{
				// cast top side -- need to check 2 trys of it		
				if(row0 != row1)
				{
                	if ((Game.m_tilemap.getTileCollisionData((x >> 16), (y1 >> 16)) & (int)TileMap.TileMask.TileMask_Floor) != 0) h0 = 1;
                	if ((Game.m_tilemap.getTileCollisionData(((x >> 16) + 16), (y1 >> 16)) & (int)TileMap.TileMask.TileMask_Floor) != 0) h1 = 2;

                	if (((x >> 16) & 0xf) != 0)
                	{
                    	if (h1 != 0)
                    	{
                        	if ((Game.m_tilemap.getTileCollisionData(((x >> 16) + 32), (y1 >> 16)) & (int)TileMap.TileMask.TileMask_Floor) != 0) h2 = 4;
                    	}else{
                        	// clear the corners around the point of impact
                        	h0 = 0;
                        	if ((Game.m_tilemap.getTileCollisionData((x >> 16), (y1 >> 16)) & (int)WorldInfo.DirectionCode.UPLEFT_CODE) == (int)WorldInfo.DirectionCode.UPLEFT_CODE) h0 = 1;
                        	if ((Game.m_tilemap.getTileCollisionData(((x >> 16) + 32), (y1 >> 16)) & (int)WorldInfo.DirectionCode.UPRIGHT_CODE) == (int)WorldInfo.DirectionCode.UPRIGHT_CODE) h2 = 4;
                    	}
                	}

					hit_v = h0 | h1 | h2;

					if(hit_v != 0)
					{
						new_dy = -(y & mask);

						collided |= CastVal.CastVal_Impact;
						switch(hit_v)
						{
							case 1:
								collided |= CastVal.CastVal_SlideRight;
								break;
							case 2:
							case 4:
								collided |= CastVal.CastVal_SlideLeft;
								break;
						}
					}
				}
			}

			v = new_dy - dy; if(v<0)v=-v;
			m_iy += new_dy;

			return collided;
		}
		
		public void getCentre(ref int px, ref int py)
		{
			px = m_ix >> 16;
			py = m_iy >> 16;
		}
		
		public void getCentreSubPixel(ref int px, ref int py)
		{
			px = m_ix;
			py = m_iy;
		}

		public void nextWeapon()
		{
			int w = (int)m_inventory.m_curr_weapon + 1;
			int wep_max = 13;
			for(int ix=0;ix<wep_max;ix++,w++)
			{
				if(w == wep_max)
				{
					w = 0;
				}
				if((m_inventory.m_available_weapons & (1 << w)) != 0)
				{
					m_inventory.m_curr_weapon = (Projectile.Projectile_Type)w;
					Game.play(SFX.SFX_CLIP);
					return;
				}
			}
		}
		
		public void prevWeapon()
		{
			int w = (int)m_inventory.m_curr_weapon - 1;
			int wep_max = 13;
			for(int ix=0;ix<wep_max;ix++,w--)
			{
				if(w < 0)
				{
					w = wep_max-1;
				}
				if((m_inventory.m_available_weapons & (1 << w)) != 0)
				{
					m_inventory.m_curr_weapon = (Projectile.Projectile_Type)w;
					Game.play(SFX.SFX_CLIP);
					return;
				}
			}
		}

		private bool damage(int damage_val)
		{
			m_damaged = true;
			
			if(m_inventory.m_health <= 0)
			{
				return true;
			}
			
			if(m_safe_timer > 0.0f)
				return false;
				
			m_inventory.m_health -= damage_val;
			if(m_inventory.m_health > 0)
			{
				Game.play(SFX.SFX_PLAYER_HURT);
				m_safe_timer = Game.getConfig().m_safe_time;
				if(SaveMgr.isRetroMode())
				{
					m_freeze_timer = Game.getConfig().m_hit_pause_time;
				}
			}else{
		        Achievements.accrueProgress( Achievements.AchId.DeadGood, 1 );
				Game.play(SFX.SFX_PLAYER_DEATH);
				m_inventory.m_health = 100;
				m_dead_timer = 2.0f;
				m_safe_timer = Game.getConfig().m_dead_safe_time;

				return true;
			}

			return false;
			
		}

		private void checkHazards(float frametime,int prev_x,int prev_y, int stick_x, int stick_y)
		{
			// work out the 3x3 grid of tiles around the player
            int x = (m_ix>>16) - 16;
            int y = (m_iy>>16) - 16;
			int px = m_ix >> 16;
			int py = m_iy >> 16;
			// calc the view query info
			ushort[] v = new ushort[9];
			int x_off = (m_ix >> 16) - (prev_x >> 16);
			int j=0;
			for(int ty=0;ty<3;ty++)
			{
				for(int tx=0;tx<3;tx++)
				{
					v[j++] = (ushort)(Game.m_tilemap.getTileCollisionData(x + tx*16, y + ty*16) >> 4);
				}
			}

			// clear the hazard type of tiles beyond the border of the level
			if((x & 15) == 0)
			{
				v[2] = v[5] = v[8] = 0;
			}
			if((y & 15) == 0)
			{
				v[6] = v[7] = v[8] = 0;
			}

			int px2 = (px - x) >> 4;
			int py2 = (py - y) >> 4;
			int point_off = px2 + 3*py2;

			for(int ix=0;ix<9;ix++)
			{
				switch((AnimManager.HazardType)v[ix])
				{
				case AnimManager.HazardType.Hazard_HarmLeft:
					if(x_off > 0 && stick_x > 0)
					{
						m_ix = prev_x;
						damage(100);
					}else{
						m_ix -= (int)(PlayerSpeed*frametime*65536);
					}
					CSound.playloop(SFX.SFX_LASER_DOOR,0.2f,1.0f);
					return;
				case AnimManager.HazardType.Hazard_HarmRight:
					if(x_off < 0 && stick_x < 0)
					{
						m_ix = prev_x;
						damage(100);
					}else{
						m_ix += (int)(PlayerSpeed*frametime*65536);
					}
					CSound.playloop(SFX.SFX_LASER_DOOR,0.2f,1.0f);
					return;
				case AnimManager.HazardType.Hazard_Harm:
					damage(Game.getConfig().m_harm_amt);
					return;
				case AnimManager.HazardType.Hazard_Kill:
					damage(100);
					return;
				case AnimManager.HazardType.Hazard_HarmPoint:
					if(ix == point_off)
					{
						damage(Game.getConfig().m_harm_amt);
						return;
					}
					break;
				case AnimManager.HazardType.Hazard_KillPoint:
					if(ix == point_off)
					{
						damage(100);
						return;
					}
					break;
				}
			}
		}

		public override void process(float timestep)
		{
			bool playerrequires_ammo = false;
			bool playerrequires_firstaid = false;
			
            bool fire_buttons = false;

			int stick_x = 0;
			int stick_y = 0;
			
			if(m_inventory.m_lives < 0)
				return;

			if (m_dead_timer > 0.0f)
			{
				m_dead_timer -= timestep;

				if (m_dead_timer <= 0.0f)
				{
                    m_inventory.m_lives--;
					if(m_inventory.m_lives == -1)
					{
						SectionInGame.setPlayerDied();
					}else{
                   		m_curr_anim = m_run_anims;
					}
				}else{
					m_curr_anim = m_dead_anim;
				}

				m_curr_dir = (VelDirs - 1) & (m_curr_dir + (int)(timestep*VelDirs));
				m_irot = m_curr_dir;
				
				return;
			}
			
			if (m_safe_timer > 0.0f)
			{
				m_safe_timer -= timestep;
				m_curr_anim = (m_safe_timer > 0.0f) ? m_hit_anims : m_run_anims;
			}
			
			if(m_freeze_timer > 0.0f)
			{
				m_freeze_timer -= timestep;
				return;
			}
			
            Alien alien = Alien.checkCollision(m_ix, m_iy, 8);
            if (alien != null)
            {
				if(!(alien is Boss.BossCreature.BossAlien))
				{
					alien.damage(int.MaxValue,DamageType.DamageType_Unspecified, -1);
				}
               		
                if (damage(alien.m_damage_amt) == true)
                {
                    switch (alien.m_type)
                    {
                        case Alien.Alien_Type.Type_FaceHugger:
                        case Alien.Alien_Type.Type_FaceHugger_Fast:
                            Achievements.accrueProgress( Achievements.AchId.GimmeAHug, 1 );
                            break;
                    }
                }
            }
			
			// need a velocity vector for the player -- for now, a simple position delta
			bool just_moved_l = false;
			bool just_moved_r = false;
			
			stick_y = Controller.getLeftY();
			stick_x = Controller.getLeftX();
			
			int rstick_y = Controller.getRightY();
			int rstick_x = Controller.getRightX();

			// movement buttons
            if ((Controller.getButtons() & (GamePadButtons.Left | GamePadButtons.Up | GamePadButtons.Right | GamePadButtons.Down)) != 0)
            {
                stick_x = stick_y = 0;
            }
            if ((Controller.getButtons() & GamePadButtons.Up) != 0)
			{
				stick_y = -4608;
			}
            if ((Controller.getButtons() & GamePadButtons.Down) != 0)
			{
				stick_y = 4608;
			}
            if ((Controller.getButtons() & GamePadButtons.Left) != 0)
			{
				stick_x = -4608;
			}
            if ((Controller.getButtons() & GamePadButtons.Right) != 0)
			{
				stick_x = 4608;
			}
			
			// fire buttons
            if ((Controller.getButtons() & (GamePadButtons.Square | GamePadButtons.Triangle | GamePadButtons.Circle | GamePadButtons.Cross)) != 0)
            {
                rstick_x = rstick_y = 0;
            }
            if ((Controller.getButtons() & GamePadButtons.Triangle) != 0)
			{
				rstick_y = -4608;
			}
            if ((Controller.getButtons() & GamePadButtons.Cross) != 0)
			{
				rstick_y = 4608;
			}
            if ((Controller.getButtons() & GamePadButtons.Square) != 0)
			{
				rstick_x = -4608;
			}
            if ((Controller.getButtons() & GamePadButtons.Circle) != 0)
			{
				rstick_x = 4608;
			}
				
			int stick_mag_sq = stick_x*stick_x + stick_y*stick_y;
			
			if(stick_mag_sq > VStickDeadZone)
			{
				just_moved_l = true;
			}else{
				just_moved_l = false;
			}
			
			int rstick_mag_sq = rstick_x*rstick_x + rstick_y*rstick_y;
			
			if(rstick_mag_sq > VStickDeadZone)
			{
				just_moved_r = true;
			}else{
				just_moved_r = false;
			}

			// for now just switch weapon	
			if((Controller.getDebouncedButtons() & (GamePadButtons.Select | GamePadButtons.L)) != 0)
			{
				nextWeapon();
				Hud.NewWeaponSelected();
			}
			
			int vx = 0, vy = 0;
			
			int x = m_ix, y = m_iy;

            bool touching_gradient = false;
            TileInfo tileinfo = Game.m_tilemap.getTileByWorldCoords(Game.m_world_info.m_gradient_layer, m_ix >> 16, m_iy >> 16);
            if (tileinfo != null)
			{
                int peek = tileinfo.m_id;
                if (peek > 0)
                {
                    touching_gradient = true;
                    if ((peek & 1) != 0)
                    {
                        vy -= (int)(GradientFactor * timestep * 65536);
                    }
                    else if ((peek & 2) != 0)
                    {
                        vy += (int)(GradientFactor * timestep * 65536);
                    }
                    if ((peek & 4) != 0)
                    {
                        vx -= (int)(GradientFactor * timestep * 65536);
                    }
                    else if ((peek & 8) != 0)
                    {
                        vx += (int)(GradientFactor * timestep * 65536);
                    }
                }
			}
			
			if(just_moved_l == true)
			{
				touching_gradient = true;
				float sx = stick_x;
				float sy = stick_y;
				if(SaveMgr.isRetroMode())
				{
					m_curr_dir = vel2Dir(sx,sy,8);
					
					sx = m_retro_dirs_x[m_curr_dir];
					sy = m_retro_dirs_y[m_curr_dir];
					
					m_curr_dir *= (VelDirs / 8);
				}else{
					m_curr_dir = vel2Dir(sx,sy,VelDirs);
				}
				
				m_irot = m_curr_dir;
				m_curr_anim = ((m_safe_timer > 0.0f) ? m_hit_anims : m_run_anims);
				AnimSet anim_set = m_animsets[m_curr_anim];
				anim_set.process(timestep);

				float mag = (float)Math.Sqrt(sx*sx + sy*sy);
				if (mag > 0)
				{
					sx /= mag;
					sy /= mag;
				}
				
                vx += (int)(sx * PlayerSpeed * timestep * 65536.0f);
                vy += (int)(sy * PlayerSpeed * timestep * 65536.0f);
			}

			if(touching_gradient == true)
			{
				int dxx = vx;
				if(dxx<0) dxx = -dxx;
				int dyy = vy;
				if(dyy<0) dyy = -dyy;
				
				// test gradient movement 1st.
				if(dxx > dyy)
				{
					int tx = m_ix;
					if(vx != 0)
					{
                        CastVal retval = castX(vx);

						if ((retval & CastVal.CastVal_SlideUp) != 0)
						{
							m_iy &= ~((1 << 16) - 1);

							int y_rest = m_iy & (16 * 0x10000 - 1);
							if (y_rest > 0x2 * 0x10000)
							{
								vy = -((y_rest >> 1) & 0x7fff0000);
							}
							else
							{
								vy = -(1 * 0x10000);
							}
						}
						else if ((retval & CastVal.CastVal_SlideDown) != 0)
						{
							m_iy &= ~((1 << 16) - 1);

							int y_rest = 16 * 0x10000 - (m_iy & (16 * 0x10000 - 1));
							if (y_rest > 0x2 * 0x10000)
							{
								vy = ((y_rest >> 1) & 0x7fff0000);
							}
							else
							{
								vy = (1 * 0x10000);
							}
						}
					}
					if(vy != 0)
					{
						CastVal retval = castY(vy);

						if(m_ix == tx)
						{
							if ((retval & CastVal.CastVal_SlideLeft) != 0)
							{
								m_ix &= ~((1 << 16) - 1);
								vx = -(1 * 0x10000);
								retval = castX(vx);
							}
							else if ((retval & CastVal.CastVal_SlideRight) != 0)
							{
								m_ix &= ~((1 << 16) - 1);
								vx = (1 * 0x10000);
								retval = castX(vx);
							}
						}
					}
				}else{
					int ty = m_iy;
					if(vy != 0)
					{
                        CastVal retval = castY(vy);

						if ((retval & CastVal.CastVal_SlideLeft) != 0)
						{
							m_ix &= ~((1 << 16) - 1);

							int x_rest = m_ix & (16 * 0x10000 - 1);
							if (x_rest > 0x2 * 0x10000)
							{
								vx = -((x_rest >> 1) & 0x7fff0000);
							}
							else
							{
								vx = -(1 * 0x10000);
							}
						}
						else if ((retval & CastVal.CastVal_SlideRight) != 0)
						{
							m_ix &= ~((1 << 16) - 1);

							int x_rest = (16 * 0x10000 - m_ix) & (16 * 0x10000 - 1);
							if (x_rest > 0x2 * 0x10000)
							{
								vx = ((x_rest >> 1) & 0x7fff0000);
							}
							else
							{
								vx = (1 * 0x10000);
							}
						}
					}
					if(vx != 0)
					{
                        CastVal retval = castX(vx);

						if(m_iy == ty)
						{
							if ((retval & CastVal.CastVal_SlideUp) != 0)
							{
								m_iy &= ~((1 << 16) - 1);
								vy = -(1 * 0x10000);
								retval = castY(vy);
							}
							else if ((retval & CastVal.CastVal_SlideDown) != 0)
							{
								m_iy &= ~((1 << 16) - 1);
								vy = (1 * 0x10000);
								retval = castY(vy);
							}
						}
					}
				}

				// "touch" the tiles the player is ontop of, handling eg hazards(spikes)
				checkHazards(timestep,x,y,stick_x,stick_y);

				
				int d = Door.triggerIfNear(m_ix >> 16, m_iy >> 16, stick_x, stick_y, m_inventory.m_num_keys);
				if (d != 0)
				{
					if (m_inventory.m_num_keys > 0)
					{
						m_inventory.m_num_keys--;
					}else{
						// require keys speech
						if (m_keys_repeat_delay <= 0.0f)
						{
							m_req_keys_speech = true;
						}
						
                        Hud.setKeysRequired();
					}
				}
				
				
				Pickup.PickupType pu_type = Pickup.checkPickup(m_ix >> 16,m_iy >> 16);
				
				switch(pu_type)
				{
					case Pickup.PickupType.Type_100C:
	                    m_inventory.addCredits(100);
	                    break;
					case Pickup.PickupType.Type_1000C:
	                    m_inventory.addCredits(1000);
	                    break;
					case Pickup.PickupType.Type_Clip:
					{
						int rounds_per_clip = Game.getConfig().m_rounds_per_clip;
						int num_clips = m_inventory.m_ammo / rounds_per_clip;
						int rounds_left = m_inventory.m_ammo % rounds_per_clip;
						num_clips++;
						if(rounds_left != 0)
						{
							num_clips++;
						}
	                    m_inventory.m_ammo = num_clips * rounds_per_clip;
						break;
					}
					case Pickup.PickupType.Type_FirstAid:
	                    m_inventory.m_health += 50;
	                    if(m_inventory.m_health > 100)
	                    {
	                        m_inventory.m_health = 100;
	                    }
	                    break;
					case Pickup.PickupType.Type_Key:
	                    m_inventory.m_num_keys++;
	                    break;
					case Pickup.PickupType.Type_Life:
	                    m_inventory.m_lives++;
	                    break;
				}
				
				// Inform the HUD of what was picked up
				Hud.alertPickup(pu_type);
				
			}else{
				// not on a gradient, so only check hazard at player's current location
				checkHazards(timestep,m_ix,m_iy,0,0);
			    AnimSet anim_set1 =  m_animsets[m_curr_anim]; anim_set1.m_frame_ix=1;
			}
			
			// hack to clamp to level bounds
			int bound;
			bound = ((Game.m_tilemap.getNumColumns()-1)<<4)<<16;
			if(bound < m_ix) m_ix = bound;
			bound = ((Game.m_tilemap.getNumRows()-1)<<4)<<16;
			if(bound < m_iy) m_iy = bound;

			
			// store the player position as a float vec now we are done.
			m_pos_x = (float)m_ix * (1.0f/65536.0f);
			m_pos_y = (float)m_iy * (1.0f/65536.0f);
			

			// calc player rotation
			
			if(SaveMgr.isRetroMode() == false)
			{
				if(m_fire_lock == true)
				{
					m_curr_dir = m_fire_dir;
					m_irot = m_fire_dir;
				}else
				if(just_moved_r == true)
				{
					float sx = rstick_x;
					float sy = rstick_y;
					
					m_curr_dir = vel2Dir(sx,sy,VelDirs);
					
					m_irot = m_curr_dir;
				}
			}else // old skool rotation, only 8
				if(just_moved_r == true)
				{
					float sx = rstick_x;
					float sy = rstick_y;
					
					m_curr_dir = vel2Dir(sx,sy,8);
					
					sx = m_retro_dirs_x[m_curr_dir];
					sy = m_retro_dirs_y[m_curr_dir];

					m_curr_dir *= (VelDirs / 8);
					m_irot = m_curr_dir;
				}
			
			 fire_buttons |= just_moved_r;
			
			if(m_fire_delay > 0.0f)
			{
				m_fire_delay -= timestep;
			}else if(fire_buttons == true)
			{
				if(m_inventory.m_ammo != 0)
				{
					m_has_fired = true;
					m_inventory.fired();
		            m_fire_delay = Projectile.launch(m_inventory.m_curr_weapon, m_ix, m_iy, m_curr_dir,true);
			        if (m_inventory.m_curr_weapon == Projectile.Projectile_Type.Type_Bullet)
			        {
			            new Explosion(Explosion.Explosion_Type.Type_MuzzleFlare, m_pos_x, m_pos_y, m_curr_dir);  // muzzle flare
			        }
	                m_inventory.m_ammo--;

				}else{
					
					if(fire_buttons && !m_fire_was_pressed)
					{
						Game.play(SFX.SFX_EMPTY);
					}
					playerrequires_ammo = true;	
				}
			}
			
			m_fire_was_pressed = fire_buttons;
			
		
			if(m_inventory.m_health < 40)
				playerrequires_firstaid = true;	
			if(m_inventory.m_ammo <= Game.getConfig().m_rounds_per_clip)
				playerrequires_ammo = true;	
			
			// update speech repeat timers -- without this the audio can get swamped with requests to play the same sample:
			// several of which are too long for a mono channel
			if(m_speech_repeat_delay>0.0f)m_speech_repeat_delay -= timestep;
			if(m_ammo_repeat_delay>0.0f)m_ammo_repeat_delay -= timestep;
			if(m_keys_repeat_delay>0.0f)m_keys_repeat_delay -= timestep;
			if(m_firstaid_repeat_delay>0.0f)m_firstaid_repeat_delay -= timestep;
			
			// if we collected some keys, the player has them, so reset the need to say so
			if (m_inventory.m_num_keys != 0)
			{
				m_req_keys_speech = false;
			}

#if !CHALLENGE_FULL
			// we don't need ammo if we are at full challenge!
			if(m_speech_repeat_delay <= 0.0f && !CSound.ischainplaying())
			{
				if(playerrequires_ammo == true && m_ammo_repeat_delay <= 0.0f)
				{
					CSound.playchain(SFX.SFX_PLAYER_REQUIRES, SFX.SFX_AMMO);
					m_speech_repeat_delay = SpeechRepeatTime;
					m_ammo_repeat_delay = AmmoRepeatTime;
				}else if(m_req_keys_speech == true)
				{
					m_req_keys_speech = false;
					// announce no keys left
					if (m_keys_repeat_delay <= 0.0f)
					{
						CSound.playchain(SFX.SFX_PLAYER_REQUIRES, SFX.SFX_KEYS);
						m_speech_repeat_delay = SpeechRepeatTime;
						m_keys_repeat_delay = KeysRepeatTime;
					}
				}else if(playerrequires_firstaid == true && m_firstaid_repeat_delay <= 0.0f)
				{
					CSound.playchain(SFX.SFX_PLAYER_REQUIRES, SFX.SFX_FIRSTAID);
					m_speech_repeat_delay = SpeechRepeatTime;
					m_firstaid_repeat_delay = FirstaidRepeatTime;
				}
			}
#endif
	
		}
		
		public override void postRender()
		{
			Sprites.SetRot(m_irot);
			base.postRender();
			Sprites.SetRot(0);
		}

		public void addKill(Inventory.KillType kill_type)
		{
			m_inventory.addKill(kill_type);
		}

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
			DirCode_Cnt,
		}

		public int m_ix; public int m_iy;
		
		private int m_irot;
		private int m_run_anims;
		private int m_dead_anim;
		private int m_hit_anims;
		
		public  float m_dead_timer;
		
		private float m_safe_timer;
		
		private float m_freeze_timer;

		private int m_curr_dir;
		
		public Inventory m_inventory;
		
		private float m_fire_delay;
		
		private static bool m_req_keys_speech = false;

		public bool		m_has_fired;
		public bool		m_damaged;
		
	}
	
}
