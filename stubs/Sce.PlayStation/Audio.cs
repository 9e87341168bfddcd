// Stand-in of the PlayStation Mobile runtime (Sce.PlayStation.Core.Audio): sounds and music that open no file and play nothing.
// A player is Playing from Play() until Stop(); one that does not loop has nothing to play, so it reports Stopped
// once the frame it started in has passed. With PSM_TRACE set, "sound <path>" / "bgm <path>" is written when one starts.
using System;
using Sce.PlayStation.Core.Graphics;

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped, Playing }
	public enum BgmStatus { Stopped, Playing, Paused }

	public class Sound : IDisposable
	{
		public string Path;

		public Sound( string path )
		{
			Path = path;
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer( this );
		}

		public void Dispose() { }
	}

	public class SoundPlayer : IDisposable
	{
		Sound m_sound;
		bool m_playing;
		int m_start_frame;

		public float Volume = 1.0f;
		public bool Loop = false;

		public SoundPlayer( Sound sound )
		{
			m_sound = sound;
		}

		public SoundStatus Status
		{
			get
			{
				if ( m_playing && ( Loop || GraphicsContext.FrameCount <= m_start_frame ) )
					return SoundStatus.Playing;
				return SoundStatus.Stopped;
			}
		}

		public void Play()
		{
			m_playing = true;
			m_start_frame = GraphicsContext.FrameCount;
			GraphicsContext.trace( "sound " + m_sound.Path );
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void Dispose()
		{
			m_playing = false;
		}
	}

	public class Bgm : IDisposable
	{
		public string Path;

		public Bgm( string path )
		{
			Path = path;
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer( this );
		}

		public void Dispose() { }
	}

	public class BgmPlayer : IDisposable
	{
		Bgm m_bgm;
		bool m_playing;
		int m_start_frame;

		public float Volume = 1.0f;
		public bool Loop = false;

		public BgmPlayer( Bgm bgm )
		{
			m_bgm = bgm;
		}

		public BgmStatus Status
		{
			get
			{
				if ( m_playing && ( Loop || GraphicsContext.FrameCount <= m_start_frame ) )
					return BgmStatus.Playing;
				return BgmStatus.Stopped;
			}
		}

		public void Play()
		{
			m_playing = true;
			m_start_frame = GraphicsContext.FrameCount;
			GraphicsContext.trace( "bgm " + m_bgm.Path );
		}

		public void Stop()
		{
			m_playing = false;
		}

		public void Dispose()
		{
			m_playing = false;
		}
	}
}
