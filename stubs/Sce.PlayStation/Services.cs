// Stand-in of the PlayStation Mobile runtime (Sce.PlayStation.Core.Services): the store's in-app purchase dialog.
// It answers product and ticket queries from a small table of its own (the game's credit packs, consumable, each with
// a price) and answers every purchase as not paid: the dialog finishes with the canceled result. Only a test's own
// call (AnswerPaid = true) makes it answer paid.
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Services
{
	public enum InAppPurchaseTicketType { Normal, Consumable }

	public class InAppPurchaseProduct
	{
		public string Label;
		public string Price;
		public InAppPurchaseTicketType TicketType;
		public bool IsTicketValid;
		public int ConsumableTicketCount;

		public InAppPurchaseProduct( string label, string price )
		{
			Label = label;
			Price = price;
			TicketType = InAppPurchaseTicketType.Consumable;
		}
	}

	public class InAppPurchaseProductList : List<InAppPurchaseProduct>
	{
		public int IndexOf( string label )
		{
			return FindIndex( p => p.Label == label );
		}
	}

	public class InAppPurchaseDialog : IDisposable
	{
		public static bool AnswerPaid = false;

		public CommonDialogState State { get; private set; }
		public CommonDialogResult Result { get; private set; }
		public bool IsProductInfoComplete { get; private set; }
		public bool IsTicketInfoComplete { get; private set; }
		public InAppPurchaseProductList ProductList { get; private set; }

		public InAppPurchaseDialog()
		{
			State = CommonDialogState.None;
			ProductList = new InAppPurchaseProductList();
			ProductList.Add( new InAppPurchaseProduct( "I0020K", "$0.99" ) );
			ProductList.Add( new InAppPurchaseProduct( "I0050K", "$1.99" ) );
			ProductList.Add( new InAppPurchaseProduct( "I0100K", "$3.99" ) );
			ProductList.Add( new InAppPurchaseProduct( "I0250K", "$7.99" ) );
			ProductList.Add( new InAppPurchaseProduct( "I1000K", "$24.99" ) );
		}

		void finish( CommonDialogResult result )
		{
			State = CommonDialogState.Finished;
			Result = result;
		}

		public void GetProductInfo()
		{
			IsProductInfoComplete = true;
			finish( CommonDialogResult.OK );
		}

		public void GetTicketInfo()
		{
			IsTicketInfoComplete = true;
			finish( CommonDialogResult.OK );
		}

		public void Purchase( string label )
		{
			InAppPurchaseProduct product = ProductList[ProductList.IndexOf( label )];
			if ( AnswerPaid )
			{
				product.IsTicketValid = true;
				product.ConsumableTicketCount++;
				finish( CommonDialogResult.OK );
			}
			else
				finish( CommonDialogResult.Canceled );
		}

		public void Consume( string label )
		{
			InAppPurchaseProduct product = ProductList[ProductList.IndexOf( label )];
			product.ConsumableTicketCount--;
			product.IsTicketValid = product.ConsumableTicketCount > 0;
			finish( CommonDialogResult.OK );
		}

		public void Dispose() { }
	}
}
