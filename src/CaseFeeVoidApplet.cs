/*
 * Voids an awaiting fee payment on a code enforcement case. InitView loads the case by key and
 * opens the void grid, and InitialLoad fills gFeeVoidGrid with the application's awaiting fee
 * payments. OnFeeVoidPayment validates the page, reads the selected payment key from the grid, and
 * asks the case to void a FeePayment with that key, then clears CompList and closes on success.
 * The case is the only component this applet keeps.
 */
using System;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Security;
using Welririx.CDR;
using Welririx.Products;
using Welririx.CDR.Business;
using Welririx.CDR.AccountsReceivable;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Summary description for CaseFeeVoidApplet.
	/// </summary>
	public class CaseFeeVoidApplet : ChildVisualApplet
	{
		#region Variable
		private const string m_Case = "Case";
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public CaseFeeVoidApplet()
		{

		}
		#endregion

		#region Override Methods
		/// <summary>
		/// RetrieveStateSettings
		/// </summary>
		/// <returns></returns>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
			return result;
		}
		/// <summary>
		/// SaveStateSettings
		/// </summary>
		/// <param name="final"></param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}
		/// <summary>
		/// CleanUpStateSettings
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}
		/// <summary>
		/// SetDefaultValues
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			try 
			{
				result = base.SetDefaultValues();

				if (CompList != null)
				{
					CompList.Clear();
				}
				
				// CompList is cleared and given a new case component each time the defaults are
				// set.
				CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.Case", this.Context.CurrentUser), m_Case);
			}
			catch(Exception exc) 
			{
				OpenErrorBox(exc);
			}
			return result;
		}
		/// <summary>
		/// GetMainBusObjPageCollection
		/// </summary>
		/// <param name="BusObjColl"></param>
		/// <returns></returns>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();

			// base on the page, add items to the collection
			BusObjColl.Add(new BusObjPageItem("CaseFeeVoidGrid.aspx", "Welririx.CDR.CodeEnforcement.Case", m_Case));
			
			return Result.Success;
		}
		/// <summary>
		/// InitialLoad
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();

			if (result.IsSuccess)
			{
				// Payments load on every initial load, since the only page this applet registers
				// and opens is the grid.
				result = LoadFeePayments();
			}

			return result;
		}
		/// <summary>
		/// InitView
		/// </summary>
		/// <param name="objKey"></param>
		/// <returns></returns>
		public override Result InitView(object objKey)
		{
			Result result = Result.Success;
			try 
			{
				// objKey must be a boxed int; a failed cast or load exception goes to the error
				// box, and the initial success result is returned.
				int caseKey = (int)objKey;
				ICase caseRef = (ICase)CompList.GetByID(m_Case);
				caseRef.CaseKey = caseKey;
				result = caseRef.LoadByKey();

				if (result.IsSuccess)
				{
					result = OpenWindow(PagePath + "/CaseFeeVoidGrid.aspx", 800, 636);
				}
			}
			catch(Exception exc) 
			{
				OpenErrorBox(exc);
			}
			return result;

		}
		#endregion

		#region OnClick Methods
		/// <summary>
		/// OnFeeVoidClose
		/// </summary>
		/// <returns></returns>
		public Result OnFeeVoidClose()
		{
			CompList.Clear();
			return CloseView(true);
		}
		/// <summary>
		/// OnFeeVoidPayment
		/// </summary>
		/// <returns></returns>
		public Result OnFeeVoidPayment()
		{
			Result result = Result.Success;
			int nPaymentKey = 0;
			if (ValidatePageControls())
			{
				result = GetSelectedFeePayment(out nPaymentKey);
				// The void runs only when a row was selected and the key is above 1; a selection
				// with no FeePayment.PaymentKey cell leaves the key at 0, so nothing happens.
				if (result.Code != Result.NoDataFound.Code && nPaymentKey > 1)
				{
					ICase caseRef = (ICase)CompList.GetByID(m_Case);
					Welririx.CDR.IFeePayment pmt = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
				
					if (caseRef != null && pmt != null)
					{
						pmt.PaymentKey = nPaymentKey;
						if (pmt.PaymentKey > 1)
						{
							result = caseRef.VoidPayment(pmt);
							if (result.IsSuccess)
							{
								// The close result is dropped, and the void result is what the
								// method returns.
								OnFeeVoidClose();
							}
						}
					}
				}
			}
			return result;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// nPaymentKey is 0 when no matching cell is found, 1 when no row is selected, and the
		/// parsed cell value otherwise; int.Parse throws on a non-numeric cell.
		/// </summary>
		private Result GetSelectedFeePayment(out int nPaymentKey)
		{
			nPaymentKey = 0;

			Result result = Result.Success;
			string gridName = "gFeeVoidGrid";
			if (gridName != null)
			{
				GridState gridState = GetControlValue(gridName) as GridState;
				if (gridState != null)
				{
					if (gridState.SelectedRows.Count > 0)
					{
						// Every selected row and cell is scanned without stopping, so with several
						// rows the key from the last matching cell is used.
						foreach (GridState.GridRow row in gridState.SelectedRows)
						{
							foreach (GridState.GridCell cell in row.Cells)
							{
								if (cell.Column.ID != null && 
									cell.Column.Bind.CompareTo("FeePayment.PaymentKey") == 0)
								{
									nPaymentKey = int.Parse(cell.Value.ToString());
								}
							}
						}
					}
					else
					{
						OpenMessageBox("There is no selected payment");
						nPaymentKey = 1;
						result = Result.NoDataFound;
					}
				}
			}
			return result;
		}

		private Result LoadFeePaymentData(DataSetPager dsFeePaymentData)
		{
			Result result = Result.Success;
			string gridName = "gFeeVoidGrid";
			if (gridName != null)
			{
				GridState gridState = (GridState)GetControlValue(gridName);
				// Only the first table is shown, with the posted GridState preferred and the Grid
				// control on the page used as the fallback.
				if (dsFeePaymentData.Tables.Count > 0)
				{
					DataTablePager table = dsFeePaymentData.Tables[0];
					if(gridState != null)
					{
						gridState.AddData(table);
					}
					else if (gridState == null)
					{
						Grid grid = (Grid)FindControl(gridName);

						if (grid != null) //control type not State version of grid
						{
							grid.AddData(table);
						}
					}
				}
			}
			return result;
		}

		private Result LoadFeePayments()
		{
			Result result = Result.Success;

			DataSetPager dsAwaitingFeePayments = null;
			ICase caseRef = (ICase)CompList.GetByID(m_Case);

			// Awaiting payments are fetched for the COD and Shared product families together, and
			// only when the application key is above 1; otherwise success is returned and the grid
			// stays empty.
			if (caseRef != null && caseRef.Application.ApplicationKey > 1)
			{
				result = caseRef.Application.GetAwaitingFeePayments(out dsAwaitingFeePayments, 
					CDRProductFamily.COD | CDRProductFamily.Shared);

				if (result.IsSuccess)
				{
					result = LoadFeePaymentData(dsAwaitingFeePayments);
				}
			}
			return result;
		}
		#endregion
	}
}
