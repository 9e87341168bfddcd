using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
// PSM Specific Includes
#if PSM
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
#endif

namespace AlienBreed
{
	//-----------------------------------------------------------------------------

	public class TutLogic02 : GameLogic
	{
		//-----------------------------------------------------------------------------

		static public void cbPowerDomeShot( int id, int data, Object context )
		{
			Console.WriteLine("domeshot "+data);
			TutLogic02 logic = (TutLogic02)context;

			int state = logic.m_domes_destroyed | (1<<data);

			logic.playAnimFrame( "power_dome", 78, 69, 0 );
			logic.setState( state );
			logic.m_domes.setTriggered(true);
		}

		//-----------------------------------------------------------------------------

		public TriggerObj       m_deck_lift;
		public TriggerObj       m_domes;
		public int              m_domes_destroyed;

		//-----------------------------------------------------------------------------

		public	TutLogic02()
		{
			// Find triggers
			m_deck_lift = TriggerObj.findTrigger("deck_lift");
			m_domes_destroyed=0;
	
			int n=0;
			string s = "power_dome" + n;
			TriggerObj trig = TriggerObj.findTrigger( s );
			m_domes = trig;
			if (trig!=null)
			{
				ShootableManager.addShootable( ShootableManager.ShootableType.Type_CallBack, trig.m_x, trig.m_y, trig.m_w, trig.m_h, null
												, cbPowerDomeShot, n, this );
				trig.setArmed(true);
				trig.m_player_triggerable=false;
			}
		}

		//-----------------------------------------------------------------------------

		public override int getState()
		{
			return(m_domes_destroyed);
		}

		//-----------------------------------------------------------------------------

		public override void restoreState( int state )
		{
			setState(state);
			for (int i=0 ; i<1 ; i++)
			{
				if ((state&(1<<i)) != 0)
				{
					if (m_domes!=null)
					{
						playAnimFrame( "power_dome", 78, 69, 0 );
					}
				}
			}
		}

		//-----------------------------------------------------------------------------

		public void setState( int destroyed )
		{
			m_domes_destroyed = destroyed;
			if (m_domes_destroyed == 1)
			{
				// save AFTER we process the logic so we get the right state toggle for this skill
				SaveMgr.preserveState( Game.getWorldID(), Game.getDeckID() );
				// diable future saves in this level until finished
				m_save_allowed=false;

				m_deck_lift.setArmed(true);
				Countdown.setCountdown(120f,false);

				m_domes.setTriggered(true);
			}
			else
			{
				m_save_allowed=true;
			}
		}

		//-----------------------------------------------------------------------------

		public override void processLogic( float frametime )
		{
			if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
			{
				return;
			}
			if (m_deck_lift.isTriggered())
			{
				// end game
				SectionInGame.setLevelComplete();
			}
			else if ( Countdown.isFinished() == true )
			{
				SectionInGame.setLevelDestroyed();
			}
		}
	}

	//-----------------------------------------------------------------------------

	public class TutLogic03 : GameLogic
	{
		//-----------------------------------------------------------------------------

		public TriggerObj       m_deck_lift;

		//-----------------------------------------------------------------------------

		public	TutLogic03()
		{
			// Find triggers
			m_deck_lift = TriggerObj.findTrigger("deck_lift");
			m_deck_lift.setArmed(true);
		}

		//-----------------------------------------------------------------------------

		public override void processLogic( float frametime )
		{
			if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
			{
				return;
			}
			if (m_deck_lift.isTriggered() == true)
			{
				// end game
				SectionInGame.setLevelComplete();
			}
			else if ( Countdown.isFinished() == true )
			{
				SectionInGame.setLevelDestroyed();
			}
		}
	}

	//-----------------------------------------------------------------------------

	public class TutLogic04 : GameLogic
	{
		//-----------------------------------------------------------------------------

		public enum LogicState
		{
			State_None=0, // Waiting for 3 small doors to be closed
			State_BossEnabled=1, // Countdown has ended.  Waiting for players to enter boss lair.
			State_BossTriggered=2, // Players have entered lair.  Boss is tough.
			State_BossDead=3, // Boss is dead.  Waiting for players to enter final mega door.
			State_CountdownStarted=4,

			State_Cnt=5,
		};
	
		//-----------------------------------------------------------------------------

		private void applyMultiDoor( string trig_name, string anim_name, int anim_frame )
		{
			TriggerObj trig = null;
			while (true)
			{
				trig = TriggerObj.findTrigger( trig_name, trig, false );
				if (trig == TriggerObj.m_null_trigger)
				{
					break;
				}
				playAnimFrame( anim_name, trig.m_x / 16, trig.m_y / 16, anim_frame );
			}
		}
		
		//-----------------------------------------------------------------------------

		public TriggerObj       m_boss_lair;
		public TriggerObj       m_exit_switch;
		public TriggerObj       m_deck_lift;
		public TriggerObj[]     m_doors = new TriggerObj[3];
		public int              m_doors_closed;
		public LogicState       m_state;

		//-----------------------------------------------------------------------------

