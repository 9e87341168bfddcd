/*
 * Draws the heads-up display for player 0: health, lives, ammo split into clips and loose rounds,
 * keys, credits, score, the weapon panel, pulsing warning messages, and objective and waypoint
 * markers. All state is static and shared. init loads textures and strings. reset with its default
 * argument must run before waypoints or objectives are added or processed, because it creates
 * their pool entries. Each frame, process eases the displayed counters toward the inventory and
 * advances timers and pulse colours, and render reads those values to queue sprites. Waypoints and
 * objectives sit in fixed pools of eight; callers keep an entry alive by re-adding it every frame,
 * and it fades out otherwise.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Input;
namespace AlienBreed
{
    public class Hud
    {
        /// <summary>
        /// Status text colour is made by ANDing a fade value into this constant. Its low byte of
        /// 0xFF lets the fade byte through unchanged, while the upper three bytes fix the tint.
        /// </summary>
        private const uint ABTextColour = 0x91F9A6FF;
        private const uint ABTextColourDark = 0x4B8F54FF;

        public static Sce.PlayStation.Core.Graphics.Texture2D m_dpad_texture;
        public static Sce.PlayStation.Core.Graphics.Texture2D m_weapons_texture;
        public static Sce.PlayStation.Core.Graphics.Texture2D m_hud_texture;
        public static Sce.PlayStation.Core.Graphics.Texture2D m_hud_bits_texture;
        public static Sce.PlayStation.Core.Graphics.Texture2D m_hud_icons_texture;
        public static Sce.PlayStation.Core.Graphics.Texture2D m_hud_weapons_panel_texture;
        public static Sce.PlayStation.Core.Graphics.Texture2D m_icons_txtr;

        /// <summary>
        /// Messages for the three HUD warnings, indexed like m_status_active: 0 is low health, 1 is
        /// low ammo, 2 is keys needed. init fills them from the translation table.
        /// </summary>
        static private string[] m_status_texts = new string[3];
        /// <summary>
        /// Displayed counters. They lag behind the player 0 inventory and are eased toward it by
        /// seekValue in process, so numbers roll rather than jump. reset snaps them to the
        /// inventory.
        /// </summary>
        static int m_hud_lives = 0;
        static int m_hud_health = 0;
        static int m_hud_ammo = 0;
        static int m_hud_keys = 0;
        static int m_hud_credits = 0;
        static int m_hud_score = 0;

        static private string m_score_text;
        public static float m_life_pos_x;
        public static float m_ammo_pos_x;
        public static float m_keys_pos_x;
        public static float m_credits_pos_x;

        /// <summary>
        /// Phase of the sine pulse. process advances it by twice the timestep and wraps it, and
        /// each wrap rotates the status message.
        /// </summary>
        static private float m_pulse_time = 0.0f;
        /// <summary>
        /// Both pulse fields are (sin + 1) / 2, so they range from 0 to 1. One tints the warning
        /// colour and the other fades the status text.
        /// </summary>
        static private float m_pulse_weapon_colour = 1.0f;
        static private float m_pulse_status_opacity = 0.0f;

        /// <summary>
        /// Index into the status arrays of the message being shown. Only rotateStatus and
        /// checkStatus move it, and it stays within 0..2.
        /// </summary>
        static private int m_status_ix = 0;
        static private bool[] m_status_active = new bool[3];
        static private string m_status_text;

        /// <summary>
        /// Set by setKeysRequired and cleared by process or render once the inventory holds a key.
        /// While it is true, the keys counter uses the warning colour and the no-keys status can be
        /// chosen.
        /// </summary>
        static private bool m_keys_required = false;

        // hud alert pulse colour.
        static float AlertTimer = 1.0f;
        /// <summary>
        /// Flash timers. alertPickup sets each to AlertTimer seconds and process counts them down.
        /// While one is above zero, render draws the matching icon in m_hud_alert_colour.
        /// </summary>
        static float m_flash_credit_time = 0.0f;
        static float m_flash_health_time = 0.0f;
        static float m_flash_key_time = 0.0f;
        static float m_flash_life_time = 0.0f;
        static float m_flash_ammo_time = 0.0f;
        static float m_hide_controls_timer = 0.0f;
        /// <summary>
        /// Rebuilt on every process call. The warning colour follows the slow sine pulse; the alert
        /// colour follows a faster triangle wave in its low byte.
        /// </summary>
        static uint m_hud_warn_colour = 0;
        static uint m_hud_alert_colour = 0;
        static float m_pulse_alert_timer = 0.0f;

        /// <summary>
        /// Seconds left to show the newly selected weapon's name in place of the status text.
        /// </summary>
        static float m_new_weapon_select_timer = 0.0f;

        private Waypoint[] m_waypoints = new Waypoint[Waypoint.MaxWaypoints];
        private Objective[] m_objectives = new Objective[Objective.MaxObjectives];

        /// <summary>
        /// Must run before render, because drawNum and the counter icons sample m_hud_bits_texture
        /// and the status strings are loaded here. The weapon and border textures are borrowed from
        /// Game; the other three are created here and owned by this class.
        /// </summary>
        public static void init()
        {
            m_weapons_texture = Game.m_weapons_txtr;
            m_hud_texture = Game.m_borders_txtr;

            m_hud_bits_texture = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/ui/hudbits.png", false);
            m_hud_icons_texture = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/ui/hud_icons.png", false);
            m_hud_weapons_panel_texture = new Sce.PlayStation.Core.Graphics.Texture2D("/Application/ui/weapons_panel.png", false);

            m_status_texts[0] = TranslationMgr.get("low_health");
            m_status_texts[1] = TranslationMgr.get("low_ammo");
            m_status_texts[2] = TranslationMgr.get("no_keys");

            m_score_text = TranslationMgr.get("hud_score");
        }

        /// <summary>
        /// Disposes only the three textures init created; the two borrowed from Game are just
        /// dropped. Each field is nulled after disposal, so a second call disposes nothing more.
        /// </summary>
        static public void close()
        {
            if (m_hud_weapons_panel_texture != null)
            {
                m_hud_weapons_panel_texture.Dispose();
                m_hud_weapons_panel_texture = null;
            }
            if (m_hud_icons_texture != null)
            {
                m_hud_icons_texture.Dispose();
                m_hud_icons_texture = null;
            }
            if (m_hud_bits_texture != null)
            {
                m_hud_bits_texture.Dispose();
                m_hud_bits_texture = null;
            }

            m_weapons_texture = null;
            m_hud_texture = null;
        }

        public static void addWaypoint(int wx, int wy, object handle)
        {
            Hud.Waypoint.add(wx, wy, handle);
        }

        public static void addObjective(int wx, int wy, object handle, string title, string subtitle)
        {
            Hud.Objective.add(wx, wy, handle, title, subtitle);
        }

        /// <summary>
        /// With all set, this also empties the waypoint and objective pools, creating their entries
        /// on first use. That must happen before Waypoint.add, Objective.add or either processAll,
        /// which index the pools without null checks. The counters are then snapped to the player 0
        /// inventory, so no roll-up plays.
        /// </summary>
        public static void reset(bool all = true)
        {
            if (all)
            {
                Hud.Objective.reset();
                Hud.Waypoint.reset();
            }
 
            Player.Inventory inv = Player.m_inventories[0];

            m_hud_lives = inv.m_lives;
            m_hud_health = inv.m_health;
            m_hud_ammo = inv.m_ammo;
            m_hud_keys = inv.m_num_keys;
            m_hud_credits = inv.getCredits();
            m_hud_score = inv.getScore();
        }

        /// <summary>
        /// Objectives are drawn before waypoints, so edge arrows land above label text. Nothing is
        /// drawn in retro mode or with mission assist off, though process still advances both
        /// pools.
        /// </summary>
        public static void renderObjectives()
        {
            if (SaveMgr.isRetroMode())
            {
                return;
            }
            if(SaveMgr.isMissionAssistEnabled())
            {
                iRect clip_rect = new iRect();
                ViewManager.getClippingRegion(clip_rect);

                Objective.renderAll(clip_rect);
                Waypoint.renderAll(clip_rect);
            }
        }

        static public void setKeysRequired()
        {
            m_keys_required = true;
        }

        /// <summary>
        /// Pickup types without a case leave every timer unchanged. Both credit amounts share one
        /// flash.
        /// </summary>
        public static void alertPickup(Pickup.PickupType pickup_type)
        {
            switch (pickup_type)
            {
                case Pickup.PickupType.Type_FirstAid: m_flash_health_time = AlertTimer; break;
                case Pickup.PickupType.Type_Clip: m_flash_ammo_time = AlertTimer; break;
                case Pickup.PickupType.Type_Key: m_flash_key_time = AlertTimer; break;
				case Pickup.PickupType.Type_100C: m_flash_credit_time = AlertTimer; break;
				case Pickup.PickupType.Type_1000C: m_flash_credit_time = AlertTimer; break; 
                case Pickup.PickupType.Type_Life: m_flash_life_time = AlertTimer; break;
            }
        }

        /// <summary>
        /// Called once per pulse wrap, so that when several warnings are active each gets its own
        /// pulse. checkStatus then skips inactive ones.
        /// </summary>
        private static void rotateStatus()
        {
            m_status_ix++;
            if (m_status_ix >= 3) m_status_ix = 0;
        }

        /// <summary>
        /// Starting at m_status_ix, this tries at most all three slots, wrapping past 2 to 0, and
        /// stops on the first active one. Example: index 1 with only slot 0 active moves 1 to 2 to
        /// 0 and picks slot 0. With none active, the index ends where it began and the text becomes
        /// null, which hides the status line in render.
        /// </summary>
        private static void checkStatus()
        {
            // find an active status
            for (int i = 0; i < 3; i++)
            {
                if(m_status_active[m_status_ix])
                    break;

                m_status_ix++;
                if (m_status_ix >= 3) m_status_ix = 0;                
            }

            if (m_status_active[m_status_ix])
                m_status_text = m_status_texts[m_status_ix];
            else m_status_text = null;
        }

        /// <summary>
        /// Moves ind toward target by about rate units per second. The step is frametime * rate
        /// truncated, at least one, and never past target; when the gap is wider than rate,
        /// high_rate is used instead. Example: credits 0 toward 1200 with rate 500, high 5000 and a
        /// 1/60 s frame. The gap of 1200 exceeds 500, so the step is (int)83.3 = 83. Once the gap
        /// is 500 or less, the step becomes (int)8.3 = 8.
        /// </summary>
        static void seekValue(ref int ind, int target, float rate, float high_rate, float frametime)
        {
            int seek = 0;
            int diff = target - ind;

            if (diff < 0) diff = -diff;
            if (diff > (int)rate)
            {
                rate = high_rate;
            }

            if (ind < target)
            {
                seek = (int)(frametime * rate);
                // The floor of one unit stops a short frame from truncating the step to zero and
                // freezing the counter short of its target.
                if (seek < 1) seek = 1;
                diff = target - ind;
                if (diff > seek) diff = seek;
            }
            else if (ind > target)
            {
                seek = (int)(frametime * -rate);
                if (seek > -1) seek = -1;
                diff = target - ind;
                if (diff < seek) diff = seek;
            }

            ind += diff;
        }


        /// <summary>
        /// Two seconds of weapon-name display. While this timer runs, process clears the status
        /// flags and render draws the name instead of the status text.
        /// </summary>
        public static void NewWeaponSelected()
        {
            m_new_weapon_select_timer = 2.0f;
        }

        /// <summary>
        /// Call once per frame before render. Waypoint and objective fading only runs in game; out
        /// of game the weapon-name timer is cancelled. After that, counters ease toward the
        /// inventory, flash timers count down, status flags are recomputed and the pulse colours
        /// are rebuilt.
        /// </summary>
        public static void process(float timestep, bool in_game)
        {
            if (in_game)
            {
                Objective.processAll(timestep);
                Waypoint.processAll(timestep);
            }
            else
            {
                m_new_weapon_select_timer = 0f;
            }

            Player.Inventory inv = Player.m_inventories[0];

            // Lives and health use the same rate for any gap: 10 and 50 units per second.
            seekValue(ref m_hud_lives, inv.m_lives, 10f, 10f, timestep);
            seekValue(ref m_hud_health, inv.m_health, 50.0f, 50.0f, timestep);

            // timestep based.

            int round = Game.getConfig().m_rounds_per_clip;
            if (round < 1) round = 1;

            // An ammo gap of a full clip or more closes one whole clip per frame, since rate round
            // with a frametime of 1 gives a step of exactly round. Smaller gaps roll at 150, or
            // 600 per second. Example with 30 rounds per clip: a gap of 95 drops by 30 per frame
            // to 5, then moves (int)2.5 = 2 per 1/60 s frame.
            int diff = m_hud_ammo - inv.m_ammo;
            if (diff < 0) diff = -diff;

            // if ammo difference is less than a clip load, then keep the constant rate
            if(diff >= round)
            {
                seekValue(ref m_hud_ammo, inv.m_ammo, round, round, 1f);
            }
            else
            {
                seekValue(ref m_hud_ammo, inv.m_ammo, 150f, 600f, timestep);
            }

            seekValue(ref m_hud_keys, inv.m_num_keys, 10.0f, 10.0f, timestep);
            seekValue(ref m_hud_credits, inv.getCredits(), 500.0f, 5000.0f, timestep);
            seekValue(ref m_hud_score, inv.getScore(), 1000.0f, 10000.0f, timestep);

            // Timers only count down while positive, so they stop at or just below zero.
            if (m_flash_credit_time > 0.0f) m_flash_credit_time -= timestep;
            if (m_flash_health_time > 0.0f) m_flash_health_time -= timestep;
            if (m_flash_key_time > 0.0f) m_flash_key_time -= timestep;
            if (m_flash_life_time > 0.0f) m_flash_life_time -= timestep;
            if (m_flash_ammo_time > 0.0f) m_flash_ammo_time -= timestep;

            // Sawtooth from 0 to 1 at three cycles per second, turned into a triangle wave for the
            // alert colour below.
            m_pulse_alert_timer += timestep * 3.0f;
            if (m_pulse_alert_timer > 1.0f) m_pulse_alert_timer -= 1.0f;

            m_hud_warn_colour = 0xffffffff;

            // The flags are rebuilt from scratch each call, but m_status_text only changes in
            // checkStatus at a pulse wrap. A message can therefore stay visible briefly after its
            // condition ends.
            m_status_active[0] = false;
            m_status_active[1] = false;
            m_status_active[2] = false;
            // Low health is below 40 and low ammo is below one clip. The keys warning only appears
            // after setKeysRequired, and holding any key clears the request.
            if (inv.m_health < 40) m_status_active[0] = true;
            if (inv.m_ammo < Game.getConfig().m_rounds_per_clip) m_status_active[1] = true;
            if (inv.m_num_keys <= 0) m_status_active[2] = m_keys_required;
            else m_keys_required = false;

            float alert_pulse = (float)(Math.Sin(m_pulse_time));
            m_pulse_weapon_colour = (alert_pulse + 1.0f) * 0.5f;
            m_pulse_status_opacity = (alert_pulse + 1.0f) * 0.5f;

            m_pulse_time += timestep * 2.0f;
            // Each time the phase passes three quarters of AppMain.PI2, it steps back by one
            // AppMain.PI2 and the next active status is chosen.
            if (m_pulse_time > AppMain.PI2 * 0.75f)
            {
                m_pulse_time -= AppMain.PI2;
                rotateStatus();
                checkStatus();
            }

            // Maps the sawtooth to 1..0..1. At timer 0.25 this gives 0.5, and at 0.5 it gives 0.
            float alert_pulse_tri = (m_pulse_alert_timer - 0.5f) * 2.0f;
            if (alert_pulse_tri < 0) alert_pulse_tri = -alert_pulse_tri;

            m_hud_warn_colour = (uint)(m_pulse_weapon_colour * 255.0f);
            if (m_hud_warn_colour > 255) m_hud_warn_colour = 255;

            // Packs pulse byte c into the two middle bytes with both outer bytes at 0xff: c of 0
            // gives 0xff0000ff and c of 255 gives 0xffffffff.
            m_hud_warn_colour = (m_hud_warn_colour << 8) + (m_hud_warn_colour << 16) + 0xff0000ff;

            m_hud_alert_colour = (uint)(alert_pulse_tri * 255.0f);
            if (m_hud_alert_colour > 255) m_hud_alert_colour = 255;
            // Only the low byte, which the code uses for fading elsewhere, follows the triangle
            // wave.
            m_hud_alert_colour = 0xffffff00 + m_hud_alert_colour;

            // Runs after the flags are set, so a new weapon hides every warning and checkStatus
            // yields no text at the next wrap.
            if (m_new_weapon_select_timer > 0f)
            {
                m_status_active[0] = false;
                m_status_active[1] = false;
                m_status_active[2] = false;
                m_new_weapon_select_timer -= timestep;
            }
        }

        /// <summary>
        /// dims.right and dims.bottom hold the width and height of the top HUD strip, not edge
        /// coordinates. Height is width * 205 / 2048 in integer math, so a 1920-wide clip region
        /// gives 393600 / 2048 = 192.
        /// </summary>
        static public void getHudDimensions(iRect clip_rect, iRect dims)
        {
            dims.left = clip_rect.left;
            dims.top = clip_rect.top;

            dims.right = clip_rect.right - clip_rect.left;
            dims.bottom = (dims.right * 205) / 2048;
        }

        /// <summary>
        /// Returns false for every point, as do the two checks below.
        /// </summary>
        static public bool isInWeaponIndicator(int sx, int sy)
        {
            return false;
        }

        static public bool isInTutorialIndicator(int sx, int sy)
        {
            return false;
        }

        static public bool isInMapIndicator(int sx, int sy)
        {
            return false;
        }

        /// <summary>
        /// Queues digit sprites for val from m_hud_bits_texture and returns an x position. Sizes
        /// scale by pixel_scale from a 40 by 64 cell. With the default nolead and nopad, the number
        /// is drawn left to right at its natural length with optional commas, and the return value
        /// is where the next item can start. Otherwise it fills num_digits slots right to left from
        /// a different glyph row.
        /// </summary>
        static public int drawNum(int x, int y, float pixel_scale, int num_digits, int val, bool nolead=true, bool nopad=true, bool comma=true)
        {
            // Digits advance by 36 but are 40 wide, so neighbours overlap by 4 scaled pixels.
            // Commas are drawn 15 wide but advance only 10.
            float digit_w = 40 * pixel_scale;
            float digit_x = 36 * pixel_scale;
            float digit_h = 64 * pixel_scale;
            float comma_x = 15 * pixel_scale;
            float comma_w = 10 * pixel_scale;

            int dw = (int)digit_w;
            int dh = (int)digit_h;

            if (nopad && nolead)
            {
                // do a count first.
                int count = 0;

                // Digits are collected least significant first. The do-while gives val 0 one
                // digit, and collection stops at 32 digits.
                int [] digits = new int[32];

                do
                {
                    digits[count] = (val % 10);
                    val /= 10;
                    count++;

                } while (count < 32 && val != 0);

                for (int i = 0; i < count; i++)
                {
                    // A comma goes before digit i when the digits still to draw, count - i, are a
                    // multiple of three. Example: 1234567 has count 7, so commas go before i = 1
                    // and i = 4, giving 1,234,567.
                    if (comma && i != 0 && ((i - count) % 3) == 0)
                    {
                        Sprites.AddSprite(m_hud_bits_texture, x, y, (int)comma_x, dh, 463.0f / 512.0f, 256.0f / 512.0f, 15.0f / 512.0f, 256.0f / 512.0f);
                        x += (int)comma_w;
                    }

                    // Digit d uses the 40-wide cell at u = 40 * d / 512 in the lower half of the
                    // texture. Digits are read in reverse of collection, so the most significant
                    // comes first.
                    Sprites.AddSprite(m_hud_bits_texture, x, y, dw, dh, 40.0f * digits[count - i - 1] / 512, 256.0f / 512.0f, 40.0f / 512.0f, 256.0f / 512.0f);
                    x += (int)digit_x;
                }

                return x;
            }

            // In the padded path the return value is the right edge of the leftmost slot, not the
            // end of the drawn number.
            int rval = x + dw;

            // reverse position
            x += (num_digits-1) * dw;


            // Draws from the rightmost slot leftwards. With nolead it stops once the remaining
            // value is zero, so at least one digit is drawn and unused leading slots stay empty.
            while (num_digits != 0)
            {
                int digit = (val % 10);
                val /= 10;

                Sprites.AddSprite(m_hud_bits_texture, x, y, dw, dh, 48 * digit / 512.0f, 1.0f - 128.0f / 512.0f, 32.0f / 512, 100.0f/512);

                x -= dw;
                num_digits--;

                if (nolead && val == 0)
                {
                    break;
                }
            }

            return rval;
        }

        /// <summary>
        /// Queues every HUD sprite for this frame from the values process prepared; it changes no
        /// counters, only m_keys_required. In game it adds a dim overlay in menu-like modes, the
        /// weapon panel with status or weapon-name text, the top border strip and the map dial. The
        /// counter row is drawn both in and out of game, moved down 100 pixels out of game.
        /// </summary>
        static public void render(bool in_game)
        {
            Font f = new Font(Game.m_font);

            iRect clip_rect = new iRect();
            ViewManager.getClippingRegion(clip_rect);

            int viewport_width = clip_rect.right - clip_rect.left;
            int viewport_height = clip_rect.bottom - clip_rect.top;

            Player.Inventory inv = Player.m_inventories[0];

            Sprites.SetColorF(0xffffffa0);

            iRect hud_rect = new iRect();

            Hud.getHudDimensions(clip_rect, hud_rect);

            float hud_width = hud_rect.right;
            float hud_height = hud_rect.bottom;          


            if (in_game)
            {
                // Weapon picking and tutorial screens get the interlace effect plus a full-clip
                // black sprite with no texture and alpha 0xc0, dimming the game behind the panel.
                if (SectionInGame.m_game_mode == SectionInGame.Mode.ModePickWeapon ||
                    SectionInGame.m_game_mode == SectionInGame.Mode.ModeTutorialInfo ||
                    SectionInGame.m_game_mode == SectionInGame.Mode.ModeTutorialOverlay)
                {
                    Game.drawInterlaceEffect();
                    Sprites.SetAlphaMode(true);
                    Sprites.SetColorF(0x000000c0);

                    Sprites.AddSprite(null, clip_rect.left, clip_rect.top, (clip_rect.right - clip_rect.left), (clip_rect.bottom - clip_rect.top), 0.5f, 0.5f, 0f, 0f);
                }
            }

            Sprites.SetColorF(0xffffffc0);
             
            uint cw_colour;

            // Draw current weapon icon.
            if (in_game)
            {
                if (SectionInGame.m_game_mode == SectionInGame.Mode.ModePlaying ||
                    SectionInGame.m_game_mode == SectionInGame.Mode.ModeTutorialOverlay ||
                    SectionInGame.m_game_mode == SectionInGame.Mode.ModePickWeapon)
                {


                    // Weapon indices of 13 or more fall back to 0 before indexing the weapon
                    // tables.
                    int cw_ix = (int)Player.m_players[0].m_inventory.m_curr_weapon;
                    if (cw_ix >= 13) cw_ix = 0;

                    if (SectionInGame.m_game_mode == SectionInGame.Mode.ModePickWeapon)
                    {
                        Sprites.SetColorF(0xffffffff);
                        cw_colour = 0xffffffff;
                    }
                    else
                    {
                        if (m_new_weapon_select_timer <= 0f)
                        {
                            // status text
                            if (m_status_text != null)
                            {
                                // The fade byte is added to 0xffffff00 and then ANDed with
                                // ABTextColour. The result has ABTextColour's tint with the pulse
                                // as its low byte.
                                uint o = (uint)(m_pulse_status_opacity * 255.0f);
                                if (o > 255) o = 255;
                                o = 0xffffff00 + o;

                                o = o & ABTextColour;
                                

                                Sprites.SetColorF(o);

                                f.m_halign = Font.HAlign.HAlign_Centre;
                                f.m_valign = Font.VAlign.VAlign_Bottom;

                                f.print2(viewport_width / 2, viewport_height - 512, 50, 50, m_status_text);
                            }
                        }
                        else
                        {
                            uint o = 255;

                            // The name stays at full strength until the last half second, then
                            // fades linearly: timer 0.5 gives 255 and 0.25 gives 127.
                            if (m_new_weapon_select_timer < 0.5f)
                                o = (uint)(m_new_weapon_select_timer * 510.0f);

                            f.m_halign = Font.HAlign.HAlign_Centre;
                            f.m_valign = Font.VAlign.VAlign_Bottom;

                            int pt = 50;
                            int ps = 40;

                            int sx = viewport_width / 2;
                            int sy = viewport_height - 512;

                            // The description is drawn first at the anchor, then the name one line
                            // height above it, both bottom-aligned.
                            Sprites.SetColorF(0x91f9a600 + o);
                            f.print2(sx, sy, ps, ps, Projectile.m_weapon_descs[cw_ix]);
                            sy -= f.getHeight2(ps);

                            Sprites.SetColorF(0xffffff00 + o);
                            f.print2(sx, sy, pt, pt, Projectile.m_weapon_names[cw_ix]);
                        }

                        Sprites.SetColorF(0xffffffa0);
                        cw_colour = 0xffffffa0;
                    }

                    if (SectionInGame.m_game_mode == SectionInGame.Mode.ModeTutorialOverlay)
                    {
                        Sprites.SetColorF(0xffffffff);
                    }
                    // In pick-weapon mode the panel draws at full white and the icon is left out.
                    // Otherwise both use the 0xffffffa0 tint, except in tutorial overlay mode,
                    // where only the panel is brightened.
                    Sprites.AddSprite(m_hud_weapons_panel_texture, (viewport_width-1024)/2, viewport_height - 496, 1024, 528, 0.0f, 0.484375f, 1.0f, 0.515625f);
                    Sprites.SetColorF(cw_colour);

                    if (SectionInGame.m_game_mode != SectionInGame.Mode.ModePickWeapon)
                    {
                        // Icon rectangles are stored scaled by 65536, so dividing turns them into
                        // texture fractions passed straight through as the sprite's texture
                        // rectangle.
                        float u = Projectile.m_weapon_display_uvs[cw_ix].left / 65536.0f;
                        float v = Projectile.m_weapon_display_uvs[cw_ix].top / 65536.0f;
                        float uw = Projectile.m_weapon_display_uvs[cw_ix].right / 65536.0f;
                        float vh = Projectile.m_weapon_display_uvs[cw_ix].bottom / 65536.0f;
                        Sprites.AddSprite(m_weapons_texture, (viewport_width - 680) / 2, viewport_height - 394, 680, 340, u, v, uw, vh);
                    }
                }
            }

            Sprites.SetColorF(0xffffffff);

            int hud_y_pad = 0;
            if (!in_game)
            {
                // Out of game there is no border strip, so the counters move down 100 pixels.
                hud_y_pad = 100;
            }


            if (in_game)
            {
                Sprites.AddSprite(m_hud_texture, 0, 0, (int)hud_width, (int)hud_height, 0, 51.0f / 512, 1.0f, 205.0f / 512);
            }

            if (in_game)
            {
     
                if (SectionInGame.m_game_mode == SectionInGame.Mode.ModePlaying ||
                    SectionInGame.m_game_mode == SectionInGame.Mode.ModeTutorialOverlay ||
                    SectionInGame.m_game_mode == SectionInGame.Mode.ModeTutorialInfo)
                {
                    // In these modes the dial is always drawn, with low byte 0x40 instead of 0xc0
                    // when the player has no map.
                    if (inv.m_has_map)
                    {
                        Sprites.SetColorF(0xffffffc0);
                    }
                    else
                    {
                        Sprites.SetColorF(0xffffff40);
                    }

                    int dial_size = 140;
                    int dial_box = dial_size * 2;
                    // dial_x is the dial's centre, 302 pixels from the right edge. The sprite
                    // starts dial_size to the left so its 280-pixel box is centred there.
                    int dial_x = viewport_width - 200 - 70 - 32;

                    Sprites.AddSprite(m_hud_weapons_panel_texture, dial_x - dial_size, 0, dial_box, dial_box, 0.0f, 0.0f, 200.0f / 512, 200.0f / 512);
                }
            }

            // now for the real deal.

            float health_x = 74.0f;
            // Counter positions are in a 2048-wide layout and multiplied by to_scale, with each
            // icon 52 units left of its number. Example: a 1024-wide HUD gives to_scale 0.5, so
            // the health icon lands at x 11 and its number at 37.
            float lives_x = 273.0f;
            float ammo_x = 432.0f;
            float keys_x = 747.0f;
            float credits_x = 948.0f;
            float score_x = 1350.0f;
            float tx;

            // Row top is 36 layout units, scaled the same way but in integer math.
            int hud_ty = 36 * (int)hud_width / 2048;
            float to_scale = (hud_width / 2048);

            // health
            int health = m_hud_health;
            // While player 0's dead timer runs, a displayed health of exactly 100 is shown as 0.
            if (Player.m_players[0] != null && Player.m_players[0].m_dead_timer > 0.0f && health == 100) health = 0;
            uint health_flash = m_flash_health_time > 0.0f ? m_hud_alert_colour : 0xffffffff;
            // Above 40, the icon uses the pickup flash colour while its timer runs and white
            // otherwise. At 40 or below, both icon and number pulse in the warning colour. Values
            // over 99 print as 99.
            Sprites.SetColorF(health > 40 ? health_flash : m_hud_warn_colour);
            Sprites.AddSprite(m_hud_bits_texture, (int)((health_x-52)*to_scale), hud_ty + hud_y_pad, (int)(64 * to_scale), (int)(64 * to_scale), 0.0f, 0.0f, 64.0f / 512, 256.0f / 512);
            Sprites.SetColorF(health > 40 ? 0xffffffff : m_hud_warn_colour);
            drawNum((int)(health_x*to_scale), hud_ty + hud_y_pad, to_scale, 8, health > 99 ? 99 : health);

            // lives
            uint lives_flash = m_flash_life_time > 0.0f ? m_hud_alert_colour : 0xffffffff;
            Sprites.SetColorF(lives_flash);
            Sprites.AddSprite(m_hud_bits_texture, (int)((lives_x-52)*to_scale), hud_ty + hud_y_pad, (int)(64 * to_scale), (int)(64 * to_scale), 64.0f / 512, 0.0f, 64.0f / 512, 256.0f / 512);
            Sprites.SetColorF(0xffffffff);
            drawNum((int)(lives_x * to_scale), hud_ty + hud_y_pad, to_scale, 8, m_hud_lives > 99 ? 99 : m_hud_lives);

            int round = Game.getConfig().m_rounds_per_clip;
            if (round < 1) round = 1;

            // Splits the rolled ammo into whole clips and loose rounds, borrowing one clip when
            // the split is exact, so a full clip reads as full rather than empty. Example with 30
            // per clip: 95 shows 3 and 5, 90 shows 2 and 30, and 0 shows 0 and 0.
            int clip_ammo = m_hud_ammo % round;
            int total_ammo = m_hud_ammo / round;
            if(total_ammo != 0 && clip_ammo == 0)
            {
                total_ammo -= 1;
                clip_ammo = round;
            }

            // ammo
            uint ammo_flash = m_flash_ammo_time > 0.0f ? m_hud_alert_colour : 0xffffffff;
            // The warning colour depends on the real inventory ammo, not the rolled value, and
            // applies at one clip or less.
            Sprites.SetColorF(inv.m_ammo > round ? ammo_flash : m_hud_warn_colour );
            Sprites.AddSprite(m_hud_bits_texture, (int)((ammo_x - 52) * to_scale), hud_ty+hud_y_pad, (int)(64 * to_scale), (int)(64 * to_scale), 128.0f / 512.0f, 0.0f, 64.0f / 512, 256.0f / 512);
            Sprites.SetColorF(inv.m_ammo > round ? 0xffffffff : m_hud_warn_colour);
            tx = drawNum((int)(ammo_x*to_scale), hud_ty+ hud_y_pad, to_scale, 8, total_ammo > 999 ? 999 : total_ammo);
            // The separator is the cell right after the ten digit cells, drawn at the x drawNum
            // returned. tx then skips its 40-unit width before the loose rounds.
            Sprites.AddSprite(m_hud_bits_texture, (int)tx, hud_ty+ hud_y_pad, (int)(40 * to_scale), (int)(64 * to_scale), 400.0f / 512.0f, 256.0f / 512.0f, 40.0f / 512, 256.0f / 512);


            tx += 40.0f * to_scale;

            tx = drawNum((int)tx, hud_ty + hud_y_pad, to_scale, 8, clip_ammo, true, true, true);

            // Cleared here as well as in process, so holding any key ends the keys warning.
            if (inv.m_num_keys != 0)
            {
                m_keys_required = false;
            }

            // keys
            uint keys_flash = m_flash_key_time > 0.0f ? m_hud_alert_colour : 0xffffffff;
            Sprites.SetColorF(m_keys_required ? m_hud_warn_colour : keys_flash);
            Sprites.AddSprite(m_hud_bits_texture, (int)((keys_x - 52) * (to_scale)), hud_ty+ hud_y_pad, (int)(64 * to_scale), (int)(64 * to_scale), 192.0f / 512.0f, 0.0f / 512, 64.0f / 512, 256.0f / 512);
            Sprites.SetColorF(m_keys_required ? m_hud_warn_colour : 0xffffffff);
            drawNum((int)(keys_x * to_scale), hud_ty + hud_y_pad, to_scale, 8, m_hud_keys > 999 ? 999 : m_hud_keys);


            uint credits_flash = m_flash_credit_time > 0.0f ? m_hud_alert_colour : 0xffffffff;
            Sprites.SetColorF(credits_flash);
            Sprites.AddSprite(m_hud_bits_texture, (int)((credits_x - 52) * (to_scale)), hud_ty+ hud_y_pad, (int)(64 * to_scale), (int)(64 * to_scale), 256.0f / 512.0f, 0.0f / 512, 64.0f / 512, 256.0f / 512);
            Sprites.SetColorF(0xffffffff);
            // Credits clamp at 9999999 and score at 999999. With the default drawNum options, both
            // print with commas.
            drawNum((int)(credits_x * to_scale), hud_ty + hud_y_pad, to_scale, 8, m_hud_credits > 9999999 ? 9999999 : m_hud_credits);


            if (in_game)
            {
                // The score label is right-aligned to end at score_x and the number starts there,
                // so the two meet at that point.
                f.m_halign = Font.HAlign.HAlign_Right;
                f.m_valign = Font.VAlign.VAlign_Top;

                Sprites.SetColorF(0x657755ff);

                f.print2((int)(score_x * to_scale), hud_ty + hud_y_pad, (int)(20*to_scale), (int)(20*to_scale), m_score_text);


                Sprites.SetColorF(0xffffffff);

                drawNum((int)(score_x * to_scale), hud_ty + hud_y_pad, to_scale, 8, m_hud_score > 999999 ? 999999 : m_hud_score);
                
            }
        }

        /// <summary>
        /// Screen-edge arrows pointing from player 0 toward world points. Entries live in a shared
        /// pool of MaxWaypoints. A caller keeps one alive by calling add with the same handle every
        /// frame; without that it fades out and frees its slot.
        /// </summary>
        public class Waypoint
        {
            public const int MaxWaypoints = 8;

            public bool m_valid;
            public bool m_requested;
            public bool m_offscreen;
            public int m_wx;
            public int m_wy;
            public object m_handle;
            public float m_fade;
            public float m_flash_time;


            /// <summary>
            /// Shared pool whose entries stay null until reset creates them.
            /// </summary>
            static private Waypoint[] m_waypoints = new Waypoint[MaxWaypoints];

            public Waypoint()
            {
                this.m_valid = false;
            }

            /// <summary>
            /// Starts invisible with three seconds of blinking. m_offscreen begins false until
            /// render sets it.
            /// </summary>
            public void init(int wx, int wy, object handle)
            {
                m_wx = wx;
                m_wy = wy;
                m_handle = handle;
                m_fade = 0.0f;
                m_requested = true;
                m_valid = true;
                m_offscreen = false;
                m_flash_time = 3.0f;
            }

            /// <summary>
            /// A requested waypoint fades in at one unit per second, but only while the last render
            /// found it off screen. Every other frame, including one where the target is visible,
            /// fades it out. Once m_fade reaches zero the slot is freed, so an entry still at fade
            /// 0 and not yet marked off screen is dropped at its next process call. m_requested is
            /// consumed here, so add must repeat it each frame.
            /// </summary>
            public void process(float frametime)
            {
                if (m_flash_time > 0.0f)
                {
                    m_flash_time -= frametime;
                }

                if (m_requested && m_offscreen)
                {
                    m_fade += frametime;
                    if (m_fade > 1.0f) m_fade = 1.0f; ;
                    m_requested = false;
                    return;
                }

                // fade
                m_fade -= frametime;
                if(m_fade < 0f)
                {
                    m_fade = 0f;
                }
                if (m_fade <= 0f)
                {
                    m_valid = false;
                }
            }

            public void render(iRect r)
            {
                int px = 0;
                int py = 0;

                int wx;
                int wy;

                int dx;
                int dy;
                int adx;
                int ady;

                float fade = m_fade;
                float flt;

                // Blinks three times a second while m_flash_time runs, because the fractional part
                // of m_flash_time * 3 scales the fade. Example: 2.9 s left gives 8.7, so fade is
                // multiplied by 0.7.
                if (m_flash_time > 0f)
                {

                    flt = m_flash_time * 3f;
                    int flt_time = (int)flt;

                    float flt_prog = flt - (float)flt_time;

                    fade *= flt_prog;
                }

                if (fade > 1f) fade = 1f;
                if (fade < 0.0f) fade = 0.0f;

                Sprites.SetColorF(0xffffff00 + (uint)(fade * 255f));

                Player.m_players[0].getCentre(ref px, ref py);

                wx = m_wx;
                wy = m_wy;

                // Off screen means more than 32 pixels outside r. process reads this flag on the
                // next frame.
                if (wx >= r.left - 32 && wx <= r.right + 32 && wy >= r.top - 32 && wy <= r.bottom + 32)
                {
                    m_offscreen = false;
                }
                else
                {
                    m_offscreen = true;
                }

                dx = wx - px;
                dy = wy - py;

                adx = dx;
                if (adx < 0) adx = -adx;
                ady = dy;
                if (ady < 0) ady = -ady;

                // Moves the point along the line from the player centre to the target until it
                // lies on r's border. The dominant axis is clipped first and the offsets
                // recomputed, then the other axis. Example: player (100,100), target (500,150),
                // right edge 300 gives wy = 100 + 50 * 200 / 400 = 125 and wx = 300.
                if (adx > ady)
                {
                    if (wx < r.left)
                    {
                        wy = py + ((dy * (px - r.left)) / adx);
                        wx = r.left;

                        dx = wx - px;
                        dy = wy - py;
                        adx = dx;
                        if (adx < 0) adx = -adx;
                        ady = dy;
                        if (ady < 0) ady = -ady;

                    }
                    else if (wx > r.right)
                    {
                        wy = py + ((dy * (r.right - px)) / adx);
                        wx = r.right;

                        dx = wx - px;
                        dy = wy - py;
                        adx = dx;
                        if (adx < 0) adx = -adx;
                        ady = dy;
                        if (ady < 0) ady = -ady;

                    }

                    // Guards the division; a purely horizontal offset needs no top or bottom clip.
                    if (ady != 0)
                    {
                        if (wy < r.top)
                        {
                            wx = px + ((dx * (py - r.top)) / ady);
                            wy = r.top;
                        }
                        else if (wy > r.bottom)
                        {
                            wx = px + ((dx * (r.bottom - py)) / ady);
                            wy = r.bottom;
                        }
                    }
                }
                else
                {
                    // ady can only be zero here when the target is exactly at the player centre,
                    // and then nothing is clipped.
                    if (ady != 0)
                    {
                        if (wy < r.top)
                        {
                            wx = px + ((dx * (py - r.top)) / ady);
                            wy = r.top;

                            dx = wx - px;
                            dy = wy - py;
                            adx = dx;
                            if (adx < 0) adx = -adx;
                            ady = dy;
                            if (ady < 0) ady = -ady;

                        }
                        else if (wy > r.bottom)
                        {
                            wx = px + ((dx * (r.bottom - py)) / ady);
                            wy = r.bottom;

                            dx = wx - px;
                            dy = wy - py;
                            adx = dx;
                            if (adx < 0) adx = -adx;
                            ady = dy;
                            if (ady < 0) ady = -ady;


                        }
                        if (adx != 0)
                        {
                            if (wx < r.left)
                            {
                                wy = py + ((dy * (px - r.left)) / adx);
                                wx = r.left;

                            }
                            else if (wx > r.right)
                            {
                                wy = py + ((dy * (r.right - px)) / adx);
                                wx = r.right;
                            }
                        }
                    }
                }

                // early test
                if (wx < r.left - 16 || wx > r.right + 16) return;
                // Points still more than 16 pixels outside r after clipping, such as when the
                // player centre itself lies outside, are not drawn.
                if (wy < r.top - 16 || wy > r.bottom + 16) return;

                float vx = (float)dx;
                float vy = (float)dy;
                float vm = (float)Math.Sqrt(vx * vx + vy * vy);
                vx /= vm;
                vy /= vm;

                // Atan2(vx, -vy) is zero when the offset points toward negative y and grows toward
                // positive x. It is then converted to 4096 units per AppMain.PI2 and shifted back
                // by 1024.
                float ar = (float)Math.Atan2(vx, -vy);

                int rt = (int)(4096.0f * ar / AppMain.PI2) - 1024;

                Sprites.SetRot(rt);
                // The 16-pixel arrow is centred on the clipped point. Rotation is reset right
                // after, so later sprites are unaffected.
                Sprites.AddSprite(Game.m_icons_txtr, wx - 8, wy - 8, 16, 16, 1.0f / 4, 1f / 4, 1.0f / 4, 1f / 4);
                Sprites.SetRot(0);
            }

            /// <summary>
            /// A handle already in use only renews its request and keeps its original coordinates.
            /// Otherwise the highest-index free slot is initialised; with all eight busy, the
            /// request is dropped. Handles are compared by reference.
            /// </summary>
            static public void add(int wx, int wy, object handle)
            {
                int ix = -1;
                for (int i = 0; i < MaxWaypoints; i++)
                {
                    if (m_waypoints[i].m_valid && m_waypoints[i].m_handle == handle)
                    {
                        m_waypoints[i].m_requested = true;
                        return;
                    }
                    if (!m_waypoints[i].m_valid)
                    {
                        ix = i;
                    }
                }
                if (ix >= 0)
                {
                    m_waypoints[ix].init(wx, wy, handle);
                }
            }

            /// <summary>
            /// Creates missing entries on the first call, then marks every entry invalid. add,
            /// processAll and renderAll all rely on this having run.
            /// </summary>
            static public void reset()
            {
                for (int i = 0; i < MaxWaypoints; i++)
                {
                    if (m_waypoints[i] == null)
                    {
                        m_waypoints[i] = new Waypoint();
                    }
                    m_waypoints[i].m_valid = false;
                }
            }

            static public void processAll(float frametime)
            {
                for (int i = 0; i < MaxWaypoints; i++)
                {
                    if (m_waypoints[i].m_valid)
                    {
                        m_waypoints[i].process(frametime);
                    }
                }
            }

            /// <summary>
            /// Waypoints are clipped to the clip region shrunk by 16 pixels on the left, right and
            /// bottom and by 40 at the top.
            /// </summary>
            static public void renderAll(iRect r)
            {
                iRect wpr = new iRect();

                wpr.top = r.top + 32 + 8;
                wpr.bottom = r.bottom - 16;
                wpr.left = r.left + 16;
                wpr.right = r.right - 16;

                for (int i = 0; i < MaxWaypoints; i++)
                {
                    if (m_waypoints[i].m_valid)
                    {
                        m_waypoints[i].render(wpr);
                    }
                }
            }

        }

        /// <summary>
        /// Text labels at world points, shown while player 0 is more than 96 units away. The pool
        /// and the add, reset and processAll rules match Waypoint.
        /// </summary>
        public class Objective
        {
            public const int MaxObjectives = 8;

            public bool m_valid;
            public bool m_requested;
            public int m_wx;
            public int m_wy;
            public object m_handle;
            public float m_fade;
            public string m_title;
            public string m_subtitle;

            static private Objective[] m_objectives = new Objective[MaxObjectives];

            public Objective()
            {
                this.m_valid = false;
            }

            public void init(int wx, int wy, object handle, string title, string subtitle)
            {
                m_wx = wx;
                m_wy = wy;
                m_handle = handle;
                m_title = title;
                m_subtitle = subtitle;
                m_fade = 0.0f;
                m_requested = true;
                m_valid = true;
            }

            /// <summary>
            /// The squared distance is compared with 32*32*9 = 9216, which is 96 units. A request
            /// while farther fades the label in. Within that range, or without a fresh request, it
            /// fades out, and the slot frees at zero.
            /// </summary>
            public void process(float frametime)
            {
                int px = 0;
                int py = 0;

                Player.m_players[0].getCentre(ref px, ref py);

                int dx = m_wx - px;
                int dy = m_wy - py;

                int dist = dx * dx + dy * dy;

                if (m_requested && dist > 32*32*9)
                {
                    m_fade += frametime;
                    if (m_fade > 1.0f) m_fade = 1.0f; ;
                    m_requested = false;
                    return;
                }

                // fade
                m_fade -= frametime;
                if (m_fade < 0f)
                {
                    m_fade = 0f;
                }
                if (m_fade <= 0f)
                {
                    m_valid = false;
                }
            }

            /// <summary>
            /// Labels more than 32 pixels outside r are skipped. The title is bottom-aligned and
            /// the subtitle top-aligned at the same point, so they stack above and below m_wy at
            /// sizes 6 and 5.
            /// </summary>
            public void render(iRect r, Font fnt)
            {
                if (m_wx < r.left - 32 || m_wx > r.right + 32) return;
                if (m_wy < r.top - 32 || m_wy > r.bottom + 32) return;

                int p = 5 * 256 / 256;

                if (m_title != null)
                {
                    p = 6 * 256 / 256;
                    fnt.m_valign = Font.VAlign.VAlign_Bottom;

                    Sprites.SetColorF(0xffffff00 + (uint)(m_fade * 255f));

                    fnt.print2(m_wx, m_wy, p, p, m_title);
                }

                if (m_subtitle != null)
                {
                    p = 5 * 256 / 256;
                    fnt.m_valign = Font.VAlign.VAlign_Top;

                    // The subtitle keeps a fixed tint in the upper bytes with the fade in the low
                    // byte, as the title does with white.
                    Sprites.SetColorF(0xa7f79400 + (uint)(m_fade * 255f));

                    fnt.print2(m_wx, m_wy, p, p, m_subtitle);

                }

            }

            /// <summary>
            /// Same slot rules as Waypoint.add. Title and subtitle are only taken when a new slot
            /// is filled.
            /// </summary>
            static public void add(int wx, int wy, object handle, string title, string subtitle)
            {
                int ix = -1;
                for (int i = 0; i < MaxObjectives; i++)
                {
                    if (m_objectives[i].m_valid && m_objectives[i].m_handle == handle)
                    {
                        m_objectives[i].m_requested = true;
                        return;
                    }
                    if (!m_objectives[i].m_valid)
                    {
                        ix = i;
                    }
                }
                if (ix >= 0)
                {
                    m_objectives[ix].init(wx, wy, handle, title, subtitle);
                }
            }

            static public void reset()
            {
                for (int i = 0; i < MaxObjectives; i++)
                {
                    if (m_objectives[i] == null)
                    {
                        m_objectives[i] = new Objective();
                    }
                    m_objectives[i].m_valid = false;
                }
            }

            static public void processAll(float frametime)
            {
                for (int i = 0; i < MaxObjectives; i++)
                {
                    if (m_objectives[i].m_valid)
                    {
                        m_objectives[i].process(frametime);
                    }
                }
            }

            /// <summary>
            /// One Font is shared by all labels. Centring is set once here, and render sets the
            /// vertical alignment before each print.
            /// </summary>
            static public void renderAll(iRect r)
            {
                Font fnt = new Font(Game.m_font);

                fnt.m_halign = Font.HAlign.HAlign_Centre;

                for (int i = 0; i < MaxObjectives; i++)
                {
                    if (m_objectives[i].m_valid)
                    {
                        m_objectives[i].render(r, fnt);
                    }
                }

            }

        }

    }

}
