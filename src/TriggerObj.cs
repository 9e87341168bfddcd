/*
 * Holds the level's named rectangular triggers in a static list, found by name, by nearness or by
 * index. A trigger starts unarmed. process runs each frame over armed, untriggered triggers: it
 * posts their waypoints or objectives to the Hud at the rectangle centre and marks a trigger
 * triggered when the first player's centre enters it. The name lookups return the shared
 * m_null_trigger on a miss, and its null name makes setArmed and setTriggered do nothing.
 */
using System;
using Sce.PlayStation.Core;

namespace AlienBreed 
{
	public class TriggerObj
	{
		public static TriggerObj m_null_trigger = new TriggerObj();


		public TriggerObj(string name, int x, int y, int w, int h)
		{
			m_armed = false;
			m_triggered = false;
			m_x = x;
			m_y = y;
			m_w = w;
			m_h = h;
			m_type = -1;
			m_name = name;
			m_title = null;
			m_subtitle = null;
			m_is_waypoint = false;
			m_player_triggerable = true;
		}

		public void setArmed(bool armed = true)
		{
			if (m_name != null)
				m_armed = armed;
		}

		public void setTriggered(bool triggered = true)
		{
			if (m_name != null)
				m_triggered = triggered;
		}

		public bool isArmed()
		{
			return m_armed;
		}

		public bool isTriggered()
		{
			return m_triggered;
		}

		/// <summary>
		/// Disarms and untriggers every trigger but keeps the list.
		/// </summary>
		public static void reset()
		{
			for (int i = 0; i < m_triggers_c; i++) 
			{
				m_triggers[i].setArmed(false);
				m_triggers[i].setTriggered(false);
			}
		}

		/// <summary>
		/// Empties the list for a new level; slot 0 is nulled because resizing to length 1 keeps
		/// it.
		/// </summary>
		public static void constructWorld()
		{
			m_triggers[0] = null;

			Array.Resize(ref m_triggers, 1);
			m_triggers_c = 0;
		}

		public static void destroyWorld()
		{
			constructWorld();
		}

		/// <summary>
		/// A non-null trig_type goes through Int32.Parse, which throws on text that is not a
		/// number; null keeps the type at -1.
		/// </summary>
		public static int addTrigger(string name, int x, int y, int w, int h, string trig_type)
		{					
			TriggerObj new_trig = new TriggerObj(name,x, y, w, h);
			if (trig_type != null) 
			{
				new_trig.m_type = Int32.Parse(trig_type);
			}

		    if (m_triggers_c + 1 >= m_triggers.Length)
		    {				
				Array.Resize(ref m_triggers, m_triggers_c + 1);
			}

			new_trig.m_index = m_triggers_c;		
			m_triggers[m_triggers_c++] = new_trig;

			return new_trig.m_index;
		}
	
		/// <summary>
		/// Returns the first trigger with this name after prev, or from the start when prev is
		/// null, so repeated calls with the last result walk all matches. m_null_trigger has index
		/// -1, so passing it restarts at 0.
		/// </summary>
		public static TriggerObj findTrigger(string name, TriggerObj prev = null, bool show_error = true)
		{
			int start = 0;
			if (prev != null)
				start = prev.m_index + 1;

			for (int i = start; i < m_triggers_c; i++) 
			{
				if (m_triggers[i].m_name == name) 
				{
					return m_triggers[i];
				}
			}
			if (show_error == true) 
			{
				Console.WriteLine("Couldn't find " + name + " trigger - level may not function correctly");
			}
			return m_null_trigger;
		}

		/// <summary>
		/// Uses the squared distance to the trigger's top-left corner and keeps the closest one
		/// under threshold squared. The default 46340 is the largest value whose square fits in an
		/// int; a threshold of 64 allows squared distances below 4096.
		/// </summary>
		public static TriggerObj findNearestTrigger(string name, int wx, int wy, int threshold = 46340)
		{						
			int best_index = -1;
			int best_norm  = Int32.MaxValue;
			threshold = threshold * threshold;
		
			for (int i = 0; i < m_triggers_c; i++) 
			{
				if (m_triggers[i].m_name == name) 
				{
					long dirx = wx - m_triggers[i].m_x;
					long diry = wy - m_triggers[i].m_y;
					long sqlen = dirx*dirx + diry*diry;
					if (sqlen < threshold && sqlen < best_norm)
					{
						best_index = i;
						best_norm = (int)sqlen;
					}
				}
			}
			if (best_index != -1)
				return m_triggers[best_index];
			return m_null_trigger;		
		}
		
		public static void process(float frametime)
		{
			int tx=0, ty=0;
			Player.m_players[0].getCentre(ref tx, ref ty);				
			
			for (int i = 0; i < m_triggers_c; i++) 			
			{
				TriggerObj t = m_triggers[i];
				if (t.m_triggered == false && t.m_armed == true) 
				{
					int wptx = t.m_x + (t.m_w>>1);
					int wpty = t.m_y + (t.m_h>>1);
				
					if (t.m_is_waypoint) 
						Hud.addWaypoint(wptx, wpty, t);

					if (t.m_title != null) 
						Hud.addObjective(wptx, wpty, t, t.m_title, t.m_subtitle);

					if (t.m_player_triggerable && (tx >= t.m_x && tx < t.m_x + t.m_w && ty >= t.m_y && ty < t.m_y + t.m_h))
					{
						t.setTriggered(true);
					}
				}
			}
		}

		/// <summary>
		/// Unlike the name lookups, this returns null rather than m_null_trigger for an index
		/// outside the list.
		/// </summary>
		public static TriggerObj getTriggerByIX(int ix)
		{
			if (ix >= 0 && ix < m_triggers_c)
				return m_triggers[ix];
			return null;
		}

		public string m_title;
		public string m_subtitle;
		public bool   m_is_waypoint;
		public bool   m_player_triggerable = true;

		public string m_name;
		public bool m_armed;
		public bool m_triggered;
		public int  m_x;
		public int  m_y;
		public int  m_w;
		public int  m_h;
		public int  m_type = -1;
		public int  m_index = -1;

		/// <summary>
		/// Used only for the sentinel, whose name stays null and whose index stays -1.
		/// </summary>
		private TriggerObj()
		{
		}

		public static TriggerObj[] m_triggers = new TriggerObj[1];
		public static int          m_triggers_c = 0;
	}
}
