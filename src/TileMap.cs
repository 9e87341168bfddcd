/*
 * Loads a TMX map (XML) into tilesets, layers and per-tile info indexed by global tile id (gid),
 * builds a merged collision grid, animates looping tiles and queues visible tiles as sprites. The
 * constructor runs Initialise, which calls ParseFile to read tilesets, then layers, then object
 * groups. Initialise then builds each tileset's UV table and finally the collision map.
 * m_tile_infos and m_tileset_lookup are parallel arrays indexed by gid. Gid 0 is an empty cell and
 * is skipped when drawing and when building collisions. Draw walks only the rows and columns
 * overlapping a clip rectangle and hands each visible tile to Sprites.AddSprite16.
 */
using System;
using System.IO;
using System.Xml;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed {
	/// <summary>
	/// Per-gid properties parsed from a tileset's tile entries. m_id is the index within its
	/// tileset and m_gid the global id, so m_gid equals m_id plus the tileset's firstgid.
	/// </summary>
	public class TileInfo {
		public int m_id;
		public int m_gid;
		public enum TileTypes {
			Type_Undefined=0,
			Type_Pickup_Life,
			Type_Pickup_FirstAid,
			Type_Pickup_Key,
			Type_Pickup_Clip,
			Type_Pickup_100C,
			Type_Pickup_1000C,
			Type_Pickup_Replacement,

			Type_Door_Top,
			Type_Door_Top1,
			Type_Door_Top2,
			Type_Door_Top3,
			Type_Door_Bottom,
			Type_Door_Bottom1,
			Type_Door_Bottom2,
			Type_Door_Bottom3,
			Type_Door_Left,
			Type_Door_Left1,
			Type_Door_Left2,
			Type_Door_Left3,
			Type_Door_Right,
			Type_Door_Right1,
			Type_Door_Right2,
			Type_Door_Right3,

			Type_Arc_Door,
			Type_Cnt
		}
		public TileTypes m_type;
		/// <summary>
		/// Up to four collision masks, one per map-sized column a wide tile covers;
		/// initCollisionMap ORs mask k into the cell k columns to the right.
		/// </summary>
		public ushort[] m_col_mask = new ushort[4];
		public uint m_kill_mask;
		public int m_kill_type;
		public int m_animcnt;
		public AnimManager.AnimType m_animtype;
		public float m_animrate;
		/// <summary>
		/// m_animframe is the current offset added to the tile's index when drawing, so an
		/// animation's frames are the consecutive tiles after the base tile. m_frametime
		/// accumulates seconds toward the next step.
		/// </summary>
		public int m_animframe;
		public float m_frametime;
		public Texture2D m_remap_texture;
		public AnimManager.Anim m_anim;
		public AnimManager.HazardType m_hazard_type;
		public bool m_is_fire_door_switch;

	} // class TileInfo

	/// <summary>
	/// Where one tile is drawn from: a texture plus its UV origin and size as fractions (0..1) of
	/// that texture.
	/// </summary>
	public class TileMapping {
		public Texture2D    m_bitmap;
		public float 		m_u_pos;
		public float 		m_v_pos;
		public float		m_u_size;
		public float 		m_v_size;
	}
	
	
	public class TileSet {
		public Texture2D m_bitmap;
		public int m_bitmap_width;
		public int m_bitmap_height;
		/// <summary>
		/// Tile columns and rows in the tileset image, computed as image size divided by tile size.
		/// m_tilemap holds one entry per tile in row-major order.
		/// </summary>
		public int m_n_cols;
		public int m_n_rows;
		public int m_tile_width;
		public int m_tile_height;
		public int m_first_gid;
		public TileMapping[] m_tilemap;
		public string m_name;
		public string m_bitmap_name;
		public bool m_drawable = true;
		
		/// <summary>
		/// Redirects the tiles in a tile_cols by tile_rows block, starting at tile (first_tile_x,
		/// first_tile_y), to a separate texture that contains just that block. ix follows row-major
		/// order, matching m_tilemap. For a 2x2 block at (2,1), the tile at column 3, row 2 gets u
		/// 0.5, v 0.5 and size 0.5 by 0.5.
		/// </summary>
		public void substituteBitmap(Texture2D map, int first_tile_x, int first_tile_y, int tile_cols, int tile_rows) {
			int ix=0;
			
			int last_tile_x = first_tile_x+tile_cols-1;
			int last_tile_y = first_tile_y+tile_rows-1;
			
			for (int row=0;row<m_n_rows;row++) {
				for (int col=0;col<m_n_cols;col++) {
					if (col>=first_tile_x && col<=last_tile_x
						&& row>=first_tile_y && row<=last_tile_y) {
						
						m_tilemap[ix].m_u_pos = 1.0f* (col-first_tile_x) / tile_cols;
						m_tilemap[ix].m_v_pos = 1.0f* (row-first_tile_y) / tile_rows;
						m_tilemap[ix].m_u_size = 1.0f/ tile_cols;
						m_tilemap[ix].m_v_size = 1.0f/ tile_rows;
						m_tilemap[ix].m_bitmap = map;
					}
					ix++;
				}
			}
			
		}
		
	}
	
	/// <summary>
	/// Tile gids of one layer in row-major order at index y*m_width+x; 0 means empty.
	/// </summary>
	public class TileLayer {
		public string   m_name;
		public bool		m_interleaved;
		public ushort[] m_tile_data;
		public int      m_width;
		public int		m_height;
		public bool		m_visible = true;
		
		public TileLayer(string name, int width, int height) {
			m_name = name;
			m_width = width;
			m_height = height;
			m_tile_data = new ushort[width*height];
		}
	} // class TileLayer
	
	
	// an entire tile map, consisting of n tilesets and n tile layers
	// as well as some other jank we need.
	public class TileMap {
		/// <summary>
		/// Collision directions reuse WorldInfo's direction codes, with a ceiling tied to the down
		/// code and a floor to the up code.
		/// </summary>
		public enum TileMask
		{
			TileMask_Ceiling = WorldInfo.DirectionCode.DOWN_CODE,
			TileMask_Floor = WorldInfo.DirectionCode.UP_CODE,
			TileMask_RightWall = WorldInfo.DirectionCode.RIGHT_CODE,
			TileMask_LeftWall = WorldInfo.DirectionCode.LEFT_CODE,
		};

		
		/// <summary>
		/// Shared placeholder returned by getTileByWorldCoords for gids with no TileInfo, so
		/// callers get an object with default fields instead of null. It is created by the first
		/// TileMap constructed.
		/// </summary>
		private static TileInfo m_NullTile;
		
		public int m_width;
		public int m_height;
		public int m_tile_width;
		public int m_tile_height;

		public TileInfo[] m_tile_infos;
        public TileSet[] m_tileset_lookup; // open gl es doesnt do associative arrays
        public TileInfo[] m_anim_infos; // we need to animate them..
		public TileLayer[] m_layers;
		public TileSet[] m_tilesets;
		/// <summary>
		/// One ushort per map cell, holding the OR of the collision masks of all layers' tiles at
		/// that cell.
		/// </summary>
		public ushort[] m_collision_map;
		
		public TileMap(string map_path, string map_name) {
			
			if (m_NullTile==null) {
				m_NullTile = new TileInfo();
			}
			Initialise(map_path,map_name);

			foreach(TileLayer l in m_layers) {
				if (l.m_visible) {
				   System.Console.WriteLine("VISIBLE");
				} else {
				   System.Console.WriteLine("NONVISIBLE");
				}
			}
		}
		
		/// <summary>
		/// Every layer contributes, so a cell's mask is the union over all layers. A tile wider
		/// than the map's tiles spreads its masks across neighbouring cells: a 64-pixel tile on a
		/// 16-pixel map writes m_col_mask[0..3] into cells p..p+3. Anything beyond four cells is
		/// ignored.
		/// </summary>
		private void initCollisionMap() {
			m_collision_map = new ushort[m_width*m_height];


			for (int ix=0;ix<m_layers.GetLength(0);ix++) {
				    int p=0;
				    TileLayer layer = m_layers[ix];

					for (int yy=0;yy<m_height;yy++) {
						for (int xx=0;xx<m_width;xx++) {
							
							int data = layer.m_tile_data[p];
							if (data!=0) {
								
							 TileSet tileset = m_tileset_lookup[data];
							 TileInfo tileinfo = m_tile_infos[data];
							
							 if (tileinfo!=null) {
								if (tileinfo.m_col_mask[0]!=0
							     || tileinfo.m_col_mask[1]!=0
							     || tileinfo.m_col_mask[2]!=0
							     || tileinfo.m_col_mask[3]!=0) {
							    
								if (tileset.m_tile_width!=m_tile_width) {
									System.Console.WriteLine("TILESIZE NONSENSE!");
								}
								
								
								for (int ix2=0;ix2<(tileset.m_tile_width/m_tile_width);ix2++) {
									if (ix2>=4) break;
								    m_collision_map[p+ix2]|=tileinfo.m_col_mask[ix2];
								}
							    
							   }
							 }
								
							}
							
							p++;
						}
					}

			}
			
		}		
		
		public TileLayer getTileLayerByName(string name) {
			for (int ix=0;ix<m_layers.GetLength(0);ix++) {
				if (name ==	m_layers[ix].m_name) {
					return m_layers[ix];
				}
			}
			return null;
		}
		
		public int getTileWidth() {
			return m_tile_width;
		}
		
		public int getTileHeight() {
			return m_tile_height;
		}
		
		public int getNumColumns() {
			return m_width;
		}

		public int getNumRows() {
			return m_height;
		}

		/// <summary>
		/// Takes pixel coordinates. Negatives are rejected before dividing because integer division
		/// truncates toward zero, so -5/16 would otherwise land on column 0. With 16-pixel tiles,
		/// pixel (40,20) reads cell (2,1).
		/// </summary>
		public TileInfo getTileByWorldCoords(TileLayer l, int wx, int wy) {
			if (wx<0) return null;
			if (wy<0) return null;
			
			wx/=m_tile_width;
			wy/=m_tile_height;
			
			if (wx>=l.m_width) return null;
			if (wy>=l.m_height) return null;
			
			int ix = wy*l.m_width+wx;
			
			int tileId = l.m_tile_data[ix];
			
			TileInfo t = m_tile_infos[tileId];
			
			if (t==null) {
				t=m_NullTile;
			}
			
			return t;
			
		} // getTileByWorldCoords

		public TileSet getTileSetByName(string name) {
			for (int ix=0;ix<m_tilesets.GetLength(0);ix++) {
				if (name ==	m_tilesets[ix].m_name) {
					return m_tilesets[ix];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Out-of-range tile coordinates read as 0, the empty gid, and writes to them are ignored.
		/// </summary>
		public ushort getTileByTileCoords(TileLayer l, int wx, int wy) {
			if (wx<0 || wx>=l.m_width) return 0;
			if (wy<0 || wy>=l.m_height) return 0;
			
			int ix = wy*l.m_width+wx;
			
			return l.m_tile_data[ix];
		}		
		
		public void writeTileByTileCoords(TileLayer l, int wx, int wy, ushort data) {
			if (wx<0 || wx>=l.m_width) return;
			if (wy<0 || wy>=l.m_height) return;
			
			int ix = wy*l.m_width+wx;
			
			l.m_tile_data[ix]=data;
		}
		
		
		/// <summary>
		/// Pixel coordinates are converted to a cell before the bounds check; cells outside the map
		/// read as 0, meaning no collision.
		/// </summary>
		public ushort getTileCollisionData(int wx,int wy) {
			
			wx/=m_tile_width;
			wy/=m_tile_height;
			
			if (wx<0 || wx>=m_width) return 0;
			if (wy<0 || wy>=m_height) return 0;
			
			return m_collision_map[wy*m_width+wx];
		}
		
		public void writeTileCollisionData(int wx,int wy, ushort data) {
			
			wx/=m_tile_width;
			wy/=m_tile_height;
			
			if (wx<0 || wx>=m_width) return;
			if (wy<0 || wy>=m_height) return;

			m_collision_map[wy*m_width+wx]=data;
		}		
		
		/// <summary>
		/// Reads a string of '0' and '1' characters as a binary number, most significant first, so
		/// "0101" gives 5. Any character other than '1' counts as 0. With more than sixteen
		/// characters, the earlier ones are shifted out of the ushort.
		/// </summary>
		private ushort calcMask(string txt) {
			int ix;
			int end = txt.Length;
			char[] chars = new char[end];
			
			chars = txt.ToCharArray();
			ushort value=0;

			for (ix=0;ix!=end;ix++) {
				value <<=1;
				if (chars[ix]=='1') {
					value |= 1;
				}
			}
			
			return value;
		}
		
			
		/// <summary>
		/// Decodes base64 by packing four 6-bit values into 24 bits and emitting three bytes.
		/// Characters outside the alphabet, such as '=' padding or whitespace, are skipped because
		/// the shift is undone and the counter is not advanced. A final group of fewer than four
		/// symbols writes nothing. The output is sized at three quarters of the input length, so
		/// trailing slots stay zero when skipped characters make the text longer than its data.
		/// </summary>
		private byte[] DecodeBase64(string inp) 
		{
			int ix;
            int character_count = inp.Length;
			char[] chars = new char[character_count];
			
			chars = inp.ToCharArray();
			
			int predicted_size=character_count*3/4;
			
			byte[] bytes = new byte[predicted_size];
			int byte_ix=0;
			int val=0;
			int v=0;
			
			for (ix=0;ix<character_count;ix++) {
				
				val <<=6;
				if (chars[ix]>='A' && chars[ix]<='Z') {
					val|=chars[ix]-'A';
				} else if (chars[ix]>='a' && chars[ix]<='z') {
					val|=chars[ix]-'a'+26;
				} else if (chars[ix]>='0' && chars[ix]<='9') {
					val|=chars[ix]-'0'+52;
				} else if (chars[ix]=='+') {
					val|=62;
				} else if (chars[ix]=='/') {
					val|=63;
				} else {
					val >>= 6;
					continue;
				}
				
				v++;
				if ( (v&3)==0) {
					bytes[byte_ix++] = (byte) ( (val>>16)&255);
					bytes[byte_ix++] = (byte) ( (val>>8)&255);
					bytes[byte_ix++] = (byte) ( (val)&255);
					val=0;
				}
			}
 
			return bytes;
		}	
		
	    /// <summary>
	    /// The map element's children are walked three times, reading tilesets, then layers, then
	    /// object groups, so the gid tables exist before objects look gids up. The working arrays
	    /// start with one slot and grow as entries are found.
	    /// </summary>
	    private void ParseFile(string map_path, string map_name) {
			int ix;
			m_tile_infos = new TileInfo[1];
            m_tileset_lookup = new TileSet[1];
            m_anim_infos = new TileInfo[1];
			m_tilesets = new TileSet[1];
			m_layers = new TileLayer[1];
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;

            // The map is read from Application/map_path/map_name.tmx. XmlResolver is null, so no
            // external resources are fetched while parsing.
            System.IO.FileStream fs = File.OpenRead("Application/"+map_path+"/"+map_name+".tmx");
			System.IO.StreamReader sr = new System.IO.StreamReader(fs);
			String txt = sr.ReadToEnd();
			sr.Close();
			fs.Close();

			doc.LoadXml(txt);
			XmlNode map = doc["map"];
			// Without a map root element the parse stops, leaving the one-slot arrays and zero
			// sizes.
			if (map==null) {
				System.Console.WriteLine("ERROR: no map found?");
				return;
			}
			
			m_width = Int32.Parse (((XmlAttribute)map.Attributes.GetNamedItem("width")).Value);
			m_height = Int32.Parse (((XmlAttribute)map.Attributes.GetNamedItem("height")).Value);
			m_tile_width = Int32.Parse (((XmlAttribute)map.Attributes.GetNamedItem("tilewidth")).Value);
			m_tile_height = Int32.Parse (((XmlAttribute)map.Attributes.GetNamedItem("tileheight")).Value);
			System.Console.WriteLine(map.Name+" w"+m_width+" h"+m_height+" tw"+m_tile_width+" th"+m_tile_height);

			ix=0;
			int anim_ix=0;
			int layer_ix=0;
			foreach (XmlNode node in map) {
				if (node.Name == "tileset") {
					TileSet tileset = new TileSet();
					if (ix+1 >= m_tilesets.GetLength(0)) {
							System.Array.Resize<TileSet>(ref m_tilesets,ix+1);
					}
					m_tilesets[ix++] = tileset;
					
					tileset.m_name = ((XmlAttribute)node.Attributes.GetNamedItem("name")).Value;
					tileset.m_first_gid = Int32.Parse( ((XmlAttribute)node.Attributes.GetNamedItem("firstgid")).Value);
					tileset.m_tile_width = Int32.Parse( ((XmlAttribute)node.Attributes.GetNamedItem("tilewidth")).Value);
					tileset.m_tile_height = Int32.Parse( ((XmlAttribute)node.Attributes.GetNamedItem("tileheight")).Value);
					tileset.m_bitmap_width = 0;
					tileset.m_bitmap_height = 0;
					
					foreach(XmlNode inode in node) {
						
						if (inode.Name == "properties") {
							foreach(XmlNode xnode in inode) {
								if (xnode.Name == "property") {
									string key = ((XmlAttribute)xnode.Attributes.GetNamedItem("name")).Value;
									string val = ((XmlAttribute)xnode.Attributes.GetNamedItem("value")).Value;
									
									if (key=="drawable" && val=="no") {
										tileset.m_drawable=false;
										
										System.Console.WriteLine("tileset "+tileset.m_name+" drawable false");
									}
								}
							}
						}
					}
					
					
					foreach (XmlNode inode in node) {
						if (inode.Name == "image") {
							tileset.m_bitmap_name = ((XmlAttribute)inode.Attributes.GetNamedItem("source")).Value;
							tileset.m_bitmap_width =  Int32.Parse(((XmlAttribute)inode.Attributes.GetNamedItem("width")).Value);
							tileset.m_bitmap_height =  Int32.Parse(((XmlAttribute)inode.Attributes.GetNamedItem("height")).Value);
							
							tileset.m_n_cols = tileset.m_bitmap_width/tileset.m_tile_width;
							tileset.m_n_rows = tileset.m_bitmap_height/tileset.m_tile_height;
							
							System.Console.WriteLine("bitmapname "+tileset.m_bitmap_name);
						}
					}

                    // m_tile_infos grows to cover this tileset's gids, firstgid through
                    // firstgid+cols*rows-1, creating a TileInfo for each new slot. With firstgid 1
                    // and a 4x2 tileset, slots 1..8 are filled and slot 0 stays null. Only slots
                    // past the current length are filled, so gids an earlier tileset already
                    // covered keep that tileset's TileInfos.
                    int tile_info_ix = m_tile_infos.GetLength(0);
                    int tile_info_max = tileset.m_n_cols * tileset.m_n_rows + tileset.m_first_gid;
					if (tile_info_max>tile_info_ix) {
						System.Array.Resize<TileInfo>(ref m_tile_infos,tile_info_max);
						for (int ix3=tile_info_ix;ix3<tile_info_max;ix3++) {
							m_tile_infos[ix3] = new TileInfo(); ;
							m_tile_infos[ix3].m_id = ix3-tileset.m_first_gid;
							m_tile_infos[ix3].m_gid = ix3;
						}
					}

                    // The gid-to-tileset table grows the same way, and every new slot points at
                    // this tileset.
                    int tileset_lookup_ix = m_tileset_lookup.GetLength(0);
                    int tileset_lookup_max = tileset.m_n_cols * tileset.m_n_rows + tileset.m_first_gid;
					if (tileset_lookup_max>tileset_lookup_ix) {
                        System.Array.Resize<TileSet>(ref m_tileset_lookup, tileset_lookup_max);
						for (int ix3=tileset_lookup_ix;ix3<tileset_lookup_max;ix3++) {
							m_tileset_lookup[ix3]=tileset;
						}
					} 
					
					foreach (XmlNode node2 in node) {
						if (node2.Name == "tile") {
							// Tile ids in a tile element are local to the tileset, so firstgid is
							// added to find the gid. A mismatch with the prefilled TileInfo is
							// only logged.
							int xml_id = Int32.Parse(((XmlAttribute)node2.Attributes.GetNamedItem("id")).Value);
							int xml_gid = xml_id+tileset.m_first_gid;
							TileInfo tile_info = m_tile_infos[xml_gid];
							if (xml_id!=tile_info.m_id || xml_gid!=tile_info.m_gid) {
								System.Console.WriteLine("ERROR? id!=id or gid!=gid");
							}
							if (tile_info.m_id<m_tile_infos.GetLength(0))
							 m_tile_infos[tileset.m_first_gid+tile_info.m_id]=tile_info;
							
							bool animFound=false;
							
							foreach (XmlNode node3 in node2) {
								if (node3.Name == "properties") {
									foreach(XmlNode node4 in node3) {
										string key = ((XmlAttribute)node4.Attributes.GetNamedItem("name")).Value;
										string val = ((XmlAttribute)node4.Attributes.GetNamedItem("value")).Value;
										// colmask and colmask0 both set the first mask. Every key
										// not recognised here goes to
										// Game.m_world_info.parseProperty.
										if (key=="killmask") {
											tile_info.m_kill_mask = calcMask(val);
										} else if (key=="colmask") {
											tile_info.m_col_mask[0] = calcMask(val);
										} else if (key=="colmask0") {
											tile_info.m_col_mask[0] = calcMask(val);
										} else if (key=="colmask1") {
											tile_info.m_col_mask[1] = calcMask(val);
										} else if (key=="colmask2") {
											tile_info.m_col_mask[2] = calcMask(val);
										} else if (key=="colmask3") {
											tile_info.m_col_mask[3] = calcMask(val);
										} else if (key=="animcnt") {
											tile_info.m_animcnt = Int32.Parse(val);
										} else if (key=="animtype") {
											animFound=true;
											if (val=="loop") {
												tile_info.m_animtype = AnimManager.AnimType.Anim_Loop;
											} else if (val=="pingpong") {
												tile_info.m_animtype = AnimManager.AnimType.Anim_PingPong;
											}
										} else if (key=="animrate") {
											tile_info.m_animrate = float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
									    } else {
										  Game.m_world_info.parseProperty(ref tile_info,key,val);
									    }
									} // for each prop node
								} // if property node
							} // for each tile property
							
							// Only tiles with an animtype property join m_anim_infos, which
							// process later advances.
							if (animFound) {
								if (anim_ix+1 >= m_anim_infos.GetLength(0)) {
									System.Array.Resize<TileInfo>(ref m_anim_infos,anim_ix+1);
								}
								
								m_anim_infos[anim_ix++] = tile_info;
							}
							
						} // if node2 tile
					} // for node2 in node
				} // if tileset
			} // for node in map
			
			ix=0;
			layer_ix=0;
			foreach (XmlNode node in map) {
				if (node.Name == "layer") {
					string pname = ((XmlAttribute)node.Attributes.GetNamedItem("name")).Value;
					int width = Int32.Parse(((XmlAttribute)node.Attributes.GetNamedItem("width")).Value);
					int height = Int32.Parse(((XmlAttribute)node.Attributes.GetNamedItem("height")).Value);
					
					// Any interleave attribute, whatever its value, marks the layer interleaved.
					bool interleaved = true;
					if (((XmlAttribute)node.Attributes.GetNamedItem("interleave"))==null) {
						interleaved = false;
					}
					
					TileLayer layer = new TileLayer(pname,width,height);
					
					if (interleaved) {
						layer.m_interleaved = true;
					}
					
					if (layer_ix+1>= m_layers.GetLength(0)) {
							System.Array.Resize<TileLayer>(ref m_layers,layer_ix+1);
					}
					m_layers[layer_ix++] = layer;
					
					foreach(XmlNode inode in node) {
						
						if (inode.Name == "properties") {
							foreach(XmlNode xnode in inode) {
								if (xnode.Name == "property") {
									string key = ((XmlAttribute)xnode.Attributes.GetNamedItem("name")).Value;
									string val = ((XmlAttribute)xnode.Attributes.GetNamedItem("value")).Value;
									
									if (key=="visible" && val=="no") {
										layer.m_visible=false;
									}
									
								}
							}
						}
					}					
					
					
					foreach (XmlNode node2 in node) {
						if (node2.Name == "data") {
							string encoding = ((XmlAttribute)node2.Attributes.GetNamedItem("encoding")).Value;
							// Only base64 data is read; other encodings leave the layer all zeros.
							if (encoding=="base64") {
								XmlNode node3 = node2.FirstChild;
								
								byte[] temp_buf;
								temp_buf=DecodeBase64(node3.Value);
							
								int bx;
								int byte_pos=0;
								// Each cell takes four little-endian bytes, of which only the low
								// two are kept, so bytes 05 01 00 00 give gid 261.
								for (bx=0;bx<width*height;bx++) {
									layer.m_tile_data[bx] = (ushort) (temp_buf[byte_pos]+(temp_buf[byte_pos+1]<<8));
									byte_pos+=4;
								}
							}
								
						}
					} // node2 in node
				} // if node layer
			}// for node in map

			foreach (XmlNode node in map) {
				if (node.Name == "objectgroup") {
					string pname = ((XmlAttribute)node.Attributes.GetNamedItem("name")).Value;
					int width = Int32.Parse(((XmlAttribute)node.Attributes.GetNamedItem("width")).Value);
					int height = Int32.Parse(((XmlAttribute)node.Attributes.GetNamedItem("height")).Value);
					foreach (XmlNode node2 in node) {
						if (node2.Name == "object") {


							if (((XmlAttribute)node2.Attributes.GetNamedItem("gid"))!=null) {
								ushort gid = UInt16.Parse( ((XmlAttribute)node2.Attributes.GetNamedItem("gid")).Value);
								if (gid < m_tile_infos.GetLength(0)) {
									TileInfo tileInfo = m_tile_infos[gid];
                                    if (tileInfo != null)
                                    {
                                        int px = Int32.Parse(((XmlAttribute)node2.Attributes.GetNamedItem("x")).Value);
                                        int py = Int32.Parse(((XmlAttribute)node2.Attributes.GetNamedItem("y")).Value);
                                    }
                                }
							} else {
								// Objects without a gid are passed to
								// Game.m_world_info.parseObject with the group name, position,
								// optional size (0 when absent), name and type. A non-null result
								// receives each of the object's properties through
								// parseObjectProperty.
								string objectname=null;
								if (((XmlAttribute)node2.Attributes.GetNamedItem("name"))!=null) {
									objectname = ((XmlAttribute)node2.Attributes.GetNamedItem("name")).Value;
								}
								
								string objecttype=null;
								if (((XmlAttribute)node2.Attributes.GetNamedItem("type"))!=null) {
									objecttype = ((XmlAttribute)node2.Attributes.GetNamedItem("type")).Value;
								}
								
								int px = Int32.Parse(((XmlAttribute)node2.Attributes.GetNamedItem("x")).Value);
								int py = Int32.Parse(((XmlAttribute)node2.Attributes.GetNamedItem("y")).Value);
								int pw = 0;
								int ph = 0;
								if (((XmlAttribute)node2.Attributes.GetNamedItem("width"))!=null) {
									pw = Int32.Parse(((XmlAttribute)node2.Attributes.GetNamedItem("width")).Value);
								}
								
								if (((XmlAttribute)node2.Attributes.GetNamedItem("height"))!=null) {
									ph = Int32.Parse(((XmlAttribute)node2.Attributes.GetNamedItem("height")).Value);
								}
								
								TriggerObj map_obj = Game.m_world_info.parseObject(pname,px,py,pw,ph,objectname,objecttype);
								
								if (map_obj!=null) { //ie we added one
									foreach (XmlNode node3 in node2) {
										if (node3.Name == "properties") {
											foreach(XmlNode node4 in node3) {
												if (node4.Name == "property") {
													string key = ((XmlAttribute)node4.Attributes.GetNamedItem("name")).Value;
													string val = ((XmlAttribute)node4.Attributes.GetNamedItem("value")).Value;
													Game.m_world_info.parseObjectProperty(ref map_obj, key, val);
												}
											}
										}
									}
								}
							}
						}
					} // for node2 in node
				} // if objectlayer
			} //for node in map
			
				
		}//ParseFile

		/// <summary>
		/// After parsing, a tileset whose image path contains objects64 gets no m_tilemap, and
		/// every other tileset gets one UV entry per tile. m_bitmap is set to null, so those
		/// entries carry no texture until substituteBitmap supplies one. In a 4-column, 2-row
		/// tileset, tile 5 sits at column 1, row 1, giving u 0.25, v 0.5 and size 0.25 by 0.5.
		/// </summary>
		private void Initialise(string map_path, string map_name) {
			m_width = 0;
			m_height = 0;
			m_tile_width = 0;
			m_tile_height = 0;
			ParseFile(map_path,map_name);

			for (int ix=0;ix<m_tilesets.GetLength(0);ix++) {
				TileSet tileset = m_tilesets[ix];
				tileset.m_bitmap = null;
				string bitmap_path = "/Application/"+map_path+"/"+tileset.m_bitmap_name;
				if (!bitmap_path.Contains("objects64")) {
					int tile_cnt = tileset.m_n_cols*tileset.m_n_rows;
					tileset.m_tilemap = new TileMapping[tile_cnt];
					for (int tile_ix=0;tile_ix<tile_cnt;tile_ix++) {
						int col = tile_ix % tileset.m_n_cols;
						int row = tile_ix / tileset.m_n_cols;
						TileMapping mapping = new TileMapping();
						mapping.m_bitmap = tileset.m_bitmap;
						mapping.m_u_pos = 1.0f* col / tileset.m_n_cols;
						mapping.m_v_pos = 1.0f* row / tileset.m_n_rows;
						mapping.m_u_size = 1.0f/ tileset.m_n_cols;
						mapping.m_v_size = 1.0f/ tileset.m_n_rows;
						tileset.m_tilemap[tile_ix] = mapping;
					}
				}
			}

			// Runs last because it needs the layers and TileInfos filled by ParseFile.
			initCollisionMap();
		}

		/// <summary>
		/// Advances looping tile animations by real time. With animrate 10 each step lasts 0.1 s,
		/// so a 0.25 s frame adds two steps and keeps 0.05 s; with animcnt 4, frame 3 wraps to 0.
		/// Tiles with a zero count or rate are left alone, which keeps the modulo and division away
		/// from zero.
		/// </summary>
		public void process(float _frametime) {
			// have to start somewhere :/

			for (int anim_ix=0;anim_ix<m_anim_infos.GetLength(0);anim_ix++) {
				// The null check covers the spare slot left when no tile is animated.
				if (m_anim_infos[anim_ix]!=null) {
					System.Console.WriteLine("tilemap.process actually doing stuff!");
					TileInfo tileinfo = m_anim_infos[anim_ix];
						if (tileinfo.m_animtype!=AnimManager.AnimType.Anim_None) {
							if (tileinfo.m_animcnt>0) { // careful
								if (tileinfo.m_animrate!=0.0f) {
									if (tileinfo.m_animtype == AnimManager.AnimType.Anim_Loop) {
										float tick = 1.0f / tileinfo.m_animrate;
										tileinfo.m_frametime+= _frametime;
										while(tileinfo.m_frametime>tick) {
											tileinfo.m_frametime-=tick;
											tileinfo.m_animframe = (tileinfo.m_animframe+1) % tileinfo.m_animcnt;
										}
									} else if (tileinfo.m_animtype == AnimManager.AnimType.Anim_PingPong) {
									}
								}
							}
						}
				}	
            }
			
		}

		/// <summary>
		/// Draws every visible layer in array order, limited to rows overlapping the clip rectangle
		/// in pixels. With 16-pixel tiles and a clip from top 40 to bottom 200, start_y is 2 and
		/// end_y is 216/16 = 13. That draws 11 rows starting at y 32, clamped so they never pass
		/// the map's last row.
		/// </summary>
		public void Draw(iRect clip)  // you know the deal.
		{
			int r;
			int counter=0;
			
			
			for (counter=0;counter<m_layers.GetLength(0);counter++) {
					TileLayer layer = m_layers[counter];
					
					if (layer.m_visible) {
					
					
					int tile_ix=0;
					int y=0;
					
					int start_y = clip.top/m_tile_height;
					int end_y = (clip.bottom+m_tile_height)/m_tile_height;
					int end = end_y-start_y;
					if (end>m_height-start_y) {
						end = m_height-start_y;
					}
					if (start_y>0) {
						y+=start_y*m_tile_height;
						tile_ix+=start_y*m_width;
					}
					
					for (r=0;r<end;r++) {
							if (tile_ix>=m_width*m_height) {
								break;
							}
							drawRow(layer, clip, tile_ix, y);
							
							tile_ix+=m_width;
							y+=m_tile_height;
					}
					}
			}// counter
		}

		/// <summary>
		/// Applies the same column window as Draw's row window and queues each nonzero tile that
		/// overlaps the clip. The tileset-local index plus the current animation frame selects the
		/// m_tilemap entry.
		/// </summary>
		private void drawRow(TileLayer layer, iRect clip, int row_ix, int dst_y) {

			int tile_id;
			int tileset_id=0;
			int dest_x;
			int dest_y;
			
			int r = row_ix;
			int x=0;
  
			int start_x = clip.left/m_tile_width;
			int end_x = (clip.right+m_tile_width)/m_tile_width;
			int end = end_x-start_x;
			if (end>m_width-start_x) {
				end = m_width-start_x;
			}
			if (start_x>0) {
				x+=start_x*m_tile_width;
				r+=start_x;
			}
			
			for (int ix2=0;ix2<end;ix2++) {
				
				tile_id = (int) layer.m_tile_data[r];
			   if (tile_id!=0) {
				TileSet    tileset = null;
				
				TileInfo   tile_info = null;
				if (tile_id<m_tile_infos.GetLength(0) ) {
					tile_info = m_tile_infos[tile_id];
				}
				
				if (tile_id>=m_tileset_lookup.GetLength(0)) continue;
				tileset = m_tileset_lookup[tile_id];
				
				tileset_id = tile_id-tileset.m_first_gid;
                if (tile_info!=null && tile_info.m_animtype!=AnimManager.AnimType.Anim_None) {
                  tileset_id+=tile_info.m_animframe;				
				}
				
				int src_x = tileset_id%tileset.m_n_cols;
				int src_y = tileset_id/tileset.m_n_cols;
				
				
				dest_x=x;
				// Tiles are bottom-aligned to the map cell, so a tileset taller than the map's
				// tiles extends upward: a 64-pixel tile on a 16-pixel grid is drawn 48 pixels
				// above the cell's top.
				dest_y = dst_y+m_tile_height-tileset.m_tile_height;

				if (dest_x+tileset.m_tile_width-1>clip.left && dest_x<clip.right && dest_y+tileset.m_tile_height-1>clip.top && dest_y<clip.bottom) {
                    Texture2D texture = null;
                    texture = tileset.m_tilemap[tileset_id].m_bitmap;

                    Sprites.AddSprite16(texture,
                                        dest_x, dest_y,
                                        tileset.m_tilemap[tileset_id].m_u_pos,
                                        tileset.m_tilemap[tileset_id].m_v_pos,
                                        tileset.m_tilemap[tileset_id].m_u_size,
                                        tileset.m_tilemap[tileset_id].m_v_size
                                       );
				}
			   }
			   r++;
			   x+=m_tile_width;
			}
		} 
	}

    
} // ns
