using System;
using System.IO.IsolatedStorage;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
namespace AlienBreed {
	// -----------------------------------------------------------
	// 'ENTITY':
	public class Entity
	{ 
		// -------------------------------------------------------
		// 'ANIMSET'
		public class AnimSet
		{
			public enum AnimSetMode
			{
				ModeLoop = 0,
				ModePlayOnce,
				ModePingPong,
				ModeCnt
			}

	        private Texture2D m_bitmap;
			// Animation frame source rectangles
			private iRect[]	m_frames = new iRect[1];
			private iRect[] m_uv_frames = new iRect[1];
			private int	m_frames_c;
			private int m_uv_frames_c;
			// Collision masks for animation frames
			private uint[] m_colmask = new uint[1];
			private int m_colmask_c;
			// Length of frame in seconds
			public	int m_frame_ix;
			public	float	m_frame_delay;
				
    	    private float m_frame_wait;
		
			private int m_texture_width;
			private int m_texture_height;

			private int m_width;
			private int m_height;
				
			public bool m_ascending;
			// Procesed and any looping
			public bool m_haslooped;
			public AnimSetMode m_mode;

			/// <summary>
			/// A non-zero texture size makes addFrameR record a UV frame as well.
			/// </summary>
			public bool isUV()
			{
				return m_texture_width!=0 && m_texture_height!=0;
			}

			public int getWidth()
			{
				return m_width;
			}

			public int getHeight()
			{
				return m_height;
			}

			public Texture2D getBitmap()
			{
				return m_bitmap;
			}

			// CTOR
			public	AnimSet(Texture2D _bitmap, int texture_width, int texture_height, int width, int height)
			{
				// Setup members
				m_frame_ix	= 0;
				m_frame_delay= 0.1f;
				m_frame_wait	= 0.0f;
				m_mode = AnimSetMode.ModeLoop;
				m_ascending = true;
				m_bitmap = _bitmap;
				m_haslooped= false;

				m_texture_width = texture_width;
				m_texture_height = texture_height;
				m_width = width;
				m_height = height;

			}

			// [ADD FRAME]
			public int	addFrame(iRect _r, int _colmask)
			{
                // Growing to exactly m_frames_c + 1 keeps the array length equal to the frame
                // count. process() and isFinished() take that length as the number of frames.
                if (m_frames_c + 1 >= m_frames.GetLength(0))
                {
                    Array.Resize(ref m_frames, m_frames_c + 1);
                }
                m_frames[m_frames_c++] = _r;
                
                if (m_colmask_c + 1 >= m_colmask.GetLength(0))
                {
                    Array.Resize(ref m_colmask, m_colmask_c + 1);
                }
                m_colmask[m_colmask_c++] = (uint)_colmask;
                
                return m_frames_c;
			}

			/// <summary>
			/// Takes x, y, width, height and stores edges, so (32,0,16,16) becomes left 32, right
			/// 48.
			/// </summary>
			public int addFrameR(iRect _r, int _colmask)
			{			
				iRect r = new iRect();
				r.left = _r.left;
				r.top = _r.top;
				r.right = _r.left + _r.right;
				r.bottom = _r.top + _r.bottom;
							
                if (m_frames_c + 1 >= m_frames.GetLength(0))
                {
                    Array.Resize(ref m_frames, m_frames_c + 1);
                }
                m_frames[m_frames_c++] = r;

				// UVs
				if (m_texture_width!=0 && m_texture_height!=0) {
					// Calc UV scales ((2^16)/bmWidth)
					// Calc scaled frame
					r.left = (r.left<<16) / m_texture_width;
					// On a 256 px texture, left 32 gives (32<<16)/256 = 8192, which is 0.125. The
					// shift overflows int past 32767 px.
					r.top = (r.top<<16) / m_texture_height;
					r.right = (r.right<<16) / m_texture_width;
					r.bottom = (r.bottom<<16) / m_texture_height;


	                if (m_uv_frames_c + 1 >= m_uv_frames.GetLength(0))
	                {
	                    Array.Resize(ref m_uv_frames, m_uv_frames_c + 1);
	                }
	                m_uv_frames[m_uv_frames_c++] = r;
				}

                if (m_colmask_c + 1 >= m_colmask.GetLength(0))
                {
                    Array.Resize(ref m_colmask, m_colmask_c + 1);
                }
                m_colmask[m_colmask_c++] = (uint)_colmask;
                                        
                return m_frames_c;
			}

			public iRect	getCurrFrame()
			{				
				return m_frames[m_frame_ix];
			}

