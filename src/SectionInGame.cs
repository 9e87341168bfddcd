/*
 * Runs the in-game section. Entering it decodes a packed level code, builds the results, buy-life
 * and tutorial UIs, creates the world and either restores a checkpoint or starts fresh. Each
 * frame, process dispatches on the static m_game_mode, and playing mode updates the game systems
 * in a fixed order. Static setters such as setLevelComplete and setPlayerDied act only from
 * playing mode with no end state; they move the game to results, the buy-life prompt or the fading
 * ending. The ending mode waits for a full fade, then saves and picks the next section from
 * m_end_state; process passes the chosen UI to render through m_render_ui.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;

namespace AlienBreed
{
	public class SectionInGame : Game.UISection
	{
		public enum Mode
		{
			ModeNone,
			ModePlaying,
			ModeEnding,
			ModeResults,
			ModePickWeapon,
			ModeHandMap,
			ModeEditCollision,
			ModeEditAttr,
			ModePlacePlayer,
			ModeShop,
			ModeTutorialInfo,
			ModeTutorialOverlay,
			ModeQueryBuyLife,
			ModeBuyingLife,

			ModeCnt
		};

		public enum EndState
		{
			EndState_None,
			EndState_ExitToMenu,
			EndState_LevelComplete,
			EndState_LevelDestroyed,
			EndState_PlayerDied,

			EndState_Cnt
		};

		/// <summary>
		/// Shared with level scripts and game objects, which read m_end_state to stop acting once
		/// the level is ending.
		/// </summary>
		public static Mode m_game_mode = Mode.ModeNone;
		public static EndState m_end_state = EndState.EndState_None;

		/// <summary>
		/// Counts down to the next whole second of play, when the play-time achievements gain
		/// progress.
		/// </summary>
		private static float m_elapsed_second_timer = 0.0f;

		private static WidgetBase m_results_ui = null;
		private static WidgetBase m_buy_life_ui = null;
		private static WidgetBase m_weapon_select_ui = null;

		private static WidgetBase m_tutorial_ui = null;
		private static WidgetBase m_tutorial_overlay_ui = null;

		private static WidgetBase m_render_ui = null;

		/// <summary>
		/// Bit 16 of an enter code; when set, the deck is restored from its checkpoint.
		/// </summary>
		private const int RestoreFromCheckpoint = 65536;
	
		public static int m_world_id = 0;
		public static int m_deck_id = 0;

		/// <summary>
		/// Cycles from 30 down to 0. The twinkle sound loops while it is at or below 5.
		/// </summary>
		private static float m_twinkle_timer = 0.0f;
		private static int m_world_top = 0;
		private static int m_world_left = 0;

		public SectionInGame() : base("in_game")
		{
		}

		/// <summary>
		/// Packs the chapter into bits 8 to 15 and the deck into bits 0 to 7, masking each to 8
		/// bits. enter adds 1 to the deck field, so passing the current one-based deck loads the
		/// next deck. Chapter 1, deck 3 with restore gives 256 + 3 + 65536 = 65795, which enter
		/// reads as world 1, deck 4.
		/// </summary>
		public static int encodeEnterCode(int chapter_id, int deck_id, bool restore)
		{
			int code = 0;
			code = ((chapter_id&0xff)<<8) | (deck_id&0xff);
			if (restore)
			{
				code |= RestoreFromCheckpoint;
			}

			return code;
		}

		/// <summary>
		/// Callback for the you-died prompt. Declining ends the level as a death with a fade-out.
		/// Accepting opens the shop to buy a life and clears the end state, so BuyingLife can
		/// resume play on return. The prompt is hidden in both cases.
		/// </summary>
		private static bool onBuyLife(bool confirm)
		{
			if (!confirm)
			{
				m_game_mode = Mode.ModeEnding;
				m_end_state = EndState.EndState_PlayerDied;
				Game.setFade(1.0f);
			}
			else
			{
				Game.setNextSection(Game.m_section_new_shop, (int)SectionNewShop.Code.EnterShopFromGameToBuyLife);
				m_game_mode = Mode.ModeBuyingLife;
				m_end_state = EndState.EndState_None;
			}

			m_buy_life_ui.m_visible = false;

			return true;
		}

		override public void enter(int entercode)
		{
			m_render_ui = null;

			// The UIs are built against a 3072 virtual screen, the same one render switches to for
			// the HUD and UI. The game view then goes back to 768.
			ViewManager.initialiseVirtualScreen(-1,3072);
			ViewManager.setTopLeft(0,0);

			iRect clip = new iRect();
			ViewManager.getClippingRegion(clip);
			m_results_ui = ResultsUI.buildResultsUI(clip);
			m_buy_life_ui = new PromptWidget(0,0, 
                                             clip.right - clip.left,
                                             clip.bottom - clip.top,
			                                 TranslationMgr.get("dlg_you_died_title"),
			                                 TranslationMgr.get("dlg_you_died_subtitle"),
			                                 TranslationMgr.get("dlg_yes"),
			                                 TranslationMgr.get("dlg_no"),
			                                 onBuyLife);

			m_tutorial_ui = TutorialMgr.buildUI(clip);
			m_tutorial_overlay_ui = TutorialMgr.buildOverlayUI(clip);

			ViewManager.initialiseVirtualScreen(-1, 768);
			ViewManager.setTopLeft(0,0);

			// A negative code still rebuilds the UIs but keeps the current world, deck and mode.
			if (entercode >= 0)
			{	// We want to enter a level.
				bool restore = ((entercode&RestoreFromCheckpoint) != 0);

				m_world_id = (entercode>>8)&0xff;
				m_deck_id = (entercode&0xff) + 1; // Deck 0 isn't used. 1 is the first deck.

				// Set this up before any other objects as the rest of the game can depend upon it.
				Game.setMapName(m_world_id, m_deck_id);

				string base_path;
				GameInfo.getLevelPath(m_world_id,m_deck_id, out base_path);

				m_identifier = "in_game_level_" + base_path;

				int active_pickup_layer = -1;

				// The pickup layer has to be read before createWorld, which takes it as an
				// argument. The rest of the saved state is restored after the world exists.
				if (restore)
				{
					active_pickup_layer = SaveMgr.restoreActivePickupLayer(m_world_id, m_deck_id);
				}

				Game.createWorld(active_pickup_layer);


				if (restore)
				{
					SaveMgr.restoreState(m_world_id, m_deck_id);
				}
				else
				{
					// A fresh start clears the flags used by the no-firing and no-damage
					// achievements, resets the score and play time, and writes a clean checkpoint
					// for this deck.
					Player.m_players[0].m_has_fired = false;
					Player.m_players[0].m_damaged = false;	
					Player.m_inventories[0].resetScore(0,0,0,0,0,0);

					Game.setPlayTime(0.0f);

					SaveMgr.clearState(m_world_id, m_deck_id);
					SaveMgr.preserveState(m_world_id, m_deck_id);
				}

				Hud.reset(true);

				Game.setFade(0.0f);

				// The tutorial overlay is shown only once: the tracked item is set the first time,
				// so later entries go straight to playing.
				if (SaveMgr.getTrackedItem((uint)SaveMgr.TrackedItem.TI_ToldAboutBodyJar) != 0)
				{
					m_game_mode = Mode.ModePlaying;
				}
				else
				{
					SaveMgr.setTrackedItem((uint)SaveMgr.TrackedItem.TI_ToldAboutBodyJar, 1);
					m_game_mode = Mode.ModeTutorialOverlay;
				}

				m_end_state = EndState.EndState_None;

				m_elapsed_second_timer = 1.0f; // Add a delay until the first second passes.
			}

			TutorialMgr.reset();
		}

		/// <summary>
		/// Tears the world down only when an end state is set. Leaving with no end state, as for
		/// the pause shop or buying a life, keeps the world for the return. Music and sounds always
		/// stop, and the UI references are dropped.
		/// </summary>
		override public void leave()
		{
			bool force_stop_music = false;
			if (m_end_state == EndState.EndState_ExitToMenu ||
			    m_end_state == EndState.EndState_LevelComplete ||
			    m_end_state == EndState.EndState_LevelDestroyed ||
			    m_end_state == EndState.EndState_PlayerDied)
			{
				Game.leaveWorld();
				Game.destroyWorld();

				m_end_state = EndState.EndState_None;

				force_stop_music = true;
			}

			CSound.stopmusic();
			CSound.stopall();

			if (m_tutorial_ui != null) 
			{
				m_tutorial_ui = null;
				
			}
			if (m_tutorial_overlay_ui != null)
			{
				m_tutorial_overlay_ui = null;
				
			}

			if (m_buy_life_ui != null)
			{
				m_buy_life_ui = null;
			}

			if (m_results_ui != null) 
			{
				m_results_ui = null;
				
			}

			base.leave();
		}

		/// <summary>
		/// Acts only while playing with no end state. It returns false otherwise, so callers know
		/// the death was not taken.
		/// </summary>
		public static bool setPlayerDied()
		{
			if (m_game_mode == Mode.ModePlaying && m_end_state == EndState.EndState_None)
			{
				m_game_mode = Mode.ModeQueryBuyLife;
				m_buy_life_ui.m_visible = true;
				m_end_state = EndState.EndState_PlayerDied;

				// Keep the game world active until buying is accepted or denied.
				return true;
			}

			return false;
		}

		public static bool setLevelDestroyed()
		{
			if (m_game_mode == Mode.ModePlaying && m_end_state == EndState.EndState_None)
			{
				m_game_mode = Mode.ModeEnding;
				m_end_state = EndState.EndState_LevelDestroyed;

				Game.setFade(1.0f);

				return true;
			}

			return false;
		}

		public static bool setWeaponSelect()
		{
			if (m_game_mode == Mode.ModePlaying && m_end_state == EndState.EndState_None)
			{
				m_game_mode = Mode.ModePickWeapon;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Acts only while playing with no end state, so a second call in the same level returns
		/// false. It checks achievements, posts the score and begins the results screen; the end
		/// state is set last.
		/// </summary>
		public static bool setLevelComplete()
		{
			string path;
			GameInfo.getLevelPath(m_world_id,m_deck_id, out path);

			if (m_game_mode == Mode.ModePlaying && m_end_state == EndState.EndState_None)
			{
				m_game_mode = Mode.ModeResults;

				if (!Door.m_first_door_opened)
				{
					Achievements.accrueProgress(Achievements.AchId.BloodyDoorsOff,1);
				}

				if (Countdown.isStarted() && Countdown.getRemaining() < 2.0f)
				{
					Achievements.accrueProgress(Achievements.AchId.SecondsOut,1);
				}

				SaveMgr.postScore(m_world_id, m_deck_id, Player.m_players[0].m_inventory.getFinalScore(), Game.getPlayTime());

				// Test for episode completion.
				bool is_complete = true;
				// Episode completion checks world 0, decks 1 to 6, whatever world was just
				// finished.
				for (int d=1; d<=6; ++d)
				{
					bool deck_complete = SaveMgr.getDeckComplete(0, d);
					is_complete = is_complete && deck_complete;
				}

				if (is_complete)
				{
					Achievements.accrueProgress(Achievements.AchId.HardAsNails,1);
				}
				
				// RunAndGun needs a best time above zero for every world 0 deck and a total under
				// one hour (3600 seconds). A deck with no time stops the sum and fails the check.
				if (m_world_id == 0)
				{
					float accumulated_time = 0.0f;
					bool all_complete = true;
					for (int d=1; d<=6; ++d)
					{
						float completion_time = SaveMgr.getDeckBestCompletionTime(m_world_id, d);
						if (completion_time <= 0.0f)
						{
							all_complete = false;
							break;
						}
						else
						{
							accumulated_time += completion_time;
						}
					}

					if (all_complete && accumulated_time < 60 * 60.0f)
					{
						Achievements.accrueProgress(Achievements.AchId.RunAndGun,1);
					}

					// RunForrestRun is awarded for finishing world 0 deck 2 without firing since
					// the level was last started fresh.
					if (m_deck_id == 2 && !Player.m_players[0].m_has_fired)
					{
						Achievements.accrueProgress(Achievements.AchId.RunForrestRun,1);
					}
				}

				if (!Player.m_players[0].m_damaged)
				{
					Achievements.accrueProgress(Achievements.AchId.Perfect,1);
				}
	
				ResultsUI.begin();
				m_end_state = EndState.EndState_LevelComplete;

				return true;
			}

			return false;
		}


		/// <summary>
		/// Runs one frame of the current mode and chooses which UI, if any, gets input and is drawn
		/// this frame.
		/// </summary>
		override public void process(float _frametime)
		{
			WidgetBase render_ui = null;

			if (CSound.ismusicplaying() != -1)
			{
				// Music fades with the screen: a fade of 0.25 gives a volume of 0.75.
				CSound.setmusicvolume(1.0f - Game.getFade());
			}

			switch (m_game_mode)
			{
			case Mode.ModeHandMap:
			{
				Game.getHandMap().process(_frametime);

				if ( (Controller.getDebouncedButtons() & GamePadButtons.R)!= 0)
				{
					m_game_mode = Mode.ModePlaying;
					Game.play(SFX.SFX_BACK);
				}
				break;
			}
			case Mode.ModePlaying:
			{
				// Process the entities
				Entity.processAll(_frametime);	

				// Switch to other modes (for screens, like options.)
				if (Player.m_players[0].m_inventory.m_has_map && (Controller.getDebouncedButtons() & GamePadButtons.R)!= 0)
				{
					Game.play(SFX.SFX_SELECT);
                    m_game_mode = Mode.ModeHandMap;
				}

				// Start opens the pause shop through ModeShop on the next frame.
				if ((Controller.getDebouncedButtons() & GamePadButtons.Start)!= 0)
				{
					m_game_mode = Mode.ModeShop;

					Game.play(SFX.SFX_SELECT);
				}

				// Update the clipping region.
				ViewManager.initialiseGameScreen();

				int centre_x = 0;
				int centre_y = 0;
				// The view follows player 0's centre before the world systems update.
				Player.m_players[0].getCentre(ref centre_x, ref centre_y);

				ViewManager.setCentre(centre_x, centre_y);

				Game.m_tilemap.process(_frametime);

				AnimManager.process(_frametime);

				Door.process(_frametime);
				Pickup.process(_frametime);

				Boss.processBoss(_frametime);
				Alien.processAll(_frametime);

				Hud.process(_frametime, true);
				TriggerObj.process(_frametime);

				TutorialMgr.process(_frametime);

				Countdown.process(_frametime);

				// Level scripts run after triggers, the boss and the countdown have updated this
				// frame, so they see the current trigger and countdown states.
				GameLogic.process(_frametime);

				Game.setPlayTime(Game.getPlayTime() + _frametime);

				// Starts at 1.0 on entry, so the first tick comes after one full second. Adding 1
				// instead of resetting keeps the ticks in step with play time.
				m_elapsed_second_timer -= _frametime;
				if (m_elapsed_second_timer < 0.0f)
				{
					m_elapsed_second_timer += 1.0f;
					Achievements.accrueProgress(Achievements.AchId.AlienBreedFan,1);
					Achievements.accrueProgress(Achievements.AchId.TrueAlienBreedFan,1);
					Achievements.accrueProgress(Achievements.AchId.AlienBreedAddict,1);

				}

				CSound.playloop( SFX.SFX_BACKGROUND, 0.25f, 1.0f );

				// Starting from 0, the first frame resets the timer to 30 and plays the loop.
				// After that, the twinkle loop plays during the last 5 seconds of every 30.
				m_twinkle_timer -= _frametime;
				if (m_twinkle_timer <= 5.0f)
				{
					if (m_twinkle_timer <= 0.0f)
						m_twinkle_timer = 30.0f;
					CSound.playloop( SFX.SFX_TWINKLE, 1, 1.0f );
				}

				break;
			}
			case Mode.ModeResults:
			{
				render_ui = m_results_ui;
				break;
			}
			case Mode.ModeQueryBuyLife:
			{
				render_ui = m_buy_life_ui;
				break;
			}
			case Mode.ModeBuyingLife:
			{
				// A negative life count ends the level as a death. Otherwise play resumes with the
				// fade cleared.
				if (Player.m_inventories[0].m_lives < 0)
				{
					m_game_mode = Mode.ModeEnding;
					m_end_state = EndState.EndState_PlayerDied;
					Game.setFade(1.0f);
				}
				else
				{
					m_game_mode = Mode.ModePlaying;
					m_end_state = EndState.EndState_None;
					Game.setFade(0.0f);
				}

				break;
			}
			case Mode.ModeTutorialInfo:
			{
				render_ui = m_tutorial_ui;
				break;
			}
			case Mode.ModeTutorialOverlay:
			{
				render_ui = m_tutorial_overlay_ui;
				break;
			}
			case Mode.ModeShop:
			{
                // The mode goes back to Playing before the section switch, so play resumes when
                // this section is entered again.
                Game.setNextSection(Game.m_section_new_shop,(int)SectionNewShop.Code.EnterPause);
				m_game_mode = Mode.ModePlaying;
				break;
			}
			case Mode.ModeEnding:
			{
				// Entities, the tilemap, doors and pickups keep updating during the fade. Aliens,
				// the boss, triggers and level scripts are not processed.
				Entity.processAll(_frametime);	// Process the entities
				Game.m_tilemap.process(_frametime);

				Door.process(_frametime);
				Pickup.process(_frametime);
				
				// Waits until the fade has reached exactly 1.0 before choosing the next section.
				if (Game.getFade() == 1.0f)
				{
					if (m_end_state == EndState.EndState_ExitToMenu)
					{
						// Exiting to the menu saves a checkpoint only outside retro mode and while
						// the level script still allows saving. The inventory is saved either way.
						if (!SaveMgr.isRetroMode() && GameLogic.isSaveAllowed())
						{
							SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());
						}

						SaveMgr.preserveInventory(Player.m_players[0].m_inventory);
						SaveMgr.write();

						Game.setNextSection(Game.m_section_new_level_select, Game.getWorldID());
					}
					else if (m_end_state == EndState.EndState_LevelComplete)
					{
						// Decks per world are 12 for worlds 1 and 2, 4 for worlds 3 and 4, and 6
						// otherwise. Completing the last deck returns to the main menu. Otherwise
						// the next deck is unlocked with a clean checkpoint and loaded through
						// encodeEnterCode, whose deck field enter advances by one.
						int deck_count = 6;
						if (m_world_id == 1)
						{
							deck_count = 12;
						}
						else if (m_world_id == 2)
						{
							deck_count = 12;
						}
						else if (m_world_id == 3)
						{
							deck_count = 4;
						}
						else if (m_world_id == 4)
						{
							deck_count = 4;
						}

						SaveMgr.clearState(m_world_id, m_deck_id);
						if (m_deck_id >= deck_count)
						{	// Finished.
							m_end_state = EndState.EndState_ExitToMenu;
							Game.setNextSection(Game.m_section_loading_screen, (int)Game.LoadingScreenMagic.ReturnToMainMenu);

							SaveMgr.preserveInventory(Player.m_players[0].m_inventory);
							SaveMgr.write();
						}
						else
						{
							SaveMgr.unlockDeck(m_world_id, m_deck_id+1);
							SaveMgr.clearState(m_world_id, m_deck_id+1);
							SaveMgr.preserveInventory(Player.m_players[0].m_inventory);
							SaveMgr.write();

							int code = encodeEnterCode(m_world_id, m_deck_id, false);
							Game.setNextSection(Game.m_section_loading_screen, code);
						}
					}
					else if (m_end_state == EndState.EndState_PlayerDied)
					{
						// Both death and destruction discard this deck's checkpoint before
						// returning to the save point.
						SaveMgr.clearState(m_world_id, m_deck_id);

						Game.setNextSection(Game.m_section_loading_screen, (int)Game.LoadingScreenMagic.ReturnToSavePoint);
					}
					else if (m_end_state == EndState.EndState_LevelDestroyed)
					{
						SaveMgr.clearState(m_world_id, m_deck_id);
						Game.setNextSection(Game.m_section_loading_screen, (int)Game.LoadingScreenMagic.ReturnToSavePoint);
					}
					else
					{
						// With no end state, the world is rebuilt in place with the same pickup
						// layer and play resumes.
						Game.leaveWorld();
						Game.createWorld(Game.m_world_info.m_active_pickup_layer);

						Game.setFade(0.0f);
						m_game_mode = Mode.ModePlaying;
					}
				}

				break;
			}
			}

			WidgetBase.process(_frametime, render_ui, null);

			// This works in conjunction with render_ui = null at the top of a frame. This way should anything become enabled
			// in the above switch statement above for the current ui, 
			m_render_ui = render_ui; 
			render_ui = null;
		}

		/// <summary>
		/// Draws the world on the game screen centred on player 0. It then switches to the 3072
		/// virtual screen for the HUD, hand map, countdown and any UI chosen by process. That UI is
		/// drawn last and then cleared, so it shows for one frame unless process picks it again.
		/// </summary>
		override public void render()
		{
			iRect render_region = new iRect();

			Font font = Game.m_font;

			ViewManager.initialiseGameScreen();

			int centre_x = 0;
			int centre_y = 0;
			Player.m_players[0].getCentre(ref centre_x, ref centre_y);
			
			ViewManager.setCentre(centre_x, centre_y);

			ViewManager.beginRender();
			
			ViewManager.getClippingRegion(render_region);

			Sprites.SetAlphaMode(false);

			// While a countdown runs with its filter on, the tilemap and sprites are tinted with
			// 0xff0000ff. The tint is set back to white after the entities are drawn.
			if (Countdown.isStarted() && !Countdown.isNoFilter())
			{
				Sprites.SetColorF(0xff0000ff);
			}

			// This prevents objects which should be mostly but not quite offscreen from creeping onscreen due to
			// rendering adjustments.
			iRect bleed_region = render_region; 
			// The drawn region extends 15 pixels right and down, almost one 16-pixel tile.
			bleed_region.right += 15;
			bleed_region.bottom += 15;

			Game.m_tilemap.Draw(bleed_region);
		
			Pickup.render();

			Sprites.SetAlphaMode(true);
			if (Countdown.isStarted() && !Countdown.isNoFilter())
			{
				Sprites.SetColorF(0xff0000ff);
			}
			Entity.renderAll();
			Hud.renderObjectives();

			if (Countdown.isStarted() && !Countdown.isNoFilter())
			{
				Sprites.SetColorF(0xffffffff);
			}

			ViewManager.initialiseVirtualScreen(-1, 3072);
			ViewManager.setTopLeft(0,0);
			ViewManager.beginRender();

			// The results screen hides the HUD, hand map and countdown.
			if (m_game_mode != Mode.ModeResults)
			{
				Hud.render(true);
				if (m_game_mode == Mode.ModeHandMap)
				{
					Game.getHandMap().render();
				}
				Countdown.render();
			}

			// Overriding render done to make fades appear to be rendered on top of the interface.
			if (m_render_ui != null)
			{
				WidgetBase.render(m_render_ui, null);
				m_render_ui = null;
			}
		}
	}
}
