/*
 * Manages the level's doors in one static list: sliding doors that the player opens by pushing
 * toward them with a key, or by shooting them down, and arc doors whose open direction flips when
 * one of four shootable switches is hit. Level setup fills the tile table through setLeft,
 * setRight, setTop and setBottom, then adds doors with addLeft, addTop or addArcDoor, and each
 * door's id is its index in m_doors. During play, triggerIfNear and shoot mark a closed door
 * active. process then steps its frame until the door is open, and updateImage rewrites its tiles
 * and collision at each step. getState and applyState save and restore which doors are open, one
 * bit per door.
 */
using System;
using Sce.PlayStation.Core;

namespace AlienBreed 
{
	// Doors are oriented as follows:
	// #### : TYPE_HORIZONTAL
	//  ##  : TYPE_VERTICAL
  	//  ##  : 
	public class Door
	{
		/// <summary>
		/// The values index the first dimension of m_gids, so Horizontal is 0 and Vertical is 1;
		/// Arc has no tile entry there.
		/// </summary>
		public enum Door_Type
		{
			Type_Horizontal = 0,
			Type_Vertical
			,Type_Arc
		}
		/// <summary>
		/// All doors of the current level. The add methods grow it so its length stays equal to the
		/// door count (at least one), and reset shrinks it back to one empty slot.
		/// </summary>
		public static Door[] m_doors = new Door[1];
		/// <summary>
		/// Number of live doors; only m_doors[0] to m_doors[m_doors_c-1] are read.
		/// </summary>
		public static int    m_doors_c = 0;

		public int m_id;
		/// <summary>
		/// Shootable ids of an arc door's switches, in the order left, right, top, bottom; they
		/// stay -1 for sliding doors.
		/// </summary>
		public int[] m_shootable_ids = new int[4] { -1,-1,-1,-1 };
		/// <summary>
		/// For sliding doors this is the world pixel position of the first tile, since updateImage
		/// divides it by 16. Arc doors use tile coordinates here, which the constructor shifts left
		/// by 4 for the switch targets.
		/// </summary>
		public int m_wx;
		public int m_wy;
		/// <summary>
		/// Opening animation frame, from 0 (closed and solid) to 3 (open); it indexes m_gids.
		/// </summary>
		public int m_frame;
		/// <summary>
		/// Seconds left before process takes the next frame step.
		/// </summary>
		public float m_frame_delay;
		/// <summary>
		/// True while the opening animation runs; triggerIfNear and shoot set it, and process
		/// clears it once the door is open.
		/// </summary>
		public bool  m_active;
		public bool  m_open;
		public Door_Type m_type = Door_Type.Type_Horizontal; 
		/// <summary>
		/// Shot damage counter for sliding doors; shoot takes 4 per hit.
		/// </summary>
		public int m_health;
		/// <summary>
		/// Arc door state: true when the horizontal arcs are lit and the left and right switches
		/// are live, false for the opposite.
		/// </summary>
		public bool m_arc_open_horizontal;

		public AnimManager.AnimInst m_top_switch;
		public AnimManager.AnimInst m_bottom_switch;
		public AnimManager.AnimInst m_left_switch;
		public AnimManager.AnimInst m_right_switch;

		public AnimManager.AnimInst m_top_arc;
		public AnimManager.AnimInst m_bottom_arc;
		public AnimManager.AnimInst m_left_arc;
		public AnimManager.AnimInst m_right_arc;

		public AnimManager.AnimInst m_horizontal_indicator;
		public AnimManager.AnimInst m_vertical_indicator;
		
		/// <summary>
		/// The id must match the door's future index in m_doors, as the add methods ensure, because
		/// cbDoor looks the door up by that value.
		/// </summary>
		public Door(int id, int wx, int wy, Door_Type type)
		{
			m_id = id;
			m_wx = wx;
			m_wy = wy;
			m_type = type;
			m_active = false;
			m_open = false;
			m_frame = 0;
			m_frame_delay = 0.0f;
			m_shootable_ids[0] = m_shootable_ids[1] = m_shootable_ids[2] = m_shootable_ids[3] = -1;
			m_health = 100;
			
			if (type == Door_Type.Type_Arc) 
			{
				TileMap tm           = Game.m_tilemap;
				TileLayer base_layer = Game.m_world_info.m_base_layer;

				m_left_arc  = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("vertical_arc"), wx - 2, wy);
				m_right_arc = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("vertical_arc"), wx + 4, wy);
				
