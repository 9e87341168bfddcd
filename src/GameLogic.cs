/*
 * Runs per-deck scripted level logic and the shared lift platforms. createWorld rebuilds the
 * platform list from "platform" triggers. It then picks one GameLogic subclass by world id and
 * deck id and stores it in the static m_logic. Each frame, process pushes the player along any
 * moving platform, runs that subclass's processLogic, then starts or stops the boss track
 * according to m_boss_music_enabled. Subclasses such as ABLogic02 drive a state machine over named
 * triggers and report that state as an int, so the save manager can store and restore it through
 * getGameState and restoreGameState.
 */
namespace AlienBreed
{
	// Base class for game logic.
	public class GameLogic
	{
		/// <summary>
		/// The active level script. It is null when the current world and deck have no subclass,
		/// and then process, getGameState and restoreGameState skip it.
		/// </summary>
		protected static GameLogic m_logic = null;
		/// <summary>
		/// Read each frame by processBossMusic. startBossMusic sets it, and stopBossMusic and
		/// createWorld clear it.
		/// </summary>
		protected static bool m_boss_music_enabled = false;

		/// <summary>
		/// createWorld sets it true. Level scripts clear it after preserving a checkpoint, and
		/// SectionInGame checks it before saving on exit to the menu.
		/// </summary>
		protected static bool m_save_allowed = false;

		/// <summary>
		/// Lift platform animations, walked by index up to m_platforms_c in processPlatforms.
		/// </summary>
		private static AnimManager.AnimInst[] m_platforms = new AnimManager.AnimInst[1]{null}; // Null terminated.
		private static int m_platforms_c = 0;

		public static bool isSaveAllowed()
		{
			return m_save_allowed;
		}
		public virtual int getState()
		{
			return -1;
		}

		public virtual void restoreState(int state)
		{
		}

		/// <summary>
		/// Adds a platform animation at tile (tx, ty) showing the given frame, edits the collision
		/// around its two-tile-wide footprint and appends it to m_platforms. Nothing happens if the
		/// animation instance cannot be created.
		/// </summary>
		private static void addPlatform(int tx, int ty, int frame)
		{
			AnimManager.AnimInst anim = AnimManager.addAnimInstance(Game.m_tilemap, "base", "platform", tx, ty, true);

			if (anim != null)
			{
				anim.setFrame(frame,false);

				// Set the usual collision behaviour - solid right at the base and have the sides passable.
				{
					// Tile coordinates become pixels by shifting left by 4, because tiles are 16
					// pixels; tile (3, 5) gives (48, 80).
					int x = (tx<<4);
					int y = (ty<<4);
					
					ushort flags;
					
					// The two tiles directly above the platform lose their floor bit and keep
					// every other collision bit.
					flags = Game.m_tilemap.getTileCollisionData(x, y-16);
					Game.m_tilemap.writeTileCollisionData(x, y-16, (ushort)(flags & ~(int)TileMap.TileMask.TileMask_Floor));
					
					flags = Game.m_tilemap.getTileCollisionData(x+16, y-16);
					Game.m_tilemap.writeTileCollisionData(x+16, y-16, (ushort)(flags & ~(int)TileMap.TileMask.TileMask_Floor));
					
					// Goes four tile rows downward. The column left of the platform and the column
					// right of it are set to ALL_CODE, and the two platform columns are cleared to
					// 0. After the loop, y sits 64 pixels below where it started.
					for (int k=0; k<4; ++k)
					{
						Game.m_tilemap.writeTileCollisionData(x-16, y, (ushort)WorldInfo.DirectionCode.ALL_CODE);
						Game.m_tilemap.writeTileCollisionData(x,    y, 0);
						Game.m_tilemap.writeTileCollisionData(x+16, y, 0);
						Game.m_tilemap.writeTileCollisionData(x+32, y, (ushort)WorldInfo.DirectionCode.ALL_CODE);
						
						y += 16;
					}
					
					// The two tiles just below those four rows lose their ceiling bit.
					flags = Game.m_tilemap.getTileCollisionData(x, y);
					Game.m_tilemap.writeTileCollisionData(x, y, (ushort)(flags & ~(int)TileMap.TileMask.TileMask_Ceiling));
					
					flags = Game.m_tilemap.getTileCollisionData(x+16, y);
					Game.m_tilemap.writeTileCollisionData(x+16, y, (ushort)(flags & ~(int)TileMap.TileMask.TileMask_Ceiling));
				}

				// The array is grown to m_platforms_c + 1 entries before the write, so the slot at
				// m_platforms_c always exists. From the second platform on, each addition grows it
				// by one.
				if (m_platforms_c + 1 >= m_platforms.GetLength(0))
				{
					System.Array.Resize(ref m_platforms, m_platforms_c + 1);
				}
				m_platforms[m_platforms_c] = anim;
				m_platforms_c++;
			}
		}
	
