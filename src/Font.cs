/*
 * Draws bitmap-font text as sprites, one per glyph, from a glyph table packed into a single
 * texture. A Font is built from a FONTDEF whose glyph array ends in a '\0' entry. The constructor
 * files each glyph by character code and gives all digits the spacing of '0'. The print methods
 * then look each character up, work out its texture coordinates and screen rectangle, and pass
 * them to Sprites.AddSprite. print2Break, print2BreakClip and getHeight2Break share one wrapping
 * scheme: measure up to the last space that fits, draw or count that span, then skip the break
 * space or one CR, LF or CRLF.
 */
using System.Runtime.InteropServices;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;


namespace AlienBreed
{	
	public class Font
	{
		/// <summary>
		/// One glyph: its source rectangle in the texture (m_x, m_y, m_w, m_h), plus m_a and m_c.
		/// m_a is added to the draw position before the glyph, and m_c is added to the advance
		/// after it. m_propwidth is the advance width and starts equal to m_w.
		/// </summary>
		public class FCHAR
		{
			public char m_char;
			public int m_x, m_y;
			public int m_w, m_h;
			public int m_a, m_c;
			/// <summary>
			/// The Font constructor overwrites this: it resets it to m_w and, for digits, sets it
			/// to the width of '0'. FCHAR is a class, so these writes land in the FONTDEF's own
			/// objects.
			/// </summary>
			public int m_propwidth;
		
			public FCHAR(char mchar,int mx, int my, int mw, int mh, int ma, int mc)
			{
				this.m_char = mchar;
				this.m_x = mx;
				this.m_y = my;
				this.m_w = mw;
				this.m_h = mh;
				this.m_a = ma;
				this.m_c = mc;
				this.m_propwidth = mw;
			}
		}

		/// <summary>
		/// m_fchars must end with an entry whose m_char is '\0', which the Font constructor stops
		/// on. The first entry's m_h is used as the line height by every method. m_texture_w and
		/// m_texture_h turn texel coordinates into 0 to 1 texture coordinates.
		/// </summary>
		public class FONTDEF
		{
			public string m_bmpname;
			public FCHAR[] m_fchars;
			public int m_texture_w;
			public int m_texture_h;

			public FONTDEF(string mbmpname, FCHAR[] mfchars, int mtexture_w, int mtexture_h)
			{
				this.m_bmpname = mbmpname;
				this.m_fchars = mfchars;
				this.m_texture_w = mtexture_w;
				this.m_texture_h = mtexture_h;
			}
		}

		public enum VAlign
		{
			VAlign_Top,
			VAlign_Centre,
			VAlign_Bottom,
			/// <summary>
			/// VAlign_Cnt falls to the default case, so it lays out like Top.
			/// </summary>
			VAlign_Cnt,
		}

		/// <summary>
		/// printSubPixel and print2 use this to lift the line by half or all of the first glyph's
		/// height. print2Break and print2BreakClip ignore it.
		/// </summary>
		public VAlign m_valign;

		public enum HAlign
		{
			HAlign_Left,
			HAlign_Centre,
			HAlign_Right,
			/// <summary>
			/// HAlign_Cnt falls to the default case, so it lays out like Left.
			/// </summary>
			HAlign_Cnt,
		}

		/// <summary>
		/// print2, print2Break and print2BreakClip use this to shift each line left by its whole or
		/// half measured width. printSubPixel ignores it.
		/// </summary>
		public HAlign m_halign;
		
		private Texture2D m_texture;
		private FONTDEF m_fontdef;
		/// <summary>
		/// Glyph lookup by character code. It points at this font's own m_chartab_array or, for a
		/// copy, at the source's array. Text characters index it directly, so their codes must be
		/// below 256.
		/// </summary>
		private FCHAR[] m_chartab;
		/// <summary>
		/// '\0' means proportional spacing. Otherwise, if that character has a glyph, every glyph
		/// advances by that glyph's m_propwidth and is centred within it.
		/// </summary>
		private char m_monospace_chr;
		private FCHAR[] m_chartab_array = new FCHAR[256];
		
	
		/// <summary>
		/// Fixed-point shift for the scale factors given to print2, print2Break, print2BreakClip,
		/// getHeight2 and getHeight2Break. With the default 5, a factor of 32 draws glyphs at texel
		/// size and 16 draws them at half size.
		/// </summary>
		public int m_subpixel_shift;
		/// <summary>
		/// True for fonts made by the copy constructor, which share another font's texture and
		/// table, and false for fonts loaded from a FONTDEF.
		/// </summary>
		private bool m_is_instance;

		/// <summary>
		/// Leaves every field at its default, so m_chartab and m_fontdef stay null and
		/// m_subpixel_shift is 0 until they are assigned.
		/// </summary>
		public Font()
		{
			
		}

		// share texture, fontdef, chartab
		public Font(Font src)
		{
			// Alignment, monospace character and shift are plain fields, so this font can change
			// them without affecting src. m_chartab refers to src's table, not to this object's
			// own m_chartab_array.
			this.m_valign = src.m_valign;
			this.m_halign = src.m_halign;
			this.m_texture = src.m_texture;
			this.m_fontdef = src.m_fontdef;
			this.m_chartab = src.m_chartab;
			this.m_monospace_chr = src.m_monospace_chr;
			this.m_subpixel_shift = src.m_subpixel_shift;
			this.m_is_instance = true;
		}

		/// <summary>
		/// Called by the FONTDEF constructor; the copy constructor takes these values from its
		/// source instead.
		/// </summary>
		void reset()
		{
			this.m_monospace_chr = (char)(0);
			this.m_valign = VAlign.VAlign_Top;
			this.m_halign = HAlign.HAlign_Left;
			this.m_subpixel_shift = 5;
		}

