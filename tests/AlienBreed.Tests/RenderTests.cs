using System;
using AlienBreed;
using Sce.PlayStation.Core.Graphics;
using Xunit;

namespace AlienBreed.Tests
{
	// What the game hands the sprite batch: entities, more quads than one batch holds, wrapped text
	public class RenderTests
	{
		public RenderTests()
		{
			Play.boot();
			// Flushes anything a boot queued, so each test starts counting quads from an empty
			// batch.
			Sprites.EndSprites();	// from an empty batch
		}

		[Fact]
		public void anEntityWithAPlainBitmapDrawsAllOfIt()
		{
			new Entity(100, 100, 0, 0, new Texture2D(64, 32, false, PixelFormat.Rgba)).render();
			// 8 uv floats a quad (u, v for each corner); q is the last quad's first.
			int q = (Sprites.m_curquad - 1) * 8;
			Assert.Equal(new[] { 0.0f, 0.0f, 1.0f, 1.0f }, new[] { Sprites.m_uvs[q], Sprites.m_uvs[q + 1], Sprites.m_uvs[q + 4], Sprites.m_uvs[q + 3] });
			Entity.close();
		}

		[Fact]
		public void moreSpritesThanABatchHoldsAreDrawnInTurn()
		{
			for (int i = 0; i < 1100; i++)
				Sprites.AddSprite(null, i, 0, 1, 1);
			// A batch holds 1024 quads. 1100 sprites flush once at 1024 and leave 76 queued.
			Assert.Equal(1100 - 1024, Sprites.m_curquad);
			// 12 vertex floats a quad; the last queued quad's first x is the last sprite's, 1099.
			Assert.Equal(1099.0f, Sprites.m_vertices[(Sprites.m_curquad - 1) * 12]);
			Sprites.EndSprites();
		}

		[Fact]
		public void aWordWiderThanItsLineIsBrokenAndItsTextEnds()
		{
			// all of it above the top: every line is clipped, so it reports all clipped
			Assert.True(Game.m_font.print2BreakClip(0, -100000, 32, 32, 64, "ABCDEFGHIJKLMNOP", 0, 544));
		}
	}
}
