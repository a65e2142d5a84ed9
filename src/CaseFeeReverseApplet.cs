/*
 * Drives a multi-page wizard that reverses a paid fee payment on a code enforcement case. InitView
 * loads the case by key and opens a payment grid, choosing the billing pages when the user holds
 * the CDR Billing license. Next saves the selected payment key in state and moves to the detail
 * page, and Reverse validates and calls the case's reverse routine, then closes. A stack of page
 * names kept in state records the current page, so Previous can step back and InitialLoad can tell
 * which page is showing. The pages share components kept in CompList under the Case,
 * FeeTransaction and Payment IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
using Welririx.Billing;
using Welririx.Process;
using Welririx.Core.Utils;
using Welririx.Core.Exceptions;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Summary description for CaseFeeReverseApplet.
	/// </summary>
	public class CaseFeeReverseApplet : ChildVisualApplet
	{
		#region Variable
		/// <summary>
		/// IDs for the case, fee transaction and payment components in CompList, and names of the
		/// state values that hold the page stack and the chosen payment key.
		/// </summary>
		private const string m_Case				= "Case";
		private const string m_FeeTransaction	= "FeeTransaction";
		private const string m_PageNav			= "PageNav";
		private const string m_PaymentKey		= "PaymentKey";
		private const string m_Payment = "Payment";
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public CaseFeeReverseApplet()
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
			ClearStateValue(m_PageNav);
			ClearStateValue(m_PaymentKey);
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
				// A new empty page stack is stored before the base defaults run, and InitView
				// pushes the first page onto it.
				Stack stPageNav = new Stack();

				if (stPageNav != null)
				{
					SaveStateValue(m_PageNav, stPageNav);
				}

				result = base.SetDefaultValues();

				if (CompList != null)
				{
					CompList.Clear();
				}
				
				// The case component is added after the clear, while the fee transaction and
				// payment are created only when no component with their ID is present and are
				// skipped if the factory returns null.
				CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.Case", this.Context.CurrentUser), m_Case);
				
				if (CompList.GetByID(m_FeeTransaction) == null)
				{
					IFeeTransaction tran = (IFeeTransaction)ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, CurrentUser);
					if (tran != null)
					{
						CompList.Add(tran, m_FeeTransaction);
					}
				}
				
				if (CompList.GetByID(m_Payment) == null)
				{
					IPayment payment = ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser) as IPayment;
					if (payment != null)
					{
						CompList.Add(payment, m_Payment);
					}
				}

			}
			catch(Exception exc) 
			{
				// The exception is shown in an error box and the current result is returned, so an
				// exception thrown after the base defaults still returns their result.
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
			BusObjColl.Add(new BusObjPageItem("CaseFeeReverseGrid.aspx", "Welririx.CDR.CodeEnforcement.Case", m_Case));
			BusObjColl.Add(new BusObjPageItem("CaseFeeReverseDetail.aspx", "Welririx.CDR.CodeEnforcement.Case", m_FeeTransaction));
			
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
				string sCurrentPage = GetCurrentPage();
				// GetCurrentPage peeks at the stack, which throws if it is empty; with the billing
				// license the top is CaseFeeReverseGridBilling.aspx, so this exact match fails and
				// no payments are loaded here.
				if (sCurrentPage.CompareTo("CaseFeeReverseGrid.aspx") == 0)
				{
					result = LoadFeePayments();
				}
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
				// objKey must be a boxed int case key; any other type throws here and is reported
				// through the error box.
				int caseKey = (int)objKey;
				ICase caseRef = (ICase)CompList.GetByID(m_Case);
				caseRef.CaseKey = caseKey;
				result = caseRef.LoadByKey();

				if (result.IsSuccess)
				{
					// The license picks the grid variant, and the page name pushed onto the stack
					// matches the window opened, so later Next and Previous steps follow the same
					// variant.
					if(CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						result = OpenWindow(PagePath + "/CaseFeeReverseGridBilling.aspx", 800, 636);
						AddCurrentPage("CaseFeeReverseGridBilling.aspx");
					}
					else
					{
						result = OpenWindow(PagePath + "/CaseFeeReverseGrid.aspx", 800, 636);
						AddCurrentPage("CaseFeeReverseGrid.aspx");
					}
				}
			}
			catch(Exception exc) 
			{
				OpenErrorBox(exc);
			}
			return result;

		}
		#endregion

		#region Private Method
		private void AddCurrentPage(string sCurrentPageUrl)
		{
			Stack stPageNav = (Stack)GetStateValue(m_PageNav);
			if (stPageNav != null)
			{
				stPageNav.Push(sCurrentPageUrl);
			}
		}

		/// <summary>
		/// Pops the current page and the one under it, and returns that one. Pop throws on an
		/// empty stack, so this needs at least two entries.
		/// </summary>
		private string GetPreviousPage()
		{
			string sPreviousPage = "";
			Stack stPageNav = (Stack)GetStateValue(m_PageNav);
			if (stPageNav != null)
			{
				stPageNav.Pop();
				sPreviousPage = (string)stPageNav.Pop();
			}
			return sPreviousPage;
		}

		private string GetCurrentPage()
		{
			string sCurrPage = "";
			Stack stPageNav = (Stack)GetStateValue(m_PageNav);
			if (stPageNav != null)
			{
				sCurrPage = (string)stPageNav.Peek();
			}
			return sCurrPage;
		}
		#endregion

		#region OnClick Methods
		/// <summary>
		/// OnFeeReverseClose
		/// </summary>
		/// <returns></returns>
		public Result OnFeeReverseClose()
		{
			CompList.Clear();
			return CloseView(true);
		}
		/// <summary>
		/// OnFeeReversePrevious
		/// </summary>
		public void OnFeeReversePrevious()
		{
			string sPreviousPage = "";
			string sPreviousPageUrl = "";
			sPreviousPage = GetPreviousPage();
			if (sPreviousPage.Length > 0)
			{
				// After SetViewPage the previous page is pushed again, because GetPreviousPage
				// popped both it and the current page. For example, stack [Detail, Grid] becomes
				// [] and then [Grid].
				sPreviousPageUrl = PagePath + "/" + sPreviousPage;
				SetViewPage(sPreviousPageUrl);
				AddCurrentPage(sPreviousPage);
			}
		}
		/// <summary>
		/// OnFeeReverseGridNext
		/// </summary>
		/// <returns></returns>
		public Result OnFeeReverseGridNext()
		{
			Result result = Result.Success;
			result = GetSelectedFeePayment();
			// Only the NoDataFound code from an empty selection keeps the grid showing; any other
			// result moves to the detail page for the license and pushes its name onto the stack.
			if (result.Code != Result.NoDataFound.Code)
			{
				if(CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					SetViewPage(PagePath + "/CaseFeeReverseDetailBilling.aspx");
					AddCurrentPage("CaseFeeReverseDetailBilling.aspx");
				}
				else
				{
					SetViewPage(PagePath + "/CaseFeeReverseDetail.aspx");
					AddCurrentPage("CaseFeeReverseDetail.aspx");
				}
			}
			return result;
		}
		/// <summary>
		/// OnFeePaymentReverse
		/// </summary>
		/// <returns></returns>
		public Result OnFeePaymentReverse()
		{
			Result result = Result.Success;
			bool bValid = ValidatePageControls();
			if (bValid)
			{
				ICase caseRef = (ICase)CompList.GetByID(m_Case);

				if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					// Without the license, a new FeePayment is keyed from the key that
					// GetSelectedFeePayment saved; a key of 1 or less, such as the 1 saved for no
					// selection, skips the reversal and leaves the result as success.
					IFeeTransaction trans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
					IFeePayment pmt = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
				
					if (caseRef != null && trans != null && pmt != null)
					{
						pmt.PaymentKey = (int)GetStateValue(m_PaymentKey);
						if (pmt.PaymentKey > 1)
						{
							result = caseRef.ReversePayment(pmt, trans);
						}
					}
				}
				else
				{
					// With the license, the Payment component already loaded by key in
					// GetSelectedFeePayment is passed in, and its result is added to the running
					// result.
					IPayment payment = (IPayment)CompList.GetByID(m_Payment);
					// Reverse the fee payment
					result += caseRef.ReversePaymentBilling(payment);
				}
			}
			// The view closes only when the page is valid and the reverse succeeds, so invalid
			// input or a failed result leaves the detail page open.
			if (bValid && result.IsSuccess)
			{
				result += OnFeeReverseClose();
			}
			return result;
		}
		#endregion

		#region Private Methods
		private Result GetSelectedFeePayment()
		{
			Result result = Result.Success;
			string gridName = "gFeeReverseGrid";
			if (gridName != null)
			{
				// The key of the selected row is saved in state for OnFeePaymentReverse, and in
				// billing mode it also loads the shared Payment component.
				GridState gridState = GetControlValue(gridName) as GridState;
				if (gridState != null)
				{
					if (gridState.SelectedRows.Count > 0)
					{
						int nPaymentKey = (int)gridState.SelectedKey;

						SaveStateValue(m_PaymentKey, nPaymentKey);

						if(CurrentUser.HasPurchasedServerLicense("CDR Billing"))
						{
							IPayment payment = (IPayment)CompList.GetByID(m_Payment);

							if(payment != null)
							{
								payment.PaymentKey = nPaymentKey;
								result += payment.LoadByKey();
							}
						}
					}
					else
					{
						OpenMessageBox("There is no selected payment");
						// Storing 1 marks no selection, since the reverse step acts only on keys
						// greater than 1.
						SaveStateValue(m_PaymentKey, 1);
						result = Result.NoDataFound;
					}
				}
			}
			return result;
		}

		private Result LoadFeePaymentData(DataSetPager dsFeePaymentData)
		{
			Result result = Result.Success;
			string gridName = "gFeeReverseGrid";
			if (gridName != null)
			{
				GridState gridState = (GridState)GetControlValue(gridName);
				// Only the first table of the dataset is shown; with no tables the grid is left
				// unchanged and success is returned.
				if (dsFeePaymentData.Tables.Count > 0)
				{
					DataTablePager table = dsFeePaymentData.Tables[0];
					// The posted GridState is filled when present; otherwise the Grid control
					// found on the page is filled directly.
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

			DataSetPager dsPaidFeePayments = null;
			ICase caseRef = (ICase)CompList.GetByID(m_Case);

			// Paid payments are fetched for the COD and Shared product families together, and only
			// when the application key is above 1; otherwise success is returned with nothing
			// loaded.
			if (caseRef != null && caseRef.Application.ApplicationKey > 1)
			{
				result = caseRef.Application.GetPaidFeePayments(out dsPaidFeePayments, 
					CDRProductFamily.COD | CDRProductFamily.Shared);

				if (result.IsSuccess)
				{
					result = LoadFeePaymentData(dsPaidFeePayments);
				}
			}
			return result;
		}
		#endregion
	}
}