		/// <summary>
		/// Moves player 0 with any platform whose 32 by 64 pixel area contains the player's centre.
		/// Speed is 32 pixels per second at 12 fps and scales linearly with the animation's fps. At
		/// 24 fps and a 0.02 s frame that is 64 * 0.02 = 1.28 pixels, applied to m_iy as 1.28 *
		/// 65536 = 83886. A positive m_dir moves the player up, a negative one moves them down, and
		/// zero leaves them where they are.
		/// </summary>
		private static void processPlatforms(float frametime)
		{
			int cx0 = 0;
			int cy0 = 0;

			iRect sprite_bounds = new iRect();
			Player p = Player.m_players[0];
			p.getCentre(ref cx0, ref cy0);

			for (int p_c=0; p_c<m_platforms_c; p_c++)
			{
				AnimManager.AnimInst anim = m_platforms[p_c];

				float speed = 32.0f*anim.m_anim.m_fps/12.0f;

				sprite_bounds.left = anim.m_tx<<4;
				sprite_bounds.top = anim.m_ty<<4;
				sprite_bounds.right = sprite_bounds.left + 32 - 1;
				sprite_bounds.bottom = sprite_bounds.top + 32 * 2 - 1;
				if (sprite_bounds.isInside(cx0,cy0))
				{
					if (anim.m_dir > 0)
					{
						p.m_iy -= (int)(speed * frametime * 65536.0f);
					}
					else if (anim.m_dir < 0)
					{
						p.m_iy += (int)(speed * frametime * 65536.0f);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the platform list from scratch on every world creation, so platforms from the
		/// previous deck are dropped before new ones are added.
		/// </summary>
		private static void addPlatforms()
		{	// Find any lifts and add platforms to all of them to block the player.
			m_platforms_c = 0;
			// Re-initialise the array to null termination.
			m_platforms[0] = null;
			System.Array.Resize(ref m_platforms, 1);

			TriggerObj trigger = null;

			while(true)
			{
				// Each call continues the search after the previous result. The loop ends when the
				// shared m_null_trigger sentinel comes back.
				trigger = TriggerObj.findTrigger("platform", trigger, false);
				if (trigger == TriggerObj.m_null_trigger)
				{
					break;
				}
				else
				{
					int anim_name_ix = 0;

					// A negative trigger type falls back to frame 0; otherwise the type picks the
					// platform's frame. Trigger positions are in pixels and are divided by 16 to
					// get tiles.
					if (trigger.m_type >= 0)
					{
						anim_name_ix = trigger.m_type;
					}
					
					addPlatform(trigger.m_x/16,trigger.m_y/16,anim_name_ix);
				}
			}
		}

		// Called by ModInGame for the current game info.
		public virtual void	processLogic(float frametime)
		{
		}

		/// <summary>
		/// Per-frame entry called from the playing mode. Platforms move first, then the level
		/// script runs. Boss music is checked last, so a start or stop the script requests this
		/// frame takes effect in the same frame.
		/// </summary>
		public static void process(float frametime)
		{
			processPlatforms(frametime);

			if (m_logic != null)
			{
				m_logic.processLogic(frametime);
			}

			processBossMusic(frametime);
		}

		/// <summary>
		/// Returns -1 when no level script is active.
		/// </summary>
		public static int getGameState()
		{	// Used by the save mgr to save custom state.
			int state = -1;
			if (m_logic != null)
			{
				state = m_logic.getState();
			}
			return state;
		}
		
		public static void restoreGameState(int state)
		{	// Use by the save mgr to restore custom state.
			if (m_logic != null)
			{
				m_logic.restoreState(state);
			}
		}
		
		/// <summary>
		/// Looks the animation up by name and writes one frame of it onto the base layer at tile
		/// (tx, ty). An unknown name writes nothing.
		/// </summary>
		public void playAnimFrame(string anim_name, int tx, int ty, int frame_ix)
		{	// Plays and returns to the beginning of the specifed animation on the base layer.
				AnimManager.Anim anim = AnimManager.findAnim(anim_name);
				if (anim != null)
				{
					TileMap tilemap = Game.m_tilemap;
					TileLayer layer = Game.m_world_info.m_base_layer;

					anim.applyFrame(tilemap, layer, tx, ty, frame_ix);
				}
		}

		public void playAnimFrame(AnimManager.Anim anim, int tx, int ty, int frame_ix)
		{	// Plays and returns to the beginning of the specifed animation on the base layer.
			if (anim != null)
			{
				TileMap tilemap = Game.m_tilemap;
				TileLayer layer = Game.m_world_info.m_base_layer;
				
				anim.applyFrame(tilemap, layer, tx, ty, frame_ix);
			}
		}

		/// <summary>
		/// Uses Game.m_tilemap and the deck's triggers, since addPlatforms and the subclass
		/// constructors look triggers up. Boss music is switched off and saving is allowed again
		/// for the new deck. A world or deck with no case leaves m_logic null, for example world
		/// StoryLevel_AB with deck 7.
		/// </summary>
		public static void createWorld()
		{
			m_boss_music_enabled = false;
			m_save_allowed = true;

			int world_id = SectionInGame.m_world_id;
			int deck_id = SectionInGame.m_deck_id;

			if (m_logic != null)
			{
				m_logic = null;
			}

			addPlatforms();

			switch(world_id)
			{
				default:
				{
					break;
				}
				case (int)GameInfo.storyID.StoryLevel_AB:
				{
					switch(deck_id)
					{
						default:
						{
							break;
						}
						case 1: // Shock Tactics
						{
							m_logic = new ABLogic01();
							break;
						}
						case 2: // Putrid Remains
						{
							m_logic = new ABLogic02();
							break;
						}
						case 3: // Death Trap
						{
							m_logic = new ABLogic03();
							break;
						}
						case 4: // Life Form
						{
							m_logic = new ABLogic04();
							break;
						}
						case 5: // Fatal Code
						{
							m_logic = new ABLogic05();
							break;
						}
						case 6: // Pipe Dreams
						{
							m_logic = new ABLogic06();
							break;
						}
					}

					break;
				}
				case (int)GameInfo.storyID.StoryLevel_ABSE:
				{
					switch(deck_id)
					{
						default:
						{
							break;
						}
						case 1:
						{
							m_logic = new ABSELogic01();
							break;
						}
						case 2:
						{
							m_logic = new ABSELogic02();
							break;
						}
						case 3:
						{
							m_logic = new ABSELogic03();
							break;
						}
						case 4:
						{
							m_logic = new ABSELogic04();
							break;
						}
						case 5:
						{
							m_logic = new ABSELogic05();
							break;
						}
						case 6:
						{
							m_logic = new ABSELogic06();
							break;
						}
						case 7:
						{
							m_logic = new ABSELogic07();
							break;
						}
						case 8:
						{
							m_logic = new ABSELogic08();
							break;
						}
						case 9:
						{
							m_logic = new ABSELogic09();
							break;
						}
						case 10:
						{
							m_logic = new ABSELogic10();
							break;
						}
						case 11:
						{
							m_logic = new ABSELogic11();
							break;
						}
						case 12:
						{
							m_logic = new ABSELogic12();
							break;
						}

					}

					break;
				}
				case (int)GameInfo.storyID.StoryLevel_Convergence:
				{
					switch(deck_id)
					{
						default:
						{
							break;
						}
						case 1:
						{
							m_logic = new P2Logic01();
							break;
						}
						case 2:
						{
							m_logic = new P2Logic02();
							break;
						}
						case 3:
						{
							m_logic = new P2Logic03();
							break;
						}
						case 4:
						{
							m_logic = new P2Logic04();
							break;
						}
						
					}
					
					break;
				}
				case (int)GameInfo.storyID.StoryLevel_Valiance:
				{
					switch(deck_id)
					{
						default:
						{
							break;
						}
						case 1:
						{
							m_logic = new TutLogic01();
							break;
						}
						case 2:
						{
							m_logic = new TutLogic02();
							break;
						}
						case 3:
						{
							m_logic = new TutLogic03();
							break;
						}
						case 4:
						{
							m_logic = new TutLogic04();
							break;
						}

					}
					
					break;
				}
			}
		}

		// Start the countdown and boss music, in future this will probably be in the game logic.
		public static void startBossMusic()
		{
			// Stopping the current track leaves no music playing, so the next processBossMusic
			// call sees -1 and starts the boss track.
			CSound.stopmusic();

			m_boss_music_enabled = true;
			
			Game.play(SFX.SFX_DANGER);
		}

		public static void stopBossMusic()
		{
			m_boss_music_enabled = false;
		}
		

		/// <summary>
		/// While enabled, it starts the boss track whenever nothing is playing, which keeps it
		/// looping. While disabled, it stops music only if the boss track is playing and leaves
		/// other tracks alone.
		/// </summary>
		public static void processBossMusic(float frametime)
		{
			if (m_boss_music_enabled)
			{
				if (CSound.ismusicplaying() == -1)
				{
					CSound.playmusic((int)Music.BOSS);
				}
			}
			else
			{
				if (CSound.ismusicplaying() == (int)Music.BOSS)

				{
					CSound.stopmusic();
				}
			}
		}
	}

	
	/// <summary>
	/// Deck script that completes the level once the armed deck_lift trigger fires.
	/// </summary>
	public class ABLogic01 : GameLogic
	{
		public TriggerObj m_deck_lift;
        
		public ABLogic01()
		{
			m_deck_lift = TriggerObj.findTrigger("deck_lift");
			m_deck_lift.setArmed(true);
		}

		// Called by ModInGame for the current game info.
		public override void	processLogic(float frametime)
		{
			// Once any end state is set, the script stops acting, so the completion call is not
			// repeated.
			if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
			{
				return;
			}

			if (m_deck_lift.isTriggered())
			{
				SectionInGame.setLevelComplete();
			}
		}
	}

	/// <summary>
	/// Boss deck script. It starts in None and moves to BossTriggered when boss_trigger fires, then
	/// to BossDead when the boss dies, then to CountdownStarted after the exit switch. In
	/// CountdownStarted, reaching the deck lift completes the level and running out the 60-second
	/// countdown destroys it.
	/// </summary>
	public class ABLogic02 : GameLogic
	{
		public enum LogicState
		{
			State_None,
			State_BossTriggered,
			State_BossDead,
			State_CountdownStarted,
			State_Cnt 
		};

		/// <summary>
		/// Saved and restored as an int through getState and restoreState.
		/// </summary>
		private LogicState m_state; 

		/// <summary>
		/// Seconds between steps of the arc sweep.
		/// </summary>
		private const float ArcTime = 4.0f;

		// Objects/Triggers
		public TriggerObj m_boss_trigger;
		public TriggerObj m_boss_lair;
		public TriggerObj m_boss_destroy;

		public TriggerObj m_exit_switch;
		public TriggerObj m_deck_lift;
		
		public TriggerObj m_boss_arcs;
		public TriggerObj m_boss_arcs_start;
		public AnimManager.AnimInst m_anim_boss_arcs;

		public float m_arc_timer;
		/// <summary>
		/// Number of tiles the arc animation has advanced from the left edge of the boss_arcs area.
		/// </summary>
		public int m_arc_offset;
		public bool m_arc_enabled;

		public	ABLogic02()
		{
			m_boss_trigger = TriggerObj.findTrigger("boss_trigger");
			m_boss_lair = TriggerObj.findTrigger("boss_lair");
			m_boss_destroy = TriggerObj.findTrigger("boss_destroy");
			m_boss_destroy.setArmed(true);
			m_boss_destroy.m_player_triggerable = false;

			m_exit_switch = TriggerObj.findTrigger("exit_switch");
			m_deck_lift = TriggerObj.findTrigger("deck_lift");

			m_boss_arcs = TriggerObj.findTrigger("boss_arcs");
			m_boss_arcs_start = TriggerObj.findTrigger("boss_arcs_start");
			// The arc animation is created disabled at the left tile of the boss_arcs area. It is
			// switched on only when boss_arcs_start fires.
			m_anim_boss_arcs = AnimManager.addAnimInstance(Game.m_tilemap, "base", "boss_arcs_on", m_boss_arcs.m_x>>4, m_boss_arcs.m_y>>4);
			m_anim_boss_arcs.setMode(AnimManager.AnimType.Anim_Disabled);
			m_arc_enabled = false;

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
		/// Also used to restore a saved state, so each case arms the triggers that state needs
		/// instead of relying on earlier states having run. Entering BossTriggered or
		/// CountdownStarted preserves a checkpoint and then forbids saving.
		/// </summary>
		public virtual void setState(LogicState state)
		{
			m_state = state;
			
			switch (state)
			{
				default:
				{
					break;
				}
				case LogicState.State_None:
				{
					m_boss_trigger.setArmed(true);
					m_boss_destroy.setArmed(true);

					break;
				}
				case LogicState.State_BossTriggered:
				{
					SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());
					GameLogic.m_save_allowed = false;
					
					GameLogic.startBossMusic();
					m_boss_arcs_start.setArmed(true);
					m_boss_destroy.setArmed(true);

					Boss.triggerBoss(Boss.BossType.Type_Spinny, m_boss_lair.m_x, m_boss_lair.m_y, m_boss_lair.m_w, m_boss_lair.m_h);

					break;
				}
				case LogicState.State_BossDead:
				{
					m_exit_switch.setArmed(true);
					m_boss_destroy.setTriggered(true);
			
					break;
				}
				case LogicState.State_CountdownStarted:
				{
					SaveMgr.preserveState(Game.getWorldID(), Game.getDeckID());
					GameLogic.m_save_allowed = false;
					
					m_deck_lift.setArmed(true);
					m_boss_destroy.setTriggered(true);

					// Gives the player 60 seconds to reach the deck lift; the second argument is
					// passed as false.
					Countdown.setCountdown(60.0f, false);

					break;
				}
			}
		}

		// Called by ModInGame for the current game info.
		public override void	processLogic(float frametime)
		{
			if (SectionInGame.m_end_state != SectionInGame.EndState.EndState_None)
			{
				return;
			}

			// Arc sweep: each time the timer runs out, the current tile is overwritten with frame
			// 0 of boss_arcs_off and the animation moves one tile right. With a 64-pixel-wide area
			// (4 tiles), the sweep disables itself after 4 steps, or 16 seconds.
			if (m_arc_enabled)
			{
				m_arc_timer -= frametime;

				if (m_arc_timer <= 0.0f)
				{
					int tx = (m_boss_arcs.m_x>>4) + m_arc_offset;
					int ty = (m_boss_arcs.m_y>>4);
					playAnimFrame("boss_arcs_off", tx, ty, 0);

					// Adding ArcTime instead of resetting to it keeps any overshoot, so steps stay
					// ArcTime apart on average.
					m_arc_timer += ArcTime;

					m_arc_offset++;

					if (m_arc_offset >= (m_boss_arcs.m_w>>4))
					{
						m_anim_boss_arcs.setMode(AnimManager.AnimType.Anim_Disabled);
						m_arc_enabled = false;
					}

					tx = (m_boss_arcs.m_x>>4) + m_arc_offset;
					ty = (m_boss_arcs.m_y>>4);
					m_anim_boss_arcs.setPos(Game.m_tilemap, Game.m_world_info.m_base_layer, tx, ty);
				}
			}

			switch (m_state)
			{
				default:
				{
					break;
				}
				case LogicState.State_None:
				{
					if (m_boss_trigger.isTriggered())
					{
						setState(LogicState.State_BossTriggered);
					}
					
					break;
				}
				case LogicState.State_BossTriggered:
				{
					// The start trigger is disarmed and reset, so the sweep begins only once.
					if (m_boss_arcs_start.isTriggered())
					{
						m_boss_arcs_start.setArmed(false); // Disable it after it's been triggered.
						m_boss_arcs_start.setTriggered(false); // Disable it after it's been triggered.

						m_anim_boss_arcs.setMode(AnimManager.AnimType.Anim_UseAnim);
						m_arc_offset = 0;
						m_arc_timer = ArcTime;
						m_arc_enabled = true;
					}

					if (Boss.isDead())
					{
						setState(LogicState.State_BossDead);
					}
					
					break;
				}
				case LogicState.State_BossDead:
				{	// Wait until the player has triggered the exit switch.
					if (m_exit_switch.isTriggered())
					{
						setState(LogicState.State_CountdownStarted);
					}
					
					break;
				}
				case LogicState.State_CountdownStarted:
				{	// Wait until the player has triggered the deck lift to end the level.
					// If the lift and the countdown both end in the same frame, setLevelComplete
					// runs first and moves the game out of playing mode, so setLevelDestroyed then
					// returns false.
					if (m_deck_lift.isTriggered())
					{
						SectionInGame.setLevelComplete();
					}
					
					// Has the countdown finished?
					if (Countdown.isFinished())
					{
						SectionInGame.setLevelDestroyed();
					}
					
					break;
				}
			}	
		}
	}
}
