/*
 * Runs a single menu section that holds the pause, shop, options, achievements, briefing, credits
 * and glossary screens as swappable children of one screen root widget. enter() builds the screens
 * that the entry code asks for and keeps them in static fields. setCurrUI then attaches one screen
 * at a time. The static button callbacks and the border's back handler move between screens, or
 * set m_next_section to ask for a section change. process() makes that change at once when the
 * target is in-game; for any other target it waits until the fade reaches 1. leave() drops the
 * screen references, and the next enter() builds them again.
 */
namespace AlienBreed
{
	/// <summary>
	/// The pause, shop and options menu section.
	/// </summary>
	public class SectionNewShop : Game.UISection
	{
		/// <summary>
		/// enter() receives this as an int and casts it. The value decides which screens get built,
		/// and where back from the shop leads. EnterPause, and any value that matches no member,
		/// take enter()'s final else branch, which builds the full set.
		/// </summary>
		public enum Code
		{
			EnterPause = 0,
			EnterShop = 1,
			EnterOnlineShop = 2,
			EnterShopFromGame = 3,
			EnterShopFromGameToBuyLife = 4,
			EnterOnlineShopFromGame = 5,
			EnterOptions = 6
		}

		/// <summary>
		/// When ui is null and title is non-null, only the title changes. Otherwise the current
		/// screen is detached, the new one becomes the root's first child, and the title is set.
		/// Showing the shop also resets ShopUI.m_purchase_cnt, so a later back counts only the
		/// purchases made during this visit.
		/// </summary>
		public static void setCurrUI(WidgetBase ui, string title)
		{
			if (ui == null && title != null)
			{
				m_root_widget.setTitle(title);
			}
			else
			{
				// Credits and glossary have no branch here, so m_shop_description keeps its
				// previous value when they are shown.
				if(ui == m_shop_root_widget)
					m_shop_description = "shop_ui";
				else if(ui == m_pause_root_widget)
					m_shop_description = "pause_ui";
				else if(ui == m_options_root_widget)
					m_shop_description = "options_ui";
				else if(ui == m_achievement_root_widget)
					m_shop_description = "achievements_ui";
				else if(ui == m_briefing_root_widget)
					m_shop_description = "briefing_ui";

				// m_curr_ui is null right after enter(), so the first call detaches nothing.
				if (m_curr_ui != null)
				{
					m_curr_ui.remove();
				}

				m_root_widget.addChildFirst(ui);

				m_curr_ui = ui;
				m_root_widget.setTitle(title);
				if(ui == m_shop_root_widget)
				{
					ShopUI.m_purchase_cnt = 0;
				}
			}
		}

		/// <summary>
		/// The base constructor reads the static description once, at construction. A later
		/// setCurrUI call does not change what an already built instance was given.
		/// </summary>
		public SectionNewShop() : base(m_shop_description)
		{
		}

		/// <summary>
		/// Opens the online panel only when the shop screen is current and the panel is not already
		/// visible. It returns true in every case.
		/// </summary>
		static bool onCash(WidgetBase btn)
		{
			if(m_curr_ui == m_shop_root_widget)
			{
				if(!ShopUI.onlineShopVisible())
					ShopUI.showOnlineShop();
			}
			return true;
		}


