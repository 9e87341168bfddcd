/*
 * Batches textured quads for 2D drawing. AddSprite and AddSprite16 write corner positions and UVs
 * into fixed arrays, while texture, colour, matrix, alpha-blend, colour-mask and scissor changes
 * are recorded in an object command list instead of being applied at once. Every state change
 * first closes the pending run of quads with a texture-plus-draw command, so each draw replays
 * under the state in force when its quads were added. EndSprites uploads the filled part of the
 * arrays, replays the list against AppMain.graphics and AppMain.shaderProgram, then resets the
 * batch counters. Arrays and buffer are created lazily by the first call that reaches Flush or an
 * AddSprite method.
 */
using System;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;

namespace AlienBreed
{
	public static class Sprites
	{
		/// <summary>
		/// Stays null until initialize runs; Flush and both AddSprite methods test it to trigger
		/// that one-time setup.
		/// </summary>
		public static VertexBuffer vertexBuffer = null;
		
		/// <summary>
		/// Capacity in quads, set to 1024 by initialize; it sizes the arrays and vertex buffer, and
		/// FlushFull ends the batch when m_curquad reaches it.
		/// </summary>
		public static int m_numquads = 0;
		/// <summary>
		/// m_curquad is the next free quad slot and m_curdrawquad the first quad not yet covered by
		/// a DRAW_ARRAYS command, so the quads between them form the pending run; m_curtext is the
		/// texture of that run.
		/// </summary>
		public static int m_curquad = 0;
		public static int m_curdrawquad = 0;
		public static Texture2D m_curtext = null;
		
		/// <summary>
		/// Used by the AddSprite methods when given a null texture, so untextured quads go through
		/// the same texture-batched path.
		/// </summary>
		private static Texture2D m_white_texture = null;
		
		/// <summary>
		/// Incremented once per replayed DRAW_ARRAYS in EndSprites and set back to zero at its end.
		/// </summary>
		public static int m_drawcount = 0;
	
		// Commandlist to pipeline renders
		private static object[] m_commandlist;
		/// <summary>
		/// Codes are spaced 256 apart so a suffix can be added, +1 for the enabled variant and +num
		/// for the matrix slot; replay switches on the exact sum. Operands follow each code in the
		/// list: texture 1, draw 1, colour 1, matrix 16, enabled scissor 4, the rest none.
		/// </summary>
		private enum RendCommand { DRAW_ARRAYS=0, SET_TEXTURE_N=256, SET_MATRIX_N=512, SET_COLMASK_N = 768, SET_ALPHA_MODE = 1024, SET_COLOR = 1280, SET_SCISSOR = 1536 };
		
		/// <summary>
		/// Three floats per vertex, four vertices per quad with z always 0; unrotated corners are
		/// stored as (x,y), (x,y+h), (x+w,y), (x+w,y+h).
		/// </summary>
		public static float[] m_vertices;
		/// <summary>
		/// Two floats per vertex, in the same corner order as m_vertices.
		/// </summary>
		public static float[] m_uvs;
		/// <summary>
		/// Six indices per quad, forming triangles 0,1,2 and 2,1,3 over its four vertices.
		/// </summary>
		public static ushort[] m_indices;
		
		// Commandlist memory
		private static int m_commandlistsize;
		/// <summary>
		/// Next free slot in m_commandlist; replay walks from 0 up to it.
		/// </summary>
		private static int m_curcommand;
		
