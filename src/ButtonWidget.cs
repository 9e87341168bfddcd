/*
 * Draws a widget as one textured rectangle cut from a texture by a uv rectangle, and turns touch
 * down and up into a pressed flag plus optional callbacks. All constructors go through initialise,
 * which can also reset a button in place; render reads m_pressed, which onDown and onUp keep in
 * step with the touch.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace AlienBreed
{
	public class ButtonWidget : WidgetBase
	{

        public uint m_base_colour;
        public delegate bool cbButton(WidgetBase w);

        public Texture2D m_bitmap;
        public iRect m_uv;
        public cbButton m_cbDown;
        public cbButton m_cbUp;

        public bool m_pressed;
        public bool m_double_draw_on_press;

        /// <summary>
        /// Leaves m_uv untouched when uv is null, so a reset without a uv keeps the previous one.
        /// </summary>
        public void initialise(Texture2D bitmap=null, int x=0, int y=0, int w=64, int h=64, 
            iRect uv=null, cbButton cb_down=null, cbButton cb_up=null)
        {
            m_bitmap = bitmap;
            if(uv!=null)
                m_uv = uv;
            m_x = x;
            m_y = y;
            m_w = w;
            m_h = h;

            m_base_colour = 0xffffffff;

		    m_cbDown = cb_down;
		    m_cbUp = cb_up;
		    	
            m_double_draw_on_press = false;
            m_pressed = false;
        }

        public ButtonWidget()
            : base()
		{
            initialise();
		}

        public ButtonWidget(Texture2D bitmap, int x, int y, int w, int h, iRect uv)
            : base()
		{
			initialise(bitmap, x, y, w, h, uv);
		}

        public ButtonWidget(Texture2D bitmap, int x, int y, int w, int h,
			iRect uv, cbButton cb_down, cbButton cb_up = null)
            : base()
		{
			initialise(bitmap, x, y, w, h, uv, cb_down, cb_up);
		}

        /// <summary>
        /// Returns false when no down callback is set, otherwise whatever the callback returns;
        /// m_pressed is set either way.
        /// </summary>
        public override bool onDown(int touch_x, int touch_y)
        {
            m_pressed = true;

            return (m_cbDown != null && m_cbDown(this));
        }

        public override bool onUp()
        {
            m_pressed = false;

            return (m_cbUp != null && m_cbUp(this));
        }

        public override void render(iRect clip)
        {
            if (m_bitmap != null)
            {
                iRect uv;

                uv = m_uv;

                Sprites.SetColorF(m_base_colour);

                // With m_double_draw_on_press set, a pressed button is drawn twice at the same
                // spot; otherwise it is drawn once.
                int count = (m_pressed && m_double_draw_on_press) ? 2 : 1;

                for (int pass = 0; pass < count; pass++)
                {
                    // The uv fields are divided by 65536, so they hold 16.16 fixed-point texture
                    // coordinates: 32768 becomes 0.5.
                    Sprites.AddSprite(m_bitmap, m_screen_rect.left, m_screen_rect.top,
                            m_w, m_h, uv.left / 65536.0f, uv.top / 65536.0f, uv.right / 65536.0f, uv.bottom / 65536.0f);
                }
            }
        }

	}
}
