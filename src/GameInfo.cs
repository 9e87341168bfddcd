using System;
using System.IO;
using System.Xml;

namespace AlienBreed
{
	/// <summary>
	/// Provides static methods for accessing definitions relating to game for the demo.
	/// </summary>
	public class GameInfo
	{
		public enum storyID
		{
			StoryLevel_AB = 0,
			StoryLevel_ABSE = 1,
			StoryLevel_Convergence = 3,
			StoryLevel_Valiance = 4,
		};

		// Number of weapon types that can be configured
		private const int NUM_WEAPONS = 13;

		/// <summary>
		/// Set up the list of game descriptions.
		/// </summary>
		static public void initialise()
		{
			GAME_DESC gd = null;
			LEVEL_DESC ld = null;

			int j = 0;
			gd = game_descs[j++];
			// Every table ends in a sentinel entry: a null m_tag for games and a null m_title for
			// levels. The loops stop only there.
			while (gd.m_tag != null) {
				// Only map names in here to avoid multiple calls to TranslationMgr.get() (slow!)

				// Top-level title screen
				gd.m_title = TranslationMgr.get(gd.m_tag + "_title");
				gd.m_blurb = TranslationMgr.get(gd.m_tag + "_blurb");

				// Message before the game starts
				gd.m_start_text = TranslationMgr.get(gd.m_tag + "_start_text");

				// Game finished message
				gd.m_end_text = TranslationMgr.get(gd.m_tag + "_end_text");

				// Each level
				int i = 0;
				// Entries without a level list, "tbc" and "buy", only get their game texts.
				if (gd.m_level_descs != null) {
					ld = gd.m_level_descs[i++];
					if (ld != null) {
						int level = 1;
						// Real levels are told apart from the sentinel by a non-null m_title,
						// which this loop then replaces with translated text. This loop and
						// getLevelInfo both rely on it staying non-null. Keys come from m_tag and
						// the level number, not the current title, so calling initialise again
						// looks up the same keys.
						while (ld.m_title != null) {
							// Top of each level
							ld.m_title = TranslationMgr.get(gd.m_tag + level.ToString("00") + "_title");

							// Level's briefing message
							ld.m_briefing = TranslationMgr.get(gd.m_tag + level.ToString("00") + "_briefing");

							level++;
							ld = gd.m_level_descs[i++];
						}
					}
				}

				gd = game_descs[j++];
			}

			// Load any game configuration information found, or set default configurations
			readGameConfiguration("gamecfg.xml");
		}

		/// <summary>
		/// Reload the game configuration details from file.
		/// </summary>
		static public void reloadConfiguration()
		{
			readGameConfiguration("gamecfg.xml");
		}

		/// <summary>
		/// Return game configuration that best matches the given strings (mainly used for menusystem).
		/// </summary>
		static public GAME_CONFIG getConfig(string group_name, string group_difficulty, string name)
		{
			// Ensure default exists, in case we have to default it below, in the case no other match was found
			if (m_default_config == null) {
				m_default_config = new GAME_CONFIG();
			}
			// The default is one shared instance, reset on every call, so changes a caller makes
			// to it are lost on the next call. Matched configs are returned as the stored objects,
			// not copies.
			m_default_config.setDefaults();

			// Look through list of configurations for closest match to given strings
			int index = -1;
			for (int i = 0; i < m_game_configs_c; i++) {
				GAME_CONFIG gc = m_game_configs[i];
				// Exact, case-sensitive comparison. Groups without a name attribute get the empty
				// name, so an empty group_name selects them. A null group_name matches nothing,
				// since stored group names are never null.
				if (group_name == gc.m_group_name) {
					// Found a group which is the right name, could be the closest match
					if (index < 0) {
						// This is the first index we've found at all, temporarily stick at this
						// so that we default to the first unless something matches better later
						index = i;
					}
					// A null or empty difficulty accepts any difficulty. Without an exact name
					// match, the first configuration of the named group is returned, whatever its
					// difficulty.
					if (group_difficulty == null || group_difficulty == "" || group_difficulty == gc.m_group_difficulty) {
						// In addition to having right name, the difficulty matches (or none was asked for)
						if (name == gc.m_name) {
							// Jackpot, we've found the exact match - stop looking and go for this one
							index = i;
							break;
						}
					}
				}
			}

			if (index != -1) {
				return m_game_configs[index];
			}

			return m_default_config;
		}


