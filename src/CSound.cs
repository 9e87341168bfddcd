/*
 * Loads the sound effects and music tracks, then runs a 32-slot pool of sound players plus one
 * music player, all held in static state. Callers start effects with play, playchain or playloop,
 * each of which initialises on first use, swaps in the enhanced sample unless retro mode is on,
 * and takes the first empty slot. update must run every frame: it advances each slot's clock,
 * frees slots whose player has stopped, starts the follow-up sound of a finished chain, and fades
 * looping sounds toward silence. Music goes through playmusic, which stops the current track
 * before starting another.
 */
using Sce.PlayStation.Core;					//	for graphics
using Sce.PlayStation.Core.Input;			//	for input
using System;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;

namespace AlienBreed
{
	public class CSound
	{
		/// <summary>
		/// Appends the sound at the next index, so the call order in initialise must match the
		/// numeric SFX values that play uses to index m_sounds. The array grows by exactly one per
		/// call: with 2 stored, 2+1&gt;=2 resizes it to 3 and the new sound goes to index 2.
		/// </summary>
		private static void loadsound(string name)
		{
			Sound so;
			
			so = new Sound("/Application/sfx/"+name+".wav");

			if(m_sounds_c+1>=m_sounds.GetLength(0))
				Array.Resize(	ref m_sounds,m_sounds_c+1);

			m_sounds[m_sounds_c++]=so;
		}

