/*
 * Keeps one level's pickups in a static, growable list together with an eight-slot ring of fading
 * text popups. initialise must run once before reset, because reset writes into the popups that
 * initialise creates. addPickup fills the list and checkPickup collects an item under a world
 * position: it swaps in the replacement tile, shows a popup, plays a sound and updates
 * achievements and tutorials. process advances the shared animation counter and popup lifetimes,
 * and render reads them to draw both. getState and applyState pack the collected flags one bit per
 * pickup for saving and restoring.
 */
using System;

namespace AlienBreed
{
	public class Pickup
	{
		public enum PickupType
		{
			Type_None,
			Type_Life,
			Type_FirstAid,
			Type_Key,
			Type_Clip,
			Type_100C,
			Type_1000C,
			Type_Cnt
		};
		public PickupType	m_type;
		public int			m_wx;
		public int			m_wy;
		public bool			m_collected;
		
		public Pickup(PickupType pickup_type, int wx, int wy)
		{
			m_type = pickup_type;
			m_wx = wx;
			m_wy = wy;
			m_collected = false;
		}

		/// <summary>
		/// Holds one slot at first; addPickup grows it, and only the first m_pickups_c entries are
		/// valid.
		/// </summary>
		static Pickup[]		m_pickups = new Pickup[1];
		static int			m_pickups_c = 0;
		/// <summary>
		/// Tile index written over the base layer wherever a pickup is collected.
		/// </summary>
		static int			m_rep_tile = 0;
		static string[]		m_type_text = new string[(int)PickupType.Type_Cnt];
		static bool			m_initialised = false;
		public class Popup
		{
			public int		m_wx;
			public int		m_wy;
			public string	m_text;
			public float	m_life;
		}
		/// <summary>
		/// Ring buffer; m_next_popup names the slot that addPopup overwrites next.
		/// </summary>
		static Popup[]	m_popups = new Popup[8];
		static int		m_next_popup = 0;
		/// <summary>
		/// Runs from 0 up to 16, gaining 8 per frametime unit; render turns it into a frame.
		/// </summary>
		static float	m_pickup_anim_frame = 0.0f;
		static int		m_collect_count = 0;

		public static void reset()
		{
			// Dropping the reference before shrinking keeps the one remaining slot empty.
			m_pickups[0] = null;
			Array.Resize(ref m_pickups, 1);
			m_pickups_c = 0;
			m_collect_count = 0;
			for (int i = 0; i != 8; ++i)
			{
				m_popups[i].m_life = 0.0f;
			}
		}
		
		public static void initialise()
		{
			if (!m_initialised)
			{
				for (int i = 0; i != 8; ++i)
				{
					m_popups[i] = new Popup();
				}
				
				m_type_text[(int)PickupType.Type_Life] = TranslationMgr.get("pickup_popup_life");
				m_type_text[(int)PickupType.Type_FirstAid] = TranslationMgr.get("pickup_popup_firstaid");
				m_type_text[(int)PickupType.Type_Clip] = TranslationMgr.get("pickup_popup_clip");
				m_type_text[(int)PickupType.Type_Key] = TranslationMgr.get("pickup_popup_key");
				m_type_text[(int)PickupType.Type_100C] = TranslationMgr.get("pickup_popup_100c");
				m_type_text[(int)PickupType.Type_1000C] = TranslationMgr.get("pickup_popup_1000c");
				reset();
				m_initialised = true;
			}
		}
		
		public static void process(float frametime)
		{		
			// Wrapping by subtraction keeps the fraction left over after reaching 16.
			m_pickup_anim_frame += frametime * 8.0f;
			if (m_pickup_anim_frame >= 16.0f)
			{
				m_pickup_anim_frame -= 16.0f;
			}
			
			for (int i = 0; i != 8; ++i)
			{
				Popup p = m_popups[i];
				if (p.m_life > 0.0f)
				{
					p.m_life -= frametime;
				}
			}
		}
		
