/*
 * Defines each achievement as a row in a static table, turns the rows into Achievement objects
 * stored at the index equal to their id, tracks their progress and queues completions for a timed
 * popup. initialise must run first: it walks the rows up to the id -1 sentinel and looks up
 * translated texts. Game code then calls accrueProgress, which saves on completion and pushes the
 * id into a 16-slot ring queue. process, called each frame, pops one id whenever the previous
 * popup's timer has run out, and render draws that popup with a fade.
 */
using System;

namespace AlienBreed
{
	public static class Achievements
	{
		/*
		 * UI description/god class for the achievements
		 * and player interface.
		 */
		public enum AchId
		{
			/// <summary>
			/// First aliases CherryPopper (0), so a switch may use either name but not both as
			/// labels; Cnt (35) is one past the last id and is the bound callers loop to.
			/// </summary>
			First = CherryPopper,
			CherryPopper = 0,
			Assault = 1,
			WarmingUp = 2,
			Ripley = 3,
			AlienBreedFan = 4,
			TrueAlienBreedFan = 5,
			AlienBreedAddict = 6,
			RunAndGun = 7,
			SecondsOut = 8,
			NeverGetItBack = 9,
			Ebeneezer = 10,
			RainyDay = 11,
			Teamster = 12,
			Brewster = 13,
			Scrooge = 14,
			LetMeSpongeSomeCash = 15,
			BigSpender = 16,
			ShutThatDoor = 17,
			BornInABarn = 18,
			BloodyDoorsOff = 19,
			HiScore = 20,
			NotVeryGoodAtThis = 21,
			Impact = 22,
			GimmeAHug = 23,
			DeadGood = 24,
			AlienResurrection = 25,
			Hoarder = 26,
			Scavenger = 27,
			ProjectX = 28,
			Perfect = 29,
			HardAsNails = 30,
			/// <summary>
			/// Descent (31) has no row in m_achievement_defs, so its slot in m_achievements stays
			/// null and getAchievement(31) returns null.
			/// </summary>
			Descent = 31,
			RunForrestRun = 32,
			WhosTheBoss = 33,
			LockedAndLoaded = 34,
			Cnt = 35
		}

		public class ACHIEVEMENT_DEF
		{
			public int m_id;
			public int m_points;
			public int m_icon;
			/// <summary>
			/// m_limit is the progress count that completes the achievement; a row with limit 1
			/// completes on the first positive accrued value.
			/// </summary>
			public int m_limit;
			public bool m_hidden;

			public ACHIEVEMENT_DEF(
				AchId id, 
				int p, 
				int ica, 
				int icb, 
				int l, 
				bool h)
			{	
				m_id = (int)id;
				m_points = p;
				// ica is the column and icb the row in an 8-column icon grid: Assault passes (1,
				// 3), giving 1 + 1 + 24 = 26; initialise subtracts 1 again, and render maps 25
				// back to column 25 & 7 = 1, row 25 >> 3 = 3.
				m_icon = 1 + ica + (icb * 8); // 0 is the placeholder
				m_limit = l;
				m_hidden = h;
			}
		}

