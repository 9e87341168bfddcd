/*
 * Checks WidgetBase's doubly linked sibling lists and its layout. assertChildren walks a parent's
 * m_child and m_next chain, checks every m_prev back-link against the previous sibling, and
 * requires the chain to end on null.
 */
using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	// The widget tree that every menu is built of
	public class WidgetTests
	{
		static WidgetBase widget()
		{
			return new WidgetBase(0, 0, 10, 10);
		}

		static void assertChildren(WidgetBase parent, params WidgetBase[] children)
		{
			WidgetBase w = parent.m_child, prev = null;
			foreach (WidgetBase child in children)
			{
				Assert.Same(child, w);
				Assert.Same(prev, w.m_prev);
				prev = w;
				w = w.m_next;
			}
			Assert.Null(w);
		}

		[Fact]
		public void addingAndMovingWidgetsKeepsEachSiblingListLinkedBothWays()
		{
			WidgetBase p = widget(), q = widget(), a = widget(), b = widget(), c = widget(), d = widget();
			p.addChildLast(a);
			p.addChildLast(b);
			a.addAfter(c);
			b.addBefore(d);
			assertChildren(p, a, c, d, b);

			// Adding c to q must first unlink it from p, so p's list closes up to a, b.
			q.addChildLast(c);
			q.addChildFirst(d);
			assertChildren(p, a, b);
			assertChildren(q, d, c);

			d.remove();
			assertChildren(q, c);
		}

		[Fact]
		public void aWidgetLaidOutUnclippedThenClippedKeepsItsPlaceAndItsChildrens()
		{
			WidgetBase w = new WidgetBase(10, 10, 100, 100);
			WidgetBase child = w.addChildLast(new WidgetBase(5, 5, 10, 10));
			w.layoutTree(null);
			// Under a (50,50)-(200,200) clip, the screen rect keeps (10,10)-(110,110) and only the
			// clip rect is cut back. The child's left edge lands at 10 + 5 = 15.
			w.layoutTree(new iRect(50, 50, 200, 200));
			Assert.Equal(new[] { 10, 10, 110, 110 }, new[] { w.m_screen_rect.left, w.m_screen_rect.top, w.m_screen_rect.right, w.m_screen_rect.bottom });
			Assert.Equal(new[] { 50, 50 }, new[] { w.m_screen_clip_rect.left, w.m_screen_clip_rect.top });
			Assert.Equal(15, child.m_screen_rect.left);
		}
	}
}
