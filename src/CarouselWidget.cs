/*
 * Lays out a horizontal row of CarouselButton children a fixed spacing apart and scrolls them by a
 * pixel offset m_top; an m_top of k times m_spacing puts the k-th visible item, counting from 0,
 * at the middle. setScrollPos is where items get placed, scaled and faded by their distance from
 * the middle, and the centred one is highlighted. Touch drags move m_top directly. After release,
 * process keeps applying the drag velocity, eases toward the nearest item and decays the velocity
 * to zero. Gamepad left and right presses start a velocity of 320 pixels per second.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace AlienBreed
{
	public class CarouselWidget : WidgetBase
	{

		/// <summary>
		/// Must hold only CarouselButton instances, since setScrollPos casts every entry.
		/// </summary>
		public List<WidgetBase> m_list_items = new List<WidgetBase>();
		public int m_item_width;
		public int m_top;
		public int m_top_on_touch;
		public bool m_touched;
		public int m_last_top;
		public int m_spacing;
		public float m_vel;

		public uint m_selected_colour;
		public uint m_unselected_colour;
		public float m_selected_opacity;
		public float m_unselected_opacity;
		public float m_selected_scale;
		public float m_unselected_scale;

		public CarouselWidget(int x, int y, int w, int h, int spacing)
		: base(x, y, w, h)
		{
			m_spacing = spacing;
            m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag);
			m_item_width = 0;
			m_touched = false;
			m_vel = 0;

			m_selected_colour = 0xffffff00;
			m_unselected_colour = 0xffffff00;
			m_selected_opacity = 1.0f;
			m_unselected_opacity = 0.6f;
			m_selected_scale = 1.0f;
			m_unselected_scale = 0.6f;

			setScrollPos(0);

		}

		/// <summary>
		/// Recomputes m_item_width as m_spacing per visible item; call it after changing any item's
		/// m_visible so the scroll range stays right.
		/// </summary>
		public void layoutChanged()
		{
			m_item_width = 0;
			for (int w = 0; w < m_list_items.Count; w++)
			{
				if (m_list_items[w].m_visible == true)
					m_item_width += m_spacing;
			}
		}

		public int addListItem(WidgetBase w)
		{
			m_list_items.Add(w);

			addChildLast(w);

			layoutChanged();

			return m_list_items.Count - 1;
		}

		public WidgetBase getListItem(int ix)
		{
			if (ix >= 0 && ix < m_list_items.Count)
			{
				return m_list_items[ix];
			}
			else
				return null;
		}

		public void setScrollPos(int pos)
		{
			int centre_x;
			int start_x;
			int delta_x;
			int w;
			WidgetBase selected_item;

			m_top = pos;
			// Clamps m_top to 0..m_item_width - m_spacing. Example: three visible items with
			// spacing 100 allow 0 to 200; with no visible items the upper bound is negative and
			// the lower clamp wins, giving 0.
			if (m_top > m_item_width - m_spacing)
				m_top = m_item_width - m_spacing;
			if (m_top < 0)
				m_top = 0;

			selected_item = null;

			centre_x = m_x + m_w / 2;
			start_x = centre_x;
			start_x = start_x - m_top;

			for (int p = 0; p < m_list_items.Count; p++)
			{
				// work out the scroll distance across
				delta_x = start_x;
				delta_x = delta_x - centre_x;

				if (delta_x < 0)
					delta_x = -delta_x;

				// f runs from 0 at the middle to 1 at one spacing away. Example: with the
				// defaults, an item 50 pixels off centre with spacing 100 gets f 0.5, scale 0.8
				// and opacity 0.8.
				float f = (float)delta_x / (float)m_spacing;

				if (f > 1.0f)
					f = 1.0f;
				if (f < 0.0f)
					f = 0.0f;

				// now interpolate between scale and opacity settings for this range
				float scale = m_selected_scale * (1.0f - f) + m_unselected_scale * f;
				float opacity = m_selected_opacity * (1.0f - f) + m_unselected_opacity * f;

				if (opacity > 1.0f)
					opacity = 1.0f;
				if (opacity < 0.0f)
					opacity = 0.0f;

				CarouselButton button = (CarouselButton)m_list_items[p];

				// Invisible items do not advance start_x, so they share the position of the next
				// visible one.
				w = button.getWidth();
				button.m_x = start_x - w / 2;
				button.m_scale = scale;
				// Opacity goes in the low byte, and the chosen colour, whose low byte is zero, is
				// ORed in above it; opacity 0.8 gives 204.
				button.m_base_colour = (uint)(opacity * 255.0f);
				// Only the first visible item within half a spacing of the middle counts as
				// selected.
				if (selected_item == null && button.m_visible && delta_x * 2 <= m_spacing)
					selected_item = button;
				if (button == selected_item)
					button.m_base_colour |= m_selected_colour;
				else
					button.m_base_colour |= m_unselected_colour;

				// get ready for next widget
				if (button.m_visible)
					start_x += m_spacing;

			}
		}

		/// <summary>
		/// Converts an index to the scroll offset that centres it by counting the visible items
		/// before it; ix must not exceed the list count.
		/// </summary>
		public void setScrollItem(int ix)
		{
			int pos = 0;

			for (int p = 0; p < ix; p++)
			{
				if (m_list_items[p].m_visible)
				{
					pos += m_spacing;
				}
			}

			setScrollPos(pos);
		}

		/// <summary>
		/// Scans the visible items and keeps the one whose centre offset from the carousel middle
		/// compares lowest; returns null when none is visible. getScrollItemIX runs the same scan
		/// and returns the index, or -1.
		/// </summary>
		public WidgetBase getScrollItem()
		{
			int centre_x;
			int delta_x;
			int delta = Int32.MaxValue;
			int min_delta_ix;
			WidgetBase wb;

			min_delta_ix = -1;

			centre_x = m_x + m_w / 2;

			for (int p = 0; p < m_list_items.Count; p++)
			{
				// work out the scroll distance across
				wb = m_list_items[p];
				if (wb.m_visible)
				{
					delta_x = wb.m_x - centre_x + wb.m_w / 2;
					if (delta_x < delta)
					{
						min_delta_ix = p;

						delta = delta_x;
						if (delta < 0)
							delta = -delta;
					}
				}
			}

			if (min_delta_ix != -1)
			{
				return m_list_items[min_delta_ix];
			}

			return null;
		}

		public int getScrollItemIX()
		{
			int centre_x;
			int delta_x;
			int delta = Int32.MaxValue;
			int min_delta_ix;
			WidgetBase wb;

			min_delta_ix = -1;

			centre_x = m_x + m_w / 2;

			for (int p = 0; p < m_list_items.Count; p++)
			{
				// work out the scroll distance across
				wb = m_list_items[p];
				if (wb.m_visible)
				{
					delta_x = wb.m_x - centre_x + wb.m_w / 2;
					if (delta_x < delta)
					{
						min_delta_ix = p;

						delta = delta_x;
						if (delta < 0)
							delta = -delta;
					}
				}
			}

			return min_delta_ix;
		}

		public override bool onDown(int touch_x, int touch_y)
		{
			// Remembers m_top at the press, so each drag is applied relative to it rather than
			// added up frame by frame.
			m_top_on_touch = m_top;
			m_last_top = m_top;
			m_touched = true;
			return true;
		}

		public override bool onDrag(int touch_x, int touch_y, int drag_x, int drag_y)
		{
			int delta_x = drag_x - touch_x;

			// Dragging right lowers m_top. Example: m_top 200 and a 60-pixel drag to the right
			// give setScrollPos(140).
			setScrollPos(m_top_on_touch - delta_x);

			return true;
		}

		public override bool onUp()
		{
			m_touched = false;
			return true;
		}

		public override void process(float frametime)
		{

            float deacc = 10000.0f;

            // While touched, the velocity is recomputed from the drag and replaces whatever these
            // presses set.
            if ((Controller.getDebouncedButtons() & GamePadButtons.Left) != 0)
                m_vel = -320.0f;
            if ((Controller.getDebouncedButtons() & GamePadButtons.Right) != 0)
				m_vel = 320.0f;

			if (m_touched)
			{
				// Velocity is the change of m_top since the last frame over frametime, with
				// frametime floored at 0.01 s. Example: 8 pixels in 0.016 s gives 500 pixels per
				// second.
				m_vel = m_top - m_last_top;

				if (frametime > 0.01f)
					m_vel /= frametime;
				else
					m_vel /= 0.01f;

				m_last_top = m_top;
			}
			else
			{
				int delta_x;
				int delta = Int32.MaxValue;
				int min_delta_start_x;
				int min_delta_ix;
				WidgetBase wb;
				int start_x, centre_x;

				start_x = 0;
				centre_x = m_x + m_w / 2;
				min_delta_ix = -1;
				min_delta_start_x = 0;

				// work out the closet item to the centre

				for (int p = 0; p < m_list_items.Count; p++)
				{
					// work out the scroll distance across
					wb = m_list_items[p];
					if (wb.m_visible)
					{
						delta_x = wb.m_x - centre_x + wb.getWidth() / 2;
						if (delta_x < delta)
						{
							min_delta_ix = p;
							if (delta_x < 0)
								delta = -delta_x;
							else
								delta = delta_x;

							// start_x adds m_spacing per visible item, so min_delta_start_x is the
							// scroll offset that centres the nearest item.
							min_delta_start_x = start_x;
						}

						// get ready for next widget
						start_x += m_spacing;
					}
				}

				// work out how much the velocity will drag this item off the centre

				float offset = m_top + m_vel * frametime;

				if (min_delta_ix != -1)
				{

					// work out its local delta
					float local_delta = min_delta_start_x - offset;
					float slow = 0.0f;
                    float threshold = 4.0f;

                    // local_delta is the distance from the predicted offset to that item's
                    // centring offset. The offset moves toward it by local_delta*frametime*4, with
                    // the step capped at a full spacing below and half a spacing above, and never
                    // past the target. Example: local_delta 40, frametime 0.02, spacing 100 give a
                    // 3.2-pixel step.
                    if (local_delta < 0)
                    {
                        if (local_delta > -m_spacing)
                        {
                            slow = local_delta * frametime * threshold;
                        }
                        else
                        {
                            slow = -m_spacing * frametime * threshold;
                        }

                        if (local_delta > slow)
                            slow = local_delta;
                    }
                    else if (local_delta > 0)
                        {
                            if (local_delta < m_spacing / 2.0f)
                            {
                                slow = local_delta * frametime * threshold;
                            }
                            else
                            {
                                slow = (m_spacing / 2.0f) * frametime * threshold;
                            }
                            if (local_delta < slow)
                                slow = local_delta;
                        }

                    offset += slow;
                
				}

				setScrollPos((int)offset);

				// allow the item to settle

				if (m_vel > 0)
				{
					// Velocity decays by 10000 pixels per second squared and stops at zero instead
					// of reversing. Example: 320 at frametime 0.02 drops to 120, then to 0 on the
					// next frame.
					m_vel -= deacc * frametime;
					if (m_vel < 0)
					{
						m_vel = 0;
					}
				}
				else if (m_vel < 0)
				{
					m_vel += deacc * frametime;
					if (m_vel > 0)
					{
						m_vel = 0;
					}
				}

			}
		}


	}
}
