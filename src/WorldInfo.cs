/*
 * Builds the playable level from a loaded tile map. While the map loads, parseObject,
 * parseObjectProperty and parseProperty receive object and tile properties. They register spawn
 * points, triggers and tutorial zones, and tag TileInfo entries with pickup, door, animation and
 * hazard data. createWorld then resets the game subsystems and places the player at the start
 * point that parseObject recorded. It chooses one pickup layer and scans every base-layer tile,
 * turning tagged tiles into pickups, doors, animations, shootables and hazard bits in the
 * collision data. cleanWorld tears those subsystems down again, and parseObject must run before
 * createWorld or the player starts at 0,0.
 */
using System;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed
{
    //
    // represents the actual level
    //
    public class WorldInfo
    {
        /// <summary>
        /// Bit flags for the low four bits of a tile's collision data: DOWN is 1, UP is 2, RIGHT is
        /// 4 and LEFT is 8. Each combined code adds distinct bits, so the sum equals a bitwise OR;
        /// for example UPLEFT is 2 + 8 = 10 and ALL is 15. createWorld stores the hazard type above
        /// these bits, starting at bit 4.
        /// </summary>
        public enum DirectionCode
        {
            LEFT_CODE = (1 << 3),
            RIGHT_CODE = (1 << 2),
            UP_CODE = (1 << 1),
            DOWN_CODE = (1 << 0),
            UPLEFT_CODE = UP_CODE + LEFT_CODE,
            UPRIGHT_CODE = UP_CODE + RIGHT_CODE,
            DOWNLEFT_CODE = DOWN_CODE + LEFT_CODE,
            DOWNRIGHT_CODE = DOWN_CODE + RIGHT_CODE,
            ALL_CODE = (DOWN_CODE + RIGHT_CODE + UP_CODE + LEFT_CODE),
        };

        /// <summary>
        /// createWorld sets this to 1 in retro mode, or to a random 2 or 3 when it is still -1. A
        /// value chosen once is kept on later createWorld calls on the same instance. With 0, no
        /// layer in the 1..3 loop matches, so no pickup layer is copied.
        /// </summary>
        public int m_active_pickup_layer = -1;      // -1 = unitialised; 0 = empty; pickup layers otherwise.
        /// <summary>
        /// Centre of the player_start object, filled in by parseObject and passed to
        /// Player.enterWorld.
        /// </summary>
        int m_player_start_x, m_player_start_y;     // start pos of player

        // re-usable layers - for dynamically switching some layers depending on game difficulty.
        public TileLayer m_gradient_layer = null;
        /// <summary>
        /// Cached by createWorld. Pickup tiles are copied into this layer, and it is handed to
        /// AnimManager for animated tiles.
        /// </summary>
        public TileLayer m_base_layer = null;
        public TileSet m_animated_set = null;

        /// <summary>
        /// Handles one map object by the name of its layer, using the integer centre of its
        /// rectangle; for example x = 32 and w = 17 give cx = 32 + 8 = 40. Only the "triggers"
        /// layer returns an object, so the caller can pass it on to parseObjectProperty. Every
        /// other layer, including unknown names, returns null.
        /// </summary>
        public TriggerObj parseObject( string layer_name, int _x, int _y, int _w, int _h, string obj_name, string obj_type)
        {
            // Integer division rounds an odd width or height down.
            int cx = _x + _w / 2;
            int cy = _y + _h / 2;

            if ( layer_name == "player_start" )
            {
                m_player_start_x = cx;
                m_player_start_y = cy;
            }
            else if ( layer_name == "spawn_points" )
            {
                Alien.addSpawnPoint(Alien.Alien_Type.Type_Normal, cx, cy, false);
            }
            else if ( layer_name == "spawn_points_small" )
            {
                // A maggot is used only when the level names a small alien type other than
                // "facehugger". A null type or "facehugger" gives a facehugger.
                if ( Game.getLevelDesc().m_small_alien_type != null && Game.getLevelDesc().m_small_alien_type != "facehugger" )
                    Alien.addSpawnPoint(Alien.Alien_Type.Type_Maggot, cx, cy, false);
                else
                    Alien.addSpawnPoint(Alien.Alien_Type.Type_FaceHugger, cx, cy, false);
            }
            else if (layer_name == "spawn_holes_small")
            {
                // Same type choice as the spawn_points_small layer. The last argument is true for
                // the hole layers and false for the point layers.
                if (Game.getLevelDesc().m_small_alien_type != null && Game.getLevelDesc().m_small_alien_type != "facehugger")
                    Alien.addSpawnPoint(Alien.Alien_Type.Type_Maggot, cx, cy, true);
                else
                    Alien.addSpawnPoint(Alien.Alien_Type.Type_FaceHugger, cx, cy, true);
            }
            else if (layer_name == "spawn_holes")
            {
                Alien.addSpawnPoint(Alien.Alien_Type.Type_Normal, cx, cy, true);
            }
            else if (layer_name == "triggers")
            {
                // add new trigger obj, triggered when player ENTERS the associated rectangle.
                int ix = TriggerObj.addTrigger(obj_name, _x, _y, _w, _h, obj_type);
                // addTrigger returns an index, so the trigger itself is looked up by that index.
                return TriggerObj.getTriggerByIX(ix);                
            }
            else if (layer_name == "tutorial")
            {
                TutorialMgr.addTrigger(obj_name, _x, _y, _w, _h);
            }

            return null;
        }

        //
        // some special objects - triggers, doors etc can have special properties applied to them.
        // a series of properties follows the definition of the original object.
        //
        public void parseObjectProperty(ref TriggerObj trig, string _prop_name, string _prop_val)
        {
            // When parseObject returned null for a non-trigger object, its properties are ignored.
            // trig is passed by ref but is never reassigned.
            if (trig != null)
            {
                if (_prop_name == "title")
                {
                    // The title and subtitle values are keys that TranslationMgr turns into
                    // display text.
                    trig.m_title = TranslationMgr.get(_prop_val);
                }
                else if (_prop_name == "subtitle")
                {
                    trig.m_subtitle = TranslationMgr.get(_prop_val);
                }
                else if (_prop_name == "waypoint")
                {
                    trig.m_is_waypoint = true;
                }
                else if (_prop_name == "player_trigger")
                {
                    // Only "yes" or "no" changes the flag, and any other value leaves it as it
                    // was.
                    if (_prop_val == "no")
                        trig.m_player_triggerable = false;
                    else if (_prop_val == "yes")
                        trig.m_player_triggerable = true;
                }
            }
        }

        /// <summary>
        /// Tags a tile's TileInfo from one tile property so that createWorld can act on it later.
        /// An unrecognised property name or value leaves the tile unchanged.
        /// </summary>
        public void parseProperty(ref TileInfo _info, string _prop_name, string _prop_val)
        {
            if (_prop_name == "pickup")
            {
                if (_prop_val == "life") _info.m_type = TileInfo.TileTypes.Type_Pickup_Life;
                else if (_prop_val == "first_aid") _info.m_type = TileInfo.TileTypes.Type_Pickup_FirstAid;
                else if (_prop_val == "door_key") _info.m_type = TileInfo.TileTypes.Type_Pickup_Key;
                else if (_prop_val == "ammo_clip") _info.m_type = TileInfo.TileTypes.Type_Pickup_Clip;
                else if (_prop_val == "100c") _info.m_type = TileInfo.TileTypes.Type_Pickup_100C;
                else if (_prop_val == "1000c") _info.m_type = TileInfo.TileTypes.Type_Pickup_1000C;
            }
            else if (_prop_name == "pickrep")
            {
                _info.m_type = TileInfo.TileTypes.Type_Pickup_Replacement;
                // The tile's gid is registered with Pickup as the replacement tile. createWorld
                // then skips tiles of this type.
                Pickup.setReplacementTile(_info.m_gid);
            }
            else if (_prop_name == "door")
            {
                // A direction with an optional suffix of 1 to 3 selects the index passed to Door,
                // and a plain direction uses 0. "arc" only sets the type. createWorld's switch
                // builds objects only for Type_Door_Left, Type_Door_Top and Type_Arc_Door.
                if (_prop_val == "left") { Door.setLeft(_info.m_gid, 0); _info.m_type = TileInfo.TileTypes.Type_Door_Left; }
                else if (_prop_val == "right") { Door.setRight(_info.m_gid, 0); _info.m_type = TileInfo.TileTypes.Type_Door_Right; }
                else if (_prop_val == "top") { Door.setTop(_info.m_gid, 0); _info.m_type = TileInfo.TileTypes.Type_Door_Top; }
                else if (_prop_val == "bottom") { Door.setBottom(_info.m_gid, 0); _info.m_type = TileInfo.TileTypes.Type_Door_Bottom; }
                else if (_prop_val == "left1") { Door.setLeft(_info.m_gid, 1); _info.m_type = TileInfo.TileTypes.Type_Door_Left1; }
                else if (_prop_val == "left2") { Door.setLeft(_info.m_gid, 2); _info.m_type = TileInfo.TileTypes.Type_Door_Left2; }
                else if (_prop_val == "left3") { Door.setLeft(_info.m_gid, 3); _info.m_type = TileInfo.TileTypes.Type_Door_Left3; }
                else if (_prop_val == "right1") { Door.setRight(_info.m_gid, 1); _info.m_type = TileInfo.TileTypes.Type_Door_Right1; }
                else if (_prop_val == "right2") { Door.setRight(_info.m_gid, 2); _info.m_type = TileInfo.TileTypes.Type_Door_Right2; }
                else if (_prop_val == "right3") { Door.setRight(_info.m_gid, 3); _info.m_type = TileInfo.TileTypes.Type_Door_Right3; }
                else if (_prop_val == "top1") { Door.setTop(_info.m_gid, 1); _info.m_type = TileInfo.TileTypes.Type_Door_Top1; }
                else if (_prop_val == "top2") { Door.setTop(_info.m_gid, 2); _info.m_type = TileInfo.TileTypes.Type_Door_Top2; }
                else if (_prop_val == "top3") { Door.setTop(_info.m_gid, 3); _info.m_type = TileInfo.TileTypes.Type_Door_Top3; }
                else if (_prop_val == "bottom1") { Door.setBottom(_info.m_gid, 1); _info.m_type = TileInfo.TileTypes.Type_Door_Bottom1; }
                else if (_prop_val == "bottom2") { Door.setBottom(_info.m_gid, 2); _info.m_type = TileInfo.TileTypes.Type_Door_Bottom2; }
                else if (_prop_val == "bottom3") { Door.setBottom(_info.m_gid, 3); _info.m_type = TileInfo.TileTypes.Type_Door_Bottom3; }
                else if (_prop_val == "arc") { _info.m_type = TileInfo.TileTypes.Type_Arc_Door; }
            }
            else if ( _prop_name == "anim" )
            {
                // If the animation is not found, a message is logged and m_anim stays null. In
                // that case the fire-door-switch flag is not set either.
                _info.m_anim = AnimManager.findAnim( _prop_val );
                if (_info.m_anim != null)
                {
                    // might be some specialized hard coded behaviours.
                    if (_prop_val == "fire_door_switch")
                        _info.m_is_fire_door_switch = true;
                }
                else
                {
                    System.Console.WriteLine("ERR: couldnt find anim " + _prop_val + " referenced by tile map");
                }
            }
            else if ( _prop_name == "hazard" )
            {
                // An unrecognised hazard value leaves m_hazard_type unchanged. createWorld acts
                // only on values other than Hazard_None.
                if (_prop_val == "harm")               _info.m_hazard_type = AnimManager.HazardType.Hazard_Harm;
                else if (_prop_val == "kill")         _info.m_hazard_type = AnimManager.HazardType.Hazard_Kill;
                else if (_prop_val == "harmpoint")    _info.m_hazard_type = AnimManager.HazardType.Hazard_HarmPoint;
                else if (_prop_val == "killpoint")    _info.m_hazard_type = AnimManager.HazardType.Hazard_KillPoint;
            }
        }

        /// <summary>
        /// Instantiates the level. First it resets every subsystem and places the player. Next it
        /// applies optional HD textures and picks the pickup layer. Last it walks every cell of the
        /// base layer. hd_textures, when not null, needs at least two entries: index 0 for the
        /// "tiles" set and index 1 for the "animated" set.
        /// </summary>
        public void createWorld(Texture2D[] hd_textures)
        {
            // init
            Countdown.enterLevel();
            // Uses the start point that parseObject recorded during map loading.
            Player.enterWorld(m_player_start_x, m_player_start_y, 0);
            Alien.enterWorld();
            Boss.enterWorld();
            ShootableManager.clear();
            TriggerObj.reset();
            TutorialMgr.reset();
            GameLogic.createWorld();

            TileMap tm = Game.m_tilemap;

            // setup some useful bits of data we use everywhere
            ViewManager.setWorldExtents(tm.getNumColumns() * tm.getTileWidth(), tm.getNumRows() * tm.getTileHeight());
            // World extents are set from the column and row counts times the tile size before the
            // view is centred.
            ViewManager.setCentre(0, 0);

            // som HD support if needbe
            if ( hd_textures != null )
            {
                // Each set is used only when its matching texture entry is not null.
                TileSet tileset2    = tm.getTileSetByName("tiles");
                TileSet animset     = tm.getTileSetByName("animated");

                // substitute NULL ptrs for original bitmap - ugly hack as we dont know the right order of these images...
                if (hd_textures[0] != null)
                    tileset2.substituteBitmap(hd_textures[0], 0, 0, 20, 24);    

                // The fixed arguments 0, 0, 20, 24 and 0, 0, 20, 9 are passed to substituteBitmap
                // unchanged.
                if (hd_textures[1] != null)
                    animset.substituteBitmap(hd_textures[1], 0, 0, 20, 9);    
            }

            // cache some layers we need during the world instantiation.
            m_gradient_layer   = tm.getTileLayerByName("gradient");
            // These caches must be filled before the cell scan, which reads m_base_layer.
            m_base_layer       = tm.getTileLayerByName("base");
            m_animated_set     = tm.getTileSetByName("animated");

            // Pickup, door and tutorial positions below are in pixels: a column or row number
            // times the tile size.
            int tile_width  = tm.getTileWidth();
            int tile_height = tm.getTileHeight();

            TileLayer active_pickup_layer = null;
            // In retro mode layer 1 is always used. Otherwise, an undecided choice becomes 2 +
            // (Next() & 1), which is layer 2 or 3.
            if ( SaveMgr.isRetroMode() )
            {
                // all walls if in CRT mode.
                m_active_pickup_layer = 1;
            }
            else if ( m_active_pickup_layer == -1 )
            {
                // random choice if not CRT mode and not yet decided.
                m_active_pickup_layer = 2 + (AppMain.rnd.Next() & 1);
            }

            // hide all the pickup layers except the active one.
		    for (int i = 1;  i <= 3;  i++)
		    {
                // Every pickup1..pickup3 layer that exists is hidden, the active one included,
                // because its tiles are copied into the base layer below. If the active layer is
                // missing, active_pickup_layer stays null and nothing is copied.
                TileLayer pickup_layer = tm.getTileLayerByName("pickup"+i);
                if (pickup_layer != null)
                    pickup_layer.m_visible = false;

                if (i == m_active_pickup_layer)
                {
                    active_pickup_layer = pickup_layer;
                }
            }

            // Now look at all the tiles and know that they are overlaid above a walll.
            for(int r=0;  r < tm.getNumRows();  r++)
            {
                // wy and wx are the pixel position of the cell, used to read its TileInfo through
                // world coordinates.
                int wy = r * tile_height;

                for(int c=0;  c < tm.getNumColumns();  c++)
                {
                    int wx = c * tile_width;

                    if ( active_pickup_layer != null )
                    {
                        // replace tile in base layer if non-zero.
                        ushort pickup_tile = tm.getTileByTileCoords(active_pickup_layer, c, r);
                        // Tile 0 is treated as empty, so the base tile underneath is kept.
                        if ( pickup_tile != 0 )
                            tm.writeTileByTileCoords(m_base_layer, c, r, pickup_tile);
                    }

                    // This is read after the copy, so a pickup tile copied from the active layer
                    // is parsed like any base tile.
                    TileInfo tile_info = tm.getTileByWorldCoords(m_base_layer, wx, wy);
                    if (tile_info != null)
                    {
                        // clear collision flag for this trigger.    
                        switch ((DirectionCode)tile_info.m_col_mask[0])
                        {
                            // Diagonal tiles carry two direction bits in their mask. Collision
                            // data here is addressed at c * 16 and r * 16, whatever tile_width is.
                            // For each direction bit set in this cell, the same bit is ORed into
                            // the neighbour on that side. Then the tile's own mask bits are
                            // cleared from this cell. For example, with mask UPLEFT (10) and cell
                            // data 10, the cell to the left gains LEFT, the cell above gains UP,
                            // and this cell becomes 10 & ~10 = 0.
                            case DirectionCode.DOWNRIGHT_CODE:
                            case DirectionCode.UPRIGHT_CODE:
                            case DirectionCode.DOWNLEFT_CODE:
                            case DirectionCode.UPLEFT_CODE:
                                ushort col_data = tm.getTileCollisionData(c * 16, r * 16);
                                if ( (col_data &((int)DirectionCode.LEFT_CODE)) != 0 ) { 
                                        ushort col_data1  = tm.getTileCollisionData((c - 1) * 16, r * 16);
                                        tm.writeTileCollisionData((c - 1) * 16, r * 16, (ushort)(col_data1 | (ushort)DirectionCode.LEFT_CODE));
                                }
                                if ( (col_data &((int)DirectionCode.RIGHT_CODE)) != 0 ) { 
                                    ushort col_data1  = tm.getTileCollisionData((c + 1) * 16, r * 16);
                                    tm.writeTileCollisionData((c + 1) * 16, r * 16, (ushort)(col_data1 | (ushort)DirectionCode.RIGHT_CODE));
                                }
                                if ( (col_data &((int)DirectionCode.UP_CODE)) != 0 ) { 
                                    ushort col_data1  = tm.getTileCollisionData(c * 16, (r - 1) * 16);
                                    tm.writeTileCollisionData(c * 16, (r - 1) * 16, (ushort)(col_data1 | (ushort)DirectionCode.UP_CODE));
                                }
                                if ( (col_data &((int)DirectionCode.DOWN_CODE)) != 0 ) {                                     
                                    ushort col_data1  = tm.getTileCollisionData(c * 16, (r + 1) * 16);
                                    tm.writeTileCollisionData(c * 16, (r + 1) * 16, (ushort)(col_data1 | (ushort)DirectionCode.DOWN_CODE));
                                }

                                // Only bits in the tile's mask are cleared; any other bits in the
                                // cell stay.
                                tm.writeTileCollisionData(c * 16, r * 16, (ushort) (col_data & (~tile_info.m_col_mask[0])));
                            break;
                        }

                        // if this tile is a pickup, create a pickup object and zero the tile
                        switch (tile_info.m_type)
                        {
                            // Nothing is created for this type here, because parseProperty has
                            // already registered it with Pickup.
                            case TileInfo.TileTypes.Type_Pickup_Replacement:        // already parsed and added to Pickup object, so now just writeback the tile ID.
                                break;
                            // Each pickup adds a tutorial zone of 3 by 3 tiles centred on the
                            // pickup. Its corner sits one column and one row up and to the left,
                            // so for c = 5 and 16-pixel tiles the zone starts at x = 64 and is 48
                            // pixels wide.
                            case TileInfo.TileTypes.Type_Pickup_Life:           // create a pickup object, and re-write the actual tile back as a NULL.
                                Pickup.addPickup(Pickup.PickupType.Type_Life,c*tile_width,r*tile_height);  
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c-1)*tile_width, (r-1)*tile_height, 3*tile_width, 3*tile_height);
                            break;

                            case TileInfo.TileTypes.Type_Pickup_FirstAid:       // first aid pickup.
                                Pickup.addPickup(Pickup.PickupType.Type_FirstAid,c*tile_width,r*tile_height);
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c - 1) * tile_width, (r - 1) * tile_height, 3 * tile_width, 3 * tile_height);
                            break;

                            case TileInfo.TileTypes.Type_Pickup_Key:            // key for opening doors 
                                Pickup.addPickup(Pickup.PickupType.Type_Key,c*tile_width,r*tile_height);
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c - 1) * tile_width, (r - 1) * tile_height, 3 * tile_width, 3 * tile_height);
                            break;

                            case TileInfo.TileTypes.Type_Pickup_Clip:  
                                Pickup.addPickup(Pickup.PickupType.Type_Clip, c * tile_width,r*tile_height);
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c - 1) * tile_width, (r - 1) * tile_height, 3 * tile_width, 3 * tile_height);
                            break;

                            case TileInfo.TileTypes.Type_Pickup_100C:           // small amount of cash.
                                Pickup.addPickup(Pickup.PickupType.Type_100C,c*tile_width,r*tile_height);
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c - 1) * tile_width, (r - 1) * tile_height, 3 * tile_width, 3 * tile_height);
                            break;

                            case TileInfo.TileTypes.Type_Pickup_1000C:          // medum amount of cash.
                                Pickup.addPickup(Pickup.PickupType.Type_1000C,c*tile_width,r*tile_height);
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c - 1) * tile_width, (r - 1) * tile_height, 3 * tile_width, 3 * tile_height);
                            break;
                            
                            // Left doors get a tutorial zone 4 tiles wide and 3 high, starting one
                            // tile up and to the left.
                            case TileInfo.TileTypes.Type_Door_Left:
                                Door.addLeft( c*tile_width, r*tile_height);
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c - 1) * tile_width, (r - 1) * tile_height, 4 * tile_width, 3 * tile_height);
                            break;

                            // Top doors get a tutorial zone 3 tiles wide and 4 high.
                            case TileInfo.TileTypes.Type_Door_Top:
                                Door.addTop( c*tile_width, r*tile_height);
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c - 1) * tile_width, (r - 1) * tile_height, 3 * tile_width, 4 * tile_height);
                            break;

                            // addArcDoor takes tile coordinates rather than pixels, and its
                            // tutorial zone is 5 by 5 tiles.
                            case TileInfo.TileTypes.Type_Arc_Door:
                                Door.addArcDoor(c,r);
                                TutorialMgr.addTriggerByTypeID((int)tile_info.m_type, (c - 1) * tile_width, (r - 1) * tile_height, 5 * tile_width, 5 * tile_height);
                            break;
                        }


                        // add any animated tiles
                        if ( tile_info.m_anim != null )
                        {
                            // The animation instance is tied to this base-layer cell. A fire door
                            // switch also gets a shootable the size of the tile, linked to that
                            // instance.
                            AnimManager.AnimInst instance = AnimManager.addAnimInstance(tm,m_base_layer,tile_info.m_anim,c,r);
                            if ( tile_info.m_is_fire_door_switch )
                            {
                                ShootableManager.addShootable(ShootableManager.ShootableType.Type_FireDoorSwitch, c * tile_width, r * tile_height, tile_width, tile_height, instance,null,0,null);
                            }
                        }

                        
                        // add any hazards.
                        if (tile_info.m_hazard_type != AnimManager.HazardType.Hazard_None)
                        {
                            // The hazard type goes in bits 4 and up, and only the four direction
                            // bits of the existing data are kept. For example, a hazard whose
                            // value is 2 with existing data 0x13 gives (2 << 4) | (15 & 0x13) =
                            // 0x20 | 0x3 = 0x23.
                            ushort _ct = tm.getTileCollisionData(c*16,r*16);
                            _ct = (ushort)( ((ushort)tile_info.m_hazard_type << 4) | ((ushort)DirectionCode.ALL_CODE & _ct));
                            tm.writeTileCollisionData(c*16, r*16, _ct);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases what createWorld and the parse methods set up. Projectiles and shootables are
        /// cleared before the boss, aliens and player leave. Door and Pickup, which createWorld
        /// does not reset, are reset here. TriggerObj and TutorialMgr are each reset and then have
        /// destroyWorld called, and Entity.close runs last.
        /// </summary>
        public void cleanWorld()
        {
            Projectile.leaveWorld();
            ShootableManager.clear();
            Boss.leaveWorld();
            Alien.leaveWorld();
            Player.leaveWorld(0);
            Door.reset();
            Pickup.reset();
            TriggerObj.reset();
            TriggerObj.destroyWorld();
            TutorialMgr.reset();
            TutorialMgr.destroyWorld();
            Entity.close();
        }
    } 
}
