/*
 * Builds and drives an end-of-level results screen that counts the player's score up from zero and
 * then waits for input to leave the level. buildResultsUI creates the one ResultsWidget and stores
 * it in a static field, so it must run before begin. begin resets the widget and copies kill
 * counts, score values and bonuses from the first player's inventory. Each process call advances a
 * timer while totalizing, then switches to waiting for a button or click that starts the ending
 * fade. render draws each result line once its step is reached, plus the running total and, when
 * finished, the next prompt.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace AlienBreed
{
	public class ResultsUI
	{
		/// <summary>
		/// Packed colour given to Sprites.SetColorF for highlighted values and the level subtitle;
		/// white is used for labels.
		/// </summary>
		private const uint ABTextColour = 0x91f9a6ff;
		private const int TextHigh = 56;

		/// <summary>
		/// Puts SectionInGame into ending mode and starts a fade at 1.0. process calls it with
		/// null, and the argument is never read.
		/// </summary>
		private static bool onContinuePressed(WidgetBase b)
		{
			SectionInGame.m_game_mode = SectionInGame.Mode.ModeEnding;
			Game.setFade(1.0f);
			return true;
		}

		/// <summary>
		/// Callback for the on-screen continue button; it only returns true. Continuing is driven
		/// by process polling buttons and clicks in Finished mode.
		/// </summary>
		private static bool fakeContinue(WidgetBase b)
		{
			return true;
		}

		/// <summary>
		/// Forwards to the widget created by buildResultsUI; m_results_root stays null until that
		/// has run.
		/// </summary>
		public static void begin()
		{
			m_results_root.begin();
		}

		// Results widget
		public class ResultsWidget : WidgetBase
		{
			// Modes...
			public enum Mode{
				/// <summary>
				/// Idle until begin is called, Totalizing while the score counts up, Finished while
				/// waiting for input to continue.
				/// </summary>
				Mode_Idle,
				Mode_Totalizing,
				Mode_Finished,
				Mode_Cnt
			};

			// Constructor
			public ResultsWidget(int x,int y,int w,int h)
			{
				m_action_filter = 0;
				m_x = x;
				m_y = y;
				m_w = w;
				m_h = h;

				m_mode = Mode.Mode_Idle;
				m_timer = 0;
				m_seq_cnt = 0;
				m_score = 0;
				m_fscore = 0;
				m_inc = 0;
				// Number of sequence steps; retro mode adds a seventh result row for the classic
				// bonus.
				m_max_cnt = (SaveMgr.isRetroMode()) ? 8:7; 

				// A 256-pixel square button with a 64-pixel margin from the right and bottom
				// edges; it stays hidden until Finished.
				m_continue_btn = new ButtonWidget(Game.m_icons_txtr,w-256-64,h-256-64,256,256,new iRect(1,1,1,1,4,4),fakeContinue,null);
				addChildLast(m_continue_btn);
				m_continue_btn.m_visible = false;
			}

			// Start processing
			public void begin(){
				m_rank = -1;
				m_best_score = -1;
				m_mode = Mode.Mode_Totalizing;
				m_continue_btn.m_visible = false;
				// Starting at m_max_cnt-1 means every result row is already unlocked, so the first
				// timer expiry raises the count to m_max_cnt and ends totalizing.
				m_seq_cnt = m_max_cnt-1;
				m_timer = 0;
				m_score = 0;
				m_fscore = 0;
				m_inc = 0;

				m_base_score = Player.m_inventories[0].getScore();
				m_normal_kills = Player.m_inventories[0].getNormalKills();
				m_small_kills = Player.m_inventories[0].getSmallKills();
				m_boss_kills = Player.m_inventories[0].getBossKills();
				m_total_kills = m_normal_kills+m_small_kills+m_boss_kills;
				m_normal_kills_score = m_normal_kills*Game.getConfig().m_points_per_alien;
				m_small_kills_score = m_small_kills*Game.getConfig().m_points_per_small_alien;
				m_boss_kills_score = m_boss_kills*Game.getConfig().m_points_per_boss;

				m_accuracy = 0;
				// Integer percentage, guarded against zero shots; for example, 45 hits from 60
				// shots gives 75.
				if (Player.m_inventories[0].getShotsFired()>0) m_accuracy = 100*Player.m_inventories[0].getAliensHit()/Player.m_inventories[0].getShotsFired();;
				// The multiplication runs before the truncating division. For example, a config
				// bonus of 10, 50 kills and 75% accuracy give 10*50*75/100 = 375.
				m_bonus = Game.getConfig().m_bonus*m_total_kills*m_accuracy/100;
				m_classic_bonus = (SaveMgr.isRetroMode()) ? Game.getConfig().m_classic_bonus:0;

				if (SaveMgr.isMusic()) CSound.playmusic((int)Music.END);

				// Localized labels are cached in static fields the first time begin runs. The
				// level line is rebuilt on every begin because it includes the current deck ID and
				// level title.
				if (m_str_level_complete==null) {
					m_str_level_complete = TranslationMgr.get("res_level_complete");
					m_str_final_score = TranslationMgr.get("res_final_score");
					m_str_score = TranslationMgr.get("res_score");
					m_str_next = TranslationMgr.get("res_next");
				}
				string raw = AppMain.StringFix(TranslationMgr.get("res_level_d_s"));
				m_str_level_d_s = string.Format(raw,Game.getDeckID(),Game.getLevelDesc().m_title);
			}

			// Processing
			public override void process(float frametime){
				float timer_lmt = 3.0f;
				switch(m_mode)
				{
				case Mode.Mode_Totalizing:
					// The click result is thrown away here, so a click does not shorten the count.
					Controller.getClicked();

					{
						CSound.playloop(SFX.SFX_TICK,0.25f,1.0f);
						m_timer += frametime;
						// m_timer is not reset when the step count rises, so it keeps growing
						// while Totalizing. Once past the limit, the score stays clamped at the
						// target.
						if (m_timer > timer_lmt){
							m_seq_cnt++;
							if (m_seq_cnt >= m_max_cnt){
								// m_score here is the value set at the end of the previous call,
								// not the target recomputed below.
								if (m_score == 0) Achievements.accrueProgress(Achievements.AchId.NotVeryGoodAtThis,1);
								if (m_score > 100000) Achievements.accrueProgress(Achievements.AchId.Impact,1);
								if (SaveMgr.getGameTotalScore() >= 1000000) Achievements.accrueProgress(Achievements.AchId.HiScore,1);

								Game.play(SFX.SFX_CLIP);
								m_mode = Mode.Mode_Finished;
								m_continue_btn.m_visible = true;
							}
						}
					} break;

				case Mode.Mode_Finished:
					// Any debounced button inside this mask, or a click, continues.
					uint control_buttons = 0xff0;
					if (((uint)Controller.getDebouncedButtons() & control_buttons)!=0){
						onContinuePressed(null);
					}else if (Controller.getClicked()){
						onContinuePressed(null);
					}
					break;

				case Mode.Mode_Idle:
					break;
				}

				// Update current score
				m_target_score = 0;
				// The target is rebuilt every frame from the steps reached. In Idle, m_seq_cnt is
				// 0, so the target is 0.
				if (m_seq_cnt >= 1) m_target_score += m_normal_kills_score;
				if (m_seq_cnt >= 2) m_target_score += m_small_kills_score;
				if (m_seq_cnt >= 3) m_target_score += m_boss_kills_score;
				if (m_seq_cnt >= 6) m_target_score += m_bonus;
				// Retro mode adds the classic bonus at its last step, which is 7 when m_max_cnt is
				// 8.
				if (SaveMgr.isRetroMode()) if (m_seq_cnt >= m_max_cnt-1) m_target_score += m_classic_bonus;

				// Linear ramp over timer_lmt seconds: a target of 1200 at 1.5 s gives 600. The
				// clamp on the next line holds it at the target after 3 s.
				m_fscore = m_target_score*m_timer/timer_lmt;
				if (m_target_score<m_fscore) m_fscore = m_target_score;
				m_score = (int)m_fscore;
				// Static copy of the displayed score, rewritten every frame.
				m_global_final_score = m_score;
			}

			// Rendering
			public override void render(iRect clip)
			{
				// centre of screen
				int x = (m_screen_rect.right + m_screen_rect.left)/2;

				// Text sizes
				int big_txt=80;
				int small_txt=60;

				// Grey background
				Game.drawInterlaceEffect();
				Sprites.SetAlphaMode(true);
				Sprites.SetColorF(0x00000080);
				// Covers the whole screen rect with translucent black (no texture) on top of the
				// interlace effect.
				Sprites.AddSprite(null,m_screen_rect.left,m_screen_rect.top,m_screen_rect.right-m_screen_rect.left,m_screen_rect.bottom-m_screen_rect.top,0.5f,0.5f,0,0);

				Font center_font = new Font(Game.m_font);

				// Totalizing results
				int yy;

				Sprites.SetColorF(0xffffffff);
				center_font.m_halign = Font.HAlign.HAlign_Centre;
				center_font.m_valign = Font.VAlign.VAlign_Top;

				// Thin strips from the icon texture, drawn at y 284 and 800, frame the header
				// text.
				Sprites.AddSprite(Game.m_icons_txtr,0,284,m_w,32,
					0.9765625f,0.0f,0.0078125f,0.03125f);
				Sprites.AddSprite(Game.m_icons_txtr,0,800,m_w,32,
					0.9765625f,0.0f,0.0078125f,0.03125f);

				yy = 340;
				center_font.print2(x,yy,big_txt,big_txt,m_str_level_complete); yy += center_font.getHeight2(big_txt);
				Sprites.SetColorF(ABTextColour);
				center_font.print2(x,yy-30,small_txt,small_txt,m_str_level_d_s);

				/////////////////////////////////

				int dy = 1360/(m_max_cnt-2);
				// Row spacing spreads the rows over 1360 pixels: 1360/5 = 272 normally, or 1360/6
				// = 226 in retro mode. The first row sits at 740+68+140 = 948 in the normal case.
				yy = 740 + dy/4 + 140;

				center_font.m_valign = Font.VAlign.VAlign_Centre;

				int xl = m_screen_rect.left + 800;
				int xr = m_screen_rect.right - 800;

				if (m_seq_cnt >= 1){
					Sprites.SetColorF(ABTextColour);
					center_font.m_halign = Font.HAlign.HAlign_Left;
					// The icon is drawn 128 pixels up so the 256-pixel sprite is centred on the
					// vertically centred value text.
					Sprites.AddSprite(Game.m_all_icons_txtr,xl,yy-128,256,256,0.375f,0.625f,0.125f,0.125f);
					center_font.m_halign = Font.HAlign.HAlign_Right;
					center_font.print2(xr,yy,small_txt,small_txt,String.Format("{0:N0}",m_normal_kills_score));
				}

				yy += dy;
				if (m_seq_cnt >= 2){
					Sprites.SetColorF(ABTextColour);
					center_font.m_halign = Font.HAlign.HAlign_Left;
					Sprites.AddSprite(Game.m_all_icons_txtr,xl,yy-128,256,256,0.375f,0.75f,0.125f,0.125f);
					center_font.m_halign = Font.HAlign.HAlign_Right;
					center_font.print2(xr,yy,small_txt,small_txt,String.Format("{0:N0}",m_small_kills_score));
				}

				yy += dy;
				if (m_seq_cnt >= 3){
					Sprites.SetColorF(ABTextColour);
					center_font.m_halign = Font.HAlign.HAlign_Left;
					Sprites.AddSprite(Game.m_all_icons_txtr,xl,yy-128,256,256,0.5f,0.5f,0.125f,0.125f);
					center_font.m_halign = Font.HAlign.HAlign_Right;
					center_font.print2(xr,yy,small_txt,small_txt,String.Format("{0:N0}",m_boss_kills_score));
				}

				yy += dy;
				if (m_seq_cnt >= 4){
					Sprites.SetColorF(0xffffffff);
					center_font.m_halign = Font.HAlign.HAlign_Left;
					center_font.print2(xl,yy,small_txt,small_txt,TranslationMgr.get("res_kills"));
					center_font.m_halign = Font.HAlign.HAlign_Right;
					Sprites.SetColorF(ABTextColour);
					center_font.print2(xr,yy,small_txt,small_txt,String.Format("{0:N0}",m_total_kills));
				}

				yy += dy;
				if (m_seq_cnt >= 5){
					Sprites.SetColorF(0xffffffff);
					center_font.m_halign = Font.HAlign.HAlign_Left;
					center_font.print2(xl,yy,small_txt,small_txt,TranslationMgr.get("res_accuracy"));
					center_font.m_halign = Font.HAlign.HAlign_Right;
					Sprites.SetColorF(ABTextColour);
					center_font.print2(xr,yy,small_txt,small_txt,String.Format("{0:N0}",m_bonus));
				}

				yy += dy;
				// This row appears only in retro mode, at the same step that adds the classic
				// bonus to the total.
				if (SaveMgr.isRetroMode()) if (m_seq_cnt >= m_max_cnt-1){
					Sprites.SetColorF(0xffffffff);
					center_font.m_halign = Font.HAlign.HAlign_Left;
					center_font.print2(xl,yy,small_txt,small_txt,TranslationMgr.get("res_classic_bonus"));
					center_font.m_halign = Font.HAlign.HAlign_Right;
					Sprites.SetColorF(ABTextColour);
					center_font.print2(xr,yy,small_txt,small_txt,String.Format("{0:N0}",m_classic_bonus));
				}

				/////////////////////////////////
				Sprites.SetColorF(0xffffffff);
				center_font.m_halign = Font.HAlign.HAlign_Centre;
				center_font.m_valign = Font.VAlign.VAlign_Top;

				Sprites.AddSprite(Game.m_icons_txtr,0,2160,m_w,32,
					0.9765625f,0.0f,0.0078125f,0.03125f);
				Sprites.AddSprite(Game.m_icons_txtr,0,2688,m_w,32,
					0.9765625f,0.0f,0.0078125f,0.03125f);

				yy = 2190;
				Sprites.SetColorF(0xffffffff);
				String s;	// total text
				// The label changes to final score once the step count reaches m_max_cnt, the same
				// moment the mode becomes Finished.
				if (m_seq_cnt >= m_max_cnt) s = m_str_final_score;
				else s = m_str_score;
				center_font.print2(x,yy,big_txt,big_txt,s); yy += center_font.getHeight2(big_txt)-40;
				Sprites.SetColorF(ABTextColour);
				center_font.print2(x,yy,big_txt,big_txt,String.Format ("{0:N0}",m_score));

				/////////////////////////////////
				if (m_mode == Mode.Mode_Finished){
					center_font.m_halign = Font.HAlign.HAlign_Right;
					center_font.m_valign = Font.VAlign.VAlign_Centre;
					Sprites.SetColorF(ABTextColour);
					// The prompt is right-aligned and vertically centred, placed to the left of
					// the continue button area with 64-pixel margins.
					center_font.print2(m_screen_rect.right-64-256-64,m_screen_rect.bottom-128-64,small_txt,small_txt,m_str_next);
				}
			}

			// data...
			Mode m_mode;
			/// <summary>
			/// Seconds accumulated while Totalizing; it drives both the step count and the score
			/// ramp.
			/// </summary>
			float m_timer;
			int m_rank;
			int m_best_score;
			ButtonWidget m_continue_btn;
			/// <summary>
			/// Current reveal step, compared against the thresholds in process and render.
			/// </summary>
			int m_seq_cnt;
			int m_max_cnt;
			int m_score,m_target_score;
			float m_fscore;
			float m_inc;
			int m_base_score;
			int m_normal_kills;
			int m_small_kills;
			int m_boss_kills;
			int m_total_kills;
			int m_normal_kills_score;
			int m_small_kills_score;
			int m_boss_kills_score;
			int m_accuracy;
			int m_bonus;
			int m_classic_bonus;
			ButtonWidget m_facebook_btn;

			/// <summary>
			/// Static, so the cached translations are shared by every widget instance and loaded
			/// only once.
			/// </summary>
			static string m_str_level_complete;
			static string m_str_final_score;
			static string m_str_score;
			static string m_str_next;
			static string m_str_level_d_s;
		}

		public static WidgetBase buildResultsUI(iRect r)
		{
			// Places the widget at the origin, sized to the rect's right and bottom, and replaces
			// any earlier root.
			m_results_root = new ResultsWidget(0,0,r.right,r.bottom);
			return m_results_root;
		}

		/// <summary>
		/// Last counted score, written by ResultsWidget.process.
		/// </summary>
		private static int m_global_final_score;
		private static ResultsWidget m_results_root;
	};
}
