/*
 * Runs a level's boss sequence with three live states: waiting at the lair, the boss fight, and
 * the escape countdown. Boss death leads straight to the countdown. The constructor also places
 * tendril animations. processLogic polls the current state's condition and calls setState, which
 * stores the state and runs its entry actions. restoreState replays only the saved state's entry
 * actions.
 */
namespace AlienBreed
{
	public class ABLogic06 : GameLogic
	{
		public TriggerObj m_boss_lair;
		public TriggerObj m_deck_lift;
		public TriggerObj m_lair_entry_door;
		public TriggerObj m_lair_exit_door;

        LogicState m_state;

        public ABLogic06()
        {
            m_boss_lair = TriggerObj.findTrigger("boss_lair");
            m_deck_lift = TriggerObj.findTrigger("deck_lift");
            m_lair_entry_door = TriggerObj.findTrigger("lair_entry_door");
            m_lair_exit_door = TriggerObj.findTrigger("lair_exit_door");

            {
                // Eight tendril animations are placed at fixed tile positions. Four go along row
                // 54 at columns 46, 48, 50 and 52 with start frames 0, 2, 4 and 6 to stagger them.
                // Four go along row 66, and their start frame is not set here.
                AnimManager.AnimInst anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 46, 54, true);
                anim.m_frame_ix = 0;
                anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 48, 54, true);
                anim.m_frame_ix = 2;
                anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 50, 54, true);
                anim.m_frame_ix = 4;
                anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 52, 54, true);
                anim.m_frame_ix = 6;

                anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 30, 66, true);
                anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 32, 66, true);
                anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 38, 66, true);
                anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 40, 66, true);
            }

            setState(LogicState.State_None);
        }

        public enum LogicState
        {
            State_None,
			State_BossTriggered,
            State_CountdownStarted,
            State_Cnt
        }

        override public int getState()
        {
            return (int)m_state;
        }

        override public void restoreState(int state)
        {
            setState((LogicState)state);
        }

        void setState(LogicState state)
        {
            m_state = state;

            switch (m_state) {
            case LogicState.State_None:
                // Only the lair trigger is armed at the start.
                m_boss_lair.setArmed(true);
                break;
            case LogicState.State_BossTriggered:
                SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());
                m_save_allowed = false;

                startBossMusic();

                Boss.triggerBoss(Boss.BossType.Type_BigAlien, m_boss_lair.m_x, m_boss_lair.m_y, m_boss_lair.m_w, m_boss_lair.m_h);
                // lair_entry_close plays at frame 0 on the entry door as the fight starts.
                playAnimFrame("lair_entry_close", m_lair_entry_door.m_x / 16, m_lair_entry_door.m_y / 16, 0);
                break;
            case LogicState.State_CountdownStarted:
                SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());
                m_save_allowed = false;

                m_deck_lift.setArmed(true);
                // Restoring into this state arms the lift again and restarts the 60.0 countdown
                // from the beginning.
                Countdown.setCountdown(60.0f, false);
                playAnimFrame("lair_exit_open", m_lair_exit_door.m_x / 16, m_lair_exit_door.m_y / 16, 0);
                break;
            }
        }

        override public void processLogic(float frametime)
        {
            // No transitions or level-end calls are made once the section has an end state.
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
                return;

            switch (m_state) {
            case LogicState.State_None:
                if (m_boss_lair.isTriggered()) {
                    setState(LogicState.State_BossTriggered);
                    return;
                }
                break;
            case LogicState.State_BossTriggered:
                if (Boss.isDead()) {
                    // With no boss-dead state, boss death starts the escape directly, so there is
                    // no exit switch to press.
                    setState(LogicState.State_CountdownStarted);
                    return;
                }
                break;
            case LogicState.State_CountdownStarted:
                // The lift wins over the countdown, so reaching it on the call the timer ends
                // completes the level.
                if (m_deck_lift.isTriggered()) {
                    SectionInGame.setLevelComplete();
                    return;
                }
                if (Countdown.isFinished())
                    SectionInGame.setLevelDestroyed();
                break;
            }
        }
    }
}