		/// <summary>
		/// Back is ignored while a section change is pending. The current screen gets MSG_ID_BACK
		/// first, and a non-zero reply means that screen handled it. Otherwise back follows this
		/// map: pause returns to the game; briefing returns to pause; achievements, credits and
		/// glossary return to options; options returns to pause if a pause screen exists, or else
		/// to the main menu with a fade.
		/// </summary>
		static bool onBorderBack(WidgetBase x)
		{
			if(m_next_section == null)
			{
				if(m_curr_ui != null && m_curr_ui.sendMessage(WidgetBase.MSG.MSG_ID_BACK, 0) != 0)
					return true;

				if(m_curr_ui == m_pause_root_widget)
					m_next_section = Game.m_section_in_game;
				else if(m_curr_ui == m_briefing_root_widget)
					setCurrUI(m_pause_root_widget, TranslationMgr.get("paused_title"));
				else if(m_curr_ui == m_achievement_root_widget)
					setCurrUI(m_options_root_widget, TranslationMgr.get("options_title"));
				else if(m_curr_ui == m_credits_root_widget)
					setCurrUI(m_options_root_widget, TranslationMgr.get("options_title"));
				else if(m_curr_ui == m_glossary_root_widget)
					setCurrUI(m_options_root_widget, TranslationMgr.get("options_title"));
				else if(m_curr_ui == m_options_root_widget)
				{
					// A pause screen exists only when enter() took its final else branch. The
					// EnterOptions path has none, so back from options leaves for the main menu.
					if(m_pause_root_widget != null)
					{
						setCurrUI(m_pause_root_widget, TranslationMgr.get("paused_title"));
					}
					else
					{
						m_next_section = Game.m_section_main_menu;
						Game.setFade(1.0f);
					}
				}
				else if(m_curr_ui == m_shop_root_widget)
				{
					// Leaving the shop with no purchases accrues Scrooge progress. Otherwise the
					// inventory of the player at index 0 is preserved and the save is written.
					if (ShopUI.m_purchase_cnt == 0)
					{
						Achievements.accrueProgress(Achievements.AchId.Scrooge, 1);
					}
					else
					{
						SaveMgr.preserveInventory(Player.m_inventories[0]);
						SaveMgr.write();
					}

					if(m_pause_root_widget != null)
					{
						setCurrUI(m_pause_root_widget, TranslationMgr.get("paused_title"));
					}
					else
					{
						// With no pause screen, the entry code picks the target. For example,
						// EnterShopFromGameToBuyLife returns to in-game, while EnterShop and
						// EnterOnlineShop go to the main menu.
						if(m_enter_code == Code.EnterShopFromGame ||
						   m_enter_code == Code.EnterShopFromGameToBuyLife ||
						   m_enter_code == Code.EnterOnlineShopFromGame)
						{
							m_next_section = Game.m_section_in_game;
						}
						else
						{
							m_next_section = Game.m_section_main_menu;
						}
						Game.setFade(1.0f);
					}
				}

				// The back sound plays for every back the current screen did not handle itself.
				Game.play(SFX.SFX_BACK);
			}

			return true;
		}

		static bool onShop(WidgetBase btn)
		{
			if(m_next_section == null)
			{
				Game.play(SFX.SFX_SELECT);
				// The shop screen is built on every entry path except EnterOptions.
				setCurrUI(m_shop_root_widget, TranslationMgr.get("shop_title"));
			}
			return true;
		}

		static bool onGetCredits(WidgetBase btn)
		{
			if(m_next_section == null)
			{
				Game.play(SFX.SFX_SELECT);
				// First the shop screen is attached, then its online panel is opened.
				setCurrUI(m_shop_root_widget, TranslationMgr.get("shop_title"));
				ShopUI.showOnlineShop();
			}
			return true;
		}

		static bool onBriefing(WidgetBase btn)
		{
			if(m_next_section == null)
			{
				Game.play(SFX.SFX_SELECT);
				setCurrUI(m_briefing_root_widget, TranslationMgr.get("mission_briefing"));
			}
			return true;
		}

		static bool onOptions(WidgetBase btn)
		{
			if (m_next_section == null)
			{
				Game.play(SFX.SFX_PICKUP);
				iRect clip_r = new iRect();
				ViewManager.getClippingRegion(clip_r);
				// The achievements screen is rebuilt each time options is opened from pause,
				// replacing the instance enter() built. It is not attached at this point, because
				// the current screen is pause.
				m_achievement_root_widget = AchievementUI.buildAchievementsMenu(clip_r);
				setCurrUI(m_options_root_widget, TranslationMgr.get("options_title"));
			}
			return true;
		}

