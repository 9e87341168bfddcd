/*
 * Runs a timed switch level as a state machine. Countdown switch 1 starts a 60-second countdown
 * during which exit switches 3 and 4 must both be triggered. Countdown switch 2 then starts
 * another 60 seconds to reach the deck lift. Exit switches 1 and 2 only change the boss door
 * frames and do not gate any transition. setState sets cumulative door and switch frames from the
 * enum order and runs the entry actions; processLogic polls the current state's triggers, and
 * restoreState replays setState from a saved int.
 */
namespace AlienBreed
{
public class P2Logic04 : GameLogic
{
    public TriggerObj m_deck_lift;
      
    public TriggerObj m_cswitch_1;
    public TriggerObj m_cswitch_2;
    
    public TriggerObj m_switch_1;
    public TriggerObj m_switch_2;
    public TriggerObj m_switch_3;
    public TriggerObj m_switch_4;
    
    public TriggerObj m_boss_door_1;
    public TriggerObj m_boss_door_2;
    
    public enum LogicState
    {
        State_None,
        State_CSwitch1,
        State_Countdown1,
        State_CSwitch2,
        State_DeckLift,
        
        State_Cnt
    }

    LogicState m_state;
    
    public P2Logic04 ()
    {
        m_cswitch_1 = TriggerObj.findTrigger("countdown_switch_1",null,true);
        m_cswitch_2 = TriggerObj.findTrigger("countdown_switch_2",null,true);
        
        m_switch_1 = TriggerObj.findTrigger("exit_switch_1",null,true);
        m_switch_2 = TriggerObj.findTrigger("exit_switch_2",null,true);
        m_switch_3 = TriggerObj.findTrigger("exit_switch_3",null,true);
        m_switch_4 = TriggerObj.findTrigger("exit_switch_4",null,true);
        
        m_deck_lift = TriggerObj.findTrigger("deck_lift",null,true);
        
        m_boss_door_1 = TriggerObj.findTrigger("boss_door_1",null,true);
        m_boss_door_2 = TriggerObj.findTrigger("boss_door_2",null,true);

        setState(LogicState.State_CSwitch1);
    }
    
    public override int getState()
    {
        return (int)m_state;
    }
    
    public override void restoreState(int state)
    {
        setState((LogicState)state);
    }
    
    void setState(LogicState state)
    {
        m_state = state;
        
        // Frames are keyed on enum order, so a restored state rebuilds the earlier changes.
        // CSwitch2 or later plays boss_exit_door_open on door 1 and on door 2, both at its own row
        // and two rows above (an m_y of 160 gives rows 10 and 8).
        if((int)state>=(int)LogicState.State_CSwitch2) {
            playAnimFrame("boss_exit_door_open",m_boss_door_1.m_x/16,m_boss_door_1.m_y/16,0);
          	playAnimFrame("boss_exit_door_open",m_boss_door_2.m_x/16,m_boss_door_2.m_y/16-2,0);
            playAnimFrame("boss_exit_door_open",m_boss_door_2.m_x/16,m_boss_door_2.m_y/16,0);
        }
        
        // Countdown switch 1 shows its off frame from Countdown1 on, and switch 2 from DeckLift
        // on.
        if((int)state>=(int)LogicState.State_Countdown1) {
          	playAnimFrame("countdown_switch_off",m_cswitch_1.m_x/16,m_cswitch_1.m_y/16,0);
        }
        if((int)state>=(int)LogicState.State_DeckLift) {
      		playAnimFrame("countdown_switch_off",m_cswitch_2.m_x/16,m_cswitch_2.m_y/16,0);
        }
        
        switch(state) {
            
            default:
                return;
                
            case LogicState.State_CSwitch1:
                m_cswitch_1.setArmed(true);
                
                // The exit switches are armed here, before the countdown, not when Countdown1
                // begins.
                m_switch_1.setArmed(true);
                m_switch_2.setArmed(true);
                m_switch_3.setArmed(true);
                m_switch_4.setArmed(true);
                break;
                
            case LogicState.State_Countdown1:
                SaveMgr.preserveState(Game.getWorldID(),Game.getDeckID());
                m_save_allowed = false;
                // The snapshot is taken before saving is disabled, then 60 seconds are given to
                // finish the exit switches.
                Countdown.setCountdown(60.0f,false);
        
                break;
                
            case LogicState.State_CSwitch2:
                Countdown.stopCountdown();
                // The timer is stopped and saving is allowed again between the two timed stages;
                // the lift is armed now, but processLogic only checks it in DeckLift.
                m_save_allowed = true;
                    
                m_cswitch_2.setArmed(true);
                m_deck_lift.setArmed(true);
                break;
                    
            case LogicState.State_DeckLift:
                SaveMgr.preserveState(Game.getWorldID(),Game.getDeckID());
                m_save_allowed = false;
                Countdown.setCountdown(60.0f,false);

                break;
        }
    }

    public override void processLogic(float frametime)
    {
        if(SectionInGame.m_end_state!=SectionInGame.EndState.EndState_None) {
			return;
			
		}
        
        switch(m_state) {
            
            default:
                break;
                
            case LogicState.State_CSwitch1:
                if(m_cswitch_1.isTriggered()) {
					setState(LogicState.State_Countdown1);
                }
                
                break;
                
            case LogicState.State_Countdown1:
            	// Replays the door frames on every call while both switches stay triggered. Only
            	// the row two above door 2 is drawn here; the frame at door 2's own row is played
            	// by setState on entering CSwitch2.
            	if(m_switch_1.isTriggered()&&m_switch_2.isTriggered()) {
                   	playAnimFrame("boss_exit_door_open",m_boss_door_1.m_x/16,m_boss_door_1.m_y/16,0);
                 	playAnimFrame("boss_exit_door_open",m_boss_door_2.m_x/16,m_boss_door_2.m_y/16-2,0);
                }
        		// Switches 3 and 4 together end the countdown stage, and they are checked before
        		// the timer so both on one call still advance.
        		if(m_switch_3.isTriggered()&&m_switch_4.isTriggered()) {
					setState(LogicState.State_CSwitch2);
				}
				else if(Countdown.isFinished()) {	
					SectionInGame.setLevelDestroyed();
                    
				}
                
                break;
                
            case LogicState.State_CSwitch2:
                if(m_cswitch_2.isTriggered()) {
					setState(LogicState.State_DeckLift);
				}   
                break;
                
            case LogicState.State_DeckLift:
                // The lift is checked before the second 60-second timer.
                if(m_deck_lift.isTriggered()) {
					SectionInGame.setLevelComplete();
				}
                else if(Countdown.isFinished()) {
                    SectionInGame.setLevelDestroyed();
                }
                
                break;
        }
    }
    
}

}