		/// <summary>
		/// Rows are in ascending id order, may skip ids (31 is absent) and end with an id -1
		/// sentinel that stops the loop in initialise, so the sentinel must stay last.
		/// </summary>
		private static ACHIEVEMENT_DEF[] m_achievement_defs = new ACHIEVEMENT_DEF[]
		{
			new ACHIEVEMENT_DEF(AchId.First, 10, 1, 3, 1, false),
			new ACHIEVEMENT_DEF(AchId.Assault, 10, 1, 3, 10, false),
			new ACHIEVEMENT_DEF(AchId.WarmingUp, 10, 1, 3, 100, false),
			new ACHIEVEMENT_DEF(AchId.Ripley, 30, 1, 3, 1000, false),
			new ACHIEVEMENT_DEF(AchId.AlienBreedFan, 10, 0, 4, 3600, false),
			new ACHIEVEMENT_DEF(AchId.TrueAlienBreedFan, 20, 0, 4, 18000, false),
			new ACHIEVEMENT_DEF(AchId.AlienBreedAddict, 30, 0, 4, 54000, false),
			new ACHIEVEMENT_DEF(AchId.RunAndGun, 50, 0, 4, 1, true),
			new ACHIEVEMENT_DEF(AchId.SecondsOut, 20, 0, 4, 1, false),
			new ACHIEVEMENT_DEF(AchId.NeverGetItBack, 10, 0, 4, 1, true),
			new ACHIEVEMENT_DEF(AchId.Ebeneezer, 10, 1, 2, 1, false),
			new ACHIEVEMENT_DEF(AchId.RainyDay, 20, 1, 2, 100000, false),
			new ACHIEVEMENT_DEF(AchId.Teamster, 50, 1, 2, 17171717, true),
			new ACHIEVEMENT_DEF(AchId.Brewster, 30, 0, 3, 1000000, false),
			new ACHIEVEMENT_DEF(AchId.Scrooge, 10, 0, 3, 10, false),
			new ACHIEVEMENT_DEF(AchId.LetMeSpongeSomeCash, 20, 0, 3, 1, false),
			new ACHIEVEMENT_DEF(AchId.BigSpender, 10, 0, 3, 1, false),
			new ACHIEVEMENT_DEF(AchId.ShutThatDoor, 20, 1, 1, 50, false),
			new ACHIEVEMENT_DEF(AchId.BornInABarn, 20, 1, 1, 100, false),
			new ACHIEVEMENT_DEF(AchId.BloodyDoorsOff, 10, 1, 1, 1, false),
			new ACHIEVEMENT_DEF(AchId.HiScore, 30, 1, 0, 1, false),
			new ACHIEVEMENT_DEF(AchId.NotVeryGoodAtThis, 10, 1, 0, 1, false),
			new ACHIEVEMENT_DEF(AchId.Impact, 20, 1, 0, 1, false),
			new ACHIEVEMENT_DEF(AchId.GimmeAHug, 20, 0, 2, 10, false),
			new ACHIEVEMENT_DEF(AchId.DeadGood, 20, 0, 2, 50, false),
			new ACHIEVEMENT_DEF(AchId.AlienResurrection, 10, 0, 2, 1, false),
			new ACHIEVEMENT_DEF(AchId.Hoarder, 20, 1, 4, 150, false),
			new ACHIEVEMENT_DEF(AchId.Scavenger, 30, 1, 4, 1, true),
			new ACHIEVEMENT_DEF(AchId.ProjectX, 10, 0, 1, 10, false),
			new ACHIEVEMENT_DEF(AchId.Perfect, 20, 0, 1, 1, false),
			new ACHIEVEMENT_DEF(AchId.HardAsNails, 50, 0, 1, 1, false),
			new ACHIEVEMENT_DEF(AchId.RunForrestRun, 30, 0, 1, 1, false),
			new ACHIEVEMENT_DEF(AchId.WhosTheBoss, 20, 0, 0, 1, false),
			new ACHIEVEMENT_DEF(AchId.LockedAndLoaded, 50, 0, 0, 12, false),
			new ACHIEVEMENT_DEF((AchId)(-1), 0, 0,0,0, false)
		};

		/***************** INFO *****************/

		public class Achievement
		{
			// USE A GETTER (if you must)
			private int m_id;
			private string m_id_name;
			private string m_title;
			private string m_description;
			private string m_completed_description;
			private int    m_icon_id;
			private int    m_points;
			/// <summary>
			/// A negative status means complete; the progress setters mark completion by storing
			/// -1, and getDescription, isHidden and getComplete all test for a value below zero.
			/// </summary>
			private int    m_status;
			private int    m_progress;
			private int    m_progress_limit;
			/// <summary>
			/// Integer percentage of the limit; setProgress and accrueProgress leave it at 0 when
			/// the limit is not positive.
			/// </summary>
			private int    m_progress_percent;
			private bool   m_is_hidden;

			public int getID(){return m_id;}
			private string getIDString() {return m_id_name;}
			public string getDescription(){if(m_status>=0)return m_description;else return m_completed_description;}
			public string getTitle() {return m_title;}
			public int getPoints() {return m_points;}
			public int getIconID() {return m_icon_id;}
			/// <summary>
			/// A hidden achievement stops being hidden once complete, so the menu lists it only
			/// after it has been earned.
			/// </summary>
			public bool isHidden(){return (m_status < 0) ? false : m_is_hidden;}
			public bool getComplete() {return (m_status<0)? true : false;}
			public int getStatus() {return m_status;}
			public int getProgress() {return m_progress;}
			public int getProgressLimit() {return m_progress_limit;}
			public int getPercentageComplete() {return m_progress_percent;}
			
			/// <summary>
			/// Default instance: id -1, limit -1 and hidden, with empty texts.
			/// </summary>
			public Achievement()
	        {
				m_id = -1;
				m_id_name = "";
				m_title = "";
				m_description = "";
				m_completed_description = "";
				m_is_hidden = true;
				
	        	m_status = 0;
				m_progress = 0;
				m_progress_limit = -1;
				m_progress_percent = 0;
	        }
			
