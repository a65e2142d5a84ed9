/*
 * Drives a multi-page flow for adjusting, waiving and hiding one fee of a code enforcement case.
 * The first page is a grid of the case's unpaid fees that the user may adjust. The second is a
 * detail page, with a billing variant when the "CDR Billing" server license is held. The case, the
 * edited fee, an untouched copy of that fee and the unpaid-fee collection live in CompList under
 * string IDs, and a Stack of page names kept in state records which page is showing. InitView
 * loads the data, opens the page and pushes its name, and InitialLoad then peeks that name to
 * either fill the grid or set up the detail controls. On save, the total, adjustment line item and
 * waive flags are put on the edited fee before ModifyFee gets the old copy and the reason.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Welririx.CDR;
using Welririx.CDR.CodeEnforcement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Billing;
using Welririx.Configuration;

namespace Welririx.CDR.CodeEnforcement
{
	public class CaseAdjustFeeApplet : ChildVisualApplet
	{
        #region Resultcodes
        /// <summary>
        /// Error codes passed to Result when this applet reports its own failures. ComponentIsNull
        /// is also used when the bill type fails to load or its key is 1 or less, and
        /// FAILEDOperation is used when building the line item key list throws.
        /// </summary>
        public struct ResultCodesApplet
        {
            public static long ComponentIsNull = 0;
            public static long NOTFOUNDControl = 1;

            public static long FAILEDOperation = 2;
        }
        #endregion

		/// <summary>
		/// Each of these IDs names a component slot in CompList. m_Case and m_Fee also serve as the
		/// "Case" and "Fee" segments of the permission paths checked in LoadUnPaidFees and
		/// EnableEditableFields, so changing their text changes which rights are checked.
		/// </summary>
		private const string m_Case = "Case";

		private const string m_UnpaidFees = "UnpaidFees";
		private const string m_Fee = "Fee";
		/// <summary>
		/// Slot for the copy of the fee taken right after it is loaded. OnSave hands it to
		/// ModifyFee next to the edited fee and compares Value and Quantity against it to decide
		/// whether to recompute the total.
		/// </summary>
		private const string m_OldFee = "OldFee";
		/// <summary>
		/// State key under which the Stack of visited page names is stored.
		/// </summary>
		private const string m_PageNav = "PageNav";		

		#region Constructor
		public CaseAdjustFeeApplet()
			: base()
		{
		}
		#endregion

        #region Public Properties

        /// <summary>
        /// SourceBudgetId
        /// Returns the source budget number key value from the source budget number drop down box
        /// </summary>
        private string SourceBudgetId
        {
            // Asks the child delegate bound to the source budget key for the ID of its edit box,
            // so EnableEditableFields enables the right control; with no such delegate the default
            // ID is returned.
            get
            {
                string sFundId = "uccSourceBudgetNo";
                VisualDelegate oFundDelegate = ChildDelegates.Cast<VisualDelegate>().FirstOrDefault(x => x.Bind == "Fee.SourceBudgetNumber.BudgetNumberKey");
                if (oFundDelegate != null)
                {
                    sFundId = GetDelegateProperty(oFundDelegate, "BudgetNumberEditBoxId") as string;
                }
                return sFundId;
            }
        }
        /// <summary>
        /// BudgetId
        /// Returns the budget number key value from the budget number drop down box
        /// </summary>
        private string BudgetId
        {
            // Same lookup as SourceBudgetId, but for the delegate bound to the destination budget
            // number key.
            get
            {
                string sFundId = "uccDestBudgetNo";
                VisualDelegate oFundDelegate = ChildDelegates.Cast<VisualDelegate>().FirstOrDefault(x => x.Bind == "Fee.BudgetNumber.BudgetNumberKey");
                if (oFundDelegate != null)
                {
                    sFundId = GetDelegateProperty(oFundDelegate, "BudgetNumberEditBoxId") as string;
                }
                return sFundId;
            }
        }

        #endregion


        #region State Management

        protected override Result RetrieveStateSettings()
		{
			Result res = base.RetrieveStateSettings();

			return res;
		}
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}

		/// <summary>
		/// After the stack is cleared, AddCurrentPage does nothing and GetCurrentPage returns ""
		/// until SetDefaultValues stores a new one.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			this.ClearStateValue(m_PageNav);
			

		}
		#endregion


		/// <summary>
		/// Prepares a new page stack and empty components: CompList is cleared, then the case, the
		/// editable fee, the old-fee copy and the unpaid-fee collection are created. InitView,
		/// GetSelectedFee and LoadUnPaidFees later load data into these same instances.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
			try
			{
				//Page Navigation Rule
				//it works like this, when we reach each page, this page will be added to the stack, we can use pop operation to 
				//go back to the previous page

				Stack pageNav = new Stack();
				if (pageNav != null)
				{
					// The stack must be in state before InitView calls AddCurrentPage; otherwise
					// no page name is recorded and InitialLoad matches neither page.
					SaveStateValue(m_PageNav, pageNav);
				}


				res = base.SetDefaultValues();

				/*Start to create all the empty components that will be used*/
				if (CompList != null)
				{
					CompList.Clear();
				}

				// The case component is added after the clear on every call, so each reset gives
				// InitView a freshly created case to load.
				CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.Case", Context.CurrentUser), m_Case);



				if (CompList.GetByID(m_Fee) == null)
				{
					IFee feeComp = (IFee)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.Fee", null, this.CurrentUser);
					if (feeComp != null)
					{
						CompList.Add(feeComp, m_Fee);
					}
				}

				// A second, separate Fee instance, so CopyFrom can fill it from the loaded fee
				// while the first instance is edited.
				if (CompList.GetByID(m_OldFee) == null)
				{
					IFee feeCompOld = (IFee)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.Fee", null, this.CurrentUser);
					if (feeCompOld != null)
					{
						CompList.Add(feeCompOld, m_OldFee);
					}
				}
               

                // The m_UnpaidFees entry is the collection that LoadUnPaidFees fills with the
                // fees the user may adjust.
                if (CompList.GetByID(m_UnpaidFees) == null)
                {
                    IFeeCollection feesComp = (IFeeCollection)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.FeeCollection", null, this.CurrentUser);
                    if (feesComp != null)
                    {
                        CompList.Add(feesComp, m_UnpaidFees);
                    }
                }

			}
			catch (Exception ex)
			{
				// Exceptions become an error box instead of propagating; res keeps the value it
				// had when the exception was raised, so this method can still return Success after
				// a failure.
				OpenErrorBox(ex);
			}

			return res;
		}

	

		/// <summary>
		/// Only the grid page is listed, paired with the case component type and the m_Case slot.
		/// </summary>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
            BusObjColl.Add(new BusObjPageItem("CaseAdjustFeeGrid.aspx","Welririx.CDR.CodeEnforcement.Case",m_Case));	
		 
			return Result.Success;
		}

        /// <summary>
        /// Runs after the base load and branches on the page name at the top of the navigation
        /// stack. The grid page gets the unpaid fees loaded, and either detail page gets its
        /// controls enabled and the waive box set from the fee. Any other name, including the ""
        /// returned when no stack is stored, does nothing more.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            res += base.InitialLoad();
            if (res.IsSuccess)
            {
                string currentPage = GetCurrentPage();
                if (currentPage.CompareTo("CaseAdjustFeeGrid.aspx") == 0)
                {
                    // Validate data and load data

                    res = this.LoadUnPaidFees();
                }
                // Loaded in the OnAdjustFeeGridNext() of this applet
                else if (currentPage.CompareTo("CaseAdjustFeeDetailBilling.aspx") == 0 ||
                    currentPage.CompareTo("CaseAdjustFeeDetail.aspx") == 0)
                {

                    // Enable/Disable some editable fields
                    res = EnableEditableFields();
                    if (res.IsSuccess)
                    {
                        IFee fee = CompList.GetById<IFee>(m_Fee);
                        if (fee != null)
                        {
                            DropDownBox ddbWaiveFee = this.FindControl<DropDownBox>(GetDecoratedName(@"ddbWaive"));
                            if (ddbWaiveFee != null)
                            {
                                // A fee that is waived or in Fail status shows "WaiveHide" when
                                // hidden in the application, otherwise "Waive"; every other fee
                                // shows "None". OnWaivedDropDownSelectionChanged maps "Waive" to
                                // IsWaived = true, so saving a Fail-status fee without touching
                                // the box marks it waived.
                                string sWaived = "None";
                                if (fee.IsWaived || fee.FeeStatus == FeeStatus.Fail)
                                {
                                    if (fee.IsHiddenInApplication)
                                    {
                                        sWaived = "WaiveHide";
                                    }
                                    else
                                    {
                                        sWaived = "Waive";
                                    }
                                }
                                // The selection is sent as a page command rather than written to
                                // the control directly, and its result is added to res.
                                res += Page.AddCommand(new CmdSetDropDownBoxSelectedValue(GetDecoratedName("ddbWaive"), sWaived));
                            }

                        }
                    }
                }
            }
            return res;
        }


		#region Drive Trigger
		/// <summary>
		/// Entry point taking a case key: it loads the case into the m_Case slot and opens the grid
		/// window at 800 by 636. The cast throws InvalidCastException unless objKey is a boxed int,
		/// and the catch turns that into an error box.
		/// </summary>
		public override Result InitView(object objKey)
		{
			Result res = Result.Success;
			try
			{
				int caseKey = (int)objKey;
				ICase ic = (ICase)CompList.GetByID(m_Case);
				ic.CaseKey = caseKey;
				res = ic.LoadByKey();

				if (res.IsSuccess)
				{
					res = OpenWindow(PagePath + "/" + "CaseAdjustFeeGrid.aspx", 800, 636);
					// The grid page is pushed after OpenWindow whatever OpenWindow returned, so
					// InitialLoad finds the grid page name on top.
					AddCurrentPage("CaseAdjustFeeGrid.aspx");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return res;
		}

        /// <summary>
        /// Direct entry to one fee, skipping the grid. applicationKey is assigned to CaseKey to
        /// load the case, then feeKey loads the fee. The old copy is taken before any edit, so
        /// ModifyFee later compares against the stored values.
        /// </summary>
        public Result InitView(int feeKey, int applicationKey)
        {
            Result res = Result.Success;
            try
            {
                ICase ic = (ICase)CompList.GetByID(m_Case);
                ic.CaseKey = applicationKey;
                res = ic.LoadByKey();

                if (res.IsSuccess)
                {
                    IFee fee = (IFee)CompList.GetByID(m_Fee);
                    fee.ApplicationFeeKey = feeKey;
                    res = fee.LoadByKey();                    

                    if (res.IsSuccess)
                    {
                        // keep the old fees to use for AdjustFee
                        IFee feeOld = (IFee)CompList.GetByID(m_OldFee);
                        if (feeOld != null)
                        {
                            feeOld.CopyFrom(fee);
                        }                        
                        // The "CDR Billing" server license selects the billing detail page.
                        // OnAdjustFeeGridNext makes the same choice, and OnSave and
                        // EnableEditableFields use the same license to decide whether the
                        // adjustment type is handled.
                        string detailPage = this.CurrentUser.HasPurchasedServerLicense(@"CDR Billing") ? @"CaseAdjustFeeDetailBilling.aspx" : @"CaseAdjustFeeDetail.aspx";
                        res = OpenWindow(PagePath + "/" + detailPage, 800, 650);

                        AddCurrentPage(detailPage);
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }

        #endregion

		/// <summary>
		/// If SetDefaultValues has not stored the stack, the name is dropped and GetCurrentPage
		/// keeps returning "" or the previous name.
		/// </summary>
		private void AddCurrentPage(string sCurrentPageUrl)
		{
			Stack pageNav = (Stack)this.GetStateValue(m_PageNav);
			if (null != pageNav)
			{
				pageNav.Push(sCurrentPageUrl);
			}
		}

		/// <summary>
		/// use this function when user hit previous... button
		/// </summary>
		/// <returns></returns>
		private string GetPreviousPage()
		{
			// Pops the current page and returns the one below it. With the grid pushed and then a
			// detail page, this pops the detail page and returns "CaseAdjustFeeGrid.aspx". Pop or
			// Peek throws InvalidOperationException when fewer pages were pushed.
			string prevPage = "";
			Stack pageNav = (Stack)this.GetStateValue(m_PageNav);
			if (pageNav != null)
			{
				pageNav.Pop();
				prevPage = (string)pageNav.Peek();
			}
			return prevPage;
		}

		//this function will get the page of current page
		private string GetCurrentPage()
		{
			// Returns the top of the stack without removing it, or "" when no stack is stored.
			// Stack.Peek throws InvalidOperationException on an empty stack, so a page must have
			// been pushed first.
			string currPage = "";
			Stack pageNav = (Stack)this.GetStateValue(m_PageNav);
			if (pageNav != null)
			{
				currPage = (string)pageNav.Peek();
			}
			return currPage;
		}

		#region Event Handling
		/// <summary>
		/// This is a function called by the Next.. button on the CaseAdjustFeeGrid page
		/// </summary>
		/// <returns></returns>
		public Result OnAdjustFeeGridNext()
		{
			// Loads the selected grid row into the fee and its old copy, then moves to a detail
			// page. Only a NoDataFound result stops the move, so other load failures still
			// navigate.
			Result res = Result.Success;

			res = GetSelectedFee();
			if (res.Code != Result.NoDataFound.Code)
			{
				IFee fee = (IFee)CompList.GetByID(m_Fee);

				if (!CurrentUser.HasPurchasedServerLicense(@"CDR Billing"))
				{
					// Unlike InitView, this switches the page inside the existing window and
					// pushes the detail page above the grid, which stays on the stack beneath it.
					SetViewPage(PagePath + "/" + "CaseAdjustFeeDetail.aspx");
					AddCurrentPage("CaseAdjustFeeDetail.aspx");
				}
				else
				{
					SetViewPage(PagePath + "/" + "CaseAdjustFeeDetailBilling.aspx");
					AddCurrentPage("CaseAdjustFeeDetailBilling.aspx");
				}
			}


			return res;
		}
		/// <summary>
		/// When Fee Quantity changes
		/// </summary>
		/// <returns></returns>
		public Result OnQtyChange()
		{
			// Quantity and value edits both recompute the stored total, and both handlers always
			// return Success.
			Result res = Result.Success;

			CalculateTotalAmount();

			return res;
		}
		public Result OnValueChange()
		{
			Result res = Result.Success;

			CalculateTotalAmount();
			return res;
		}

		/// <summary>
		/// Opens the billing account viewer for the fee's application account; only an account
		/// greater than NullDefaultInteger counts as present.
		/// </summary>
		public Result OnManageAccount()
        {
            Result res = Result.Success;
            IFee fee = (IFee)CompList.GetByID(m_Fee);
            if (fee != null)
            {
                if (fee.Application.Account > Welririx.Core.ServerApplication.NullDefaultInteger)
                {
                    // Open Billing Account Info Viewer applet.
                    res = CallChildApplet(@"Welririx.Billing.AccountInformationViewerApplet", null, new object[] { fee.Application.Account });
                }
                else
                {
                    this.OpenMessageBox(@"No Account Available", CmdShowMessageBox.MessageBoxType.NoOptions);
                }
            }
            return res;
        }

        /// <summary>
        /// Same pattern for the bill the fee is on, keyed by BillKey.
        /// </summary>
        public Result OnOpenBillInfoViewer()
        {
            Result res = Result.Success;
            IFee fee = (IFee)CompList.GetByID(m_Fee);
            if (fee != null)
            {
                if (fee.BillingBill.BillKey > Welririx.Core.ServerApplication.NullDefaultInteger)
                {
                    // Open Bill Info Viewer applet.
                    res = CallChildApplet(@"Welririx.Billing.BillInfoViewerApplet", null, new object[] { fee.BillingBill.BillKey });
                }
                else
                {
                    this.OpenMessageBox(@"The fee is not billed.", CmdShowMessageBox.MessageBoxType.NoOptions);
                }
            }
            return res;
        }

        /// <summary>
        /// Same pattern for the bill run of that bill, keyed by BillRunKey.
        /// </summary>
        public Result OnOpenBillRunInfoViewer()
        {
            Result res = Result.Success;
            IFee fee = (IFee)CompList.GetByID(m_Fee);
            if (fee != null)
            {
                if (fee.BillingBill.BillRun.BillRunKey > Welririx.Core.ServerApplication.NullDefaultInteger)
                {
                    // Open Bill Run Info Viewer applet.
                    res = CallChildApplet(@"Welririx.Billing.BillRunInfoviewerApplet", null, new object[] { fee.BillingBill.BillRun.BillRunKey });
                }
                else
                {
                    this.OpenMessageBox(@"No Bill Run # is available for this fee.", CmdShowMessageBox.MessageBoxType.NoOptions);
                }
            }
            return res;
        }

        /// <summary>
        /// Child applets and page controls must validate first. Then the total, the adjustment line
        /// item (billing license only) and the waive flags are put on the edited fee before
        /// ModifyFee. A successful result with warning severity also stops the save.
        /// </summary>
        public Result OnSave()
        {
            Result res = Result.Success;

            res = ValidateChildApplets();
            if (res.IsSuccess && res.Severity != ResultSeverity.Warning )
            {
                    // When page validation fails, nothing is saved and the method returns the
                    // child validation result.
                    if (this.ValidatePageControls())
                    {
                        IFee currFee = (IFee)CompList.GetByID(m_Fee);
                        IFee oldFee = (IFee)CompList.GetByID(m_OldFee);

                        // Recomputes TotalAmount from the posted value and quantity before saving
                        // when either changed, in case the change events did not fire.
                        if (currFee == null || oldFee == null
                            || currFee.Value != oldFee.Value || currFee.Quantity != oldFee.Quantity)
                        {
                            // For example, Value 25.00 with Quantity 2, against an old copy with
                            // Quantity 1, triggers this and sets TotalAmount to 50.00 before the
                            // save.
                            res = OnValueChange();
                        }

                        if (res.IsSuccess && this.CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                        {
                            // Re-running the lookup makes AdjLineItemSetupKey match the code in
                            // the box at save time. An unmatched code only queues a validation
                            // message, and the save continues if those commands succeed.
                            res = OnAdjustmentTypeChange();
                        }
                       
                        if (res.IsSuccess)
                        {
                            // The waive handler always returns Success; += keeps what res already
                            // holds.
                            res += OnWaivedDropDownSelectionChanged();
                        }

                        if (oldFee != null && currFee != null && res.IsSuccess)
                        {
                            // A reason that is not posted (the box is disabled while Adjust is
                            // unticked) counts as blank, so the other edits are still saved.
                            string reason = Converter.CastToString(GetControlValue("ebAdjustmentReason"));
                            // ModifyFee runs only for a non-null reason; either way, a successful
                            // result closes the view with CloseView(true).
                            if (reason != null)
                            {
                                res = currFee.ModifyFee(oldFee, reason);       // AdjustFee 
                            }
                            if (res.IsSuccess)
                            {
                                CloseView(true);
                            }

                        }

                    }

            }
            return res;
        }

		/// <summary>
		/// Opens the line item search for the fee's bill type, offering only setups on that bill
		/// type whose TypeIndicator matches the adjustment kind. Penalty and interest fees use
		/// ReceivablePenaltyOrInterest, and all others use Miscellaneous. The chosen row comes back
		/// through OnAdjustmentTypePopupClose.
		/// </summary>
		public Result OnAdjustmentTypePopupSelect()
		{
			Result res = Result.Success;

			IFee fee = (IFee)CompList.GetByID(m_Fee);
			int billTypeKey = fee.Application.BillTypeKey;
			string aCode = GetControlValue(GetDecoratedName(@"ebAdjustmentType")).ToString();
			if (fee != null)
			{
				LineItemSetupTypeIndicator adjType = LineItemSetupTypeIndicator.Miscellaneous;
				if (fee.FeeTypeVersion.FeeType.FeeClass == ApplicationFeeType.Penalty ||
					fee.FeeTypeVersion.FeeType.FeeClass == ApplicationFeeType.Interest)
				{
					adjType = LineItemSetupTypeIndicator.ReceivablePenaltyOrInterest;
				}

				// Only bill type keys greater than 1 are loaded; otherwise no search opens and
				// Success is returned.
				if (billTypeKey > 1)
				{
					IBillType bt = Welririx.Core.ServerApplication.NewComponent("Welririx.Billing.BillType", CurrentUser) as IBillType;
					bt.BillTypeKey = billTypeKey;
					res += bt.LoadByKey();

					if (res.IsSuccess)
					{
						try
						{
							// For example, a bill type with three line item setups, two of them
							// Miscellaneous, yields two keys for a Miscellaneous fee. An empty
							// list shows the "NoAdjustmentTypeSetupAssociated" message on the type
							// box instead of opening the search.
							ArrayList alLineItemSetupKeys = new ArrayList();
							foreach (IBillTypeLineItemSetup billTypeLineItem in bt.BillTypeLineItemSetups)
							{
								if (billTypeLineItem.LineItemSetup.TypeIndicator == adjType)
								{
									alLineItemSetupKeys.Add(billTypeLineItem.LineItemSetup.LineItemSetupKey);
								}
							}
							if (alLineItemSetupKeys.Count > 0)
							{
								// Passes the adjustment kind, the typed code, a flag, the
								// Receivables billing family, the allowed setup keys and another
								// flag, with OnAdjustmentTypePopupClose as the close handler.
								res += CallChildApplet("Welririx.Billing.LineItemSearchApplet", new EventDelegate(OnAdjustmentTypePopupClose), new object[] { adjType, aCode, true, Welririx.Billing.BillingFamily.Receivables, alLineItemSetupKeys, true });
							}
							else
							{
								res += SetLocalValidationMessage("ebAdjustmentType", "NoAdjustmentTypeSetupAssociated");
							}
						}
						catch
						{
							res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Operation Failed to create ArrayList in OnAdjustmentTypePopupSelect().");
						}
					}
					else
					{
						res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bill type is null");
					}
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "NULL Adjustment object in OnAdjustmentTypePopupSelect().");
			}

			return res;
		}

		/// <summary>
		/// Expects a GridState as the first argument and takes code, description and key from the
		/// first selected row only; with no arguments or no selection nothing changes. The
		/// description is written only if the code write succeeded, and the key only if both writes
		/// did.
		/// </summary>
		public Result OnAdjustmentTypePopupClose(params object[] arrInfo)
		{
			Result res = Result.Success;

			if (arrInfo != null && arrInfo.Length > 0)
			{
				GridState gsLookup = (GridState)arrInfo[0];
				if (gsLookup.SelectedRows.Count > 0)
				{
					string aCode = Converter.CastToString(gsLookup.SelectedRows[0].Cells["LineItemSetup.Code"].Value);
					string aDesc = Converter.CastToString(gsLookup.SelectedRows[0].Cells["LineItemSetup.Description"].Value);
					int aKey = Converter.CastToInt(gsLookup.SelectedRows[0].Cells["LineItemSetup.LineItemSetupKey"].Value);

					res += SetControlValue("ebAdjustmentType", aCode);
					if (res.IsSuccess)
					{
						res += SetControlValue("ebAdjustmentDesc", aDesc);
					}
					IFee fee = (IFee)CompList.GetByID(m_Fee);
					if (res.IsSuccess && fee != null)
					{
						fee.AdjLineItemSetupKey = aKey;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Looks up the code typed in the type box using a Like match on the code, the fee's
		/// adjustment kind, and a nested group of effective-date tests (today or earlier, not
		/// null). The first match fills code, description and AdjLineItemSetupKey. An empty box
		/// clears the description and sets the key to 1. An unmatched code clears the description
		/// and shows "InvalidAdjustmentType".
		/// </summary>
		public Result OnAdjustmentTypeChange()
		{
			Result res = Result.Success;

			IFee fee = (IFee)CompList.GetByID(m_Fee);
			int billTypeKey = fee.Application.BillTypeKey;
			if (fee != null)
			{
				LineItemSetupTypeIndicator adjType = LineItemSetupTypeIndicator.Miscellaneous;
				if (fee.FeeTypeVersion.FeeType.FeeClass == ApplicationFeeType.Penalty ||
					fee.FeeTypeVersion.FeeType.FeeClass == ApplicationFeeType.Interest)
				{
					adjType = LineItemSetupTypeIndicator.ReceivablePenaltyOrInterest;
				}
				if (billTypeKey > 1)
				{
					string aCode = GetControlValue(GetDecoratedName(@"ebAdjustmentType")).ToString();
					if (aCode.Length > 0)
					{
						ILineItemSetupCollection c = (ILineItemSetupCollection)NewComponent("Welririx.Billing.LineItemSetupCollection", CurrentUser);
						if (c != null)
						{
							DBOperativeCollection conditions = new DBOperativeCollection();
							conditions.Add(new IDOperativeByCommonID(@"Billing", @"LineItemSetup.Code", ComparisonOperator.Like, aCode));
							conditions.Add(new IDOperativeByCommonID(@"Billing", @"LineItemSetup.TypeIndicator", ComparisonOperator.Equals, adjType));
							DBOperativeCollection effectiveDateConditions = new DBOperativeCollection();
							effectiveDateConditions.Add(new IDOperativeByCommonID(@"Billing", @"LineItemSetup.EffectiveDate", ComparisonOperator.LessThanOrEquals, DateTime.Now.Date));
							effectiveDateConditions.Add(new IDOperativeByCommonID(@"Billing", @"LineItemSetup.EffectiveDate", ComparisonOperator.IsNotEqualToNULL, @"null"));
							conditions.Add(new IDOpNestCollection(effectiveDateConditions, Concatinator.And, Concatinator.Or));
							DBOperativeCollection sortOrder = new DBOperativeCollection();
							sortOrder.Add(new IDOperativeByCommonID(@"Billing", @"LineItemSetup.LineItemSetupKey", OrderByDirection.Ascending));
							res += c.Load(conditions);
						}
						else
						{
							res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "LineItemSetup component is nul in OnAdjustmentTypeChange");
						}

						if (res.IsSuccess)
						{
							// With several matches, the first item the collection returns is used.
							if (c.Count > 0)
							{
								ILineItemSetup setup = (ILineItemSetup)c[0];
								res += SetControlValue(GetDecoratedName(@"ebAdjustmentType"), setup.Code);
								res += SetControlValue(GetDecoratedName(@"ebAdjustmentDesc"), setup.Description);
								
								fee.AdjLineItemSetupKey = setup.LineItemSetupKey;
							}
							else
							{
								res += SetControlValue(GetDecoratedName(@"ebAdjustmentDesc"), NullDefault.StringDefault);
								if (res.IsSuccess)
								{
									res += SetLocalValidationMessage("ebAdjustmentType", "InvalidAdjustmentType");
								}
							}
						}
						else
						{
							// A failed lookup clears the description but leaves
							// AdjLineItemSetupKey unchanged.
							res += SetControlValue(GetDecoratedName(@"ebAdjustmentDesc"), NullDefault.StringDefault);
						}
					}
					else
					{
						res += SetControlValue(GetDecoratedName(@"ebAdjustmentDesc"), NullDefault.StringDefault);
						fee.AdjLineItemSetupKey = 1;
					}

					// When the accumulated result carries code 2016, it is logged, replaced with
					// Success, and the line item search popup is opened instead.
					if (res.Code == 2016)
					{
						Welririx.Core.ServerApplication.LogEntry(@"OnAdjustTypeChange", res);
						res = Result.Success;
						res += OnAdjustmentTypePopupSelect();
					}
				}
				else
				{
					// A bill type key of 1 or less is an error here, while
					// OnAdjustmentTypePopupSelect returns Success for it. OnSave calls this method
					// under the billing license, so such a fee stops the save there.
					res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Bill type is null");
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.ComponentIsNull, ResultSeverity.Error, "Adjustment component is nul in OnAdjustmentTypeChange().");
			}
			return res;
		}

		/// <summary>
		/// Loads the message text by ID from this applet's local strings, then queues focus and the
		/// validation message for the control; if the text fails to load, neither command is sent.
		/// </summary>
		private Result SetLocalValidationMessage(String sControlID, String sMessageID)
		{
			Result res = Result.Success;

			String sMessageText = NullDefault.StringDefault;
			res += ServerApplication.Strings.LoadLocalString(ref sMessageText, this, sMessageID);
			if (res.IsSuccess)
			{
				res += Page.AddCommand(new CmdSetFocus(sControlID));
			}
			if (res.IsSuccess)
			{
				res += Page.AddCommand(new CmdSetValidationMsg(sControlID, sMessageText));
			}

			return res;
		}

		/// <summary>
		/// Called by OnAdjustFeeGridNext() in this applet
		/// Get the selected fee for the selected row in the application fee
		/// </summary>
		/// <returns></returns>
		private Result GetSelectedFee()
		{
			// For the cell bound to "Fee.ApplicationFeeKey" in each selected row, this reloads the
			// fee and refreshes the old copy. With several rows selected, the last row's key stays
			// loaded, and any invalid key among them sets NoDataFound.
			Result res = Result.Success;

            string sGridID = @"gAdjustFeeGrid";
			if (sGridID != null)
			{
				GridState gsApplication = this.GetControlValue(sGridID) as GridState;
				if (gsApplication != null)
				{
					if (gsApplication.SelectedRows.Count > 0)
					{
						foreach (GridState.GridRow fRow in gsApplication.SelectedRows)
						{
							foreach (GridState.GridCell fCell in fRow.Cells)
							{
								if (fCell.Column.ID != null && fCell.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
								{
									// Int32.Parse throws FormatException on a value that is not an
									// integer; neither this method nor OnAdjustFeeGridNext catches
									// it.
									int feeKey = Int32.Parse(fCell.Value.ToString());
									if (feeKey > 1)
									{
										IFee fee = (IFee)CompList.GetByID(m_Fee);

										if (fee != null)
										{
											// Clears values left from a previously selected fee
											// before the new key is set and loaded.
											fee.Clear();
											fee.ApplicationFeeKey = feeKey;
											res = fee.LoadByKey();

											// must this be true?, otherwise billing information will be removed
											fee.TotalAmount = fee.TotalCharged;
										}

										// The copy is taken after TotalAmount was set to
										// TotalCharged, so both instances start from the same
										// total.
										IFee oldFee = (IFee)CompList.GetByID(m_OldFee);
										if (oldFee != null)
										{
											oldFee.CopyFrom(fee);
										}
									}
									else
									{
										// Only keys greater than 1 are loaded; any other key shows
										// a message and returns NoDataFound, which keeps
										// OnAdjustFeeGridNext on the grid.
										this.OpenMessageBox("Invalid Application Fee Key");
										res = Result.NoDataFound;
									}
								}
							}
						}
					}
					else
					{
						// An empty selection also returns NoDataFound. A missing grid state
						// returns Success without loading anything, and OnAdjustFeeGridNext then
						// moves on.
						this.OpenMessageBox("There is no fee selected");
						res = Result.NoDataFound;
					}
				}
			}
			return res;
		}


		/// <summary>
		/// Adds the unpaid code enforcement fees of the case's application that the user may adjust
		/// to the m_UnpaidFees collection; a case whose application key is 1 or less adds nothing.
		/// This method does not clear the collection first, so each call adds to what it already
		/// holds.
		/// </summary>
		private Result LoadUnPaidFees()
		{
			Result res = Result.Success;
			ICase myCase = (ICase)CompList.GetByID(m_Case);
			IFeeCollection allFees = (IFeeCollection)CompList.GetByID(m_UnpaidFees);

			if (myCase != null && myCase.Application.ApplicationKey > 1)
			{
				IFeeCollection feeColl;
				res = myCase.Application.GetUnpaidFees(out feeColl, CDRProductFamily.CodeEnforcement);
				if (feeColl != null)
				{
					// Check for permissions and only add fees the user has access to.
					foreach (IFee fee in feeColl)
					{
						// The fee name is "code - description"; code "F10" with description
						// "Re-inspection" gives "F10 - Re-inspection", one segment of the
						// permission path.
						string feeName = string.Format(@"{0} - {1}", fee.FeeTypeVersion.FeeType.FeeCode, fee.FeeTypeVersion.FeeType.FeeDescription);

						string[] feeAdjustAccess = { @"CDR", @"Code Enforcement", @"Case Types", myCase.CaseType.CaseType, m_Fee, feeName, @"Adjust Fees" };
						string[] statusAdjustAccess = { @"CDR", @"Code Enforcement", @"Status Codes", m_Fee, @"Adjust Fees", @"Status", myCase.CaseInfoStatus.Code };
						// Both rights are required: adjusting this fee for the case's type, and
						// adjusting fees under the case's current status code.
						bool adjustFlag = this.CurrentUser.HasAccess(feeAdjustAccess) && this.CurrentUser.HasAccess(statusAdjustAccess);

						// Only if user has Adjust Fees access show fee
						// This will disable the Adjust Fees button when the user doesn't have Adjust Fees access.
						if (adjustFlag)
						{
							allFees.Add(fee);
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// The total is Value times Quantity, rounded to two places, and a zero value or quantity
		/// gives 0. Math.Round on a decimal rounds midpoints to even, so a value of 10.125 times 1
		/// gives 10.12, and 10.135 gives 10.14.
		/// </summary>
		private void CalculateTotalAmount()
		{
			IFee fee = (IFee)CompList.GetByID(m_Fee);

			// check for zero
			if (fee != null)
			{
				if (fee.Value != 0 && fee.Quantity != 0)
				{
					/* Note value is a decimal while quantity is a double
					 * quantity is cast to decimal for multiplying into
					 * the total amount field
					 */
					fee.TotalAmount = fee.Value * ((decimal)fee.Quantity);
					fee.TotalAmount = System.Math.Round(fee.TotalAmount, 2);
				}
				else
				{
					fee.TotalAmount = 0;
				}
			}
		}

		/// <summary>
		/// Restores the fee to its stored values while keeping the user's comments, lien flag and
		/// waive selection. Comments and lien flag go back on the fee, and the lien and waive boxes
		/// are set again. The budget delegates reload their lists for the reloaded keys, and the
		/// adjustment type, description and reason boxes are emptied.
		/// </summary>
		private Result ResetFeeAdjustmentArea(IFee fee)
		{
			Result res = Result.Success;

			bool isBillLiened = fee.IsBillLiened;
			string comments = fee.Comments;
			string waiveSelection = GetControlValueContaining<string>(@"ddbWaive");

			// Any other unsaved edits on the fee, such as value or quantity, are lost by this
			// reload.
			res = fee.LoadByKey();
			fee.Comments = comments;
			fee.IsBillLiened = isBillLiened;

			// Tell the Budget Number Drop down box to reload its list box.
			VisualDelegate oFundDelegate = ChildDelegates.Cast<VisualDelegate>().FirstOrDefault(x => x.Bind == "Fee.BudgetNumber.BudgetNumberKey");
			if (oFundDelegate != null)
			{
				res += CallChildApplet(oFundDelegate, "LoadBudget", new object[] { fee.BudgetNumber.BudgetNumberKey });
			}

			// Tell the Source Budget Number Drop down box to reload its list box.
			oFundDelegate = ChildDelegates.Cast<VisualDelegate>().FirstOrDefault(x => x.Bind == "Fee.SourceBudgetNumber.BudgetNumberKey");
			if (oFundDelegate != null)
			{
				res += CallChildApplet(oFundDelegate, "LoadBudget", new object[] { fee.SourceBudgetNumber.BudgetNumberKey });
			}

			res += SetControlValueContaining(@"ddbWaive", waiveSelection);
			res += SetControlValueContaining(@"cbLien", isBillLiened);

			if (this.CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				res += SetControlValueContaining(@"ebAdjustmentType", @"");
				res += SetControlValueContaining(@"ebAdjustmentDesc", @"");
			}

			res += SetControlValueContaining(@"ebAdjustmentReason", @"");

			return res;
		}

		// Enable/Disable Editable fields.
		public Result EnableEditableFields()
		{
			// Sets which detail controls are enabled from the Adjust box, the fee's status and the
			// user's rights. When Adjust is unticked, the adjustment area is reset first, and a
			// failed reset returns before any control changes.
			Result res = Result.Success;

            // Get Adjust check box value
			bool adjustFee = GetControlValueContaining<bool>(@"cbAjustFee");
			bool enableFields = false;
			bool enableWaive = false;
			bool bFeeAccess = false;
			bool bHideAccess = true;

			ICase myCase = (ICase)CompList.GetByID(m_Case);
			IFee currFee = (IFee)CompList.GetByID(m_Fee);

			// If Adjustment area is turned off, reset to original values.
			if (!adjustFee)
			{
				res = ResetFeeAdjustmentArea(currFee);
				if (!res.IsSuccess)
				{
					return res;
				}
			}

			string feeName = string.Format(@"{0} - {1}", currFee.FeeTypeVersion.FeeType.FeeCode, currFee.FeeTypeVersion.FeeType.FeeDescription);

			// Check to see if fee has access.
			string[] feeAdjustAccess = { @"CDR", @"Code Enforcement", @"Case Types", myCase.CaseType.CaseType, m_Fee, feeName, @"Adjust Fees" };
			string[] statusAdjustAccess = { @"CDR", @"Code Enforcement", @"Status Codes", m_Fee, @"Adjust Fees", @"Status", myCase.CaseInfoStatus.Code };
			bFeeAccess = this.CurrentUser.HasAccess(feeAdjustAccess) && this.CurrentUser.HasAccess(statusAdjustAccess);

			// Check to see if user has waive access.
			string[] viewCaseFeesWaiveAccess = { @"CDR", @"Code Enforcement", @"Case Types", myCase.CaseType.CaseType, m_Case, @"View Case", @"View Fees", @"Waive Fees" };
			string[] statusViewCaseFeesWaiveAccess = { @"CDR", @"Code Enforcement", @"Status Codes", m_Case, @"View Case", @"View Fees", @"Waive Fees", "Status", myCase.CaseInfoStatus.Code };
			// Waiving needs a waivable fee, both waive rights, and a fee that is Open, in Fail
			// status or already waived.
			enableWaive = currFee.IsWaivable && this.CurrentUser.HasAccess(viewCaseFeesWaiveAccess) && this.CurrentUser.HasAccess(statusViewCaseFeesWaiveAccess) && (currFee.FeeStatus == FeeStatus.Open || FeeStatus.Fail == currFee.FeeStatus || currFee.IsWaived);

			// Check to see if user has hide access.
			string[] viewCaseFeesHideAccess = { @"CDR", @"Code Enforcement", @"Case Types", myCase.CaseType.CaseType, m_Case, @"View Case", @"View Fees", @"Hide Fees" };
			string[] statusViewCaseFeesHideAccess = { @"CDR", @"Code Enforcement", @"Status Codes", m_Case, @"View Case", @"View Fees", @"Hide Fees", "Status", myCase.CaseInfoStatus.Code };
			// Hide rights only decide whether the WaiveHide choice stays in the waive box; unlike
			// waiving, they do not depend on the fee's status.
			bHideAccess = this.CurrentUser.HasAccess(viewCaseFeesHideAccess) && this.CurrentUser.HasAccess(statusViewCaseFeesHideAccess);

            // Enable/Disable
            // UC-344
			enableFields = bFeeAccess && (currFee.FeeStatus == FeeStatus.Open || FeeStatus.Fail == currFee.FeeStatus || currFee.IsWaived);

			// Save button
			res += Page.AddCommand(new CmdSetInternalButtonDisabled(@"nbbtnSave", !enableFields && !enableWaive));

			// Fields that can always be updated.
			res += this.EnableControl(@"ebQtyDecVal", enableFields && adjustFee);
			// Save stays enabled when either editing or waiving is allowed. Value, quantity and
			// both budget boxes open only when editing is allowed and Adjust is ticked. Lien and
			// comments need editing alone, and the reason box follows the Adjust box alone.
			res += this.EnableControl(@"ebValueDecVal", enableFields && adjustFee);
			res += this.EnableControl(this.BudgetId, enableFields && adjustFee);
			res += this.EnableControl(this.SourceBudgetId, enableFields && adjustFee);
			res += this.EnableControl(@"cbLien", enableFields);
			res += this.EnableControl(@"ebComments", enableFields);

			// For this field it updates the BillingAdjustment.Reason field which is available at all times and all status codes
			res += this.EnableControl(@"ebAdjustmentReason", adjustFee);

			if (this.CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				res += this.EnableControl(@"ebAdjustmentType", enableFields && adjustFee);
			}

			// Only enable waive if the user has waive access.
			res += this.EnableControl(@"ddbWaive", enableWaive);

			// A user who may only waive cannot tick Adjust, so the value, quantity and budget
			// boxes stay closed for them.
			res += this.EnableControl(@"cbAjustFee", bFeeAccess && enableFields);

			// Waive Hide is only applicable to the CodeEnforcement Case context
            if (!bHideAccess)
            {
                // The user does not have the correct permission to have the Waive Hide option so remove it.
                DropDownBox ddbWaiveFee = this.FindControl<DropDownBox>(base.GetDecoratedName(@"ddbWaive"));
                if (ddbWaiveFee != null)
                {
                    string waiveHide = "";
                    // The option is removed by its display text, found through its "WaiveHide"
                    // value; if no item has that value, no command is sent.
                    foreach (DropDownItem ddi in ddbWaiveFee.Items)
                    {
                        if (ddi.Value == "WaiveHide")
                        {
                            waiveHide = ddi.Text;
                        }
                    }
                    if (waiveHide.Length > 0)
                    {
                        this.Page.AddCommand(new CmdRemoveDropDownSelection(base.GetDecoratedName("ddbWaive"), waiveHide));
                    }
                }
            }
			return res;
		}

		/// <summary>
		/// This function sets the fee's waive flag properties based upon the string "Waive" or "WaiveHide" in the dropdown
		/// </summary>
		/// <returns></returns>
		public Result OnWaivedDropDownSelectionChanged()
		{
			// "Waive" sets waived and not hidden, "WaiveHide" sets both, and any other value
			// clears both. OnSave calls this, so the box's value at save time replaces the flags
			// loaded with the fee.
			Result res = Result.Success;

			IFee fee = (IFee)CompList.GetByID(m_Fee);
			
			if (fee != null)
			{
				string waive = GetControlValue(@"ddbWaive").ToString();

				switch (waive)
				{
					case "Waive":
						fee.IsWaived = true;
						fee.IsHiddenInApplication = false;
						break;
					case "WaiveHide":
						fee.IsWaived = true;
						fee.IsHiddenInApplication = true;
						break;

					default:
						fee.IsWaived = false;
						fee.IsHiddenInApplication = false;
						break;
				}
			}

			return res;
		}
		#endregion
	}
}