		/// <summary>
		/// texture_name_format is appended to the bitmap name under /Application/ui/, so a suffix
		/// of ".png" with a750_97_fnt builds /Application/ui/a750_97.png. When it is null, no
		/// texture is created and m_texture stays null.
		/// </summary>
		public Font(FONTDEF fd, string texture_name_format = null)
		{
			this.reset();

			this.m_is_instance = false;
			this.m_fontdef = fd;

			if(texture_name_format != null)
			{
				this.m_texture = new Texture2D("/Application/ui/" + fd.m_bmpname + texture_name_format, false);
			}
		
			// Walks the glyph array until the '\0' terminator and files each entry under its
			// character code. A later entry for the same character replaces an earlier one.
			int i = 0;
			while(true)
			{
				FCHAR fc = fd.m_fchars[i];

				if(fc.m_char == 0)
				{
					break;
				}
			
				this.m_chartab_array[fc.m_char] = fc;
				// Resetting m_propwidth here makes building a second Font from the same shared
				// FONTDEF give the same values, since the digit pass below rewrites it.
				fc.m_propwidth = fc.m_w;

				i++;
			}
			this.m_chartab = this.m_chartab_array;

			// Gives every digit the advance, left bearing and trailing gap of '0', so all digits
			// advance by the same amount. For a750_97, '1' (m_w 22) gets m_propwidth 34 and m_a 1.
			// It is drawn (34 - 22) >> 1 = 6 plus 1 = 7 texels into its cell.
			if(this.m_chartab['0'] != null)
			{
				for(i = '0'; i <= '9'; i++)
				{
					if(this.m_chartab[i] != null)
					{
						this.m_chartab[i].m_propwidth = this.m_chartab['0'].m_w;
						this.m_chartab[i].m_a = this.m_chartab['0'].m_a;
						this.m_chartab[i].m_c = this.m_chartab['0'].m_c;
					}
				}
			}
		}

		/// <summary>
		/// Draws one unwrapped line, working in sixteenths of a pixel: x, y and the result use
		/// those units. w and h scale by 1/64 of a sixteenth per texel, so 1024 draws glyphs at
		/// texel size.
		/// </summary>
		public int printSubPixel(int x, int y, int w, int h, string txt)
		{
			int i = 0;

			int mcx = x;
			int mcy = y;

			float u = 0.0f;
			float v = 0.0f;
			float su = 0.0f;
			float sv = 0.0f;

			switch(this.m_valign)
			{
				case VAlign.VAlign_Centre:
					// This is half the first glyph's scaled height (>> 7 rather than >> 6).
					// Example: m_h 112 with h 1024 gives 896 sixteenths, which is 56 pixels.
					// Bottom lifts by the full height.
					mcy -= ((this.m_fontdef.m_fchars[0].m_h * h) >> 7);
					break;

				case VAlign.VAlign_Bottom:
					mcy -= ((this.m_fontdef.m_fchars[0].m_h * h) >> 6);
					break;

				case VAlign.VAlign_Top:
				default:
					break;
			}

			while(true)
			{
				// Stops at the end of txt or at an embedded '\0'. Characters with no glyph are
				// skipped without advancing.
				if(i == txt.Length)
				{
					break;
				}

				int ax, ay;
				int c = (int)(txt[i++]);

				if(c == 0)
				{
					break;
				}
			
				FCHAR fc = this.m_chartab[c];

				if(fc != null)
				{
					// Texture coordinates are the glyph rectangle divided by the texture size. For
					// example, '0' spans u from 488/1024 to (488 + 34)/1024.
					u = (float)(fc.m_x) / (float)(this.m_fontdef.m_texture_w);
					v = (float)(fc.m_y) / (float)(this.m_fontdef.m_texture_h);
					su = (float)(fc.m_w) / (float)(this.m_fontdef.m_texture_w);
					sv = (float)(fc.m_h) / (float)(this.m_fontdef.m_texture_h);

					// With w = 1024, '0' (m_w 34) gives ax = 34 * 1024 >> 6 = 544 sixteenths, and
					// tw = 544 >> 4 = 34 pixels.
					ax = fc.m_w * w >> 6;
					ay = fc.m_h * h >> 6;
					int mma = fc.m_a * w >> 6;
					int mmc = fc.m_c * w >> 6;

					int mmw;

					// In monospace mode the cell width comes from the monospace glyph, but the
					// trailing gap mmc still comes from the current glyph.
					if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
					{
						mmw = this.m_chartab[this.m_monospace_chr].m_propwidth * w >> 6;
					}
					else
					{
						mmw = fc.m_propwidth * w >> 6;
					}

					// Centres the glyph in its cell: mx is half the gap between cell width and
					// glyph width, and the left bearing mma is added after it.
					int mx = (mmw - ax) >> 1;
					// + binds tighter than >>, so the whole sum is converted from sixteenths to
					// pixels.
					int	tx = mcx + mx + mma >> 4;
					int ty = mcy >> 4;
					int tw = ax >> 4;
					int th = ay >> 4;
					
					
					Sprites.AddSprite(this.m_texture, tx, ty, tw, th, u, v, su, sv);

					// The cursor moves by cell width plus trailing gap. The bearing only moves the
					// drawn glyph, not the cursor.
					mcx += mmw + mmc;
				}				
			}

			// The advance in sixteenths of a pixel, with each scaled term rounded down separately.
			return(mcx - x);
		}