			public iRect getCurrFrameUV()
			{								
				return m_uv_frames[m_frame_ix];
			}

			public int getCurrColMask()
			{
				return (int)m_colmask[m_frame_ix];
			}

			/// <summary>
			/// m_haslooped is true only for the call in which a wrap or bounce happened. With 4
			/// frames, ping-pong runs 0,1,2,3,2,1,0,1.
			/// </summary>
			public void	process(float _frametime)
			{
				m_haslooped = false;
				m_frame_wait -= _frametime;
				if(m_frame_wait<=0.0f)
				{
					m_frame_wait = m_frame_delay;
					
					// Increment
					if(m_ascending)
					{
						m_frame_ix ++;
						if(m_frame_ix>=m_frames.GetLength(0))
						{
							if(m_mode == AnimSetMode.ModeLoop)
							{
								m_frame_ix = 0;
								m_haslooped = true;
							}
							else if(m_mode == AnimSetMode.ModePingPong)
							{
								m_frame_ix -= 2;
								if(m_frame_ix<0)
									m_frame_ix = 0;
								m_ascending = false;
								m_haslooped = true;
							}
							else
							{
								// PlayOnce holds the last frame, and the zero wait is what lets
								// isFinished() report true.
								m_frame_ix = m_frames.GetLength(0)-1;
								m_frame_wait = 0.0f;
							}
						}
					}
					// Decrement
					else
					{
						m_frame_ix --;
						if(m_frame_ix<0)
						{
							if(m_mode == AnimSetMode.ModePingPong)
							{
								m_frame_ix += 2;
								if(m_frame_ix>m_frames.GetLength(0)-1)
									m_frame_ix = m_frames.GetLength(0)-1;
								m_ascending = true;
								m_haslooped = true;
							}
							else if(m_mode == AnimSetMode.ModeLoop)
							{
								m_frame_ix = m_frames.GetLength(0)-1;
								m_haslooped = true;
							}
							else
							{
								m_frame_ix = 0;
								m_frame_wait = 0.0f;
							}
						}
					}
				}
			}

			/// <summary>
			/// True only for PlayOnce played forward, once it is held on its last frame.
			/// </summary>
			public bool isFinished()
			{
				if	(m_mode == AnimSetMode.ModePlayOnce &&
					m_frame_ix == m_frames.GetLength(0)-1 &&
					m_frame_wait <= 0.0f)
					return true;
				return false;
			}
			
		} // class AnimSet


		// Animations
	    public AnimSet[] m_animsets = new AnimSet[1];
	    private int m_animsets_c;
		/// <summary>
		/// Every entity sits on this static doubly linked list. m_valid marks whether it is linked.
		/// </summary>
		static Entity m_first;
		static Entity m_last;
		private Entity m_prev;
		private Entity m_next;
		private bool m_valid;

		// World Position in Pixel
		public	float	m_pos_x, m_pos_y;
		public	float	m_vel_x, m_vel_y;
      	private float	m_rot;
		public float m_local_offset_x, m_local_offset_y;
		public float m_scale_w, m_scale_h;

		// Visual
      private iRect m_rndr_src;
      private iRect m_rndr_dst;
      private Texture2D m_rndr_bmp;
      public	Texture2D	m_bitmap;
      	
		// Anim
      public int m_curr_anim;

		// To disable entity during rendering and processing
		private bool m_enabled;
		public bool m_visible;
		public bool m_remove;
      	
      	private bool m_src_is_uv;

		/// <summary>
		/// Returns the array length, which equals the set count after the add because of the
		/// exact-size growth.
		/// </summary>
		public int addAnimSet(AnimSet _animset)
		{
			if(m_animsets_c+1 >= m_animsets.GetLength(0))
			{
				Array.Resize(ref m_animsets, m_animsets_c+1);
			}
			m_animsets[m_animsets_c++] = _animset;
			return m_animsets.GetLength(0);
		}

		/// <summary>
		/// Each deleteme must unlink m_first, or this loop never ends.
		/// </summary>
		public static void close()
		{
			while(m_first != null)
			{
				m_first.deleteme();
			}
			m_first = null;
			m_last = null;
		}

		public virtual void rementity()
		{
      		// A second call on an unlinked entity only clears its links.
      		if (m_valid) {
      			m_valid = false;
				// Remove self - if not already
				if (m_prev != null)
					m_prev.m_next = m_next;
				else
					m_first = m_next;
				if (m_next != null)
					m_next.m_prev = m_prev;
				else
					m_last = m_prev;
			}
		  m_prev = null;
		  m_next = null;
      	}