		static bool onQuit(WidgetBase btn)
		{
			if(m_next_section == null)
			{
				// Quitting only has an effect during play. It sets ending mode with the
				// exit-to-menu end state, hands control to the in-game section, and accrues
				// ProjectX progress. The back sound plays whatever the mode.
				if(SectionInGame.m_game_mode == SectionInGame.Mode.ModePlaying)
				{
					string path;
					GameInfo.getLevelPath(Game.getWorldID(), Game.getDeckID(), out path);

					Game.setFade(1.0f);
					SectionInGame.m_game_mode = SectionInGame.Mode.ModeEnding;
					SectionInGame.m_end_state = SectionInGame.EndState.EndState_ExitToMenu;
					m_next_section = Game.m_section_in_game;

					Achievements.accrueProgress(Achievements.AchId.ProjectX, 1);
				}
				Game.play(SFX.SFX_BACK);
			}
			return true;
		}

		/// <summary>
		/// A list row that draws an icon and a label. It tells a tap from a vertical drag so the
		/// scrolling parent can scroll without firing the row's callback.
		/// </summary>
		public class PauseItemWidget : ButtonWidget
		{
			const int DragThreshold = 32;

			const int ItemHeight = 320;
			const int OutlineHeight = 320;
			const int LeftMargin = 32;
			const int LeftTextMargin = 384;
			const int RightMargin = 256;
			const int TextSize = 64;
			const int IconSize = 256;
			const int ButtonSize = 256;

			Sce.PlayStation.Core.Graphics.Texture2D m_icons;
			iRect m_icon_uv = new iRect();
			string m_text;
			cbButton m_on_press;
			bool m_dragged;

			/// <summary>
			/// The action filter admits only touch and drag actions. The button height is
			/// ItemHeight.
			/// </summary>
			public PauseItemWidget(int x, int y, int w, string text, iRect uv, cbButton onPress) : base(Game.m_button_edges_txtr, x, y, w, ItemHeight, new iRect(0, 0, 1024, 80, 1024, 256), null)
			{
				m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag);
				m_double_draw_on_press = true;
				m_icons = Game.m_all_icons_txtr;
				m_on_press = onPress;
				m_dragged = false;
				m_text = text;
				m_icon_uv = uv;
			}

			/// <summary>
			/// Clears the drag flag for the new touch, then forwards the press to the parent list
			/// and returns the parent's result.
			/// </summary>
			public override bool onDown(int touch_x, int touch_y)
			{
				base.onDown(touch_x, touch_y);
				m_dragged = false;
				return m_parent.onDown(touch_x, touch_y);
			}

			/// <summary>
			/// The parent hears the release first. The callback and select sound fire only if this
			/// touch never passed the drag threshold.
			/// </summary>
			public override bool onUp()
			{
				m_parent.onUp();
				base.onUp();
				if(!m_dragged)
				{
					if(m_on_press != null)
						m_on_press(this);
					Game.play(SFX.SFX_SELECT);
				}
				return true;
			}

			/// <summary>
			/// Only vertical travel counts. For example, touch_y 500 with drag_y 540 gives d = 40,
			/// which exceeds 32 and marks a drag, while drag_y 520 gives d = 20 and does not. Once
			/// set, the flag holds until the next onDown.
			/// </summary>
			public override bool onDrag(int touch_x, int touch_y, int drag_x, int drag_y)
			{
				int d = drag_y - touch_y;
				if(d < 0)
					d = -d;
				if(d > DragThreshold)
					m_dragged = true;

				return m_parent.onDrag(touch_x, touch_y, drag_x, drag_y);
			}

			/// <summary>
			/// The reported height is 96 more than m_h, so a row built at ItemHeight reports 416.
			/// </summary>
			public override int getHeight()
			{
				return m_h + 96;
			}

