/*
 * Runs a single level countdown as static state: setCountdown arms it (a positive configured time
 * overrides the requested duration), process is meant to be called once per frame to drain the
 * timer and play the tick, warning and klaxon sounds, and render draws the remaining whole seconds
 * as three texture digits. initialise must load the digit texture before render is used, and close
 * disposes it.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace AlienBreed
{
	public class Countdown
	{
		static float m_timer = 0;

		/// <summary>
		/// Seconds until the next warning sound; setCountdown sets it to 1 and process resets it to
		/// 15 after each warning.
		/// </summary>
		static float m_warning_interval = 0;

		static bool m_started = false;

		static bool m_no_filter = false;
		static Texture2D m_numbers_texture = null;

		public static void initialise()
		{
			if (Game.isHires() == true)
			{
				m_numbers_texture = new Texture2D( "/Application/ui/countdown_font.png", false );
			}
			else
			{
				m_numbers_texture = new Texture2D( "/Application/ui/countdown_font_lo.png", false );
			}
		}

		public static void close()
		{
			if (m_numbers_texture != null)
			{
				m_numbers_texture.Dispose();
				m_numbers_texture = null;
			}
		}

		public static void enterLevel()
		{
			m_started = false;
		}

		public static void setCountdown( float duration, bool no_filter = false )
		{
			int override_time = Game.getConfig().m_countdown_time;

			if (override_time > 0)
			{
				duration = override_time;
			}

			m_started = true;
			m_timer = duration;
			m_no_filter = no_filter;

			m_warning_interval = 1;
		}

		public static void stopCountdown()
		{
			m_started = false;
		}

		/// <summary>
		/// Below one second the three digits already show 000, so this reports finished then rather
		/// than at exactly zero.
		/// </summary>
		public static bool isFinished()
		{
			if (m_started == true)
			{
				if (m_timer < 1)
				{
					return true; /* wait for it to reach zero */
				}
			}
			return false;
		}

		public static bool isStarted()
		{
			return m_started;
		}

		public static float getRemaining()
		{
			return m_timer;
		}

		public static void process( float frametime )
		{
			if (m_started == true)
			{
			 	// Once the timer reaches zero or below, it stops ticking and every sound here
			 	// stops being triggered.
			 	if (m_timer > 0)
				{
					int cnt = (int)m_timer;

					m_timer -= frametime;

					// A tick sounds when the whole-second part changes, e.g. 3.02 minus 0.05 gives
					// 2.97, so 3 becomes 2.
					if (cnt != (int)m_timer)
					{
						Game.play( SFX.SFX_BLIP );
					}

					m_warning_interval -= frametime;
					if (m_warning_interval <= 0)
					{
						Game.play( SFX.SFX_DESTRUCTION_IMMINENT );
						m_warning_interval = 15;
					}

					if (Game.getFade() == 0)
					{
						CSound.playloop( SFX.SFX_KLAXON, 0.5f, 0.625f );
					}
				}
			}
		}

		/// <summary>
		/// Draws the lowest digits of val right to left, starting num_digits-1 cells to the right,
		/// so 45 with three digits appears as 045 and larger values drop their upper digits.
		/// </summary>
		private static void drawNum( int x, int y, int num_digits, int val )
		{
			int width = 200;
			int height = 384;

			x += (num_digits-1)*width;

			while (num_digits-- > 0)
			{
				int curr = val % 10;
				val /= 10;

				// The texture holds digits in rows of five, each cell 100 by 192 texels of 512;
				// digit 7 gives column 2 and row 1, so u = 200/512 and v = 192/512.
				Sprites.AddSprite( m_numbers_texture, x, y, width, height,
				 	(float)(100 * (curr % 5)) / 512, (float)(192 * (curr / 5)) / 512,
				  	(200f/1024), (192f/512) );
	 
				x -= width;
			}
		}

		public static bool isNoFilter()
		{
			return m_no_filter;
		}

		public static void render()
		{
			if (m_started == true)
			{
				Sprites.SetAlphaMode( true );
				Sprites.SetColorF( 0xFF000080u );

				drawNum( 128,320, 3, (int)m_timer );

				Sprites.SetColorF( 0xFFFFFFFFu );
			}
		}
	}

}
