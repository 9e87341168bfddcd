/*
 * Builds the glossary screen: a vertically scrolling list of topic rows, one per pair of entries
 * in two parallel, null-terminated key arrays, plus a hidden full-screen detail page. A row
 * released without having been dragged copies its translated title and body into the detail page
 * and makes the page visible. The screen's root widget answers the back message by hiding that
 * page again. The detail page is held in a static field that build assigns, and both the rows and
 * the root read it, so build must run before either handles input.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed
{
    public class GlossaryUI
    {
        /// <summary>
        /// Packed colour used for the detail page's body text and, through Sprites.SetColorF, for
        /// its heading and title, so all three match.
        /// </summary>
        private const uint ABTextColour = 0x91f9a6ff;

        /// <summary>
        /// Root of the glossary screen; its only added behaviour is the back handling below.
        /// </summary>
        public class GlossaryRootWidget : WidgetBase
        {
            public GlossaryRootWidget(int x, int y, int w, int h) : base(x, y, w, h)
            {
            }

            /// <summary>
            /// Returns 1 when the message was consumed and 0 otherwise. Back is consumed here only
            /// while the detail page is showing, so the first back closes the page and a later back
            /// is left unhandled by this widget.
            /// </summary>
            public override int sendMessage(WidgetBase.MSG msg_id, int msg_parm)
            {
                switch (msg_id)
                {
                    case WidgetBase.MSG.MSG_ID_BACK:
                        // Reads the static detail page created in build; that field is null until
                        // build has run.
                        if (m_info_widget.m_visible == true)
                        {
                            m_info_widget.m_visible = false;
                            Game.play(SFX.SFX_BACK);
                            return 1;
                        }
                        break;
                }

                return 0;
            }
        }

        /// <summary>
        /// Full-screen detail page: the body text sits in its own clipped scroller with a track,
        /// while the heading, icon, title and divider lines are drawn directly in render.
        /// </summary>
        public class InfoWidget : ScreenRootWidget
        {
             private Texture2D m_icons;
            private VScrollWidget m_scroller;
            private VScrollTrackWidget m_scroll_track;
            private BreakingTextWidget m_body_widget;

            private string m_title;
            private string m_info;

            /// <summary>
            /// The body area starts 940 below the top and is inset 304 on each side, so its width
            /// is w - 608 (1440 for w = 2048). The scroller edge scales as 256 per 2048 of width,
            /// giving 256 at w = 2048.
            /// </summary>
            public InfoWidget(int x, int y, int w, int h) : base(x, y, w, h)
            {
                m_title = null;
                m_info = null;
                m_icons = Game.m_icons_txtr;

                int body_y = 940;
                int edge_w = 256 * w / 2048;

        
                m_scroller = new VScrollWidget(304, body_y, w - 608, h - body_y, edge_w);
                // Clipping keeps the long body text from drawing outside the scroll area as it
                // moves.
                m_scroller.m_clip_children = true;
                addChildLast(m_scroller);

                // The body is the scroller's only list item and spans the scroller's full width.
                m_body_widget = new BreakingTextWidget(0, 0,
                    m_scroller.m_w, 508,
                    Game.m_font,
                    ABTextColour,
                    60, 60, null);

                m_scroller.addListItem(m_body_widget);

                // The track sits left of the body at x 92 and is 600 shorter than the body area (h
                // - 940 - 600), using the same texture regions as the other list screens' tracks.
                m_scroll_track = new VScrollTrackWidget(
                m_icons,
                92, body_y,
                120, h - body_y - 600,
                new iRect(462, 274, 40, 8, 512, 512),
                new iRect(458, 314, 48, 16, 512, 512),
                m_scroller, true);

                addChildLast(m_scroll_track);
            }

            /// <summary>
            /// Stores title and body for render, then sets the body text and calls layoutChanged so
            /// the scroller takes in the new content; the scroll reset comes last so it applies to
            /// that new content.
            /// </summary>
            public void setInfo(string title, string info)
            {
                m_title = title;
                m_info = info;

                m_body_widget.setText(info);
                m_scroller.layoutChanged();
                m_scroller.setScrollPos(0);
            }

            /// <summary>
            /// The base call draws the children (body scroller and track) first, then the heading
            /// is overlaid. Until setInfo has supplied both strings, nothing beyond the children is
            /// drawn.
            /// </summary>
            public override void render(iRect clip)
            {
                base.render(clip);

                Sprites.SetAlphaMode(true);
                Font fo = new Font(Game.m_font);
                fo.m_halign = Font.HAlign.HAlign_Left;
                fo.m_valign = Font.VAlign.VAlign_Top;

                if (m_info != null && m_title != null)
                {
                    // Re-shown on every frame that has content.
                    m_body_widget.m_visible = true;

                    int x, y;            
                    int title_x = 576;
        
                    int size_of_charw = 60;
                    int size_of_charh = 64;

                    x = m_screen_rect.left + 152 - 60;
                    y = m_screen_rect.top + 400;                 

                    Sprites.SetColorF(ABTextColour);

                    fo.m_halign = Font.HAlign.HAlign_Left;
                    fo.m_valign = Font.VAlign.VAlign_Top;
                  
                    // Heading position relative to the page's top-left: 88 across and 320 down.
                    x = m_screen_rect.left + 88;
                    y = m_screen_rect.top + 320;
                    int title_header_h = 80;
                    // The heading uses its own 80-unit glyph size rather than the title's 60.
                    fo.print2(x,y, title_header_h,title_header_h, TranslationMgr.get("glossary"));
                    // Moves down by the font height at size 60 plus an 80 gap to the first
                    // divider.
                    y += fo.getHeight2(size_of_charw) + 40 + 40;

                    Sprites.SetColorF(0xffffffff);
                    // Full-width divider 32 high, cut from a thin strip of the icons texture given
                    // as fractional UVs (left, top, width, height).
                    Sprites.AddSprite(m_icons, 0, y, m_w, 32, 0xfa / 256f, 0f, 0x2 / 256f, 0x10 / 512f);

                    // Draws a 256-square icon at x 304 from a grid of 128-texel cells in a 1024
                    // texture: the UVs select column 3, row 0, one cell wide and high, e.g. left =
                    // 384 / 1024 = 0.375.
                    Sprites.AddSprite(Game.m_all_icons_txtr,
                        304, y + 40 / 2,
                        256, 256,
                        (3 * 128) / 1024.0f,
                        (0 * 128) / 1024.0f,
                        (1 * 128) / 1024.0f,
                        (1 * 128) / 1024.0f);

                    // Centred vertical alignment makes the title's y its midline.
                    fo.m_valign = Font.VAlign.VAlign_Centre;

                    // At x 576 the title starts just right of the icon, which ends at 304 + 256 =
                    // 560.
                    x = m_screen_rect.left + title_x;
                    y += 128;
                    fo.print2(x, y + 20, size_of_charw, size_of_charw, m_title);

                    y += 128;

                    // The second divider is drawn 256 below the first.
                    Sprites.AddSprite(m_icons, 0, y, m_w, 32, 0xfa / 256f, 0f, 0x2 / 256f, 0x10 / 512f);
                    y += size_of_charh;

                }

            }

        } // InfoWidget

        /// <summary>
        /// One topic row: a button that tells a tap from a scroll gesture, so dragging the list
        /// does not open a topic.
        /// </summary>
        public class GlossaryItemWidget : ButtonWidget
        {

            private const int DragThreshold = 32;
            private const int ItemHeight = 320;
            private const int OutlineHeight = 320;
            private const int LeftMargin = 32;
            private const int LeftTextMargin = 384;
            private const int RightMargin = 256;
            private const int TextSize = 64;
            private const int IconSize = 256;
            private const int ButtonSize = 256;

            private Texture2D m_icons;
            private string m_title;
            private string m_info;
            private iRect m_icon_uv;
            private bool m_dragged;
            
            /// <summary>
            /// Title and body keys are translated once here; render divides the icon rect's edges
            /// by 65536 to get texture coordinates.
            /// </summary>
            public GlossaryItemWidget( int x, int y, int w, string title, string info, iRect uv ) : base(  Game.m_button_edges_txtr, x, y, w, ItemHeight,
				    new iRect(0,  0, 1024, 80, 1024, 256),
                            null, null)
            {
                // Accepts drag actions as well as touches so the row sees the drags it passes on
                // to the scroller.
                m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag);
                m_double_draw_on_press = true;
                m_icons = Game.m_all_icons_txtr;
                m_dragged = false;
                m_title = TranslationMgr.get( title );
                m_info = TranslationMgr.get( info );
                m_icon_uv = uv;
            }

            /// <summary>
            /// Each new press clears the drag flag and is forwarded to the parent so the list can
            /// start tracking a scroll; the parent's answer becomes the result.
            /// </summary>
            public override bool onDown(int touch_x, int touch_y)
            {
                base.onDown(touch_x, touch_y);
                m_dragged = false;
                return m_parent.onDown(touch_x, touch_y);
            }

            /// <summary>
            /// The parent is released first, then the button's own state. The detail page opens
            /// only when the press never moved past the drag threshold.
            /// </summary>
            public override bool onUp()
            {
                m_parent.onUp();
                base.onUp();

                if (m_dragged == false)
                {
                    // Text is set before the page is made visible so its first frame shows this
                    // topic.
                    m_info_widget.setInfo(m_title, m_info);
                    m_info_widget.m_visible = true;
                    Game.play(SFX.SFX_SELECT);
                }             

                return true;
            }

            public override bool onDrag(int touch_x, int touch_y, int drag_x, int drag_y)
            {
                // Only vertical travel counts: a touch at y 100 and a drag at y 140 give 40, over
                // the threshold of 32, so the release is ignored. The flag stays set until the
                // next press.
                int disy = drag_y - touch_y;
                if (disy < 0) disy = -disy;
                if (disy > DragThreshold) m_dragged = true;

                return m_parent.onDrag(touch_x, touch_y, drag_x, drag_y);
            }

            // We can separate the area in between lines
            // as a part of the button
            public override int getHeight()
            {
                // Each row reports 320 + 96 = 416.
                return m_h + 96;
            }

            public override void render(iRect clip)
            {
                base.render(clip);

                Sprites.SetColorF(0xffffffff);
                Sprites.SetAlphaMode(true);

                int topx = m_screen_rect.left + LeftMargin;
                // Centres the 256 icon vertically in the row: for top 0 and bottom 320, (0 + 320 -
                // 256) / 2 = 32.
                int topy = (m_screen_rect.top + m_screen_rect.bottom - ButtonSize) / 2;

                Sprites.AddSprite(
                    m_icons, //texture
                    topx, topy, ButtonSize, ButtonSize,// x, y, w, h
                    m_icon_uv.left / 65536f, m_icon_uv.top / 65536f, m_icon_uv.right / 65536f, m_icon_uv.bottom / 65536f); // uv

                Font fo = new Font(Game.m_font);

                topx = m_screen_rect.left + LeftTextMargin;
                // Row midline; with centred alignment the title sits level with the icon.
                topy = (m_screen_rect.top + m_screen_rect.bottom) / 2;

                fo.m_halign = Font.HAlign.HAlign_Left;
                fo.m_valign = Font.VAlign.VAlign_Centre;
                
                fo.print2(topx, topy , TextSize, TextSize, m_title);
            }
        } // GlossaryItemWidget
        
        /// <summary>
        /// Root of the most recent build.
        /// </summary>
        private static WidgetBase m_glossary_root = null;
        /// <summary>
        /// Single detail page shared by the root widget and every row; each build replaces it.
        /// </summary>
        private static InfoWidget m_info_widget = null;

        /// <summary>
        /// Keys paired by index with the topic keys below; the null entry ends the list.
        /// </summary>
        private static string[] m_glossary_titles = new string[] {
        "help_title_1",
        "help_title_2",
        "help_title_3",
        "help_title_4", 
        "help_title_5",
        "help_title_6", 
        null }; // end of list

        /// <summary>
        /// Build stops at the first index where either array holds null, so the two arrays must
        /// keep matching lengths.
        /// </summary>
        private static string[] m_glossary_topics = new string[] { 
        "Help_topic_1",
        "Help_topic_2",
        "Help_topic_3",
        "Help_topic_4",
        "Help_topic_5",
        "Help_topic_6", 
        null }; // end of list
        

        /// <summary>
        /// Assembles the root, scroller, track, one row per key pair and the hidden detail page,
        /// and stores the root and page in the static fields, replacing any earlier build.
        /// </summary>
        public static WidgetBase build(iRect r)
        {
            
            WidgetBase root = new GlossaryRootWidget( 0, 0, r.right, r.bottom );

            // Calculate a new edge size for the scroller
            int edge_w = 256 * (r.right-r.left) / 2048;

            int hooter_h = r.bottom-r.top;
            int header_h = r.bottom-r.top;

            // create a scroller that occupies the middle of the screen
            VScrollWidget     scroller   = new VScrollWidget( 260, 596 , r.right-260, r.bottom - 596 , 476);
            // The track sits 80 in from the left, beside the list that starts at x 260, and shares
            // its top of 596.
            VScrollTrackWidget scroll_tw = new VScrollTrackWidget( 
                Game.m_icons_txtr,
                r.left + 80, 596, // x,y,
                128, 2004, // w,h
                new iRect(462, 274, 40,  8, 512, 512), // bg uv rect
                new iRect(458, 314, 48, 16, 512, 512), // fg uv rect
                scroller, true // use vertical graphics
                );
            root.addChildLast(scroller);
            root.addChildLast( scroll_tw );

           // Six key pairs here give six rows.
           for( int i=0; ( m_glossary_titles[i] != null  && m_glossary_topics[i] != null) ; i++ )
            {
                GlossaryItemWidget gly_item = new GlossaryItemWidget(
                    0, 0,
                    scroller.m_w, 
                    m_glossary_titles[i], 
                    m_glossary_topics[i],
                    new iRect( 1,  7, 1, 1, 8, 8 ) );

                scroller.addListItem(gly_item);
            }

           // Added after the list and track, so the detail page comes later in the root's child
           // order than the widgets it covers; it stays hidden until a row opens it.
           m_info_widget = new InfoWidget(0, 0, r.right, r.bottom);
           m_info_widget.m_visible = false;
           root.addChildLast(m_info_widget);

            // Start the list at its top.
            scroller.setScrollPos(0);
            m_glossary_root = root;

            return root;
        }
    }
}
