/*
 * A carousel entry that draws its texture scaled about its own centre and passes every touch event
 * on to its parent, so a drag that starts on a button still scrolls the carousel. The up callback
 * fires only for a tap, not for a drag.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace AlienBreed
{
	public class CarouselButton : ButtonWidget
	{
		private const int DragThreshold = 32;
		public bool m_dragged;
		public float m_scale;

		public CarouselButton(Texture2D txtr, int w, int h, iRect uv, cbButton cb_up)
		: base(txtr, 0, 0, w, h, uv, null, cb_up)
		{
			m_scale = 1.0f;
		}

		/// <summary>
		/// m_dragged is cleared on each press, so only movement during this touch can suppress the
		/// up callback.
		/// </summary>
		public override bool onDown(int touch_x, int touch_y)
		{
			m_pressed = true;
			m_dragged = false;
			return m_parent.onDown(touch_x, touch_y);
		}

		public override bool onUp()
		{
			m_pressed = false;

			if (!m_dragged && m_cbUp != null)
			{
				m_cbUp(this);
			}
			return m_parent.onUp();
		}

		/// <summary>
		/// Only horizontal travel counts: more than 32 pixels either way from the touch start marks
		/// the touch as a drag.
		/// </summary>
		public override bool onDrag(int touch_x, int touch_y, int drag_x, int drag_y)
		{
			int delta = drag_x - touch_x;

			if (delta < 0)
				delta = -delta;
			if (delta > DragThreshold)
				m_dragged = true;

			return m_parent.onDrag(touch_x, touch_y, drag_x, drag_y);
		}

		public override void render(iRect clip)
		{
			if (m_bitmap != null)
			{
				iRect uv;

				uv = m_uv;
				Sprites.SetColorF(m_base_colour);

				// Example: m_w 100 at scale 0.6 gives w 60, drawn 20 pixels in from the left so it
				// stays centred.
				int w = (int)(m_w * m_scale);
				int h = (int)(m_h * m_scale);

				int count = (m_pressed && m_double_draw_on_press) ? 2 : 1;

				for (int pass = 0; pass < count; pass++)
				{
					Sprites.AddSprite(m_bitmap, m_screen_rect.left + (m_w - w)/2, m_screen_rect.top + (m_h - h)/2,
						(int)(m_w*m_scale), (int)(m_h*m_scale), uv.left / 65536.0f, uv.top / 65536.0f, uv.right / 65536.0f, uv.bottom / 65536.0f);
				}


			}
		}

	}
}
