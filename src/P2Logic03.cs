/*
 * Drives a boss level as a linear state machine. Switch 1 starts a 180-second countdown and spawns
 * the boss in one lair area. Switch 2 stops the timer and removes that boss, entering the lair
 * trigger spawns the boss again, and its death arms switch 3, which arms the deck lift under a
 * 90-second countdown. processLogic checks only the current state's trigger or condition and calls
 * setState, which sets door frames and runs the entry actions. State values are saved as ints
 * through getState and restoreState.
 */
namespace AlienBreed
{
public class P2Logic03 : GameLogic
{
    public TriggerObj m_deck_lift;
    
    public TriggerObj m_boss_lair;
    public TriggerObj m_boss_lair_0;
    
    public TriggerObj m_switch_1,m_switch_2,m_switch_3;
    
    public TriggerObj m_boss_door_1;
    public TriggerObj m_boss_door_2;
    public TriggerObj m_boss_door_3;
    public TriggerObj m_boss_door_4;
    public TriggerObj m_boss_door_5;
    public TriggerObj m_boss_door_6;
    
    public TriggerObj m_boss_door_7;
    
    public enum LogicState
    {
        State_None,
        State_Switch1,
        State_Switch2,
        State_BossLair,
        State_BossTriggered,
        State_Switch3,
        State_DeckLift,
        
        State_Cnt
    }

    LogicState m_state;
    
    public P2Logic03 ()
    {
        m_switch_1 = TriggerObj.findTrigger("countdown_switch_1",null,true);
        m_switch_2 = TriggerObj.findTrigger("countdown_switch_2",null,true);
        m_switch_3 = TriggerObj.findTrigger("countdown_switch_3",null,true);
        
        
        m_deck_lift = TriggerObj.findTrigger("deck_lift",null,true);
        m_boss_lair = TriggerObj.findTrigger("boss_lair",null,true);
        m_boss_lair_0 = TriggerObj.findTrigger("boss_lair_0",null,true);
        
        m_boss_door_1 = TriggerObj.findTrigger("boss_door_1",null,true);
        m_boss_door_2 = TriggerObj.findTrigger("boss_door_2",null,true);
        m_boss_door_3 = TriggerObj.findTrigger("boss_door_3",null,true);
        m_boss_door_4 = TriggerObj.findTrigger("boss_door_4",null,true);
        m_boss_door_5 = TriggerObj.findTrigger("boss_door_5",null,true);
        m_boss_door_6 = TriggerObj.findTrigger("boss_door_6",null,true);
        
        m_boss_door_7 = TriggerObj.findTrigger("boss_door_7",null,true);
        
        
        // State_None is skipped; the level begins with switch 1 armed.
        setState(LogicState.State_Switch1);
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
        
        // Door frames are applied cumulatively by comparing enum order, so any state, including
        // one passed to restoreState, also redoes the door changes of every earlier stage.
        // Example: State_Switch3 (5) passes the Switch2, BossLair and BossTriggered checks but not
        // DeckLift, so no frame is played for door 7.
        if((int)state>=(int)LogicState.State_Switch2) {
            playAnimFrame("short_fire_door",m_boss_door_1.m_x/16,m_boss_door_1.m_y/16,1);
            playAnimFrame("short_fire_door",m_boss_door_2.m_x/16,m_boss_door_2.m_y/16,1);
        }
        if((int)state>=(int)LogicState.State_BossLair) {
            playAnimFrame("short_fire_door",m_boss_door_3.m_x/16,m_boss_door_3.m_y/16,1);
            playAnimFrame("short_fire_door",m_boss_door_4.m_x/16,m_boss_door_4.m_y/16,1);
            playAnimFrame("short_fire_door",m_boss_door_5.m_x/16,m_boss_door_5.m_y/16,0);
        }
        if((int)state>=(int)LogicState.State_BossTriggered) {
            playAnimFrame("short_fire_door",m_boss_door_6.m_x/16,m_boss_door_6.m_y/16,1);
        }
        if((int)state>=(int)LogicState.State_DeckLift) {
            playAnimFrame("short_fire_door",m_boss_door_7.m_x/16,m_boss_door_7.m_y/16,0);
        }
   
        switch(state) {
            
            default:
                return;
                
            case LogicState.State_Switch1:
                m_switch_1.setArmed(true);
                	
                break;
                
            case LogicState.State_Switch2:
                // The snapshot for this stage is taken before saving is disabled; the same order
                // is used at BossLair and DeckLift.
                SaveMgr.preserveState(Game.getWorldID(),Game.getDeckID());
                m_save_allowed = false;
                    
                m_switch_2.setArmed(true);
				Countdown.setCountdown(180.0f,false);
				startBossMusic();    
			        
				// Spawns the boss inside the rectangle of the boss_lair_0 trigger, using its
				// position and size.
				Boss.triggerBoss(Boss.BossType.Type_BigAlien,m_boss_lair_0.m_x,m_boss_lair_0.m_y,
					m_boss_lair_0.m_w,m_boss_lair_0.m_h);
				
                break;
                
            case LogicState.State_BossLair:
                SaveMgr.preserveState(Game.getWorldID(),Game.getDeckID());
                m_save_allowed = false;
                
                Countdown.stopCountdown();
				// The countdown and the first boss from Switch2 are ended here before the lair
				// trigger is armed for the second encounter.
				Boss.leaveWorld();
				stopBossMusic();    
			        
                m_boss_lair.setArmed(true);
                   
                break;
                
            case LogicState.State_BossTriggered:
                startBossMusic();    
			        
				Boss.triggerBoss(Boss.BossType.Type_BigAlien,m_boss_lair.m_x,m_boss_lair.m_y,
					m_boss_lair.m_w,m_boss_lair.m_h); 
                                     
                break;
                
            case LogicState.State_Switch3:
                m_switch_3.setArmed(true);
                // Saving is allowed again only in this stage, between the lair boss's death and
                // the final countdown.
                m_save_allowed = true;

                break;
                
            case LogicState.State_DeckLift:
                SaveMgr.preserveState(Game.getWorldID(),Game.getDeckID());
                m_save_allowed = false;
                
				// The player gets 90 seconds to reach the lift; processLogic checks the countdown
				// again only in DeckLift.
				Countdown.setCountdown(90.0f,false);
                    
                m_deck_lift.setArmed(true);
                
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
                return;
                
            case LogicState.State_Switch1:
                if(m_switch_1.isTriggered()) {
					setState(LogicState.State_Switch2);
                } 
                
                break;
                
            case LogicState.State_Switch2:
                // Reaching switch 2 takes priority over the timer running out on the same call.
                if(m_switch_2.isTriggered()) {
					setState(LogicState.State_BossLair);
				} else if(Countdown.isFinished()) {
					SectionInGame.setLevelDestroyed();
				}
				else if(Boss.isDead()) {
					stopBossMusic();                    
				}                
                break;
                
            case LogicState.State_BossLair:
                if(m_boss_lair.isTriggered()) {
					setState(LogicState.State_BossTriggered);
				}
                   
                break;
                
            case LogicState.State_BossTriggered:
                // The lair boss must die before switch 3 is armed; the countdown was stopped at
                // BossLair and is not checked here, so there is no time limit.
                if(Boss.isDead()) {
					setState(LogicState.State_Switch3);
                    
            	} 
				
                break;
                
            case LogicState.State_Switch3:
                if(m_switch_3.isTriggered()) {
					setState(LogicState.State_DeckLift);
				} 
                
                break;
                
            case LogicState.State_DeckLift:
                // The lift is checked before the 90-second timer, so both on one call count as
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
