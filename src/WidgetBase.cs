/*
 * Base class for a tree of widgets linked through parent, first-child and sibling pointers, with
 * every live widget also kept on a global list headed by m_sys_list. The static process drives a
 * frame. It runs each widget's process, then lays the tree out into screen rectangles clipped by
 * any clipping ancestor. It then routes touch input to one focus widget, chosen on a new press,
 * which gets onDrag while the touch lasts and onUp when it ends. The static render draws parents
 * before children, in sibling order.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace AlienBreed
{
	public class WidgetBase
	{

        /// <summary>
        /// Guards delete, so the unlinking and the counter decrement happen once even if delete
        /// runs again, including from the finalizer.
        /// </summary>
        private bool m_deleted;

        /// <summary>
        /// Bit flags matched against m_action_filter; Action_Cnt equals the two bits together.
        /// </summary>
        public enum Action {
            Action_OnTouch=1,
            Action_OnDrag=2,
            Action_Cnt=3
        }
        public iRect m_screen_rect = new iRect();
        public iRect m_screen_clip_rect = new iRect();

		/////////////// base implementation of widget class

		public virtual bool onDown(int touch_x, int touch_y)
		{
			return false;
		}

		public virtual bool onUp()
		{
			return false;
		}

		public virtual bool onDrag(int touch_x, int touch_y, int drag_x, int drag_y)
		{
			return false;
		}

		public virtual void process(float frametime)
		{

		}

		public virtual void render(iRect clip)
		{

		}

		public virtual int getHeight()
		{
			return m_h;
		}

		public virtual int getWidth()
		{
			return m_w;
		}

        public enum MSG {
            MSG_ID_BACK=0,
            MSG_ID_CNT
        }

		public virtual int sendMessage(MSG message_id, int message_parm)
		{
			return 0;
		}

		///////////////tree manipulation code

		public void remove()
		{
			if (this == null)
				 return;

			// If this is the parent's first child, the parent's child pointer moves to the
			// previous sibling if any, else the next. The widget's own parent and sibling pointers
			// are left as they were.
			if (m_parent != null && m_parent.m_child == this)
			{
				if (m_prev != null)
					m_parent.m_child = m_prev;
				else
					m_parent.m_child = m_next;
			}

			if (m_prev != null)
				m_prev.m_next = m_next;

			if (m_next != null)
				m_next.m_prev = m_prev;
		}

		/// <summary>
		/// Inserts w_added as the next sibling of this, first unlinking it from where it was; it
		/// takes this widget's parent.
		/// </summary>
		public WidgetBase addAfter(WidgetBase w_added)
		{
			w_added.remove();
			w_added.m_parent = m_parent;
			w_added.m_next = m_next;
			w_added.m_prev = this;
			if (m_next != null)
				m_next.m_prev = w_added;
			m_next = w_added;

			return w_added;
		}

		public WidgetBase addBefore(WidgetBase w_added)
		{
			w_added.remove();
			w_added.m_parent = m_parent;
			w_added.m_prev = m_prev;
			w_added.m_next = this;
			if (m_prev != null)
				m_prev.m_next = w_added;
			m_prev = w_added;

			// Inserting before the first child must also move the parent's child pointer.
			if (m_parent != null && m_parent.m_child == this)
				m_parent.m_child = w_added;

			return w_added;
		}

		public WidgetBase addChildFirst(WidgetBase w_added)
		{
			w_added.remove();

			w_added.m_parent = this;
			w_added.m_prev = null;
			w_added.m_next = m_child;
			m_child = w_added;

			if (w_added.m_next != null)
				w_added.m_next.m_prev = w_added;

			return w_added;
		}

		/// <summary>
		/// Walks the sibling chain to its end, so appending costs one step per existing child.
		/// </summary>
		public WidgetBase addChildLast(WidgetBase w_added)
		{
			WidgetBase last;

			w_added.remove();

			last = m_child;

			if (last != null)
			{
				while (last.m_next != null)
				{
					last = last.m_next;
				}
			}

			w_added.m_parent = this;

			w_added.m_prev = last;
			w_added.m_next = null;

			if (last != null)
			{
				last.m_next = w_added;
			}
			else
			{
				m_child = w_added;
			}

			return w_added;
		}

		public WidgetBase()
		{	
			m_prev = null;
			m_next = null;
			m_child = null;
			m_parent = null;

			// Pushes the new widget onto the front of the global list.
			m_sys_next = m_sys_list;
			m_sys_prev = null;
			m_sys_list = this;

			if (m_sys_next != null)
			{
				m_sys_next.m_sys_prev = this;
			}

			m_visible = true;
			m_enabled = true;
			m_clip_children = false;
			// Starts discarded, so it neither renders nor takes touch until layoutTree has
			// computed its rectangles.
			m_discarded = true;
			m_action_filter = (uint)(Action.Action_OnTouch); // only respond to touch / untouch actions by default
			// The first widget gets uid 0; once the counter wraps, 0 is skipped.
			m_uid = m_next_uid++;
			if (m_next_uid == 0)
				m_next_uid++;
			m_num_widgets++;

		}

		public WidgetBase(int x, int y, int w, int h)
		{
			m_prev = null;
			m_next = null;
			m_child = null;
			m_parent = null;

			m_sys_next = m_sys_list;
			m_sys_prev = null;
			m_sys_list = this;		
			if (m_sys_next != null)
			{
				m_sys_next.m_sys_prev = this;
			}

			m_x = x;
			m_y = y;
			m_w = w;
			m_h = h;

			m_visible = true;
			m_enabled = true;
			m_clip_children = false;
			m_discarded = true;
			m_action_filter = (uint)(Action.Action_OnTouch); // only respond to touch / untouch actions by default
			m_uid = m_next_uid++;
			if (m_next_uid == 0)
				m_next_uid++;
			m_num_widgets++;
		}

		public void delete()
		{

            if (!m_deleted)
			{
                m_deleted = true;

                if (m_sys_prev != null)
                {
                    m_sys_prev.m_sys_next = m_sys_next;
                }

                if (m_sys_next != null)
                {
                    m_sys_next.m_sys_prev = m_sys_prev;
                }

                if (m_sys_list == this)
                {
                    m_sys_list = m_sys_next;
                }

                m_sys_prev = m_sys_next = null;

				m_num_widgets--;
				// Each child's delete ends in remove, which moves this widget's m_child on to the
				// next sibling, so the loop deletes every descendant and then stops.
				while (m_child != null)
				{
					m_child.delete();
				}

				if (m_focus_widget == this)
				{
					m_focus_widget = null;
				}

                remove();
			}
		}


		~WidgetBase()
		{
			delete();
		}

		public bool isBound(int x, int y)
		{
			// Edges are inclusive and the clipped rectangle is used, so a widget partly outside
			// its clipping parent responds only in its visible part.
			if (m_enabled && m_visible && !m_discarded && x >= m_screen_clip_rect.left && x <= m_screen_clip_rect.right && y >= m_screen_clip_rect.top && y <= m_screen_clip_rect.bottom)
			{
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Visits this widget and then its descendants in sibling order, overwriting the result at
		/// each match, so the last match wins. A child beats its parent and a later sibling an
		/// earlier one, matching draw order. Invisible subtrees are skipped entirely.
		/// </summary>
		public WidgetBase findBoundingWidget(WidgetBase bounding_widget, int x, int y, uint action_filter)
		{
			if (m_visible)
			{
				if ((action_filter & m_action_filter) != 0 && isBound(x, y))
				{
					bounding_widget = this;
				}

				WidgetBase widget = m_child;

				if (widget != null)
				{
					while (widget != null)
					{
						bounding_widget = widget.findBoundingWidget(bounding_widget, x, y, action_filter);
						widget = widget.m_next;
					}
				}
			}
			return bounding_widget;
		}

		public void layoutTree(iRect clip_rect)
		{
			int screen_x;
			int screen_y;

			screen_x = m_x;
			screen_y = m_y;

			if (m_parent != null)
			{
				// Positions are relative to the parent's screen rectangle, so the parent must be
				// laid out first, which this recursion ensures.
				screen_x = m_x + m_parent.m_screen_rect.left;
				screen_y = m_y + m_parent.m_screen_rect.top;
			}

			m_screen_rect.left = screen_x;
			m_screen_rect.top = screen_y;
			m_screen_rect.right = screen_x + m_w;
			m_screen_rect.bottom = screen_y + m_h;
			m_discarded = false;


			if (clip_rect != null)
			{

				// Intersects the widget's rectangle with clip_rect; an empty result on either axis
				// marks it discarded.
				if (clip_rect.left > m_screen_rect.left)
				{
					m_screen_clip_rect.left = clip_rect.left;
				}
				else
				{
					m_screen_clip_rect.left = m_screen_rect.left;
				}
				if (clip_rect.right < m_screen_rect.right)
				{
					m_screen_clip_rect.right = clip_rect.right;
				}
				else
				{
					m_screen_clip_rect.right = m_screen_rect.right;
				}
				if (clip_rect.top > m_screen_rect.top)
				{
					m_screen_clip_rect.top = clip_rect.top;
				}
				else
				{
					m_screen_clip_rect.top = m_screen_rect.top;
				}
				if (clip_rect.bottom < m_screen_rect.bottom)
				{
					m_screen_clip_rect.bottom = clip_rect.bottom;
				}
				else
				{
					m_screen_clip_rect.bottom = m_screen_rect.bottom;
				}

				if (m_screen_clip_rect.left >= m_screen_clip_rect.right)
				{
					m_discarded = true;
				}
				else if (m_screen_clip_rect.top >= m_screen_clip_rect.bottom)
				{
					m_discarded = true;
				}
			}
			else
			{
				m_screen_clip_rect.left = m_screen_rect.left;
				m_screen_clip_rect.top = m_screen_rect.top;
				m_screen_clip_rect.right = m_screen_rect.right;
				m_screen_clip_rect.bottom = m_screen_rect.bottom;
			}

			WidgetBase child = m_child;
			if (child != null)
			{
                        // Only a clipping widget narrows the clip for its children; otherwise they
                        // inherit the same clip_rect.
                        if (m_clip_children)
                        {
                            clip_rect = m_screen_clip_rect;
                        }
				
				while (child != null)
				{
					child.layoutTree(clip_rect);
					child = child.m_next;
				}
			}
		}

		public void renderTree(iRect clip_rect)
		{
			WidgetBase child;

			if (!m_visible)
				return;

			// A discarded clipping widget hides its whole subtree; a discarded non-clipping one
			// skips only its own render.
			if (m_discarded && m_clip_children)
				return;

			if(!m_discarded)
				render(clip_rect);

			child = m_child;

			if (child != null)
			{
                if (m_clip_children)
                {
                    clip_rect = m_screen_clip_rect;
                    if (clip_rect != null)
                    {
                        int x, y, w, h;

                        x = clip_rect.left;
                        // The rect's bottom edge is converted to screen coordinates and then
                        // flipped against the screen height before the scissor is set.
                        y = clip_rect.bottom;
                        w = clip_rect.right - x;
                        h = y - clip_rect.top;

                        ViewManager.CoordsToScreen(ref x, ref y, ref w, ref h);
                        y = ViewManager.getScreenHeight() - y;
                        Sprites.SetScissor(true, x, y, w, h);
                    }
                }

				while (child != null)
				{
					child.renderTree(clip_rect);
					child = child.m_next;
				}

                if (m_clip_children && (clip_rect != null))
                {
                    // Scissoring is switched off once the children are drawn.
                    Sprites.SetScissor(false, 0, 0, 0, 0);
                }
			}

		}

		public void processTree(float frametime)
		{
			WidgetBase child;

			process(frametime);

			child = m_child;

			while (child != null)
			{
				child.processTree(frametime);
				child = child.m_next;
			}
		}

		public static WidgetBase m_focus_widget = null;
		public static WidgetBase m_sys_list = null;

		public static void process(float frametime, WidgetBase root, iRect clip_rect)
		{
            bool touch = Controller.getTouch();
			bool down = Controller.getDown();
			bool up = Controller.getUp();

            int touch_x = Controller.getSX(); ;
            int touch_y = Controller.getSY();
            int drag_x = Controller.getX();
            int drag_y = Controller.getY();

			// process all my widgets

			if (root != null)
			{
				// Processing runs before layout, so positions changed in process, such as a
				// carousel's scrolling, are laid out in the same frame.
				root.processTree(frametime);
				root.layoutTree(clip_rect);
			}
			else
			{
				// With no root, any focus is dropped without an onUp call.
				m_focus_widget = null;
			}

			// do we have a current widget ?

			if (m_focus_widget != null)
			{
				if (touch)
				{
                    // The drag goes to the focus widget whatever its action filter holds.
                    m_focus_widget.onDrag(touch_x, touch_y, drag_x, drag_y);
				}
				else
				{
					m_focus_widget.onUp();
					m_focus_widget = null;
				}
			}
			else
			{
				if (down)
				{
					WidgetBase bounding_widget = null;

					if (root != null)
					{
						// Only a press that starts on this update selects a new focus, and only
						// widgets whose filter includes Action_OnTouch are candidates.
						bounding_widget = root.findBoundingWidget(null, touch_x, touch_y, (uint)(WidgetBase.Action.Action_OnTouch));

						if (bounding_widget != null)
						{
							m_focus_widget = bounding_widget;
							m_focus_widget.onDown(touch_x, touch_y);
						}
					}
				}
			}
		}

		public static void render(WidgetBase root, iRect clip_rect)
		{
			if (root != null)
			{
				root.renderTree(clip_rect);
			}
		}

		public WidgetBase m_sys_prev;
		public WidgetBase m_sys_next;

		public WidgetBase m_parent;
		public WidgetBase m_next;
		public WidgetBase m_prev;
		public WidgetBase m_child;

		public bool m_visible;
		public bool m_enabled;
		public bool m_clip_children;

		public uint m_action_filter;

		public uint m_user_data;
		public object m_user_object;
		public uint m_uid;
		public uint m_user_id;
		public int m_x;
		public int m_y;
		public int m_w;
		public int m_h;
		public bool m_discarded;

		/// <summary>
		/// Next value for m_uid, shared by all widgets.
		/// </summary>
		public static uint m_next_uid = 0;
		public static uint m_assert_uid = 0;
		/// <summary>
		/// Count of constructed widgets not yet deleted.
		/// </summary>
		public static int m_num_widgets = 0;
	}
}
