/*
 * Holds the game's shared state as statics and drives each frame. init loads the common assets,
 * creates every UI section and queues the legal section. process then performs any pending section
 * switch, clamps the frame time, updates the subsystems and runs the current section, and render
 * draws that section under the fade. A level is chosen with setMapName and built by createWorld,
 * which reloads assets only after the map changed and first releases the old ones through
 * destroyWorld. The starfield, number sequences and background band are menu effects that advance
 * only on frames following requestProcessBackgroundEffect.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed
{
	public class Game
	{
		public enum LoadingScreenMagic
		{
			ReturnToMainMenu = -2,
			ReturnToSavePoint = -3,
		};

		//
		// Statics for the game thread
		//

		public enum BackMode
		{
			BackMode_Stable,
			/// <summary>
			/// In BackMode_Cabbaged, drawBackground clears the clip area to black and draws the
			/// background band at the offset and height that processBackground randomises each
			/// frame.
			/// </summary>
			BackMode_Cabbaged,
			BackMode_Cnt
		}

		// holders for HD textures for characters and tilemaps
		private static Texture2D[] m_hd_textures = new Texture2D[8];
		/// <summary>
		/// Filled by setMapName; createWorld loads tiles, animations and the tilemap from
		/// m_map_path, which is "levels/" followed by the level directory.
		/// </summary>
		private static string m_map_path = "";
		private static string m_map_name = "";
		private static string m_map_group_name = "";
		private static string m_animfile_name = "";
		public static Font m_font = null;
		/// <summary>
		/// Replaced in init and by every setMapName that names a level: classic in retro mode,
		/// enhanced otherwise.
		/// </summary>
		private static GameInfo.GAME_CONFIG m_config = null;
		private static GameInfo.LEVEL_DESC m_level_desc = null;
		/// <summary>
		/// Rebuilt from the tilemap at the end of each createWorld and deleted in destroyWorld, so
		/// it is null before the first level is built.
		/// </summary>
		private static HandMap m_hand_map = null;

		public static HandMap getHandMap()
		{
			return m_hand_map;
		}

		// singletons for the different sections of the game
		public class UISection
		{
			public string m_identifier;

			/// <summary>
			/// The base hooks do nothing. Game.process calls leave on the old section and enter
			/// with the queued entercode on the new one before its first process; render is called
			/// from Game.render.
			/// </summary>
			public virtual void enter(int entercode)
			{ }

			public virtual void process(float frametime)
			{ }

			public virtual void render()
			{ }

			public UISection(string identifier)
			{
				m_identifier = identifier;
			}

			public virtual void leave()
			{ }
		}
		
		public static GameInfo.GAME_CONFIG getConfig()
		{
			return m_config;
		}

		public static int getWorldID()
		{
			return m_world_id;
		}

		public static int getDeckID()
		{
			return m_deck_id;
		}

		public static GameInfo.LEVEL_DESC getLevelDesc()
		{
			return m_level_desc;
		}

		/// <summary>
		/// These textures are null until createWorld loads them and again after destroyWorld. The
		/// boss texture stays null for levels without a boss type.
		/// </summary>
		public static Texture2D getMainAlienTexture()
		{
			return m_main_alien_txtr;
		}

		public static Texture2D getBossAlienTexture()
		{
			return m_boss_alien_txtr;
		}

		public static Texture2D getWeaponEffectsTexture()
		{
			return m_weapon_effects_txtr;
		}

		/// <summary>
		/// Each section is created once in init and reused. Switching goes through setNextSection,
		/// so the change happens at the start of the next process.
		/// </summary>
		public static UISection m_section_level_select = null;
		public static UISection m_section_new_level_select = null;
		public static UISection m_section_main_menu = null;
		public static UISection m_section_in_game = null;
		public static UISection m_section_loading_screen = null;
		public static UISection m_section_new_shop = null;
		public static UISection m_section_legal = null;

		/// <summary>
		/// m_next_section is a pending request that process consumes and clears. Only the last
		/// setNextSection before a frame takes effect.
		/// </summary>
		private static UISection m_current_section = null;
		private static UISection m_next_section = null;
		private static int m_next_entercode = 0;

		// fade in and out of the game
		private static float m_fade_val = 0.0f;
		/// <summary>
		/// Fade units per second, set by setFadeTime as 1/time. A time of 0.5 gives 2, so a full
		/// 0-to-1 fade takes half a second.
		/// </summary>
		private static float m_fade_rate = 0.0f;
		private static float m_fade_target = 0.0f;
		/// <summary>
		/// Copy of m_fade_val taken at the end of render. getFade and the next render's SetFader
		/// use this copy, so they run one render behind m_fade_val.
		/// </summary>
		private static float m_actual_fade_val = 0.0f;

		// clocks
		private static float m_game_clock = 0.0f;
		/// <summary>
		/// Both clocks grow by the raw frame time in process, before the 0.1 s clamp.
		/// </summary>
		private static float m_level_clock = 0.0f;

		// request that we process the background effect at next update
		// (because we currently have stuff on the stack that must be displayed before it)
		private static bool m_req_process_background_effect = false;

		// game asset bit depth
		private static bool m_hires_assets = false;
		/// <summary>
		/// Chosen in init from initialiseGameScreen's option: 1 gives _32.jpg, 2 gives _48.jpg and
		/// anything else gives _16.jpg. It is appended to the static and animated tile names in
		/// enhanced mode.
		/// </summary>
		private static string m_tiles_suffix = null;

		// UI special effects stuff
		public static Texture2D m_ui_bg = null;
		/// <summary>
		/// Digit sheet read by CNumberSeq.draw: digits 0-4 sit on the top half and 5-9 on the
		/// bottom, each cell a fifth wide and half high.
		/// </summary>
		private static Texture2D m_number_effect_txtr = null;
		public static Texture2D m_weapons_txtr = null;
		public static Texture2D m_borders_txtr = null;
		public static Texture2D m_all_icons_txtr = null;
		public static Texture2D m_icons_txtr = null;
		public static Texture2D m_button_edges_txtr = null;
		private static Texture2D m_interlace_txtr = null;
		
		// info and textures for whatever is currently displayed
		private static Texture2D m_main_alien_txtr = null;
		private static Texture2D m_boss_alien_txtr = null;
		private static Texture2D m_weapon_effects_txtr = null;

		// infos that the main menu section needs
		// final destination
		private static bool m_map_changed = false;
		public static WorldInfo m_world_info = null;
		public static TileMap m_tilemap;
		private static int m_world_id = -1;
		private static int m_deck_id = -1;

		// totals for final congrats
		private static float m_play_time = 0.0f;
		public static float getPlayTime() { return m_play_time; }
		public static void setPlayTime(float play_time)
		{
			m_play_time = play_time;
		}

		//
		// number effect stuff
		//
		private const int MaxNumbers = 12;
		/// <summary>
		/// Pixel height and vertical offset of the background band, both kept within the clip
		/// height by processBackground. In stable mode they are the full height and 0.
		/// </summary>
		private static float m_back_high = 1f;
		private static float m_back_off = 0f;
		/// <summary>
		/// Seconds left in the current BackMode phase.
		/// </summary>
		private static float m_back_timer = 0f;
		
		private static BackMode m_back_mode = BackMode.BackMode_Stable;

		/// <summary>
		/// Stars fade in over the first fifth of their travel: opacity is m_t times 5, capped at 1,
		/// so an m_t of 0.1 gives 0.5.
		/// </summary>
		private static float m_star_fade_factor = 5.0f;

		// numbers effect stuff
		public class CNumberSeq
		{
			/// <summary>
			/// State -1 makes the first process call initialise the sequence and start it at a
			/// random point of its fade.
			/// </summary>
			public CNumberSeq()
			{
				m_state = -1;
				m_value = 0;
			}

			/// <summary>
			/// Steps the shared last_x/last_y cell position by random amounts, so consecutive
			/// sequences follow one walk across a grid of Width by Height cells. For example, a
			/// 960x544 clip area gives 9 columns and 2 rows.
			/// </summary>
			void initialise()
			{
				iRect r = new iRect();
				ViewManager.getClippingRegion(r);
				int w = r.right - r.left;
				int h = r.bottom - r.top;

				int move_x = AppMain.rnd.Next();
				move_x = (move_x % (w / Width));

				int move_y = AppMain.rnd.Next();
				move_y = (move_y % (h / Height));
				if(move_y > 3) move_y = 3;	// un-black out top bezel
			
				last_x = (last_x + move_x) %(w / Width);
				last_y = (last_y + move_y) % (h / Height);

				m_x = (last_x * Width);
				m_y = (last_y * Height);
				
				m_value = (uint) AppMain.rnd.Next();

				// The index masked with 7 cycles through the eight start values, and the uint
				// addition wraps on overflow.
				m_value += m_start_values[m_start_value_ix++ & 7];

				// Either 0 or 1; draw shifts the digit size right by this value, so some sequences
				// draw at half size.
				m_scale = AppMain.rnd.Next() & 1;
				
				m_opacity = 0;
				m_state = 0;
				// Opacity changes by 2 to 6 units per second, so a full fade takes between 1/6 and
				// 1/2 of a second.
				m_trans_speed = 2f + (float) AppMain.rnd.NextDouble() * 4f;
			}


			/// <summary>
			/// m_value is scrambled on every call so the digits keep changing. State 0 fades in,
			/// and state 1 fades out and then reinitialises, which returns the sequence to state 0.
			/// </summary>
			public void process(float frametime)
			{
				iRect r = new iRect();
				ViewManager.getClippingRegion(r);

				m_value += (uint)AppMain.rnd.Next();

				int w = r.right - r.left;
				int h = r.bottom - r.top;
				
				switch (m_state)
				{
					// On the first run an opacity in 0..2 is drawn, and values above 1 are folded
					// back into the fade-out state (1.4 becomes 0.6). This staggers the sequences
					// across their cycle.
					case -1:
						initialise();
						m_opacity = (float) AppMain.rnd.NextDouble() * 2.0f;
						if(m_opacity > 1.0f)
						{
						 	m_opacity = 2f - m_opacity;
							m_state = 1;
						}
						break;

					case 0:
						{
							m_opacity += frametime * m_trans_speed;
							if (m_opacity > 1)
								m_opacity = 1;

							if (m_opacity >= 1.0f)
							{
								m_state = 1;
							}
						}
						break;

					case 1:
						{
							m_opacity -= frametime * m_trans_speed;
							if (m_opacity < 0)
								m_opacity = 0;

							if (m_opacity <= 0.0f)
							{
								initialise();
							}
						}
						break;
				}
			}

			/// <summary>
			/// Draws 13 digits of m_value right to left, lowest digit at the right end. A uint has
			/// at most 10 decimal digits, so the leftmost three are always 0.
			/// </summary>
			public void draw()
			{
				int digits = 13;
				
				int w = Width;
				int h = Height;
				w >>= m_scale;
				h >>= m_scale;

				int x = m_x + (digits - 1) * w;

				// Only the low byte varies, from 0 to 128 at full opacity; the star code also uses
				// that byte for opacity.
				uint color = 0x08910000u + ((uint)(128f * m_opacity));

				Sprites.SetAlphaMode(true);
				Sprites.SetColorF(color);

				uint n = m_value;

				while (digits != 0)
				{
					int dig = (int)(n % 10);
					n /= 10;

					// Digit d uses column d%5 and row d/5. For example, 7 gives u 0.4 and v 0.5.
					Sprites.AddSprite(m_number_effect_txtr, x, m_y, w, h, (((dig % 5) / 5f)), (((dig / 5) / 2f)), 0.2f, 0.5f);
					x -= w;
					digits--;
				}
			}

			int m_x;
			int m_y;
			uint m_value;
			float m_opacity;
			int m_state;
			
			int m_scale;
			float m_trans_speed;

			/// <summary>
			/// Grid cell size used for placement and the full-size digit size; at scale 1 a digit
			/// is drawn at 51x128.
			/// </summary>
			private int Width = 102;
			private int Height = 256;
		}

		/// <summary>
		/// Walk position in grid cells, shared by all CNumberSeq instances.
		/// </summary>
		static int last_x = 0;
		static int last_y = 0;

		static float number_speed = 128f;

		/// <summary>
		/// Added to each new random value in turn, selected by m_start_value_ix.
		/// </summary>
		static uint[] m_start_values = {	0x84329842, 0xFF322215,
			0x09F3D402, 0xA73289FF,
			0xBCEEEEEE, 0xACEB00B5,
			0xBABEF00D, 0xDEADC0DE};

		static int m_start_value_ix = 0;

		private static CNumberSeq[] m_numbers = new CNumberSeq[MaxNumbers];

		/// <summary>
		/// Allocates only the missing entries, so repeated calls keep running sequences. The
		/// process and draw loops need this to have run first, because they dereference every slot.
		/// </summary>
		public static void initNumbersEffect()
		{
			// create if necessary
			for (int i = 0; i < MaxNumbers; i++)
			{
				if (m_numbers[i] == null)
				{
					m_numbers[i] = new CNumberSeq();
				}
			}
		}

		public static void processNumbersEffect(float frametime)
		{
			for (int i = 0; i < MaxNumbers; i++)
			{
				m_numbers[i].process(frametime);
			}
		}

		/// <summary>
		/// The flag is consumed by the next Game.process, which advances the starfield, background
		/// and numbers once, using that frame's time before the 0.1 s clamp, and then clears it.
		/// Several requests within one frame still produce a single update.
		/// </summary>
		public static void requestProcessBackgroundEffect()
		{
			m_req_process_background_effect = true;
		}

		public static void drawNumbersEffect()
		{
			for (int i = 0; i < MaxNumbers; i++)
			{
				m_numbers[i].draw();
			}
		}

		// ========================================================
		// ========================================================

		//
		// starfield
		//

		private const int MaxStars = 128;

		private static CStar[] m_stars = new CStar[MaxStars];

		/// <summary>
		/// m_x/m_y form a unit direction from the screen centre, m_t is the distance travelled
		/// along it from 0 to 1, and m_speed scales its rate.
		/// </summary>
		public class CStar
		{
			public float m_x;
			public float m_y;
			public float m_t;
			public float m_speed;

			public CStar()
			{
			}
		}

		private static float m_star_speed = 1.0f;

		/// <summary>
		/// The angle grows by PI2/32 from star to star, and a random m_t spreads the stars along
		/// their rays. The first 64 stars move at full speed and the rest at half speed.
		/// </summary>
		public static void initStarfield()
		{
			int i = 0;

			// all stars on left edge
			for (i = 0; i < MaxStars; i++)
			{
				// allocate star if necessary
				if(m_stars[i] == null)
				{
					m_stars[i] = new CStar();
				}

				// set initial states for star

				CStar star = m_stars[i];

				float a = AppMain.PI2 * (float) i / 32;

				star.m_x = (float) Math.Sin(a);
				star.m_y = (float) Math.Cos(a);
				star.m_t = (float) AppMain.rnd.NextDouble();

				if(i < 64)
					star.m_speed = 1.0f;
				else
					star.m_speed = 0.5f;
			}
		}

		/// <summary>
		/// The frame time is capped at 0.1 s. m_t wraps by subtracting 1, so 0.95 plus 0.1 becomes
		/// 0.05 rather than restarting at 0.
		/// </summary>
		public static void processStarfield(float frametime)
		{
			if(frametime > 0.1f)
				frametime = 0.1f;

			for (int i = 0; i < MaxStars; i++)
			{
				CStar star = m_stars[i];

				star.m_t += frametime * m_star_speed * star.m_speed;
				
				if(star.m_t >= 1.0f)
				{
					star.m_t -= 1.0f;
				}
			}
		}

		/// <summary>
		/// A star's position is the centre plus its direction times m_t times w, where w is 1.5
		/// times half the clip width. A 960-wide area gives a w of 720, so stars pass the edge
		/// before wrapping.
		/// </summary>
		public static void renderStarfield()
		{
			iRect r = new iRect();
			ViewManager.getClippingRegion(r);

			Sprites.SetAlphaMode(true);

			float w = ((r.right - r.left) / 2) * 1.0f * 1.5f;
			int cx = (r.left + r.right) / 2;
			int cy = (r.top + r.bottom) / 2;

			for (int i = 0; i < MaxStars; i++)
			{
				CStar star = m_stars[i];

				float opacity = (star.m_t * m_star_fade_factor);
				if (opacity > 1.0f)
					opacity = 1.0f;

				Sprites.SetColorF(0xFFFFFF00 + (uint) (opacity * 255));

				int sx = cx + (int)(star.m_x * star.m_t * w);
				int sy = cy + (int)(star.m_y * star.m_t * w);

				Sprites.AddSprite(null, sx, sy, 6, 6, 0.5f, 0.5f, 0, 0);
			}
		}

		//
		// 'background' texture
		//
		public static void initBackground()
		{
			// Starts stable, with the first switch to BackMode_Cabbaged due after 5 seconds.
			m_back_high = 1f;
			m_back_off = 0;
			m_back_timer = 5f;
			m_back_mode = BackMode.BackMode_Stable;
		}

		public static void processBackground(float frametime)
		{
			iRect r = new iRect();
			ViewManager.getClippingRegion(r);

			float h = r.bottom - r.top;
			
			// Stable shows the full band and counts down to a BackMode_Cabbaged phase of 0.2 to
			// 0.7 s. During that phase, each frame moves the offset by 0.3h to 1.3h and shrinks
			// the band by 0.25h to 1.25h, each wrapped back by whole steps of h. When the timer
			// runs out it returns to stable for 6 to 16 s.
			switch (m_back_mode)
			{
				case BackMode.BackMode_Stable:
				default:
					m_back_high = h;
					m_back_off = 0;

					m_back_timer -= frametime;

					if (m_back_timer <= 0.0f)
					{
						m_back_mode = BackMode.BackMode_Cabbaged;
						m_back_timer = 0.2f + ((float)AppMain.rnd.NextDouble() * 0.5f);
					}
					break;

				case BackMode.BackMode_Cabbaged:
					m_back_timer -= frametime;
			
					if (m_back_timer <= 0.0f)
					{
						m_back_timer = 6f + (float)AppMain.rnd.NextDouble() * 10f;
						m_back_mode = BackMode.BackMode_Stable;

						m_back_high = h;
						m_back_off = 0;
						// Leaving the switch here means the frame that restores the stable mode
						// applies no random shift.
						break;
					}

					m_back_off += h * 0.3f + ((float)AppMain.rnd.NextDouble() * h);
					while (m_back_off > h)
					{
						m_back_off -= h;
					}

					m_back_high -= h * 0.25f + ((float)AppMain.rnd.NextDouble() * h);
					while (m_back_high < 0)
					{
						m_back_high += h;
					}
					break;
			}
		}

		/// <summary>
		/// Scales the image to fill the screen height and centres it horizontally, with cw =
		/// sh*iw/ih. A 960x544 screen and a 1366x768 image give cw 967 and x -3, so the overflow is
		/// split equally between the two sides.
		/// </summary>
		private static void AspectCorrect(int sw, int sh, int iw, int ih, out int x, out int w)
		{
			x	= 0;
			w	= sw;
			int cw = (sh * iw) / ih;
			x -= (cw - sw) / 2;
			w = cw;
		}

		/// <summary>
		/// Returns true only in stable mode, which is also when the number sequences are drawn over
		/// the background. The V extent is m_back_high over the clip height, so the texture is
		/// cropped rather than squashed as the band shrinks.
		/// </summary>
		public static bool drawBackground()
		{
			iRect r = new iRect();
			ViewManager.getClippingRegion(r);

			// paint a black background
			if (m_back_mode == BackMode.BackMode_Cabbaged)
			{
				Sprites.SetColorF(0x00000000);
				Sprites.SetAlphaMode(false);
				Sprites.AddSprite(null, r.left, r.top, r.right - r.left, r.bottom - r.top, 0.5f, 0.5f, 0f, 0f);
			}
		
			int xx, ww;
			AspectCorrect(r.right - r.left, r.bottom - r.top, 1366, 768, out xx, out ww);

			Sprites.SetColorF(0xC0C0C0C0);
			Sprites.SetAlphaMode(false);

			Sprites.AddSprite(m_ui_bg, xx, (int)m_back_off, ww, (int)m_back_high, 0f, 0f, 1.0f, m_back_high / (r.bottom - r.top));

			if (m_back_mode == BackMode.BackMode_Stable)
			{
				drawNumbersEffect();
			}

			return m_back_mode == BackMode.BackMode_Stable;
		}

		/// <summary>
		/// Draws an alpha-blended overlay at the same band offset and height as the background,
		/// aspect-fitted for a 1024x768 image.
		/// </summary>
		public static void drawBackground2(Texture2D overlay)
		{
			iRect r = new iRect();
			ViewManager.getClippingRegion(r);

			int xx, ww;
			AspectCorrect(r.right - r.left, r.bottom - r.top, 1024, 768, out xx, out ww);

			Sprites.SetColorF(0xE0E0E0B0);
			Sprites.SetAlphaMode(true);

			Sprites.AddSprite(overlay, xx, (int)m_back_off, ww, (int)m_back_high, 0f, 0f, 1.0f, m_back_high / (r.bottom - r.top));
		}

		//
		// interlace effect
		//
		public static void drawInterlaceEffect()
		{

			// set up rendering mode
			ViewManager.beginRenderRaw();

			Sprites.SetAlphaMode(true);
			Sprites.SetColorF(0xFFFFFF88);

			int xx = ViewManager.getScreenWidth();
			int yy = ViewManager.getScreenHeight();
			
			// Strips 128 pixels tall repeat every 130 pixels from the top in raw screen
			// coordinates, leaving 2-pixel gaps. The do-while always draws at least one strip.
			int xs = 128;
			int spacing = 130;

			int pos = 0;
			do
			{
				Sprites.AddSprite(m_interlace_txtr, 0, pos, xx, xs, 0, 0, 1, 1);
				pos += spacing;
			} while (pos <= yy);

			// restore rendering mode
			ViewManager.beginRender();
		}

		//
		// create a world
		//
		public static void setMapName(int world_id, int deck_id)
		{
			// The flag is set before the -1/-1 early return, so that call makes createWorld
			// rebuild the stored level's assets.
			m_map_changed = true;

			if (world_id == -1 && deck_id == -1)
				return;

			m_world_id = world_id;
			m_deck_id = deck_id;

			m_level_desc = GameInfo.getLevelInfo(world_id, deck_id);

			string dir;
			GameInfo.getLevelPath(world_id, deck_id, out dir);
			string asset;
			GameInfo.getLevelName(world_id, deck_id, out asset);

			string config;
			if (SaveMgr.isRetroMode())
				config = "classic";
			else
				config = "enhanced";
			m_config = GameInfo.getConfig(config, "", asset);

			m_map_path = "levels/" + dir;
			m_map_name = asset;
			m_map_group_name = dir;

			// alternative anims ?
			if (m_level_desc != null && m_level_desc.m_alt_anims != null)
			{
				m_animfile_name = m_level_desc.m_alt_anims;
			}
			else
			{
				m_animfile_name = "anims";
			}
		}

		/// <summary>
		/// Closes the countdown, deletes the hand map, disposes the three character textures and
		/// the tile textures, drops the world info and tilemap, and clears animations. Each release
		/// checks for null first, so it can run with nothing loaded.
		/// </summary>
		public static void destroyWorld()
		{
			Countdown.close();

			if (m_hand_map != null)
			{
				m_hand_map.delete();
				m_hand_map = null;
			}

			if (m_weapon_effects_txtr != null)
			{
				m_weapon_effects_txtr.Dispose();
				m_weapon_effects_txtr = null;
			}

			if (m_boss_alien_txtr != null)
			{
				m_boss_alien_txtr.Dispose();
				m_boss_alien_txtr = null;
			}

			if (m_main_alien_txtr != null)
			{
				m_main_alien_txtr.Dispose();
				m_main_alien_txtr = null;
			}

			if (m_world_info != null)
			{
				m_world_info = null;
			}

			if (m_tilemap != null)
			{
				m_tilemap = null;
			}

			AnimManager.clear();

			for (int i = 0; i < 8; i++)
			{
				if (m_hd_textures[i] != null)
				{
					m_hd_textures[i].Dispose();
					m_hd_textures[i] = null;
				}
			}
		}

		/// <summary>
		/// When the map has changed, this tears down the old level and loads tile and character
		/// textures, animations and the tilemap from the stored path. It then always builds the
		/// WorldInfo buffers and a new HandMap. A setMapName must come first, since m_world_info
		/// and m_level_desc are otherwise null.
		/// </summary>
		public static void createWorld(int active_pickup_layer)
		{
			if (m_map_changed)
			{
				destroyWorld();

				// set up grapics buffers we created using settings we determined during loading
				m_world_info = new WorldInfo();
				m_world_info.m_active_pickup_layer = active_pickup_layer;

				// load art assets
				string main_alien_file_name = null;
				string boss_alien_file_name = null;
				string weapon_file_name = null;

				int tex = 0;
				for (tex = 0; tex < 8; tex++)
				{
					m_hd_textures[tex] = null;
				}

				// decode tilemaps
				if (!SaveMgr.isRetroMode())
				{
					tex = 0;

					m_hd_textures[tex] = new Texture2D("/Application/" + m_map_path + "/static" + m_tiles_suffix, false);
					tex++;

					m_hd_textures[tex] = new Texture2D("/Application/" + m_map_path + "/animated" + m_tiles_suffix, false);
					tex++;
				}
				else
				{
					int n = 0;

					m_hd_textures[n] = new Texture2D("/Application/" + m_map_path + "/static.png", false);
					if (m_hd_textures[n] != null)
						m_hd_textures[n].SetFilter(TextureFilterMode.Nearest);	// for SD only, disable bi-linear filter
					n++;

					m_hd_textures[n] = new Texture2D("/Application/" + m_map_path + "/animated.png", false);
					if (m_hd_textures[n] != null)
						m_hd_textures[n].SetFilter(TextureFilterMode.Nearest);	// for SD only, disable bi-linear filter
					n++;
				}

				// another extension appender
				string app = ".png";
				if (!SaveMgr.isRetroMode())
				{
					if (m_hires_assets)
					{
						app = "_hd.png";
					}
					else
					{
						app = "_sd.png";
					}
				}

				// state exact names of assets
				if (m_level_desc.m_main_alien_type != null)
					main_alien_file_name = "/Application/characters/" + m_level_desc.m_main_alien_type + app;

				if (m_level_desc.m_boss_alien_type != null)
				{
					// always use standard rez boss in enhanced mode
					if (!SaveMgr.isRetroMode())
					{
						boss_alien_file_name = "/Application/characters/" + m_level_desc.m_boss_alien_type + "_sd.png";
					}
					else
					{
						boss_alien_file_name = "/Application/characters/" + m_level_desc.m_boss_alien_type + app;
					}
				}

				weapon_file_name = "/Application/characters/weapons" + app;

				if (main_alien_file_name != null)
					m_main_alien_txtr = new Texture2D(main_alien_file_name, false);

				if (boss_alien_file_name != null)
					m_boss_alien_txtr = new Texture2D(boss_alien_file_name, false);

				if (weapon_file_name != null)
					m_weapon_effects_txtr = new Texture2D(weapon_file_name, false);

				if (SaveMgr.isRetroMode())
				{
					if (m_main_alien_txtr != null)
						m_main_alien_txtr.SetFilter(TextureFilterMode.Nearest);		// for SD only, disable bi-linear filter

					if (m_boss_alien_txtr != null)
						m_boss_alien_txtr.SetFilter(TextureFilterMode.Nearest);		// for SD only, disable bi-linear filter

					if (m_weapon_effects_txtr != null)
						m_weapon_effects_txtr.SetFilter(TextureFilterMode.Nearest);	// for SD only, disable bi-linear filter
				}

				// now load animations
				AnimManager.clear();
				// fixFrames runs only once both the animations and the new tilemap exist.
				AnimManager.loadAnims(m_map_path, m_animfile_name);

				m_tilemap = new TileMap(m_map_path, m_map_name);

				AnimManager.fixFrames(m_tilemap,"animated");

				// Paired with Countdown.close in destroyWorld.
				Countdown.initialise();

				m_map_changed = false;
			}

			// create new graphics buffers etc using supplied data
			m_world_info.createWorld(m_hd_textures);

			m_hand_map = new HandMap(m_tilemap);
		}

		public static void leaveWorld()
		{
			// Needs a prior createWorld, since m_world_info is null before then.
			m_world_info.cleanWorld();
		}

		public static bool isHires()
		{
			return m_hires_assets;
		}

		public static bool isOnline()
		{
			return true;
		}

		/// <summary>
		/// Hires assets keep the plain name; otherwise _lo is added, so /Application/ui/numbers
		/// becomes /Application/ui/numbers_lo.png.
		/// </summary>
		public static string pngName(string fname)
		{
			if (m_hires_assets)
				return fname + ".png";
			return fname + "_lo.png";
		}

		public static string jpgName(string fname)
		{
			if (m_hires_assets)
				return fname + ".jpg";
			return fname + "_lo.jpg";
		}

		public static void playUIMusic(float frametime)
		{
			if (SaveMgr.isMusic())
			{
				// Starts a track only when ismusicplaying reports -1; with music switched off, any
				// playing track is stopped.
				if (CSound.ismusicplaying() == -1)
				{
					if (SaveMgr.isRetroMode())
						CSound.playmusic((int)Music.STARTUP);
					else
						CSound.playmusic((int)Music.CREDITS);
				}
			}
			else
				if (CSound.ismusicplaying() != -1)
					CSound.stopmusic();
		}

		public static void init()
		{            
			// create view
			ViewManager.initialise();

			// asset chosen by size of output device
			int output_xs = ViewManager.getScreenWidth();
			int output_ys = ViewManager.getScreenHeight();

			// Screens at least 1280 pixels wide select hires assets, which affects pngName,
			// jpgName and the font suffix below.
			if (output_xs >= 1280)
			{
				m_hires_assets = true;
			}

			int option = ViewManager.initialiseGameScreen();

			switch (option)
			{
				default:
					m_tiles_suffix = "_16.jpg";
					break;

				case 1:
					m_tiles_suffix = "_32.jpg";
					break;

				case 2:
					m_tiles_suffix = "_48.jpg";
					break;
			}

			CSound.initialise();

			// language translation file name
			string locale = SystemParameters.Language;
			TranslationMgr.Language language = TranslationMgr.Language.LANGUAGE_ENGLISH;
			{
				// Only these four exact locale strings change the language; any other value stays
				// English.
				if (locale == "fr-FR")
					language = TranslationMgr.Language.LANGUAGE_FRENCH;
				if (locale == "it-IT")
					language = TranslationMgr.Language.LANGUAGE_ITALIAN;
				if (locale == "de-DE")
					language = TranslationMgr.Language.LANGUAGE_GERMAN;
				if (locale == "es-ES")
					language = TranslationMgr.Language.LANGUAGE_SPANISH;
			}

			TranslationMgr.initialise(language);

			Achievements.initialise();
			
			m_shop_mgr = new ShopMgr();
			GameInfo.initialise();

			// This classic config is provisional; once SaveMgr has restored settings, it is
			// replaced according to retro mode.
			m_config = GameInfo.getConfig("classic", "", "");

			// load fonts etc
			string suffix = null;
			
			if (m_hires_assets)
			{
				suffix = ".png";
			}
			else
			{
				suffix = "_lo.png";
			}

			m_font = new Font(Font.a750_97_fnt, suffix);

			m_ui_bg = new Texture2D("/Application/ui/ui_bg.jpg", false);
			
			m_number_effect_txtr = new Texture2D(pngName("/Application/ui/numbers"), false);
			m_weapons_txtr = new Texture2D(pngName("/Application/ui/weapons_all"), false);
			m_borders_txtr = new Texture2D("/Application/ui/borders.png", false);
			m_all_icons_txtr = new Texture2D(pngName("/Application/ui/all_icons"), false);
			m_icons_txtr = new Texture2D(pngName("/Application/ui/icons"), false);
			m_button_edges_txtr = new Texture2D(pngName("/Application/ui/button_edges"), false);
			
			m_interlace_txtr = new Texture2D("/Application/ui/interlace.png", false);

			// interface
			Hud.init();
			initBackground();
			initNumbersEffect();
			initStarfield();

			// create sections
			m_section_legal = new SectionLegal();
			m_section_main_menu = new SectionNewMainMenu();
			m_section_level_select = new SectionLevelSelect();
			m_section_new_level_select = new SectionNewLevelSelect();
			m_section_loading_screen = new SectionLoadingScreen();
			m_section_in_game = new SectionInGame();
			m_section_new_shop = new SectionNewShop();

			// restore games stuff
			SaveMgr.initialise();
			SaveMgr.restoreAchievements();
            TutorialMgr.initialise();

			if (SaveMgr.isRetroMode())
				m_config = GameInfo.getConfig("classic", "", "");
			else
				m_config = GameInfo.getConfig("enhanced", "", "");

			CSound.setMusicEnabled(SaveMgr.isMusic());
			CSound.setSoundEnabled(SaveMgr.isSFX());

			// entities

			Player.initialise();
			SaveMgr.restoreInventory(Player.m_inventories[0]);

			Alien.initialise();
			Pickup.initialise();
			Projectile.initialise();

			// start with state
			setNextSection(m_section_legal);

			// start with fade out
			m_fade_val = 1.0f;
			m_actual_fade_val = 1.0f;
			m_fade_target = 0.0f;
		}

		public static void close()
		{
			Alien.close();
			Player.close();

			// some states have their own state
			if (m_shop_mgr != null)
			{
				m_shop_mgr = null;
			}
		}
		
		/// <summary>
		/// Always returns false. The pending section switch, the clocks and the background effects
		/// see the raw frame time. Achievements, sound, shop, fade and the current section get at
		/// most 0.1 s. m_shop_mgr must exist, so init has to run first.
		/// </summary>
		public static bool process(float _frametime)
		{
			m_game_clock += _frametime;
			m_level_clock += _frametime;

			if (m_req_process_background_effect)
			{
				processStarfield(_frametime);
				processBackground(_frametime);
				processNumbersEffect(_frametime);

				m_req_process_background_effect = false;
			}

			// handle state change request that is outstanding
			if (m_next_section != null)
			{
				if (m_current_section != null)
				{
					m_current_section.leave();
				}

				m_next_section.enter(m_next_entercode);
				m_current_section = m_next_section;

				m_next_section = null;
			}

			// clamp delta time
			if (_frametime > 0.1f)
				_frametime = 0.1f;

			// new achievement process whether we like it or not for now
			Achievements.process(_frametime);

			// games overhead audio update
			CSound.update(_frametime);

			// new shop
			m_shop_mgr.process();

			// roll the fade out or in
			processFade(_frametime);

			// main job for these sections is to do all ui and maintain game clock

			if (m_current_section != null)
			{
				m_current_section.process(_frametime);
			}

			return false;
		}

		public static void setNextSection(UISection new_section, int entercode = 0)
		{
			m_next_section = new_section;
			m_next_entercode = entercode;
		}

		/// <summary>
		/// Moves m_fade_val toward the target at m_fade_rate per second without overshooting. With
		/// rate 2 and a 0.1 s frame, a fade from 0 toward 1 reaches 0.2.
		/// </summary>
		public static void processFade(float _frametime)
		{
			if (m_fade_target > m_fade_val)
			{
				m_fade_val = m_fade_val + (m_fade_rate * _frametime);

				if (m_fade_val > m_fade_target)
				{
					m_fade_val = m_fade_target;
				}
			}
			else if (m_fade_target < m_fade_val)
			{
				m_fade_val = m_fade_val - (m_fade_rate * _frametime);

				if (m_fade_val < m_fade_target)
				{
					m_fade_val = m_fade_target;
				}
			}
		}

		public static void setFadeTime(float fade_time)
		{
			// A fade_time of 0 gives an infinite rate, so with a positive frame time the next
			// processFade snaps straight to the target.
			m_fade_rate = 1.0f / fade_time;
		}

		public static void setFade(float target)
		{
			m_fade_target = target;
		}

		public static float getFade()
		{
			return m_actual_fade_val;
		}

		public static float getFadeTarget()
		{
			return m_fade_target;
		}

		public static void play(SFX num)
		{
			CSound.play(num);
		}

		public static void render()
		{
			// SetFader gets 1 minus the value recorded at the previous render, and
			// m_actual_fade_val catches up afterwards. Achievements are drawn over the section
			// only while a section is current.
			Sprites.SetFader(1.0f - getFade());

			if (m_current_section != null)
			{
				m_current_section.render();
				Achievements.render();
			}

			m_actual_fade_val = m_fade_val;
		}

		//
		// Shop stuff
		//
		public static ShopMgr m_shop_mgr = null;
	}
}
