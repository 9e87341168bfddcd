using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;

namespace AlienBreed
{
	//
	// The current view: the real screen, a virtual UI screen, or the game's view of the world.
	// One is current at a time; the last call wins.
	//
	public static class ViewManager
	{
		// height of the game's world view on any screen (a 960x544 screen shows 480x272 world pixels)
		private const int GameScreenHeight = 272;

		private static int m_screen_width;
		private static int m_screen_height;

		private static int m_view_width;
		private static int m_view_height;
		private static int m_left;
		private static int m_top;

		private static int m_world_width;
		private static int m_world_height;

		public static void initialise()
		{
			ImageRect rect = AppMain.graphics.Screen.Rectangle;
			m_screen_width = rect.Width;
			m_screen_height = rect.Height;

			m_view_width = m_screen_width;
			m_view_height = m_screen_height;
			m_left = m_top = 0;
		}

		public static int getScreenWidth()
		{
			return m_screen_width;
		}

		public static int getScreenHeight()
		{
			return m_screen_height;
		}

		// a width of -1 takes the width from the screen's aspect
		public static void initialiseVirtualScreen(int width, int height)
		{
			if (width < 0)
			{
				width = height * m_screen_width / m_screen_height;
			}
			m_view_width = width;
			m_view_height = height;
		}

		// the world view; returns the tile density to use: 0 for 16 px tiles, 1 for 32, 2 for 48
		public static int initialiseGameScreen()
		{
			int scale = Math.Max(1, (m_screen_height + GameScreenHeight / 2) / GameScreenHeight);

			m_view_width = m_screen_width / scale;
			m_view_height = m_screen_height / scale;

			return Math.Min(scale - 1, 2);
		}

		public static void setWorldExtents(int w, int h)
		{
			m_world_width = w;
			m_world_height = h;
		}

		public static void setTopLeft(int x, int y, bool clamp = false)
		{
			m_left = x;
			m_top = y;

			if (clamp)
			{
				m_left = Math.Max(0, Math.Min(m_left, m_world_width - m_view_width));
				m_top = Math.Max(0, Math.Min(m_top, m_world_height - m_view_height));
			}
		}

		// centres the view on a world position, kept inside the world's extents
		public static void setCentre(int x, int y)
		{
			setTopLeft(x - m_view_width / 2, y - m_view_height / 2, true);
		}

		public static void getClippingRegion(iRect r)
		{
			r.left = m_left;
			r.top = m_top;
			r.right = m_left + m_view_width;
			r.bottom = m_top + m_view_height;
		}

		// hands the current view to the renderer
		public static void beginRender()
		{
			setTransform(m_left, m_top, m_view_width, m_view_height);
		}

		// hands the real screen's pixels to the renderer
		public static void beginRenderRaw()
		{
			setTransform(0, 0, m_screen_width, m_screen_height);
		}

		private static void setTransform(int left, int top, int width, int height)
		{
			Matrix4 view = new Matrix4(
				2.0f / width, 0, 0, 0,
				0, -2.0f / height, 0, 0,
				0, 0, 1, 0,
				-1.0f - 2.0f * left / width, 1.0f + 2.0f * top / height, 0, 1.0f);

			Sprites.SetMatrix(view, 0);
			Sprites.SetMatrix(AppMain.moveScreenMatrix, 1);
		}

		// a rectangle of the current view in real screen pixels
		public static void CoordsToScreen(ref int x, ref int y, ref int w, ref int h)
		{
			x = (x - m_left) * m_screen_width / m_view_width;
			y = (y - m_top) * m_screen_height / m_view_height;
			w = w * m_screen_width / m_view_width;
			h = h * m_screen_height / m_view_height;
		}
	}
}
