using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;

namespace AlienBreed
{
	/// <summary>
	/// Deck selection for one story. Shows a scrolling deck list, and the info panel for the deck
	/// tapped in it.
	/// </summary>
	public class SectionNewLevelSelect : Game.UISection
	{
		// Constrcutor
		public SectionNewLevelSelect():base("level_select"){}

		// Entering
		public override void enter(int entercode){
			m_next_section = null;
			m_current_display = null;

			Player.Inventory inventory = Player.m_inventories[0];
			// A negative life count resets the inventory before a deck is picked.
			if (inventory.m_lives<0) inventory.reset();

			ViewManager.initialiseVirtualScreen(-1,3072);
			ViewManager.setTopLeft(0,0,false);
			Game.setFade(0);
			Game.setFadeTime(0.25f);

			m_story_ix = entercode;
			// getDeckID() is 1-based and m_deck_ix is 0-based. Every level lookup adds 1 back.
			m_deck_ix = Game.getDeckID()-1;
			GameInfo.GAME_DESC gd = GameInfo.getGameInfo(m_story_ix);

			iRect clip = new iRect();
			ViewManager.getClippingRegion(clip);

			m_root_widget = new ScreenRootWidget(0,0,clip.right,clip.bottom);
			BorderWidget border = new BorderWidget(0,0,m_root_widget.m_w,m_root_widget.m_h,onBack);
			m_root_widget.addChildLast(border);

			m_list_root_widget = new LevelListRootWidget(0,0,clip.right,clip.bottom,gd.m_title);

			VScrollWidget scroll = new VScrollWidget(260,596,clip.right-260,clip.bottom-596,476);
			m_list_root_widget.addChildLast(scroll);

			VScrollTrackWidget track = new VScrollTrackWidget(Game.m_icons_txtr,clip.left+80,596,128,2004,new iRect(462,274,40,8,512,512),new iRect(458,314,48,16,512,512),scroll,true);
			m_list_root_widget.addChildLast(track);

			// Lists levels until getLevelInfo returns null, so the deck count comes only from
			// GameInfo.
			for (int i=0;;i++){
				GameInfo.LEVEL_DESC ld = GameInfo.getLevelInfo(entercode,i+1);
				if (ld == null) break;

				bool is_locked = (!SaveMgr.isDeckUnlocked(m_story_ix,i+1));
				bool is_continue = SaveMgr.isDeckValid(m_story_ix,i+1);
				DeckItemWidget item = new DeckItemWidget(0,0,scroll.m_w,ld.m_title,i,is_locked,is_continue,false); 
				scroll.addListItem(item);
			}
			scroll.setScrollPos(0);

			m_info_root_widget = new SectionNewLevelSelect.LevelInfoWidget(0,0,clip.right,clip.bottom);
			setCurrentDisplay(m_list_root_widget);
		}

		// Leaving
		public override void leave(){
			m_list_root_widget.remove();
			m_info_root_widget.remove();

			m_info_root_widget = null;
			m_list_root_widget = null;
			m_root_widget = null;
			base.leave();
		}

		// Processs
		public override void process(float frametime){
			WidgetBase.process(frametime,m_root_widget,null);

			if (m_next_section != null) {
				if (m_next_section == Game.m_section_in_game || m_next_section == Game.m_section_loading_screen){
					// Fades the music along with the screen so both reach silence together.
					if (CSound.ismusicplaying() != -1) CSound.setmusicvolume(1-Game.getFade());

					// Enter code is built from the deck chosen by onStart/onContinue and the
					// continue flag.
					if (Game.getFade() == 1){
						SectionInGame.m_game_mode = SectionInGame.Mode.ModePlaying;
						int enter_code = SectionInGame.encodeEnterCode(m_story_ix,m_deck_ix,m_continue);
						Game.setNextSection(m_next_section,enter_code);

						CSound.stopmusic();
					}
				}else{
					// Other exits, like back, switch with code 0 once fully faded.
					if (Game.getFade()==1) Game.setNextSection(m_next_section,0);
				}
			} else {
				Game.playUIMusic(frametime);
			}
		}