		public static void	initialise()
		{
			loadsound("clip");  //	0	-Player shooting
			loadsound("key");  //	1	-Player picks up keycard
			loadsound("pickup");
			loadsound("door");
			loadsound("background");
			loadsound("twinkle");

			loadsound("bullet");
			loadsound("twinshot");
			loadsound("laser");
			loadsound("laser_richochet");
			loadsound("orange_arc");
			loadsound("blue_arc");
			loadsound("rocket");
			loadsound("flamethrower");

			loadsound("player_hurt");
			loadsound("player_death");
			loadsound("alien_death");

			loadsound("klaxon");
			loadsound( "blip" );
			loadsound("laser_door");

			loadsound( "decklift_loop" );
			loadsound( "decklift_end" );

			loadsound( "amb_final" );
			loadsound( "game_over" );
			loadsound( "danger" ); 
			loadsound( "warning_destruction_imminent" );
			loadsound( "player1_requires" );
			loadsound( "ammo" );
			loadsound( "firstaid" );
			loadsound( "keys" );
			loadsound( "empty" );
			loadsound( "tick" );

			// original list of enhanced sounds.
			loadsound( "en_death_player" );
			loadsound( "en_death_worm" );
			loadsound( "en_death_alien" );
			loadsound( "en_boss" );
			loadsound( "en_twinshot" );
			loadsound( "en_rocket" );
			loadsound( "en_plasma" );
			loadsound( "en_laser" );
			loadsound( "en_flamebow" );
			loadsound( "en_decklift_end" );
			loadsound( "en_decklift_loop" );
			loadsound( "en_door" );
			loadsound( "en_laser_door" );
			loadsound( "en_danger" ); 
			loadsound( "en_warning_destruction_imminent" ); 
			loadsound( "en_player1_requires" );
			loadsound( "en_ammo" );
			loadsound( "en_firstaid" );
			loadsound( "en_keys" );
			loadsound( "en_empty" );

			loadsound( "purchase_successful" ); 
			loadsound( "purchase_failed" );
			loadsound( "dualstate_on" );
			loadsound( "dualstate_off" );
			loadsound( "back" );
			loadsound( "select" );
			loadsound( "explosion" );

			// Every id first maps to itself, so sounds without an enhanced version still play
			// their normal sample outside retro mode; the assignments below override only the ones
			// that have one.
			for ( int i = 0; i < (int)SFX.SFX_CNT; i++ )
			{
				m_enhanced_sample_ids[ i ] = (SFX)i;
			}

			m_enhanced_sample_ids[ (int)SFX.SFX_DEATH_PLAYER	] = SFX.SFX_EN_DEATH_PLAYER;
			m_enhanced_sample_ids[ (int)SFX.SFX_DEATH_ALIEN	] = SFX.SFX_EN_DEATH_ALIEN;
			m_enhanced_sample_ids[ (int)SFX.SFX_TWINSHOT	] = SFX.SFX_EN_TWINSHOT;
			m_enhanced_sample_ids[ (int)SFX.SFX_ROCKET		] = SFX.SFX_EN_ROCKET;
			m_enhanced_sample_ids[ (int)SFX.SFX_PLASMA		] = SFX.SFX_EN_PLASMA;
			m_enhanced_sample_ids[ (int)SFX.SFX_LASER		] = SFX.SFX_EN_LASER;
			m_enhanced_sample_ids[ (int)SFX.SFX_FLAMEBOW	] = SFX.SFX_EN_FLAMEBOW;
			m_enhanced_sample_ids[ (int)SFX.SFX_DECKLIFT_END		] = SFX.SFX_EN_DECKLIFT_END;
			m_enhanced_sample_ids[ (int)SFX.SFX_DECKLIFT_LOOP		] = SFX.SFX_EN_DECKLIFT_LOOP;
			m_enhanced_sample_ids[ (int)SFX.SFX_DOOR		] = SFX.SFX_EN_DOOR;
			m_enhanced_sample_ids[ (int)SFX.SFX_LASER_DOOR			] = SFX.SFX_EN_LASER_DOOR;
			m_enhanced_sample_ids[ (int)SFX.SFX_DANGER ] =	SFX.SFX_EN_DANGER ;
			m_enhanced_sample_ids[ (int)SFX.SFX_DESTRUCTION_IMMINENT ] =	SFX.SFX_EN_DESTRUCTION_IMMINENT ;
			m_enhanced_sample_ids[ (int)SFX.SFX_PLAYER_REQUIRES			] = SFX.SFX_EN_PLAYER_REQUIRES			;
			m_enhanced_sample_ids[ (int)SFX.SFX_AMMO					] = SFX.SFX_EN_AMMO						;
			m_enhanced_sample_ids[ (int)SFX.SFX_FIRSTAID				] = SFX.SFX_EN_FIRSTAID					;
			m_enhanced_sample_ids[ (int)SFX.SFX_KEYS					] = SFX.SFX_EN_KEYS						;
			m_enhanced_sample_ids[ (int)SFX.SFX_EMPTY					] = SFX.SFX_EN_EMPTY					;

			 // The indexing here and the range check in playmusic assume the Music values fit the
			 // four entries of m_bgms.
			 m_bgms[(int)Music.STARTUP		] = new Sce.PlayStation.Core.Audio.Bgm("/Application/sfx/main_theme.mp3");
			 m_bgms[(int)Music.CREDITS		] = new Sce.PlayStation.Core.Audio.Bgm("/Application/sfx/credits_remix.mp3");
			 m_bgms[(int)Music.BOSS			] = new Sce.PlayStation.Core.Audio.Bgm("/Application/sfx/ab_boss.mp3");
			 m_bgms[(int)Music.END			] = new Sce.PlayStation.Core.Audio.Bgm("/Application/sfx/end_level.mp3");

			// Set last; play, playchain, playloop, ischainplaying, playmusic and update call
			// initialise while this is false, and stopall does nothing until it is true.
			m_initialised=true;

		}
		
		public static void setMusicEnabled( bool enabled )
		{
			m_music_enabled = enabled;
			if ( enabled == false )
			{
				// this is not going to re-trigger music that's already been triggered, but it's
				// more important for the experience that it's killed.
				stopmusic();
			}
		}

		/// <summary>
		/// Disabling stops every channel at once, and the next update disposes the stopped players
		/// and frees their slots. Enabling only lets later play calls through; nothing is
		/// restarted.
		/// </summary>
		public static void setSoundEnabled( bool enabled )
		{
			m_sfx_enabled = enabled;
			if ( enabled == false )
			{
				stopall();
			}
		}

		/// <summary>
		/// Per-slot state read by update: CHAINING makes a finished slot start its follow-up sound,
		/// and LOOPING makes a playing slot fade.
		/// </summary>
		enum ChanMode
		{
			STOPPED,
			PLAYING,
			LOOPING,
			CHAINING,
			ONCE
		}

