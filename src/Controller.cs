/*
 * Polls the gamepad and touch screen on each update call and keeps the results in static fields,
 * which the getters return until the next update. Buttons are kept both as held bits and as bits
 * newly pressed on this update, and the analog sticks are scaled by 512 to integers. Touch
 * tracking follows one finger by its ID from its Down report until it lifts, is cancelled or
 * disappears. It keeps the start point and the latest point in pixels of the current clipping
 * region.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace AlienBreed
{

	public class Controller
	{
		private const float analogscale = 512.0f;
        private static uint m_buttons;
        private static uint m_debounced_buttons;
        private static int m_left_x = 0, m_left_y = 0;
        private static int m_right_x = 0, m_right_y = 0;

        private static List<TouchData> m_touchdatalist;
        private static TouchData m_touchdata;
        private static int m_touch_id;
        private static int m_touch_x;
        private static int m_touch_y;
        private static int m_move_x;
        private static int m_move_y;
        private static bool m_touchactive = false;
        private static bool m_up = false;
        private static bool m_down = false;
        private static bool m_moved = false;
        private static bool m_clicked = false;
        private static iRect m_screendims = new iRect();

		public static void update()
        {
            GamePadData game_pad_data = GamePad.GetData(0);
            uint new_buttons = (uint)game_pad_data.Buttons;
            // Debounced bits are those set now but not on the previous update. Example: previous
            // 0b01 and new 0b11 give 0b10.
            m_debounced_buttons = ~(m_buttons) & (new_buttons);
            m_buttons = new_buttons;

            // get the analog values
            m_left_x = (int)(game_pad_data.AnalogLeftX * analogscale);
            m_left_y = (int)(game_pad_data.AnalogLeftY * analogscale);
            m_right_x = (int)(game_pad_data.AnalogRightX * analogscale);
            m_right_y = (int)(game_pad_data.AnalogRightY * analogscale);

            // make the screen dynamics available
            ViewManager.getClippingRegion(m_screendims);
            m_screendims.right -= m_screendims.left;
            m_screendims.left = 0;
            m_screendims.bottom -= m_screendims.top;
            m_screendims.top = 0;

            m_touchdatalist = Touch.GetData(0);
            // When the list is empty, all touch state is left as it was.
            if (m_touchdatalist.Count > 0)
            {
                // A new touch is taken only from the first report, and only when its status is
                // Down.
                if (!m_touchactive)
                {
                    m_touchdata = m_touchdatalist[0];
                    if (m_touchdata.Status == TouchStatus.Down)
                    {
                        m_touch_id = m_touchdata.ID;
                        // Scales the position by the width and adds half of it, so X of -0.5 maps
                        // to 0, 0 to the middle and 0.5 to the full width; Y is handled the same
                        // way with the height.
                        m_touch_x = m_move_x = (int)(m_touchdata.X * m_screendims.right) + m_screendims.right / 2;
                        m_touch_y = m_move_y = (int)(m_touchdata.Y * m_screendims.bottom) + m_screendims.bottom / 2;
                        m_touchactive = true;
                        m_moved = false;
                        // m_up is cleared here and set only on Up, so it stays true after a
                        // release until the next new touch; m_clicked stays set until getClicked
                        // reads it.
                        m_up = false;
                        m_down = true;
                        m_clicked = true;
                    }
                }
                else
                {
                    int ix;
                    for (ix = 0; ix < m_touchdatalist.Count; ix++)
                    {
                        if (m_touchdatalist[ix].ID == m_touch_id)
                        {
                            break;
                        }
                    }
                    if (ix < m_touchdatalist.Count)
                    {
                        m_touchdata = m_touchdatalist[ix];
                        if (m_touchdata.Status == TouchStatus.Move)
                        {
                            m_move_x = (int)(m_touchdata.X * m_screendims.right) + m_screendims.right / 2;
                            m_move_y = (int)(m_touchdata.Y * m_screendims.bottom) + m_screendims.bottom / 2;
                            m_moved = true;
                            // m_down is true only on the update that started the touch.
                            m_down = false;
                        }
                        else if (m_touchdata.Status == TouchStatus.Up)
                        {
                            m_up = true;
                            m_touchactive = false;
                            m_down = false;
                        }
                        else if (m_touchdata.Status == TouchStatus.Canceled)
                        {
                            m_touchactive = false;
                            m_down = false;
                        }
                    }
                    else
                    {
                        // When the tracked ID is no longer reported, the touch ends without
                        // setting m_up.
                        m_touchactive = false;
                        m_down = false;
                    }
                }
            }
        }

        public static int getLeftX()
        {
            return m_left_x;
        }

        public static int getLeftY()
        {
            return m_left_y;
        }

        public static int getRightX()
        {
            return m_right_x;
        }

        public static int getRightY()
        {
            return m_right_y;
        }

        public static GamePadButtons getButtons()
        {
            return (GamePadButtons)m_buttons;
        }

        public static GamePadButtons getDebouncedButtons()
        {
            return (GamePadButtons)m_debounced_buttons;

        }

        public static bool getUp()
        {
            return m_up;
        }

        public static bool getDown()
        {
            return m_down;
        }

        public static bool getMoved()
        {
            return m_moved;
        }

        public static bool getTouch()
        {
            return m_touchactive;
        }

        public static int getX()
        {
            return m_move_x;
        }

        public static int getY()
        {
            return m_move_y;
        }

        public static int getSX()
        {
            return m_touch_x;
        }

        public static int getSY()
        {
            return m_touch_y;
        }

        /// <summary>
        /// Read-and-clear: returns true once per new touch, however many updates pass before it is
        /// read.
        /// </summary>
        public static bool getClicked()
        {
            bool result = m_clicked;
            m_clicked = false;
            return result;
        }
    }
}