			public Achievement(
				int id, 
				string id_name, 
				string title, 
				string description, 
				string completed_description, 
				int icon_id,
				int points, 
				bool hidden, 
				int progress_limit)
			{
				m_id = id;
				m_id_name = id_name;
				m_title = title;
				m_description = description;
				m_completed_description = completed_description;
				m_icon_id = icon_id;
				m_points = points;
				
				m_status = 0;
				m_progress = 0;
				m_progress_limit = progress_limit;
				m_progress_percent = 0;
				m_is_hidden = hidden;
			}
			
			/// <summary>
			/// Takes effect only while the percentage is still 0, so a later call cannot overwrite
			/// it. When no progress count is set it derives one: limit 10 and val 50 give progress
			/// 10 * 50 / 100 = 5; a val of 100 or more also marks it complete.
			/// </summary>
			private void setPercentageComplete(int val)
			{
				if (m_progress_percent == 0) // don't allow a setting!
				{
					m_progress_percent = val;
					
					if (m_progress_percent >= 100)
						m_status = -1;
					
					if ((m_progress_limit > 0) && (m_progress <= 0))
						m_progress = (m_progress_limit * m_progress_percent) / 100;
				}
			}
			
			/// <summary>
			/// Overwrites progress rather than adding to it. The percentage uses integer division,
			/// so limit 3 with progress 2 gives 66. Status is only ever set to -1 here, never
			/// cleared, so lowering progress does not undo completion.
			/// </summary>
			public void setProgress(int val)
			{
				m_progress = val;
				m_progress_percent = 0;
				if (m_progress_limit > 0)
					m_progress_percent = (m_progress * 100) / m_progress_limit;
				if (m_progress >= m_progress_limit)
					m_status = -1;
			}
			
			public void setStatus(int val)
			{
				m_status = val;
			}
			
			/// <summary>
			/// Returns true only on the call that reaches the limit; afterwards progress equals the
			/// limit, the outer test fails and later calls return false, so a completion is
			/// reported once. Example: limit 10, progress 8, val 5 gives 13, clipped to 10, 100
			/// percent, status -1, true. Because of the clip, progress * 100 stays within int even
			/// for the largest limit in the table, 17171717 * 100 = 1717171700.
			/// </summary>
			public bool accrueProgress(int val) // only at progress limit
			{
				if (m_progress < m_progress_limit)
				{
					m_progress += val;
					if(m_progress > m_progress_limit) // clip
						m_progress = m_progress_limit;
					
					if(m_progress_limit > 0)
			        	m_progress_percent = (m_progress * 100) / m_progress_limit;
					if (m_progress >= m_progress_limit)
					{
						m_status = -1;
						return (true);
					}
				}
				
				return (false);
			}
		}

		/// <summary>
		/// Returns null for an id outside the array and for any slot no definition filled.
		/// </summary>
		public static Achievements.Achievement getAchievement (int achid)
		{
			if (achid >= 0 && achid < m_achievements.Length)
				return (m_achievements [achid]);
			return (null); 
		}
		
		/// <summary>
		/// Grows the array to id + 1 so the id doubles as its index; Array.Resize keeps existing
		/// entries and fills new slots with null. The count rises on every call, so adding the same
		/// id twice replaces the object but counts it twice.
		/// </summary>
		private static void addAchievement (Achievements.Achievement a)
		{
			if ((a.getID () + 1) > m_achievements.Length)
				Array.Resize (ref m_achievements, a.getID ()+1); // extend
			
			m_achievements [a.getID()] = a;
			m_tot_achievements ++;
		}
		
		/// <summary>
		/// After one initialise this is 34, one less than Cnt, because Descent has no definition.
		/// </summary>
		public static int getNumAchievements ()
		{
			return(m_tot_achievements);
		}
		
		/// <summary>
		/// Popup duration in the same units as the frametime given to process; render fades in over
		/// the first 1.0 and out over the last 1.0.
		/// </summary>
		private const float DisplayAchievementTime = 3.0f;
		private const int CompletedQueueLength = 16;
		
		// achievement being displayed...
		private static Achievements.Achievement m_display_achievement = null;
		private static float m_display_achievement_time = 0.0f;

		// ... and a queue for those completed
		private static int m_next_achievement_ix = 0;
		/// <summary>
		/// Ring buffer of completed ids: m_completed_free is the next write slot, m_completed_next
		/// the next read slot and m_completed_cnt the number waiting; both indices wrap modulo 16.
		/// </summary>
		private static int[] m_completed_queue = new int[CompletedQueueLength];
		private static int m_completed_free = 0;
		private static int m_completed_next = 0;
		private static int m_completed_cnt = 0;