			public override void render(iRect clip)
			{
				base.render(clip);

				Sprites.SetColorF(0xffffffff);
				Sprites.SetAlphaMode(true);
				int x = m_screen_rect.left;
				int y = m_screen_rect.top + (m_h - ItemHeight)/2;
				x = m_screen_rect.left + LeftMargin;
				// This overwrites the y computed two lines up. The icon is centred vertically in
				// the screen rect: (top + bottom - 256) / 2.
				y = (m_screen_rect.top + m_screen_rect.bottom - IconSize)/2;
				Sprites.AddSprite(m_icons, x, y, IconSize, IconSize, 
					((float)m_icon_uv.left)/65536, ((float)m_icon_uv.top)/65536, ((float)m_icon_uv.right)/65536, ((float)m_icon_uv.bottom)/65536);

				Font font = new Font(Game.m_font);
				// The label starts LeftTextMargin to the right of the rect's left edge and is
				// centred on the rect's vertical midpoint.
				x = m_screen_rect.left + LeftTextMargin;
			    y = (m_screen_rect.top + m_screen_rect.bottom)/2;
				font.m_halign = Font.HAlign.HAlign_Left;
				font.m_valign = Font.VAlign.VAlign_Centre;
				font.print2(x, y, TextSize, TextSize, m_text);
			}
		}

		/// <summary>
		/// Shows the briefing for the current world and deck. It has a fixed header drawn in
		/// render(), and below y 940 a scrolling list holding a heading and the briefing text, with
		/// a scroll track on the left.
		/// </summary>
		public class BriefingWidget : WidgetBase
		{
			const uint ABTextColour = 0x91f9a6ff;

			public Sce.PlayStation.Core.Graphics.Texture2D m_bitmap;
			GameInfo.GAME_DESC m_gd;
			GameInfo.LEVEL_DESC m_ld;
			VScrollWidget m_scroll_widget;
			int m_play_time;
			BreakingTextWidget m_briefing_widget;
			int m_story_ix, m_deck_ix;
			string m_str_level_d;

			public BriefingWidget(int x, int y, int w, int h)
			{
				m_x = x;
				m_y = y;
				m_w = w;
				m_h = h;
				m_gd = null;
				m_bitmap = Game.m_icons_txtr;
				int top = 940;

				// The list runs from y 940 to the widget's bottom, so its height is h - 940.
				VScrollWidget vscroll = new VScrollWidget(304, top, w - 608, h - top, 512);
				vscroll.m_clip_children = true;

				VScrollTrackWidget vScrollTrack = new VScrollTrackWidget(Game.m_icons_txtr, 92, top, 120, (h - top) - 488, new iRect(462, 274, 40, 8, 512, 512), new iRect(458, 314, 48, 16, 512, 512), vscroll, true); 

				TextWidget textwidget = new TextWidget(0, 0, vscroll.m_w, 180, TranslationMgr.get("ls_briefing"), Game.m_font, 60, uint.MaxValue, false);
				textwidget.m_font.m_halign = Font.HAlign.HAlign_Left;
				textwidget.m_font.m_valign = Font.VAlign.VAlign_Top;
				vscroll.addListItem(textwidget);

				m_briefing_widget = new BreakingTextWidget(0, 288 + 872, vscroll.m_w - 304, 0, Game.m_font, ABTextColour, 60, 60, null);
				vscroll.addListItem(m_briefing_widget);

				addChildLast(vscroll);
				addChildLast(vScrollTrack);
				m_scroll_widget = vscroll;

				// The world and deck are read when the widget is built, so the briefing reflects
				// the level that was current at enter().
				setDeck(Game.getWorldID(), Game.getDeckID());
			}

			/// <summary>
			/// Resets play time and the scroll position, and reloads the text after the layout
			/// changes. A missing level description shows "invalid deck". The level label is the
			/// translated format string filled with the deck index.
			/// </summary>
			void setDeck(int story_ix, int deck_ix)
			{
				m_story_ix = story_ix;
				m_deck_ix = deck_ix;
				m_gd = GameInfo.getGameInfo(story_ix);
				m_ld = GameInfo.getLevelInfo(story_ix, deck_ix);
				m_play_time = 0;
				m_briefing_widget.setText((m_ld != null) ? m_ld.m_briefing : "invalid deck");
				m_scroll_widget.layoutChanged();
				m_scroll_widget.setScrollPos(0);

				string str = AppMain.StringFix(TranslationMgr.get("ls_level_d"));
				m_str_level_d = string.Format(str, m_deck_ix);
			}

