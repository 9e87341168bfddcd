/*
 * Shows a timed sequence of legal screens, then runs the logic for one game deck. SectionLegal
 * picks one of two image sets based on retro mode. Each step fades in, holds for four seconds and
 * fades out, and a null entry in the image list ends the sequence and moves to the main menu. Its
 * state lives in static fields, so enter rebuilds it each time. P2Logic01 is a small state
 * machine: the exit switch arms the lift, opens a fire door, blocks saving and starts a countdown,
 * and the level then either completes or is destroyed.
 */
using System.Linq;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed
{
    //
    public class SectionLegal : Game.UISection
    {
        /// <summary>
        /// Steps of one image's display; process advances through them one per frame or when the
        /// fade value reaches its goal.
        /// </summary>
        public enum LegalMode
        {
            LegalMode_FadeIn_Start = 0,
            LegalMode_FadeIn,
            LegalMode_Hold,
            LegalMode_FadeOut_Run,
            LegalMode_FadeOut,
            LegalMode_Finished,
            LegalMode_Cnt
        };

        // this is the inst of the image being shown (prepared when required)
        private static SectionLoadingScreen.BGImage m_image = null;

        // the idx of the current set of images
        private static int m_images_idx = 0;

        // idx (from the start of the chosen set of images) to the current image
        private static int m_image_ix = 0;

        // the hold timer - used to show the image for x seconds
        private static float m_hold_time = 0.0f;

        // image names to show
        private static string[] m_image_names =
        {
            // standard ones
            "",
            "pellatia",
            "mw",
            null,

            // v2 ones
            "",
            "team17v2",
            "mw",
            null
        };

        /// <summary>
        /// Indexed by the position within the set, not the absolute index, so step 0 of either
        /// image set gets the translated legal text and later steps get none.
        /// </summary>
        static private string[] m_text_overlays =
        {
            "fetext.legal",
            null,
            null,
            null
        };

        private static string m_curr_image_name = null;

        private static string m_text_overlay = null;

        /// <summary>
        /// Static like the other fields, so the state survives between visits and must be reset in
        /// enter.
        /// </summary>
        private static LegalMode m_mode;

        //
        public SectionLegal() : base("legal")
        {
        }

        //
        override public void enter(int entercode)
        {
            ViewManager.initialiseVirtualScreen(-1, 4096);

            // Retro mode uses the first set, starting at index 0. Otherwise the second set starts
            // halfway through the list: 8 / 2 = 4.
            if (SaveMgr.isRetroMode())
            {
                m_images_idx = 0;
            }
            else
            {
                m_images_idx = m_image_names.Length / 2;
            }
            m_image_ix = 0;
            // A set's first name is empty, so the first step shows only the text overlay with no
            // background image.
            m_curr_image_name = m_image_names[m_images_idx + m_image_ix];

            m_text_overlay = null;
            if (m_text_overlays[m_image_ix] != null)
            {
                m_text_overlay = TranslationMgr.get(m_text_overlays[m_image_ix]);
            }

            m_hold_time = 0.0f;
            Game.setFadeTime(0.25f);
            Game.setFade(0.0f);

            // A null or empty name creates no BGImage, and render then skips the image.
            m_image = null;
            if (m_curr_image_name != null && m_curr_image_name.Length != 0)
            {
                m_image = new SectionLoadingScreen.BGImage(0, m_curr_image_name, false);
            }

            // Starting in FadeIn_Start lets the first process call set the fade before any hold
            // time is counted.
            m_mode = LegalMode.LegalMode_FadeIn_Start;
        }

        //
        override public void leave()
        {
            // Releases the image in case the section is left mid-sequence; the Finished path
            // already releases and nulls it itself.
            if (m_image != null)
            {
                m_image.release();
                m_image = null;
            }
            m_curr_image_name = null;
            m_text_overlay = null;
        }

        //
        override public void process(float _frametime)
        {
            // Read once per frame, so a mode change made in this call is only checked against the
            // fade on the next frame.
            float fade = Game.getFade();
            switch (m_mode)
            {
                case LegalMode.LegalMode_FadeIn_Start:
                    {
                        Game.setFade(0.0f);
                        m_mode = LegalMode.LegalMode_FadeIn;
                    }
                    break;

                case LegalMode.LegalMode_FadeIn:
                    {
                        // Hold begins only once the fade value has actually reached 0.
                        if (fade == 0.0f)
                        {
                            m_mode = LegalMode.LegalMode_Hold;
                            m_hold_time = 0.0f;
                        }
                    }
                    break;

                case LegalMode.LegalMode_Hold:
                    {
                        m_hold_time += _frametime;

                        // Setting the fade to 1 starts the fade-out; hold time counts only frame
                        // time spent in Hold, not the fades.
                        if (m_hold_time >= 4.0f)
                        {
                            Game.setFade(1.0f);
                            m_mode = LegalMode.LegalMode_FadeOut_Run;
                        }
                    }
                    break;

                case LegalMode.LegalMode_FadeOut_Run:
                    {
                        // FadeOut_Run and FadeOut test the same condition, so advancing to the
                        // next image happens one frame after the fade-out completes.
                        if (fade == 1.0f)
                        {
                            m_mode = LegalMode.LegalMode_FadeOut;
                        }
                    }
                    break;

                case LegalMode.LegalMode_FadeOut:
                    {
                        if (fade == 1.0f)
                        {
                            // Each set ends with a null sentinel, so peeking one ahead detects the
                            // last image. In the retro set, steps 0, 1 and 2 run, and index 3 is
                            // null, which leads to the main menu.
                            if (m_image_names[m_images_idx + m_image_ix + 1] == null)
                            {
                                Game.setNextSection(Game.m_section_main_menu,0);
                                m_mode = LegalMode.LegalMode_Finished;
                                if (m_image != null)
                                {
                                    m_image.release();
                                    m_image = null;
                                }
                            }
                            else
                            {
                                // The overlay is cleared first so that steps with no overlay entry
                                // show no leftover text.
                                m_image_ix++;
                                m_curr_image_name = m_image_names[m_images_idx+m_image_ix];

                                m_text_overlay = null;
                                if (m_text_overlays[m_image_ix] != null)
                                {
                                    m_text_overlay = TranslationMgr.get(m_text_overlays[m_image_ix]);
                                }

                                m_mode = LegalMode.LegalMode_FadeIn_Start;
                                // Going back to FadeIn_Start with the fade set to 0 repeats the
                                // same fade-in, hold and fade-out cycle for the new image. The old
                                // image is released before the next one is loaded.
                                Game.setFade(0.0f);
                                if (m_image != null)
                                {
                                    m_image.release();
                                    m_image = null;
                                }

                                if (m_curr_image_name != null && m_curr_image_name.Length != 0)
                                {
                                    m_image = new SectionLoadingScreen.BGImage(0, m_curr_image_name, false);
                                }
                            }
                        }
                    }
                    break;

                // Finished, and any other mode, does nothing while the section switch takes
                // effect.
                default:
                    {
                    }
                    break;
            }
        }

        //
        override public void render()
        {
            ViewManager.initialiseVirtualScreen(-1, 4096);

            Sprites.SetColorF(0xffffffff);
            Sprites.SetAlphaMode(false);

            ViewManager.setTopLeft(0, 0, false);
            ViewManager.beginRender();
            iRect clip = new iRect();
            ViewManager.getClippingRegion(clip);


            if (m_image != null)
            {
                m_image.render(0, 0, ViewManager.getScreenWidth(), ViewManager.getScreenHeight());
            }

            if (m_text_overlay != null)
            {
                const int c_text_size = 90;

                // print the text in white, centred on the screen
                Font font = new Font(Game.m_font);
                font.m_valign = Font.VAlign.VAlign_Top;
                font.m_halign = Font.HAlign.HAlign_Centre;

                // The text block leaves a margin of 356 on each side. For example, a clip 1920
                // wide gives a wrap width of 1920 - 712 = 1208.
                int extra = 360 - 4;
                int width = (clip.right - clip.left) - (2 * extra);
                // The block height is the value from getHeight2Break times the line height; it is
                // used only to centre the block vertically.
                int height = font.getHeight2Break(c_text_size, width, m_text_overlay) * font.getHeight2(c_text_size);
                int screen_x = (clip.left + clip.right) / 2;
                // The top edge is half the leftover clip height. The x value is the horizontal
                // centre because the font is centre-aligned.
                int screen_y = ((clip.bottom - clip.top) - height) / 2;

                Sprites.SetAlphaMode(true);
                font.print2Break(screen_x, screen_y, c_text_size, c_text_size, width, m_text_overlay, -1);
            }
        }
    };

    /// <summary>
    /// Deck logic whose saved state is the LogicState value, round-tripped through getState and
    /// restoreState.
    /// </summary>
    public class P2Logic01 : GameLogic
    {
        public enum LogicState
        {
            State_None,
            State_ExitSwitch,
            State_DeckLift,
            State_Cnt
        }

        public TriggerObj m_deck_lift = null;
        public TriggerObj m_exit_switch = null;
        public TriggerObj m_boss_exit_door = null;

        private LogicState m_state;

        //
        public P2Logic01()
        {
            // get the triggers right at the beginning
            m_deck_lift = TriggerObj.findTrigger("deck_lift", null, true);
            m_exit_switch = TriggerObj.findTrigger("exit_switch", null, true);
            m_boss_exit_door = TriggerObj.findTrigger("boss_exit_door", null, true);

            // Starts at ExitSwitch rather than None, so the exit switch is armed from the first
            // frame.
            setState(LogicState.State_ExitSwitch);
        }

        //
        public override int getState()
        {
            return (int)m_state;
        }

        //
        public override void restoreState(int state)
        {
            // Re-runs setState, so a restored DeckLift state again opens the door, arms the lift,
            // preserves the save and restarts the 45-second countdown.
            setState((LogicState)state);
        }

        //
        private void setState(LogicState state)
        {
            m_state = state;

            switch (state)
            {
                case LogicState.State_ExitSwitch:
                    {
                        m_exit_switch.setArmed(true);
                    }
                    break;

                case LogicState.State_DeckLift:
                    {
                        // open the fire door just below us
                        playAnimFrame("short_fire_door", m_boss_exit_door.m_x / 16, m_boss_exit_door.m_y / 16, 0);

                        // The lift is armed only after the switch, so it cannot end the level
                        // before this state is reached.
                        m_deck_lift.setArmed(true);

                        // The save is preserved and saving is disabled before the countdown
                        // starts.
                        SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());

                        GameLogic.m_save_allowed = false;

                        Countdown.setCountdown(45, false);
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
                case LogicState.State_ExitSwitch:
                    {
                        if (m_exit_switch.isTriggered())
                        {
                            setState(LogicState.State_DeckLift);
                        }
                    }
                    break;

                case LogicState.State_DeckLift:
                    {
                        // if the lift has been triggered then the level is done
                        if (m_deck_lift.isTriggered())
                        {
                            // The lift is checked before the countdown, so if both happen in the
                            // same frame, the level completes rather than being destroyed.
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