		static GAME_CONFIG m_default_config = null;

		// Storage for game configs
		static GAME_CONFIG[] m_game_configs = new GAME_CONFIG[1];
		static int m_game_configs_c = 0;

		/// <summary> Read the game configuration data from the XML file. </summary>
		static private void readGameConfiguration(string fullname)
		{
			// Reset any previously read info
			m_game_configs[0] = null;
			System.Array.Resize<GameInfo.GAME_CONFIG>(ref m_game_configs, 1);
			m_game_configs_c = 0;
			GAME_CONFIG config_defaults = new GAME_CONFIG();

			// Read game configuration data into memory
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.XmlResolver = null;										// Do not resolve external entities
			// A missing file throws here, and the exception propagates to the caller with the
			// config list already emptied.
			FileStream fs = File.OpenRead("Application/xml/" + fullname);		// Open the configuration file.
			StreamReader sr = new StreamReader(fs);						// Set up a stream reader linked to this file
			string contents = sr.ReadToEnd();							// Read the entire contents of the file into a string variable.
			sr.Close();													// Close the stream reader
			fs.Close();													// Close the file.
			doc.LoadXml(contents);										// Parse the text into an XML document object model in memory.

			// Read the contents of the file
			// Grab the topmost "game_configuration" element in the DOM.
			XmlNode docElement = doc["game_configuration"];

			// For each "config_group" defined
			if (docElement != null)
			{
				foreach (XmlNode childnode in docElement)
				{
					if (childnode.Name == "config_group")
					{
						// This is the first config within the group, so will be used to set defaults
						bool first_config_in_group = true;

						// Reset which configure we're using as defaults - everything defaults to this
						// until overridden by this group, or defaults to the module defaults
						config_defaults.setDefaults();

						// Override the default, if specified
						if (childnode.Attributes["name"] != null)
						{
							config_defaults.m_group_name = childnode.Attributes["name"].Value;
						}
						if (childnode.Attributes["difficulty"] != null)
						{
							config_defaults.m_group_difficulty = childnode.Attributes["difficulty"].Value;
						}

						// Found a "config_group" node, so look for all of the "configuration" nodes within it
						foreach (XmlNode childnode2 in childnode)
						{

							// Found a "configuration" node
							if (childnode2.Name == "configuration")
							{
								// Start with defaults
								GAME_CONFIG gc = new GAME_CONFIG();
								gc.Copy(config_defaults);
								if (childnode2.Attributes["name"] != null)
								{
									// Then add config_descriptions as applicable
									gc.m_name = childnode2.Attributes["name"].Value;
								}

								// Load any game settings
								foreach (XmlNode settingnode in childnode2)
								{

									// Found a "setting" node
									if (settingnode.Name == "setting")
									{
										// Get the values
										string name = null;
										string val = null;
										if (settingnode.Attributes["name"] != null)
										{
											name = settingnode.Attributes["name"].Value;
										}
										if (settingnode.Attributes["value"] != null)
										{
											val = settingnode.Attributes["value"].Value;
										}
										if (name != null && val != null)
										{
											// Settings missing either attribute are skipped
											// silently, and unknown names are logged and ignored.
											// A value that is not a number throws out of the whole
											// read.
											if (name == "small_alien_damage_amt")
											{
												gc.m_small_alien_damage_amt = int.Parse(val);
											}
											else if (name == "alien_damage_amt")
											{
												gc.m_alien_damage_amt = int.Parse(val);
											}
											else if (name == "boss_damage_amt")
											{
												gc.m_boss_damage_amt = int.Parse(val);
											}
											else if (name == "small_alien_health")
											{
												gc.m_small_alien_initial_health = int.Parse(val);
											}
											else if (name == "alien_health")
											{
												gc.m_alien_initial_health = int.Parse(val);
											}
											else if (name == "boss_health")
											{
												gc.m_boss_initial_health = int.Parse(val);
											}
											else if (name == "countdown_time")
											{
												gc.m_countdown_time = int.Parse(val);
											}
											else if (name == "harm_amt")
											{
												gc.m_harm_amt = int.Parse(val);
											}
											else if (name == "hit_pause_time")
											{
												// Floats are parsed with the invariant culture, so a
												// '.' decimal separator works under any device
												// locale.
												gc.m_hit_pause_time = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
											}
											else if (name == "safe_time")
											{
												gc.m_safe_time = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
											}
											else if (name == "dead_safe_time")
											{
												gc.m_dead_safe_time = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
											}
											else if (name == "rounds_per_clip")
											{
												gc.m_rounds_per_clip = int.Parse(val);
											}
											else if (name == "bonus")
											{
												gc.m_bonus = int.Parse(val);
											}
											else if (name == "classic_bonus")
											{
												gc.m_classic_bonus = int.Parse(val);
											}
											else if (name == "points_per_alien")
											{
												gc.m_points_per_alien = int.Parse(val);
											}
											else if (name == "points_per_small_alien")
											{
												gc.m_points_per_small_alien = int.Parse(val);
											}
											else if (name == "points_per_boss")
											{
												gc.m_points_per_boss = int.Parse(val);
											}
											else
											{
												Console.WriteLine("Unknown game config setting " + name);
											}
										}


									}
									else
									if (settingnode.Name == "weaponcfg")
									{
										string wepname = null;
										string wepdamage = null;
										string wepspeed = null;
										string weplife = null;
										string weprate = null;
										if (settingnode.Attributes["name"] != null)
										{
											wepname = settingnode.Attributes["name"].Value;
										}
										if (settingnode.Attributes["damage"] != null)
										{
											wepdamage = settingnode.Attributes["damage"].Value;
										}
										if (settingnode.Attributes["speed"] != null)
										{
											wepspeed = settingnode.Attributes["speed"].Value;
										}
										if (settingnode.Attributes["life"] != null)
										{
											weplife = settingnode.Attributes["life"].Value;
										}
										if (settingnode.Attributes["rate"] != null)
										{
											weprate = settingnode.Attributes["rate"].Value;
										}
										// A weaponcfg needs all five attributes; otherwise it is
										// skipped after a message.
										if (wepname != null && wepdamage != null && wepspeed != null && weplife != null && weprate != null)
										{
											// NUM_WEAPONS marks an unknown name. The indices must
											// follow the order of Projectile's default arrays,
											// which setDefaults copies by the same index.
											int i = NUM_WEAPONS;
											if (wepname == "bullet") { i = 0; }
											if (wepname == "twinshot") { i = 1; }
											if (wepname == "flamebow") { i = 2; }
											if (wepname == "plasma") { i = 3; }
											if (wepname == "flamethrower") { i = 4; }
											if (wepname == "rocket") { i = 5; }
											if (wepname == "laser") { i = 6; }
											if (wepname == "twinshot_se") { i = 7; }
											if (wepname == "flamebow_se") { i = 8; }
											if (wepname == "plasma_se") { i = 9; }
											if (wepname == "flamethrower_se") { i = 10; }
											if (wepname == "rocket_se") { i = 11; }
											if (wepname == "laser_se") { i = 12; }
											if (i < NUM_WEAPONS)
											{
												gc.m_weapon_damages[i] = int.Parse(wepdamage);
												gc.m_weapon_speeds[i] = int.Parse(wepspeed);
												gc.m_weapon_lifes[i] = float.Parse(weplife, System.Globalization.CultureInfo.InvariantCulture);
												gc.m_weapon_fire_rates[i] = float.Parse(weprate, System.Globalization.CultureInfo.InvariantCulture);
											}
											else
											{
												Console.WriteLine("Unknown weapon type " + wepname);
											}
										}
										else
										{
											Console.Write("Missing or misspelt weapon configuration");
										}

									}
								} // End while - for each config_setting

								// Store the game config structure
								if (m_game_configs_c + 1 >= m_game_configs.GetLength(0))
								{
									System.Array.Resize<GameInfo.GAME_CONFIG>(ref m_game_configs, m_game_configs_c + 1);
								}
								m_game_configs[m_game_configs_c++] = gc;

								// If we've not found a default (i.e. the first config in the group)
								// replace the current default
								if (first_config_in_group)
								{
									config_defaults.Copy(gc);
									first_config_in_group = false;
								}
							} // End if - this set of configuration nodes refered to a configuration
						} // End while - for all config_group nodes
					} // End if - this set of nodes refered to a configuration group
				} // End while - for all nodes in entire document
			} // End if - docElement was found in document
		} // End function