		// Insert this entity into the entity list as 
		// the first
		public virtual void insert()
		{
			// ASSUMPTION: this entity isnt already in the list
			m_prev = null;
			m_next = m_first;
			if (m_first != null)
				m_first.m_prev = this;
			m_first = this;
			if (m_last == null)
				m_last = this;
			m_valid = true;
		}

		// Alternative is to append to the end of the list
		private void insertLast()
		{
			m_next = null;
			m_prev = m_last;
			if (m_last != null)
				m_last.m_next = this;
			m_last = this;
			if (m_first == null)
				m_first = this;
			m_valid = true;
		}

		// Alternative is to insert this entity after some other
		private void insertAfter(Entity prev)
		{
			m_next = prev.m_next;
			m_prev = prev;
			if (m_next!=null)
				m_next.m_prev = this;
			else
				m_last = this;
				
			prev.m_next = this;
			m_valid = true;
		}

		// Alternative is to insert this entity before some other
		private void insertBefore(Entity next)
		{
			m_next = next;
			m_prev = next.m_prev;
			m_next.m_prev = this;
			if (m_prev!=null) {
				m_prev.m_next = this;
			} else {
				m_first = this;
			}
			m_valid = true;
		}

		// Initialize the base entity, setting all fields to defaults
		private void initEntity()
		{
			m_prev = null;
			m_next = null;
     		m_valid = false;

			// Position and movement
      		m_pos_x = m_pos_y = 0.0f;
      		m_vel_x = m_vel_y = 0.0f;

			// Rotation in radians
      		m_rot = 0.0f;

      		m_local_offset_x = 0.0f;
      		m_local_offset_y = 0.0f;

      		m_scale_w = 1.0f;
      		m_scale_h = 1.0f;
      		
			// Anim
      		m_curr_anim = 0;
			m_bitmap = null;
			m_enabled = true;
			m_visible = true;
      		m_remove = false;
      		m_src_is_uv = false;

      		m_rndr_src = new iRect();
      		m_rndr_dst = new iRect();

      		m_rndr_src.top = m_rndr_src.bottom = m_rndr_src.left = m_rndr_src.right = 0;
      		m_rndr_dst.top = m_rndr_dst.bottom = m_rndr_dst.left = m_rndr_dst.right = 0;
		  
		  	m_rndr_bmp = null;
		}

		// Creates new entity and inserts it into the entity list as the first
		public Entity()
		{
			initEntity();
			insert();
		}

		public Entity(bool last)
		{
			initEntity();
			if (last)
				insertLast();
			else
				insert();
		}

		// Creates new entity and inserts it into the entity list as the first; entity is initialized with x,y,vx,vy and bitmap
		public Entity(float x, float y, float vx, float vy, Texture2D bitmap)
		{
			initEntity();
			insert();
      		
			m_pos_x = x;
			m_pos_y = y;
			
			m_vel_x = vx;
			m_vel_y = vy;
			
			m_bitmap = bitmap;
		}

		// Allows direction of entity to be set and auto wrapped between 0 and 2pi radians
		public void setRot(float rot)
		{
			m_rot = rot;
			if (m_rot<0)
				m_rot += AppMain.PI2;
			else if (m_rot>=AppMain.PI2)
				m_rot -= AppMain.PI2;
		}
		
		// Decides what happens when the entity is processed (e.g. update what frame of animation is shown etc)
		public virtual void process(float timestep)
		{
	      	if (m_curr_anim>=0 && m_curr_anim<m_animsets_c)
	         	m_animsets[m_curr_anim].process(timestep);
		}

