/*
 * Runs one boss encounter confined to a rectangular lair. The static Boss class holds at most one
 * active boss: triggerBoss builds it from a type and the lair rectangle, processBoss advances it
 * every frame and watches for the moment it dies, and leaveWorld or destroyWorld tear it down.
 * Each boss variant derives from BossBase and owns Alien entities that handle movement, damage and
 * animation. When an entity leaves, it calls the owner's removeBossEntity, which clears its
 * reference, and isDead reports death once no entities are left. Any bullet hit on an entity sets
 * the owner's m_hit_by_bullet flag, which processBoss reads for an achievement.
 */
using System;

namespace AlienBreed
{
	public class Boss
	{
		/// <summary>
		/// The single active boss. Null means none, and triggerBoss refuses to start another while
		/// this is set.
		/// </summary>
		static BossBase m_the_boss = null;

		public enum BossType
		{
			Type_Spinny,
			Type_BigAlien,

			/* must be last */
			Type_Cnt
		};

		/// <summary>
		/// The boss constructors store a reference to this same rectangle as their own m_lair_dims.
		/// </summary>
		static iRect m_lair_dims = new iRect();

		/// <summary>
		/// isDead as seen on the previous processBoss call, so the achievement check runs only on
		/// the frame the boss first becomes dead.
		/// </summary>
		static bool m_was_dead = false;

