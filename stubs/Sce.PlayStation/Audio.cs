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

	// what a sound's and a music's player share: Playing from Play() until Stop(), or, not looping, until its first frame has passed
	public abstract class AudioPlayer : IDisposable
	{
		string m_trace_line;
		bool m_playing;
		int m_start_frame;

		public float Volume = 1.0f;
		public bool Loop = false;

		protected AudioPlayer( string kind, string path )
		{
			m_trace_line = kind + " " + path;
		}

		protected bool isPlaying()
		{
			return m_playing && ( Loop || GraphicsContext.FrameCount <= m_start_frame );
		}

		public void Play()
		{
			m_playing = true;
			m_start_frame = GraphicsContext.FrameCount;
			GraphicsContext.trace( m_trace_line );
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

	public class SoundPlayer : AudioPlayer
	{
		public SoundPlayer( Sound sound ) : base( "sound", sound.Path ) { }

		public SoundStatus Status
		{
			get { return isPlaying() ? SoundStatus.Playing : SoundStatus.Stopped; }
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

	public class BgmPlayer : AudioPlayer
	{
		public BgmPlayer( Bgm bgm ) : base( "bgm", bgm.Path ) { }

		public BgmStatus Status
		{
			get { return isPlaying() ? BgmStatus.Playing : BgmStatus.Stopped; }
		}
	}
}
