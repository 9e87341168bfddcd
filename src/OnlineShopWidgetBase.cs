
/*
 * Covers the whole widget with the shop's busy overlay as a child, and on the first processed
 * frame while visible starts the online product fetch unless the products were already retrieved.
 */
namespace AlienBreed
{
	public class OnlineShopWidgetBase : WidgetBase
	{
		public bool	m_first_time_after_construct;

		public OnlineShopWidgetBase( int x, int y, int w, int h ) : base( x, y, w, h )
		{
			ShopUI.m_busy_dialog		= new ShopBusyWidget( 0,0, w, h );
			addChildLast( ShopUI.m_busy_dialog );
			m_first_time_after_construct = true;
		}

		public override void process( float frametime )
		{
			if( m_visible && m_first_time_after_construct )
			{
				m_first_time_after_construct = false;

				if( !ShopUI.m_got_products )
				{
					ShopBusyWidget dlg = (ShopBusyWidget)ShopUI.m_busy_dialog;
					dlg.beginGetProducts();
				}
			}
		}		
	}
}