		// all achievements, valid and unused.
		private static Achievements.Achievement[] m_achievements = new Achievements.Achievement[1];
		private static int m_tot_achievements = 0;
		
		/***************** METHODS *****************/
		/**
		 * Retrieve one of the Achievements by numerical ID.
		 * 
		 * 
		 */


		/**
		 * Append a new achievement. Will resize list
		 * if ID is unique and greater than size of list
		 * but *assumes* ID order, so that achid == index.
		 * 
		 */
		
		/**
		 * Returns the number of Achievements held in the list.
		 */
		
		/**
		 * Call this to put new completed achievements in the popup window.
		 * Send it any small, positive value to process it. If nothing is
		 * in the pipe, this still has to be called but won't hurt anything
		 * when nothing passed in.
		 */
		public static void process(float frametime)
		{
			// A queued id is taken only on a call where the timer is already at or below zero, so
			// each popup runs its full time before the next one starts.
			if(m_display_achievement_time > 0)
			{
				m_display_achievement_time -= frametime;
			}
			else if(m_completed_cnt > 0)
			{
				// If this lookup returns null, render draws nothing for the whole display time
				// because it checks for null.
				m_display_achievement = getAchievement(m_completed_queue[m_completed_next]);
				m_display_achievement_time = DisplayAchievementTime;
				
				m_completed_next = ((m_completed_next + 1) % CompletedQueueLength);
				m_completed_cnt--;
				
			}
		}

		/// <summary>
		/// Both score posts return true without using their arguments.
		/// </summary>
		public static bool postWorldScore(int world_id)
		{
			return (true);
		}


		public static bool postScore(int world_id, int deck_id, int score)
		{
			return (true);
		}


        /**
		* Returns a String with the progress formatted (e.g. 2/10);
		*/
		public static string getFormattedAchievementProgress(int ach_id)
		{
			// Stays null when getAchievement finds nothing, so callers get null rather than text
			// for unknown ids.
			string p = null;
			Achievement a = getAchievement(ach_id);
			
			if (a != null) 
			{
				// Cases are grouped by how progress is shown: a count against the limit, a
				// complete or incomplete word, elapsed time, or an amount with a C suffix.
				switch((AchId)ach_id) 
				{
					case AchId.Assault:
					case AchId.WarmingUp:
					case AchId.Ripley:
					case AchId.Scrooge:
					case AchId.ShutThatDoor:
					case AchId.BornInABarn:
					case AchId.GimmeAHug:
					case AchId.DeadGood:
					case AchId.Hoarder:
					case AchId.ProjectX:
					case AchId.LockedAndLoaded:
					{
						p = string.Format("{0} / {1}", a.getProgress(), a.getProgressLimit());
						break;
					}
				
					case AchId.First:
					case AchId.RunAndGun:
					case AchId.SecondsOut:
					case AchId.NeverGetItBack:
					case AchId.Ebeneezer:
					case AchId.LetMeSpongeSomeCash:
					case AchId.BigSpender:
					case AchId.BloodyDoorsOff:
					case AchId.HiScore:
					case AchId.NotVeryGoodAtThis:
					case AchId.Impact:
					case AchId.AlienResurrection:
					case AchId.Scavenger:
					case AchId.Perfect:
					case AchId.HardAsNails:
					case AchId.Descent:
					case AchId.RunForrestRun:
					case AchId.WhosTheBoss:
					{
						p = TranslationMgr.get(a.getComplete() ? "achievement_complete" : "achievement_incomplete");
						break;
					}
				
					case AchId.AlienBreedFan:
					case AchId.TrueAlienBreedFan:
					case AchId.AlienBreedAddict:
					{
						// Progress is split into hours, minutes and seconds: 3725 gives h = 1, m =
						// 2, s = 5, and the translated string supplies the layout.
						int h = a.getProgress() / (60*60);
						int m = (a.getProgress() / 60) % 60;
						int s = a.getProgress() % 60;
						p = string.Format (AppMain.StringFix(TranslationMgr.get("achievement_progress_time")),h,m,s);
						break;
					}
					
					case AchId.RainyDay:
					case AchId.Teamster:
					case AchId.Brewster:
					{
						// N0 adds group separators and no decimals using the current culture, so
						// 100000 prints as 100,000 under an English culture.
						p = string.Format ("{0:N0} / {1:N0}C", a.getProgress(), a.getProgressLimit());
						break;
					}
					
					// Every id from 0 to 34 has a case above, so this branch answers only for
					// stored ids beyond that range.
					default:
					{
						p = "unknown achievement " + ach_id;
						break;
					}
				}
			}
			
			return (p);
		}

