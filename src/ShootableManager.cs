/*
 * Keeps a static list of rectangular targets that bullets can hit, each identified by its index in
 * the list. collide tests a point against each target not yet shot, in the order they were added.
 * The first target hit is marked shot, which advances its animation, may close a nearby fire door,
 * and then runs its callback. A shot target ignores later hits until reset re-arms it, and
 * getState and applyState save and restore the shot flags one bit per target.
 */
using Sce.PlayStation.Core;

namespace AlienBreed 
{
	public class ShootableManager
	{
		public enum ShootableType
		{
			Type_FireDoorSwitch,
			Type_CallBack,
			Type_Cnt
		}

		/// <summary>
		/// Receives the target's id, its data value and its context after a hit.
		/// </summary>
		public delegate void cbShootable(int id, int data, object context);

		public class Shootable
		{
			public ShootableManager.ShootableType m_type;
			public int   m_id;
			public int   m_x;
			public int   m_y;
			public int   m_w;
			public int   m_h;
			public bool  m_shot;
			public int   m_data;
			public ShootableManager.cbShootable m_callback;
			public object m_context;
			public AnimManager.AnimInst m_anim_inst;

			public bool isShot()
			{
				return m_shot;
			}

			/// <summary>
			/// For a fire door switch, it looks first for a short_fire_door trigger within 64
			/// pixels, then falls back to fire_door. It draws frame 1 of that door's animation at
			/// the trigger's tile, the pixel position shifted right by 4. Achievement progress and
			/// the trigger flag are set once per trigger, and the callback runs last.
			/// </summary>
			public void setShot()
			{
				m_shot = true;
				switch (m_type)
				{
					case ShootableManager.ShootableType.Type_FireDoorSwitch :
					{
						if (m_anim_inst != null)
							m_anim_inst.setFrame(1);
				
						TriggerObj door_trigger = TriggerObj.findNearestTrigger("short_fire_door", m_x, m_y, 64);
						AnimManager.Anim door_anim;
						if (door_trigger != TriggerObj.m_null_trigger) 
						{
							door_anim = AnimManager.findAnim("short_fire_door");
						}
						else 
						{
							door_trigger = TriggerObj.findNearestTrigger("fire_door", m_x, m_y, 64);
							door_anim  = AnimManager.findAnim("fire_door");
						}

						if (door_trigger != TriggerObj.m_null_trigger && door_anim != null)
						{			
							TileMap tm     = Game.m_tilemap;			
							TileLayer base_layer    = Game.m_world_info.m_base_layer;
							door_anim.applyFrame(tm, base_layer, door_trigger.m_x>>4, door_trigger.m_y>>4, 1);

							if (!door_trigger.isTriggered()) 
							{
								Achievements.accrueProgress(Achievements.AchId.ShutThatDoor, 1);
								door_trigger.setTriggered(true);
							}
						}
					}
					break;

					default :
					{
						if (m_anim_inst != null)
							m_anim_inst.setFrame(1);
					}
					break;

				}

				if (m_callback != null)
					m_callback(m_id, m_data, m_context);
			}

			/// <summary>
			/// Half-open rectangle test: a point on the right or bottom edge misses, so a 16-wide
			/// box at x=144 covers 144 to 159.
			/// </summary>
			public bool collide(int x, int y, int rad)
			{
				if (x >= m_x && y >= m_y && x < (m_x + m_w) && y < (m_y + m_h))
				{
					setShot();
					return true;
				}
				return false;
			}

			public Shootable(ShootableManager.ShootableType type, int id, int x, int y, int w, int h, AnimManager.AnimInst anim_inst, ShootableManager.cbShootable callback, int data, object context)
			{	
				m_type = type;
				m_id = id;
				m_x = x;
				m_y = y;
				m_w = w;
				m_h = h;
				m_anim_inst = anim_inst;
				m_shot = false;
				m_callback = callback;
				m_data = data;
				m_context = context;
			}
		}


		/// <summary>
		/// Slot 0 is nulled because resizing to length 1 keeps it.
		/// </summary>
		public static void clear()
		{
			m_shootables[0] = null;
			System.Array.Resize(ref m_shootables, 1);
			m_shootables_c = 0;
		}

		/// <summary>
		/// Given an id, it re-arms that one target; the default of -1 re-arms all of them.
		/// </summary>
		public static void reset(int id = -1)
		{
			if (id >= 0) 
			{
				m_shootables[id].m_shot = false;
			}
			else 
			{
				for (int i = 0; i < m_shootables_c; i++)
					m_shootables[i].m_shot = false;
			}

		}

		/// <summary>
		/// Returns the new target's id. The array grows so its length matches the count after the
		/// store.
		/// </summary>
		public static int addShootable(ShootableManager.ShootableType type,  int x, int y, int w, int h, AnimManager.AnimInst anim_inst, ShootableManager.cbShootable callback = null, int data = 0, System.Object context = null)
		{
			int ix = m_shootables_c;
			ShootableManager.Shootable new_shootable = new ShootableManager.Shootable(type, ix, x, y, w, h, anim_inst, callback, data, context);

		    if (m_shootables_c + 1 >= m_shootables.Length)
		    {				
				System.Array.Resize(ref m_shootables, m_shootables_c + 1);
			}
			
			m_shootables[m_shootables_c++] = new_shootable;
			return ix;
		}

		public static ShootableManager.Shootable collide(int x, int y, int rad)
		{
			int i;
			for (i = 0; i < m_shootables_c; i++)
			{
				ShootableManager.Shootable check = m_shootables[i];
				if (!check.isShot() && check.collide(x, y, rad))
				{
					return check;
				}
			}
			return null;
		}

		/// <summary>
		/// Calls setShot for each set bit, so restoring replays animation frames, fire-door tiles
		/// and callbacks. A clear bit does not un-shoot a target.
		/// </summary>
		public static void applyState(byte[] states, int bytecnt)
		{
			int i = 0;
			int byte_ix = 0;
			while (bytecnt > 0)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (i >= m_shootables_c)
						return;
					ShootableManager.Shootable shootable = m_shootables[i];
					if ((states[byte_ix] & (1 << j)) != 0)
						shootable.setShot();
					++i;
				}
				--bytecnt;
				++byte_ix;
			}
		}

		public static void getState(byte[] states, int bytecnt)
		{
			int i = 0;
			int byte_ix = 0;
			while (bytecnt > 0)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (i >= m_shootables_c)
						return;
					ShootableManager.Shootable shootable = m_shootables[i];
					if (shootable.isShot())
						states[byte_ix] |= (byte) (1 << j);
					else
						states[byte_ix] &= (byte) ~(1 << j);
					++i;
				}
				--bytecnt;
				++byte_ix;
			}
		}

		private static ShootableManager.Shootable[] m_shootables = new ShootableManager.Shootable[1];
		private static int m_shootables_c = 0;
	}
}
