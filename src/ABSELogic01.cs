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

	public class ABSELogic01 : GameLogic
	{
		//-----------------------------------------------------------------------------

		public TriggerObj	m_deck_lift;

		//-----------------------------------------------------------------------------

		public ABSELogic01()
		{
			// Find triggers
			m_deck_lift = TriggerObj.findTrigger("deck_lift");
			m_deck_lift.setArmed(true);
		}

		//-----------------------------------------------------------------------------

		public override void processLogic(float frametime)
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
		}
	}

	//-----------------------------------------------------------------------------

	public class ABSELogic02 : GameLogic
	{
		//-----------------------------------------------------------------------------

		static private void cbPowerDomeShot( int id, int data, Object context )
		{
			ABSELogic02 logic = (ABSELogic02)context;

			int state = logic.m_domes_destroyed | (1<<data);

			logic.playAnimFrame( "power_dome", logic.m_dome_positions_x[data], logic.m_dome_positions_y[data], 0 );
			logic.m_domes[data].setTriggered(true);
			logic.setState( state );
		}

		//-----------------------------------------------------------------------------

		public TriggerObj[]     m_domes = new TriggerObj[4];
		public TriggerObj       m_deck_lift;
		private int             m_domes_destroyed;
		private int[]           m_dome_positions_x = new int[4];
		private int[]           m_dome_positions_y = new int[4];

		//-----------------------------------------------------------------------------

		public	ABSELogic02()
		{
			// estimate positions of domes in ABSELEVEL2
			int[]   dome_positions_x = new int[4] {60, 9, 58,109};
			int[]   dome_positions_y = new int[4] {11,45, 84, 48};

			// Find triggers
			m_deck_lift = TriggerObj.findTrigger("deck_lift");
			m_domes_destroyed=0;
	
			for (int n=0 ; n<4 ; n++)
			{
				string s = "power_dome" + n;
				TriggerObj trig = TriggerObj.findTrigger( s );
				m_domes[n] = trig;
				if (trig!=null)
				{
					ShootableManager.addShootable( ShootableManager.ShootableType.Type_CallBack, trig.m_x, trig.m_y, trig.m_w, trig.m_h, null
													, cbPowerDomeShot, n, this );
					trig.setArmed(true);
					trig.m_player_triggerable=false;

					// find nearest animation position to the dome
					int best=-1;
					int dist=int.MaxValue;
					for (int i=0 ; i<4 ; i++)
					{
						int d = (dome_positions_x[i] - (trig.m_x/16)) * (dome_positions_x[i] - (trig.m_x/16))
							  + (dome_positions_y[i] - (trig.m_y/16)) * (dome_positions_y[i] - (trig.m_y/16));

						if (d < dist)
						{
							dist = d;
							best=i;
						}
					}
					if (best!=-1)
					{
						m_dome_positions_x[n] = dome_positions_x[best];
						m_dome_positions_y[n] = dome_positions_y[best];
					}
				}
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
			for (int i=0 ; i<4 ; i++)
			{
				if ((state&(1<<i)) != 0)
				{
					if (m_domes[i]!=null)
					{
						playAnimFrame( "power_dome", m_dome_positions_x[i], m_dome_positions_y[i], 0 );
						m_domes[i].setTriggered(true);
					}
				}
			}
		}

		//-----------------------------------------------------------------------------

		private void setState( int destroyed )
		{
			m_domes_destroyed = destroyed;
			if (m_domes_destroyed == 15)
			{
				// save AFTER we process the logic so we get the right state toggle for this skill
				SaveMgr.preserveState( Game.getWorldID(), Game.getDeckID() );
				// diable future saves in this level until finished
				m_save_allowed=false;

				m_deck_lift.setArmed(true);
				Countdown.setCountdown(60f,false);
			}
			else
			{
				m_save_allowed=true;
			}
		}

		//-----------------------------------------------------------------------------

		public override void processLogic(float frametime)
		{
			if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
			{
				return;
			}
			if (m_deck_lift.isTriggered()==true)
			{
				// end game
				SectionInGame.setLevelComplete();
			}
			else if ( Countdown.isFinished() == true )
			{
				SectionInGame.setLevelDestroyed();
			}
		}
	};
}