		public	TutLogic04()
		{
			// Find triggers
			m_boss_lair = TriggerObj.findTrigger( "boss_lair" );
			m_exit_switch = TriggerObj.findTrigger("exit_switch");
			m_deck_lift = TriggerObj.findTrigger("deck_lift");
			
			m_doors_closed=0;
			setState((int)LogicState.State_BossEnabled);

			TriggerObj trig=null;
			int n;
			for (n=0 ; n<3 ; n++)
			{
				trig = TriggerObj.findTrigger( "short_fire_door", trig ,false);
				if (trig==TriggerObj.m_null_trigger)
				{
					break;
				}
				m_doors[n] = trig;
			}

			// replay mashers animations
			TriggerObj msh_trig = TriggerObj.findTrigger("mashers");
			if (msh_trig!=null)
			{
				int dx=msh_trig.m_x >> 4;
				int dy=msh_trig.m_y >> 4;
				for (int h=0 ; h<(msh_trig.m_h>>4) ; h++)
				{
					AnimManager.AnimInst anim = AnimManager.addAnimInstance( Game.m_tilemap, "base", "mashers", dx, dy, true );
					anim.m_frame_ix=3-h;
					dy++;
				}
			}
		}

		//-----------------------------------------------------------------------------

		public override int getState()
		{
			return(m_doors_closed<<16 | (int)m_state);
		}

		//-----------------------------------------------------------------------------

		public override void restoreState( int state )
		{
			setState( state & 0xffff );

			m_doors_closed = state>>16;
			for (int i=0 ; i<3 ; i++)
			{
				if ((m_doors_closed&(1<<i)) != 0)
				{
					if (m_doors[i] != null)
					{
						playAnimFrame( "short_fire_door", m_doors[i].m_x / 16, m_doors[i].m_y / 16, 1 );
					}
				}
			}
		}

		//-----------------------------------------------------------------------------

		public void setState( int state )
		{
			m_state = (LogicState)state;
			switch ( m_state )
			{
				case LogicState.State_BossEnabled:
				{
					m_boss_lair.setArmed(true);
					break;
				}
				case LogicState.State_BossTriggered:
				{
					// save AFTER we process the logic so we get the right state toggle for this skill
					SaveMgr.preserveState( Game.getWorldID(), Game.getDeckID() );
					// diable future saves in this level until finished
					m_save_allowed=false;

					GameLogic.startBossMusic();

					Boss.triggerBoss( Boss.BossType.Type_BigAlien, m_boss_lair.m_x, m_boss_lair.m_y, m_boss_lair.m_w, m_boss_lair.m_h );

					// Close entry doors to lair
					applyMultiDoor("boss_entry_door", "fire_door", 1 );
					break;
				}
				case LogicState.State_BossDead:
				{
					m_exit_switch.setArmed(true);

					// Open doors to allow entry to exit door
					applyMultiDoor("boss_exit_door_long", "fire_door", 0 );
					applyMultiDoor("boss_exit_door", "short_fire_door", 0 );
					break;
				}
				case LogicState.State_CountdownStarted:
				{
					m_deck_lift.setArmed(true);
					Countdown.setCountdown(60f,false);
					break;
				}
			}
		}

		//-----------------------------------------------------------------------------

		public override void processLogic( float frametime )
		{
			if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
			{
				return;
			}
			switch ( m_state )
			{
				// Wait for all doors to close
				case LogicState.State_None: 				
				{
					int n;
					for (n=0 ; n<3 ; n++)
					{
						if (m_doors[n]==null)
						{
							// not used in this iteration of the map
							continue;
						}
						if (((1<<n)&m_doors_closed) == 0)
						{
							if (m_doors[n].isTriggered() == true)
							{
								// door has closed
								m_doors_closed |= (1<<n);

								if (m_doors_closed == 7)
								{
									setState((int)LogicState.State_BossEnabled);
									// save AFTER we process the logic so we get the right state toggle for this skill
									SaveMgr.preserveState( Game.getWorldID(), Game.getDeckID() );
								}
								else
								{
									m_save_allowed=true;
								}
							}
						}
					}
					break;
				}

				// Wait for player to enter the boss lair, then start fight
				case LogicState.State_BossEnabled:				
				{
					if (m_boss_lair.isTriggered() == true)
					{
						setState((int)LogicState.State_BossTriggered);
						SaveMgr.preserveState( Game.getWorldID(), Game.getDeckID() );
					}
					break;
				}

				// Wait for boss to die
				case LogicState.State_BossTriggered:				
				{
					if (Boss.isDead()==true)
					{
						setState((int)LogicState.State_BossDead);
						SaveMgr.preserveState( Game.getWorldID(), Game.getDeckID() );
					}
					break;
				}

				// Wait for player to enter last part of level, to go to lift
				case LogicState.State_BossDead:
				{
					if (m_exit_switch.isTriggered() == true)
					{
						setState((int)LogicState.State_CountdownStarted);
						SaveMgr.preserveState( Game.getWorldID(), Game.getDeckID() );
					}
					break;
				}

				// Wait to be teleported to next level.
				case LogicState.State_CountdownStarted:
				{
					if (m_deck_lift.isTriggered() == true)
					{
						// end game
						SectionInGame.setLevelComplete();
					}
					else if ( Countdown.isFinished() == true )
					{
						SectionInGame.setLevelDestroyed();
					}

					break;
				}
			}
		}
	}
}