		// Rendering
		public override void render(){
			Sprites.SetColorF(0xffffffff);
			ViewManager.setTopLeft(0,0,false);
			ViewManager.beginRender();

			iRect screen_clip = new iRect();
			ViewManager.getClippingRegion(screen_clip);

			WidgetBase.render(m_root_widget,null);
		}

		// Event handler for starting level
		private static bool onStart(WidgetBase btn)
		{
			// Ignores further taps once a transition has started.
			if (m_next_section==null){
				Game.play(SFX.SFX_SELECT);
				m_next_section = Game.m_section_loading_screen;
				m_continue = false;
				Game.setFade(1.0f);
				// m_user_data carries the 0-based deck index set by LevelInfoWidget.setDeck.
				m_deck_ix = (int) btn.m_user_data;
			}
			return true;
		}

		// Event handler for continue
		private static bool onContinue(WidgetBase btn)
		{
			if (m_next_section==null){
				Game.play(SFX.SFX_SELECT);
				m_next_section = Game.m_section_loading_screen;
				m_continue = true;
				Game.setFade(1.0f);
				m_deck_ix = (int) btn.m_user_data;
			}
			return true;
		}

		// Changes the current widget display
		private static void setCurrentDisplay(WidgetBase w){
			// Only one of the list or info panel is attached at a time. It is inserted ahead of
			// the border widget added in enter().
			if (m_current_display != null) m_current_display.remove();
			m_root_widget.addChildFirst(w);
			m_current_display = w;
		}

		private static bool onBack(WidgetBase btn){
			if (m_next_section == null){
				// From the list, back leaves the screen; from the info panel it returns to the
				// list.
				if (m_current_display == m_list_root_widget){
					Game.play(SFX.SFX_BACK);
					m_next_section = Game.m_section_level_select;
					Game.setFade(1.0f);
				}else{
					Game.play(SFX.SFX_BACK);
					setCurrentDisplay(m_list_root_widget);
				}
			}
			return true;
		}

		// Data...
		private const uint ABTextColour = 0x91f9a6ff;
		private static bool m_is_buying;
		private static int m_story_ix,m_deck_ix;
		private static bool m_continue;						// True if game being continued
		private static bool m_exit_to_game;
		private static Game.UISection m_next_section;

		// widgets
		private static SectionNewLevelSelect.LevelInfoWidget m_info_root_widget;
		private static ScreenRootWidget m_root_widget;
		private static SectionNewLevelSelect.LevelListRootWidget m_list_root_widget;
		private static WidgetBase m_current_display;

		// Root widget for level select screen
		public class LevelListRootWidget : WidgetBase
		{
			// Constructor
			public LevelListRootWidget(int x,int y,int w,int h,string title)
			{
				m_x = x;
				m_y = y;
				m_w = w;
				m_h = h;
				m_title = title;
			}

			// Rendering
			public override void render(iRect clip)
			{
				// Title at top of screen
				Sprites.SetColorF(ABTextColour);
				Sprites.SetAlphaMode(true);
				Font center_font = new Font(Game.m_font);
				center_font.m_halign = Font.HAlign.HAlign_Left;
				center_font.m_valign = Font.VAlign.VAlign_Top;

				int xx = m_screen_rect.left + 88;
				int yy = m_screen_rect.top + 320;
				int ss = 80;

				center_font.print2(xx,yy,ss,ss,m_title);
			}

			// data
			public Texture2D m_bitmap_bg;
			private string m_title;
		}