		// Misc variables
		private static ushort m_rot = 0;
		/// <summary>
		/// m_rot is the angle in units of 1/4096 of AppMain.PI2 and m_frot the same angle after
		/// SetRot converts it; only AddSprite reads them.
		/// </summary>
		private static float m_frot = 0.0f;
		/// <summary>
		/// Shared by SetColor and SetColorF, so repeating the last recorded colour adds no command.
		/// </summary>
		private static uint m_lastcolour;
		/// <summary>
		/// Multiplier kept in 0..1 that SetColorF applies to red, green and blue but not alpha.
		/// </summary>
		private static float m_fader = 1.0f;
		/// <summary>
		/// Compared by SetAlphaMode so only changes of mode are queued.
		/// </summary>
		private static bool m_alphamode = false;
		
		
		/// <summary>
		/// Sizes everything for 1024 quads with five command slots per quad, fills the fixed index
		/// list, and creates and binds a vertex buffer with a Float3 position stream and a Float2
		/// UV stream.
		/// </summary>
		private static void initialize()
		{
			m_white_texture = new Texture2D("/Application/ui/white.png",false);
			
			m_numquads = 1024;
			m_commandlistsize = 1024 * 5;
			 m_commandlist = new object[m_commandlistsize];

			m_vertices = new float[m_numquads*12];
			m_uvs = new float[m_numquads*8];
			m_indices = new ushort[m_numquads*6];
			
			// Current quad and who is being drawn
			m_curquad = m_curdrawquad = 0;
			
			// Zero out our pointer to command list
			m_curcommand = 0;
			
			// Populate indices, these won't change ever
			for(ushort i=0;i<m_numquads;i++)
			{
				// Quad i uses vertices 4i..4i+3; for i = 2 this gives 8,9,10,10,9,11. The largest
				// index, 4095, fits in a ushort.
				m_indices[(i*6)]   = (ushort) ((i*4));
				m_indices[(i*6)+1] = (ushort) ((i*4)+1);
				m_indices[(i*6)+2] = (ushort) ((i*4)+2);
				m_indices[(i*6)+3] = (ushort) ((i*4)+2);
				m_indices[(i*6)+4] = (ushort) ((i*4)+1);
				m_indices[(i*6)+5] = (ushort) ((i*4)+3);
			}
			
			int numverts = m_numquads*4;
			int numidx = m_numquads * 6;
			
			VertexFormat[] streams = new VertexFormat[2];
				streams[0] = VertexFormat.Float3;
				streams[1] = VertexFormat.Float2;

			vertexBuffer = new VertexBuffer(numverts, numidx, streams);
			vertexBuffer.SetIndices(m_indices);
			AppMain.graphics.SetVertexBuffer(0, vertexBuffer);
		}
		
		/// <summary>
		/// Closes the pending run when forced or when the texture changes from a non-null one,
		/// queuing SET_TEXTURE with the run's texture and then DRAW_ARRAYS; an empty run queues
		/// nothing. In every case tex becomes the texture for quads added next.
		/// </summary>
		private static void Flush(Texture2D tex,bool force)
		{	
			if(vertexBuffer == null)
				initialize();

			if( force || (tex!=m_curtext && m_curtext!=null) )
			{	
				// Change Texture command
				if( m_curdrawquad != m_curquad )
				{
					// Add new texture command
					m_commandlist[m_curcommand++] = RendCommand.SET_TEXTURE_N;
					m_commandlist[m_curcommand++] = m_curtext;
			
					// Add draw command
					m_commandlist[m_curcommand++] = RendCommand.DRAW_ARRAYS;
					// Start quad goes in the high 16 bits and the count in the low bits; 5 quads
					// from quad 10 pack as 655365, which replay splits back into 10 and 5.
					m_commandlist[m_curcommand++] = (m_curdrawquad<<16)+(m_curquad-m_curdrawquad);
				
					// Record current draw quad id
					m_curdrawquad = m_curquad;
				}
				
			}
			
			m_curtext = tex;
		
		}
		
		// A full buffer draws what it holds and starts again from its first quad, in the same alpha mode
		private static void FlushFull(Texture2D tex)
		{
			// EndSprites clears m_alphamode and m_curtext, so the mode is saved and reapplied, and
			// Flush then sets tex as the texture for the quad about to be written.
			if(m_curquad == m_numquads)
			{
				bool alphamode = m_alphamode;
				EndSprites();
				SetAlphaMode(alphamode);
				Flush(tex,false);
			}
		}
		
		public static void SetRot(int rot)
		{
			// Masking wraps any int into 0..4095, so 4096 becomes 0 and -1 becomes 4095; rot 1024
			// gives a quarter of AppMain.PI2.
			m_rot = (ushort)(rot & 4095);
			m_frot = (m_rot * AppMain.PI2) / 4096.0f;
		}
		
		public static void SetAlphaMode(bool enable)
		{
			if( m_alphamode!=enable )
			{
				m_alphamode = enable;
				// The forced flush puts the draw for quads already added ahead of the mode
				// command, so they replay under the old mode.
				Flush(m_curtext,true);
				if(enable)
					m_commandlist[m_curcommand++] = RendCommand.SET_ALPHA_MODE + 1;
				else
					m_commandlist[m_curcommand++] = RendCommand.SET_ALPHA_MODE;
			}
		}
		