		public static void render()
		{		
			if (!SaveMgr.isRetroMode())
			{
				iRect cr = new iRect();
				ViewManager.getClippingRegion(cr);
			
				// Maps the integer part 0..15 to 0,1,2,3,3,2,1,0 followed by eight zeros. For
				// example 5 becomes 7-5=2, and 9 gives -2, which is clamped to 0.
				int pickup_anim_frame = (int)m_pickup_anim_frame;
				if (pickup_anim_frame > 3)
				{
					pickup_anim_frame = 7 - pickup_anim_frame;
					if (pickup_anim_frame < 0)
					{
						pickup_anim_frame = 0;
					}
				}

				TileSet anim = Game.m_world_info.m_animated_set;
				int anim_set_start = (anim.m_n_cols*(anim.m_n_rows-1));
				// Frame 0 draws nothing, and the decrement turns 1..3 into one of the three
				// animation frames.
				if (pickup_anim_frame != 0)
				{
					pickup_anim_frame--;
					
					{
						// draw the animated anims 16x16
						
						int pickup_c = 0;
						while (pickup_c != m_pickups_c)
						{
							Pickup p = m_pickups[pickup_c++];
							
							if (!p.m_collected)
							{
								if (p.m_wx >= cr.left && p.m_wx <= cr.right && p.m_wy >= cr.top && p.m_wy <= cr.bottom)
								{
									PickupType t = p.m_type;
									// Each type after Type_None owns three tiles in the tile set's
									// last row. For example Type_Key (3) at frame 1 uses
									// anim_set_start + 2*3 + 1.
									int tile_index = anim_set_start + ((int)t-1)*3 + pickup_anim_frame;
									TileMapping b = anim.m_tilemap[tile_index];
									Sprites.AddSprite16(b.m_bitmap, p.m_wx, p.m_wy, b.m_u_pos, b.m_v_pos, b.m_u_size, b.m_v_size);
								}
							}
						}
					}
				}
			}
			
			Sprites.SetAlphaMode(true);
			
			Font fnt = new Font(Game.m_font);
			fnt.m_halign = Font.HAlign.HAlign_Centre;
			fnt.m_valign = Font.VAlign.VAlign_Centre;
			
			int scale = 4;
			
			bool coloured = false;
			for (int i = 0; i != 8; ++i)
			{
				Popup p = m_popups[i];
				if (p.m_life > 0.0f)
				{
					// Alpha is 255 while more than one unit of life remains and then fades to 0.
					// Adding it into the colour's zero low byte sets the alpha.
					uint alpha = (uint)(p.m_life * 255.0f);
					if (alpha > 255)
					{
						alpha = 255;
					}
					Sprites.SetColorF(0xA8F89E00 + alpha);
					coloured = true;
					
					fnt.print2(p.m_wx, p.m_wy, scale, scale, p.m_text);
				}
			}
			
			// Restores opaque white only when a popup changed the colour.
			if (coloured)
			{
				Sprites.SetColorF(0xFFFFFFFF);
			}
		}
		
		public static void setReplacementTile(int rep_tile)
		{
			m_rep_tile = rep_tile;
		}
		
		public static int addPickup(PickupType pickup_type, int wx, int wy)
		{
			Pickup p = new Pickup(pickup_type, wx, wy);

			// The array grows one slot at a time, so it always keeps at least one slot free past
			// the count.
			if (m_pickups_c+1 >= m_pickups.GetLength(0))
			{
				Array.Resize(ref m_pickups, m_pickups_c+1);
			}
			
			m_pickups[m_pickups_c++] = p;
			
			// Returns the new count, which is the stored index plus one.
			return m_pickups_c;
		}
		
