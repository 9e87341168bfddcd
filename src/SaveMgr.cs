/*
 * Keeps the game's saved progress in one static SaveData tree and stores it in a single binary
 * file with a length and checksum header. SaveMgr's static methods reach into that tree by world
 * index and 1-based deck number. The nested LevelState, GameState, GameSettings and TrackedStates
 * classes each hold one part of the tree and write it field by field through the static Serialise
 * buffer. A save runs Serialise.begin, the nested writes in a fixed order, then finalise; a load
 * runs open, the same order of reads, then finalise. SaveData.initialise must run before either,
 * because it creates the world and level objects that those loops fill in.
 */
using System;
using System.IO;
using System.Text;

namespace AlienBreed
{
	/// <summary>
	/// Static front end: every accessor reads or changes m_save_data in memory only, and nothing
	/// reaches disk until write() is called.
	/// </summary>
	public class SaveMgr
	{
		/// <summary>
		/// The one shared save tree; all static accessors and the read/write pair work on this
		/// instance.
		/// </summary>
		static public SaveData m_save_data = new SaveData();

		

// STATIC STUFF

		 static public bool read()
		{
			return m_save_data.readsavedata();
		}

		 static public bool write()
		{
			return m_save_data.writesavedata();
		}

		 static public bool initialise()
		{
			// Returns true only when no usable save could be loaded, meaning defaults were just
			// created and written out; false means an existing save was loaded over the defaults.
			bool rc = false;
			
			// Defaults go in first so the level objects exist for read() to fill, and so a failed
			// read still leaves a complete default state.
			m_save_data.initialise();
			if (read() == false)
			{
				// A missing, oversized, wrong-length, bad-checksum or wrong-type file all end
				// here, and the defaults replace whatever file was there.
				write();
				rc = true;
			}

			return (rc);
		}



		// ================================================
		// WORLD / LEVEL LEVEL Stuff
		// ================================================

		 static public bool preserveState(int world_id, int deck_id)
		{
			// In retro mode no mid-level snapshot is taken, and the caller gets false as it would
			// for a bad index.
			if (isRetroMode())
				return (false);
			// Deck numbers are 1-based, so deck 1 maps to slot 0 and deck 16 to slot 15; deck 0 or
			// 17 fails the range check and returns false.
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				_state.m_levels[deck_id].preserveState();
				return (true);
			}
			return (false);
		}