		/// <summary>
		/// Draws one line at pixel position x, y, with scale factors w and h in units of 1 / (1
		/// &lt;&lt; m_subpixel_shift). A first pass totals the line's width in texels so m_halign
		/// can move the start; a second pass draws. Returns that unscaled texel width.
		/// </summary>
		public int print2(int x, int y, int w, int h, string txt)
		{
			int i = 0;
			int cnt = 0;

			while(cnt != txt.Length)
			{
				int c = (int)(txt[cnt++]);

				if(c == 0)
				{
					break;
				}
			
				FCHAR fc = this.m_chartab[c];

				if(fc != null)
				{
					if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
					{
						i += (this.m_chartab[this.m_monospace_chr].m_propwidth + this.m_chartab[this.m_monospace_chr].m_c);
					}
					else
					{
						// Each glyph counts its advance plus its trailing gap, both in texels.
						i += (fc.m_propwidth + fc.m_c);
					}
				}				
			}

			int mcx = 0;
			int mcy = 0;

			float u = 0.0f;
			float v = 0.0f;
			float su = 0.0f;
			float sv = 0.0f;


			switch(this.m_valign)
			{
				case VAlign.VAlign_Centre:
					// Offsets are in texels and are scaled along with the glyph below. Centre with
					// m_h 112 moves the line up 56 texels, which is 56 pixels at factor 32.
					mcy -= (this.m_fontdef.m_fchars[0].m_h >> 1);
					break;

				case VAlign.VAlign_Bottom:
					mcy -= this.m_fontdef.m_fchars[0].m_h;
					break;

				case VAlign.VAlign_Top:
				default:
					break;
			}

			switch(this.m_halign)
			{
				case HAlign.HAlign_Centre:
					// Example: "10" measures 36 + 36 = 72 texels, since both digits carry '0'
					// width 34 and gap 2. Centre therefore starts mcx at -36.
					mcx -= (i >> 1);
					break;

				case HAlign.HAlign_Right:
					mcx -= i;
					break;

				case HAlign.HAlign_Left:
				default:
					break;
			}

			cnt = 0;

			while(true)
			{
				if(cnt == txt.Length)
				{
					break;
				}

				int c = (int)(txt[cnt++]);

				if(c == 0)
				{
					break;
				}
			
				FCHAR fc = this.m_chartab[c];

				if(fc != null)
				{
					u = (float)(fc.m_x) / (float)(this.m_fontdef.m_texture_w);
					v = (float)(fc.m_y) / (float)(this.m_fontdef.m_texture_h);
					su = (float)(fc.m_w) / (float)(this.m_fontdef.m_texture_w);
					sv = (float)(fc.m_h) / (float)(this.m_fontdef.m_texture_h);

					int width = fc.m_w;
					int ma = fc.m_a;
					int	mc = fc.m_c;
					int mpw;

					if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
					{
						mpw = this.m_chartab[this.m_monospace_chr].m_propwidth;
					}
					else
					{
						mpw = fc.m_propwidth;
					}

					int mx = (mpw - width) >> 1;
					int	tx = mcx + mx + ma;
					int ty = mcy;
					int tw = width;
					int th = fc.m_h;

					// Scaling comes after positioning in texels. In the "10" example with shift 5
					// and w = 32, '1' sits at -36 + 6 + 1 = -29, so tx = x + (-29 * 32 >> 5) = x -
					// 29.
					tx = x + ((tx * w) >> this.m_subpixel_shift);
					ty = y + ((ty * h) >> this.m_subpixel_shift);
					tw = (tw * w) >> this.m_subpixel_shift;
					th = (th * h) >> this.m_subpixel_shift;

					Sprites.AddSprite(this.m_texture, tx, ty, tw, th, u, v, su, sv);

					mcx += (mpw + mc);
				}				
			}
		
			// Unscaled texel width; (i * w) >> m_subpixel_shift converts it to pixels.
			return(i);
		}

		
		