		public static PickupType checkPickup(int wx, int wy)
		{
			int pickup_c = 0;
			bool commented = false;
			while (pickup_c != m_pickups_c)
			{
				Pickup p = m_pickups[pickup_c++];
				
				if (!p.m_collected)
				{
					if (p.m_type != PickupType.Type_None)
					{
						// Distances are measured from the pickup's centre, eight units in from its
						// corner. A hit needs both distances below 16.
						int dist_x = wx - (p.m_wx + 8);	if (dist_x < 0) dist_x = -dist_x;
						int dist_y = wy - (p.m_wy + 8);	if (dist_y < 0) dist_y = -dist_y;
						if (dist_x < 16 && dist_y < 16)
						{
							// Dividing the world position by 16 gives tile coordinates for the
							// replacement tile.
							Game.m_tilemap.writeTileByTileCoords(Game.m_world_info.m_base_layer, p.m_wx/16, p.m_wy/16, (ushort)m_rep_tile);
							addPopup(p);
							p.m_collected = true;
							
							m_collect_count++;
							// Compares against the total pickup count, so progress accrues on
							// every collection once all pickups are taken.
							if (m_collect_count >= m_pickups_c)
							{
								Achievements.accrueProgress(Achievements.AchId.Scavenger, 1);
							}
							
							if (!commented)
							{
								switch (p.m_type)
								{
								case PickupType.Type_Clip:				Achievements.accrueProgress(Achievements.AchId.Hoarder, 1);		Game.play(SFX.SFX_CLIP);	TutorialMgr.popType("ammo");		break;
								case PickupType.Type_Key:				Achievements.accrueProgress(Achievements.AchId.Hoarder, 1);		Game.play(SFX.SFX_KEY);		TutorialMgr.popType("key");			break;
								case PickupType.Type_100C:				Achievements.accrueProgress(Achievements.AchId.RainyDay, 100);	Achievements.accrueProgress(Achievements.AchId.Teamster, 100);	Game.play(SFX.SFX_PICKUP);	TutorialMgr.popType("credits");		break;
								case PickupType.Type_1000C:				Achievements.accrueProgress(Achievements.AchId.RainyDay, 1000);	Achievements.accrueProgress(Achievements.AchId.Teamster, 1000);	Game.play(SFX.SFX_PICKUP);	TutorialMgr.popType("credits");		break;
								case PickupType.Type_FirstAid:			Achievements.accrueProgress(Achievements.AchId.Hoarder, 1);		Game.play(SFX.SFX_PICKUP);	TutorialMgr.popType("firstaid");	break;
								case PickupType.Type_Life:				Game.play(SFX.SFX_PICKUP);	TutorialMgr.popType("life");		break;
								default:								Game.play(SFX.SFX_PICKUP);		break;
								}
								commented = true;
							}
							
							// Returns at the first hit, so each call collects at most one pickup.
							return p.m_type;
						}
					}
				}
			}
			return PickupType.Type_None;
		}

		private static void addPopup(Pickup p)
		{
			Popup popup = m_popups[m_next_popup];
			m_next_popup++;
			// Wraps after eight, so a ninth popup overwrites the oldest one.
			if (m_next_popup >= 8)
			{
				m_next_popup = 0;
			}
			
			popup.m_wx = p.m_wx + 8;
			popup.m_wy = p.m_wy + 8;
			popup.m_text = m_type_text[(int)p.m_type];
			// Popup lifetime in frametime units; process counts it down.
			popup.m_life = 2.0f;
		}
		
		/// <summary>
		/// Bit i of states[b] stands for pickup b*8+i, lowest bit first. For example pickup 10 is
		/// bit 2 of byte 1. Set bits mark pickups as collected, and clear bits leave them
		/// unchanged.
		/// </summary>
		public static void applyState(byte[] states, int bytecnt)
		{
			int pickup_c = 0;
			int byte_c = 0;
			while (bytecnt > 0)
			{
				for (int i = 0; i != 8; ++i)
				{
					// Stops once every pickup has been visited, even if bytes remain.
					if (pickup_c >= m_pickups_c)
					{
						return;
					}
					
					Pickup p = m_pickups[pickup_c++];
					if ((states[byte_c] & (1<<i)) != 0)
					{
						Game.m_tilemap.writeTileByTileCoords(Game.m_world_info.m_base_layer, p.m_wx/16, p.m_wy/16, (ushort)m_rep_tile);
						p.m_collected = true;
						m_collect_count++;
					}
				}
				
				bytecnt--;
				byte_c++;
			}
		}
		
		/// <summary>
		/// Writes every pickup's flag, setting or clearing its bit so stale bits are overwritten.
		/// Bits past the last pickup are left as they were.
		/// </summary>
		public static void getState(byte[] states, int bytecnt)
		{			
			int pickup_c = 0;
			int byte_c = 0;
			while (bytecnt > 0)
			{
				for (int i = 0; i != 8; ++i)
				{
					if (pickup_c >= m_pickups_c)
					{
						return;
					}
					
					Pickup p = m_pickups[pickup_c++];
					if (p.m_collected)
					{
						states[byte_c] |= (byte)(1<<i);
					}
					else
					{
						states[byte_c] &= (byte)~(1<<i);
					}
				}
				
				bytecnt--;
				byte_c++;
			}
		}
	}
}
