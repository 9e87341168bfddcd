/*
 * Builds an overview map texture from a tile map, one texel per tile, and draws it over a dimmed
 * screen with a flashing marker at the first player's position. The constructor fills a 256 by 128
 * RGBA buffer from each tile's collision data. It then marks doors and the rectangles of short
 * fire doors, fire doors and deck lifts, and uploads the buffer; maps beyond 256 columns or 128
 * rows are cut. process advances the marker's flash, and render fits the map to the clipping
 * region, keeping its aspect ratio.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Input;

namespace AlienBreed
{
	public class HandMap
	{
        Texture2D m_texture;
        int m_width;
        int m_height;
        bool m_valid;
        /// <summary>
        /// Phase of the marker's fade, kept in 0..1 by process.
        /// </summary>
        float m_player_flash;

        public void process(float frametime)
        {
            // Rises two units per second and wraps, so the marker fades in from transparent every
            // half second.
            m_player_flash += frametime * 2.0f;
            while (m_player_flash > 1.0f)
            {
                m_player_flash--;
            }
        }

        public void render()
        {
            // m_valid is set only once the texture is created, and delete clears it.
            if (!m_valid)
                return;

            // find the screen dimensions
            iRect screen_rect = new iRect();
            ViewManager.getClippingRegion(screen_rect);
            int screen_w = screen_rect.right - screen_rect.left;
            int screen_h = screen_rect.bottom - screen_rect.top;

            // draw a background
            Sprites.SetColorF(0x000000c0);
            Sprites.AddSprite(null, screen_rect.left, screen_rect.top, screen_w, screen_h, 0.5f, 0.5f, 0.0f, 0.0f);

            // work out the rectangle for the map
            float x;
            float y;
            float w;
            float h;
            // Fits the map to the screen height first and falls back to the width. Example: a 960
            // by 544 region and a 200 by 100 map give w 1088, too wide, so w becomes 960 and h
            // 480, drawn 32 pixels down.
            h = screen_h;
            w = h * (float)m_width / (float)m_height;
            if (w > screen_w)
            {
                w = screen_w;
                h = w * (float)m_height / (float)m_width;
            }

            x = screen_rect.left + (screen_w - w) / 2.0f;
            y = screen_rect.top + (screen_h - h) / 2.0f;

            // render the map texture
            Sprites.SetColorF(0xffffffc0);
            // Only the filled corner of the 256 by 128 texture is sampled: a 200 by 100 map uses u
            // and v up to 0.78.
            Sprites.AddSprite(m_texture, (int)x, (int)y, (int)(w), (int)(h), 0.0f, 0.0f, (float)m_width/256.0f, (float)m_height/128.0f);

            if (Player.m_players[0] != null)
            {
                // render the player position
                float alpha;
                alpha = m_player_flash;
                if (alpha > 1.0f)
                    alpha = 1.0f;
                if (alpha < 0.0f)
                    alpha = 0.0f;
                Sprites.SetColorF(0xffffff00 + (uint)(alpha * 255.0f));

                // work out the size of a pixel
                int pw = (int)w / m_width;

                // draw the player point
                int px = (Player.m_players[0].m_ix >> 16) * (int)w / (m_width << 4);
                // px and py shift player coordinates down 16 bits and scale from world pixels, 16
                // per tile, to drawn map pixels. Example: world x 800 on a 100-column map drawn
                // 500 wide gives 800*500/1600 = 250.
                int py = (Player.m_players[0].m_iy >> 16) * (int)h / (m_height << 4);
                // pw, the drawn size of one tile, is the marker's side; subtracting half of it
                // centres the marker on the player.
                px = px - (pw >> 1);
                py = py - (pw >> 1);
                px = px + (int)x;
                py = py + (int)y;

                Sprites.AddSprite(null, px, py, pw, pw, 0.5f, 0.5f, 0.0f, 0.0f);
            }
        }

        public HandMap(TileMap tilemap)
        {
            // Rows are always 256 texels of 4 bytes, 1024 bytes, whatever the map width.
            byte[] pixel_data = new byte[256 * 128 * 4];
            uint pixel_colour;
            ushort tile_data;

            m_width = tilemap.getNumColumns();
            m_height = tilemap.getNumRows();

            if (m_width > 256)
                m_width = 256;
            if (m_height > 128)
                m_height = 128;
            
            int pixel_ix = 0;

            // work out the background ground shapes
            for (int y = 0; y < m_height; y++)
            {
                for (int x = 0; x < m_width; x++)
                {
                    // Tiles are sampled at 16-pixel steps, one per column and row.
                    tile_data = tilemap.getTileCollisionData(x * 16, y * 16);
                    // Any of the low four bits gives one colour, and all four set give another.
                    // Otherwise a nonzero second nibble picks a colour by whether it equals 1, and
                    // a tile with neither is written as all zero.
                    if ((tile_data & 0x000f) != 0)
                    {
                        if ((tile_data & 0x000f) == 0x000f)
                            pixel_colour = 0x00ff00ff;
                        else
                            pixel_colour = 0x008000ff;
                    }
                    else if ((tile_data & 0x00f0) != 0)
                    {
                        int tile_id = (tile_data >> 4) & 0xf;
                        if (tile_id == 1)
                            pixel_colour = 0xff0000ff;
                        else
                            pixel_colour = 0xffff00ff;
                    }
                    else
                    {
                        pixel_colour = 0x00000000;
                    }

                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 24) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 16) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 8) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 0) & 0xff);
                }

                // Skips the unused tail of the row. Example: a 200-column map skips 56 texels, 224
                // bytes.
                pixel_ix += (256 - m_width) * 4;
            }

            // work out the doors
            pixel_colour = 0x0000ffff;
            for (int d = 0; d < Door.m_doors_c; d++)
            {
                Door door = Door.m_doors[d];

                if (door.m_type == Door.Door_Type.Type_Horizontal)
                {
                    // Door world coordinates are divided by 16 to get the tile; a horizontal door
                    // fills that texel and the one to its right.
                    pixel_ix = ((door.m_wy >> 4) * 256 + (door.m_wx >> 4)) * 4;

                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 24) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 16) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 8) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 0) & 0xff);

                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 24) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 16) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 8) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 0) & 0xff);
                }
                if (door.m_type == Door.Door_Type.Type_Vertical)
                {
                    pixel_ix = ((door.m_wy >> 4) * 256 + (door.m_wx >> 4)) * 4;

                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 24) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 16) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 8) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 0) & 0xff);

                    // Adding 1020 to the 4 bytes just written moves exactly one row down, so a
                    // vertical door fills that texel and the one below it.
                    pixel_ix += 1020;

                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 24) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 16) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 8) & 0xff);
                    pixel_data[pixel_ix++] = (byte)((pixel_colour >> 0) & 0xff);

                }
            }

            // work out the fire doors
            TriggerObj fd = null, td = null, dl = null, found = null;
            pixel_colour = 0xff8000ff;

            // Walks all short fire doors, then all fire doors, then all deck lifts, each search
            // continuing from its last result until findTrigger returns m_null_trigger. The loop
            // exits only when the deck lift search ends, and deck lifts switch to their own
            // colour.
            for(;;)
            {
                if(fd != TriggerObj.m_null_trigger)
                    fd = TriggerObj.findTrigger("short_fire_door", fd, false);

                if (fd == TriggerObj.m_null_trigger)
                {
                    if (td != TriggerObj.m_null_trigger)
                        td = TriggerObj.findTrigger("fire_door", td, false);

                    if (td == TriggerObj.m_null_trigger)
                    {
                        dl = TriggerObj.findTrigger("deck_lift", dl, false);

                        if (dl == TriggerObj.m_null_trigger)
                            break;

                        pixel_colour = 0xffffffff;
                        found = dl;
                    }
                    else
                    {
                        found = td;
                    }
                }
                else
                {
                    found = fd;
                }

                // Fills the trigger's rectangle measured in tiles, moving to the next row by
                // skipping the rest of the 256-texel row.
                pixel_ix = ((found.m_y >> 4) * 256 + (found.m_x >> 4)) * 4;

                for (int y = 0; y < (found.m_h >> 4); y++)
                {
                    for (int x = 0; x < (found.m_w >> 4); x++)
                    {
                        pixel_data[pixel_ix++] = (byte)((pixel_colour >> 24) & 0xff);
                        pixel_data[pixel_ix++] = (byte)((pixel_colour >> 16) & 0xff);
                        pixel_data[pixel_ix++] = (byte)((pixel_colour >> 8) & 0xff);
                        pixel_data[pixel_ix++] = (byte)((pixel_colour >> 0) & 0xff);
                    }

                    pixel_ix += (256 - (found.m_w >> 4)) * 4;
                }
            }

            m_texture = new Texture2D(256, 128, false, PixelFormat.Rgba);
            if (m_texture != null)
            {
                m_texture.SetPixels(0, pixel_data);
                // Nearest filtering keeps each tile a sharp square when the map is scaled up.
                m_texture.SetFilter(TextureFilterMode.Nearest);
                m_valid = true;
            }
        }

        /// <summary>
        /// Disposes the texture and clears the reference, so a second call, such as the one from
        /// the finalizer, does nothing more.
        /// </summary>
        public void delete()
        {
            if (m_texture != null)
            {
                m_texture.Dispose();
                m_texture = null;
            }

            m_valid = false;
        }

        ~HandMap()
        {
            delete();
        }
    }
}