		/// <summary>
		/// Translation tags for each level of a given title.
		/// <para>e.g. "ab01_title", "ab01_briefing".</para>
		/// </summary>
		public class LEVEL_DESC
		{
			/// <summary>
			/// Alien types and the alternative path and anims may be null where a level has no such
			/// alien or uses the tag-based path.
			/// </summary>
			public String m_title;
			public String m_briefing;
			public String m_main_alien_type;
			public String m_small_alien_type;
			public String m_boss_alien_type;
			public String m_alt_path;
			public String m_alt_anims;

			public LEVEL_DESC(String t, String b, String ma, String sa, String ba, String ap, String aa)
			{
				m_title = t;
				m_briefing = b;
				m_main_alien_type = ma;
				m_small_alien_type = sa;
				m_boss_alien_type = ba;
				m_alt_path = ap;
				m_alt_anims = aa;
			}

		};

		/// <summary>
		/// Translation tags for each level of a given title.
		/// <para>e.g. "ab00_title", "ab00_blurb". </para>
		/// </summary>
		public class GAME_DESC
		{
			public String m_tag;		// Unique name
			public String m_title;		// Text for title display
			public int m_id;			// Unique id
			public String m_blurb;		// Text for main screen description
			public String m_start_text;	// Text to show in the intermission before level
			public String m_end_text;	// Text to show when game completed
			public String m_leaderboard_id;	// ID of online leaderbaords
			/// <summary>
			/// The list must end with an all-null LEVEL_DESC, or be null when the game has no
			/// levels.
			/// </summary>
			public LEVEL_DESC[] m_level_descs; // Each level_desc corresponds to a level n (e.g. al01)

