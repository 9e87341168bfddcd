/*
 * Loads tile animations from an XML animset into three static stores shared by the whole class:
 * one global frame array, the animations, and the placed instances. Each Anim owns a contiguous
 * run of frames in the frame array, starting at m_first_frame. fixFrames must run after loading to
 * turn each frame's tileset position into tile gids. Until it runs, every gid is zero. Instances
 * created with addAnimInstance are then advanced by the static process each tick. Whenever an
 * instance's frame changes, its tiles, and optionally the collision data, are written back into
 * the tile map. clear empties all three stores.
 */
namespace AlienBreed
{
    public class AnimManager
    {
        public enum AnimType
        {
            /// <summary>
            /// Anim_None is an alias of Anim_Manual (0), so Anim_Loop is 1. Anim_Disabled and
            /// Anim_UseAnim cannot come from the XML through getAnimType; they are only set in
            /// code, through setMode.
            /// </summary>
            Anim_Invalid = -1,
            Anim_Manual = 0,
            Anim_None = Anim_Manual,
            Anim_Loop,
            Anim_PingPong,
            Anim_OneShot,
            Anim_Disabled,
            Anim_UseAnim,
            Type_Cnt
        };

        /// <summary>
        /// applyFrame shifts these values left by 4 into the collision word, so Hazard_HarmRight
        /// (6) becomes 0x60, above the low collision nibble.
        /// </summary>
        public enum HazardType
        {
            Hazard_Invalid = -1,
            Hazard_None = 0,
            Hazard_Kill,
            Hazard_Harm,
            Hazard_KillPoint,
            Hazard_HarmPoint,
            Hazard_HarmLeft,
            Hazard_HarmRight,
            Hazard_Cnt
        }

        public AnimManager.Anim m_anim;

        /// <summary>
        /// Nulls every slot, then shrinks each store to length 0 and zeroes its count. The append
        /// checks still work afterwards: with count 0 and length 0, 0+1 &gt;= 0 grows the array to
        /// 1 before the write.
        /// </summary>
        public static void clear()
        {
            for (int i = 0; i < m_frames.GetLength(0); i++)
                m_frames[i] = null;
            System.Array.Resize<AnimFrame>(ref m_frames, 0);
            m_c_frames = 0;

            for (int i = 0; i < m_anims.GetLength(0); i++)
                m_anims[i] = null;
            System.Array.Resize<AnimManager.Anim>(ref m_anims, 0);
            m_c_anims = 0;

            for (int i = 0; i < m_anim_insts.GetLength(0); i++)
                m_anim_insts[i] = null;
            System.Array.Resize<AnimManager.AnimInst>(ref m_anim_insts, 0);
            m_c_anim_insts = 0;

        }

        /// <summary>
        /// Reads Application/&lt;path&gt;/&lt;name&gt;.xml, and each anim element appends one Anim.
        /// Its animframe children append frames right after it, which keeps each animation's frames
        /// contiguous in the global array. Loading twice without clear appends duplicates, and
        /// findAnim then returns the earlier one.
        /// </summary>
        public static void loadAnims(string path, string name)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            System.IO.FileStream fs = System.IO.File.OpenRead("Application/" + path + "/" + name + ".xml");
            System.IO.StreamReader sr = new System.IO.StreamReader(fs);
            string content = sr.ReadToEnd();
            sr.Close();
            fs.Close();

            doc.LoadXml(content);


            // A document without an animset root prints an error and loads nothing.
            System.Xml.XmlNode animset_node = doc["animset"];
            if (animset_node == null)
            {
                System.Console.WriteLine("ERROR: no animset found?");
                return;
            }