		// The level info widget that appears top rt of screen
		public class LevelInfoWidget : WidgetBase
		{
			// Constructor
			public LevelInfoWidget(int x,int y,int w,int h)
			{
				m_x = x;
				m_y = y;
				m_w = w;
				m_h = h;
				m_gd = null;
				m_bitmap = Game.m_icons_txtr;

				// Buttons start 758/2048 of the width across; for w=2048 that is x=758.
				int bw = 758*w/2048;
				int bw2 = (w-bw)*2048/w;
				if (bw2 < 2048) bw2 = 2048;
				// Start and restart share position and handler; setDeck makes only one of them
				// visible.
				m_start = new ButtonWidget(Game.m_button_edges_txtr,bw,2012,w-bw,320,new iRect(0,0,bw2,160,2048,512),null,onStart);
				m_restart = new ButtonWidget(Game.m_button_edges_txtr,bw,2012,w-bw,320,new iRect(0,0,bw2,160,2048,512),null,onStart);
				m_continue = new ButtonWidget(Game.m_button_edges_txtr,bw,2384,w-bw,320,new iRect(0,0,bw2,160,2048,512),null,onContinue);
				m_start.m_double_draw_on_press = true;
				m_restart.m_double_draw_on_press = true;
				m_continue.m_double_draw_on_press = true;
				addChildLast(m_start);
				addChildLast(m_restart);
				addChildLast(m_continue);

				m_str_best_score = TranslationMgr.get("ls_best_score");
				m_str_save_game_info = TranslationMgr.get("ls_save_game_info");
				m_str_elapsed_time = TranslationMgr.get("ls_elapsed_time");
				m_str_kills = TranslationMgr.get("ls_kills");
				m_str_current_score = TranslationMgr.get("ls_current_score");
				m_str_start = TranslationMgr.get("ls_start");
				m_str_restart = TranslationMgr.get("ls_restart");
				m_str_continue = TranslationMgr.get("ls_continue");
			}

			// Set the current deck being displayed
			public void setDeck(int story_ix,int deck_ix)
			{
				m_story_ix = story_ix;
				m_deck_ix = deck_ix;
				m_gd = GameInfo.getGameInfo(story_ix);
				m_ld = GameInfo.getLevelInfo(story_ix,deck_ix+1);
				m_play_time = 0;
				m_start.m_user_data = (uint)deck_ix;
				m_restart.m_user_data = (uint)deck_ix;
				m_continue.m_user_data = (uint)deck_ix;

				// A valid save shows restart and continue, except in retro mode, which offers
				// start only.
				if (SaveMgr.isDeckValid(m_story_ix,deck_ix+1) && !SaveMgr.isRetroMode()){
					m_play_time = (int)SaveMgr.getDeckPlayTime(m_story_ix,deck_ix+1);
					m_start.m_visible = false;
					m_restart.m_visible = true;
					m_continue.m_visible = true;
				} else {
					m_start.m_visible = true;
					m_restart.m_visible = false;
					m_continue.m_visible = false;
				}

				string raw = AppMain.StringFix(TranslationMgr.get("ls_level_d"));
				m_str_level_d = string.Format(raw,(m_deck_ix+1));

				bool valid = false;
				int elapsed = 60*60+11*60+48;	// default: 1h 11m 48s
				valid = SaveMgr.isDeckValid(m_story_ix,m_deck_ix+1);
				if (valid) elapsed = (int)SaveMgr.getDeckPlayTime(m_story_ix,m_deck_ix+1);
				raw = AppMain.StringFix(TranslationMgr.get("ls_h_m_s"));
				// Arguments are hours, minutes, seconds: 4308 s gives 1, 11, 48.
				m_str_h_m_s = string.Format(raw,(elapsed/3600),(elapsed/60)%60,(elapsed%60));
			}