			public GAME_DESC(String ta, String ti, int id, String b, String st, String et, String lb, LEVEL_DESC[] ld)
			{
				m_tag = ta;
				m_title = ti;
				m_id = id;
				m_blurb = b;
				m_start_text = st;
				m_end_text = et;
				m_leaderboard_id = lb;
				m_level_descs = ld;

			}
		};

		/// <summary>
		/// Configurable details of the game.
		/// </summary>
		public class GAME_CONFIG
		{
			public String m_group_name;
			public String m_group_difficulty;
			public String m_name;

			public int m_small_alien_damage_amt;		// The amount of damage the player takes when hit by a small alien
			public int m_alien_damage_amt;				// The amount of damage the player takes when hit by a regular alien
			public int m_boss_damage_amt;				// The amount of damage the player takes when hit by a boss
			public int m_small_alien_initial_health;	// The amount of health small aliens start with
			public int m_alien_initial_health;			// The amount of health regular aliens start with
			public int m_boss_initial_health;			// The amount of health bosses start with
			public int m_countdown_time;				// The amount of time to wait befor spawning the boss
			public float m_hit_pause_time;				// The amount of time the player freezes on getting hit
			public float m_safe_time;					// The amount of time the player is invulnerable after respawning from death
			public float m_dead_safe_time;				// The amount of time the player is invulnerable after getting killed
			public int m_harm_amt;						// The amount of damage the player has to acquire before getting killed
			public int m_rounds_per_clip;


			/// <summary>
			/// Sized by NUM_WEAPONS and indexed by the weapon numbers assigned in
			/// readGameConfiguration.
			/// </summary>
			public int[] m_weapon_damages = new int[NUM_WEAPONS];
			public float[] m_weapon_speeds = new float[NUM_WEAPONS];
			public float[] m_weapon_lifes = new float[NUM_WEAPONS];
			public float[] m_weapon_fire_rates = new float[NUM_WEAPONS];

			public int m_bonus;				// Points awarded for killing all aliens
			public int m_classic_bonus;		// Points awarded for completing classic mode

			public int m_points_per_alien;
			public int m_points_per_small_alien;
			public int m_points_per_boss;

			public void setDefaults()
			{
				m_group_name = "";
				m_group_difficulty = "";
				m_name = "";
				m_small_alien_damage_amt = 10;
				m_alien_damage_amt = 10;
				m_boss_damage_amt = 10;
				m_small_alien_initial_health = 100;
				m_alien_initial_health = 100;
				m_boss_initial_health = 1000;
				m_countdown_time = 0;

				m_hit_pause_time = 0.1f;		// in seconds - how long the screen freezes when you get hit
				m_safe_time = 0.2f;				// in seconds - how long you are invulnerable after getting resurrected
				m_dead_safe_time = 2.0f;		// in seconds - how long you're invulnerable to aliens after being slaughtered

				m_harm_amt = 10;				// if you acquire 10 damage you are killed

				m_rounds_per_clip = 100;

				m_bonus = 5000;
				m_classic_bonus = 100000;

				m_points_per_alien = 1250;
				m_points_per_small_alien = 750;
				m_points_per_boss = 25000;

				for (int i = 0; i < NUM_WEAPONS; i++)
				{
					// Projectile's default arrays must hold at least NUM_WEAPONS entries.
					m_weapon_damages[i] = Projectile.m_damages[i];
					m_weapon_speeds[i] = Projectile.m_speeds[i];
					m_weapon_lifes[i] = Projectile.m_lifes[i];
					m_weapon_fire_rates[i] = Projectile.m_fire_rates[i];
				}
			}

