// Stand-in of the PlayStation Mobile runtime (Sce.PlayStation.Core.Input): the gamepad and the touch screen are fed
// from text lines, one at a time as frames need them (standard input unless a test sets SystemEvents.Input):
//   N [button ...]   holds those GamePadButtons for N frames (none: nothing pressed)
//   N touch X Y      holds a finger at screen pixel (X, Y) for N frames; consecutive touch lines are one drag
//   # ...            a comment
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Input
{
	[Flags]
	public enum GamePadButtons : uint
	{
		Left = 1, Up = 2, Right = 4, Down = 8,
		Square = 16, Triangle = 32, Circle = 64, Cross = 128,
		Start = 256, Select = 512, L = 1024, R = 2048
	}

	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public float AnalogLeftX, AnalogLeftY, AnalogRightX, AnalogRightY;
	}

	public static class GamePad
	{
		public static GamePadData GetData( int index )
		{
			GamePadData data = new GamePadData();
			data.Buttons = SystemEvents.m_buttons;
			return data;
		}
	}

	public enum TouchStatus { None, Down, Up, Move, Canceled }

	public struct TouchData
	{
		public int ID;
		public TouchStatus Status;
		public float X, Y;		// -0.5 .. 0.5 across the screen
	}

	public static class Touch
	{
		public static List<TouchData> GetData( int index )
		{
			List<TouchData> list = new List<TouchData>();
			if ( SystemEvents.m_touch != TouchStatus.None )
			{
				TouchData t = new TouchData();
				t.Status = SystemEvents.m_touch;
				t.X = SystemEvents.m_touch_x / 960.0f - 0.5f;
				t.Y = SystemEvents.m_touch_y / 544.0f - 0.5f;
				list.Add( t );
			}
			return list;
		}
	}
}
