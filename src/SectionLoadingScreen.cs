/*
 * Runs the screen shown between game sections, which picks one of several modes from the number
 * passed to enter and then plays that mode out. enter decodes that number, loads the background
 * and any story or briefing text, and resets the shared static state. process moves that state
 * forward each frame: the story scroll, the lift position, the typed-character counter or the
 * death timer. render draws the background and the text for the current mode. render writes
 * m_scroll_finished and process reads it on the next frame, and once m_leaving is set process
 * waits for the fade to finish before choosing the next section.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Game = AlienBreed.Game;

namespace AlienBreed
{
	public class SectionLoadingScreen : Game.UISection
	{
		/// <summary>
		/// Used both as the glyph size and as the line stride when printing.
		/// </summary>
		private const int LoadingScreenFontSize = 64;

		private static Game.UISection m_next_section = null;
		private static string m_ab_end_text = null;
		private static string m_story_text = null;
		private static string m_briefing_text = null;
		/// <summary>
		/// Y of the deck-lift soldier sprite in virtual-screen units; it starts at -1152 and rises
		/// until it reaches 3072.
		/// </summary>
		private static float m_ypos;
		private static float m_credit_timer = 0;
		private static float m_screen_timer = 0;
		/// <summary>
		/// When zero or more, holds the world id in bits 8-15 and the level id in bits 0-7; when
		/// negative, holds a Game.LoadingScreenMagic value.
		/// </summary>
		private static int m_entercode;
		private static int m_briefing_length;
		private static int m_num_lines;
		/// <summary>
		/// Typed-text counter in sixteenths of a character: &gt;&gt;4 gives the characters shown,
		/// and &gt;&gt;6 changes once every four characters to trigger a blip.
		/// </summary>
		private static int m_draw_limit;
		/// <summary>
		/// Y of the scrolling story text; starts at 3072 and decreases while the story scrolls.
		/// </summary>
		private static float m_text_top;
		/// <summary>
		/// Set by render from print2BreakClip's result and read by process to end the scroll.
		/// </summary>
		private static bool m_scroll_finished;
		private static bool m_leaving;
		
		public enum LoadMode
		{
			Mode_None,
			Mode_Prologue,
			Mode_LandingBay,
			Mode_DeckLift,
			Mode_Epilogue,
			Mode_Dead,
			Mode_Leaving,
			Mode_Cnt
		}
		private static LoadMode m_mode;

		/// <summary>
		/// Full-screen background: a single texture in retro mode, otherwise four tiles loaded from
		/// the _1 to _4 files.
		/// </summary>
		public class BGImage
		{
			private Texture2D[] m_textures = new Texture2D[4];
			private bool        m_hires;
			private bool        m_noaspect;

			public BGImage(string name, bool noaspect = false)
			{
				if (SaveMgr.isRetroMode())
				{
					m_textures[0] = new Texture2D("/Application/images/" + name + ".jpg", false);
					m_textures[0].SetFilter(TextureFilterMode.Nearest);
				}
				else
				{
					m_textures[0] = new Texture2D("/Application/images/" + name + "_1.jpg", false);
					m_textures[1] = new Texture2D("/Application/images/" + name + "_2.jpg", false);
					m_textures[2] = new Texture2D("/Application/images/" + name + "_3.jpg", false);
					m_textures[3] = new Texture2D("/Application/images/" + name + "_4.jpg", false);
					m_hires = true;
				}
				m_noaspect = noaspect;
			}

			/// <summary>
			/// Always loads the four-tile set whatever the retro setting; the int parameter only
			/// selects this overload.
			/// </summary>
			public BGImage(int dummy, string name, bool noaspect = false)
			{
				m_textures[0] = new Texture2D("/Application/images/" + name + "_1.jpg", false);
				m_textures[1] = new Texture2D("/Application/images/" + name + "_2.jpg", false);
				m_textures[2] = new Texture2D("/Application/images/" + name + "_3.jpg", false);
				m_textures[3] = new Texture2D("/Application/images/" + name + "_4.jpg", false);
				m_hires = true;
				m_noaspect = noaspect;
			}

			~BGImage()
			{
				release();
			}

			public void release()
			{
				// Counts down from 3 to 0; nulling each slot lets release run again, for example
				// from the finalizer after leave, without disposing twice.
				for (int i = 4; i-- > 0;)
				{
					if (m_textures[i] != null)
					{
						m_textures[i].Dispose();
						m_textures[i] = null;
					}
				}
			}

			public void render(int x, int y, int w, int h)
			{
				// Grows the target to a 4:3 box that covers it and centres the overflow. For
				// example, w=960 and h=544 give ideal_width 725, which is less than w, so h
				// becomes 720 and y moves up by 88.
				if (!m_noaspect)
				{
					int ideal_width = h * 4/3;
					int ideal_height = w * 3/4;
					if (ideal_width > w)
					{
						x -= (ideal_width - w)/2;
						w = ideal_width;
					}
					else if (ideal_width < w)
					{
						y -= (ideal_height - h)/2;
						h = ideal_height;
					}
				}
				int w2 = w / 2;
				// The top tiles take two thirds of the height and the bottom tiles the remaining
				// third (h2/2); with h=720 that is 480 and 240.
				int h2 = h * 2 / 3;
				ViewManager.beginRenderRaw();
				if (!m_hires)
				{
					Sprites.AddSprite(m_textures[0], x       , y     , w , h , 0, 0, 1, 1);
				}
				else
				{
					Sprites.AddSprite(m_textures[0], x       , y     , w2, h2, 0, 0, 1, 1);
					Sprites.AddSprite(m_textures[1], x + w2  , y     , w2, h2, 0, 0, 1, 1);
					Sprites.AddSprite(m_textures[2], x       , y +h2 , w2, h2/2, 0, 0, 1, 1);
					Sprites.AddSprite(m_textures[3], x + w2  , y +h2 , w2, h2/2, 0, 0, 1, 1);
				}
				ViewManager.beginRender();
			}
		}
		private static BGImage              m_image = null;
		private static Texture2D            m_soldier = null;

		public SectionLoadingScreen() : base("loading_screen")
		{
		}

		public override void enter(int entercode)
		{
			// Discards any pending click so the press that opened this screen does not skip it.
			Controller.getClicked(); // clear button stuff.

			m_entercode = entercode;
			m_credit_timer = 0;
			ViewManager.initialiseVirtualScreen(-1, 3072);
			ViewManager.setTopLeft(0, 0, false);
			m_next_section = null;
			iRect clip_region = new iRect();
			ViewManager.getClippingRegion(clip_region);
			Game.setFade(0);

			m_story_text = null;
			m_briefing_text = null;
			if (entercode >= 0)
			{
				// Load Level. Work out which level we're loading, and get any briefing text for it.
				int world_id = (entercode >> 8) & 0xff;
				int level_id = (entercode     ) & 0xff;
				GameInfo.LEVEL_DESC level_desc = GameInfo.getLevelInfo(world_id, level_id + 1);	// +1 for briefing text of current level.
				if (level_desc != null)
				{
					m_briefing_text = level_desc.m_briefing;
				}

				// If the level we're loading is the first level of world, we show the prologue screen instead.
				if (level_id == 0)
				{
					m_mode = LoadMode.Mode_Prologue;
				}
				else
				{
					m_mode = LoadMode.Mode_DeckLift;
				}
			}
			else
			{
				// If the negative code is neither magic value, m_mode keeps the value from the
				// previous entry.
				if (m_entercode == (int)Game.LoadingScreenMagic.ReturnToMainMenu)
				{
					m_mode = LoadMode.Mode_Epilogue;
				}
				else if (m_entercode == (int)Game.LoadingScreenMagic.ReturnToSavePoint)
				{
					m_mode = LoadMode.Mode_Dead;
				}
			}

			m_image = null;
			m_soldier = null;
			// The default case covers LandingBay and any other mode that is left over.
			switch (m_mode)
			{
				case LoadMode.Mode_Prologue:
				{
					GameInfo.GAME_DESC game_desc = GameInfo.getGameInfo(Game.getWorldID());
					m_story_text = game_desc.m_start_text;
					m_image = new BGImage("space_station");
					Game.setFadeTime(1);
					break;
				}
				case LoadMode.Mode_DeckLift:
				{
					m_image = new BGImage("deck_lift", true);
					if (SaveMgr.isRetroMode())
					{
						m_soldier = new Texture2D("/Application/images/decklift_soldier_classic.png", false);
					}
					else
					{
						m_soldier = new Texture2D("/Application/images/decklift_soldier.png", false);
					}
					Game.setFadeTime(0.25f);
					break;
				}
				case LoadMode.Mode_Epilogue:
				{
					GameInfo.GAME_DESC game_desc = GameInfo.getGameInfo(Game.getWorldID());
					m_story_text = game_desc.m_end_text;
					m_image = new BGImage("end_game");
					Game.setFadeTime(1);
					break;
				}
				case LoadMode.Mode_Dead:
				{
					m_image = new BGImage("death");
					Game.setFadeTime(1);
					// The death screen stays for 5 seconds after its fade-in starts, then goes
					// back to level select.
					m_screen_timer = 5f;
					Game.play(SFX.SFX_GAME_OVER);
					break;
				}
				default:
				{
					m_image = new BGImage("landing_bay");
					Game.setFadeTime(0.25f);
					break;
				}
			}

			// Beginning of new section.
			m_num_lines = 1;
			m_briefing_length = 0;
			if (m_briefing_text != null)
			{
				m_briefing_length = m_briefing_text.Length;
				for (int i=0; i<m_briefing_length; i++)
				{
					if (m_briefing_text[i] == '\r')
					{
						m_num_lines++;
					}
				}
			}

			// Recomputes the line count by wrapping at the same width render uses; this replaces
			// the carriage-return count above.
			if (m_briefing_text != null)
			{
				int x_left = clip_region.right * 104/320;
				int width = clip_region.right - clip_region.left;
				m_num_lines = Game.m_font.getHeight2Break(LoadingScreenFontSize, (width - x_left - LoadingScreenFontSize), m_briefing_text);
			}
			m_scroll_finished = false;
			// The story text starts at the bottom of the 3072-unit virtual screen.
			m_text_top = 3072;
			m_ypos = -1152; // initial deck lift ypos
			m_draw_limit = 0;
			m_leaving = false;
		}
		
		public override void leave()
		{
			// Frees the textures loaded by enter; m_image is released again if the prologue
			// swapped it.
			base.leave();
			if (m_soldier != null)
			{
				m_soldier.Dispose();
				m_soldier = null;
			}
			if (m_image != null)
			{
				m_image.release();
				m_image = null;
			}
		}

		public override void process(float frametime)
		{
			// Once the fade-out completes, moves on: Dead goes to level select for the current
			// world, Epilogue goes to the main menu, and every other mode enters the game with the
			// packed level code.
			if (m_leaving)
			{
				if (Game.getFade() >= 1)
				{
					if (m_mode == LoadMode.Mode_Dead)
					{
						Game.setNextSection(Game.m_section_new_level_select, Game.getWorldID());
					}
					else if (m_mode == LoadMode.Mode_Epilogue)
					{
						Game.setNextSection(Game.m_section_main_menu, 0);
					}
					else
					{
						Game.setNextSection(Game.m_section_in_game, m_entercode);
					}
    			}
				return;
			}
			bool clicked = Controller.getClicked();
			
			// Any debounced button in this mask counts as a click.
			uint allbuttons = 0xff0;
			if(((uint)Controller.getDebouncedButtons() & allbuttons) != 0)
			{
				clicked = true;
			}
			
    		if (clicked)
    		{
				Game.setFade(1);
				// Prologue does not set m_leaving, so the completed fade is handled by its own
				// branch, which switches to the landing bay instead of leaving.
				if (m_mode != LoadMode.Mode_Prologue)
				{
    				m_leaving = true;
				}
    			return;
    		}

			m_credit_timer += frametime;
			// frametime is summed in seconds, so after 120 seconds on the AB story world this adds
			// achievement progress on every frame.
			if (m_credit_timer > 30*4 && Game.getWorldID()==(int)GameInfo.storyID.StoryLevel_AB)
			{
				Achievements.accrueProgress(Achievements.AchId.NeverGetItBack, 1);
			}

			switch (m_mode)
			{
				case LoadMode.Mode_Prologue:
				{
					// While fading in, scrolls the story up 128 units per second until render
					// reports it finished, then fades out. At full fade it swaps to the
					// landing-bay image and fades back in.
					if (Game.getFadeTarget() == 0)
					{
						CSound.playloop(SFX.SFX_AMB_FINAL, 1, 1);
						m_text_top -= frametime * 32 * 4;
						if (m_scroll_finished)
						{
							Game.setFade(1);
						}
					}
					else
					{
						if (Game.getFade() == 1)
						{
							m_mode = LoadMode.Mode_LandingBay;
							if (m_image != null)
							{
								m_image.release();
								m_image = null;
							}
							m_image = new BGImage("landing_bay");
							Game.setFade(0);
						}
					}
					break;
				}

				default:
				{
					if (m_briefing_text != null)
					{
						if ((m_draw_limit>>4) < m_briefing_length)
						{
							int old_draw_limit = m_draw_limit;
							// Adds 1024 per second, and at least 1 per frame, so text types at 64
							// characters per second. At frametime 1/60 that is 17 per frame.
							float char_delay = 256*frametime * 4;
							if (char_delay < 1) char_delay = 1;
							
							m_draw_limit += (int)char_delay;
							if ((old_draw_limit>>6) != (m_draw_limit>>6))
							{
								Game.play(SFX.SFX_BLIP);
							}
						}
					}
					break;
				}

				case LoadMode.Mode_DeckLift:
				{
					// The lift moves 1152 units per second, taking about 3.7 seconds to go from
					// -1152 to 3072. The briefing starts typing only after that.
					if (m_ypos < 3072)
					{
						m_ypos += frametime * 96 * 3 * 4;
						CSound.playloop(SFX.SFX_DECKLIFT_LOOP, 0.1f, 1);
						if (m_ypos >= 3072)
						{
							Game.play(SFX.SFX_DECKLIFT_END);
						}
					}
					else
					{
						if (m_briefing_text != null)
						{
							if ((m_draw_limit>>4) < m_briefing_length)
							{
								int old_draw_limit = m_draw_limit;
								float char_delay = 256*frametime * 4;
								if (char_delay < 1) char_delay = 1;
								
								m_draw_limit += (int)char_delay;
								if ((old_draw_limit>>6) != (m_draw_limit>>6))
								{
									Game.play(SFX.SFX_BLIP);
								}
							}
						}
					}
					break;
				}
				
				case LoadMode.Mode_Epilogue:
				{
					if (Game.getFadeTarget() == 0)
					{
						CSound.playloop(SFX.SFX_AMB_FINAL, 1, 1);
						m_text_top -= frametime * 32 * 4;
						if (m_scroll_finished)
						{
							Game.setFade(1);
							m_leaving = true;
						}
					}
					break;
				}
				
				case LoadMode.Mode_Dead:
				{
					if (Game.getFadeTarget() == 0)
					{
						// Counts down only once the fade target is back to 0, so the fade-out is
						// not cut short.
						m_screen_timer -= frametime;
						if (m_screen_timer <= 0f)
						{
							Game.setFade(1);
							m_leaving = true;
						}
					}
					break;
				}
			}
		}
		
		public override void render()
		{
			Sprites.SetColorF(0xffffffff);
			ViewManager.setTopLeft(0, 0, false);
			ViewManager.beginRender();

			bool retro_mode_graphics = SaveMgr.isRetroMode();
			iRect clip_region = new iRect();
			ViewManager.getClippingRegion(clip_region);
			
			// The layout is scaled from a 320x256 design: text starts 104/320 across and 40/256
			// down.
			int text_x_left = clip_region.right * 104/320;
			int text_y_top = clip_region.bottom * 40/256;
			
			int width = clip_region.right - clip_region.left;
			int height = clip_region.bottom - clip_region.top;

			if (m_image != null)
			{
				m_image.render(0, 0, ViewManager.getScreenWidth(), ViewManager.getScreenHeight());
			}

			Sprites.SetAlphaMode(true);

			// Works on a copy, so changing alignment here does not alter the shared game font.
			Font font = new Font(Game.m_font);
			const int LoadingScreenFontStride = LoadingScreenFontSize;
			// The font's own line height is used to centre the text block vertically, while lines
			// are printed with a 64-unit stride.
			int og_font_stride = font.getHeight2(LoadingScreenFontSize);
			
			switch (m_mode)
			{
				case LoadMode.Mode_Prologue:
				case LoadMode.Mode_Epilogue:
				{
					if (m_story_text != null)
					{
						text_y_top = (int)m_text_top;
						text_x_left = width / 2;
						font.m_halign = Font.HAlign.HAlign_Centre;
						font.m_valign = Font.VAlign.VAlign_Top;
						// Clips between y 0 and the bottom of the screen; the result tells process
						// when the scroll has run past its end.
						m_scroll_finished = font.print2BreakClip(text_x_left, text_y_top, LoadingScreenFontSize, LoadingScreenFontStride, width - LoadingScreenFontSize, m_story_text, 0, clip_region.bottom);
					}
					break;
				}

				case LoadMode.Mode_LandingBay:
				{
					if (m_briefing_text != null)
					{
						if (m_draw_limit != 0)
						{
							font.m_halign = Font.HAlign.HAlign_Left;
							font.m_valign = Font.VAlign.VAlign_Top;

							// Centres the wrapped block; for example, height 1000, 5 lines and
							// stride 64 give a top of 340.
							text_y_top = (height - m_num_lines * og_font_stride)>>1;

							font.print2Break(text_x_left, text_y_top, LoadingScreenFontSize, LoadingScreenFontStride, width - text_x_left - LoadingScreenFontSize, m_briefing_text, m_draw_limit>>4);
						}
					}
					break;
				}
				
				case LoadMode.Mode_DeckLift:
				{
					Sprites.SetAlphaMode(true);
					if (retro_mode_graphics)
					{
						Sprites.AddSprite(
							m_soldier,
							clip_region.right * 165/2048,
							(int)m_ypos,
							clip_region.right * 412/2048,
							clip_region.right * 719/2048,
							0,0, 1,1);
					}
					else
					{
						// The hi-res soldier fills only 412x719 of a 512x1024 texture, so its UVs
						// are scaled to that area; the retro image uses the full texture.
						Sprites.AddSprite(
							m_soldier,
							clip_region.right * 165/2048,
							(int)m_ypos,
							clip_region.right * 412/2048,
							clip_region.right * 719/2048,
							0, 0, 412f/512f, 719f/1024f);
					}

					// m_draw_limit stays 0 until the lift arrives, so no briefing text is drawn
					// while it is moving.
					if (m_draw_limit != 0)
					{
						font.m_halign = Font.HAlign.HAlign_Left;
						font.m_valign = Font.VAlign.VAlign_Top;

						text_y_top = (height - m_num_lines * og_font_stride)>>1;
						font.print2Break(text_x_left, text_y_top, LoadingScreenFontSize, LoadingScreenFontStride, width - text_x_left - LoadingScreenFontSize, m_briefing_text, m_draw_limit>>4);
					}
					break;
				}

				case LoadMode.Mode_Dead:
				{
					break;
				}
			}
			// Resets the tint so later drawing is not affected.
			Sprites.SetColorF(0xffffffff);
		}
	}
}