		/// <summary>
		/// Draws word-wrapped text. Lines break at the last space that fits within space pixels, at
		/// CR, LF or CRLF, and at '\0' or the end of txt. total_chars caps how many characters from
		/// the start of txt may be drawn: 0 draws nothing and returns 0, and a negative value means
		/// all of txt. Returns the number of lines begun, negated when drawing stopped at that cap.
		/// </summary>
		public int print2Break(int x, int y, int w, int h, int space, string txt, int total_chars = -1)
		{
			int cnt = 0;
		
			if(total_chars == 0)
			{
				return 0;
			}
			
			if(total_chars < 0)
			{
				total_chars = txt.Length;
			}

			// Converts the pixel limit into texels at this scale, so it compares with the texel
			// widths summed below. For example, 320 pixels at w = 16 with shift 5 allows 640
			// texels.
			space = (space << this.m_subpixel_shift) / w;
		
			bool end = false;

			int lines = 0;

			do
			{	
				int len = 0;
				int letstart = 0, stlen = 0, lastletend = 0, i;

				lines++;

				// Measuring pass. It records the position (letstart) and the width before it
				// (stlen) of the latest space, and on overflow rolls the line back to that space.
				// lastletend is how many characters the drawing pass may take.
				for(i = 0; true; )
				{
					if(i + cnt == txt.Length)
					{
						lastletend = i;
						break;
					}

					int c = (int)(txt[i+cnt]);
					if(c == 0)
					{
						lastletend = i;
						break;
					}

					if(c == 13 || c == 10)
					{
						lastletend = i;
						break;
					}

					if(c == ' ')
					{
						letstart = i;
						stlen = len;
					}

					i++;

					FCHAR fc = this.m_chartab[c];
					
					if(fc != null)
					{
						if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
						{
							len += (this.m_chartab[this.m_monospace_chr].m_propwidth + this.m_chartab[this.m_monospace_chr].m_c);
						}
						else
						{
							len += (fc.m_propwidth + fc.m_c);
						}
					}	

					// With no space after the line's first character, letstart is 0. The drawing
					// pass still takes one character, because its stop check follows the draw. An
					// unbreakable word is therefore laid out one character per line until the rest
					// fits.
					if(len > space)
					{
						lastletend = letstart;
						len = stlen;
						break;
					}
				}

				int mcx = 0;
				int mcy = 0;

				float u = 0.0f;
				float v = 0.0f;
				float su = 0.0f;
				float sv = 0.0f;

				switch(this.m_halign)
				{
					case HAlign.HAlign_Centre:
						mcx -= (len >> 1);
						break;

					case HAlign.HAlign_Right:
						mcx -= len;
						break;

					case HAlign.HAlign_Left:
					default:
						break;
				}

				i = 0;

				while(true)
				{
					// Checked before each character, so drawing stops at index total_chars counted
					// from the start of txt. That count includes spaces and line breaks skipped on
					// earlier lines.
					if(i + cnt > txt.Length || (i + cnt) >= (total_chars))
					{
						return(-lines);
					}
				
					if(i + cnt == txt.Length)
					{
						end = true;
						break;
					}


					int c = (int)(txt[i+cnt]);

					if(c == 0)
					{
						end = true;
						break;
					}

					if(c == 13 || c == 10)
					{
						break;
					}

					i++;

					FCHAR fc = this.m_chartab[c];

					if(fc != null)
					{
						u = (float)(fc.m_x) / (float)(this.m_fontdef.m_texture_w);
						v = (float)(fc.m_y) / (float)(this.m_fontdef.m_texture_h);
						su = (float)(fc.m_w) / (float)(this.m_fontdef.m_texture_w);
						sv = (float)(fc.m_h) / (float)(this.m_fontdef.m_texture_h);

						int width = fc.m_w;
						int ma = fc.m_a;
						int	mc = fc.m_c;
						int mpw;

						if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
						{
							mpw = this.m_chartab[this.m_monospace_chr].m_propwidth;
						}
						else
						{
							mpw = fc.m_propwidth;
						}

						int mx = (mpw - width) >> 1;
						int	tx = mcx + mx + ma;
						int ty = mcy;
						int tw = width;
						int th = fc.m_h;

						tx = x + ((tx * w) >> this.m_subpixel_shift);
						ty = y + ((ty * h) >> this.m_subpixel_shift);
						tw = (tw * w) >> this.m_subpixel_shift;
						th = (th * h) >> this.m_subpixel_shift;

						Sprites.AddSprite(this.m_texture, tx, ty, tw, th, u, v, su, sv);

						mcx += (mpw + mc);
					}

					// The line ends after lastletend characters; the space or line break at that
					// point is consumed below.
					if(i >= lastletend)
					{
						break;
					}
				}

				cnt += i;

				// Skips exactly one line break, treating CR followed by LF as one, or else every
				// space at the wrap point, so the next line starts on visible text.
				if(cnt < txt.Length)
				{
					if(txt[cnt] == '\n' || txt[cnt] == '\r')
					{
						// cr / lf support 
						if(cnt + 1 < txt.Length)
						{
							if(txt[cnt] == '\r' && txt[cnt + 1] == '\n')
							{
								cnt++;
							}
						}

						cnt++;
					}
					else
					{
						while((cnt < txt.Length) && (txt[cnt] == ' '))
						{
							cnt++;
						}
					}

					// Line pitch is the first glyph's height scaled by h, the same value
					// getHeight2(h) returns.
					y += (this.m_fontdef.m_fchars[0].m_h * h) >> this.m_subpixel_shift;
				}
			}while(!end && (cnt < txt.Length && txt[cnt] != 0));

			return(lines);
		}

		/// <summary>
		/// Example: m_h 112 with yfactor 32 and the default shift gives 112; yfactor 16 gives 56.
		/// </summary>
		public int getHeight2(int yfactor)
		{
			return((this.m_fontdef.m_fchars[0].m_h * yfactor) >> this.m_subpixel_shift);
		}

		/// <summary>
		/// Measures txt in printSubPixel's units. Each glyph adds its advance plus trailing gap,
		/// scaled by w / 64 and rounded down per glyph, so w = 1024 yields sixteenths of a pixel.
		/// For example, '0' adds (34 + 2) * 1024 &gt;&gt; 6 = 576, which is 36 pixels.
		/// </summary>
		public int getLenSubPixel(int w, int h, string txt)
		{
			int i = 0;
			int lenpixel = 0;
		
			while(true)
			{
				if(i >= txt.Length)
				{
					break;
				}

				int c = (int)(txt[i++]);

				if(c == 0)
				{
					break;
				}
			
				FCHAR fc = this.m_chartab[c];

				if(fc != null)
				{
					if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
					{
						lenpixel += (((this.m_chartab[this.m_monospace_chr].m_propwidth + this.m_chartab[this.m_monospace_chr].m_c) * w) >> 6);
					}
					else
					{
						lenpixel += (((fc.m_propwidth + fc.m_c) * w) >> 6);
					}
				}				
			}

			return(lenpixel);
		}