		/// <summary>
		/// True queues red-only writes and false RGB writes; it flushes and queues even when the
		/// mask is unchanged.
		/// </summary>
		private static void SetColorMask(bool mask)
		{
			Flush(m_curtext,true);
			if(mask)
				m_commandlist[m_curcommand++] = RendCommand.SET_COLMASK_N + 1;
			else
				m_commandlist[m_curcommand++] = RendCommand.SET_COLMASK_N;
		}

		private static void SetColor(uint rgba)
		{
			// Red is in the top byte down to alpha in the low byte; this path records the value
			// without the fader.
			if(rgba != m_lastcolour)
			{
				m_lastcolour = rgba;
				Flush(m_curtext,true);
				
				m_commandlist[m_curcommand++] = RendCommand.SET_COLOR;
				m_commandlist[m_curcommand++] = rgba;
			}
		}
		
		/// <summary>
		/// After clamping, white is re-queued through SetColorF so the new fade reaches the colour
		/// uniform.
		/// </summary>
		public static void SetFader(float fader)
		{
			m_fader = fader;
			if(m_fader<0.0f)
				m_fader = 0.0f;
			if(m_fader>1.0f)
				m_fader = 1.0f;

			SetColorF(0xffffffff);
		}
		
		
		public static void SetColorF(uint rgba)
		{
			unchecked
			{
			uint c,r,g,b,a;
			
			a = rgba & 0xff;
			// Each channel is scaled and truncated; with fader 0.5, 0xff8040ff gives red 127,
			// green 64, blue 32, alpha 255, i.e. 0x7f4020ff.
			b = (uint)(((rgba >> 8) & 0xff) * m_fader);
			b = (b & 255) << 8;
			g = (uint)(((rgba >> 16) & 0xff) * m_fader);
			g = (g & 255) << 16;
			r = (uint)(((rgba >> 24) & 0xff) * m_fader);
			r = (r & 255) << 24;

			c = r|g|b|a;
	
			if(c != m_lastcolour)
			{
				m_lastcolour = c;
				Flush(m_curtext,true);
			
				m_commandlist[m_curcommand++] = RendCommand.SET_COLOR;
				m_commandlist[m_curcommand++] = c;
			}
			}
		}
		
		public static void SetMatrix(Matrix4 matrix, int num)
		{
			// Only uniform slots 0 and 1 are accepted; other numbers queue nothing.
			if(num==0 || num==1)
			{
				Flush(m_curtext,true);
				
				m_commandlist[m_curcommand++] = RendCommand.SET_MATRIX_N + num;
				// Elements are boxed as floats in M11..M44 order, and replay reads them back in
				// that order into a new Matrix4.
				m_commandlist[m_curcommand++] = matrix.M11;
				m_commandlist[m_curcommand++] = matrix.M12;
				m_commandlist[m_curcommand++] = matrix.M13;
				m_commandlist[m_curcommand++] = matrix.M14;
				m_commandlist[m_curcommand++] = matrix.M21;
				m_commandlist[m_curcommand++] = matrix.M22;
				m_commandlist[m_curcommand++] = matrix.M23;
				m_commandlist[m_curcommand++] = matrix.M24;
				m_commandlist[m_curcommand++] = matrix.M31;
				m_commandlist[m_curcommand++] = matrix.M32;
				m_commandlist[m_curcommand++] = matrix.M33;
				m_commandlist[m_curcommand++] = matrix.M34;
				m_commandlist[m_curcommand++] = matrix.M41;
				m_commandlist[m_curcommand++] = matrix.M42;
				m_commandlist[m_curcommand++] = matrix.M43;
				m_commandlist[m_curcommand++] = matrix.M44;
			}
		}

		/// <summary>
		/// An enabled scissor carries x, y, w, h as four boxed ints; a disabled one carries
		/// nothing.
		/// </summary>
		public static void SetScissor(bool enable, int x,int y, int w, int h)
		{
			Flush(m_curtext,true);
		
			if(enable)
			{
				m_commandlist[m_curcommand++] = RendCommand.SET_SCISSOR + 1;
				m_commandlist[m_curcommand++] = x;
				m_commandlist[m_curcommand++] = y;
				m_commandlist[m_curcommand++] = w;
				m_commandlist[m_curcommand++] = h;
			}
			else
			{
				m_commandlist[m_curcommand++] = RendCommand.SET_SCISSOR;
			}
		}
		
