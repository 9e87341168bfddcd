/*
 * Draws debug text with one sprite per character from a single font texture whose UVs assume a
 * 128x64 grid of 8-pixel cells. The static constructor maps each character of the order string to
 * its cell index and cell corner. DebugString then uses that index to find each character's width
 * and UVs.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
 
namespace AlienBreed
{
	public class DebugFont
	{
		static string SFontOrderS;
		static byte[] SFontWidth;
		static byte[] OrderConv;
		static float[] UVs;
		static Texture2D mFontTexture;

		static DebugFont()
		{
			SFontOrderS = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\0";
			SFontWidth = new byte[] { 3,1,3,5,5,5,5,1,2,2,5,5,2,5,2,5,5,3,5,5,5,5,5,5,5,5,2,2,4,5,4,5,5,5,5,5,5,5,5,5,5,3,5,5,5,5,5,5,5,5,5,5,5,5,5,5,5,5,5,3,5,3,5,5,3,4,4,3,4,4,3,4,4,1,3,4,1,5,4,4,4,4,3,4,3,4,4,5,5,4,4,3,1,3,5,5,5,5,5,5,3,5,5,5,5,3,5,5,4,4,2,4,4,4,4,2,4,4,4,0 };
			char[] str = SFontOrderS.ToCharArray();
			// Characters missing from the order string keep index 0, which is the space cell.
			OrderConv = new byte[256];
			UVs = new float[512];

			int i = 0;
			float u = 0f;
			float v = 0f;

			// Walks the string up to its '\0' terminator, filling 16 cells per row. For example,
			// index 17 ('1') gets u 8/128 and v 8/64.
			while (str[i] != 0)
			{
				int c = str[i];

				OrderConv[c] = (byte)i;

				UVs[i * 2 + 0] = u / 128.0f;
				UVs[i * 2 + 1] = v / 64.0f;

				u += 8;

				if (u >= 128)
				{
					u = 0;
					v += 8;
				}

				i++;
			}

			mFontTexture = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/Data/smallfont-sorted.png", false);
		}

		public static void DebugString(string text, int x, int y)
		{
			char[] chars = text.ToCharArray();

			x += AppMain.m_X;
			y += AppMain.m_Y;

			int i;
			for (i = 0; i < text.Length; i++)
			{
				int glyph = OrderConv[chars[i]];
				// Each glyph is its table width plus one, times 16, pixels wide. For example,
				// width 5 gives a 96-pixel sprite with a UV width of 6/128.
				Sprites.AddSprite(mFontTexture, x, y, (SFontWidth[glyph] + 1) * 16, 112, UVs[glyph * 2 + 0], UVs[glyph * 2 + 1], ((float)SFontWidth[glyph] + 1) / 128.0f, 0.109375f);

				x += (SFontWidth[glyph] + 1) * 16;
			}
		}
	}
}