			/// <summary>
			/// Draws two full-width strips at y 600 and y 916, an icon at (304, 630), and the level
			/// label at y 778. When level info exists, the level title is drawn right-aligned 304
			/// units in from the right edge, in ABTextColour.
			/// </summary>
			public override void render(iRect clip)
			{
				Sprites.SetColorF(0xffffffff);
				Sprites.SetAlphaMode(true);
				int x, y;

				Font font = new Font(Game.m_font);
				font.m_halign = Font.HAlign.HAlign_Left;
				font.m_valign = Font.VAlign.VAlign_Bottom;

				x = 0;
				y = 600;
				Sprites.AddSprite(m_bitmap, x, y, m_screen_rect.right, 32, 0x00fa / 256.0f, 0x0000 / 256.0f, 0x0002 / 256.0f, 0x0008 / 256.0f);
				y = 916;
				Sprites.AddSprite(m_bitmap, x, y, m_screen_rect.right, 32, 0x00fa / 256.0f, 0x0000 / 256.0f, 0x0002 / 256.0f, 0x0008 / 256.0f);

				font.m_halign = Font.HAlign.HAlign_Left;
				font.m_valign = Font.VAlign.VAlign_Centre;

				Sprites.SetColorF(uint.MaxValue);
				Sprites.AddSprite(Game.m_all_icons_txtr, 304, 630, 256, 256, 0x60 / 256.0f, 0x00 / 256.0f, 0x20 / 256.0f, 0x20 / 256.0f);

				if (m_str_level_d != null)
					font.print2(584, 778, 60, 60, m_str_level_d);

				if(m_ld != null)
				{
					font.m_halign = Font.HAlign.HAlign_Right;
					font.m_valign = Font.VAlign.VAlign_Centre;
					Sprites.SetColorF(ABTextColour);
					font.print2(m_screen_rect.right - 304, 778, 60, 60, m_ld.m_title);
				}
			}
		}

		/// <summary>
		/// Kept after enter() so that back from the shop and the music decision in process() can
		/// check how the section was entered.
		/// </summary>
		static Code m_enter_code = Code.EnterPause;
		static uint m_text_colour = 0xa8f894ff;

		static bool m_exit_to_game = false;
		/// <summary>
		/// A non-null value means a section change is pending. The handlers then ignore input, and
		/// process() carries out the change.
		/// </summary>
		static Game.UISection m_next_section = null;
		static string m_shop_description = "main_menu_submenu";
		static ScreenRootWidget m_root_widget = null;
		static WidgetBase m_shop_root_widget = null;
		static WidgetBase m_pause_root_widget = null;
		public static WidgetBase m_options_root_widget = null;
		public static WidgetBase m_achievement_root_widget = null;
		static WidgetBase m_briefing_root_widget = null;
		public static WidgetBase m_credits_root_widget = null;
		public static WidgetBase m_glossary_root_widget = null;
		/// <summary>
		/// Compared by reference against the screen fields to know which screen is attached.
		/// </summary>
		static WidgetBase m_curr_ui = null;

