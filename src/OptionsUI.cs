/*
 * Builds the options screen as a scrolling list of rows. Toggle rows hold an embedded toggle
 * button that takes no touches itself. The row drives it on a tap, and the toggle's callback reads
 * its checked state and saves it through SaveMgr, also applying music and sound-effect changes
 * through CSound. Plain button rows call their callback directly; here those callbacks switch
 * SectionNewShop to the achievements, glossary or credits screen. Both row kinds forward presses
 * and drags to their parent so the list can scroll, and ignore a release after more than 32 units
 * of vertical drag.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;


namespace AlienBreed
{
    public class OptionsUI
    {
        /// <summary>
        /// Callbacks registered on a toggle row are handed the ToggleButtonWidget itself, not the
        /// row, which is why this cast holds; its checked state is taken as the new setting.
        /// </summary>
        private static bool onRetroMode(WidgetBase b)
        {
            ToggleButtonWidget w = (ToggleButtonWidget)b;
            bool newval = w.m_checked;
            SaveMgr.setRetroMode(newval);
            // Each setting is written to storage as soon as it changes.
            SaveMgr.write();
            return true;
        }

        private static bool onMissionAssist(WidgetBase b)
        {
            ToggleButtonWidget w = (ToggleButtonWidget)b;
            bool newval = w.m_checked;
            SaveMgr.setMissionAssist(newval);
            SaveMgr.write();
            return true;
        }

        private static bool onMusic(WidgetBase b)
        {
            ToggleButtonWidget w = (ToggleButtonWidget)b;
            bool newval = w.m_checked;
            // The audio state is switched first, then the choice is saved so it persists.
            CSound.setMusicEnabled(newval);
            SaveMgr.setMusic(newval);
            SaveMgr.write();
            return true;
        }

        private static bool onSfx(WidgetBase b)
        {
            ToggleButtonWidget w = (ToggleButtonWidget)b;
            bool newval = w.m_checked;
            CSound.setSoundEnabled(newval);
            SaveMgr.setSFX(newval);
            SaveMgr.write();
            return true;
        }

        private static bool onFixedStick(WidgetBase b)
        {
            ToggleButtonWidget w = (ToggleButtonWidget)b;
            bool newval = w.m_checked;
            return true;
        }

        private static bool onAchievements(WidgetBase b)
        {
            Game.play(SFX.SFX_SELECT);
            // The achievements screen is opened with an empty title, unlike glossary and credits,
            // which pass a translated one.
            SectionNewShop.setCurrUI(SectionNewShop.m_achievement_root_widget, "");
            return true;
        }

        private static bool onCredits(WidgetBase b)
        {
            Game.play(SFX.SFX_SELECT);
            SectionNewShop.setCurrUI(SectionNewShop.m_credits_root_widget, TranslationMgr.get("credits"));
            return true;
        }

        private static bool onGlossary(WidgetBase b)
        {
            Game.play(SFX.SFX_SELECT);
            SectionNewShop.setCurrUI(SectionNewShop.m_glossary_root_widget, TranslationMgr.get("glossary"));       
            return true;
        }

        private static bool onGameCenter(WidgetBase b)
        {
            Game.play(SFX.SFX_SELECT);
            return true;
        }

        private static bool onFacebook(WidgetBase b)
        {
            Game.play(SFX.SFX_SELECT);
            return true;
        }
        private static bool onTwitter(WidgetBase b)
        {
            return true;
        }

        //
        // Uses much of the same code as the shop text list
        public class OptionButtonWidget : ButtonWidget
        {
            /// <summary>
            /// Same sizes as the glossary rows: 320-high rows, a 256 icon 32 in from the left, and
            /// text starting 384 in.
            /// </summary>
            private const int DragThreshold = 32;
            private const int ItemHeight = 320;
            private const int OutlineHeight = 320;
            private const int LeftMargin = 32;
            private const int LeftTextMargin = 384;
            private const int RightMargin = 256;
            private const int TextSize = 64;
            private const int IconSize = 256;
            private const int ButtonSize = 256;

            /// <summary>
            /// Icon region; render divides each edge by 65536 to get texture coordinates.
            /// </summary>
            public iRect m_icon_uv = new iRect();
            public Texture2D m_icons;
            public Texture2D m_bg;
            public string m_text;
            /// <summary>
            /// Called with this row on a tap; when null, a tap does nothing beyond the base button
            /// handling.
            /// </summary>
            ButtonWidget.cbButton m_on_press;
            public bool m_dragged;

            public OptionButtonWidget() : base()
            {
            }
            /// <summary>
            /// Rows are always 320 high. The icon texture is icon_page when one is given; with
            /// neither an icon page nor a page name, icons come from the same texture as m_bg.
            /// </summary>
            public OptionButtonWidget(
                int x, int y, int w,
                string text, 
                iRect uv,
                ButtonWidget.cbButton onPress,
                string icon_page_name = null,
                Texture2D icon_page = null)
                : base(Game.m_button_edges_txtr, x, y, w, ItemHeight,
                new iRect(0, 0, 1024, 80, 1024, 256),
                null, null)
            {
                m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag);
                m_double_draw_on_press = true;
                m_bg = Game.m_icons_txtr;

                if (icon_page != null)
                {
                    m_icons = icon_page;
                }
                else
                    if (icon_page_name != null)
                    {
                        System.Console.WriteLine("ERROR: unsupported!");
                        while (true) { }
                    }
                    else
                    {
                        m_icons = m_bg;
                    }

                m_on_press = onPress;
                m_dragged = false;
                m_text = text;
                m_icon_uv = uv;

            }

            /// <summary>
            /// Clears the drag flag for the new press and forwards the press to the parent so the
            /// list can track a scroll.
            /// </summary>
            public override bool onDown(int touch_x, int touch_y)
            {
                base.onDown(touch_x, touch_y);
                m_dragged = false;
                return m_parent.onDown(touch_x, touch_y);
            }

            /// <summary>
            /// The parent and the button are released before the callback, so the callback runs
            /// with the press already ended, and only for a tap.
            /// </summary>
            public override bool onUp()
            {
                m_parent.onUp();
                base.onUp();

                if (m_dragged == false)
                {
                    if (m_on_press != null)
                        m_on_press(this);
                }

                return true;
            }

            public override bool onDrag(int touch_x, int touch_y, int drag_x, int drag_y)
            {
                // Vertical travel only: 132 - 100 = 32 is not over the threshold, while 133 - 100
                // = 33 is.
                int disy = drag_y - touch_y;
                if (disy < 0) disy = -disy;
                if (disy > DragThreshold) m_dragged = true;

                return m_parent.onDrag(touch_x, touch_y, drag_x, drag_y);
            }

            // We can separate the area in between lines
            // as a part of the button
            public override int getHeight()
            {
                // Reports 320 + 96 = 416 for each row.
                return m_h + 96;
            }

            public override void render(iRect clip)
            {
                base.render(clip);

                Sprites.SetColorF(0xffffffff);
                Sprites.SetAlphaMode(true);

                int topx = m_screen_rect.left + LeftMargin;
                // Icon centred vertically: for a row spanning 0 to 320, topy = 32.
                int topy = (m_screen_rect.top + m_screen_rect.bottom - ButtonSize) / 2;

                Sprites.AddSprite(
                    m_icons, //texture
                    topx, topy, ButtonSize, ButtonSize,// x, y, w, h
                    m_icon_uv.left / 65536f, m_icon_uv.top / 65536f, m_icon_uv.right / 65536f, m_icon_uv.bottom / 65536f); // uv

                Font fo = new Font(Game.m_font);

                topx = m_screen_rect.left + LeftTextMargin;
                topy = (m_screen_rect.top + m_screen_rect.bottom) / 2;

                fo.m_halign = Font.HAlign.HAlign_Left;
                fo.m_valign = Font.VAlign.VAlign_Centre;


                // Text starts 384 in, clear of the 256 icon at 32, and is centred on the row's
                // midline.
                fo.print2(topx, topy, TextSize, TextSize, m_text);
            }

        }

       
        //
        // Uses much of the same code as the shop text list
        public class OptionToggleWidget : OptionButtonWidget
        {
            private const int DragThreshold = 32;
            private const int ItemHeight = 320;
            private const int OutlineHeight = 384;
            private const int LeftMargin = 32;
            private const int LeftTextMargin = 384;
            private const int RightMargin = 256;
            private const int TextSize = 64;
            private const int IconSize = 256;
            private const int ButtonSize = 256;

        
            /// <summary>
            /// Embedded switch that owns the real callback; its own touch handling is disabled
            /// below, so it changes only when the row drives it.
            /// </summary>
            ToggleButtonWidget m_togglebutton;

            /// <summary>
            /// Passes a null callback and a null icon page name to the base, so the base's tap
            /// callback never fires; onPress goes to the toggle instead, and the callback therefore
            /// receives the toggle, not the row.
            /// </summary>
            public OptionToggleWidget(
                int x, int y, int w,
                string text, 
                iRect uv,
                ButtonWidget.cbButton onPress,
                bool check, 
                Texture2D icon_page = null)
                : base(x, y, w, text, uv,
                null, null,
                icon_page)
            {
                m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag);
                // Without an icon page, icons fall back to the general icons texture.
                if (icon_page == null)
                {
                    m_icons = Game.m_icons_txtr;
                }
                m_bg = Game.m_icons_txtr;
                m_dragged = false;
                m_text = text;
                m_icon_uv = uv;

                // The toggle sits 256 in from the row's right edge at x = m_w - 512 and is centred
                // vertically at (320 - 256) / 2 = 32. Its two UV rects pick two 128-texel cells of
                // the 512 texture; check is its starting state.
                m_togglebutton = new ToggleButtonWidget(
                Game.m_icons_txtr,
                m_w - RightMargin - ButtonSize, (m_h - ButtonSize) / 2,
                ButtonSize, ButtonSize,
                new iRect(256, 0, 128, 128, 512, 512),
                new iRect(128, 0, 128, 128, 512, 512),
                check, null, onPress );

                // A zero action filter keeps the toggle from reacting to touches itself, so only
                // the row's onUp changes it.
                m_togglebutton.m_action_filter = 0;
                addChildLast(m_togglebutton);
            }


            // Base class = ButtonWidget will handle if its within bounds, so:
            public override bool onDown(int touch_x, int touch_y)
            {
                // Clears the drag flag before the base forwards the press to the list.
                m_dragged = false;
                return base.onDown(touch_x, touch_y);
            }

            public override bool onUp()
            {
                // The base releases the list and the row; the row's own callback is null, so
                // nothing fires there.
                base.onUp();

                if (m_dragged == false)
                {
                    // Do the soft button action, but not the parent functionality
                    m_togglebutton.onDown(0, 0);
                    // Completes a simulated tap on the toggle; the toggle's own handling applies
                    // the state change and invokes the settings callback.
                    m_togglebutton.onUp();

                    // Now audibilise it
                    if(m_togglebutton.m_checked == true)
                    {
                        Game.play(SFX.SFX_TOGGLE_ON);
                    }
                    else
                    {
                        Game.play(SFX.SFX_TOGGLE_OFF);
                    }
                }

                return true;
            }

        }    //OptionToggleWidget

 
         // Build an "options" menu, to turn on / off soundsand other preferences
        public static WidgetBase buildOptionsMenu(iRect r, bool show_in_game_options_only)
        {
            // Builds the root, then a list and track with the same geometry as the glossary and
            // shop screens, then the rows in display order: music, sound effects, mission assist,
            // achievements, glossary, credits.
            WidgetBase root = new WidgetBase(0, 0, r.right, r.bottom);
            // Calculate a new edge size for the scroller
            int edge_w = 256 * (r.right - r.left) / 2048;
            int hooter_h = r.bottom - r.top;
            int header_h = r.bottom - r.top;

            // create a scroller that occupies the middle of the screen
            VScrollWidget scroller = new VScrollWidget(260, 596, r.right - 260, r.bottom - 596, 476);
            root.addChildLast(scroller);
            VScrollTrackWidget scroll_tw = new VScrollTrackWidget(
                Game.m_icons_txtr,
                r.left + 80, 596, // x,y,
                128, 2004, // w,h
                new iRect(462, 274, 40,   8, 512, 512), // bg uv rect
                new iRect(458, 314, 48, 16, 512, 512), // fg uv rect
                scroller, true // use vertical graphics
                );
            root.addChildLast(scroll_tw);

            // Toggles start from the saved values, so the screen reflects stored settings each
            // time it is built.
            WidgetBase button = new OptionToggleWidget(
                0, 0,
                scroller.m_w, TranslationMgr.get("music"),
                new iRect(2, 6, 1, 1, 8, 8),
                onMusic, SaveMgr.isMusic(),
                Game.m_all_icons_txtr);
            scroller.addListItem(button);

            button = new OptionToggleWidget(
                0, 0,
                scroller.m_w, TranslationMgr.get("sound_effects"),
                new iRect(0, 7, 1, 1, 8, 8),
                onSfx, SaveMgr.isSFX(),
                Game.m_all_icons_txtr);
            scroller.addListItem(button);

            // The mission assist row is left out entirely when retro mode is on. The mode is read
            // once at build time, so a later change shows only after a rebuild.
            if (!SaveMgr.isRetroMode())
            {
                button = new OptionToggleWidget(
                    0, 0,
                    scroller.m_w, TranslationMgr.get("mission_assist"),
                    new iRect(3, 7, 1, 1, 8, 8),
                    onMissionAssist, SaveMgr.isMissionAssistEnabled(),
                    Game.m_all_icons_txtr);

                scroller.addListItem(button);
            }

            // Button rows pass null as the icon page name, so the base takes the supplied icon
            // page.
            button = new OptionButtonWidget(
                0, 0,
                scroller.m_w, TranslationMgr.get("achievements"),
                new iRect(0, 5, 1, 1, 8, 8),
                onAchievements, null,
                Game.m_all_icons_txtr);

            scroller.addListItem(button);

            button = new OptionButtonWidget(
                0, 0,
                scroller.m_w, TranslationMgr.get("glossary"),
                new iRect(1, 7, 1, 1, 8, 8),
                onGlossary, null,
                Game.m_all_icons_txtr);

            scroller.addListItem(button);

            button = new OptionButtonWidget(
             0, 0,
             scroller.m_w, TranslationMgr.get("credits"),
             new iRect(1, 6, 1, 1, 8, 8),
             onCredits, null,
             Game.m_all_icons_txtr);

            scroller.addListItem(button);

            // Start the list at its top.
            scroller.setScrollPos(0);

            return root;
        }


   
    } // Class Options UI
}
