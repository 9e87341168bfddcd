/*
 * Checks how ViewManager maps virtual and world coordinates onto the 960x544 screen. The
 * constructor re-runs AppMain and ViewManager initialisation, so each test starts from fresh
 * static state.
 */
using System;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	public class ViewManagerTests
	{
		public ViewManagerTests()
		{
			AppMain.Initialize();
			ViewManager.initialise();
		}

		[Fact]
		public void virtualScreenTakesItsWidthFromTheScreensAspect()
		{
			// A width of -1 takes the width from the screen's aspect: 3072 * 960 / 544 = 5421
			// after integer division.
			ViewManager.initialiseVirtualScreen(-1, 3072);
			ViewManager.setTopLeft(0, 0);
			iRect r = new iRect();
			ViewManager.getClippingRegion(r);
			Assert.Equal(3072 * 960 / 544, r.right);
			Assert.Equal(3072, r.bottom);
		}

		[Fact]
		public void cameraCentresOnThePlayerAndStaysInsideTheWorld()
		{
			Assert.Equal(1, ViewManager.initialiseGameScreen());
			ViewManager.setWorldExtents(1600, 1000);
			iRect r = new iRect();

			ViewManager.setCentre(800, 500);
			ViewManager.getClippingRegion(r);
			// A 480x272 view centred on (800,500) spans 560..1040 by 364..636.
			Assert.Equal(new[] { 560, 364, 1040, 636 }, new[] { r.left, r.top, r.right, r.bottom });

			ViewManager.setCentre(10, 990);
			ViewManager.getClippingRegion(r);
			// A centre near the bottom-left corner is clamped, so the view sits flush with x 0 and
			// the 1000-pixel bottom of the world.
			Assert.Equal(new[] { 0, 728, 480, 1000 }, new[] { r.left, r.top, r.right, r.bottom });

			ViewManager.setCentre(1590, 10);
			ViewManager.getClippingRegion(r);
			Assert.Equal(new[] { 1120, 0 }, new[] { r.left, r.top });
		}

		[Fact]
		public void coordsToScreenScalesAVirtualRectangleToPixels()
		{
			ViewManager.initialiseVirtualScreen(-1, 3072);
			ViewManager.setTopLeft(0, 0);
			int x = 1355, y = 1536, w = 2710, h = 768;
			ViewManager.CoordsToScreen(ref x, ref y, ref w, ref h);
			// Each value is scaled by 544/3072 and truncated: 1355 becomes 239.9 and then 239, and
			// 1536 becomes 272.
			Assert.Equal(new[] { 239, 272, 479, 136 }, new[] { x, y, w, h });
		}
	}
}