		/// <summary>
		/// Builds a scrolling list starting at y 596 with five rows: shop, credits, briefing,
		/// options and quit. Each row has an icon cell and a static callback. The scroll track sits
		/// at the left.
		/// </summary>
		WidgetBase buildPauseMenu(iRect r)
		{
			WidgetBase root_widget = new WidgetBase(0, 0, r.right, r.bottom);

			VScrollWidget vscroll = new VScrollWidget(260, 596, r.right - 260, r.bottom - 596, 476);

			VScrollTrackWidget vScrollTrack = new VScrollTrackWidget(Game.m_icons_txtr, r.left + 80, 596, 128, 2004, new iRect(462, 274, 40, 8, 512, 512), new iRect(458, 314, 48, 16, 512, 512), vscroll, true); 

			root_widget.addChildLast(vscroll);
			root_widget.addChildLast(vScrollTrack);

			PauseItemWidget item;
			item = new PauseItemWidget(0, 0, vscroll.m_w, TranslationMgr.get("intex_shop"),        new iRect(0, 6, 1, 1, 8, 8), new ButtonWidget.cbButton(onShop));
			vscroll.addListItem(item);
			item = new PauseItemWidget(0, 0, vscroll.m_w, TranslationMgr.get("home_title_credits"), new iRect(5, 7, 1, 1, 8, 8), new ButtonWidget.cbButton(onGetCredits));
			vscroll.addListItem(item);
			item = new PauseItemWidget(0, 0, vscroll.m_w, TranslationMgr.get("mission_briefing"), new iRect(2, 7, 1, 1, 8, 8), new ButtonWidget.cbButton(onBriefing));
			vscroll.addListItem(item);
			item = new PauseItemWidget(0, 0, vscroll.m_w, TranslationMgr.get("options"), new iRect(3, 7, 1, 1, 8, 8), new ButtonWidget.cbButton(onOptions));
			vscroll.addListItem(item);
			item = new PauseItemWidget(0, 0, vscroll.m_w, TranslationMgr.get("quit_game"), new iRect(1, 5, 1, 1, 8, 8), new ButtonWidget.cbButton(onQuit));
			vscroll.addListItem(item);

			vscroll.setScrollPos(0);
			return root_widget;
		}

		/// <summary>
		/// Resets the pending change and the current screen, and sets the fade to 0 with a 0.25
		/// fade time. It builds a new root with a border whose back callback is onBorderBack.
		/// </summary>
		public override void enter(int entercode)
		{
			m_next_section = null;
			m_enter_code = (Code)entercode;
			m_curr_ui = null;

			ViewManager.initialiseVirtualScreen(-1, 3072);
			ViewManager.setTopLeft(0, 0);
			Game.setFade(0.0f);
			Game.setFadeTime(0.25f);
			Hud.reset(true);

			iRect clip_r = new iRect();
			ViewManager.getClippingRegion(clip_r);
			m_root_widget = new ScreenRootWidget(0, 0, clip_r.right, clip_r.bottom);

			WidgetBase border_widget = new BorderWidget(0, 0, m_root_widget.m_w, m_root_widget.m_h, new ButtonWidget.cbButton(onBorderBack));
			m_root_widget.addChildLast(border_widget);

			// Every screen field is cleared before any is built, so screens left over from an
			// earlier entry can never match in the comparisons in setCurrUI or onBorderBack.
			m_shop_root_widget = null;
			m_options_root_widget = null;
			m_pause_root_widget = null;
			m_achievement_root_widget = null;
			m_briefing_root_widget = null;
			m_glossary_root_widget = null;
			m_credits_root_widget = null;

			// The shop codes build only the shop. EnterOptions builds options, achievements,
			// credits and glossary without pause. The final else builds the full set and opens on
			// pause.
			if (m_enter_code == Code.EnterShop)
			{
				m_shop_root_widget = ShopUI.buildShopMenu(clip_r);
				setCurrUI(m_shop_root_widget, TranslationMgr.get("shop_title"));
			}
			else if (m_enter_code == Code.EnterOnlineShop)
			{
				m_shop_root_widget = ShopUI.buildShopMenu(clip_r);
				setCurrUI(m_shop_root_widget, TranslationMgr.get("home_title_credits"));
				ShopUI.showOnlineShop();
			}
			else if(m_enter_code == Code.EnterShopFromGame)
			{
				m_shop_root_widget = ShopUI.buildShopMenu(clip_r);
				setCurrUI(m_shop_root_widget, TranslationMgr.get("shop_title"));
			}
			else if(m_enter_code == Code.EnterShopFromGameToBuyLife)
			{
				m_shop_root_widget = ShopUI.buildShopMenu(clip_r);
				setCurrUI(m_shop_root_widget, TranslationMgr.get("shop_title"));
				ShopUI.setTopItem(9, false);
			}
			else if(m_enter_code == Code.EnterOnlineShopFromGame)
			{
				m_shop_root_widget = ShopUI.buildShopMenu(clip_r);
				setCurrUI(m_shop_root_widget, TranslationMgr.get("shop_title"));
				ShopUI.showOnlineShop();
			}
			else if(m_enter_code == Code.EnterOptions)
			{ 
				m_achievement_root_widget = AchievementUI.buildAchievementsMenu(clip_r);
				m_options_root_widget = OptionsUI.buildOptionsMenu(clip_r, false);
				m_credits_root_widget = CreditsUI.build(clip_r);
				m_glossary_root_widget = GlossaryUI.build(clip_r);
				setCurrUI(m_options_root_widget, TranslationMgr.get("options_title"));
			}
			else
			{
				m_pause_root_widget = buildPauseMenu(clip_r);
				m_shop_root_widget = ShopUI.buildShopMenu(clip_r);
				m_achievement_root_widget = AchievementUI.buildAchievementsMenu(clip_r);
				m_options_root_widget = OptionsUI.buildOptionsMenu(clip_r, true);
				m_credits_root_widget = CreditsUI.build(clip_r);
				m_glossary_root_widget = GlossaryUI.build(clip_r);
				m_briefing_root_widget = new BriefingWidget(0, 0, m_root_widget.m_w, m_root_widget.m_h);
				setCurrUI(m_pause_root_widget, TranslationMgr.get("paused_title"));
			}
		}

