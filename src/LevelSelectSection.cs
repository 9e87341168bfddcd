/*
 * Runs the game-selection screen. enter loads one texture per game, builds a root widget holding a
 * carousel of game buttons and a full-screen border wired to onBack, then scrolls the carousel to
 * the current world id. Each frame, process runs the widget tree and pulses the centred item's
 * colour. While no exit is pending it also copies the centred button's m_user_data into m_story_id
 * and pushes that game's description to the root widget. onSelectGame and onBack set
 * m_next_section and start a fade, and process switches section once the fade reaches 1. leave
 * disposes the textures that enter created.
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
  public class SectionLevelSelect : Game.UISection
  {
    public SectionLevelSelect() : base("game_select") {}

    ///////////////////////////////////////////////////////////////////////////

    public class LevelSelectRootWidget : ScreenRootWidget
    {
      /// <summary>
      /// Description of the game currently centred in the carousel; it is null until setGameDesc
      /// runs, and render draws a title only when it is non-null.
      /// </summary>
      private GameInfo.GAME_DESC m_game_desc;
      private TextWidget m_blurb_widget;
      private int m_old_selection;

      /// <summary>
      /// Both margins are 256, so the blurb box starts at x=256 and is w-512 wide, which keeps it
      /// horizontally centred.
      /// </summary>
      private const int LeftTextMargin    = 256;
      private const int RightTextMargin   = 256;
      private const int OutlineChunk     = 256;

      public LevelSelectRootWidget(int x, int y, int w, int h) : base(x, y, w, h)
      {
        Font font;

        m_game_desc = null;

        font = new Font(Game.m_font);
        font.m_halign = Font.HAlign.HAlign_Centre;
        font.m_valign = Font.VAlign.VAlign_Top;
        // The box spans y 1520 to 2504 (1520+984), so its bottom edge meets the second strip drawn
        // in render.
        m_blurb_widget = new TextWidget(RightTextMargin, 1520, w - LeftTextMargin - RightTextMargin, 984, "", font, 50, m_text_colour, true);
        addChildLast(m_blurb_widget);

        // -1 means no carousel index has been seen yet, so the first frame records the selection
        // without playing a tick.
        m_old_selection = -1;
      }

      /// <summary>
      /// Called from refreshButtons on every frame that has no pending exit, so the blurb text is
      /// reset each frame to the centred game's m_blurb.
      /// </summary>
      public void setGameDesc(GameInfo.GAME_DESC gd)
      {
        m_game_desc = gd;

        if (m_game_desc != null)
        {
          m_blurb_widget.setText(gd.m_blurb);
        }
        else
        {
          m_blurb_widget.setText("blurb not set");
        }
      }

      /// <summary>
      /// m_carousel_widget is the section's static field, assigned in enter right after this widget
      /// is built, so this relies on enter having run first.
      /// </summary>
      public override void process(float frametime)
      {
        int selection;

        selection = m_carousel_widget.getScrollItemIX();
        if (selection != m_old_selection)
        {
          if (m_old_selection != -1)
          {
            // A tick plays only for later changes of index, never for the first one recorded.
            CSound.play(SFX.SFX_TICK);
          }

          m_old_selection = selection;
        }

        base.process(frametime);
      }

      public override void render(iRect clip)
      {
        base.render(clip);

        // Opaque white tint with alpha blending, so the strips keep the texture's own colours.
        Sprites.SetColorF(uint.MaxValue);
        Sprites.SetAlphaMode(true);
        
        // Two 32-pixel-high strips from the icons texture are stretched across the full widget
        // width at y 1280 and y 2504, bracketing the blurb area.
        Sprites.AddSprite(Game.m_icons_txtr, 0, 1280, m_w, 32, 1000.0f/1024.0f, 0, 1.0f/128.0f, 1.0f/32.0f);
        Sprites.AddSprite(Game.m_icons_txtr, 0, 2504, m_w, 32, 1000.0f/1024.0f, 0, 1.0f/128.0f, 1.0f/32.0f);

        Font font;

        font = new Font(Game.m_font);
        
        if (m_game_desc != null)
        {
          int x, y;
          int title_y_size = 80;

          font.m_halign = Font.HAlign.HAlign_Centre;
          font.m_valign = Font.VAlign.VAlign_Top;

          // Horizontal centre of the screen rectangle, for example (0 + 1920) >> 1 = 960.
          x = (m_screen_rect.left + m_screen_rect.right) >> 1;
          y = 320;
          // The title is drawn top-aligned at y 320 in 80-unit glyphs, above the carousel that
          // starts at y 592.
          font.print2(x, y, title_y_size, title_y_size, m_game_desc.m_title);
        }

      }
    }

    ///////////////////////////////////////////////////////////////////////////


    private static uint m_text_colour				= 0xa8f894ff;
	/// <summary>
	/// Set by refreshButtons from the save data's unlock state for deck 1 of the centred story.
	/// </summary>
	private static bool m_game_unlocked		= false;
	private static bool m_can_purchase		= false;
    private static bool m_is_buying         = false;
    private static int m_story_id				= 0;
	private static int m_deck_ix				= 0;
	private static bool m_continue			= false;
	private static bool m_exit_to_game = false;
	private static Game.UISection m_next_section	= null;
	private static Texture2D m_select_ab_txtr		= null;
	private static Texture2D m_select_abse_txtr		= null;
	private static Texture2D m_select_convergence_txtr		= null;
	private static Texture2D m_select_valiance_txtr		= null;
	private static Texture2D m_select_buy_txtr		= null;
	private static Texture2D m_select_coming_soon_txtr		= null;
	private static Texture2D m_select_frame_txtr		= null;
	/// <summary>
	/// Static and shared with the nested LevelSelectRootWidget, which reads the scroll index from
	/// it to decide when to play the tick sound.
	/// </summary>
	private static CarouselWidget m_carousel_widget	= null;
	private static ButtonWidget m_leaderboard_btn	= null;
	private static float m_flicker_time		= 0.0f;
	private static float m_flicker_val		= 0.0f;
	public float m_pulse_time			= 0.0f;
    private static LevelSelectRootWidget m_root_widget;



    /// <summary>
    /// The null check makes repeated presses during the fade do nothing, so the back sound and
    /// target section are set only once.
    /// </summary>
    private static bool onBack(WidgetBase btn)
    {
      if(m_next_section == null)
      {
        Game.play(SFX.SFX_BACK);
        m_next_section = Game.m_section_main_menu;
        Game.setFade(1.0f);
      }

	  return true;
    }

	private static bool onBuy(WidgetBase btn)
	{
		return true;
	}

    /// <summary>
    /// Only the button currently centred in the carousel starts the transition, and only when no
    /// other exit is already pending.
    /// </summary>
    private static bool onSelectGame(WidgetBase btn)
    {
      if (m_next_section == null)
      {
        if (btn == m_carousel_widget.getScrollItem())
        {
          Game.play(SFX.SFX_SELECT);
          m_next_section = Game.m_section_new_level_select;
          m_continue = false;
          Game.setFade(1.0f);
        }
      }

      return true;
    }

    /// <summary>
    /// The unlock check is fixed to deck 1 of m_story_id, and m_can_purchase is always set to false
    /// here.
    /// </summary>
    public void refreshButtons()
    {
	  bool unlocked = SaveMgr.isDeckUnlocked(m_story_id, 1);

      bool can_buy = false;

      m_root_widget.setGameDesc(GameInfo.getGameInfo(m_story_id));
	  m_game_unlocked = unlocked;
      m_can_purchase = can_buy;
    }

	/// <summary>
	/// Scans the list items in order until getListItem returns null. If no item's m_user_data
	/// matches, the current scroll position is left unchanged. For example, the story id stored on
	/// the third button added stops the scan at index 2.
	/// </summary>
	private void setSelectionByData(int data)
	{
      int ii;
      WidgetBase wb;

      ii = 0;
	  while (true)
      {
        wb = m_carousel_widget.getListItem(ii);
        if (wb == null)
        {
          break;
        }

        // The unchecked uint-to-int cast turns the coming-soon item's uint.MaxValue into -1, so a
        // data value of -1 matches that item.
        if ((int)wb.m_user_data == data)
        {
          m_carousel_widget.setScrollItem(ii);
          break;
        }

        ii += 1;
      }
	}

    /// <summary>
    /// Resets the per-visit state and loads textures before building widgets. The root widget must
    /// exist before the carousel is added to it, and the buttons must be added before
    /// setSelectionByData can find the current story.
    /// </summary>
    public override void enter(int entercode)
    {
      Player.Inventory inv;
      iRect rect = new iRect();

      m_next_section = null;
      m_game_unlocked = false;
      m_can_purchase = false;
      m_pulse_time = 0.0f;
	  inv = Player.m_inventories[0];
	  // A negative life count resets the first player's inventory before the screen is shown.
	  if (inv.m_lives < 0)
	  {
		inv.reset();
	  }
      m_story_id = Game.getWorldID();
	  // The deck id is stored zero-based, so deck 1 becomes index 0.
	  m_deck_ix = Game.getDeckID() - 1;
	  m_continue = false;
      m_is_buying = false;

      m_select_ab_txtr = new Texture2D(Game.pngName("/Application/ui/select_ab"), false);
      m_select_abse_txtr = new Texture2D(Game.pngName("/Application/ui/select_abse"), false);
      m_select_convergence_txtr = new Texture2D(Game.pngName("/Application/ui/select_convergence"), false);
      m_select_valiance_txtr = new Texture2D(Game.pngName("/Application/ui/select_valiance"), false);
      m_select_buy_txtr = new Texture2D(Game.pngName("/Application/ui/select_buy_ab"), false);
      m_select_coming_soon_txtr = new Texture2D(Game.pngName("/Application/ui/select_coming_soon"), false);

      Game.setFade(0.0f);
      Game.setFadeTime(0.25f);
	  m_exit_to_game = false;

      ViewManager.initialiseVirtualScreen(-1, 3072);
      ViewManager.setTopLeft(0, 0, false);

      rect = new iRect();
      ViewManager.getClippingRegion(rect);

      m_root_widget = new LevelSelectRootWidget(0, 0, rect.right, rect.bottom);

      CarouselWidget carousel = new CarouselWidget(0, 592, rect.right - rect.left, 1500, 800);
      m_carousel_widget = carousel;
      m_root_widget.addChildLast(carousel);

      CarouselButton button;

      // Each game button stores its story id in m_user_data; process reads it back from the
      // centred item into m_story_id.
      button = new CarouselButton(m_select_ab_txtr, 872, 872, new iRect(0, 0, 1, 1, 1, 1), onSelectGame);
      button.m_user_data = (uint)GameInfo.storyID.StoryLevel_AB;
      carousel.addListItem(button);

      button = new CarouselButton(m_select_abse_txtr, 872, 872, new iRect(0, 0, 1, 1, 1, 1), onSelectGame);
      button.m_user_data = (uint)GameInfo.storyID.StoryLevel_ABSE;
      carousel.addListItem(button);

      button = new CarouselButton(m_select_convergence_txtr, 872, 872, new iRect(0, 0, 1, 1, 1, 1), onSelectGame);
      button.m_user_data = (uint)GameInfo.storyID.StoryLevel_Convergence;
      carousel.addListItem(button);

      button = new CarouselButton(m_select_valiance_txtr, 872, 872, new iRect(0, 0, 1, 1, 1, 1), onSelectGame);
      button.m_user_data = (uint)GameInfo.storyID.StoryLevel_Valiance;
      carousel.addListItem(button);

      // The coming-soon item has no callback and carries uint.MaxValue, so while it is centred
      // process sets m_story_id to -1.
      button = new CarouselButton(m_select_coming_soon_txtr, 872, 872, new iRect(0, 0, 1, 1, 1, 1), null);
      button.m_user_data = uint.MaxValue;
      carousel.addListItem(button);

      BorderWidget border = new BorderWidget(0, 0, m_root_widget.m_w, m_root_widget.m_h, onBack);
      m_root_widget.addChildLast(border);

      // Scrolls the carousel to the button whose story id equals the world id read above.
      setSelectionByData(m_story_id);

      iRect iap_rect = new iRect();
      iap_rect.right = 512;
      iap_rect.bottom = 160;
      iap_rect.left = (rect.left + rect.right) / 2 - iap_rect.right / 2;
      iap_rect.top = 160 + iap_rect.bottom / 2;
    }

    /// <summary>
    /// Each texture is disposed and nulled before base.leave, so the next enter starts with freshly
    /// loaded textures.
    /// </summary>
    public override void leave()
    {
	  if (m_select_frame_txtr != null)
	  {
		m_select_frame_txtr.Dispose();
		m_select_frame_txtr = null;
	  }
      if (m_select_coming_soon_txtr != null)
      {
        m_select_coming_soon_txtr.Dispose();
        m_select_coming_soon_txtr = null;
      }
      if (m_select_buy_txtr != null)
      {
        m_select_buy_txtr.Dispose();
        m_select_buy_txtr = null;
      }
	  if (m_select_valiance_txtr != null)
	  {
		m_select_valiance_txtr.Dispose();
		m_select_valiance_txtr = null;
	  }
	  if (m_select_convergence_txtr != null)
	  {
		m_select_convergence_txtr.Dispose();
		m_select_convergence_txtr = null;
	  }
      if (m_select_abse_txtr != null)
      {
        m_select_abse_txtr.Dispose();
        m_select_abse_txtr = null;
      }

      if (m_select_ab_txtr != null)
      {
        m_select_ab_txtr.Dispose();
        m_select_ab_txtr = null;
      }

	  base.leave();
    }

    /// <summary>
    /// The widgets are processed first, so a callback fired this frame has already set
    /// m_next_section before the transition checks below run.
    /// </summary>
    public override void process(float frametime)
    {
      WidgetBase.process(frametime, m_root_widget, null);

      float phase, w;

      phase = (float)Math.Sin(m_pulse_time);
      w = (phase + 1.0f) * 0.5f;

      m_pulse_time += frametime * 2.0f;
      // Wrapping at PI2 keeps the phase bounded without changing the sine.
      if (m_pulse_time >= AppMain.PI2)
      {
        m_pulse_time -= AppMain.PI2;
      }

      w = 0.7f * (1.0f - w) + w;

      if (w > 1.0f)
      {
        w = 1.0f;
      }
      else if (w < 0.0f)
      {
        w = 0.0f;
      }

      // The same byte is written to bits 24, 16 and 8, and the lowest byte stays 0. For example,
      // at phase 0, w=0.5 becomes 0.85, and (uint)(0.85*255)=216 gives 0xD8D8D800.
      m_carousel_widget.m_selected_colour = ((uint)(w * 255.0f) << 24) + ((uint)(w * 255.0f) << 16) + ((uint)(w * 255.0f) << 8);

      m_flicker_val = 0.75f + (float)Math.Sin(m_flicker_time) * 0.25f;
      m_flicker_time += frametime * 2;

      if (m_next_section != null)
      {
        // For the in-game and loading targets this only fades the music volume down as the fade
        // rises; it does not call setNextSection.
        if (m_next_section == Game.m_section_in_game || m_next_section == Game.m_section_loading_screen)
        {
          if (CSound.ismusicplaying() != -1)
          {
            CSound.setmusicvolume(1.0f - Game.getFade());
          }
        }
        else if(m_next_section == Game.m_section_new_level_select)
        {
          // The switch waits for a complete fade. The chosen story id is set as the map with mode
          // 0 and also passed as the next section's entercode.
          if(Game.getFade() == 1.0f)
          {
            int old_story = m_story_id;
            Game.setMapName(m_story_id, /*game select mode*/ 0);
            Game.setNextSection(m_next_section, old_story);
          }
        }
        else
        {
          if (Game.getFade() == 1.0f)
          {
            Game.setNextSection(m_next_section, 0);
          }
        }
      }
      else
      {
        // With no exit pending, the centred item becomes the current story, and its description
        // and unlock state are refreshed every frame.
        Game.playUIMusic(frametime);
        m_story_id = (int)m_carousel_widget.getScrollItem().m_user_data;
        refreshButtons();
      }
    }

    /// <summary>
    /// The view origin is reset before rendering, so the widget tree draws in the virtual-screen
    /// coordinates set up by enter.
    /// </summary>
    public override void render()
    {
      iRect rect;

      ViewManager.setTopLeft(0, 0, false);
      ViewManager.beginRender();

      rect = new iRect();
      ViewManager.getClippingRegion(rect);

      WidgetBase.render(m_root_widget, null);

      return;
    }
  }
}