		public static void EndSprites()
		{
			// Null with force closes the last pending run and leaves no current texture.
			Flush(null,true);

			Matrix4 m;
			Vector4 col;
			
			int tsa,tsb;
			tsa = AppMain.gettime();

			// Only the filled part is uploaded: m_curquad * 4 vertices and m_curquad * 6 indices.
			vertexBuffer.SetVertices(0, m_vertices, 0, 0, m_curquad * 4);
			vertexBuffer.SetVertices(1, m_uvs, 0, 0, m_curquad * 4);
			vertexBuffer.SetIndices(m_indices, 0, 0, m_curquad * 6);

			AppMain.graphics.SetVertexBuffer(0, vertexBuffer);

			tsb = AppMain.gettime();
			// m_time1 holds the upload time and m_time2 gathers the time of each replayed graphics
			// call, both as AppMain.gettime differences.
			m_time1 = tsb-tsa;
			m_time2 = 0;

			// Now play commands back from commandlist.
			
			for(int i=0;i!=m_curcommand;)
			{
				int cstartquad;
				uint cr,cg,cb,ca;
				
				// Value-type operands are unboxed with the exact type they were queued as
				// (RendCommand, float, uint, int), so a different type would throw; each case must
				// also step i past exactly its own operands or later entries are misread.
				RendCommand rc = (RendCommand)m_commandlist[i++];

				switch(rc)
				{
					case RendCommand.SET_MATRIX_N:
						tsa = AppMain.gettime();
						m = new Matrix4((float)m_commandlist[i+0],
						(float)m_commandlist[i+1],(float)m_commandlist[i+2],(float)m_commandlist[i+3],
						(float)m_commandlist[i+4],(float)m_commandlist[i+5],(float)m_commandlist[i+6],(float)m_commandlist[i+7],
						(float)m_commandlist[i+8],(float)m_commandlist[i+9],(float)m_commandlist[i+10],(float)m_commandlist[i+11],
						(float)m_commandlist[i+12],(float)m_commandlist[i+13],(float)m_commandlist[i+14],(float)m_commandlist[i+15]);

						i+=16;
						AppMain.shaderProgram.SetUniformValue(0,ref m);
						tsb = AppMain.gettime();
						m_time2 += (tsb-tsa);
						break;
	
					case RendCommand.SET_MATRIX_N + 1:
						tsa = AppMain.gettime();
						m = new Matrix4((float)m_commandlist[i+0],
						(float)m_commandlist[i+1],(float)m_commandlist[i+2],(float)m_commandlist[i+3],
						(float)m_commandlist[i+4],(float)m_commandlist[i+5],(float)m_commandlist[i+6],(float)m_commandlist[i+7],
						(float)m_commandlist[i+8],(float)m_commandlist[i+9],(float)m_commandlist[i+10],(float)m_commandlist[i+11],
						(float)m_commandlist[i+12],(float)m_commandlist[i+13],(float)m_commandlist[i+14],(float)m_commandlist[i+15]);

						i+=16;
						AppMain.shaderProgram.SetUniformValue(1,ref m);
						tsb = AppMain.gettime();
						m_time2 += (tsb-tsa);
						break;


					case RendCommand.SET_COLMASK_N:
						tsa = AppMain.gettime();
							AppMain.graphics.SetColorMask(ColorMask.Rgb);
							tsb = AppMain.gettime();
							m_time2 += (tsb-tsa);
							break;
						
					case RendCommand.SET_COLMASK_N + 1:
						tsa = AppMain.gettime();
							AppMain.graphics.SetColorMask(ColorMask.R);
							tsb = AppMain.gettime();
							m_time2 += (tsb-tsa);
							break;
						
					case RendCommand.SET_ALPHA_MODE:
						tsa = AppMain.gettime();
							AppMain.graphics.Disable(EnableMode.Blend);
							tsb = AppMain.gettime();
							m_time2 += (tsb-tsa);
							break;
	
					case RendCommand.SET_ALPHA_MODE + 1:
						tsa = AppMain.gettime();
						AppMain.graphics.Enable(EnableMode.Blend);
						AppMain.graphics.SetBlendFunc(
							BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
							tsb = AppMain.gettime();
							m_time2 += (tsb-tsa);
							break;
	
					case RendCommand.SET_COLOR:
						tsa = AppMain.gettime();
						uint c = (uint)m_commandlist[i++];
						cr = ((c >> 24) & 0xff);
						cg = ((c >> 16) & 0xff);
						cb = ((c >> 8) & 0xff);
						ca = ((c >> 0) & 0xff);
					
						// Bytes map to 0..1, so 0x7f4020ff becomes about (0.498, 0.251, 0.125,
						// 1.0) for uniform 2.
						col = new Vector4((float)cr/255.0f,(float)cg/255.0f,(float)cb/255.0f,(float)ca/255.0f);
						
						AppMain.shaderProgram.SetUniformValue(2,ref col);
						tsb = AppMain.gettime();
						m_time2 += (tsb-tsa);
						break;

					case RendCommand.SET_TEXTURE_N:
						tsa = AppMain.gettime();
						AppMain.graphics.SetTexture(0, (Texture)m_commandlist[i++] );
						tsb = AppMain.gettime();
						m_time2 += (tsb-tsa);
						break;

					case RendCommand.DRAW_ARRAYS:
						cstartquad = (int)m_commandlist[i++];
						tsa = AppMain.gettime();
						// Start and count are converted to indices, six per quad; the 0x7fff mask
						// strips the start field from the count.
						AppMain.graphics.DrawArrays(DrawMode.Triangles,(cstartquad>>16)*6,(cstartquad & 0x7fff)*6);
						tsb = AppMain.gettime();
						m_time2 += (tsb-tsa);

						m_drawcount++;
						break;
						
					case RendCommand.SET_SCISSOR:
						tsa = AppMain.gettime();
						AppMain.graphics.Disable(EnableMode.ScissorTest);
						tsb = AppMain.gettime();
						m_time2 += (tsb-tsa);
						break;
				
					case RendCommand.SET_SCISSOR + 1:
						tsa = AppMain.gettime();
						AppMain.graphics.SetScissor((int)m_commandlist[i+0],(int)m_commandlist[i+1],(int)m_commandlist[i+2],(int)m_commandlist[i+3]);
						i+=4;
						AppMain.graphics.Enable(EnableMode.ScissorTest);
						tsb = AppMain.gettime();
						m_time2 += (tsb-tsa);
						break;

					default:	
						Console.WriteLine("ERR in commandlist");
						break;
					
				}
			}
			
			// Zero out current quad and texture
			m_curquad = m_curdrawquad = 0;
			// With no current texture, the next AddSprite call's Flush sets one without queuing a
			// draw.
			m_curtext = null;
			
			// Zero out command buffer
			m_curcommand = 0;
			
			// Zero out drawcount
			m_drawcount = 0;
	
			// Zero out colour and alphamode
			m_lastcolour = 0x87654300;
			// The colour marker makes the next differing colour call queue again, and clearing
			// m_alphamode makes the next SetAlphaMode(true) queue again.
			m_alphamode = false;
		}
		
		/// <summary>
		/// m_time3 sums time spent in AddSprite16, restarting at zero on the first call of a batch,
		/// when m_curtext is null.
		/// </summary>
		public static int m_time3 = 0;
		public static int m_time1 = 0;
		public static int m_time2 = 0;
		
		/// <summary>
		/// Adds an unrotated 16 by 16 quad at x, y, ignoring SetRot. The default UVs with zero
		/// spans make every corner sample the same texture point.
		/// </summary>
		public static void AddSprite16(Texture2D Texture, int x,int y, float u=0.5f,float v=0.5f, float us=0.0f, float vs=0.0f)
		{
			if(vertexBuffer == null)
				initialize();

			if(Texture==null)
				Texture = m_white_texture;

			if(m_curtext==null)
				m_time3 = 0;

			int tta,ttb;
			
			tta = AppMain.gettime();
			
			// Flush runs before FlushFull so a texture change is queued against the current run
			// before a full buffer is ended.
			Flush(Texture,false);
			FlushFull(Texture);
			
			// Populate Geometry
			m_vertices[(m_curquad*12)]    = m_vertices[3+(m_curquad*12)] = x;
			m_vertices[1+(m_curquad*12)]  = m_vertices[7+(m_curquad*12)] = y;
			m_vertices[6+(m_curquad*12)]  = m_vertices[9+(m_curquad*12)] = x+16;
			m_vertices[4+(m_curquad*12)]  = m_vertices[10+(m_curquad*12)] = y+16;
			
			m_vertices[2+(m_curquad*12)]  = m_vertices[5+(m_curquad*12)] = 
			m_vertices[8+(m_curquad*12)]  = m_vertices[11+(m_curquad*12)] = 0.0f;

		
			
			
			// Populate UVS
			m_uvs[(m_curquad*8)]   = m_uvs[2+(m_curquad*8)] = u;
			m_uvs[1+(m_curquad*8)] = m_uvs[5+(m_curquad*8)] = v;
			m_uvs[4+(m_curquad*8)] = m_uvs[6+(m_curquad*8)] = u+us;
			m_uvs[3+(m_curquad*8)] = m_uvs[7+(m_curquad*8)] = v+vs;

			m_curquad++;
			ttb = AppMain.gettime();
			m_time3 += (ttb-tta);
	
		}
		
		
		/// <summary>
		/// Adds a w by h quad at x, y, turned about its centre by the SetRot angle when that angle
		/// is non-zero; UVs follow the same rules as AddSprite16.
		/// </summary>
		public static void AddSprite(Texture2D Texture, int x,int y,int w,int h, float u=0.5f,float v=0.5f, float us=0.0f, float vs=0.0f)
		{
			if(vertexBuffer == null)
				initialize();

			if(Texture==null)
				Texture = m_white_texture;

			Flush(Texture,false);
			FlushFull(Texture);
			
			// Populate Geometry
			
			if(m_rot==0)
			{
			
			m_vertices[(m_curquad*12)]    = m_vertices[3+(m_curquad*12)] = x;
			m_vertices[1+(m_curquad*12)]  = m_vertices[7+(m_curquad*12)] = y;
			m_vertices[6+(m_curquad*12)]  = m_vertices[9+(m_curquad*12)] = x+w;
			m_vertices[4+(m_curquad*12)]  = m_vertices[10+(m_curquad*12)] = y+h;
			}
			else
			{
				float hw,hh,n,p,dx,dy,dx2,dy2,ax,ay;
				hw = (w * 0.5f);
				hh = (h * 0.5f);
				n = FMath.Sin(m_frot);
				p = FMath.Cos(m_frot);
				
				// Each corner is the centre plus a half-size offset rotated by cos p and sin n:
				// dx,dy is the rotated (hw,hh) and dx2,dy2 the rotated (hw,-hh), keeping the
				// unrotated corner order. With n = 0 and p = 1 they reduce to (x,y), (x,y+h),
				// (x+w,y), (x+w,y+h).
				ax = x + hw;
				ay = y + hh;
				dx = ((p*hw)-(n*hh));
				dy = ((n*hw)+(p*hh));
				dx2 = ((p*hw)+(n*hh));
				dy2 = ((n*hw)-(p*hh));
				
				m_vertices[(m_curquad*12)] = ax-dx;
				m_vertices[1+(m_curquad*12)] = ay-dy;
				m_vertices[3+(m_curquad*12)] = ax-dx2;
				m_vertices[4+(m_curquad*12)] = ay-dy2;
				
				m_vertices[6+(m_curquad*12)] = ax+dx2;
				m_vertices[7+(m_curquad*12)] = ay+dy2;
				
				m_vertices[9+(m_curquad*12)] = ax+dx;
				m_vertices[10+(m_curquad*12)] = ay+dy;
					
			}
			
			m_vertices[2+(m_curquad*12)]  = m_vertices[5+(m_curquad*12)] = 
			m_vertices[8+(m_curquad*12)]  = m_vertices[11+(m_curquad*12)] = 0.0f;

		
			
			
			// Populate UVS
			m_uvs[(m_curquad*8)]   = m_uvs[2+(m_curquad*8)] = u;
			m_uvs[1+(m_curquad*8)] = m_uvs[5+(m_curquad*8)] = v;
			m_uvs[4+(m_curquad*8)] = m_uvs[6+(m_curquad*8)] = u+us;
			m_uvs[3+(m_curquad*8)] = m_uvs[7+(m_curquad*8)] = v+vs;

			// Advancing m_curquad extends the pending run that the next Flush draws.
			m_curquad++;
	
		}
		
		
		
	}
}