			// Copy another structure into this one, making the fields independent
			public void Copy(GAME_CONFIG s)
			{
				m_group_name = s.m_group_name;
				m_group_difficulty = s.m_group_difficulty;
				m_name = s.m_name;
				m_small_alien_damage_amt = s.m_small_alien_damage_amt;
				m_alien_damage_amt = s.m_alien_damage_amt;
				m_boss_damage_amt = s.m_boss_damage_amt;
				m_small_alien_initial_health = s.m_small_alien_initial_health;
				m_alien_initial_health = s.m_alien_initial_health;
				m_boss_initial_health = s.m_boss_initial_health;
				m_countdown_time = s.m_countdown_time;
				m_hit_pause_time = s.m_hit_pause_time;
				m_safe_time = s.m_safe_time;
				m_dead_safe_time = s.m_dead_safe_time;
				m_harm_amt = s.m_harm_amt;
				m_rounds_per_clip = s.m_rounds_per_clip;
				m_bonus = s.m_bonus;
				m_classic_bonus = s.m_classic_bonus;
				m_points_per_alien = s.m_points_per_alien;
				m_points_per_small_alien = s.m_points_per_small_alien;
				m_points_per_boss = s.m_points_per_boss;

				for (int i = 0; i < NUM_WEAPONS; i++)
				{
					m_weapon_damages[i] = s.m_weapon_damages[i];
					m_weapon_speeds[i] = s.m_weapon_speeds[i];
					m_weapon_lifes[i] = s.m_weapon_lifes[i];
					m_weapon_fire_rates[i] = s.m_weapon_fire_rates[i];
				}
			}
		};

		/// <summary>
		/// Map tutorial levels to matching alien types.
		/// </summary>
		private static LEVEL_DESC[] tutorial_level_descs = new LEVEL_DESC[]
		{
			new LEVEL_DESC("title", "briefing", "aliens_1", null, null, "ab01", "fr01anims"),
			new LEVEL_DESC("title", "briefing", "aliens_2", "facehugger", "boss_reactor_2", "abse02", "fr02anims"),
			new LEVEL_DESC("title", "briefing", "aliens_3", "maggot", null, "ab03", "fr03anims"),
			new LEVEL_DESC("title", "briefing", "aliens_4", null, "boss_alien_2", "ab04", "fr04anims"),
			new LEVEL_DESC(null, null, null, null, null, null, null)
		};

		// PHASE 2
		private static LEVEL_DESC[] p2_level_descs = new LEVEL_DESC[]
		{
			new LEVEL_DESC("title", "briefing", "aliens_1", null, null, "abse07", "p201anims"),
			new LEVEL_DESC("title", "briefing", "aliens_2", "facehugger", null, "abse03", "p202anims"),
			new LEVEL_DESC("title", "briefing", "aliens_3", "maggot", "boss_alien_1", "ab05", "p203anims"),
			new LEVEL_DESC("title", "briefing", "aliens_4", "facehugger", "boss_alien_2", "ab03", "p204anims"),
			new LEVEL_DESC(null, null, null, null, null, null, null)
		};

