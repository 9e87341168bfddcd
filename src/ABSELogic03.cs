using System;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed
{
    /// <summary>
    /// Bit i of m_doors_closed marks m_doors[i] as shut. Once all three bits are set, the lift is
    /// armed and the countdown starts.
    /// </summary>
    public class ABSELogic03 : GameLogic
    {
        public TriggerObj m_deck_lift = null;
        public TriggerObj[] m_doors = new TriggerObj[3];

        /// <summary>
        /// Holds values 0 to 7. For example, 5 means doors 0 and 2 are shut.
        /// </summary>
        private int m_doors_closed = 0;

        //
        public ABSELogic03()
        {
            // get the lift trigger right at the beginning
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);

            // find our door triggers
            m_doors_closed = 0;
            // Each search starts after the previous match, so the three calls return three
            // different short_fire_door triggers.
            TriggerObj last = null;
            for (int i = 0; i < 3; ++i)
            {
				last = TriggerObj.findTrigger("short_fire_door", last, true);

                //if we've run out of doors before we've got 3 then we'll return
                if (last == TriggerObj.m_null_trigger)
				{
					// Returning here leaves the remaining m_doors slots null. processLogic and
					// restoreState both test for null before using a slot.
					return;
				}

                // otherwise we have got one
				m_doors[i] = last;
                // Armed so that isTriggered can report the door as shut.
                m_doors[i].setArmed(true);

                // we aint interested in the player trying to open one of these normally. set this to zero if meant to be auto-openable
                // setting it to false means when pressed it wont look to change the door
                m_doors[i].m_player_triggerable = false;
            }
        }

        //
        public override int getState()
        {
            // The bitmask itself is the saved state.
            return m_doors_closed;
        }

        //We restore the door state by resetting the saved state and
        //Then for the ids we have calculated based on the state flag 'bitfield'
        public override void restoreState(int state)
        {
			// Runs first, so the mask, the save flag and the countdown are in place before the
			// door frames are replayed. Restoring 7 re-arms the lift and starts the 40 countdown
			// again.
			setState(state);

			// (state >> i) % 2 tests bit i. For example, state 6 replays doors 1 and 2.
			for (int i = 0;i < 4;++i)
			{
                //if the saved state has shutdown a door
				//and door is not null
				if ((state >> i) % 2 !=0 && m_doors[i] != null)
				{
                    //we set the animation frame for that door
					playAnimFrame("short_fire_door", m_doors[i].m_x/16, m_doors[i].m_y/16, 1);
					
                    //and trigger the door so he can leave its already open!
					m_doors[i].setTriggered(true);
				}
			}
        }

        //set the game state DATA but and the necessary logic to say
        //if we're finished with the level or not //based on a binary encoding
        private void setState(int doors_closed)
        {
            // Assigned before the test below so that the test and getState see the new mask.
            m_doors_closed = doors_closed;

			//if all 3 doors are in now shutdown mode
            if (m_doors_closed == ((1 << 0) | (1 << 1) | (1 << 2)))
            {
				//save that state in the save manager
                SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                // Saves stay off from here. The else branch turns them back on, so restoring a
                // partial mask allows saving again.
                GameLogic.m_save_allowed = false;

                //and force the player to go to the lift at the end
                m_deck_lift.setArmed(true);
                // THOR can leave when ever they like in the original ABSE
                Countdown.setCountdown(40.0f, false);
            }
            else
            {
                // its save time if on the level otherwise its not
                GameLogic.m_save_allowed = true;
            }
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                // Once the level has ended, no further end call or door update happens.
                return;
            }

            // if the lift has been triggered then the level is done
            if (m_deck_lift.isTriggered())
            {
                // Returning skips both the door scan and the countdown test, so reaching the lift
                // on the timer's last frame completes the level.
                SectionInGame.setLevelComplete();
                return;
            }
            // otherwise check to see if more doors have been closed because of the player
            else
            {
                // if a door has been triggered then set the door state so they don't repeat
                for (int i = 0; i < 3; ++i)
                {
                    // Skipping doors whose bit is already set means setState, and its checkpoint
                    // at 7, runs once per door. m_doors_closed is read fresh on each pass, so two
                    // doors shut in one frame both land. For example, 3 then door 2 gives 7.
                    if (m_doors[i] != null && (m_doors_closed & (1 << i)) == 0 &&
                       m_doors[i].isTriggered())
                    {
                        // Reaching 7 here is what arms the lift and starts the countdown.
                        setState(m_doors_closed | (1 << i));
                    }
                }
            }

            // if the countdown has finished THOR has blown so game over
            if (Countdown.isFinished())
            {
                // Reached only on frames where the lift was not triggered.
                SectionInGame.setLevelDestroyed();
            }
        }
    }

    /// <summary>
    /// Lift-only deck. getState is not overridden and there is no state to restore.
    /// </summary>
    public class ABSELogic04 : GameLogic
    {
        public TriggerObj m_deck_lift = null;

        //
        public ABSELogic04()
        {
            // get the arm the lift trigger right at the beginning
            m_deck_lift = TriggerObj.findTrigger("deck_lift",null, true);
            // Armed from the start, so the deck can be left at any time.
            m_deck_lift.setArmed(true);
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            // if the lift has been triggered then the level is done
            if (m_deck_lift.isTriggered())
            {
                SectionInGame.setLevelComplete();
            }
        }
    }

    public class ABSELogic05 : GameLogic
    {
        /// <summary>
        /// Saved as ints via getState, so the member order is the save format.
        /// </summary>
        public enum LogicState
        {
            State_None,
            State_BossTriggered,
            State_CountdownStarted,
            State_Cnt
        }

        public TriggerObj m_boss_lair = null;
        public TriggerObj m_deck_lift = null;
        public TriggerObj m_lair_entry_door = null;

        private LogicState m_state;

        //
        public ABSELogic05()
        {
            // get the triggers right at the beginning
            m_boss_lair = TriggerObj.findTrigger("boss_lair", null, true);
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);
            // Used only for its position when the lair_door frame is set.
            m_lair_entry_door = TriggerObj.findTrigger("lair_entry_door", null, true);

            setState(LogicState.State_None);
        }

        //
        public override int getState()
        {
            return (int)m_state;
        }

        //
        public override void restoreState(int state)
        {
            setState((LogicState)state);
        }

        //
        private void setState(LogicState state)
        {
            m_state = state;

            switch (state)
            {
                case LogicState.State_None:
                    {
                        m_boss_lair.setArmed(true);
                    }
                    break;

                case LogicState.State_BossTriggered:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        // Restoring into State_BossTriggered runs this case again, which restarts
                        // the music and calls triggerBoss again.
                        GameLogic.startBossMusic();

                        // start the boss up
                        Boss.triggerBoss(Boss.BossType.Type_BigAlien, m_boss_lair.m_x, m_boss_lair.m_y,
                            m_boss_lair.m_w, m_boss_lair.m_h);

                        // open the entry door
                        playAnimFrame("lair_door", m_lair_entry_door.m_x / 16, m_lair_entry_door.m_y / 16, 1);
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        m_deck_lift.setArmed(true);
                        // The int literal passes to setCountdown just like the float values used
                        // elsewhere.
                        Countdown.setCountdown(99, false);

                        // close the entry door
                        playAnimFrame("lair_door", m_lair_entry_door.m_x / 16, m_lair_entry_door.m_y / 16, 0);
                    }
                    break;

            }   
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            switch (m_state)
            {
                case LogicState.State_None:
                    {
                        if (m_boss_lair.isTriggered())
                        {
                            // No return is needed. The switch ends after this case, so the new
                            // state is first polled next frame.
                            setState(LogicState.State_BossTriggered);
                        }
                    }
                    break;

                case LogicState.State_BossTriggered:
                    {
                        if (Boss.isDead())
                        {
                            setState(LogicState.State_CountdownStarted);
                        }
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        // if the lift has been triggered then the level is done
                        if (m_deck_lift.isTriggered())
                        {
                            // The lift is tested before the timer, so it wins when both happen on
                            // one frame.
                            SectionInGame.setLevelComplete();
                        }
                        // if the count has finished it blows up
                        else if (Countdown.isFinished())
                        {
                            SectionInGame.setLevelDestroyed();
                        }
                    }
                    break;
            }
        }
    }

    public class ABSELogic06 : GameLogic
    {
        public TriggerObj m_deck_lift = null;

        //
        public ABSELogic06()
        {
            // get the arm the lift trigger right at the beginning
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);
            // Armed from the start. This deck has no other logic.
            m_deck_lift.setArmed(true);
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            // if the lift has been triggered then the level is done
            if (m_deck_lift.isTriggered())
            {
                SectionInGame.setLevelComplete();
            }
        }
    }

    public class ABSELogic07 : GameLogic
    {
        public enum LogicState
        {
            State_None,
            State_BossTriggered,
            State_CountdownStarted,
            State_Cnt
        }

        public TriggerObj m_boss_lair = null;
        public TriggerObj m_deck_lift = null;
        public TriggerObj m_lair_entry_door = null;

        private LogicState m_state;

        //
        public ABSELogic07()
        {
            // get the triggers right at the beginning
            m_boss_lair = TriggerObj.findTrigger("boss_lair", null, true);
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);
            // This field is filled from the lair_exit_door trigger. Its position places the
            // fire_door frame when the countdown starts.
            m_lair_entry_door = TriggerObj.findTrigger("lair_exit_door", null, true);
            
            setState(LogicState.State_None);
        }

        //
        public override int getState()
        {
            return (int)m_state;
        }

        //
        public override void restoreState(int state)
        {
            setState((LogicState)state);
        }

        //
        private void setState(LogicState state)
        {
            m_state = state;

            switch (state)
            {
                case LogicState.State_None:
                    {
                        m_boss_lair.setArmed(true);
                    }
                    break;

                case LogicState.State_BossTriggered:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        // Unlike State_BossTriggered in ABSELogic05, no door frame is set when the
                        // boss starts here.
                        GameLogic.startBossMusic();

                        // start the boss up
                        Boss.triggerBoss(Boss.BossType.Type_BigAlien, m_boss_lair.m_x, m_boss_lair.m_y,
                            m_boss_lair.m_w, m_boss_lair.m_h);
                    }
                    
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        m_deck_lift.setArmed(true);
                        Countdown.setCountdown(99, false);

                        // close the fire door just above the lower lift!
                        playAnimFrame("fire_door", m_lair_entry_door.m_x / 16, m_lair_entry_door.m_y / 16, 0);
                    }
                    break;

            }
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            switch (m_state)
            {
                case LogicState.State_None:
                    {
                        if (m_boss_lair.isTriggered())
                        {
                            setState(LogicState.State_BossTriggered);
                        }
                    }
                    break;

                case LogicState.State_BossTriggered:
                    {
                        // Boss death goes straight to the countdown, with no exit switch state.
                        if (Boss.isDead())
                        {
                            setState(LogicState.State_CountdownStarted);
                        }
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        // if the lift has been triggered then the level is done
                        if (m_deck_lift.isTriggered())
                        {
                            SectionInGame.setLevelComplete();
                        }
                        // if the count has finished it blows up
                        else if (Countdown.isFinished())
                        {
                            SectionInGame.setLevelDestroyed();
                        }
                    }
                    break;
            }
        }
    }

    public class ABSELogic08 : GameLogic
    {
        public TriggerObj m_deck_lift = null;

        //
        public ABSELogic08()
        {
            // get the arm the lift trigger right at the beginning
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);
            m_deck_lift.setArmed(true);
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            // if the lift has been triggered then the level is done
            if (m_deck_lift.isTriggered())
            {
                SectionInGame.setLevelComplete();
            }
        }
    }

    public class ABSELogic09 : GameLogic
    {
        public enum LogicState
        {
            State_None,
            State_CountdownStarted,
            State_Cnt
        }

        public TriggerObj m_deck_lift = null;

        private LogicState m_state;
        /// <summary>
        /// Not saved. Restoring State_None starts the 5 wait again from 0, because the constructor
        /// set the timer to 0.
        /// </summary>
        private float m_timer;

        //
        public ABSELogic09()
        {
            // get the arm the lift trigger right at the beginning
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);
            // Armed before any state is set, and tested after the switch every frame. The deck can
            // be completed in either state.
            m_deck_lift.setArmed(true);

            m_timer = 0.0f;
            setState(LogicState.State_None);
        }

        //
        public override int getState()
        {
            return (int)m_state;
        }

        //
        public override void restoreState(int state)
        {
            setState((LogicState)state);
        }

        //
        private void setState(LogicState state)
        {
            m_state = state;

            switch (state)
            {
                case LogicState.State_CountdownStarted:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        // Restoring into this state starts the countdown again from 76.
                        Countdown.setCountdown(76, false);
                    }
                    break;
            }
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            switch (m_state)
            {
                case LogicState.State_None:
                    {
                        // at the beginning of the level wait 5 seconds and the
                        // trigger the explosion
                        m_timer += frametime;
                        // Accumulates frametime. For example, at 0.016 per frame the threshold is
                        // reached on the 313th frame.
                        if (m_timer >= 5.0f)
                        {
                            setState(LogicState.State_CountdownStarted);
                        }
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        // if the counter completes then the game is over so tell everything
                        if (Countdown.isFinished())
                        {
                            SectionInGame.setLevelDestroyed();
                        }
                    }
                    break;
            }

            // if the lift has been triggered then the level is done
            if (m_deck_lift.isTriggered())
            {
                // This runs after the switch, so on a frame where the countdown also finishes,
                // setLevelDestroyed is called first and then setLevelComplete.
                SectionInGame.setLevelComplete();
            }
        }
    }

    public class ABSELogic10 : GameLogic
    {
        /// <summary>
        /// Interval between arc steps. Each step moves the arc one tile column.
        /// </summary>
        private const float ArcTime = 4.0f;

        public enum LogicState
        {
            State_None,
            State_BossTriggered,
            State_BossDead,
            State_CountdownStarted,
            State_Cnt
        }

        public TriggerObj m_boss_trigger = null;
        public TriggerObj m_boss_lair = null;
        public TriggerObj m_boss_destroy = null;
        public TriggerObj m_exit_switch = null;
        public TriggerObj m_deck_lift = null;
        /// <summary>
        /// Its x and y give the starting tile, and m_w &gt;&gt; 4 gives the number of columns. For
        /// example, m_w 160 gives 10 steps, which is 40 at ArcTime 4.
        /// </summary>
        public TriggerObj m_boss_arcs;
        public TriggerObj m_boss_arcs_start;
        public TriggerObj m_lair_door;

        public AnimManager.AnimInst m_anim_boss_arcs;

        private LogicState m_state;

        /// <summary>
        /// The arc fields are not saved. A restore starts with arcs off until boss_arcs_start fires
        /// again.
        /// </summary>
        private float m_arc_timer;
        private int m_arc_offset;
        private bool m_arc_enabled;

        //
        public ABSELogic10()
        {
            // get the triggers
            m_boss_trigger = TriggerObj.findTrigger("boss_trigger", null, true);
            m_boss_lair = TriggerObj.findTrigger("boss_lair", null, true);
            m_boss_destroy = TriggerObj.findTrigger("boss_destroy", null, true);
            // Not player-triggerable, so only setTriggered in setState fires it.
            m_boss_destroy.setArmed(true);
            m_boss_destroy.m_player_triggerable = false;
            m_exit_switch = TriggerObj.findTrigger("exit_switch", null, true);
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);

            m_boss_arcs = TriggerObj.findTrigger("boss_arcs", null, true);
            m_boss_arcs_start = TriggerObj.findTrigger("boss_arcs_start", null, true);

            // Created once, disabled, and moved column by column as the arcs advance.
            m_anim_boss_arcs = AnimManager.addAnimInstance(Game.m_tilemap, "base", "boss_arcs_on", m_boss_arcs.m_x >> 4, m_boss_arcs.m_y >> 4, true);
            m_anim_boss_arcs.setMode(AnimManager.AnimType.Anim_Disabled);
            m_arc_enabled = false;

            setState(LogicState.State_None);
        }

        //
        public override int getState()
        {
            return (int)m_state;
        }

        //
        public override void restoreState(int state)
        {
            setState((LogicState)state);
        }

        //
        private void setState(LogicState state)
        {
            m_state = state;

            switch (state)
            {
                case LogicState.State_None:
                    {
                        m_boss_trigger.setArmed(true);
                        m_boss_destroy.setArmed(true);
                    }
                    break;

                // Restoring into this state calls triggerBoss and starts the music again.
                case LogicState.State_BossTriggered:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        GameLogic.startBossMusic();

                        // arm the arc start trigger
                        m_boss_arcs_start.setArmed(true);

                        // start destroying the boss lair (set it triggered to start)
                        m_boss_destroy.setArmed(true);

                        // start the boss going...
                        Boss.triggerBoss(Boss.BossType.Type_Spinny, m_boss_lair.m_x, m_boss_lair.m_y,
                            m_boss_lair.m_w, m_boss_lair.m_h);
                    }
                    break;

                case LogicState.State_BossDead:
                    {
                        // exit switch can be pressed
                        m_exit_switch.setArmed(true);

                        // set the boss destroy triggered so it destroys everything
                        m_boss_destroy.setTriggered(true);
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        m_deck_lift.setArmed(true);

                        // Repeated here so that restoring straight into this state still triggers
                        // boss_destroy.
                        m_boss_destroy.setTriggered(true);

                        Countdown.setCountdown(80, false);
                    }
                    break;

            }
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            // do the arcs
            if (m_arc_enabled)
            {
                // Runs before the state switch, so the arcs keep advancing after the boss is dead.
                m_arc_timer -= frametime;
                if (m_arc_timer <= 0.0f)
                {
                    // put a single arc effect along the line
                    int arc_x = (m_boss_arcs.m_x >> 4) + m_arc_offset;
                    int arc_y = (m_boss_arcs.m_y >> 4);

                    // Marks the column the arc has just passed with the boss_arcs_off frame.
                    playAnimFrame("boss_arcs_off", arc_x, arc_y, 0);

                    // Adding ArcTime instead of assigning it carries the overshoot. For example,
                    // -0.01 becomes 3.99.
                    m_arc_timer += ArcTime;

                    // move onto next col
                    m_arc_offset++;

                    // if we've done all of the columns stop doing arcs!
                    if (m_arc_offset >= (m_boss_arcs.m_w >> 4))
                    {
                        // Stops once the offset reaches the width in tiles.
                        m_anim_boss_arcs.setMode(AnimManager.AnimType.Anim_Disabled);
                        m_arc_enabled = false;
                    }

                    // move the arc animation across as well
                    int arc_anim_x = (m_boss_arcs.m_x >> 4) + m_arc_offset;
                    int arc_anim_y = (m_boss_arcs.m_y >> 4);

                    // Still moves the animation one column past the last, but by then its mode is
                    // disabled.
                    m_anim_boss_arcs.setPos(Game.m_tilemap, Game.m_world_info.m_base_layer, arc_anim_x, arc_anim_y);
                }
            }

            switch (m_state)
            {
                case LogicState.State_None:
                    {
                        if (m_boss_trigger.isTriggered())
                        {
                            setState(LogicState.State_BossTriggered);
                        }
                    }
                    break;

                case LogicState.State_BossTriggered:
                    {
                        // see if the player has triggered the arcs
                        if (m_boss_arcs_start.isTriggered())
                        {
                            // start the arcs time
                            m_boss_arcs_start.setArmed(false);
                            // Disarming and clearing the trigger means the arcs start only once.
                            m_boss_arcs_start.setTriggered(false);
                            m_anim_boss_arcs.setMode(AnimManager.AnimType.Anim_UseAnim);
                            m_arc_offset = 0;
                            // The first step comes one full ArcTime after the arcs start.
                            m_arc_timer = ArcTime;
                            m_arc_enabled = true;
                        }

                        // see if the boss has been destroyed
                        if (Boss.isDead())
                        {
                            // Tested on the same frame as the arc start, so both can happen
                            // together.
                            setState(LogicState.State_BossDead);
                        }
                    }
                    break;

                case LogicState.State_BossDead:
                    {
                        // now the boss is dead the exit switch just opens
                        if (m_exit_switch.isTriggered())
                        {
                            // The countdown starts only after the exit switch, which is armed on
                            // boss death.
                            setState(LogicState.State_CountdownStarted);
                        }
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        // if the lift has been triggered then the level is done
                        if (m_deck_lift.isTriggered())
                        {
                            SectionInGame.setLevelComplete();
                        }
                        // if the count has finished it blows up
                        else if (Countdown.isFinished())
                        {
                            SectionInGame.setLevelDestroyed();
                        }
                    }
                    break;
            }
        }
    }

    public class ABSELogic11 : GameLogic
    {
        public enum LogicState
        {
            State_None,
            State_CountdownStarted,
            State_Cnt
        }

        private TriggerObj m_deck_lift = null;

        private LogicState m_state;

        /// <summary>
        /// Number of filled entries in m_countdown_triggers. The array may be longer than this.
        /// </summary>
        private int m_countdown_triggers_c = 0;
        /// <summary>
        /// Starts with one slot, and Array.Resize grows it one slot at a time.
        /// </summary>
        private TriggerObj[] m_countdown_triggers = new TriggerObj[1];

        //
        public ABSELogic11()
        {
            // get the arm the lift trigger right at the beginning
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);
            m_deck_lift.setArmed(true);

            TriggerObj last = null;
            do
            {
                // Each search starts after the previous result.
                last = TriggerObj.findTrigger("countdown", last, false);
                if (last != null)
                {
                    if ((m_countdown_triggers_c + 1) > m_countdown_triggers.Length)
                    {
                        // Array.Resize copies the existing entries into the larger array. For
                        // example, the third trigger takes the length from 2 to 3.
                        Array.Resize(ref m_countdown_triggers, m_countdown_triggers_c + 1);
                    }

                    m_countdown_triggers[m_countdown_triggers_c++] = last;
                    last.setArmed(true);
                }

            } while (last != TriggerObj.m_null_trigger);

            setState(LogicState.State_None);
        }

        //
        public override int getState()
        {
            return (int)m_state;
        }

        //
        public override void restoreState(int state)
        {
            setState((LogicState)state);
        }

        //
        private void setState(LogicState state)
        {
            m_state = state;

            switch (state)
            {
                // Nothing to set up. The countdown triggers are armed in the constructor.
                case LogicState.State_None:
                    {
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        // this level is a bit more tricky so countdown times out faster and randomly fails the level!!
                        Countdown.setCountdown(60, true);
                    }
                    // Restoring into this state starts the countdown again from 60.
                    break;

            }
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            switch (m_state)
            {
                case LogicState.State_None:
                    {
                        // have any of the countdown levels been touched
                        for (int i = 0; i < m_countdown_triggers_c; ++i)
                        {
                            TriggerObj t = m_countdown_triggers[i];
                            if (t.isTriggered())
                            {
                                setState(LogicState.State_CountdownStarted);
                                // This break leaves only the for loop, so setState runs at most
                                // once per frame even if several triggers fire.
                                break;
                            }
                        }
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        // if the counter completes then the game is over so tell everything
                        if (Countdown.isFinished())
                        {
                            SectionInGame.setLevelDestroyed();
                        }
                    }
                    break;
            }

            // if the lift has been triggered then the level is done
            if (m_deck_lift.isTriggered())
            {
                // Tested after the switch in both states, so the lift is always available.
                SectionInGame.setLevelComplete();
            }
        }
    }

    public class ABSELogic12 : GameLogic
    {
        /// <summary>
        /// Saved as ints via getState, so the member order is the save format.
        /// </summary>
        public enum LogicState
        {
            State_None,
            State_BossTriggered,
            State_CountdownStarted,
            State_Cnt
        }

        public TriggerObj m_boss_lair = null;
        public TriggerObj m_deck_lift = null;
        public TriggerObj m_lair_entry_door = null;
        public TriggerObj m_lair_exit_door = null;

        private LogicState m_state;

        //
        public ABSELogic12()
        {
            // get the triggers right at the beginning
            m_boss_lair = TriggerObj.findTrigger("boss_lair", null, true);
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);
            m_lair_entry_door = TriggerObj.findTrigger("lair_entry_door", null, true);
            m_lair_exit_door = TriggerObj.findTrigger("lair_exit_door", null, true);

            // setup tendrils
            AnimManager.AnimInst anim;
            // Same fixed tendril layout as ABLogic06. The first row gets frames 0, 2, 4, 6 so the
            // tendrils start out of step.
            anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 46, 54, true);
            anim.m_frame_ix = 0;
            anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 48, 54, true);
            anim.m_frame_ix = 2;
            anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 50, 54, true);
            anim.m_frame_ix = 4;
            anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 52, 54, true);
            anim.m_frame_ix = 6;

            // These keep whatever frame addAnimInstance gives them.
            anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 30, 66, true);
            anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 32, 66, true);

            anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 38, 66, true);
            anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "tendril", 40, 66, true);

            setState(LogicState.State_None);
        }

        //
        public override int getState()
        {
            return (int)m_state;
        }

        //
        public override void restoreState(int state)
        {
            setState((LogicState)state);
        }

        //
        private void setState(LogicState state)
        {
            m_state = state;

            switch (state)
            {
                case LogicState.State_None:
                    {
                        m_boss_lair.setArmed(true);
                    }
                    break;

                case LogicState.State_BossTriggered:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        GameLogic.startBossMusic();

                        // start the boss up
                        Boss.triggerBoss(Boss.BossType.Type_BigAlien, m_boss_lair.m_x, m_boss_lair.m_y,
                            m_boss_lair.m_w, m_boss_lair.m_h);

                        // close the entry door with a special animation
                        playAnimFrame("lair_entry_close", m_lair_entry_door.m_x / 16, m_lair_entry_door.m_y / 16, 0);
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        // Restoring into this state arms the lift and starts the countdown from 13
                        // again. It does not replay the entry door close.
                        m_deck_lift.setArmed(true);
                        Countdown.setCountdown(13, false);

                        // open the exit door with a special animation
                        playAnimFrame("lair_exit_open", m_lair_exit_door.m_x / 16, m_lair_exit_door.m_y / 16, 0);
                    }
                    break;

            }
        }

        //
        public override void processLogic(float frametime)
        {
            //if the level has already been completed do nothing
            if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
            {
                return;
            }

            switch (m_state)
            {
                case LogicState.State_None:
                    {
                        if (m_boss_lair.isTriggered())
                        {
                            setState(LogicState.State_BossTriggered);
                        }
                    }
                    break;

                case LogicState.State_BossTriggered:
                    {
                        if (Boss.isDead())
                        {
                            setState(LogicState.State_CountdownStarted);
                        }
                    }
                    break;

                case LogicState.State_CountdownStarted:
                    {
                        // if the lift has been triggered then the level is done
                        if (m_deck_lift.isTriggered())
                        {
                            // The lift is tested before the timer, so it wins when both happen on
                            // one frame.
                            SectionInGame.setLevelComplete();
                        }
                        // if the count has finished it blows up
                        else if (Countdown.isFinished())
                        {
                            SectionInGame.setLevelDestroyed();
                        }
                    }
                    break;
            }
        }
    }

}