		/// <summary>
		/// Drops every screen and the root. m_curr_ui and m_next_section are left as they are;
		/// enter() resets them.
		/// </summary>
		public override void leave()
		{
			if(m_credits_root_widget != null)
			{
				m_credits_root_widget = null;
			}
			if(m_glossary_root_widget != null)
			{
				m_glossary_root_widget = null;
			}
			if(m_shop_root_widget != null)
			{
				m_shop_root_widget = null;
			}
			if (m_pause_root_widget != null)
			{
				m_pause_root_widget = null;
			}
			if (m_briefing_root_widget != null)
			{
				m_briefing_root_widget = null;
			}
			if(m_achievement_root_widget != null)
			{
				m_achievement_root_widget = null;
			}
			if (m_options_root_widget != null)
			{
				m_options_root_widget = null;
			}
			if (m_root_widget != null)
			{
				m_root_widget = null;
			}

		}

		public override void process(float frametime)
		{
			// UI music starts only when CSound.ismusicplaying() returns -1, no change is pending,
			// there is no pause screen, and the section was not entered from the game.
			if(CSound.ismusicplaying() == -1 && m_next_section == null && m_pause_root_widget == null && 
			   (m_enter_code != Code.EnterShopFromGame &&
			    m_enter_code != Code.EnterShopFromGameToBuyLife &&
			    m_enter_code != Code.EnterOnlineShopFromGame))
			{
				Game.playUIMusic(frametime);
			}

			Hud.process(frametime, false);

			WidgetBase.process(frametime, m_root_widget, null);

			// A change to in-game happens at once. Any other target waits until the fade is
			// exactly 1.0, the value the back and quit handlers set.
			if (m_next_section != null)
			{
				if (m_next_section == Game.m_section_in_game)
					Game.setNextSection(m_next_section, -1);
				else if (Game.getFade() == 1.0f)
				{
					Game.setNextSection(m_next_section, -1);
				}
			}
			else
			{
				// On the pause screen, Start acts as back, which returns to the game.
				if (m_curr_ui == m_pause_root_widget && (Controller.getDebouncedButtons() & Sce.PlayStation.Core.Input.GamePadButtons.Start) != 0)
				{
					onBorderBack(null);
				}
			}
		}

		public override void render()
		{
			Sprites.SetColorF(0xffffffff);

			ViewManager.setTopLeft(0, 0);
			ViewManager.beginRender();

			iRect clip_r = new iRect();
			ViewManager.getClippingRegion(clip_r);

			WidgetBase.render(m_root_widget, null);

			// The HUD is drawn over the shop and pause screens only.
			if(m_curr_ui == m_shop_root_widget || m_curr_ui == m_pause_root_widget)
			{
				Hud.render(false);
			}
		}
	}
}