            foreach (System.Xml.XmlNode node in animset_node)
            {
                if (node.Name == "anim")
                {
                    string anim_name = null;
                    if (node.Attributes["name"] != null)
                        anim_name = node.Attributes["name"].Value;

                    string str_type = null;
                    if (node.Attributes["type"] != null)
                        str_type = node.Attributes["type"].Value;

                    string str_edit = null;
                    if (node.Attributes["collision"] != null)
                        str_edit = node.Attributes["collision"].Value;

                    string str_fps = null;
                    if (node.Attributes["fps"] != null)
                        str_fps = node.Attributes["fps"].Value;

                    // Only the exact value "yes" enables collision editing. Any other value, or a
                    // missing attribute, leaves it off unless a hazardous frame turns it on later
                    // in addFrame.
                    bool edit_collision = false;
                    if (str_edit != null)
                        if (str_edit == "yes")
                            edit_collision = true;

                    // fps defaults to 1, so each frame lasts one second. Parsing uses the
                    // invariant culture so that "12.5" reads the same on every locale.
                    float fps = 1.0f;
                    if (str_fps != null)
                        fps = float.Parse(str_fps, System.Globalization.CultureInfo.InvariantCulture);

                    Anim anim = new Anim(anim_name, getAnimType(str_type), edit_collision, fps);
                    // The array grows by exactly one slot per append. Starting at length 1 and
                    // count 0, the first add keeps length 1, and the second resizes to 2 and
                    // writes index 1. From then on length equals count.
                    if (m_c_anims + 1 >= m_anims.GetLength(0))
                        System.Array.Resize<AnimManager.Anim>(ref m_anims, m_c_anims + 1);
                    m_anims[m_c_anims++] = anim;

                    foreach (System.Xml.XmlNode child in node)
                    {
                        if (child.Name == "animframe")
                        {
                            // x, y, w and h are required. A missing attribute makes .Value throw,
                            // and a non-integer value makes int.Parse throw.
                            int tx = int.Parse(child.Attributes["x"].Value);
                            int ty = int.Parse(child.Attributes["y"].Value);
                            int tw = int.Parse(child.Attributes["w"].Value);
                            int th = int.Parse(child.Attributes["h"].Value);
                            string str_hazard = null;
                            if (child.Attributes["hazard"] != null)
                                str_hazard = child.Attributes["hazard"].Value;

                            string str_colmask = null;
                            if (child.Attributes["collision"] != null)
                                str_colmask = child.Attributes["collision"].Value;

                            string str_hazmask = null;
                            if (child.Attributes["hazmask"] != null)
                                str_hazmask = child.Attributes["hazmask"].Value;

                            // With no collision string, no tile gets collision bits. With no
                            // hazmask, every tile carries the hazard, because the mask is all
                            // ones.
                            uint col_mask = 0x00000000;
                            uint haz_mask = 0xffffffff;

                            if (str_colmask != null)
                            {
                                int len_col = str_colmask.Length;
                                char[] masks = new char[len_col]; 
                                masks = str_colmask.ToCharArray();
                                // Character i of the string sets bit i, read left to right into
                                // low bits first. "1001" gives bits 0 and 3, which is 9. Bit i
                                // matches the i-th tile of the frame in row-major order, as
                                // applyFrame consumes it.
                                for (int i=0; i<len_col; i++)
                                {
                                    if (masks[i] == '1')
                                        col_mask |= (uint)(1 << i);
                                }
                            }

                            if (str_hazmask != null)
                            {
                                // Once a hazmask is given, only the tiles marked '1' carry the
                                // hazard, instead of the all-ones default.
                                haz_mask = 0;
                                int len_col = str_hazmask.Length;
                                char[] masks = new char[len_col];
                                masks = str_hazmask.ToCharArray();
                                for (int i = 0; i < len_col; i++)
                                {
                                    if (masks[i] == '1')
                                        haz_mask |= (uint)(1 << i);
                                }
                            }

                            anim.addFrame(tx, ty, tw, th, getHazardType(str_hazard), col_mask, haz_mask);
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Comparison is exact and case-sensitive. Null or an unrecognised name yields
        /// Anim_Invalid, which process never steps.
        /// </summary>
        static AnimType getAnimType(string type_name)
        {
            if (type_name == "manual")
                return AnimType.Anim_Manual;
            if (type_name == "loop")
                return AnimType.Anim_Loop;
            if (type_name == "pingpong")
                return AnimType.Anim_PingPong;
            if (type_name == "oneshot")
                return AnimType.Anim_OneShot;
            return AnimType.Anim_Invalid;
        }

        /// <summary>
        /// Null, "none" and any unrecognised name all yield Hazard_None, so a misspelt hazard
        /// silently becomes harmless.
        /// </summary>
        static HazardType getHazardType(string type_name)
        {
            if (type_name == null)
                return HazardType.Hazard_None;
            if (type_name == "none")
                return HazardType.Hazard_None;
            if (type_name == "kill")
                return HazardType.Hazard_Kill;
            if (type_name == "harm")
                return HazardType.Hazard_Harm;
            if (type_name == "killpoint")
                return HazardType.Hazard_KillPoint;
            if (type_name == "harmpoint")
                return HazardType.Hazard_HarmPoint;
            if (type_name == "harmleft")
                return HazardType.Hazard_HarmLeft;
            if (type_name == "harmright")
                return HazardType.Hazard_HarmRight;

            return HazardType.Hazard_None;
        }

        /// <summary>
        /// Linear search by exact name in load order, so the first of any duplicate names wins.
        /// Returns null when nothing matches.
        /// </summary>
        public static Anim findAnim(string name)
        {
            for (int i = 0; i < m_c_anims; i++)
            {
                if (m_anims[i].m_name == name)
                    return m_anims[i];
            }
            return null;
        }

        /// <summary>
        /// The AnimInst constructor reads layer.m_width, so layer must not be null. The instance
        /// joins the global list that the static process advances. It writes nothing to the map
        /// until its first frame step or setFrame.
        /// </summary>
        public static AnimInst addAnimInstance(TileMap tile_map, TileLayer layer, Anim anim, int tx, int ty)
        {
            AnimInst inst = new AnimInst(tile_map, layer, anim, tx, ty);
            if (inst != null)
            {
                if (m_c_anim_insts + 1 >= m_anim_insts.GetLength(0))
                    System.Array.Resize<AnimManager.AnimInst>(ref m_anim_insts, m_c_anim_insts + 1);
                m_anim_insts[m_c_anim_insts++] = inst;
            }
            return inst;
        }

        /// <summary>
        /// Returns null when tile_map is null or the layer name is not found. An unknown animation
        /// returns null by default. With ignore_error false, an instance is created anyway with a
        /// null Anim, and process and setFrame skip it.
        /// </summary>
        public static AnimInst addAnimInstance(TileMap tile_map, string layer_name, string anim_name, int tx, int ty, bool ignore_error = true)
        {
            if (tile_map == null)
                return null;
            Anim anim = findAnim(anim_name);
            TileLayer layer = tile_map.getTileLayerByName(layer_name);
            if (layer == null)
                return null;

            if (anim == null)
            {
                if (ignore_error)
                    return null;
            }

            return addAnimInstance(tile_map, layer, anim, tx, ty);
        }

        /// <summary>
        /// An animation definition whose frames live in AnimManager.m_frames from m_first_frame to
        /// m_first_frame + m_frame_cnt - 1. m_first_frame stays -1 until the first frame is added.
        /// </summary>
        public class Anim
        {
            public string m_name;
            public AnimType m_anim_type;
            public bool m_edit_collision;
            public int m_first_frame = -1;
            public int m_frame_cnt;
            public float m_fps;
            public float m_frame_delay;

            public Anim(string name, AnimType type, bool edit_collision, float fps)
            {
                if (name == null)
                    m_name = "invalid";
                else
                    m_name = name;
                m_anim_type = type;
                m_edit_collision = edit_collision;
                m_fps = fps;
                // m_frame_delay is seconds per frame, for example fps 10 gives 0.1. An fps of 0
                // gives a delay of 0, so process steps one frame on every call.
                if (fps != 0.0f)
                    m_frame_delay = 1.0f / fps;
                else
                    m_frame_delay = 0.0f;
                m_first_frame = -1;
                m_frame_cnt = 0;
            }

            /// <summary>
            /// Appends one frame to the global array and returns its global index. Frames must be
            /// added to one Anim without frames for other Anims in between, or the contiguous run
            /// read by applyFrame breaks.
            /// </summary>
            public int addFrame(int tx, int ty, int tw, int th, HazardType hazard_type, uint collision_mask, uint hazard_mask)
            {
                // A frame holds at most 32 gids and 32 mask bits, so a larger frame such as 8x5
                // (40 tiles) is reduced to a single tile.
                if (tw * th > 32)
                    tw = th = 1;

                int ix = AnimManager.m_c_frames;
                if (m_first_frame < 0)
                    m_first_frame = ix;

                AnimFrame frame = new AnimFrame(tx, ty, tw, th, hazard_type, collision_mask, hazard_mask);

                if (m_c_frames + 1 >= m_frames.GetLength(0))
                    System.Array.Resize<AnimManager.AnimFrame>(ref AnimManager.m_frames, m_c_frames + 1);
                m_frames[m_c_frames++] = frame;

                // Any hazardous frame turns on collision editing for the whole animation, so every
                // frame of it then rewrites collision data.
                if (hazard_type != HazardType.Hazard_None)
                    m_edit_collision = true;

                m_frame_cnt++;
                return ix;
            }

            /// <summary>
            /// frame_ix is relative to the animation and valid from 0 to m_frame_cnt-1. Tiles are
            /// written row by row from (tx, ty), taking gids in the order fixFrames filled them.
            /// </summary>
            public void applyFrame(TileMap tile_map, TileLayer layer, int tx, int ty, int frame_ix)
            {
                AnimFrame f = AnimManager.m_frames[m_first_frame + frame_ix];

                int ix = 0;

                if (m_edit_collision)
                {
                    // The hazard type goes into bits 4 and up of the collision word. For example,
                    // Hazard_Harm (2) becomes 0x20.
                    ushort hazard = (ushort)((ushort)f.m_hazard_type << 4);
                    uint cmask = f.m_collision_mask;
                    uint hmask = f.m_hazard_mask;

                    for (int j = 0; j < f.m_th; j++)
                    {
                        for (int i = 0; i < f.m_tw; i++)
                        {
                            tile_map.writeTileByTileCoords(layer, tx + i, ty + j, f.m_gids[ix++]);

                            ushort col_data = 0;
                            // Both masks are consumed one bit per tile, lowest bit first, in the
                            // same row-major order as the gids. Tile k therefore uses bit k of
                            // each mask.
                            if ((hmask & 0x1) != 0)
                                col_data = hazard;
                            else
                                col_data = 0;

                            // A collision bit sets the whole low nibble. Combined with Hazard_Harm
                            // this gives 0x2f, and with a clear hazard bit just 0x0f.
                            if ((cmask & 0x1) != 0)
                                col_data |= 0xf;

                            // Collision data is addressed in pixels, at 16 per tile, so tile (3,2)
                            // is written at (48,32). Every tile of the frame is overwritten,
                            // including tiles whose bits are clear, which get 0.
                            tile_map.writeTileCollisionData((tx + i) * 16, (ty + j) * 16, col_data);

                            hmask >>= 1;
                            cmask >>= 1;
                        }
                    }
                }
                else
                {
                    // Without collision editing only the gids change, and the map's existing
                    // collision data stays as it was.
                    for (int j = 0; j < f.m_th; j++)
                    {
                        for (int i = 0; i < f.m_tw; i++)
                        {
                            tile_map.writeTileByTileCoords(layer, tx + i, ty + j, f.m_gids[ix++]);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// m_tx and m_ty are the column and row of the frame's top-left tile in the tileset, and
        /// m_tw and m_th are its size in tiles. m_gids stays zero until fixFrames fills its first
        /// m_tw*m_th entries.
        /// </summary>
        public class AnimFrame
        {
            public ushort[] m_gids;
            public short m_tx;
            public short m_ty;
            public short m_tw;
            public short m_th;
            public HazardType m_hazard_type;
            public uint m_collision_mask;
            public uint m_hazard_mask;

            public AnimFrame(int tx, int ty, int tw, int th, HazardType hazard_type, uint collision_mask, uint hazard_mask)
            {
                m_gids = new ushort[32];

                m_tx = (short)tx;
                m_ty = (short)ty;
                m_tw = (short)tw;
                m_th = (short)th;

                for (int i=0; i<32; i++)
                    m_gids[i] = 0;

                m_hazard_type = hazard_type;
                m_collision_mask = collision_mask;
                m_hazard_mask = hazard_mask;
            }
        }

        public class AnimInst
        {
            /// <summary>
            /// m_dir is 1 for forward, -1 for backward and 0 for stopped. m_frame_ix of -1 means no
            /// frame has been applied yet.
            /// </summary>
            public Anim m_anim;
            public AnimType m_anim_type;
            public int m_frame_ix;
            public float m_frame_delay;
            public int m_dir;
            public int m_tx;
            public int m_ty;
            private TileMap m_mod_tilemap;
            private TileLayer m_mod_tilelayer;
            private int m_tile_span;

            /// <summary>
            /// Anim_UseAnim copies the animation's own type. Without an animation it stores
            /// Anim_UseAnim itself, which process treats as a type that does not step.
            /// </summary>
            public void setMode(AnimType mode)
            {
                if (mode == AnimManager.AnimType.Anim_UseAnim)
                    if (m_anim != null)
                        m_anim_type = m_anim.m_anim_type;
                    else
                        m_anim_type = mode;
                else
                    m_anim_type = mode;
            }

            /// <summary>
            /// A null anim is ignored. A non-negative frame is clamped to the last frame: with 4
            /// frames, frame 9 becomes 3. It also restarts the frame timer. A negative frame keeps
            /// the current index and timer. The map is not redrawn here. An instance in manual mode
            /// stays manual, and otherwise it takes the new animation's type.
            /// </summary>
            public void setAnim(Anim anim, int frame)
            {
                if (anim != null)
                {
                    m_anim = anim;
                    if (frame >= 0)
                    {
                        m_frame_ix = m_anim.m_frame_cnt - 1;
                        if (m_frame_ix > frame)
                            m_frame_ix = frame;
                        m_frame_delay = m_anim.m_frame_delay;
                    }
                    if (m_anim_type != AnimType.Anim_Manual)
                        m_anim_type = anim.m_anim_type;
                }
            }

            public void setAnim(string anim_name, int frame)
            {
                Anim anim = findAnim(anim_name);
                this.setAnim(anim, frame);
            }

            /// <summary>
            /// Clamps ix into 0..m_frame_cnt-1 and redraws only when the index actually changes.
            /// force_apply redraws anyway, for example after setPos moves the instance.
            /// </summary>
            public void setFrame(int ix, bool force_apply = false)
            {
                if (m_anim == null)
                    return;
                int old_ix = m_frame_ix;
                if (ix >= m_anim.m_frame_cnt)
                    ix = m_anim.m_frame_cnt - 1;
                if (ix < 0)
                    ix = 0;
                m_frame_ix = ix;

                if (m_frame_ix != old_ix || force_apply)
                    m_anim.applyFrame(m_mod_tilemap, m_mod_tilelayer, m_tx, m_ty, m_frame_ix);
            }

            /// <summary>
            /// Only records the new target. Nothing is redrawn, and tiles already written at the
            /// old position remain until something overwrites them.
            /// </summary>
            public void setPos(TileMap tile_map, TileLayer layer, int tx, int ty)
            {
                m_mod_tilemap = tile_map;
                m_mod_tilelayer = layer;
                m_tx = tx;
                m_ty = ty;
            }

            /// <summary>
            /// An unknown layer name leaves the position unchanged without any error.
            /// </summary>
            public void setPos(TileMap tile_map, string layer_name, int tx, int ty)
            {
                TileLayer layer = tile_map.getTileLayerByName(layer_name);
                if (layer != null)
                    this.setPos(tile_map, layer, tx, ty);
            }

            /// <summary>
            /// Counts down the frame timer. When it expires, advances at most one frame according
            /// to the animation type, and redraws if the index changed.
            /// </summary>
            public void process(float frametime)
            {
                if (m_anim == null)
                    return;

                if (m_dir == 0)
                    return;

                if (m_anim_type == AnimType.Anim_Disabled)
                    return;

                // The reset adds the delay instead of replacing it, so the overshoot carries over.
                // With a delay of 0.1 and a frametime of 0.13, the timer goes to -0.03 and then
                // 0.07. A long frame that leaves the timer still negative catches up one step per
                // later call.
                m_frame_delay -= frametime;
                if (m_frame_delay<=0.0f)
                {
                    
                    int old_frame = m_frame_ix;
                    if (m_frame_ix < 0)
                        m_frame_delay = m_anim.m_frame_delay;
                    else
                        m_frame_delay += (m_anim.m_frame_delay);

                    switch (m_anim_type)
                    {
                        case AnimType.Anim_Loop:
                            {

                                // Forward from -1 the first step shows frame 0. Backward from -1
                                // it wraps straight to the last frame.
                                if (m_dir >= 1)
                                {
                                    m_frame_ix++;
                                    if (m_frame_ix >= m_anim.m_frame_cnt)
                                    {
                                        m_frame_ix = 0;
                                    }
                                }
                                else if (m_dir <= -1)
                                {
                                    m_frame_ix--;
                                    if (m_frame_ix < 0)
                                    {
                                        m_frame_ix = m_anim.m_frame_cnt - 1;
                                    }
                                }
                            }
                            break;
                        // The direction flips on reaching an end frame, not after passing it. With
                        // 3 frames the sequence is 0, 1, 2, 1, 0, 1, and so on.
                        case AnimType.Anim_PingPong:
                            {
                                if (m_dir >= 1)
                                {
                                    m_frame_ix++;
                                    if (m_frame_ix >= m_anim.m_frame_cnt - 1)
                                    {
                                        m_frame_ix = m_anim.m_frame_cnt - 1;
                                        m_dir = -1;
                                    }
                                }
                                else if (m_dir <= -1)
                                {
                                    m_frame_ix--;
                                    if (m_frame_ix <= 0)
                                    {
                                        m_frame_ix = 0;
                                        m_dir = 1;
                                    }
                                }
                            }
                            break;
                        // Forward, the last frame is held for one more delay before the step past
                        // it clamps back and sets m_dir to 0. Backward, the animation stops as
                        // soon as it reaches frame 0. A stopped instance stays stopped until m_dir
                        // is set again.
                        case AnimType.Anim_OneShot:
                            {

                                if (m_dir >= 1)
                                {
                                    m_frame_ix++;
                                    if (m_frame_ix >= m_anim.m_frame_cnt)
                                    {
                                        m_frame_ix = m_anim.m_frame_cnt - 1;
                                        m_dir = 0;
                                    }
                                }
                                else if (m_dir <= -1)
                                {
                                    m_frame_ix--;
                                    if (m_frame_ix <= 0)
                                    {
                                        m_frame_ix = 0;
                                        m_dir = 0;
                                    }
                                }
                            }
                            break;

                        // Invalid, manual, disabled and use-anim types fall through here and only
                        // keep the timer running. Manual instances change frame only through
                        // setFrame.
                        case AnimType.Anim_Invalid:
                            break;
                        case AnimType.Anim_Manual:
                            break;

                        default:
                            {

                            }
                            break;
                    }

                    if (m_frame_ix != old_frame)
                    {
                        m_anim.applyFrame(m_mod_tilemap, m_mod_tilelayer, m_tx, m_ty, m_frame_ix);
                    }
                }

            }

            /// <summary>
            /// m_frame_ix of -1 and a zero timer make the first process call step at once: a
            /// looping instance shows and draws frame 0 on its first tick.
            /// </summary>
            public AnimInst(TileMap tile_map, TileLayer layer, Anim anim, int tx, int ty)
            {
                m_mod_tilemap = tile_map;
                m_mod_tilelayer = layer;
                m_anim = anim;
                m_tx = tx;
                m_ty = ty;
                m_tile_span = layer.m_width;

                m_frame_ix = -1;
                m_frame_delay = 0.0f;
                m_dir = 1;
                if (m_anim != null)
                    m_anim_type = m_anim.m_anim_type;
                else
                    m_anim_type = AnimType.Anim_Invalid;
            }
        }


        /// <summary>
        /// Each store starts at length 1. The append pattern keeps its length at max(1, count), and
        /// the m_c_ counters, not the array lengths, bound every loop.
        /// </summary>
        static AnimFrame[] m_frames = new AnimFrame[1];

        static Anim[] m_anims = new Anim[1];

        static AnimInst[] m_anim_insts = new AnimInst[1];

        static int m_c_frames = 0;
        static int m_c_anims = 0;
        static int m_c_anim_insts = 0;

        /// <summary>
        /// Converts every loaded frame's tileset position into gids for the tileset named
        /// tileset_name, so all loaded animations are treated as belonging to that one tileset. It
        /// must run before any frame is applied. An unknown name makes ts null, and the next line
        /// throws.
        /// </summary>
        public static void fixFrames(TileMap tm, string tileset_name)
        {
            TileSet ts = tm.getTileSetByName(tileset_name);

            int n_cols = ts.m_n_cols;
            int n_rows = ts.m_n_rows;

            int first_gid = ts.m_first_gid;

            for (int i = 0; i < m_c_frames; i++)
            {
                AnimFrame frame = m_frames[i];

                // Gids run row-major from the tileset's first gid. With a first_gid of 1 and 10
                // columns, a 2x2 frame at column 2, row 3 gets 33, 34, 43 and 44.
                int base_gid = first_gid + frame.m_ty * n_cols + frame.m_tx;

                int k = 0;
                for (int j = 0; j < frame.m_th; j++)
                {
                    for (int l = 0; l < frame.m_tw; l++)
                        frame.m_gids[k++] = (ushort)(base_gid + l);
                    base_gid += n_cols;
                }

            }
        }

        /// <summary>
        /// Advances every instance with the same frametime, in the order they were added.
        /// </summary>
        public static void process(float frametime)
        {
            for (int i = 0; i < m_c_anim_insts; i++)
            {
                m_anim_insts[i].process(frametime);
            }
        }

    }
}