				m_top_arc    = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("horizontal_arc"), wx, wy - 2);
				m_bottom_arc = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("horizontal_arc"), wx, wy + 4);	
			
				m_left_switch = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("arc_switch_left"), wx - 1, wy + 5); 
				// Switch targets are 16 by 16 pixel boxes, and the tile position shifted left by 4
				// gives the pixel corner: with wx=10 and wy=6 the left switch box starts at (144,
				// 176).
				m_shootable_ids[0] = ShootableManager.addShootable(ShootableManager.ShootableType.Type_CallBack, ((wx-1)<<4), ((wy+5)<<4), 16, 16, null, cbDoor, m_id);

				m_right_switch = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("arc_switch_right"), wx + 3, wy - 3); 
				m_shootable_ids[1] = ShootableManager.addShootable(ShootableManager.ShootableType.Type_CallBack, ((wx+3)<<4), ((wy-3)<<4), 16, 16, null, cbDoor, m_id);

				m_top_switch = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("arc_switch_top"), wx + 5, wy - 1); 
				m_shootable_ids[2] = ShootableManager.addShootable(ShootableManager.ShootableType.Type_CallBack, ((wx+5)<<4), ((wy-1)<<4), 16, 16, null, cbDoor, m_id);

				m_bottom_switch = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("arc_switch_bottom"), wx - 3, wy + 3); 
				m_shootable_ids[3] = ShootableManager.addShootable(ShootableManager.ShootableType.Type_CallBack, ((wx - 3)<<4), ((wy + 3)<<4), 16, 16, null, cbDoor, m_id);

				m_horizontal_indicator = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("arc_door_horizontal"), wx, wy + 1);
				m_vertical_indicator   = AnimManager.addAnimInstance(tm, base_layer, AnimManager.findAnim("arc_door_vertical"), wx + 1, wy);

				m_horizontal_indicator.setMode(AnimManager.AnimType.Anim_Loop);
				m_vertical_indicator.setMode(AnimManager.AnimType.Anim_Disabled);

				// Draws the starting indicator tiles directly, frame 0 for vertical and 1 for
				// horizontal, matching the horizontal state set just below.
				m_vertical_indicator.m_anim.applyFrame(tm, base_layer, wx+1, wy, 0);
				m_horizontal_indicator.m_anim.applyFrame(tm, base_layer, wx, wy+1, 1);

				m_arc_open_horizontal = true;		
			}

			// For sliding doors this draws frame 0, writing the closed tiles and solid collision.
			updateImage();
		}

		/// <summary>
		/// Redraws a door from its state. For arc doors it lights one pair of arcs and re-arms the
		/// switches that flip to the other state. For sliding doors it writes both tiles for the
		/// current frame.
		/// </summary>
		public void updateImage()
		{
			if (m_type == Door_Type.Type_Arc)
			{
				TileMap tm           = Game.m_tilemap;
				TileLayer base_layer = Game.m_world_info.m_base_layer;

				// Horizontal state: the left and right switches play and have their shootables
				// reset so a new hit can flip the door. The top and bottom switches are held
				// manual and stay shot, because ShootableManager.collide skips targets that are
				// already shot.
				if (m_arc_open_horizontal == true) 
				{
					m_left_arc.setAnim("vertical_arc_off",0);
					m_right_arc.setAnim("vertical_arc_off",0);
					
					m_top_arc.setAnim("horizontal_arc",0);
					m_bottom_arc.setAnim("horizontal_arc",0);

					m_left_arc.setMode(AnimManager.AnimType.Anim_UseAnim);
					m_right_arc.setMode(AnimManager.AnimType.Anim_UseAnim);
					m_top_arc.setMode(AnimManager.AnimType.Anim_UseAnim);
					m_bottom_arc.setMode(AnimManager.AnimType.Anim_UseAnim);

					m_left_arc.m_dir = 1;
					m_right_arc.m_dir = 1;
					m_top_arc.m_dir = 1;
					m_bottom_arc.m_dir = 1;

					m_left_arc.setFrame(0);
					m_right_arc.setFrame(0);
					m_top_arc.setFrame(0);
					m_bottom_arc.setFrame(0);

					m_vertical_indicator.m_anim.applyFrame(tm, base_layer, m_wx+1, m_wy, 0);
					m_vertical_indicator.setMode(AnimManager.AnimType.Anim_Disabled);

					m_horizontal_indicator.m_anim.applyFrame(tm, base_layer, m_wx, m_wy+1, 1);
					m_horizontal_indicator.setMode(AnimManager.AnimType.Anim_Loop);

					m_left_switch.setMode(AnimManager.AnimType.Anim_UseAnim);
					m_right_switch.setMode(AnimManager.AnimType.Anim_UseAnim);
					
					m_left_switch.m_dir = 1;
					m_right_switch.m_dir = 1;
					
					ShootableManager.reset(m_shootable_ids[0]);
					ShootableManager.reset(m_shootable_ids[1]);

					m_top_switch.setMode(AnimManager.AnimType.Anim_Manual);
					m_bottom_switch.setMode(AnimManager.AnimType.Anim_Manual);

					m_left_switch.setFrame(0);
					m_right_switch.setFrame(0);
					m_top_switch.setFrame(0);
					m_bottom_switch.setFrame(0);
				}
				else
				{
					// The vertical state mirrors the branch above, with the top and bottom
					// switches as the live, re-armed pair.
					m_left_arc.setAnim("vertical_arc",0);
					m_right_arc.setAnim("vertical_arc",0);
					
					m_top_arc.setAnim("horizontal_arc_off",0);
					m_bottom_arc.setAnim("horizontal_arc_off",0);

					m_left_arc.setMode(AnimManager.AnimType.Anim_UseAnim);
					m_right_arc.setMode(AnimManager.AnimType.Anim_UseAnim);
					m_top_arc.setMode(AnimManager.AnimType.Anim_UseAnim);
					m_bottom_arc.setMode(AnimManager.AnimType.Anim_UseAnim);

					m_left_arc.m_dir = 1;
					m_right_arc.m_dir = 1;
					m_top_arc.m_dir = 1;
					m_bottom_arc.m_dir = 1;

					m_left_arc.setFrame(0);
					m_right_arc.setFrame(0);
					m_top_arc.setFrame(0);
					m_bottom_arc.setFrame(0);

					m_vertical_indicator.m_anim.applyFrame(tm, base_layer, m_wx+1, m_wy, 1);
					m_vertical_indicator.setMode(AnimManager.AnimType.Anim_Loop);

					m_horizontal_indicator.m_anim.applyFrame(tm, base_layer, m_wx, m_wy+1, 0);
					m_horizontal_indicator.setMode(AnimManager.AnimType.Anim_Disabled);

					m_left_switch.setMode(AnimManager.AnimType.Anim_Manual);
					m_right_switch.setMode(AnimManager.AnimType.Anim_Manual);

					m_top_switch.setMode(AnimManager.AnimType.Anim_UseAnim);
					m_bottom_switch.setMode(AnimManager.AnimType.Anim_UseAnim);
					
					ShootableManager.reset(m_shootable_ids[2]);
					ShootableManager.reset(m_shootable_ids[3]);

					m_top_switch.m_dir = 1;
					m_bottom_switch.m_dir = 1;

					m_left_switch.setFrame(0);
					m_right_switch.setFrame(0);
					m_top_switch.setFrame(0);
					m_bottom_switch.setFrame(0);
				}
				
			}
			else
			{
				int wx = m_wx;
				int wy = m_wy;

				// A door has two tiles, halves 0 and 1 of m_gids. The second tile is 16 pixels
				// below the first for vertical doors and 16 pixels to the right for horizontal
				// ones.
				for (int dif = 0; dif < 2; dif++)
				{
					int tilegid = 0;
					
					if (m_type == Door_Type.Type_Vertical) 
					{
						tilegid = m_gids[(int)Door_Type.Type_Vertical, dif, m_frame];							
					} 
					else if (m_type == Door_Type.Type_Horizontal)
					{
						tilegid = m_gids[(int)Door_Type.Type_Horizontal, dif, m_frame];
					}
	
					Game.m_tilemap.writeTileByTileCoords(Game.m_world_info.m_base_layer, wx/16, wy/16, (ushort)(tilegid));

					// Frame 0 is the closed door, so its tiles block movement with collision
					// 0xffff. Every later frame clears collision, so the door becomes passable
					// from its first frame step.
					if (m_frame == 0)
					{					
						Game.m_tilemap.writeTileCollisionData(wx,wy, 0xffff);
					}
					else 
					{
						Game.m_tilemap.writeTileCollisionData(wx,wy, 0);
					}

					if (m_type == Door_Type.Type_Vertical)
						wy += 16;
					else if (m_type == Door_Type.Type_Horizontal)
						wx += 16;
				}
			}
		}

		/// <summary>
		/// Top or bottom switches (slots 2 and 3) select the horizontal state, left or right (slots
		/// 0 and 1) select vertical, and any other id changes nothing. The sound and redraw happen
		/// only on a real change.
		/// </summary>
		public void buttonShot(int button_id)
		{
			bool was_open = m_arc_open_horizontal;
			if (button_id == m_shootable_ids[2] || button_id == m_shootable_ids[3])
				m_arc_open_horizontal = true;
			else if (button_id == m_shootable_ids[0] || button_id == m_shootable_ids[1])
				m_arc_open_horizontal = false;

			if (m_arc_open_horizontal != was_open)
			{			
				Game.play(SFX.SFX_DOOR);
				updateImage();
			}
		}

		/// <summary>
		/// Empties the list for a new level. Slot 0 is nulled first because Array.Resize to length
		/// 1 keeps element 0. The flag reset lets the tutorial pop happen again.
		/// </summary>
		public static void reset()
		{
			m_doors[0] = null;
			Array.Resize(ref m_doors, 1);
			m_doors_c = 0;
			m_first_door_opened = false;
		}

		/// <summary>
		/// Appends a horizontal sliding door and returns its index, which is also its id. Resizing
		/// to m_doors_c+1 before the store keeps the array exactly as long as the count; the first
		/// add reuses the initial length-1 array.
		/// </summary>
		public static int addLeft(int wx, int wy)
		{		
			int ix = m_doors_c;
			Door new_door = new Door(ix, wx, wy, Door_Type.Type_Horizontal);
		
		    if (m_doors_c + 1 >= m_doors.Length)
		    {
				Array.Resize(ref m_doors, m_doors_c+1);
			}

			m_doors[m_doors_c++] = new_door;
			return ix;
		}

		public static int addTop(int wx, int wy)
		{	
			int ix = m_doors_c;
			Door new_door = new Door(ix, wx, wy, Door_Type.Type_Vertical);
		
		    if (m_doors_c + 1 >= m_doors.Length)
		    {
				Array.Resize(ref m_doors, m_doors_c+1);
			}
			
			m_doors[m_doors_c++] = new_door;
			return ix;
		}

		public static int addArcDoor(int wx, int wy)
		{	
			int ix = m_doors_c;
			Door new_door = new Door(ix, wx, wy, Door_Type.Type_Arc);
		
		    if (m_doors_c + 1 >= m_doors.Length)
		    {
				Array.Resize(ref m_doors, m_doors_c+1);
			}
			
			m_doors[m_doors_c++] = new_door;
			return ix;
		}

		/// <summary>
		/// Advances each opening door by one frame per 0.1 seconds. A freshly activated door has a
		/// delay of 0, so it steps on the next call. After reaching frame 3 the door is marked open
		/// and inactive, and it is skipped from then on.
		/// </summary>
		public static void process(float frametime)
		{
			for (int ix = 0; ix != m_doors_c; ix++)
			{			
				Door d = m_doors[ix];
				if (d.m_open == false && d.m_active == true)
				{					
					d.m_frame_delay -= frametime;
					if (d.m_frame_delay <= 0)
					{
						d.m_frame_delay = 0.1f;
						d.m_frame++;
						if (d.m_frame >= 3)
						{
							d.m_open   = true;	
							d.m_active = false;
						}
						d.updateImage();
					}
				}
			}
		}

		/// <summary>
		/// Tile ids indexed by [door type, half, frame]: type 0 is horizontal and 1 vertical, and
		/// half 0 is left or top, 1 right or bottom.
		/// </summary>
		private static int[,,] m_gids = new int[2, 2, 5];

		/// <summary>
		/// Tests the player at pixel (wx, wy), with stick input, against each closed, idle sliding
		/// door. Returns 1 if at least one door started opening, or returns 1 at once when the
		/// player pushes into a door with no keys; otherwise it returns 0. num_keys is only tested
		/// here, never reduced.
		/// </summary>
		public static int triggerIfNear(int wx, int wy, int stick_x, int stick_y, int num_keys)
		{
			int ix = 0;
			bool opening = false;
			for (; ix != m_doors_c; ix++)
			{
				Door d = m_doors[ix];
				if (d.m_open == false && d.m_active == false)
				{
					if (d.m_type == Door_Type.Type_Vertical)
					{
						// A vertical door's centre is (m_wx+8, m_wy+16). The player must be within
						// 32 pixels across and 8 down, and push the stick mostly sideways toward
						// that centre: at wx=100 beside a door at m_wx=120, dirx is 28 and a
						// positive stick_x opens it.
						int dirx = wx - ((d.m_wx)+8);
						if (dirx < 0)
							dirx = -dirx;
						int diry = wy - ((d.m_wy)+16);
						if (diry < 0)
							diry = -diry;
						if ( dirx < 32 && diry < 8)
						{
							dirx = stick_x;
							if (dirx < 0)
								dirx = -dirx;
							diry = stick_y;
							if (diry < 0)
								diry = -diry;					
							if (dirx >= diry && (((wx < (d.m_wx+8)) && (stick_x > 0)) || ((wx > (d.m_wx+8) && stick_x < 0))))
							{					
								if (num_keys > 0)
								{
									d.m_active = true;
									opening = true;
								}
								else
								{
									return 1;
								}
							}
						}
					}
					else
					if (d.m_type == Door_Type.Type_Horizontal)
					{
						// A horizontal door's centre is (m_wx+16, m_wy+8). The test has its axes
						// swapped: within 8 pixels across and 32 vertically, with the stick mostly
						// vertical and pushing toward the centre row.
						int dirx = wx - ((d.m_wx)+16);
						if (dirx < 0) 
							dirx = -dirx;
						int diry = wy - ((d.m_wy)+8);
						if (diry < 0)
							diry = -diry;
						
						if (dirx < 8 && diry < 32)
						{
							dirx = stick_x;
							if (dirx < 0)
								dirx = -dirx;
							diry = stick_y;
							if (diry < 0)
								diry = -diry;					
							if (diry >= dirx && (((wy < (d.m_wy+8)) && (stick_y > 0)) || ((wy > (d.m_wy+8) && stick_y < 0))))
							{					
								if (num_keys > 0)
								{
									d.m_active = true;
									opening = true;
								}
								else
								{
									return 1;
								}
							}						
						}
					}
				}
			}

			// Several doors can start opening in one call, but the sound, tutorial pops and
			// achievement progress happen once. The two tutorial entries are popped only on the
			// first opening since the last reset.
			if (opening) 
			{
				Game.play(SFX.SFX_DOOR);
				if (m_first_door_opened == false)
				{
					TutorialMgr.popByTypeID( (int)TutorialMgr.TutorialTrigger.Trig_OPEN_DOOR_NEED_KEY );
					TutorialMgr.popByTypeID( (int)TutorialMgr.TutorialTrigger.Trig_OPEN_DOOR_NO_KEY );
					m_first_door_opened = true;
				}
				Achievements.accrueProgress(Achievements.AchId.BornInABarn, 1);

				return 1;
			}
			return 0;
		}

		public static void setLeft(int gid, int ix)
		{
			m_gids[(int) Door_Type.Type_Horizontal, 0, ix] = gid;		
		}

		public static void setRight(int gid, int ix)
		{
			m_gids[(int) Door_Type.Type_Horizontal, 1, ix] = gid;
		}

		public static void setTop(int gid, int ix)
		{
			m_gids[(int) Door_Type.Type_Vertical, 0, ix] = gid;		
		}

		public static void setBottom(int gid, int ix)
		{
			m_gids[(int) Door_Type.Type_Vertical, 1, ix] = gid;
		}

		public static bool m_first_door_opened = false;

		/// <summary>
		/// Switch callback for arc doors. door_id is the data given at registration, so the door is
		/// fetched from m_doors instead of using this instance; ids outside the list are ignored.
		/// </summary>
		public void cbDoor(int button_id, int door_id, object context)
		{
			if (door_id >= 0 && door_id < m_doors_c)
			{
				Door d = m_doors[door_id];
				d.buttonShot(button_id);
			}
		}

		/// <summary>
		/// Applies a shot at pixel (wx, wy) to the nearest closed, idle sliding door within 24
		/// pixels. The distance is measured to the middle of a horizontal door's top edge or a
		/// vertical door's left edge. While health is above 0 each hit takes 4. The next hit starts
		/// opening and returns true, so from 100 health the 26th hit opens the door.
		/// </summary>
		public static bool shoot(int wx, int wy)
		{			
			int shoot_range_sq = 24*24;

			int ix = 0;
			Door closest = null;
			int closest_norm = Int32.MaxValue;

			for (; ix != m_doors_c; ix++)
			{
				Door d = m_doors[ix];

				if (d.m_open == false && d.m_active == false)
				{
					if (d.m_type == Door_Type.Type_Horizontal || d.m_type == Door_Type.Type_Vertical)
					{
						int dist_sq = 0;

						if (Door_Type.Type_Horizontal == d.m_type)
						{
							dist_sq = (((d.m_wx+16)-wx) * ((d.m_wx+16)-wx)) + ((d.m_wy - wy) * (d.m_wy - wy));
						}
						else if (Door_Type.Type_Vertical == d.m_type)
						{
							dist_sq = ((d.m_wx - wx) * (d.m_wx - wx)) + (((d.m_wy+16) - wy) * ((d.m_wy+16) - wy));
						}

						if (dist_sq < shoot_range_sq && dist_sq < closest_norm)
						{
							closest = d;
							closest_norm = dist_sq;
						}
					}
				}
			}

			if (closest != null)
			{					
				if (closest.m_health>0)
				{
					closest.m_health -= 4;
				}
				else
				{
					closest.m_active = true;
					Game.play(SFX.SFX_DOOR);
					Achievements.accrueProgress(Achievements.AchId.BornInABarn, 1);

					return true;
				}				
			}

			return false;
		}


		/// <summary>
		/// Restores open doors from a bit set in which door n reads bit n%8 of byte n/8, so door 10
		/// is byte 1, bit 2. A set bit forces frame 3 and open, then redraws; a clear bit leaves
		/// the door unchanged. Stops after bytecnt bytes or after the last door.
		/// </summary>
		public static void applyState(byte[] states, int bytecnt)
		{
			int door_ix = 0;
			int byte_ix = 0;
			while (bytecnt > 0)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (door_ix >= m_doors_c)
						return;					
					Door d = m_doors[door_ix];					
					if ((states[byte_ix] & (1<<j)) != 0)
					{
						d.m_frame=3; 
						d.m_open=true; 
						d.updateImage();
					}
					++door_ix;
				}
				--bytecnt;++byte_ix;
			}
		}

		/// <summary>
		/// Writes one bit per door in the same layout, counting doors that are still opening as
		/// open. Bits past the last door, in the final byte and in any later bytes, are left
		/// untouched.
		/// </summary>
		public static void getState(byte[] states, int bytecnt)
		{			
			int door_ix = 0;
			int byte_ix = 0;
			while (bytecnt > 0)
			{
				for (int j = 0; j < 8; ++j)
				{
					if (door_ix >= m_doors_c)
						return;					
					Door d = m_doors[door_ix];										
					if (d.m_active || d.m_open)
						states[byte_ix] |= (byte)(1<<j);
					else
						states[byte_ix] &= (byte)~(1<<j);
					++door_ix;
				}
				--bytecnt;
				++byte_ix;
			}		
		}		
	}
}