		/// <summary>
		/// Returns false if a boss already exists or the type is unknown. Width and height become
		/// edges: x=100, y=200, w=320, h=240 gives left 100, top 200, right 420, bottom 440.
		/// </summary>
		public static bool triggerBoss(BossType boss_type, int lair_x, int lair_y, int lair_w, int lair_h)
		{
			if (m_the_boss != null)
			{
				return false;
			}
			m_lair_dims.left = lair_x;
			m_lair_dims.top = lair_y;
			m_lair_dims.right = lair_x+lair_w;
			m_lair_dims.bottom = lair_y+lair_h;
			switch (boss_type)
			{
				case BossType.Type_Spinny:
					m_the_boss = new BossSpinny(m_lair_dims);
				break;
				case BossType.Type_BigAlien:
					m_the_boss = new BossCreature(m_lair_dims);
				break;
				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Default hooks do nothing, and isDead stays false unless a variant overrides it.
		/// </summary>
		public class BossBase
		{
			public iRect m_lair_dims = new iRect();

			/// <summary>
			/// Set by an entity's damage when the hit is a bullet projectile, and never cleared
			/// after construction.
			/// </summary>
			public bool m_hit_by_bullet = false;
			public virtual void process( float timestep )
			{
			}
			public virtual bool isDead()
			{
				return false;
			}

			public virtual void removeBossEntity( Alien boss )
			{
			}

			public virtual void deleteme()
			{
			}
		}

		/// <summary>
		/// Six SpinnyAlien pieces circle the lair centre at SpinnyRad, with the whole ring turned
		/// by m_ang each frame.
		/// </summary>
		public class BossSpinny : BossBase
		{
			/*
			 * The control value for the rotation speed of the whole set of pieces
			 */
			static float RotRate = AppMain.PI;

			/* spinny radius */
			static float SpinnyRad = 72;


			/// <summary>
			/// Rotation offset in radians, wrapped back by PI2 once per process call.
			/// </summary>
			float m_ang;

			public class SpinnyAlien : Alien
			{
				public BossBase m_owner;
				public int m_live_anim;
				public int m_hit_anim;
				public float m_damage_time;

				public SpinnyAlien( BossBase owner, int wx, int wy, int dir )
				{
					m_pos_x = wx;
					m_pos_y = wy;

					m_vel_x = m_vel_y = 0;

					m_bitmap = Game.getBossAlienTexture();
					m_health = Game.getConfig().m_boss_initial_health;
					m_damage_amt = Game.getConfig().m_boss_damage_amt;
					// Positions are also kept in 16.16 fixed point, so the pixel value is shifted
					// left 16 bits.
					m_ix = wx<<16;
					m_iy = wy<<16;
					m_type = Alien_Type.Type_BossSpinny;
					// The piece index maps to a direction by integer division: i = 0..5 gives 0,
					// 2, 5, 8, 10, 13.
					m_curr_dir = (DirCode)dir;

					m_owner = owner;

					m_damage_time = 0;

					m_live_anim = 0;

					m_curr_anim = m_live_anim;
					AnimSet anim = new AnimSet( m_bitmap, 64, 32, 32, 32 );
					addAnimSet( anim );
					/* normal */
					anim.addFrameR( new iRect( 0,0, 32,32 ), 0 );

					// Read before the second set is added, so it equals the length of m_animsets
					// at that point.
					m_hit_anim = m_animsets.GetLength(0);
					anim = new AnimSet( m_bitmap, 64, 32, 32, 32 );
					addAnimSet( anim );
					/* hit */
					anim.addFrameR( new iRect( 32,0, 32,32 ), 0 );
				}

				/// <summary>
				/// Telling the owner first nulls its slot, which is what lets BossSpinny.isDead
				/// become true.
				/// </summary>
				protected override void deleteme()
				{
					if (m_owner != null)
					{
						m_owner.removeBossEntity( this );
					}

					base.deleteme();
				}

				/// <summary>
				/// The hit frame shows while m_damage_time is positive. When a killing blow's timer
				/// runs out, the piece flags itself for removal, so removal lags the blow by 0.25
				/// s.
				/// </summary>
				public override void process( float timestep )
				{
					if (m_damage_time > 0)
					{
						m_curr_anim = m_hit_anim;

						m_damage_time -= timestep;
						if (m_damage_time <= 0)
						{
							if (m_health <= 0)
							{
								m_remove = true;
								Game.play( SFX.SFX_EXPLOSION );
							}
						}
					}
					else
					{
						m_curr_anim = m_live_anim;
					}
				}

				/// <summary>
				/// Every hit restarts the 0.25 s flash and subtracts health. Reaching zero switches
				/// to dying, spawns an explosion at the pixel position and returns true. Hits while
				/// dying only set the bullet flag and return false.
				/// </summary>
				public override bool damage( int damage_val, DamageType damage_type = DamageType.DamageType_Unspecified, int damage_parm = -1 )
				{
					if ((damage_type == DamageType.DamageType_Projectile) && (damage_parm == (int)Projectile.Projectile_Type.Type_Bullet))
					{
						m_owner.m_hit_by_bullet = true;
					}

					if ( m_ai_mode != AIMode.AIMode_Dying )
					{
						m_damage_time = 0.25f;
						m_health -= damage_val;
						if ( m_health <= 0 )
						{
							m_ai_mode = AIMode.AIMode_Dying;
							new Explosion( Explosion.Explosion_Type.Type_BigExplosion, m_ix>>16, m_iy>>16, 0 );
							return true;
						}
					}

					return false;
				}

			}

			/// <summary>
			/// One slot per piece. A slot becomes null when that piece is removed.
			/// </summary>
			SpinnyAlien[] m_entities = new SpinnyAlien[6];

			public BossSpinny( iRect lair_dims )
			{
				m_hit_by_bullet = false;
				m_ang = 0;

				m_lair_dims = lair_dims;

				// Lair centre, using integer division.
				int xc = (m_lair_dims.right + m_lair_dims.left) / 2;
				int yc = (m_lair_dims.bottom + m_lair_dims.top) / 2;

				for ( int i = 0; i < 6; i++ )
				{
					// Piece i sits at i sixths of a turn. With i=0 the offset is (0, −72),
					// straight above the centre in smaller y.
					float ang = i * AppMain.PI2 / 6;

					int wx = xc + (int)(SpinnyRad*Math.Sin(ang));
					int wy = yc - (int)(SpinnyRad*Math.Cos(ang));

					m_entities[i] = new SpinnyAlien( this, wx,wy, i*16/6 );
				}
			}

			/// <summary>
			/// Only flags the pieces. Their slots are cleared later by each piece's own deleteme
			/// through removeBossEntity.
			/// </summary>
			public override void deleteme()
			{
				for ( int i = 0; i < 6; i++ )
				{
					if (m_entities[i] != null)
					{
						m_entities[i].m_remove = true;
					}
				}
			}

			~BossSpinny()
			{
				deleteme();
			}

			public override void process( float timestep )
			{
				// Frame-rate independent: the angle grows by RotRate radians per second.
				m_ang += timestep * RotRate;
				if (m_ang >= AppMain.PI2)
				{
					m_ang -= AppMain.PI2;
				}

				float xc = (m_lair_dims.right + m_lair_dims.left) / 2;
				float yc = (m_lair_dims.bottom + m_lair_dims.top) / 2;

				for ( int i = 0; i < 6; i++ )
				{
					if (m_entities[i] != null)
					{
						float ang = m_ang + i*AppMain.PI2 / 6;

						float wx = xc + (int)(SpinnyRad*Math.Sin(ang));
						float wy = yc - (int)(SpinnyRad*Math.Cos(ang));

						m_entities[i].setPos( wx, wy );
						// Maps one turn to 4096 units, so PI2/4 gives 1024. ang includes the
						// per-piece offset of up to five sixths of a turn, so values can exceed
						// 4096.
						m_entities[i].m_irot = (int)(4096*ang / AppMain.PI2);
					}
				}
			}

			/// <summary>
			/// True only when all six slots are null.
			/// </summary>
			public override bool isDead()
			{
				for ( int i = 0; i < 6; i++ )
				{
					if (m_entities[i] != null)
					{
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Matches by reference and clears at most one slot. An unknown entity changes nothing.
			/// </summary>
			public override void removeBossEntity( Alien boss )
			{
				for ( int i = 0; i < 6; i++ )
				{
					if (boss == m_entities[i])
					{
						m_entities[i] = null;
						break;
					}
				}
			}

		}

		/// <summary>
		/// One large BossAlien runs the whole state machine itself, so this owner's process is
		/// empty.
		/// </summary>
		public class BossCreature : BossBase
		{
			public enum BossState
			{
				State_Tracking,
				State_Waiting,
				State_Retreating,
				State_Attacking,
				State_Dying,
				State_Dead
			};

			/// <summary>
			/// Damage flash length in seconds, plus movement speeds in pixels per second.
			/// </summary>
			static float BossCreatureDamageTime = 0.25f;
			static float BossTrackSpeed = 32;
			static float BossAttackSpeed = 32;

			public class BossAlien : Alien
			{
				/// <summary>
				/// Up to four hit rectangles. The first null slot ends the list in
				/// checkObjectCollision.
				/// </summary>
				iRect[] m_colrects = new iRect[4];

				public BossBase m_owner;
				public int m_live_anim;
				public int m_hit_anim;
				public float m_damage_time;
				public int m_damage_cnt;

				public BossAlien( BossBase owner, int wx, int wy )
				{
					GameInfo.LEVEL_DESC level_desc = Game.getLevelDesc();

					// The hit shapes depend on the level's boss alien type. boss_alien_4 uses
					// three rectangles, and any unmatched type gets the last pair.
					if (level_desc.m_boss_alien_type == "boss_alien_2")
					{
						m_colrects[0] = new iRect(2,0,4,8,16);
						m_colrects[1] = new iRect(1,5,5,8,16);
					}
					else if (level_desc.m_boss_alien_type == "boss_alien_3")
					{
						m_colrects[0] = new iRect(1,0,5,5,16);
						m_colrects[1] = new iRect(2,5,4,8,16);
					}
					else if (level_desc.m_boss_alien_type == "boss_alien_4")
					{
						m_colrects[0] = new iRect(2,1,2,2,16);
						m_colrects[1] = new iRect(2,2,5,6,16);
						m_colrects[2] = new iRect(1,5,6,8,16);
					}
					else
					{
						m_colrects[0] = new iRect(1,0,5,6,16);
						m_colrects[1] = new iRect(2,6,4,8,16);
					}

					m_pos_x = wx;
					m_pos_y = wy;

					m_vel_x = m_vel_y = 0;

					m_bitmap = Game.getBossAlienTexture();
					m_width = 96;
					m_height = 128;
					m_health = Game.getConfig().m_boss_initial_health;
					m_damage_amt = Game.getConfig().m_boss_damage_amt;
					m_damage_time = 0;
					m_ix = wx<<16;
					m_iy = wy<<16;
					m_curr_dir = Alien.DirCode.DirCode_Up;

					m_owner = owner;
					m_type = Alien_Type.Type_BossAlien;

					AnimSet anim;
					// Both branches build a ping-pong live set at 0.12 s per frame and a one-frame
					// hit set, cut from different sheet layouts.
					if (SaveMgr.isRetroMode())
					{
						anim = new AnimSet( m_bitmap, 384, 128, 96, 128 );
						m_live_anim = addAnimSet( anim );
						anim.m_mode = AnimSet.AnimSetMode.ModePingPong;
						anim.m_frame_delay = 0.12f;
						anim.addFrameR( new iRect( 0,0, 96,128 ), 0 );
						anim.addFrameR( new iRect( 96,0, 96,128 ), 0 );
						anim.addFrameR( new iRect( 192,0, 96,128 ), 0 );

						anim = new AnimSet( m_bitmap, 384, 128, 96, 128 );
						m_hit_anim = addAnimSet( anim );
						anim.addFrameR( new iRect( 288,0, 96,128 ), 0 );
					}
					else
					{
						anim = new AnimSet( m_bitmap, 1024, 1024, 96, 128 );
						m_live_anim = addAnimSet( anim );
						anim.m_mode = AnimSet.AnimSetMode.ModePingPong;
						anim.m_frame_delay = 0.12f;
						anim.addFrameR( new iRect(  0,  0, 288,384 ), 0 );
						anim.addFrameR( new iRect(288,  0, 288,384 ), 0 );
						anim.addFrameR( new iRect(576,  0, 288,384 ), 0 );
						anim.addFrameR( new iRect(  0,384, 288,384 ), 0 );
						anim.addFrameR( new iRect(288,384, 288,384 ), 0 );

						anim = new AnimSet( m_bitmap, 1024, 1024, 96, 128 );
						m_hit_anim = addAnimSet( anim );
						anim.addFrameR( new iRect(576, 384, 288,384 ), 0 );
					}

					// The indices returned by addAnimSet are shifted down by one before they are
					// used as m_curr_anim.
					m_live_anim--;
					m_hit_anim--;

					// The boss starts by waiting 1 s, with five attack rounds until the next
					// pause.
					m_wait_rep = 5;
					m_state = BossState.State_Waiting;
					m_state_timer = 1.0f;
				}

				public override void process( float timestep )
				{
					// Set index 0 is advanced (frozen while waiting), and then the set to draw is
					// chosen.
					m_curr_anim = 0;

					AnimSet anim = m_animsets[m_curr_anim];

					if (m_state != BossState.State_Waiting)
					{
						anim.process( timestep );
					}

					m_curr_anim = m_live_anim;

					if (m_state != BossState.State_Dying)
					{
						if (m_damage_time > 0)
						{
							// The hit frame shows only for the first half of the flash: with 0.25
							// s, while more than 0.125 remains.
							if (m_damage_time > (BossCreatureDamageTime*0.5f))
							{
								m_curr_anim = m_hit_anim;
							}
							m_damage_time -= timestep;
						}
					}

					iRect lair_dims = m_owner.m_lair_dims;
					float px = Player.m_players[0].m_pos_x;
					float py = Player.m_players[0].m_pos_y;

					// Cycle: Waiting → Tracking → Attacking (3 s) → Retreating (1 s) → Tracking (3
					// s) and so on. m_wait_rep counts retreats 5→4→3→2→1, and the fifth retreat
					// goes to a 0.5 s wait and resets it to 5.
					switch ( m_state )
					{
						case BossState.State_Tracking:

							// Follows player 0 horizontally at a fixed speed and does not stop
							// exactly on the player's x.
							if (px > m_pos_x)
							{
								m_pos_x += BossTrackSpeed * timestep;
							}
							else if (px < m_pos_x)
							{
								m_pos_x -= BossTrackSpeed * timestep;
							}

							m_state_timer -= timestep;
							if ( m_state_timer <= 0 )
							{
								Game.play( SFX.SFX_EN_BOSS );
								m_state = BossState.State_Attacking;
								m_state_timer = 3.0f;
							}

						break;

						case BossState.State_Waiting:

							m_state_timer -= timestep;
							if ( m_state_timer <= 0 )
							{
								m_state = BossState.State_Tracking;
								m_state_timer = 1.0f;
								Game.play( SFX.SFX_EN_BOSS );
							}

						break;

						case BossState.State_Retreating:

							// Backs away toward smaller y.
							m_pos_y -= BossAttackSpeed * timestep;

							m_state_timer -= timestep;
							if ( m_state_timer <= 0 )
							{
								m_wait_rep--;
								if (m_wait_rep == 0)
								{
									m_wait_rep = 5;
									m_state = BossState.State_Waiting;
									m_state_timer = 0.5f;
								}
								else
								{
									m_state = BossState.State_Tracking;
									Game.play( SFX.SFX_EN_BOSS );
									m_state_timer = 3.0f;
								}
							}

						break;

						case BossState.State_Attacking:

							// Moves toward the half of the lair the player is in. A player above
							// the centre line draws the boss toward smaller y.
							if (py < (lair_dims.bottom+lair_dims.top)/2)
							{
								m_pos_y -= BossAttackSpeed * timestep;
							}
							else
							{
								m_pos_y += BossAttackSpeed * timestep;
							}

							m_state_timer -= timestep;
							if ( m_state_timer <= 0 )
							{
								m_state = BossState.State_Retreating;
								m_state_timer = 1.0f;
							}

						break;

						// Every 0.1 s an explosion is spawned within half a width or height of the
						// centre. Counts 2, 6, 10, 14 play the worm sound, and counts 3, 7, 11, 15
						// play the alien sound. The 16th explosion, after about 1.6 s, removes the
						// entity and notifies the owner.
						case BossState.State_Dying:

							m_damage_time += timestep;

							if (m_damage_time > 0.1f)
							{
								int wx = (m_ix>>16) + (int)(((float)AppMain.rnd.NextDouble()-0.5f)*m_width);
								int wy = (m_iy>>16) + (int)(((float)AppMain.rnd.NextDouble()-0.5f)*m_height);

								m_damage_time = 0;

								m_damage_cnt++;

								new Explosion( Explosion.Explosion_Type.Type_BigExplosion, wx, wy, 0 );

								if ((m_damage_cnt & 2) != 0)
								{
									if ((m_damage_cnt & 1) != 0)
									{
										Game.play( SFX.SFX_EN_DEATH_ALIEN );
									}
									else
									{
										Game.play( SFX.SFX_EN_DEATH_WORM );
									}
								}

								if (m_damage_cnt > 15)
								{
									if (m_owner != null)
									{
										m_owner.removeBossEntity( this );
									}
									m_remove = true;

									m_state = BossState.State_Dead;
								}
							}

						break;
					}

					// Clamps the centre so the sprite stays in the lair: x between left+48 and
					// right−48, y between top+64 and bottom−64. If the lair is too small, the left
					// or top limit wins.
					int rx = lair_dims.right - m_width/2;

					if (m_pos_x > rx)
					{
						m_pos_x = rx;
					}

					if ((lair_dims.left+m_width/2) > m_pos_x)
					{
						m_pos_x = (lair_dims.left+m_width/2);
					}

					int by = lair_dims.bottom - m_height/2;

					if (m_pos_y > by)
					{
						m_pos_y = by;
					}

					if ((lair_dims.top+m_height/2) > m_pos_y)
					{
						m_pos_y = (lair_dims.top+m_height/2);
					}

					// Rebuilds the fixed-point copy from the float position moved above.
					m_ix = (int)(m_pos_x*65536);
					m_iy = (int)(m_pos_y*65536);
				}

				/// <summary>
				/// Unlike the spinny pieces, the flash and sound restart only once the previous
				/// flash has ended. Health drops on every hit.
				/// </summary>
				public override bool damage( int damage_val, DamageType damage_type = DamageType.DamageType_Unspecified, int damage_parm = -1 )
				{
					if ((damage_type == DamageType.DamageType_Projectile) && (damage_parm == (int)Projectile.Projectile_Type.Type_Bullet))
					{
						m_owner.m_hit_by_bullet = true;
					}

					if ( m_ai_mode != AIMode.AIMode_Dying )
					{
						if (m_damage_time <= 0)
						{
							m_damage_time = BossCreatureDamageTime;

							Game.play( SFX.SFX_EN_DEATH_ALIEN );
						}

						m_health -= damage_val;
						if ( m_health <= 0 )
						{
							m_ai_mode = AIMode.AIMode_Dying;
							m_state = BossState.State_Dying;

							m_damage_time = 0;
							m_damage_cnt = 0;

							new Explosion( Explosion.Explosion_Type.Type_BigExplosion, m_ix>>16, m_iy>>16, 0 );
							return true;
						}
					}

					return false;
				}

				/// <summary>
				/// wx and wy are 16.16 fixed point, and range is in pixels, reduced by one first. A
				/// box test around the centre comes first. With width 96 and range 4 after the
				/// decrement, x must be within 52 pixels. The point then becomes sprite-relative
				/// pixels from the top-left and is tested against each hit rectangle grown by
				/// range.
				/// </summary>
				public override bool checkObjectCollision( int wx, int wy, int range )
				{
					range--;
					if ( m_ai_mode != AIMode.AIMode_Dying )
					{
						int colrange_x = (m_width >> 1) + range;
						int colrange_y = (m_height >> 1) + range;

						/* fixed */
						colrange_x <<= 16;
						colrange_y <<= 16;

						int dx = m_ix - wx;
						if (dx < 0) dx = -dx;
						if (dx < colrange_x)
						{
							int dy = m_iy - wy;
							if (dy < 0) dy = -dy;
							if (dy < colrange_y)
							{
								wx -= m_ix;
								wy -= m_iy;

								/* now into pixel coords */

								wx >>= 16;
								wy >>= 16;

								wx += m_width >> 1;
								wy += m_height >> 1;

								iRect rect = new iRect();

								for ( int i = 0; i < 4; i++ )
								{
									if ( m_colrects[i] == null )
									{
										break;
									}
									iRect mrect = m_colrects[i];
									rect.left = mrect.left - range;
									rect.right = mrect.right + range;
									rect.top = mrect.top - range;
									rect.bottom = mrect.bottom + range;
					 
									if(rect.isInside( wx, wy ) == true)
									{
										return true;
									}
								}
							}
						}
					}

					return false;
				}
			}

			/// <summary>
			/// Cleared when the entity removes itself or the boss is deleted.
			/// </summary>
			BossAlien m_entity = null;

			/// <summary>
			/// Static, so this state is shared by every BossAlien rather than stored per instance.
			/// </summary>
			static BossState m_state;

			static float m_state_timer;
			static int m_wait_rep;

			public override void process( float timestep )
			{
			}

			public override bool isDead()
			{
				if (m_entity != null)
				{
					return false;
				}

				return true;
			}

			/// <summary>
			/// Ignores the argument, because this boss has only one entity.
			/// </summary>
			public override void removeBossEntity( Alien boss )
			{
				m_entity = null;
			}

			public BossCreature( iRect lair_dims )
			{
				m_hit_by_bullet = false;
				m_lair_dims = lair_dims;

				int xc = (m_lair_dims.right + m_lair_dims.left) / 2;
				// Placed at the horizontal centre, 64 pixels below the top, which is exactly the
				// top clamp for a 128-pixel-tall sprite.
				int yc = m_lair_dims.top + 64;

				m_entity = new BossAlien( this, xc,yc );
			}

			public override void deleteme()
			{
				if (m_entity != null)
				{
					m_entity.m_remove = true;
					m_entity = null;
				}
			}

			~BossCreature()
			{
				deleteme();
			}

		}

		public static void enterWorld()
		{

		}

		/// <summary>
		/// Deleting and then clearing the boss lets a later triggerBoss start a new one.
		/// </summary>
		public static void leaveWorld()
		{
			if (m_the_boss != null)
			{
				m_the_boss.deleteme();
				m_the_boss = null;
			}
		}

		public static void destroyWorld()
		{
			if (m_the_boss != null)
			{
				m_the_boss.deleteme();
				m_the_boss = null;
			}
		}

		/// <summary>
		/// The achievement is granted once, on the frame the boss turns dead, and only for
		/// BossCreature and only if no bullet ever hit it.
		/// </summary>
		public static void processBoss( float frametime )
		{
			if (m_the_boss != null)
			{
				m_the_boss.process( frametime );

				if (m_was_dead == false)
				{
					if (m_the_boss.isDead())
					{
						if (m_the_boss.m_hit_by_bullet == false)
						{
							if (m_the_boss is BossCreature)
							{
								Achievements.accrueProgress( Achievements.AchId.WhosTheBoss, 1 );
							}
						}
					}
				}
				m_was_dead = m_the_boss.isDead();
			}
		}

		public static void initialise()
		{
		}

		public static void close()
		{
		}

		/// <summary>
		/// Returns false when there is no boss, so an absent boss never counts as defeated.
		/// </summary>
		public static bool isDead()
		{
			if (m_the_boss != null)
			{
				return m_the_boss.isDead();
			}
			return false;
		}
	}
}
