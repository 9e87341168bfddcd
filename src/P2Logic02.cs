/*
 * Runs one level's exit sequence as a small state machine. Both exit switches start armed, and the
 * first one triggered sets the two fire doors to opposite frames. Triggering the other switch then
 * arms the deck lift and starts a 45-second countdown. processLogic polls the triggers and moves
 * between states through setState, which performs all the side effects of entering a state.
 * getState and restoreState carry the state as a plain int, and restoring replays setState so
 * doors, arming and the countdown are rebuilt.
 */
namespace AlienBreed
{
public class P2Logic02 : GameLogic
{
    public TriggerObj m_deck_lift;
      
    public TriggerObj m_north_switch;
    public TriggerObj m_south_switch;
    
    public TriggerObj m_north_lift_door;
    public TriggerObj m_south_lift_door;
    
    public enum LogicState
    {
        State_None,
        State_NorthSwitch,
        State_SouthSwitch,
        State_DeckLift,
        
        State_Cnt
    }

    /// <summary>
    /// Current step; it is only changed inside setState, so the entry actions run with every
    /// change.
    /// </summary>
    LogicState m_state;
    
    public P2Logic02 ()
    {
        m_north_switch = TriggerObj.findTrigger("north_exit_switch",null,true);
        m_south_switch = TriggerObj.findTrigger("south_exit_switch",null,true);
        m_north_lift_door = TriggerObj.findTrigger("north_lift_door",null,true);
        m_south_lift_door = TriggerObj.findTrigger("south_lift_door",null,true);
        m_deck_lift = TriggerObj.findTrigger("deck_lift",null,true);
        
        setState(LogicState.State_None);
    }
    
    public override int getState()
    {
        return (int)m_state;
    }
    
    public override void restoreState(int state)
    {
        // An int outside the named states, or State_Cnt, is stored but hits the default branch,
        // and processLogic then makes no further transition.
        setState((LogicState)state);
    }
    
    void setState(LogicState state)
    {
        m_state = state;
        
        switch(m_state) {
            
            default:
                return;
                
            case LogicState.State_None:
                m_north_switch.setArmed(true);
                m_south_switch.setArmed(true);
                break;
                
            case LogicState.State_NorthSwitch:
                // The door position is divided by 16 with integer division to pick the cell for
                // the frame, e.g. m_x 328 gives 20. The two doors get opposite frames here and in
                // the south case.
                playAnimFrame("fire_door",m_south_lift_door.m_x/16,m_south_lift_door.m_y/16,1);
                playAnimFrame("fire_door",m_north_lift_door.m_x/16,m_north_lift_door.m_y/16,0);
                break;
                
            case LogicState.State_SouthSwitch:
                playAnimFrame("fire_door",m_south_lift_door.m_x/16,m_south_lift_door.m_y/16,0);
                playAnimFrame("fire_door",m_north_lift_door.m_x/16,m_north_lift_door.m_y/16,1);
                break;
                
            case LogicState.State_DeckLift:
                playAnimFrame("fire_door",m_south_lift_door.m_x/16,m_south_lift_door.m_y/16,0);
                playAnimFrame("fire_door",m_north_lift_door.m_x/16,m_north_lift_door.m_y/16,0);
                m_deck_lift.setArmed(true);
                // The snapshot is taken with the current world and deck IDs before saving is
                // switched off.
                SaveMgr.preserveState(Game.getWorldID(),Game.getDeckID());
                m_save_allowed = false;
			    Countdown.setCountdown(45.0f,false);
                break;
        }
    }
    
    public override void processLogic(float frametime)
    {
        if(SectionInGame.m_end_state!=SectionInGame.EndState.EndState_None ) {
			return;
			
		}
        
        switch(m_state) {
            
            default:
                break;
                
            case LogicState.State_None:
                // North is checked first, so if both switches report triggered on the same call
                // the north path wins.
                if(m_north_switch.isTriggered()) {
					setState(LogicState.State_NorthSwitch);
                }
                else if(m_south_switch.isTriggered()) {
					setState(LogicState.State_SouthSwitch);
				}
                
                break;
                
            case LogicState.State_NorthSwitch:
                if(m_south_switch.isTriggered()) {
					setState(LogicState.State_DeckLift);
				}
                
                break;
                
            case LogicState.State_SouthSwitch:
                if(m_north_switch.isTriggered()) {
					setState(LogicState.State_DeckLift);
				}
                
                break;
                
            case LogicState.State_DeckLift:
                // Reaching the lift is checked before the timer, so both on the same call count as
                // completion.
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