			// Rendering
			public override void render(iRect clip)
			{
				Sprites.SetColorF(0xffffffff);
				Sprites.SetAlphaMode(true);
				Font center_font = new Font(Game.m_font);
				center_font.m_halign = Font.HAlign.HAlign_Left;
				center_font.m_valign = Font.VAlign.VAlign_Top;

				int xx0 = m_screen_rect.left + 256;
				int yy0 = m_screen_rect.top + 720;
				int xx = 576;
				int yy = yy0 + 0;
				int xxc = m_screen_rect.right - 200;
				int ss = 80;
				int sh = 60;
				bool valid = SaveMgr.isDeckValid(m_story_ix,m_deck_ix+1);

				Sprites.AddSprite(m_bitmap,0,600,m_w,32,
					0.9765625f,0.0f,0.0078125f,0.03125f);
				Sprites.AddSprite(m_bitmap,0,916,m_w,32,
					0.9765625f,0.0f,0.0078125f,0.03125f);

				int xp = xx;
				Sprites.AddSprite(Game.m_all_icons_txtr,xp-288,640,256,256,0.375f,0.0f,0.125f,0.125f);
				if (m_gd != null){
					center_font.m_halign = Font.HAlign.HAlign_Left;
					center_font.m_valign = Font.VAlign.VAlign_Top;
					Sprites.SetColorF(0xa8f993ff);
					xx = m_screen_rect.left + 88;
					yy = m_screen_rect.top + 320;
					center_font.print2(xx,yy,ss,ss,m_gd.m_title);
				}
				center_font.m_halign = Font.HAlign.HAlign_Left;
				center_font.m_valign = Font.VAlign.VAlign_Top;

				Sprites.SetColorF(0xffffffff);
				center_font.print2(xp,670+0*76,sh,sh,m_str_level_d);

				if (m_ld!=null) {
					center_font.m_halign = Font.HAlign.HAlign_Right;
					Sprites.SetColorF(0xa8f993ff);
					center_font.print2(xxc,670+0*76,sh,sh,m_ld.m_title);
				}

				xx = 944;
				center_font.m_halign = Font.HAlign.HAlign_Left;
				Sprites.SetColorF(0xffffffff);
				// Labels advance one line each. The value column below restarts at 944 and skips
				// the "save game info" header row.
				center_font.print2(xp+104,xx,sh,sh,m_str_best_score); xx += center_font.getHeight2(sh);
				Sprites.SetColorF(ABTextColour);
				center_font.print2(xp,xx,sh,sh,m_str_save_game_info); xx += center_font.getHeight2(sh);
				Sprites.SetColorF(0xffffffff);
				center_font.print2(xp+104,xx,sh,sh,m_str_elapsed_time); xx += center_font.getHeight2(sh);
				center_font.print2(xp+104,xx,sh,sh,m_str_kills); xx += center_font.getHeight2(sh);
				center_font.print2(xp+104,xx,sh,sh,m_str_current_score); xx += center_font.getHeight2(sh);

				int hi = SaveMgr.getDeckHighScore(m_story_ix,m_deck_ix+1);
				int et = -1;
				int kills = -1;
				int cs = -1;
				if (valid){
					et = (int)SaveMgr.getDeckPlayTime(m_story_ix,m_deck_ix+1);
					cs = SaveMgr.getDeckScore(m_story_ix,m_deck_ix+1);
					kills = SaveMgr.getDeckKills(m_story_ix,m_deck_ix+1);
				}

				Sprites.SetColorF(ABTextColour);
				center_font.m_halign = Font.HAlign.HAlign_Right;
				xx = 944;
				// Negative values mean no data and show "-"; zero play time also shows "-".
				if (hi>=0) center_font.print2(xxc,xx,sh,sh,String.Format ("{0:N0}",hi)); else center_font.print2(xxc,xx,sh,sh,"-");
				xx += center_font.getHeight2(sh);

				xx += center_font.getHeight2(sh);
				if (et>0) center_font.print2(xxc,xx,sh,sh,m_str_h_m_s); else center_font.print2(xxc,xx,sh,sh,"-");
				xx += center_font.getHeight2(sh);

				if (kills>=0) center_font.print2(xxc,xx,sh,sh,String.Format ("{0:N0}",kills)); else center_font.print2(xxc,xx,sh,sh,"-");
				xx += center_font.getHeight2(sh);

				if (cs>=0) center_font.print2(xxc,xx,sh,sh,String.Format ("{0:N0}",cs)); else center_font.print2(xxc,xx,sh,sh,"-");
				xx += center_font.getHeight2(sh);

				center_font.m_halign = Font.HAlign.HAlign_Left;
				center_font.m_valign = Font.VAlign.VAlign_Centre;
				Sprites.SetColorF(0xa8f993ff);

				// Same x as bw in the constructor. 2172 and 2544 are the button tops plus half
				// their 320 height, centring the labels.
				int t = 758*m_w/2048;
				if (m_start.m_visible) center_font.print2(t+300,2172,sh,sh,m_str_start);
				if (m_restart.m_visible) center_font.print2(t+300,2172,sh,sh,m_str_restart);
				if (m_continue.m_visible) center_font.print2(t+300,2544,sh,sh,m_str_continue);
			}

			public Texture2D m_bitmap;
			public GameInfo.GAME_DESC m_gd;
			public GameInfo.LEVEL_DESC m_ld;
			public int m_play_time;

			private ButtonWidget m_start;
			private ButtonWidget m_restart;
			private ButtonWidget m_continue;
			private int m_story_ix,m_deck_ix;