		/// <summary>
		/// With no anim sets, the whole m_bitmap is drawn, scaled. Otherwise m_curr_anim must index
		/// a valid set, since there is no range check here.
		/// </summary>
		public virtual void preRender()
		{
			if(!m_visible)
				return;

			// Prepare animation
			m_rndr_bmp = null;      // null anims use non-anim bitmap in derived classes
			m_src_is_uv = false;
			
			float rndr_width;
			float rndr_height;

			int rndr_width_i;
			int rndr_height_i;
			
	      	if (m_animsets_c==0) {
	      		
	         	m_rndr_bmp = m_bitmap;
		 		if (m_rndr_bmp == null)
	            	return;

				m_rndr_src.left = 0;
				m_rndr_src.top = 0;
				m_rndr_src.bottom = m_rndr_bmp.Height;
				m_rndr_src.right = m_rndr_bmp.Width;

			   	rndr_width = m_scale_w * m_rndr_src.right;
			   	rndr_height = m_scale_h * m_rndr_src.bottom;

			   	rndr_width_i = (int)rndr_width;
			   	rndr_height_i = (int)rndr_height;
	         	
			} else {
	      		
	      		// Animated entities i.e. have animations AND where extended animations
	      		// so assume they have an AnimSet class
	         	AnimSet anim = m_animsets[m_curr_anim];
	
				m_rndr_bmp = anim.getBitmap();			// for bitmap bound entities the animations bitmap overrides the entities one
		 		m_rndr_src = anim.getCurrFrame();
		 		 
				// A fixed size on the anim set overrides the size of the current frame.
				if (anim.getWidth()!=0) {
				   	rndr_width = anim.getWidth() * m_scale_w;
				} else {
			   		rndr_width = (m_rndr_src.right-m_rndr_src.left) * m_scale_w;
				}
				if (anim.getHeight()!=0) { 
				   	rndr_height = anim.getHeight() * m_scale_h;			
				} else {
			   		rndr_height = (m_rndr_src.bottom-m_rndr_src.top) * m_scale_h;	
				}		
			   	
			   	rndr_width_i = (int)rndr_width;
			   	rndr_height_i = (int)rndr_height;	
			   	
				m_src_is_uv = anim.isUV();
				if (m_src_is_uv)
					m_rndr_src = anim.getCurrFrameUV();		
			}

			// Compute destination rectangle from animation frame sized, scaling, rotation and offset factors
			m_rndr_dst.left = (int)(m_pos_x + m_local_offset_x*rndr_width);
			m_rndr_dst.top = (int)(m_pos_y + m_local_offset_y*rndr_height);
		   	m_rndr_dst.right = m_rndr_dst.left + rndr_width_i;
		   	m_rndr_dst.bottom = m_rndr_dst.top + rndr_height_i;
		}
		
		public virtual void postRender()
		{
			if(!m_visible)
				return;

			if (m_rndr_bmp==null)
				return;
				
			// UV frames are 16.16 fractions of the texture, other sources are pixels of the bitmap
			float su = m_src_is_uv ? 65536.0f : m_rndr_bmp.Width;
			float sv = m_src_is_uv ? 65536.0f : m_rndr_bmp.Height;
			Sprites.AddSprite(m_rndr_bmp, m_rndr_dst.left, m_rndr_dst.top, m_rndr_dst.right - m_rndr_dst.left, m_rndr_dst.bottom - m_rndr_dst.top, m_rndr_src.left / su, m_rndr_src.top / sv, (m_rndr_src.right - m_rndr_src.left) / su, (m_rndr_src.bottom - m_rndr_src.top) / sv);
		}

		// Blit appropriate animation frame to the back buffer
		public virtual void render()
		{
			if(m_visible)
			{
				preRender();
				postRender();
			}
		}
		
		// Free dynamically allocated members and remove self from entity the entity list.
		protected virtual void deleteme()
		{
	      	for (int i=0;i<m_animsets.GetLength(0);++i)
	         	m_animsets[i]=null;
	      	rementity();
		}

		// Go through all entities in entity list processing them and removing those flagged for removal
		public static void processAll(float timestep)
		{
			Entity cur = m_first;
			Entity next;
	      	while (cur != null) {
				// The next link is read before processing, so deleting cur does not break the
				// walk. Disabled entities are neither processed nor removed.
				next = cur.m_next;
				if(cur.m_enabled)
				{
	         		cur.process(timestep);
	         		if (cur.m_remove)
	           			cur.deleteme();
				}
	         cur=next;
	      	}
		}

		// Go though all entities in entity list rendering
		public static void renderAll()
		{
			// Draws in list order, from m_first to m_last.
			Entity cur = m_first;
			while (cur!=null) {
				if(cur.m_enabled)
					cur.render();
		      cur=cur.m_next;
		   	}
		}

		// Helpers
		public static int vel2Dir(float vx, float vy, int _steps)
		{
			// atan2(vx, -vy) is 0 for straight up and grows clockwise with y down. Before the wrap
			// below, leftward headings are negative.
			float dir = (float)System.Math.Atan2(vx,-vy)/AppMain.PI2; // 0..1
			// Half a step added so the heading rounds to the nearest sector.
			dir += 0.5f/_steps;
			if (dir<0.0f)
				dir += 1.0f;			
			// The mask needs _steps to be a power of two, and turns the value _steps back into 0.
			// With 8 steps, (1,0) gives 0.3125*8 = 2.5, which becomes 2.
			return (_steps-1) & (int)(dir*_steps);   // 0 -> DirSteps-1
		}

	};

}; // namespace AlienBreed
