/*
 * Runs a level's scripted boss sequence as a state machine: waiting at the lair, the boss fight,
 * boss dead, and the escape countdown. The constructor looks up named triggers and enters
 * State_None. processLogic polls the one condition that matters in the current state and calls
 * setState to advance. setState stores the state and runs that state's entry actions, so
 * restoreState, given the integer from getState, replays only the saved state's entry actions.
 */
namespace AlienBreed
{
    public class ABLogic03 : GameLogic
    {
        public TriggerObj m_boss_lair;
        public TriggerObj m_exit_switch;
        public TriggerObj m_deck_lift;
        public TriggerObj m_boss_exit_door;
        public TriggerObj m_boss_entry_door;

        LogicState m_state;

        public ABLogic03()
        {
            m_boss_lair = TriggerObj.findTrigger("boss_lair");
            m_exit_switch = TriggerObj.findTrigger("exit_switch");
            m_deck_lift = TriggerObj.findTrigger("deck_lift");
            m_boss_exit_door = TriggerObj.findTrigger("boss_exit_door");
            m_boss_entry_door = TriggerObj.findTrigger("boss_entry_door");
            setState(LogicState.State_None);
        }

        override public int getState()
        {
            return (int)m_state;
        }

        override public void restoreState(int state)
        {
            setState((LogicState)state);
        }

        /// <summary>
        /// Entry actions run on every call, including from restoreState, so reloading in
        /// State_CountdownStarted restarts the countdown at its full length.
        /// </summary>
        void setState(LogicState state)
        {
            m_state = state;

            switch (m_state) {
            case LogicState.State_None:
                m_boss_lair.setArmed(true);
                break;
            case LogicState.State_BossTriggered:
                // A snapshot is taken for the current world and deck before saving is turned off
                // for the fight.
                SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());
                m_save_allowed = false;

                startBossMusic();

                Boss.triggerBoss(Boss.BossType.Type_BigAlien, m_boss_lair.m_x, m_boss_lair.m_y, m_boss_lair.m_w, m_boss_lair.m_h);
                // Trigger positions are divided by 16 to give the animation position, so an m_x of
                // 320 plays at 20.
                playAnimFrame("short_fire_door", m_boss_entry_door.m_x / 16, m_boss_entry_door.m_y / 16, 1);
                break;
            case LogicState.State_BossDead:
                playAnimFrame("boss_exit_door_open", m_boss_exit_door.m_x / 16, m_boss_exit_door.m_y / 16, 0);
                m_exit_switch.setArmed(true);
                break;
            case LogicState.State_CountdownStarted:
                SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());
                m_save_allowed = false;

                playAnimFrame("boss_exit_door_open", m_boss_exit_door.m_x / 16, m_boss_exit_door.m_y / 16, 0);
                playAnimFrame("short_fire_door", m_boss_entry_door.m_x / 16, m_boss_entry_door.m_y / 16, 0);
                m_deck_lift.setArmed(true);
                Countdown.setCountdown(90.0f, false);
                break;
            }
        }

        override public void processLogic(float frametime)
        {
            // Once the section has any end state other than EndState_None, no further transitions
            // or level-end calls are made.
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
                return;

            switch (m_state) {
            case LogicState.State_None:
                if (m_boss_lair.isTriggered()) {
                    setState(LogicState.State_BossTriggered);
                    // Returning after a transition means the new state's condition is first
                    // checked on the next call.
                    return ;
                }
                break;
            case LogicState.State_BossTriggered:
                if (Boss.isDead()) {
                    setState(LogicState.State_BossDead);
                    return ;
                }
                break;
            case LogicState.State_BossDead:
                if (m_exit_switch.isTriggered()) {
                    setState(LogicState.State_CountdownStarted);
                    return ;
                }
                break;
            case LogicState.State_CountdownStarted:
                // The lift is checked first, so if it is triggered on the same call that the
                // countdown finishes, the level completes instead of being destroyed.
                if (m_deck_lift.isTriggered())
                    SectionInGame.setLevelComplete();
                else if (Countdown.isFinished())
                    SectionInGame.setLevelDestroyed();
                break;
            }
        }

        enum LogicState
        {
            State_None,
            State_BossTriggered,
            State_BossDead,
            State_CountdownStarted,
            State_Cnt
        }
    }
}