		/**
		 * Call this right after construction, but only
		 * once. Call any newly created datastore here.
		 * 
		 */
		public static void initialise()
		{
			// Reads rows until one has a negative id; the post-increment in both the first read
			// and each step moves i past every row. Translation keys are 1-based, so id 0 uses
			// achieve_name_1, achieve_desc1 and achieve_complete1, and the id string is
			// zero-padded, 0 giving 01. Calling this again builds fresh objects with zero progress
			// and counts them again.
			int i = 0;
			ACHIEVEMENT_DEF d;
			
			for(d = m_achievement_defs[i++]; d.m_id>=0; d = m_achievement_defs[i++])
			{
				string title = TranslationMgr.get ("achieve_name_"+(d.m_id+1));
				string descr = TranslationMgr.get ("achieve_desc"+(d.m_id+1));
				string completed_descr = TranslationMgr.get ("achieve_complete"+(d.m_id+1));
				
				string id = string.Format("{0:D2}", d.m_id + 1);

				Achievements.Achievement ach;
				// m_icon - 1 removes the definition's 1-based offset, so stored icon ids start at
				// 0.
				ach = new Achievements.Achievement(
					d.m_id, 
					id, 
					title,
					descr,
					completed_descr,
					d.m_icon-1,
					d.m_points, 
					d.m_hidden, 
					d.m_limit);

				addAchievement(ach);
			}
		}
		
		/**
		 * Accrue progress, and if needed, store away completed achievement.
		 */
		public static void accrueProgress(AchId ach_id, int accrued_value)
		{			
			// Unknown ids are ignored. On the call that completes an achievement it is saved first
			// and then queued; when 16 ids are already waiting the popup is dropped, but the save
			// has still happened.
			Achievements.Achievement a = getAchievement((int)ach_id);
			if (a != null)
			{
				if (a.accrueProgress(accrued_value))
				{
					SaveMgr.preserveAchievements();
					
					// add to completed, if there's room
					if (m_completed_cnt < CompletedQueueLength)
					{
						// With m_completed_free at 15 the id lands in slot 15 and the write index
						// wraps to 0.
						m_completed_queue[m_completed_free]=(int)ach_id;
						m_completed_free = ((m_completed_free + 1) % CompletedQueueLength);
						m_completed_cnt++;
					}
				}
			}
		}

		/**
		 * Show the achievements - called from GameView
		 * when the flag is set.
		 *  
		 */
		public static void render()
		{
			// Alpha rises from 0 at time 3.0 to 1 at time 2.0, stays 1, then follows the remaining
			// time below 1.0: at 2.5 it is 1 - (2.5 - 2) = 0.5.
			if(m_display_achievement_time > 0 && m_display_achievement != null)
			{
				float alpha = 1.0f;
				
				if(m_display_achievement_time >= DisplayAchievementTime - 1f)
				{
					alpha = 1f - (m_display_achievement_time - (DisplayAchievementTime - 1f));
				}
				else if(m_display_achievement_time < 1f)
				{
					alpha = m_display_achievement_time;
				}
				
				iRect rect = new iRect();
				ViewManager.getClippingRegion(rect);

				// +top
				Sprites.SetColorF((uint)(alpha * 255f));
				Sprites.AddSprite(null, 0, 0, rect.right, 320, 0.5f, 0.5f, 0f, 0f);

				// icon
				Sprites.SetColorF(((uint)(alpha * 255f))+0xffffff00);
				int icon_id = m_display_achievement.getIconID();
				// Each icon cell is one eighth of the texture in each direction: icon 25 gives u =
				// 1/8 and v = 3/8, with a 0.125 by 0.125 region.
				float u = (float)(icon_id & 7) / 8;
				float v = (float)(icon_id >> 3) / 8;

				Sprites.AddSprite(Game.m_all_icons_txtr, 32, 32, 256, 256, u, v, 0.125f, 0.125f);

				// and written
				Font f = new Font(Game.m_font);
				f.m_halign = Font.HAlign.HAlign_Left;
				f.m_valign = Font.VAlign.VAlign_Centre;
				int s = 40;
				// The title sits to the right of the 256-wide icon drawn at x 32, printed at size
				// 40.
				f.print2(352, 160, s,s, m_display_achievement.getTitle());
			}
		}
	}
}
