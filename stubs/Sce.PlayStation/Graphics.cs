// Stand-in of the PlayStation Mobile runtime (Sce.PlayStation.Core.Graphics): a 960x544 screen that draws nothing.
// It keeps the state it is given, paces SwapBuffers at the device's 60 Hz, and with PSM_TRACE set writes
// "frame N: <texture paths>" to standard error whenever the textures drawn in a frame differ from the previous frame's.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
	/// <summary>
	/// Imitates the PlayStation Mobile graphics API with a fixed 960x544 screen that renders
	/// nothing, keeping only the scissor, the bound texture and the names of textures drawn in each
	/// frame.
	/// </summary>
	public enum DrawMode { Triangles }
	public enum EnableMode { Blend, ScissorTest }
	public enum BlendFuncMode { Add }
	public enum BlendFuncFactor { SrcAlpha, OneMinusSrcAlpha }
	public enum ColorMask { R = 1, Rgb = 7 }
	public enum TextureFilterMode { Nearest, Linear }
	public enum PixelFormat { Rgba }
	public enum VertexFormat { Float2, Float3 }

	public class FrameBuffer
	{
		public ImageRect Rectangle { get; internal set; }
	}

	public class GraphicsContext : IDisposable
	{
		public static bool Paced = true;		// tests turn the 60 Hz wait off
		public static int FrameCount = 0;

		static readonly bool m_trace = System.Environment.GetEnvironmentVariable( "PSM_TRACE" ) != null;
		static readonly Stopwatch m_clock = Stopwatch.StartNew();
		static double m_last_swap = 0;

		Texture m_texture;
		List<string> m_drawn = new List<string>();
		string m_last_drawn = null;

		public FrameBuffer Screen { get; private set; }
		public ImageRect Scissor;

		public GraphicsContext()
		{
			Screen = new FrameBuffer();
			Screen.Rectangle = new ImageRect( 0, 0, 960, 544 );
			Directory.CreateDirectory( "Documents" );
		}

		public void SetClearColor( float r, float g, float b, float a ) { }
		public void Clear() { }
		public void SetShaderProgram( ShaderProgram program ) { }
		public void SetVertexBuffer( int index, VertexBuffer buffer ) { }
		public void SetColorMask( ColorMask mask ) { }
		public void SetBlendFunc( BlendFuncMode mode, BlendFuncFactor src, BlendFuncFactor dst ) { }
		public void Enable( EnableMode mode ) { }
		public void Disable( EnableMode mode ) { }

		public void SetScissor( int x, int y, int w, int h )
		{
			Scissor = new ImageRect( x, y, w, h );
		}

		public void SetTexture( int index, Texture texture )
		{
			m_texture = texture;
		}

		/// <summary>
		/// Records the bound texture's name and draws nothing, unlike the real DrawArrays, which
		/// renders the triangles.
		/// </summary>
		public void DrawArrays( DrawMode mode, int first, int count )
		{
			string name = m_texture == null ? "-" : m_texture.Name;
			if ( !m_drawn.Contains( name ) )
				m_drawn.Add( name );
		}

		public void SwapBuffers()
		{
			FrameCount++;
			string drawn = string.Join( " ", m_drawn );
			if ( m_trace && drawn != m_last_drawn )
				Console.Error.WriteLine( "frame " + FrameCount + ": " + drawn );
			m_last_drawn = drawn;
			m_drawn.Clear();

			if ( Paced )
			{
				double wait = m_last_swap + 1000.0 / 60.0 - m_clock.Elapsed.TotalMilliseconds;
				if ( wait > 0 )
					Thread.Sleep( TimeSpan.FromMilliseconds( wait ) );
			}
			m_last_swap = m_clock.Elapsed.TotalMilliseconds;
		}

		public void Dispose() { }

		internal static void trace( string line )
		{
			if ( m_trace )
				Console.Error.WriteLine( line );
		}
	}

	public class Texture : IDisposable
	{
		public string Name { get; protected set; }
		public int Width { get; protected set; }
		public int Height { get; protected set; }

		public void SetFilter( TextureFilterMode mode ) { }
		public void Dispose() { }
	}

	// Opens no file: keeps its path, or its size; an image's size is unknown, so it reports 1x1
	public class Texture2D : Texture
	{
		/// <summary>
		/// Opens no file and reports 1x1, unlike the real Texture2D, which loads the image and
		/// reports its actual size.
		/// </summary>
		public Texture2D( string path, bool mipmap )
		{
			Name = path;
			Width = Height = 1;
		}

		public Texture2D( int width, int height, bool mipmap, PixelFormat format )
		{
			Name = width + "x" + height;
			Width = width;
			Height = height;
		}

		public void SetPixels( int level, byte[] pixels ) { }
	}

	public class ShaderProgram : IDisposable
	{
		public string Path;
		public Dictionary<int, string> Uniforms = new Dictionary<int, string>();
		public Dictionary<int, object> Values = new Dictionary<int, object>();

		public ShaderProgram( string path )
		{
			Path = path;
		}

		public void SetUniformBinding( int index, string name )
		{
			Uniforms[index] = name;
		}

		public void SetUniformValue( int index, ref Matrix4 value )
		{
			Values[index] = value;
		}

		public void SetUniformValue( int index, ref Vector4 value )
		{
			Values[index] = value;
		}

		public void Dispose() { }
	}

	public class VertexBuffer : IDisposable
	{
		public VertexBuffer( int vertices, int indices, params VertexFormat[] formats ) { }

		public void SetIndices( ushort[] indices ) { }
		public void SetIndices( ushort[] indices, int to, int from, int count ) { }
		public void SetVertices( int stream, float[] vertices, int to, int from, int count ) { }
		public void Dispose() { }
	}
}