			private static string m_str_level_d;
			private static string m_str_best_score;
			private static string m_str_save_game_info;
			private static string m_str_elapsed_time;
			private static string m_str_kills;
			private static string m_str_current_score;
			private static string m_str_h_m_s;
			private static string m_str_start;
			private static string m_str_restart;
			private static string m_str_continue;
		}

		// Deck item widget
		public class DeckItemWidget : ButtonWidget
		{
			const int DragThreshold = 32;
			const int ItemHeight = 320;
			const int LeftMargin = 316;
			const int RightMargin = 100;
			const int TextSize = 65;

			public DeckItemWidget(int x,int y,int w,string title,int deck_ix,bool is_locked,bool is_continue,bool is_info):base(Game.m_button_edges_txtr,x,y,w,ItemHeight,null,null,null)
			{
				m_lock_txtr = Game.m_icons_txtr;
				m_action_filter = (uint)(Action.Action_OnTouch | Action.Action_OnDrag);
				m_double_draw_on_press = true;
				m_title = title;
				m_deck_ix = deck_ix;
				m_is_locked = is_locked;
				m_dragged = false;
				m_pressed = false;
				m_right_margin = m_w - RightMargin;
				m_uv = new iRect(0,0,m_w/2,m_h/2,2048,512);

				string base_txt = AppMain.StringFix(TranslationMgr.get("ls_level_d"));
				m_deck_num = string.Format(base_txt,(deck_ix+1));
			}

			// Object size
			public override int getHeight(){
				// 96 units of spacing are added below each item.
				return m_h + 3*DragThreshold;
			}

			// Up/down checks
			public override bool onDown(int touch_x,int touch_y){
				m_pressed = true;
				m_dragged = false;
				// Forwarded so the parent scroll list can start a drag from this item.
				return m_parent.onDown(touch_x,touch_y);
			}

			public override bool onUp(){
				m_parent.onUp();
				m_pressed = false;
				// Only a tap that stayed within 32 units vertically opens the deck; locked decks
				// just play the back sound.
				if (!m_dragged){
					if (!m_is_locked) {
						m_info_root_widget.setDeck(m_story_ix,m_deck_ix);
						setCurrentDisplay(m_info_root_widget);
						Game.play(SFX.SFX_SELECT);
					}else{
						Game.play(SFX.SFX_BACK);
					}
				}
				return true;
			}

			// Handle being dragging
			public override bool onDrag(int touch_x,int touch_y,int drag_x,int drag_y){
				int ty = drag_y - touch_y;
				if (ty<0) ty = -ty;
				if (ty>DragThreshold) m_dragged = true;
				return m_parent.onDrag(touch_x,touch_y,drag_x,drag_y);
			}

			// Rendering
			public override void render(iRect clip)
			{
				// Draw button
				base.render(clip);

				// Draw Foreground
				Sprites.SetColorF(0xffffffff);
				Sprites.SetAlphaMode(true);

				// Icon sits in the left margin: 316-256-32 = 28 units from the item's left edge.
				int ix = m_screen_rect.left + LeftMargin - 256 - DragThreshold;
				int iy = m_screen_rect.top + (m_h-256)/2;
				float u = 0.375f;
				float v = 0.0f;
				if (m_is_locked){
					u = 0.5f;
					v = 0.875f;
				}

				Sprites.AddSprite(Game.m_all_icons_txtr,ix,iy,256,256,u,v,0.125f,0.125f);

				Font center_font = new Font(Game.m_font);
				center_font.m_halign = Font.HAlign.HAlign_Left;

				iy = (m_screen_rect.top+m_screen_rect.bottom)>>1;
				ix = m_screen_rect.left + LeftMargin;
				center_font.m_valign = Font.VAlign.VAlign_Centre;
				center_font.print2(ix,iy,TextSize,TextSize,m_deck_num);

				Sprites.SetColorF(ABTextColour);

				ix = m_screen_rect.right - RightMargin;
				center_font.m_halign = Font.HAlign.HAlign_Right;
				center_font.print2(ix,iy,TextSize,TextSize,m_title);
			}

			// Data...
			Texture2D m_lock_txtr;
			string m_title;
			bool m_is_locked;
			int m_right_margin;
			int m_deck_ix;
			bool m_dragged;
			string m_deck_num;
		}
	}
}