		// AB
		private static LEVEL_DESC[] ab_level_descs = new LEVEL_DESC[]
		{
			new LEVEL_DESC("title", "briefing", "aliens_1", null, null, null, null),
			new LEVEL_DESC("title", "briefing", "aliens_2", "facehugger", "boss_reactor_1", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_3", "maggot", "boss_alien_1", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_2", null, "boss_alien_2", null, null),

			new LEVEL_DESC("title", "briefing", "aliens_4", "facehugger", "boss_alien_3", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_2", "facehugger", "boss_alien_4", null, null),
			new LEVEL_DESC(null, null, null, null, null, null, null)
		};

		// ABSE
		private static LEVEL_DESC[] abse_level_descs = new LEVEL_DESC[]
		{
			new LEVEL_DESC("title", "briefing", "aliens_1", null, null, null, null),
			new LEVEL_DESC("title", "briefing", "aliens_2", "facehugger", "boss_reactor_2", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_2", null, "boss_alien_2", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_4", "facehugger", "boss_alien_3", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_4", "facehugger", "boss_alien_3", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_2", null, "boss_alien_2", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_3", "maggot", "boss_alien_5", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_3", "maggot", "boss_alien_5", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_3", "maggot", "boss_alien_5", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_2", "facehugger", "boss_reactor_2", null, null),
			new LEVEL_DESC("title", "briefing", "aliens_5", "maggot_red", null, null, null),
			new LEVEL_DESC("title", "briefing", "aliens_2", "facehugger", "boss_alien_4", null, null),
			new LEVEL_DESC(null, null, null, null, null, null, null)
		};

		/// <summary>
		/// List of games available to play.
		/// </summary>
		private static GAME_DESC[] game_descs = new GAME_DESC[]
		{
			new GAME_DESC("ab", "title", 0, "blurb", "start_text", "end text", "ab02", ab_level_descs),
			new GAME_DESC("abse", "title", 1, "blurb", "start_text", "end text", "ab03", abse_level_descs),
			new GAME_DESC("fr", "title", 4, "blurb", "start_text", "end text", "ab04", tutorial_level_descs),
			new GAME_DESC("p2", "title", 3, "blurb", "start_text", "end text", "ab04", p2_level_descs),
			new GAME_DESC("tbc", "title", -1, "blurb", "a", "a", null, null),
			new GAME_DESC("buy", "title", -2, "blurb", "a", "a", null, null),
			new GAME_DESC(null, null, 0, null, null, null, null, null)
		};

		/// <summary>
		/// Find and return the game info corresponding to a certain Id.
		/// </summary>
		static public GAME_DESC getGameInfo(int game_id)
		{
			int i = 0;
			GAME_DESC gd = game_descs[i++];

			// Ids are not positions: "fr" has id 4 but sits third. The sentinel also has id 0, but
			// the loop stops on its null tag before comparing. Returns null when no id matches.
			while (gd.m_tag != null)
			{
				if (game_id == gd.m_id)
				{
					return gd;
				}
				gd = game_descs[i++];
			}
			return null;
		}

		/// <summary>
		/// Find and return the level info corresponding to a certain game and level Id.
		/// </summary>
		static public LEVEL_DESC getLevelInfo(int game_id, int level_id)
		{
			int i = 0;
			GAME_DESC gd = getGameInfo(game_id);

			// Only look through levels if this is a valid game
			if (gd != null && gd.m_level_descs != null)
			{
				LEVEL_DESC ld = gd.m_level_descs[i++];

				while (ld.m_title != null)
				{
					// level_id is 1-based, so level 1 returns the first entry. Values of 0 or
					// below also return the first entry, and a level past the end returns null at
					// the sentinel.
					level_id--;

					if (level_id <= 0)
					{
						return ld;
					}
					ld = gd.m_level_descs[i++];
				}
			}
			return null;
		}

		// Return the name of the level's script to execute
		static public bool getLevelName(int game_id, int level_id, out string name_out)
		{
			// Search through game list for a particular game
			GAME_DESC gd = getGameInfo(game_id);
			if (gd != null)
			{
				// Found the game, search through it's levels for specific level
				LEVEL_DESC ld = getLevelInfo(game_id, level_id);
				if (ld != null)
				{
					// First try this sort of filename, as it's the convention
					name_out = gd.m_tag + level_id.ToString("00");
					return true;
				}
			}

			name_out = null;
			return false;
		}

		// Return the path to get the level's data and content from
		static public bool getLevelPath(int game_id, int level_id, out string path_out)
		{
			// Search through game list for a particular game
			GAME_DESC gd = getGameInfo(game_id);
			if (gd != null)
			{
				// Found the game, search through it's levels for specific level
				LEVEL_DESC ld = getLevelInfo(game_id, level_id);
				if (ld != null)
				{
					// Default to get path to data and content from
					if (ld.m_alt_path != null)
					{
						path_out = ld.m_alt_path;
					}
					else
					{
						path_out = gd.m_tag + level_id.ToString("00");
					}
					return true;
				}
			}

			path_out = null;
			return false;
		}
	}
}
