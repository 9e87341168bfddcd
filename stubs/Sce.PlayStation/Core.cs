// Stand-in of the PlayStation Mobile runtime (Sce.PlayStation.Core, .Imaging): the math value types the game calls.
using System;

namespace Sce.PlayStation.Core
{
	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3( float x, float y, float z )
		{
			X = x; Y = y; Z = z;
		}
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public Vector4( float x, float y, float z, float w )
		{
			X = x; Y = y; Z = z; W = w;
		}
	}

	// 4x4 matrix, rows M1x..M4x; the game's screen matrices keep the translation in M41..M43
	public struct Matrix4
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public Matrix4( float m11, float m12, float m13, float m14,
						float m21, float m22, float m23, float m24,
						float m31, float m32, float m33, float m34,
						float m41, float m42, float m43, float m44 )
		{
			M11 = m11; M12 = m12; M13 = m13; M14 = m14;
			M21 = m21; M22 = m22; M23 = m23; M24 = m24;
			M31 = m31; M32 = m32; M33 = m33; M34 = m34;
			M41 = m41; M42 = m42; M43 = m43; M44 = m44;
		}
	}

	public static class FMath
	{
		public static float Sin( float x )
		{
			return (float)Math.Sin( x );
		}

		public static float Cos( float x )
		{
			return (float)Math.Cos( x );
		}
	}
}

namespace Sce.PlayStation.Core.Imaging
{
	public struct ImageRect
	{
		public int X, Y, Width, Height;

		public ImageRect( int x, int y, int w, int h )
		{
			X = x; Y = y; Width = w; Height = h;
		}
	}
}