		 static public bool restoreState(int world_id, int deck_id)
		{
			if (isRetroMode())
				return (false);
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				// A snapshot is only applied if preserveState has set the valid flag since the
				// last clearState or initialise.
				if (_state.m_levels[deck_id].m_valid_record)
				{
					_state.m_levels[deck_id].restoreState();
					return (true);
				}
			}
			return (false);
		}

		 /// <summary>
		 /// Unlike the other snapshot calls this does not check retro mode; it returns -1 both for
		 /// a bad index and for a deck with no valid record.
		 /// </summary>
		 static public int restoreActivePickupLayer(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				if (_state.m_levels[deck_id].m_valid_record)
				{
					return (_state.m_levels[deck_id].m_active_pickup_layer);
				}
			}
			return (-1);
		}

		 /// <summary>
		 /// Drops a deck's snapshot by clearing the valid flag and zeroing the logic state and burn
		 /// arrays; score, kills, position and play time stay as they were.
		 /// </summary>
		 static public void clearState(int world_id, int deck_id)
		{
			if (isRetroMode())
				return;
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				_state.m_levels[deck_id].m_valid_record = false;
				_state.m_levels[deck_id].m_logic_state = 0;
				// The loop counts match the array sizes in LevelState: 8 shootables, 32 pickups
				// and 32 doors.
				for (int i = 0; i < 8; i++)
				{
					_state.m_levels[deck_id].m_shootables[i] = 0;
				}
				for (int i = 0; i < 32; i++)
				{
					_state.m_levels[deck_id].m_pickups[i] = 0;
					_state.m_levels[deck_id].m_doors[i] = 0;
				}
			}
		}

		 static public bool isDeckValid(int world_id, int deck_id)
		{
			if (isRetroMode())
				return (false);
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				return (_state.m_levels[deck_id].m_valid_record);
			}
			return (false);
		}


		 static public bool isDeckUnlocked(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				return (_state.m_levels[deck_id].m_unlocked);
			}
			return (false);
		}

		 static public bool unlockDeck(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				_state.m_levels[deck_id].m_unlocked = true;
				return (true);
			}
			return (false);
		}

		 static public float getDeckPlayTime(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				return (_state.m_levels[deck_id].m_play_time);
			}
			return (0.0f);
		}

		 static public float getDeckBestCompletionTime(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				return (_state.m_levels[deck_id].m_best_completion_time);
			}
			// -1 here matches the "not completed" value, so callers cannot tell a bad index from
			// an uncompleted deck.
			return (-1);
		}


		 static public bool getDeckComplete(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				// A deck counts as complete once it has any standard best time (the -1 default
				// means none) or has been finished in retro mode.
				return (_state.m_levels[deck_id].m_best_completion_time >= 0 || _state.m_levels[deck_id].m_complete_retro == true);
			}
			return (false);
		}

		 static public int getDeckScore(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				return (_state.m_levels[deck_id].m_current_score);
			}
			return (-1);
		}

		 static public int getDeckHighScore(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				// The high score shown follows the current mode, so toggling retro mode switches
				// which record is returned.
				if (isRetroMode())
					return (_state.m_levels[deck_id].m_retro_high_score);
				return (_state.m_levels[deck_id].m_high_score);
			}
			return (-1);
		}

		 static public int getDeckKills(int world_id, int deck_id)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				// Total kills is normal plus small plus boss kills from the last snapshot; for
				// example 10, 4 and 1 give 15.
				int normal = _state.m_levels[deck_id].m_normal_kills;
				normal += _state.m_levels[deck_id].m_small_kills;
				normal += _state.m_levels[deck_id].m_boss_kills;
				return (normal);
			}
			return (-1);
		}

		 static public int getGameTotalScore()
		{
			// Only worlds 0, 1 and 4 count toward the game total; worlds 2 and 3 are left out.
			int total = 0;
			total += getWorldTotalScore(0);
			total += getWorldTotalScore(1);
			total += getWorldTotalScore(4);
			return (total);
		}

		 static public int getWorldTotalScore(int world_id)
		{
			int total = 0;
			if (world_id >= 0 && world_id < MaxWorlds)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				for (int k = 0; k < MaxLevels; k++)
				{
					int val = 0;
					// Like getDeckHighScore, the sum follows the current mode, and negative scores
					// are counted as 0 so they never lower the total.
					if (isRetroMode())
					{
						val = _state.m_levels[k].m_retro_high_score;
						if (val < 0)
							val = 0;
					}
					else
					{
						val = _state.m_levels[k].m_high_score;
						if (val < 0)
							val = 0;
					}
					total += val;
				}
			}
			return (total);
		}

		 static public bool postScore(int world_id, int deck_id, int score, float play_time)
		{
			deck_id--;
			if (world_id >= 0 && world_id < MaxWorlds && deck_id >= 0 && deck_id < MaxLevels)
			{
				GameState _state = m_save_data.m_game_states[world_id];
				if (isRetroMode())
				{
					// Any posted score in retro mode marks the deck as retro-complete, even when
					// the score is not a new best.
					_state.m_levels[deck_id].m_complete_retro = true;
					if (score > _state.m_levels[deck_id].m_retro_high_score)
					{
						_state.m_levels[deck_id].m_retro_high_score = score;
						return (true);
					}
				}
				else
				{
					// The best time is kept whether or not the score improves: with a stored best
					// of 90.5, posting 80.0 stores 80.0, and the -1 value is always replaced by
					// the first time posted.
					if (play_time < _state.m_levels[deck_id].m_best_completion_time || _state.m_levels[deck_id].m_best_completion_time == -1)
					{
						_state.m_levels[deck_id].m_best_completion_time = play_time;
					}

					// The return value reports only a new high score, which must be strictly
					// greater; an equal score returns false.
					if (score > _state.m_levels[deck_id].m_high_score)
					{
						_state.m_levels[deck_id].m_high_score = score;
						return (true);
					}
				}
			}
			return (false);
		}

		// ================================================
		// REF-STATE Stuff
		// ================================================

		 static public void preserveInventory(Player.Inventory inventory)
		{
			// Copies the live inventory into the save tree, and restoreInventory copies it back
			// the other way.
			m_save_data.m_inventory.Copy(inventory);
		}

		 static public void restoreInventory(Player.Inventory inventory)
		{
			inventory.Copy(m_save_data.m_inventory);
		}

		// ================================================
		// GAME Settings Stuff
		// ================================================

		 static public bool isRetroMode()
		{
			return m_save_data.m_game_settings.m_retro_mode_enabled;
		}

		 static public bool isFixedStick()
		{
			return m_save_data.m_game_settings.m_fixed_stick_enabled;
		}

		 static public bool isMusic()
		{
			return m_save_data.m_game_settings.m_music_enabled;
		}

		 static public bool isSFX()
		{
			return m_save_data.m_game_settings.m_sfx_enabled;
		}

		 static public bool isMissionAssistEnabled()
		{
			return (m_save_data.m_game_settings.m_mission_assist_enabled);
		}

		 static public long getNextAdTime()
		{
			return (m_save_data.m_next_ad_time);
		}

		 static public void setRetroMode(bool enabled)
		{
			m_save_data.m_game_settings.m_retro_mode_enabled = enabled;
		}

		 static public void setFixedStick(bool enabled)
		{
			m_save_data.m_game_settings.m_fixed_stick_enabled = enabled;
		}

		 static public void setMusic(bool enabled)
		{
			m_save_data.m_game_settings.m_music_enabled = enabled;
		}

		 static public void setSFX(bool enabled)
		{
			m_save_data.m_game_settings.m_sfx_enabled = enabled;
		}

		 static public void setMissionAssist(bool enabled)
		{
			m_save_data.m_game_settings.m_mission_assist_enabled = enabled;
		}

		 static public void setNextAdTime(long last_time)
		{
			m_save_data.m_next_ad_time = last_time;
		}


		// ================================================
		// Tracked State Stuff
		// ================================================

		static public int getTrackedItem(uint id)
		{
			// The id is unsigned, so this one check rejects every value outside 0 to 127; -1 is
			// returned for those, which a stored -1 would look the same as.
			if (id < MaxTrackedItems)
				return (m_save_data.m_tracked_states.m_items[id]);
			return (-1);
		}

		 static public void setTrackedItem(uint id, int val)
		{
			if (id < MaxTrackedItems)
				m_save_data.m_tracked_states.m_items[id] = val;
		}

		 static public void addPurchasedCredits(int amount)
		{
			m_save_data.m_purchased_credits += amount;
		}


		// ================================================
		// ACHIEVEMENT Sullage
		// ================================================

		 static public void restoreAchievements()
		{
			// Status for achievement i lives in tracked slot i and its progress in slot 40 + i, so
			// the achievement count has to stay at or below 40 for the two blocks not to overlap.
			for (int i = 0; i < (int)Achievements.AchId.Cnt; i++)
			{
				Achievements.Achievement ach = Achievements.getAchievement(i);
				if (ach != null)
				{
					ach.setProgress(m_save_data.m_tracked_states.m_items[AchProgress_First + i]);
					ach.setStatus(m_save_data.m_tracked_states.m_items[AchStatus_First + i]);
				}
			}
		}

		 static public void preserveAchievements()
		{
			for (int i = 0; i < (int)Achievements.AchId.Cnt; i++)
			{
				Achievements.Achievement ach = Achievements.getAchievement(i);
				if (ach != null)
				{
					m_save_data.m_tracked_states.m_items[AchProgress_First + i] = ach.getProgress();
					m_save_data.m_tracked_states.m_items[AchStatus_First + i] = ach.getStatus();
				}
			}
		}



		// ================================================
		// Achievement Data Store
		// ================================================
		const int SaveType = 2;
		/// <summary>
		/// Sizes of the save tree: 5 worlds of 16 levels each, indexed from 0.
		/// </summary>
		const int MaxLevels = 16;
		const int MaxWorlds = 5;
		/// <summary>
		/// Slot layout inside the 128 tracked ints: status from 0, progress from 40, tutorials from
		/// 80, and miscellaneous entries at 100 and 101.
		/// </summary>
		const int AchStatus_First = 0;
		const int AchProgress_First = 40;
		public const int TutorialId_First = 80;
		const int MiscId_FirstTime = 100;
		const int MiscId_TotalPlayTime = 101;

		/// <summary>
		/// Also the length of TrackedStates.m_items and the bound used by getTrackedItem and
		/// setTrackedItem.
		/// </summary>
		const int MaxTrackedItems = 128;

		public enum TrackedItem
		{
			/// <summary>
			/// This tracked item shares slot 100 with MiscId_FirstTime.
			/// </summary>
			TI_ToldAboutBodyJar = MiscId_FirstTime,
		};
		



	       // ================================================
		// Save/Load- The reading and writing of level data.
		// ================================================
		static public class Serialise
		{
			/// <summary>
			/// Starting size of the write buffer. finalise writes the whole buffer, so a save is at
			/// least this many bytes, with zero padding after the last field written.
			/// </summary>
			const int buffersize = 11554;
			/// <summary>
			/// Files longer than this are rejected by open without being read.
			/// </summary>
			const int upperlimit = 16384;	// 4k x 4 pages
			const string SAVE_FILE = "Documents/savedata.dat";
			/// <summary>
			/// Saves are written here first and then moved over SAVE_FILE.
			/// </summary>
			const string TEMP_FILE = "Documents/temp.dat";

            /// <summary>
            /// One buffer and cursor are shared by every Write and Read call, so only one save or
            /// load can be in progress at a time.
            /// </summary>
            static byte[] m_buffer;
			static int m_buffer_pos;
			/// <summary>
			/// Set by begin, and cleared by open once the file size is accepted; finalise writes to
			/// disk only when it is set.
			/// </summary>
			static bool m_writemode;

			/// <summary>
			/// Grows the buffer to exactly the size needed when a write would go past the end, so
			/// the file length becomes the furthest byte written.
			/// </summary>
			static void buf(int bytes)
			{
				if (m_buffer_pos + bytes > m_buffer.Length)
					Array.Resize<byte>(ref m_buffer, m_buffer_pos + bytes);
			}

            
            // Custom checksum method 
            static int calcChecksum()
			{				
				// The sum is seeded with the buffer length and skips the 8 header bytes, then adds
				// each byte and rotates right by one bit; for a length of 10 with bytes 3 and 0, c
				// goes 10, 13, 0x80000006, 0x40000003.
				uint c = (uint)m_buffer.Length;
				for (int i = 8; i < m_buffer.Length; i++)
				{
					c += m_buffer[i];
					// rotational bit shift with input
					if ((c & 1) == 1)
					{
						c = (c >> 1) | 0x80000000;
					}
					else
					{
						c >>= 1;
					}
				}
				return ((int)c);
			}

			// ================================================================

			static public void WriteInt(int data)
			{
				// Ints are stored high byte first; for example 11554 is written as 00 00 2D 22.
				buf(4);
				m_buffer[m_buffer_pos++] = (byte)((data >> 24) & 0xff);
				m_buffer[m_buffer_pos++] = (byte)((data >> 16) & 0xff);
				m_buffer[m_buffer_pos++] = (byte)((data >> 8) & 0xff);
				m_buffer[m_buffer_pos++] = (byte)(data & 0xff);
			}

			static public int ReadInt()
			{
				// Reads put the four bytes back together in the same high-byte-first order. There
				// is no length check, so reading past the end of a short file throws from the
				// array access.
				int val = (int)((m_buffer[m_buffer_pos++] << 24) & 0xff000000);
				val |= (m_buffer[m_buffer_pos++] << 16) & 0x00ff0000;
				val |= (m_buffer[m_buffer_pos++] << 8) & 0x0000ff00;
				val |= (m_buffer[m_buffer_pos++]) & 0x000000ff;
				return (val);
			}

			static public void WriteLong(long ldata)
			{
				buf(8);
				// Longs, floats and bools go through BitConverter and so use the machine's byte
				// order, unlike the explicit big-endian ints.
				byte[] bytes = BitConverter.GetBytes(ldata);
				m_buffer[m_buffer_pos++] = bytes[0];
				m_buffer[m_buffer_pos++] = bytes[1];
				m_buffer[m_buffer_pos++] = bytes[2];
				m_buffer[m_buffer_pos++] = bytes[3];
				m_buffer[m_buffer_pos++] = bytes[4];
				m_buffer[m_buffer_pos++] = bytes[5];
				m_buffer[m_buffer_pos++] = bytes[6];
				m_buffer[m_buffer_pos++] = bytes[7];
			}

			static public long ReadLong()
			{
				long val = BitConverter.ToInt64(m_buffer, m_buffer_pos);
				m_buffer_pos += 8;
				return (val);
			}

			static public void WriteFloat(float fdata)
			{
				buf(4);
				byte[] bytes = BitConverter.GetBytes(fdata);
				m_buffer[m_buffer_pos++] = bytes[0];
				m_buffer[m_buffer_pos++] = bytes[1];
				m_buffer[m_buffer_pos++] = bytes[2];
				m_buffer[m_buffer_pos++] = bytes[3];
			}

			static public float ReadFloat()
			{
				float val;
				val = BitConverter.ToSingle(m_buffer, m_buffer_pos);
				m_buffer_pos += 4;
				return (val);
			}

			static public void WriteBool(bool bdata)
			{
				buf(1);
				byte[] bytes = BitConverter.GetBytes(bdata);
				m_buffer[m_buffer_pos++] = bytes[0];
			}

			static public bool ReadBool()
			{
				bool val = BitConverter.ToBoolean(m_buffer, m_buffer_pos);
				m_buffer_pos++;
				return (val);
			}

			static public void WriteByteArray(byte[] array)
			{
				// The array is copied raw with no length prefix, so the reader must pass an array
				// of the same size.
				buf(array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					m_buffer[m_buffer_pos++] = array[i];
				}
			}

			/// <summary>
			/// Fills exactly array.Length bytes, so the target's preset size decides how much is
			/// consumed.
			/// </summary>
			static public void ReadByteArray(byte[] array)
			{
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = m_buffer[m_buffer_pos++];
				}
			}

			/// <summary>
			/// Starts a save with a fresh buffer and 8 zero bytes at the front that finalise later
			/// overwrites with the length and checksum.
			/// </summary>
			static public void begin()
			{
				// write header;
				m_buffer = new byte[buffersize];
				m_buffer_pos = 0;
				m_writemode = true;

				WriteInt(0); // expectation
				WriteInt(0); // checksum
			}

			static public bool open()
			{
				// If only the temp file exists, a save stopped between the delete and the move in
				// finalise, and the temp copy is promoted to be the save.
				if (File.Exists(SAVE_FILE) == false)
				{
					if (File.Exists(TEMP_FILE) == true)
					{
						File.Move(TEMP_FILE, SAVE_FILE);
					}
				}

				if (File.Exists(SAVE_FILE) == true)
				{
					using (FileStream stream = File.Open(SAVE_FILE, FileMode.Open))
					{
						if (stream != null)
						{
							long streamsize = stream.Length;
							// Oversized files fall through and return false without loading.
							if (streamsize > upperlimit)
							{
								stream.Close();
							}
							else
							{
								m_buffer = new byte[streamsize];
								m_buffer_pos = 0;
								m_writemode = false;
								stream.Read(m_buffer, 0, (int)streamsize);
								stream.Close();

								// The first header int must equal the file size in bytes, so a
								// cut-short or padded file is rejected.
								int exp = ReadInt();
								if (exp != (int)streamsize)
								{
									return (false);
								}
								// calcChecksum covers only bytes 8 onward, so the stored checksum
								// never affects its own value.
								int chk = ReadInt();
								if (chk != calcChecksum())
								{
									return (false);
								}

								return (true);
							}
						}
					}
				}
				return (false);
			}

			/// <summary>
			/// Ends both a save and a load: in write mode it stamps the header and writes the file,
			/// and in either mode it then drops the buffer.
			/// </summary>
			static public void finalise()
			{
				if (m_writemode == true)
				{
					// Rewinding to 0 overwrites the placeholders from begin; the length goes in
					// first and calcChecksum skips the header.
					m_buffer_pos = 0;
					WriteInt(m_buffer.Length);
					WriteInt(calcChecksum());

					// The full buffer goes to the temp file first, and the old save is deleted
					// only after that write, so a stop partway still leaves one of the two files.
					using (FileStream stream = File.Open(TEMP_FILE, FileMode.Create))
					{
						stream.Write(m_buffer, 0, m_buffer.Length);
						stream.Close();
						if (File.Exists(SAVE_FILE) == true) File.Delete(SAVE_FILE);
						File.Move(TEMP_FILE, SAVE_FILE);
					}
				}

				m_buffer = null;
			}
		}

		// ==========================================
		// DECK SAVE-STATE ==========================
		// ==========================================

		public class LevelState
		{

			/// <summary>
			/// Score fields hold -1 as a not-played value in their comments, but initialise sets
			/// both to 0, so a new tree starts them at 0.
			/// </summary>
			public int m_high_score;		// highest score ever (in standard mode): -1 = not played
			public int m_retro_high_score;	// highest score ever (in retro mode):	-1 = not played

			public int m_ranking;			// highest ranking ever (stars)
			public bool m_unlocked;			// deck has been unlocked in-game.
			public float m_best_completion_time;	// best time taken to complete this level, -1 = not completed
			public bool m_complete_retro;		// was this level completed in RETRO mode?
			public bool m_valid_record;		// has visited and had state recorded. [non-arcade]
			public int m_player_x, m_player_y;	// [non-arcade]
			public int m_logic_state;		// [non-arcade]

			/// <summary>
			/// Pickup layer saved with the snapshot; restoreState does not apply it, and
			/// restoreActivePickupLayer hands it out separately.
			/// </summary>
			public int m_active_pickup_layer;

			public int m_current_score;		// [non-arcade]
			public int m_normal_kills;		// [non-arcade]
			public int m_small_kills;		// [non-arcade]
			public int m_boss_kills;		// [non-arcade]
			public int m_shots_fired;		// [non-arcade]
			public int m_aliens_hit;		// [non-arcade]

			public float m_play_time;		// accumulated time playing this level

			public byte[] m_pickups = new byte[32];	// pickup burn status (0 or 1)			[non-arcade]
			public byte[] m_doors = new byte[32];		// door burn status 			[non-arcade]
			public byte[] m_shootables = new byte[8];	// complete burn record for shootables	[non-arcade]

			public bool m_player_fired;
			public bool m_player_damaged;


			/// <summary>
			/// Snapshots the live level: player 0's position and tallies, the pickup, door and
			/// shootable burn arrays, the logic state and play time, then marks the record valid.
			/// </summary>
			public void preserveState()
			{
				Player.m_players[0].getCentreSubPixel(ref m_player_x, ref m_player_y);
				m_current_score = Player.m_players[0].m_inventory.getScore();
				m_normal_kills = Player.m_players[0].m_inventory.getNormalKills();
				m_small_kills = Player.m_players[0].m_inventory.getSmallKills();
				m_boss_kills = Player.m_players[0].m_inventory.getBossKills();
				m_aliens_hit = Player.m_players[0].m_inventory.getAliensHit();
				m_shots_fired = Player.m_players[0].m_inventory.getShotsFired();

				m_player_fired = Player.m_players[0].m_has_fired;
				m_player_damaged = Player.m_players[0].m_damaged;

				m_active_pickup_layer = Game.m_world_info.m_active_pickup_layer;

				Pickup.getState(m_pickups, m_pickups.Length);
				Door.getState(m_doors, m_doors.Length);
				ShootableManager.getState(m_shootables, m_shootables.Length);

				m_logic_state = GameLogic.getGameState();
				m_play_time = Game.getPlayTime();

				m_valid_record = true;
			}

			/// <summary>
			/// Writes the snapshot back into player 0 and the level managers; it does not check
			/// m_valid_record itself, which SaveMgr.restoreState does first.
			/// </summary>
			public void restoreState()
			{
				Player.m_players[0].m_ix = m_player_x;
				Player.m_players[0].m_iy = m_player_y;

				Player.m_players[0].m_has_fired = m_player_fired;
				Player.m_players[0].m_damaged = m_player_damaged;
				
				Player.m_players[0].m_inventory.resetScore(m_current_score, m_normal_kills, m_small_kills, m_boss_kills, m_shots_fired, m_aliens_hit);

				Pickup.applyState(m_pickups, m_pickups.Length);
				Door.applyState(m_doors, m_doors.Length);
				ShootableManager.applyState(m_shootables, m_shootables.Length);
				GameLogic.restoreGameState(m_logic_state);

				Game.setPlayTime(m_play_time);
			}

			/// <summary>
			/// Resets scores, ranking, unlock, validity, play time and completion only; the
			/// snapshot fields and burn arrays keep whatever they held.
			/// </summary>
			public void initialise()
			{
				m_high_score = 0;
				m_retro_high_score = 0;
				m_ranking = -1;
				m_unlocked = false;
				m_logic_state = 0;
				m_valid_record = false;
				m_play_time = 0;
				m_best_completion_time = -1.0f;
				m_complete_retro = false;
			}

			
			/// <summary>
			/// The field order here is the file layout and must match readsavedata exactly; it
			/// comes to 137 bytes per level, including 72 bytes of burn arrays.
			/// </summary>
			public void writesavedata()
			{
				Serialise.WriteInt(m_high_score);
				Serialise.WriteInt(m_retro_high_score);
				Serialise.WriteInt(m_ranking);
				Serialise.WriteBool(m_unlocked);
				Serialise.WriteFloat(m_best_completion_time);
				Serialise.WriteBool(m_complete_retro);
				Serialise.WriteBool(m_valid_record);

				Serialise.WriteInt(m_player_x);
				Serialise.WriteInt(m_player_y);
				Serialise.WriteByteArray(m_pickups);
				Serialise.WriteByteArray(m_doors);
				Serialise.WriteByteArray(m_shootables);

				Serialise.WriteInt(m_logic_state);
				Serialise.WriteInt(m_active_pickup_layer);

				Serialise.WriteInt(m_current_score);
				Serialise.WriteInt(m_normal_kills);
				Serialise.WriteInt(m_small_kills);
				Serialise.WriteInt(m_boss_kills);
				Serialise.WriteInt(m_shots_fired);
				Serialise.WriteInt(m_aliens_hit);

				Serialise.WriteFloat(m_play_time);

				Serialise.WriteBool(m_player_fired);
				Serialise.WriteBool(m_player_damaged);
			}
					
			/// <summary>
			/// Mirrors writesavedata field for field; adding, removing or reordering a field breaks
			/// both this layout and the total length checked by open.
			/// </summary>
			public void readsavedata()
			{
				m_high_score = Serialise.ReadInt();
				m_retro_high_score = Serialise.ReadInt();
				m_ranking = Serialise.ReadInt();
				m_unlocked = Serialise.ReadBool();
				m_best_completion_time = Serialise.ReadFloat();
				m_complete_retro = Serialise.ReadBool();
				m_valid_record = Serialise.ReadBool();

				m_player_x = Serialise.ReadInt();
				m_player_y = Serialise.ReadInt();
				Serialise.ReadByteArray(m_pickups);
				Serialise.ReadByteArray(m_doors);
				Serialise.ReadByteArray(m_shootables);

				m_logic_state = Serialise.ReadInt();
				m_active_pickup_layer = Serialise.ReadInt();
				
				m_current_score = Serialise.ReadInt();
				m_normal_kills = Serialise.ReadInt();
				m_small_kills = Serialise.ReadInt();
				m_boss_kills = Serialise.ReadInt();
				m_shots_fired = Serialise.ReadInt();
				m_aliens_hit = Serialise.ReadInt();

				m_play_time = Serialise.ReadFloat();

				m_player_fired = Serialise.ReadBool();
				m_player_damaged = Serialise.ReadBool();
			}
		}

		// ==========================================
		// WORLD DATA ===============================
		// ==========================================
		public class GameState
		{
			/// <summary>
			/// Slots start null and are only filled by initialise, which must run before
			/// readsavedata or writesavedata walks them.
			/// </summary>
			public LevelState[] m_levels = new LevelState[MaxLevels];

			public void initialise()
			{
				// reset
				for (int i = 0; i < MaxLevels; i++)
				{
					// Existing level objects are reused and reset, so references held elsewhere
					// stay valid across a reinitialise.
					if (m_levels[i] == null)
						m_levels[i] = new LevelState();
					m_levels[i].initialise();
				}
			}
			
			public void writesavedata()
			{
				for (int i = 0; i < MaxLevels; i++)
				{
					m_levels[i].writesavedata();
				}
			}

			public void readsavedata()
			{
				for (int i = 0; i < MaxLevels; i++)
				{
					m_levels[i].readsavedata();
				}
			}

		}

		// ==========================================

		public class GameSettings
		{
			public bool m_retro_mode_enabled;
			public bool m_fixed_stick_enabled;
			public bool m_music_enabled;
			public bool m_sfx_enabled;
			public bool m_mission_assist_enabled;

			/// <summary>
			/// Defaults: retro mode off, and fixed stick, music, sound effects and mission assist
			/// on.
			/// </summary>
			public void initialise()
			{
				m_retro_mode_enabled = false;
				m_fixed_stick_enabled = true;
				m_music_enabled = true;
				m_sfx_enabled = true;
				m_mission_assist_enabled = true;
			}
			
			public void writesavedata()
			{
				Serialise.WriteBool(m_retro_mode_enabled);
				Serialise.WriteBool(m_fixed_stick_enabled);
				Serialise.WriteBool(m_music_enabled);
				Serialise.WriteBool(m_sfx_enabled);
				Serialise.WriteBool(m_mission_assist_enabled);
			}
			
			public void readsavedata()
			{
				m_retro_mode_enabled = Serialise.ReadBool();
				m_fixed_stick_enabled = Serialise.ReadBool();
				m_music_enabled = Serialise.ReadBool();
				m_sfx_enabled = Serialise.ReadBool();
				m_mission_assist_enabled = Serialise.ReadBool();
			}
		}

		// ==========================================

		public class TrackedStates
		{
			/// <summary>
			/// 128 ints, written as 512 bytes in index order.
			/// </summary>
			public int[] m_items = new int[MaxTrackedItems];

			public void initialise()
			{
				for (int i = 0; i < MaxTrackedItems; i++)
				{
					m_items[i] = 0;
				}
			}
			
			public void writesavedata()
			{
				for (int i = 0; i < MaxTrackedItems; i++)
				{
					Serialise.WriteInt(m_items[i]);
				}
			}
			
			public void readsavedata()
			{
				for (int i = 0; i < MaxTrackedItems; i++)
				{
					m_items[i] = Serialise.ReadInt();
				}
			}
		}

		// ==========================================
		// "MASTER SAVE DATA FOR ALL WORLD DATA"
		// ==========================================
		public class SaveData
		{
			/// <summary>
			/// Format number written first; a load whose stored value differs from SaveType is
			/// refused.
			/// </summary>
			public int m_type;

			public GameState[] m_game_states = new GameState[MaxWorlds];

			public Player.Inventory m_inventory = new Player.Inventory();

			public GameSettings m_game_settings = new GameSettings();

			public long m_next_ad_time;


			public TrackedStates m_tracked_states = new TrackedStates();
			public int m_purchased_credits;

			public void initialise()
			{
				// Stamps the current format so that the next write carries it.
				m_type = SaveType;
				m_next_ad_time = 0;
				m_purchased_credits = 0;

				for (int i = 0; i < MaxWorlds; i++)
				{
					if (m_game_states[i] == null)
						m_game_states[i] = new GameState();
					m_game_states[i].initialise();
				}

				// prime certain features.
				m_game_states[0].m_levels[0].m_unlocked = true;					// first level of repulse prime
				m_game_states[1].m_levels[0].m_unlocked = true;					// first level of abe prime
				m_game_states[4].m_levels[0].m_unlocked = true;					// first level of retro prime
				m_game_states[3].m_levels[0].m_unlocked = true;					// first level of abe crystal

				// additional data
				m_inventory.initialise();
				m_game_settings.initialise();
				m_tracked_states.initialise();
			}

			public bool writesavedata()
			{
				// The order below (type, credits, ad time, inventory, the five worlds, settings,
				// tracked items) is the file layout that readsavedata follows.
				Serialise.begin();
				Serialise.WriteInt(m_type);
				Serialise.WriteInt(m_purchased_credits);
				Serialise.WriteLong(m_next_ad_time);

				m_inventory.writesavedata();

				for (int i = 0; i < MaxWorlds; i++)
				{
					m_game_states[i].writesavedata();
				}

				m_game_settings.writesavedata();
				m_tracked_states.writesavedata();

				Serialise.finalise();

				return (true);
			}

			public bool readsavedata()
			{
				bool rv = false;
				if (Serialise.open() == true)
				{
					int type = Serialise.ReadInt();
					// A type mismatch returns false without reading further, so the tree keeps its
					// defaults and SaveMgr.initialise then writes over the file.
					if (type == SaveType)
					{
						m_type = type;
						m_purchased_credits = Serialise.ReadInt();
						m_next_ad_time = Serialise.ReadLong();
						m_inventory.readsavedata();

						for (int i = 0; i < MaxWorlds; i++)
						{
							m_game_states[i].readsavedata();
						}

						m_game_settings.readsavedata();
						m_tracked_states.readsavedata();

						rv = true;
					}
				}

				// Runs even when open failed, so the read buffer is always dropped; in read mode
				// nothing is written.
				Serialise.finalise();

				return (rv);
			}
		}
	}
}