		/// <summary>
		/// Players are stopped but not released; update disposes them on its next pass. Setting the
		/// mode to STOPPED keeps update from starting a chained follow-up and makes ischainplaying
		/// return false.
		/// </summary>
		public static void stopall()
		{
			if( !m_initialised )
				return;

			int a;

			for(a=0;a<32;a++)
			{
				if( m_channel[a]!=null )
				{
					if(m_channel[a].Status != SoundStatus.Stopped )
						m_channel[a].Stop();

					m_chanmode[a]=ChanMode.STOPPED;						
				}
			}
		}

		public static void play(SFX num)
		{
			if( !m_initialised )
				initialise();
			
			if ( false == m_sfx_enabled )
			{
				return;
			}

			// The remap happens before the player is created, so the enhanced sample is the one
			// that plays.
			if ( false == SaveMgr.isRetroMode() )
				num = m_enhanced_sample_ids[ (int)num ];

			int a;

			for(a=0;a<32;a++)
				if(m_channel[a]==null)
					break;
			
			// With all 32 slots busy the sound is dropped silently. Only update frees slots, so if
			// it stops running the pool fills and every later sound is dropped.
			if( a==32 )
				return;

 			m_channel[a]=m_sounds[(int)num].CreatePlayer();
			m_channel[a].Play();

			m_chanmode[a]=ChanMode.PLAYING;
			
			m_clock[a]=0.0f;
		}

		/// <summary>
		/// Plays num now and records chain in the slot; when update sees this player stop it starts
		/// chain through play, which applies the retro remapping at that moment. If effects are
		/// disabled by then, the follow-up is dropped.
		/// </summary>
		public static void	playchain( SFX num, SFX chain)
		{
			if( !m_initialised )
				initialise();
			if ( false == m_sfx_enabled )
			{
				return;
			}
		
			if ( false == SaveMgr.isRetroMode() )
				num = m_enhanced_sample_ids[ (int)num ];

			int a;

			for(a=0;a<32;a++)
				if(m_channel[a]==null)
					break;
			
			if( a==32 )
				return;
		
			m_channel[a]=m_sounds[(int)num].CreatePlayer();
			m_channel[a].Play();
			m_chanmode[a]=ChanMode.CHAINING;
			m_chain[a]=chain;

			m_clock[a]=0.0f;
		}

		/// <summary>
		/// True while any slot still holds the first sound of a chain; the follow-up is started by
		/// play in PLAYING mode, so this already returns false while it sounds.
		/// </summary>
		public static bool	ischainplaying()
		{
			if( !m_initialised )
				initialise();
			
			for(int a=0;a<32;a++)
			{
				if( m_channel[a]!=null && m_chanmode[a]==ChanMode.CHAINING )
					return true;
			}

			return false;

		}

		/// <summary>
		/// Calling again with the same sample while its loop is live resets the volume and restarts
		/// the fade instead of opening a second slot, so repeated calls keep the loop audible. Here
		/// m_chain holds the looped sample id after remapping, which is what the search compares.
		/// With fadetime zero or below the loop never fades and runs until stopall.
		/// </summary>
		public static void playloop(SFX num,float fadetime,float fadestart=1.0f)
		{
			if( !m_initialised )
				initialise();
			
			if ( false == m_sfx_enabled )
			{
				return;
			}

			if ( false == SaveMgr.isRetroMode() )
				num = m_enhanced_sample_ids[ (int)num ];


			int a;

			for(a=0;a<32;a++)
				if(m_channel[a]!=null && m_chanmode[a]==ChanMode.LOOPING && m_chain[a]==num)
				{
					m_channel[a].Volume = fadestart;
					m_clock[a]=0.0f;
					return;
				}

			for(a=0;a<32;a++)
				if(m_channel[a]==null)
					break;
			
			if( a==32 )
				return;

			m_channel[a]=m_sounds[(int)num].CreatePlayer();
			m_channel[a].Loop=true;
			m_channel[a].Volume=fadestart;

			m_channel[a].Play();

			m_channel[a].Volume=fadestart;

			m_chanmode[a]=ChanMode.LOOPING;
			
			m_clock[a]=0.0f;
			m_fadetime[a]=fadetime;
			m_fadestart[a]=fadestart;
			m_chain[a]=num;
		}

