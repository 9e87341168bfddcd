/*
 * Runs the main menu as a carousel of five icon buttons: start, mode toggle, shop, credits and
 * options. An invisible touch strip over the carousel turns a tap without horizontal drag into a
 * call to the centred button's callback. Each callback ignores presses from buttons that are not
 * centred, and all but the mode toggle store a target section, plus a shop mode for the shop, and
 * start a fade. process calls setNextSection once the fade reaches 1. The root widget draws the
 * centred item's title and blurb, picking the classic or enhanced text from the save data's retro
 * flag. leave saves the scroll index so the next enter restores it.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Services;

namespace AlienBreed
{
  public class SectionNewMainMenu : Game.UISection
  {
    public SectionNewMainMenu() : base ("main_menu") { }

    /// <summary>
    /// Indexes m_home_titles and m_home_blurbs. Index 1 (TextIX_ModeClassic) holds the
    /// enhanced-mode key and index 2 holds the classic-mode key.
    /// </summary>
    private enum TextIX	// just for convenience in this context
    {
      TextIX_Options		= 0,
      TextIX_ModeClassic		= 1,
      TextIX_ModeEnhanced		= 2,
      TextIX_PlayClassic		= 3,
      TextIX_PlayEnhanced		= 4,
      TextIX_Shop		= 5,
      TextIX_GetCredits		= 6,
      TextIX_Cnt		= 7,
    };

    /// <summary>
    /// Subtracted from the height of the touch strip built in enter.
    /// </summary>
    private const int snk_moveupby	= 200;

    /// <summary>
    /// Translation keys with a trailing null at index TextIX_Cnt. On the first enter each key is
    /// replaced in place by its translated text, and the null entry is never looked up.
    /// </summary>
    private static string [] m_home_titles = {
      "home_title_options",
      "home_title_enhanced_mode",
      "home_title_classic_mode",
      "home_title_play_classic",
      "home_title_play_enhanced",
      "home_title_shop",
      "home_title_credits",
      null,
    };

    private static string [] m_home_blurbs= {
      "home_blurb_options",
      "home_blurb_enhanced_mode",
      "home_blurb_classic_mode",
      "home_blurb_play_classic",
      "home_blurb_play_enhanced",
      "home_blurb_shop",
      "home_blurb_credits",
      null,
    };

    private static CarouselWidget m_carousel	= null;
    private static Game.UISection m_next_section = null;
    private static Texture2D m_enhanced_bg_texture	= null;
    private static Texture2D m_retro_bg_texture		= null;
    private static Texture2D m_more_games_texture		= null;
    private static Texture2D m_home_icons_texture		= null;
    private static float m_flicker_time		= 0.0f;
    private static float m_flicker_val		= 0.0f;
    private static int m_shop_mode			= 0;
    private static float m_more_games_scale	= 1.0f;
    private static int m_cheat_cnt		= 0;
    /// <summary>
    /// Rebuilt on each enter and dropped in leave.
    /// </summary>
    private static WidgetBase m_root_widget		= null;
    /// <summary>
    /// Scroll index saved by leave and restored by the next enter; it is 0 on the first visit.
    /// </summary>
    private static int m_home_selection		= 0;
    private float m_pulse_time			= 0.0f;
    private static InAppPurchaseDialog iap	= null;
    private static int iap_mode			= 0;
    /// <summary>
    /// Guards the one-time translation, since translating twice would look up already-translated
    /// text as a key.
    /// </summary>
    private static bool first_time		= true;

    public class MainMenuRoot : WidgetBase
    {
      public int m_old_selection;

      public MainMenuRoot(int x, int y, int w, int h) : base(x, y, w, h)
      {
        m_old_selection = -1;
      }

      public override void process(float frametime)
      {
        int selection;

        // Plays a tick when the centred index changes, but not for the first index recorded after
        // construction.
        selection = m_carousel.getScrollItemIX();
        if (selection != m_old_selection)
        {
          if (m_old_selection != -1)
          {
            CSound.play(SFX.SFX_TICK);
          }

          m_old_selection = selection;
        }
      }

      public override void render(iRect clip_rect)
      {
        Font font;
        MMCarouselButton item;
        int x, y;
        int text_ix = 0;

        // Every item added in enter is an MMCarouselButton, so this cast holds for the items built
        // here.
        item = (MMCarouselButton)m_carousel.getScrollItem();
        if (item != null)
        {
          Sprites.SetColorF(0xffffffff);

          font = new Font(Game.m_font);
          font.m_halign = Font.HAlign.HAlign_Centre;
          font.m_valign = Font.VAlign.VAlign_Bottom;

          int title_y_size = 80; int blurb_y_size = 50;

          // Index 1 picks the classic text pair in retro mode and index 0 picks the enhanced pair
          // otherwise.
          text_ix = SaveMgr.isRetroMode() ? 1 : 0;

          // A 32-pixel strip from the icons texture is stretched across the full width at y 2460,
          // between the title and the blurb.
          Sprites.AddSprite(Game.m_icons_txtr, 0, 2460, m_w, 32, 1000.0f/1024.0f, 0, 1.0f/128.0f, 1.0f/32.0f);

          x = (m_screen_rect.left + m_screen_rect.right) / 2;
          y = 2120;
          font.m_valign = Font.VAlign.VAlign_Bottom;
          Sprites.SetColorF(0xffffffff);
          // The title's bottom edge sits at y 2120, and the blurb below is top-aligned at y 2596
          // in green.
          font.print2(x, y, title_y_size, title_y_size, item.m_title[text_ix]);

          y = 2596;
          font.m_valign = Font.VAlign.VAlign_Top;
          Sprites.SetColorF(0x5ab45aff);
          font.print2(x, y, blurb_y_size, blurb_y_size, item.m_blurb[text_ix]);
        }
      }
    }

    //--------------------------------------------------------------------------

    public class CarouselSelectionWidget : WidgetBase
    {
      /// <summary>
      /// Carousel whose centred item this strip activates and to which all touch input is
      /// forwarded.
      /// </summary>
      public CarouselWidget m_carousel;
      /// <summary>
      /// Set once a drag moves far enough sideways; it is cleared on each new touch.
      /// </summary>
      public bool m_dragged;

      /// <summary>
      /// Only horizontal distance counts. For example, a touch at x 100 dragged to x 140 gives
      /// delta 40 &gt; 32, so the release scrolls the carousel instead of activating the centred
      /// item.
      /// </summary>
      private const int DragThreshold = 32;

      public CarouselSelectionWidget(int x, int y, int w, int h, CarouselWidget car) : base(x, y, w, h)
      {
        m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag);
        m_carousel      = car;
        m_dragged       = false;
      }

      public override bool onDown(int touch_x, int touch_y)
      {
        m_dragged = false;

        return m_carousel.onDown(touch_x, touch_y);
      }

      public override bool onUp()
      {
        if (!m_dragged)
        {
          CarouselButton item = (CarouselButton)m_carousel.getScrollItem();

          if (item != null)
          {
            // The centred item's callback runs before the carousel sees the release.
            item.m_cbUp(item);
          }
        }

        return m_carousel.onUp();
      }

      public override bool onDrag(int touch_x, int touch_y, int drag_x, int drag_y)
      {
        int delta;

        delta = drag_x - touch_x;
        if (delta < 0)
        {
          delta = -delta;
        }

        if (delta > DragThreshold)
        {
          m_dragged = true;
        }

        return m_carousel.onDrag(touch_x, touch_y, drag_x, drag_y);
      }
    }

    /// <summary>
    /// m_shop_mode is later passed to the shop section as its entercode, choosing the options view.
    /// </summary>
    public static bool onSettings(WidgetBase btn)
    {
      if (m_carousel.getScrollItem() != btn)
      {
        return true;
      }

      if (m_next_section == null)
      {
        Game.play(SFX.SFX_SELECT);

        m_next_section = Game.m_section_new_shop;
        m_shop_mode = (int)SectionNewShop.Code.EnterOptions;

        Game.setFade(1.0f);
      }

      return true;
    }

    public static bool onRetro(WidgetBase btn)
    {
      if (m_carousel.getScrollItem() != btn)
      {
        return true;
      }

      if (m_next_section == null)
      {
        Game.play(SFX.SFX_SELECT);

        // The toggle is written to the save data at once. No section change happens here, and the
        // menu redraws in the new mode on the next frame.
        SaveMgr.setRetroMode(!SaveMgr.isRetroMode());
        SaveMgr.write();

        /* whenever the game mode changes, make menu restart music */
        CSound.stopmusic();
      }

      return true;
    }

    /// <summary>
    /// Heads to the level-select section and sets the map name to the first story with mode 1
    /// before the fade completes.
    /// </summary>
    public static bool onStart(WidgetBase btn)
    {
      if (m_carousel.getScrollItem() != btn)
      {
        return true;
      }

      if (m_next_section == null)
      {
        Game.play(SFX.SFX_SELECT);
        m_next_section = Game.m_section_level_select;
        Game.setFade(1.0f);
        Game.setMapName((int)GameInfo.storyID.StoryLevel_AB, 1);
      }

      return true;
    }

    public static bool onShop(WidgetBase btn)
    {
      if (m_carousel.getScrollItem() != btn)
      {
        return true;
      }

      if (m_next_section == null)
      {
        Game.play(SFX.SFX_SELECT);
        m_next_section = Game.m_section_new_shop;
        m_shop_mode = (int)SectionNewShop.Code.EnterShop;

        Game.setFade(1.0f);
      }

      return true;
    }

    public static bool onGetCredits(WidgetBase btn)
    {
      if (m_carousel.getScrollItem() != btn)
      {
        return true;
      }

      if (m_next_section == null)
      {
        Game.play(SFX.SFX_SELECT);
        m_next_section = Game.m_section_new_shop;
        m_shop_mode = (int)SectionNewShop.Code.EnterOnlineShop;

        Game.setFade(1.0f);
      }

      return true;
    }

    /// <summary>
    /// Plays a sound only; it sets no section.
    /// </summary>
    public static bool onLeaderboards(WidgetBase btn)
    {
      if (m_next_section == null)
      {
        Game.play(SFX.SFX_SELECT);
      }
      return true;
    }

    public override void enter(int entercode)
    {
      iRect rect = new iRect();
      int cx;

      if (first_time)
      {
        first_time = false;
        // Loops over the seven real entries and never passes the trailing null to
        // TranslationMgr.get.
        for (int i=0; i<(int)TextIX.TextIX_Cnt; i++)
        {
          m_home_titles[i] = TranslationMgr.get(m_home_titles[i]);
          m_home_blurbs[i] = TranslationMgr.get(m_home_blurbs[i]);
        }
      }

      m_cheat_cnt = 0;
      m_pulse_time = 0.0f;

      ViewManager.initialiseVirtualScreen(-1, 3072);
      ViewManager.setTopLeft(0, 0, false);

      m_next_section = null;

      m_enhanced_bg_texture = new Texture2D("/Application/ui/enhanced_logo.png", false);
      m_retro_bg_texture = new Texture2D("/Application/ui/retro_logo.png", false);
      m_home_icons_texture = new Texture2D(Game.pngName("/Application/ui/home_icons"), false);

      Game.setFade(0.0f);
      Game.setFadeTime(0.25f);

      rect = new iRect();
      ViewManager.getClippingRegion(rect);
      // Horizontal centre of the clipping region, used to centre the touch strip.
      cx = (rect.right + rect.left) / 2;

      int btn_h;

      m_root_widget = new MainMenuRoot(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);

      // Picks a carousel spacing from the screen's right edge. Thresholds are strict, so a width
      // of 5000 gives 630 and exactly 4096 gives 510.
      if(rect.right > 5400)
      {
        btn_h = 670;
      }
      else if(rect.right > 4900)
      {
        btn_h = 630;
      }
      else if(rect.right > 4096)
      {
        btn_h = 580;
      }
      else
      {
        btn_h = 510;
      }

      CarouselWidget carousel = new CarouselWidget(0, 2100, m_root_widget.m_w, 512, btn_h);
      m_carousel = carousel;
      m_root_widget.addChildLast(carousel);

      carousel.m_unselected_opacity = 0.35f;
      carousel.m_unselected_scale = 0.5f;

      MMCarouselButton item;

      // Items are added in this order, so index 0 is start and index 4 is options;
      // m_home_selection refers to these positions.
      item = new MMCarouselButton(m_home_icons_texture, 1024, 512, new iRect(0, 1, 2, 1, 4, 2), onStart, m_home_titles[(int)TextIX.TextIX_PlayEnhanced], m_home_blurbs[(int)TextIX.TextIX_PlayEnhanced], m_home_titles[(int)TextIX.TextIX_PlayClassic], m_home_blurbs[(int)TextIX.TextIX_PlayClassic]);
      carousel.addListItem(item);

      item = new MMCarouselButton(m_home_icons_texture, 492, 512, new iRect(1, 0, 1, 1, 4, 2), onRetro, m_home_titles[(int)TextIX.TextIX_ModeEnhanced], m_home_blurbs[(int)TextIX.TextIX_ModeEnhanced], m_home_titles[(int)TextIX.TextIX_ModeClassic], m_home_blurbs[(int)TextIX.TextIX_ModeClassic]);
      carousel.addListItem(item);

      item = new MMCarouselButton(m_home_icons_texture, 512, 512, new iRect(2, 0, 1, 1, 4, 2), onShop, m_home_titles[(int)TextIX.TextIX_Shop], m_home_blurbs[(int)TextIX.TextIX_Shop], m_home_titles[(int)TextIX.TextIX_Shop], m_home_blurbs[(int)TextIX.TextIX_Shop]);
      carousel.addListItem(item);

      item = new MMCarouselButton(m_home_icons_texture, 512, 512, new iRect(3, 0, 1, 1, 4, 2), onGetCredits, m_home_titles[(int)TextIX.TextIX_GetCredits], m_home_blurbs[(int)TextIX.TextIX_GetCredits], m_home_titles[(int)TextIX.TextIX_GetCredits], m_home_blurbs[(int)TextIX.TextIX_GetCredits]);
      carousel.addListItem(item);

      item = new MMCarouselButton(m_home_icons_texture, 512, 512, new iRect(0, 0, 1, 1, 4, 2), onSettings, m_home_titles[(int)TextIX.TextIX_Options], m_home_blurbs[(int)TextIX.TextIX_Options], m_home_titles[(int)TextIX.TextIX_Options], m_home_blurbs[(int)TextIX.TextIX_Options]);
      carousel.addListItem(item);

      // Restores the index saved by the previous leave.
      carousel.setScrollItem(m_home_selection);

      // The strip is 800 wide and centred on cx, starting at y 1860. With a bottom edge of 3072
      // its height is 3072-2060-200 = 812.
      CarouselSelectionWidget selection = new CarouselSelectionWidget(cx - 400, 1860, 800, rect.bottom - 2060 - snk_moveupby, carousel);
      m_root_widget.addChildLast(selection);
    }

    public override void leave()
    {
      // The index is read before the widgets are dropped so the next enter can restore it.
      m_home_selection = m_carousel.getScrollItemIX();

      if (m_root_widget != null)
      {
        m_root_widget = null;
      }
      if (m_home_icons_texture != null)
      {
        m_home_icons_texture.Dispose();
        m_home_icons_texture = null;
      }
      if (m_retro_bg_texture != null)
      {
        m_retro_bg_texture.Dispose();
        m_retro_bg_texture = null;
      }
      if (m_enhanced_bg_texture != null)
      {
        m_enhanced_bg_texture.Dispose();
        m_enhanced_bg_texture = null;
      }

      base.leave();
    }

    public override void process(float frametime)
    {
      float phase, w;

      phase = (float)Math.Sin(m_pulse_time);
      w = (phase + 1.0f) * 0.5f;

      m_pulse_time += frametime * 2.0f;
      if (m_pulse_time >= AppMain.PI2)
      {
        m_pulse_time -= AppMain.PI2;
      }

      // Maps w into 0.7..1, so no clamp is needed here. The resulting brightness is packed into
      // the top three bytes, as in the level-select screen.
      w = 0.7f * (1.0f - w) + w;
      m_carousel.m_selected_colour = ((uint)(w * 255.0f) << 24) + ((uint)(w * 255.0f) << 16) + ((uint)(w * 255.0f) << 8);

      Game.requestProcessBackgroundEffect();

      m_flicker_val = 0.75f + (float)Math.Sin(m_flicker_time) * 0.25f;
      m_flicker_time += frametime * 2;

      WidgetBase.process(frametime, m_root_widget, null);

      // Music restarts only while nothing is playing and no exit is pending, which covers the stop
      // issued by onRetro.
      if (CSound.ismusicplaying() == -1 && m_next_section == null)
      {
        Game.playUIMusic(frametime);
      }

      if (m_next_section != null && Game.getFade() == 1.0f)
      {
        // Only the shop receives the stored mode as its entercode; other sections get 0.
        if (m_next_section == Game.m_section_new_shop)
        {
          Game.setNextSection(m_next_section, m_shop_mode);
        }
        else
        {
          Game.setNextSection(m_next_section, 0);
        }
      }
    }

    public override void render()
    {
      iRect rect;

      Sprites.SetColorF(0xffffffff);

      ViewManager.setTopLeft(0, 0, false);
      ViewManager.beginRender();

      rect = new iRect();
      ViewManager.getClippingRegion(rect);

      // Retro mode draws the starfield opaque and then blends the 2048x1024 retro logo centred at
      // y 692. Enhanced mode draws the normal background, and both modes then get the interlace
      // effect.
      if (SaveMgr.isRetroMode())
      {
        Sprites.SetAlphaMode(false);
        Game.renderStarfield();

        Sprites.SetColorF(0xffffffff);
        Sprites.SetAlphaMode(true);
        Sprites.AddSprite(m_retro_bg_texture, (rect.left + rect.right) / 2 - 1024, 692, 2048, 1024, 0, 0, 1, 1);
      }
      else
      {
        Sprites.SetAlphaMode(false);
        Game.drawBackground();
        Sprites.SetAlphaMode(true);
      }

      Game.drawInterlaceEffect();

      if (!SaveMgr.isRetroMode())
      {
        // The enhanced logo is drawn after the interlace effect, and the widgets are drawn last on
        // top of everything.
        Game.drawBackground2(m_enhanced_bg_texture);
      }

      Sprites.SetColorF(0xffffffff);
      WidgetBase.render(m_root_widget, null);
    }
  }
}
