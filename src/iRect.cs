/*
 * Integer rectangle with inclusive edges, used for clip regions in pixels. One constructor
 * converts pixel values into 16.16 fixed-point fractions of a texture size.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace AlienBreed {
	// Fixed-Point Rectangle class, don't use floats coz of OpenGlues jankieness
	public class iRect {
		public int left;
		public int right;
		public int top;
		public int bottom;
		
		// FIXED POINT LIBRARY IS 16BITS
		public iRect() {
		}
		
		public iRect(int l,int t,int r,int b) {
			left=l;
			right=r;
			top=t;
			bottom=b;
		}
		
		/// <summary>
		/// Here right and bottom hold width and height, not edges: 32 pixels of a 128-pixel texture
		/// becomes 16384, a quarter in 16.16.
		/// </summary>
		public iRect(int uv_left,int uv_top,int uv_width,int uv_height,int txtr_width,int txtr_height) {
			left=(uv_left<<16)/txtr_width;
			top=(uv_top<<16)/txtr_height;
			right=(uv_width<<16)/txtr_width;
			bottom=(uv_height<<16)/txtr_height;
		}		
		
		public iRect(int _left,int _top,int _right,int _bottom,int scale) {
			left=_left*scale;
			top=_top*scale;
			right=_right*scale;
			bottom=_bottom*scale;
		}
		
		public bool isInside(int x,int y) {
			if (x>=left && x<=right && y>=top && y<=bottom) {
				return true;
			}
			return false;
		}		
	
	}
	
}