		/// <summary>
		/// Wraps and draws like print2Break, but with no character cap or line count, and only
		/// draws lines that overlap topy to boty in pixels. Returns true when no glyph was drawn.
		/// Returns false as soon as a line with a glyph starts below boty, and nothing after it is
		/// drawn.
		/// </summary>
		public bool print2BreakClip(int x, int y, int w, int h, int space, string txt, int topy=0, int boty=480)
		{
			bool all_clipped = true;
			int cnt = 0;
			space = (space << this.m_subpixel_shift) / w;
							
			bool end = false;

			do
			{
				int len = 0;
				int letstart = 0, stlen = 0, lastletend = 0, i;

				for(i = 0; true; )
				{
					if(i + cnt == txt.Length)
					{
						lastletend = i;
						break;
					}

					int c = (int)(txt[i+cnt]);
					if(c == 0)
					{
						lastletend = i;
						break;
					}

					if(c == 13 || c == 10)
					{
						lastletend = i;
						break;
					}

					if(c == ' ')
					{
						letstart = i;
						stlen = len;
					}

					i++;

					FCHAR fc = this.m_chartab[c];
					
					if(fc != null)
					{
						if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
						{
							len += (this.m_chartab[this.m_monospace_chr].m_propwidth + this.m_chartab[this.m_monospace_chr].m_c);
						}
						else
						{
							len += (fc.m_propwidth + fc.m_c);
						}
					}	

					if(len > space)
					{
						// When no usable space is found, the fallback here is 1 rather than 0.
						// This matters because cnt later advances by lastletend, not by the number
						// of characters drawn.
						lastletend = (letstart != 0) ? letstart : 1;
						len = stlen;
						break;
					}
				}

				int mcx = 0;
				int mcy = 0;

				float u = 0.0f;
				float v = 0.0f;
				float su = 0.0f;
				float sv = 0.0f;

				switch(this.m_halign)
				{
					case HAlign.HAlign_Centre:
						mcx -= (len >> 1);
						break;

					case HAlign.HAlign_Right:
						mcx -= len;
						break;

					case HAlign.HAlign_Left:
					default:
						break;
				}

				i = 0;

				while(true)
				{
					if(i + cnt > txt.Length)
					{
						return(all_clipped);
					}
				
					if(i + cnt == txt.Length)
					{
						end = true;
						break;
					}


					int c = (int)(txt[i+cnt]);

					if(c == 0)
					{
						end = true;
						break;
					}

					if(c == 13 || c == 10)
					{
						break;
					}

					i++;
										
					FCHAR fc = this.m_chartab[c];

					if(fc != null)
					{
						int width = fc.m_w;
						int ma = fc.m_a;
						int	mc = fc.m_c;
						int mpw;
						int ty = mcy;
						int th = fc.m_h;
						
						ty = y + ((ty * h) >> this.m_subpixel_shift);
						th = (th * h) >> this.m_subpixel_shift;
						
						// All glyphs on a line share ty, so the first glyph with an entry decides.
						// If it is below boty, the call ends; if the line is wholly above topy,
						// the rest of the line is skipped.
						if(ty > (boty))
						{
							return(false);
						}
						
						if(ty + th < topy)
						{
							break;
						}
						
						// Cleared only once a glyph passes both clip tests and is drawn.
						all_clipped = false;

						u = (float)(fc.m_x) / (float)(this.m_fontdef.m_texture_w);
						v = (float)(fc.m_y) / (float)(this.m_fontdef.m_texture_h);
						su = (float)(fc.m_w) / (float)(this.m_fontdef.m_texture_w);
						sv = (float)(fc.m_h) / (float)(this.m_fontdef.m_texture_h);
			
			
						if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
						{
							mpw = this.m_chartab[this.m_monospace_chr].m_propwidth;
						}
						else
						{
							mpw = fc.m_propwidth;
						}

						int mx = (mpw - width) >> 1;
						int tx = mcx + mx + ma;
						int tw = width;

						tx = x + ((tx * w) >> this.m_subpixel_shift);
						tw = (tw * w) >> this.m_subpixel_shift;

						Sprites.AddSprite(this.m_texture, tx, ty, tw, th, u, v, su, sv);

						mcx += (mpw + mc);
					}

					if(i >= lastletend)
					{
						break;
					}
				}

				// Advancing by lastletend rather than i keeps a line skipped above topy from being
				// read again, since its drawing loop stopped early.
				cnt += lastletend;

				if(cnt < txt.Length)
				{
					if(txt[cnt] == '\n' || txt[cnt] == '\r')
					{
						// cr / lf support 
						if(cnt + 1 < txt.Length)
						{
							if(txt[cnt] == '\r' && txt[cnt + 1] == '\n')
							{
								cnt++;
							}
						}

						cnt++;
					}
					else
					{
						while((cnt < txt.Length) && (txt[cnt] == ' '))
						{
							cnt++;
						}
					}

					y += (this.m_fontdef.m_fchars[0].m_h * h) >> this.m_subpixel_shift;
				}
			}while(!end && (cnt < txt.Length && txt[cnt] != 0));
		
			return(all_clipped);
		}
		
