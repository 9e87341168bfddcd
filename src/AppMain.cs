/*
 * Sets up the graphics context, shader and stopwatch, then runs an endless loop. Each pass
 * measures the frame's duration, pumps system events, updates the controller, advances the game by
 * that duration and renders. Render clears the screen, lets Game draw through Sprites and presents
 * the frame. StringFix turns printf-style placeholders into .NET composite format items.
 */
using System;
using System.Diagnostics;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace AlienBreed {
	public class AppMain {
		private static Stopwatch m_stopwatch;
		private static long m_stopwatchf;
		private static float actualms;

		public static float PI = 3.141592653f;
		public static float PI2 = 3.141592653f*2.0f;

		public static Random rnd = new Random();

		/// <summary>
		/// Returns raw stopwatch ticks cast to int; the tick rate is Stopwatch.Frequency, not
		/// milliseconds.
		/// </summary>
		public static int gettime() {
			return (int)m_stopwatch.ElapsedTicks;
		}

		public static void Main(string[] args) {
			Initialize();
			Game.init();

			// timev holds the previous frame's tick count, and zero means nothing has been
			// measured yet. The first pass therefore keeps the 1/60 s default.
			long timev = 0;
			long timev2 = 0;
			float frametime = 1.0f/60.0f;

			while (true) {
				timev2 = m_stopwatch.ElapsedTicks;
				if (timev!=0) {
					// Ticks divided by ticks per second gives seconds. Anything over 1/12 s is
					// capped, so a 0.5 s stall advances the game by about 0.083 s only.
					frametime = (float)(timev2-timev) / (float)m_stopwatchf;
				    if (frametime>1.0f/12.0f) {
						frametime = 1.0f/12.0f;
					}
				}
				timev = timev2;

				// Query gamepad for current state
				SystemEvents.CheckEvents();

				Controller.update();

				Game.process(frametime);

				Render();
			}

		}

		public static int m_X = 0;
		public static int m_Y = 0;


		public static GraphicsContext graphics;
		public static ShaderProgram shaderProgram;
		static Matrix4 unitScreenMatrix;
		public static Matrix4 moveScreenMatrix;
		static Vector3    moveScreenVector;

		public static void Initialize()
		{
			// Set up the graphics system
			graphics = new GraphicsContext();
			ImageRect rectScreen = graphics.Screen.Rectangle;

			shaderProgram = new ShaderProgram("/Application/shaders/Texture.cgx");
			shaderProgram.SetUniformBinding(0, "WorldViewProj");
			shaderProgram.SetUniformBinding(1, "Trans");
			shaderProgram.SetUniformBinding(2, "MaterialColor");

			Vector4 color = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
			shaderProgram.SetUniformValue(2, ref color);

			//set unit matrix (i.e. texture maps onto a square)
			float scaleFactor = rectScreen.Height / 272.0f;
			// Maps pixel coordinates in a 272-pixel-high virtual screen to clip space, with y
			// flipped and the origin at the top left. On a 544x272 screen scaleFactor is 1, and
			// pixel (544,272) lands at (1,-1).
			unitScreenMatrix = new Matrix4(
				scaleFactor * 2.0f/rectScreen.Width, 0, 0, 0,
				0, scaleFactor * -2.0f / rectScreen.Height, 0, 0,
				0, 0, 1, 0,
				-1.0f, 1.0f, 0, 1.0f);

			moveScreenMatrix = new Matrix4(
				1.0f, 0, 0, 0,
				0, 1.0f, 0, 0,
				0, 0, 1, 0,
				0, 0, 0, 1.0f);

			moveScreenVector = new Vector3(0, 0, 0);

			m_stopwatch = new Stopwatch();
			m_stopwatch.Start();
			m_stopwatchf = Stopwatch.Frequency;

			Game.setFadeTime( 0.25f );
		}


		public static void Render()
		{
			// Clear the screen to the set color
			graphics.SetClearColor(0.0f, 0.0f, 0.0f, 0.0f);

			graphics.Clear();

			graphics.SetShaderProgram(shaderProgram);


			Game.render();

			// Runs after Game.render has queued its drawing and before SwapBuffers presents the
			// frame.
			Sprites.EndSprites();

			// Present the screen
			graphics.SwapBuffers();
		}


		// fixes % values so they are valid inside a format.
		public static string StringFix(String broken) {
			int txt_length = broken.Length;
			int txt_pos = 0;
			int newtxt_pos = 0;
			int param = 0;
			// The output can outgrow the input, since a two-character %d becomes five characters,
			// so three times the length is reserved and then trimmed by Array.Resize. For example,
			// "Score %d of %s" becomes "Score {0:d} of {1}".
			char[] newtxt = new char[txt_length*3];
			// slash records an unescaped backslash just copied, so a % right after it is copied
			// literally instead of starting a placeholder. percent marks that the previous
			// character was a %.
			bool slash=false;
			bool percent = false;
			while (txt_pos<txt_length) {
				if (!slash && !percent && broken[txt_pos]=='%') {
					percent = true;
					txt_pos++;
				} else if (percent) {
					if (broken[txt_pos]=='d') {
						newtxt[newtxt_pos++] = '{';
						newtxt[newtxt_pos++] = (char)('0'+param);
						newtxt[newtxt_pos++] = ':';
						newtxt[newtxt_pos++] = 'd';
						newtxt[newtxt_pos++] = '}';
						txt_pos++;
						param++;
					} else if (broken[txt_pos]=='s') {
						newtxt[newtxt_pos++] = '{';
						newtxt[newtxt_pos++] = (char)('0'+param);
						newtxt[newtxt_pos++] = '}';
						txt_pos++;
						param++;
					} else if (broken[txt_pos]=='0') {
						if (broken[txt_pos+2]=='d') {
							newtxt[newtxt_pos++] = '{';
							newtxt[newtxt_pos++] = (char)('0'+param);
							newtxt[newtxt_pos++] = ':';
							newtxt[newtxt_pos++] = 'd';
							newtxt[newtxt_pos++] = broken[txt_pos+1];
							newtxt[newtxt_pos++] = '}';
							txt_pos+=3;
							param++;
						}

					} else {
						// %% yields a single %, while any other letter keeps its %, so %x passes
						// through unchanged.
						if (broken[txt_pos]!='%')
							newtxt[newtxt_pos++] = '%';
						newtxt[newtxt_pos++] = broken[txt_pos++];
					}
					percent = false;
				} else {
					if (broken[txt_pos]=='\\' && !slash) {
						slash = true;
					} else {
						slash = false;
					}
					newtxt[newtxt_pos++] = broken[txt_pos++];
				}
			}
			Array.Resize<char>(ref newtxt,newtxt_pos);

			return new String(newtxt);
		}
	}
}