		/// <summary>
		/// Clearing the field makes ismusicplaying report -1 afterwards.
		/// </summary>
		public static void stopmusic()
		{
            if (m_bgmplayer != null)
            {
                m_bgmplayer.Stop();
                m_bgmplayer.Dispose();
				m_bgmplayer = null;
            }
		}

        public static void playmusic( int choon )
        {
            if (!m_initialised)
            {
                initialise();
            }

			if ( false == m_music_enabled )
			{
				return;
			}

            stopmusic();

            // An out-of-range index still leaves music stopped, since stopmusic already ran. END
            // plays once; every other track loops.
            if (choon >= 0 && choon <= (int)Music.END)
            {
                m_bgmplayer = m_bgms[choon].CreatePlayer();
                if (m_bgmplayer != null)
                {
					if ( choon != (int)Music.END )
						m_bgmplayer.Loop = true;
                    m_bgmplayer.Play();
                    m_bgm_playing = choon;
                }
            }
        }
		
		/// <summary>
		/// Returns the index last passed to playmusic, or -1. A finished track is disposed here,
		/// which is why update calls this every frame.
		/// </summary>
		public static int ismusicplaying()
		{
            if (m_bgmplayer == null)
            {
                return -1; 
            }

            if (m_bgmplayer.Status == BgmStatus.Stopped )
            {
                m_bgmplayer.Dispose();
                m_bgmplayer=null;
				return -1;
            }

			return m_bgm_playing;
		}

		/// <summary>
		/// Only the current player is changed; playmusic creates a new player without setting its
		/// volume, so this must be called again after each track change.
		/// </summary>
		public static void setmusicvolume(float vol)
		{
            if (ismusicplaying()!=-1)
            {
                m_bgmplayer.Volume=vol;           
            }
		}

		public static void update(float frametime)
		{	
			if ( false == m_initialised )
			{
				initialise();
			}

			//	Sort out Music...
			ismusicplaying();

			//	Sort out Sounds...
			for(int a=0;a<32;a++)
			{
				if( m_channel[a]!=null )
				{
					// The clock counts up from zero since play or the last playloop refresh and
					// drives the fade below.
					m_clock[a]+=frametime;

					if(m_channel[a].Status==SoundStatus.Stopped)
					{
						// The slot is nulled before the chain starts, so play can reuse this same
						// slot if no lower one is free.
						m_channel[a].Dispose();
						m_channel[a]=null;
						
						if(m_chanmode[a]==ChanMode.CHAINING)
						{
							m_chanmode[a]=ChanMode.STOPPED;
							play(m_chain[a]);
						}
					}
					else
					{
						if(m_chanmode[a]==ChanMode.LOOPING && m_fadetime[a]>0.0f)
						{
							// Linear fade from fadestart to zero over fadetime clock units: with
							// fadestart 1.0 and fadetime 2.0, a clock of 0.5 gives 1.0 -
							// 0.5*1.0/2.0 = 0.75; at 2.0 it reaches 0, the player is stopped, and
							// a later pass frees the slot.
							float v=	m_fadestart[a]-(m_clock[a]*m_fadestart[a]/m_fadetime[a]);
							
							if(v<=0.0f)
							{
								m_channel[a].Stop();
							}
							else
							{
								m_channel[a].Volume=v;
							}
						}
					}
				}
			}	
		}

		private static bool	m_initialised=false;

		private static Sound[] 		m_sounds=new Sound[1];
		private static int	m_sounds_c=0;
		
		/// <summary>
		/// The literal 32 in every loop over the slots must match the length of these parallel
		/// arrays, where one index covers a player and its mode, chain, clock and fade values.
		/// </summary>
		private static SoundPlayer[]	m_channel=new SoundPlayer[32];
		private static ChanMode[]		m_chanmode=new ChanMode[32];
		private static SFX[]		m_chain=new SFX[32];
		private static float[] 			m_clock=new float[32];
		private static float[] 			m_fadetime=new float[32];
		private static float[] 			m_fadestart=new float[32];

		private static  SFX[] m_enhanced_sample_ids = new SFX[ (int)SFX.SFX_CNT ];

		private static Bgm[]			m_bgms = new Bgm[ 4 ];
        private static BgmPlayer        m_bgmplayer = null;
        private static int              m_bgm_playing = -1;

		private static bool 			m_music_enabled = true;
		private static bool 			m_sfx_enabled = true;
	}
}