		/// <summary>
		/// Counts the lines print2Break would produce for the same text, width limit and scale,
		/// without drawing; xfactor plays the role of w. Null text, empty text or text starting
		/// with '\0' gives 0.
		/// </summary>
		public int getHeight2Break(int xfactor, int space, string txt)
		{
			int cnt = 0;
		
			if(txt == null || txt.Length == 0 || txt[0] == 0)
			{
				return(0);
			}
			
			
			space = (space << this.m_subpixel_shift) / xfactor;
		
			bool end = false;

			int lines = 0;

			do
			{	
				int len = 0;
				// Only the break position is needed here, so the width before the last space is
				// not kept.
				int letstart = 0, lastletend = 0, i;

				lines++;

				for(i = 0; true; )
				{
					if(i + cnt == txt.Length)
					{
						lastletend = i;
						break;
					}

					int c = (int)(txt[i+cnt]);
					if(c == 0)
					{
						lastletend = i;
						break;
					}

					if(c == 13 || c == 10)
					{
						lastletend = i;
						break;
					}

					if(c == ' ')
					{
						letstart = i;
					}

					i++;

					FCHAR fc = this.m_chartab[c];
					
					if(fc != null)
					{
						if(this.m_monospace_chr != '\0' && this.m_chartab[this.m_monospace_chr] != null)
						{
							len += (this.m_chartab[this.m_monospace_chr].m_propwidth + this.m_chartab[this.m_monospace_chr].m_c);
						}
						else
						{
							len += (fc.m_propwidth + fc.m_c);
						}
					}	

					if(len > space)
					{
						lastletend = letstart;
						break;
					}
				}

				
				i = 0;

				// Steps over the characters print2Break would draw on this line, only to find
				// where the line ends.
				while(true)
				{										
					if(i + cnt == txt.Length)
					{
						end = true;
						break;
					}
					
					int c = (int)(txt[i+cnt]);
					
					if(c == 0)
					{
						end = true;
						break;
					}

					if(c == 13 || c == 10)
					{
						break;
					}

					i++;

					if(i >= lastletend)
					{
						break;
					}
				}

				cnt += i;

				if(cnt < txt.Length)
				{
					if(txt[cnt] == '\n' || txt[cnt] == '\r')
					{
						// cr / lf support 
						if(cnt + 1 < txt.Length)
						{
							if(txt[cnt] == '\r' && txt[cnt + 1] == '\n')
							{
								cnt++;
							}
						}

						cnt++;
					}
					else
					{
						while((cnt < txt.Length) && (txt[cnt] == ' '))
						{
							cnt++;
						}
					}
				}
			}while(!end && (cnt < txt.Length && txt[cnt] != 0));

			return(lines);
		}

		
		/// <summary>
		/// Glyph table for a750_97_fnt, with each entry in FCHAR order (character, x, y, w, h, a,
		/// c) against a 1024 by 1024 texture. Every glyph entry is 112 texels high, so the first
		/// entry gives a 112-texel line height. The final all-zero entry is the terminator the
		/// constructor stops on.
		/// </summary>
		private static FCHAR[] a750_97_chars =
		{
			new FCHAR(' ',1, 1, 7, 112, -1, 17),
			new FCHAR('!',9, 1, 14, 112, 6, 5),
			new FCHAR('"',24, 1, 27, 112, 2, 2),
			new FCHAR('#',52, 1, 54, 112, 2, 2),
			new FCHAR('$',107, 1, 33, 112, 1, 0),
			new FCHAR('%',141, 1, 59, 112, -1, 0),
			new FCHAR('&',201, 1, 46, 112, 0, 1),
			new FCHAR('\'',248, 1, 14, 112, 2, 2),
			new FCHAR('(',263, 1, 26, 112, 1, 0),
			new FCHAR(')',290, 1, 25, 112, -1, 3),
			new FCHAR('*',316, 1, 38, 112, 1, 2),
			new FCHAR('+',355, 1, 48, 112, 0, 3),
			new FCHAR(',',404, 1, 14, 112, 1, 3),
			new FCHAR('-',419, 1, 23, 112, 1, 2),
			new FCHAR('.',443, 1, 14, 112, 1, 3),
			new FCHAR('/',458, 1, 29, 112, -1, -1),
			new FCHAR('0',488, 1, 34, 112, 1, 2),
			new FCHAR('1',523, 1, 22, 112, 5, 10),
			new FCHAR('2',546, 1, 34, 112, 1, 2),
			new FCHAR('3',581, 1, 33, 112, 1, 3),
			new FCHAR('4',615, 1, 38, 112, -1, 0),
			new FCHAR('5',654, 1, 33, 112, 1, 3),
			new FCHAR('6',688, 1, 33, 112, 1, 3),
			new FCHAR('7',722, 1, 32, 112, 2, 3),
			new FCHAR('8',755, 1, 34, 112, 1, 2),
			new FCHAR('9',790, 1, 33, 112, 1, 3),
			new FCHAR(':',824, 1, 14, 112, 6, 2),
			new FCHAR(';',839, 1, 14, 112, 6, 2),
			new FCHAR('<',854, 1, 56, 112, 3, 4),
			new FCHAR('=',911, 1, 55, 112, -3, -1),
			new FCHAR('>',967, 1, 55, 112, 4, 4),
			new FCHAR('?',1, 114, 31, 112, 3, 1),
			new FCHAR('@',33, 114, 76, 112, 13, 13),
			new FCHAR('A',110, 114, 37, 112, -1, -1),
			new FCHAR('B',148, 114, 33, 112, 2, 2),
			new FCHAR('C',182, 114, 35, 112, 1, 3),
			new FCHAR('D',218, 114, 33, 112, 1, 3),
			new FCHAR('E',252, 114, 29, 112, 2, 0),
			new FCHAR('F',282, 114, 30, 112, 2, -1),
			new FCHAR('G',313, 114, 33, 112, 2, 2),
			new FCHAR('H',347, 114, 32, 112, 1, 4),
			new FCHAR('I',380, 114, 15, 112, 2, 3),
			new FCHAR('J',396, 114, 30, 112, -1, 2),
			new FCHAR('K',427, 114, 37, 112, 1, -1),
			new FCHAR('L',465, 114, 31, 112, 2, -2),
			new FCHAR('M',497, 114, 46, 112, 1, 4),
			new FCHAR('N',544, 114, 35, 112, 2, 2),
			new FCHAR('O',580, 114, 35, 112, 1, 3),
			new FCHAR('P',616, 114, 33, 112, 2, 0),
			new FCHAR('Q',650, 114, 35, 112, 1, 3),
			new FCHAR('R',686, 114, 35, 112, 2, 0),
			new FCHAR('S',722, 114, 32, 112, 1, 2),
			new FCHAR('T',755, 114, 36, 112, -1, 0),
			new FCHAR('U',792, 114, 35, 112, 1, 3),
			new FCHAR('V',828, 114, 39, 112, -2, -2),
			new FCHAR('W',868, 114, 52, 112, -2, -1),
			new FCHAR('X',921, 114, 37, 112, -2, 0),
			new FCHAR('Y',959, 114, 38, 112, -2, -1),
			new FCHAR('Z',1, 227, 32, 112, -1, 0),
			new FCHAR('[',34, 227, 22, 112, 4, 3),
			new FCHAR('\\',57, 227, 37, 112, -2, -4),
			new FCHAR(']',95, 227, 23, 112, 2, 4),
			new FCHAR('^',119, 227, 28, 112, -12, -12),
			new FCHAR('_',148, 227, 60, 112, -1, -1),
			new FCHAR('`',209, 227, 23, 112, -14, -5),
			new FCHAR('a',233, 227, 30, 112, 1, 2),
			new FCHAR('b',264, 227, 29, 112, 1, 3),
			new FCHAR('c',294, 227, 29, 112, 1, 1),
			new FCHAR('d',324, 227, 29, 112, 2, 2),
			new FCHAR('e',354, 227, 29, 112, 2, 2),
			new FCHAR('f',384, 227, 22, 112, -1, 1),
			new FCHAR('g',407, 227, 29, 112, 1, 3),
			new FCHAR('h',437, 227, 29, 112, 2, 2),
			new FCHAR('i',467, 227, 14, 112, 3, 3),
			new FCHAR('j',482, 227, 20, 112, -4, 4),
			new FCHAR('k',503, 227, 30, 112, 2, -1),
			new FCHAR('l',534, 227, 14, 112, 3, 3),
			new FCHAR('m',549, 227, 44, 112, 1, 4),
			new FCHAR('n',594, 227, 30, 112, 1, 2),
			new FCHAR('o',625, 227, 29, 112, 1, 3),
			new FCHAR('p',655, 227, 29, 112, 1, 3),
			new FCHAR('q',685, 227, 29, 112, 1, 3),
			new FCHAR('r',715, 227, 24, 112, 2, 0),
			new FCHAR('s',740, 227, 30, 112, 0, 1),
			new FCHAR('t',771, 227, 23, 112, -1, 0),
			new FCHAR('u',795, 227, 29, 112, 1, 3),
			new FCHAR('v',825, 227, 31, 112, -1, -1),
			new FCHAR('w',857, 227, 43, 112, -2, 0),
			new FCHAR('x',901, 227, 34, 112, -2, -1),
			new FCHAR('y',936, 227, 32, 112, -2, -1),
			new FCHAR('z',969, 227, 30, 112, -1, 0),
			new FCHAR('{',1, 340, 30, 112, 3, 3),
			new FCHAR('|',32, 340, 14, 112, 8, 7),
			new FCHAR('}',47, 340, 30, 112, 3, 3),
			new FCHAR('~',78, 340, 30, 112, -12, -14),
			new FCHAR('\u007F',109, 340, 49, 112, 2, 2),
			new FCHAR('\u0080',159, 340, 42, 112, 1, 2),
			new FCHAR('\u0081',202, 340, 49, 112, 2, 2),
			new FCHAR('\u0082',252, 340, 14, 112, 1, 3),
			new FCHAR('\u0083',267, 340, 53, 112, -1, 1),
			new FCHAR('\u0084',321, 340, 27, 112, 1, 3),
			new FCHAR('\u0085',349, 340, 80, 112, 10, 11),
			new FCHAR('\u0086',430, 340, 35, 112, -1, 1),
			new FCHAR('\u0087',466, 340, 74, 112, 1, 2),
			new FCHAR('\u0088',541, 340, 29, 112, -12, -13),
			new FCHAR('\u0089',571, 340, 49, 112, 2, 2),
			new FCHAR('\u008A',621, 340, 72, 112, -1, 1),
			new FCHAR('\u008B',694, 340, 21, 112, 7, 8),
			new FCHAR('\u008C',716, 340, 48, 112, 1, 0),
			new FCHAR('\u008D',765, 340, 49, 112, 2, 2),
			new FCHAR('\u008E',815, 340, 49, 112, 2, 2),
			new FCHAR('\u008F',865, 340, 49, 112, 2, 2),
			new FCHAR('\u0090',915, 340, 49, 112, 2, 2),
			new FCHAR('\u0091',965, 340, 14, 112, 2, 2),
			new FCHAR('\u0092',980, 340, 14, 112, 2, 2),
			new FCHAR('\u0093',995, 340, 27, 112, 3, 1),
			new FCHAR('\u0094',1, 453, 27, 112, 2, 2),
			new FCHAR('\u0095',29, 453, 32, 112, 2, 2),
			new FCHAR('\u0096',62, 453, 35, 112, 0, 2),
			new FCHAR('\u0097',98, 453, 55, 112, -3, -1),
			new FCHAR('\u0098',154, 453, 30, 112, -13, -13),
			new FCHAR('\u0099',185, 453, 85, 112, -3, 1),
			new FCHAR('\u009A',271, 453, 49, 112, 2, 2),
			new FCHAR('\u009B',321, 453, 22, 112, 7, 7),
			new FCHAR('\u009C',344, 453, 45, 112, 1, 3),
			new FCHAR('\u009D',390, 453, 49, 112, 2, 2),
			new FCHAR('\u009E',440, 453, 49, 112, 2, 2),
			new FCHAR('\u009F',490, 453, 38, 112, -2, -1),
			new FCHAR('\u00A0',529, 453, 7, 112, -1, 47),
			new FCHAR('¡',537, 453, 14, 112, 2, 6),
			new FCHAR('¢',552, 453, 30, 112, 1, 0),
			new FCHAR('£',583, 453, 48, 112, -1, 2),
			new FCHAR('¤',632, 453, 42, 112, 1, 2),
			new FCHAR('¥',675, 453, 49, 112, 2, 2),
			new FCHAR('¦',725, 453, 49, 112, 2, 2),
			new FCHAR('§',775, 453, 39, 112, 0, 2),
			new FCHAR('¨',815, 453, 26, 112, -10, -12),
			new FCHAR('©',842, 453, 71, 112, 0, 3),
			new FCHAR('ª',914, 453, 49, 112, 2, 2),
			new FCHAR('«',964, 453, 34, 112, 0, 1),
			new FCHAR('¬',1, 566, 69, 112, -2, 0),
			new FCHAR('\u00AD',71, 566, 49, 112, 2, 2),
			new FCHAR('®',121, 566, 71, 112, 0, 3),
			new FCHAR('¯',193, 566, 49, 112, 2, 2),
			new FCHAR('°',243, 566, 34, 112, -1, -10),
			new FCHAR('±',278, 566, 55, 112, -2, 0),
			new FCHAR('²',334, 566, 49, 112, 2, 2),
			new FCHAR('³',384, 566, 49, 112, 2, 2),
			new FCHAR('´',434, 566, 23, 112, -4, -15),
			new FCHAR('µ',458, 566, 56, 112, -1, 0),
			new FCHAR('¶',515, 566, 50, 112, 7, 12),
			new FCHAR('·',566, 566, 19, 112, 1, -1),
			new FCHAR('¸',586, 566, 23, 112, -9, -10),
			new FCHAR('¹',610, 566, 49, 112, 2, 2),
			new FCHAR('º',660, 566, 49, 112, 2, 2),
			new FCHAR('»',710, 566, 35, 112, 0, 0),
			new FCHAR('¼',746, 566, 49, 112, 2, 2),
			new FCHAR('½',796, 566, 49, 112, 2, 2),
			new FCHAR('¾',846, 566, 49, 112, 2, 2),
			new FCHAR('¿',896, 566, 31, 112, 0, 4),
			new FCHAR('À',928, 566, 37, 112, -1, -1),
			new FCHAR('Á',966, 566, 37, 112, -1, -1),
			new FCHAR('Â',1, 679, 37, 112, -1, -1),
			new FCHAR('Ã',39, 679, 37, 112, -2, 0),
			new FCHAR('Ä',77, 679, 37, 112, -1, -1),
			new FCHAR('Å',115, 679, 37, 112, -1, -1),
			new FCHAR('Æ',153, 679, 52, 112, -4, 1),
			new FCHAR('Ç',206, 679, 35, 112, 1, 3),
			new FCHAR('È',242, 679, 33, 112, -2, 0),
			new FCHAR('É',276, 679, 29, 112, 2, 0),
			new FCHAR('Ê',306, 679, 32, 112, 0, -1),
			new FCHAR('Ë',339, 679, 29, 112, 2, 0),
			new FCHAR('Ì',369, 679, 25, 112, -8, 3),
			new FCHAR('Í',395, 679, 23, 112, 2, -5),
			new FCHAR('Î',419, 679, 29, 112, -5, -4),
			new FCHAR('Ï',449, 679, 26, 112, -4, -2),
			new FCHAR('Ð',476, 679, 49, 112, 2, 2),
			new FCHAR('Ñ',526, 679, 35, 112, 2, 2),
			new FCHAR('Ò',562, 679, 35, 112, 1, 3),
			new FCHAR('Ó',598, 679, 35, 112, 1, 3),
			new FCHAR('Ô',634, 679, 35, 112, 1, 3),
			new FCHAR('Õ',670, 679, 35, 112, 1, 3),
			new FCHAR('Ö',706, 679, 35, 112, 1, 3),
			new FCHAR('×',742, 679, 49, 112, 2, 2),
			new FCHAR('Ø',792, 679, 42, 112, -2, -1),
			new FCHAR('Ù',835, 679, 35, 112, 1, 3),
			new FCHAR('Ú',871, 679, 35, 112, 1, 3),
			new FCHAR('Û',907, 679, 35, 112, 1, 3),
			new FCHAR('Ü',943, 679, 35, 112, 1, 3),
			new FCHAR('Ý',1, 792, 49, 112, 2, 2),
			new FCHAR('Þ',51, 792, 49, 112, 2, 2),
			new FCHAR('ß',101, 792, 29, 112, 2, 2),
			new FCHAR('à',131, 792, 32, 112, -1, 2),
			new FCHAR('á',164, 792, 31, 112, 1, 1),
			new FCHAR('â',196, 792, 31, 112, 1, 1),
			new FCHAR('ã',228, 792, 31, 112, 1, 1),
			new FCHAR('ä',260, 792, 30, 112, 1, 2),
			new FCHAR('å',291, 792, 30, 112, 1, 2),
			new FCHAR('æ',322, 792, 45, 112, 0, 2),
			new FCHAR('ç',368, 792, 29, 112, 1, 1),
			new FCHAR('è',398, 792, 32, 112, -1, 2),
			new FCHAR('é',431, 792, 30, 112, 2, 1),
			new FCHAR('ê',462, 792, 30, 112, 1, 2),
			new FCHAR('ë',493, 792, 29, 112, 2, 2),
			new FCHAR('ì',523, 792, 23, 112, -7, 4),
			new FCHAR('í',547, 792, 23, 112, 3, -6),
			new FCHAR('î',571, 792, 29, 112, -5, -4),
			new FCHAR('ï',601, 792, 26, 112, -3, -3),
			new FCHAR('ð',628, 792, 49, 112, 2, 2),
			new FCHAR('ñ',678, 792, 31, 112, 1, 1),
			new FCHAR('ò',710, 792, 32, 112, -1, 2),
			new FCHAR('ó',743, 792, 30, 112, 2, 1),
			new FCHAR('ô',774, 792, 30, 112, 1, 2),
			new FCHAR('õ',805, 792, 31, 112, 1, 1),
			new FCHAR('ö',837, 792, 30, 112, 1, 2),
			new FCHAR('÷',868, 792, 55, 112, -2, 0),
			new FCHAR('ø',924, 792, 34, 112, -1, 0),
			new FCHAR('ù',959, 792, 32, 112, -1, 2),
			new FCHAR('ú',992, 792, 30, 112, 1, 2),
			new FCHAR('û',1, 905, 30, 112, 1, 2),
			new FCHAR('ü',32, 905, 29, 112, 1, 3),
			new FCHAR('ý',62, 905, 49, 112, 2, 2),
			new FCHAR('þ',112, 905, 49, 112, 2, 2),
			new FCHAR('ÿ',162, 905, 31, 112, -2, 0),
			new FCHAR('\0',0, 0, 0, 0, 0, 0)
		};

		/// <summary>
		/// Shared static definition: every Font built from it writes m_propwidth and the digits'
		/// spacing into the same FCHAR objects. The sizes here divide texel positions, so '0' at x
		/// 488 has u = 0.4765625.
		/// </summary>
		public static FONTDEF a750_97_fnt = new FONTDEF("a750_97", a750_97_chars, 1024, 1024);
	}
}
