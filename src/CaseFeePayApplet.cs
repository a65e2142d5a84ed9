using System;
using System.Collections;
using System.Collections.Generic;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using ApControls = Welririx.UI.Web.Controls;
using Welririx.Core.AccessControl;
using Welririx.CDR;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Configuration;
using Welririx.CDR.CodeEnforcement;
using Welririx.Billing;
using Welririx.Core.ConfigurationNew.Derived.CDR;
using Welririx.Resources;
using CDRCommonApplet;
using System.Data;
using System.Linq;


namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Applet for the case fee payment pages. Work is split between fields that are persisted whole
	/// each request and named state values read and written on demand, so a maintainer adding data
	/// must decide which of the two it belongs to and keep the save, restore and cleanup lists in
	/// step.
	/// </summary>
	public class CaseFeePayApplet:CDRFeePayAppletBase
	{
		#region private variables
		/// <summary>
		/// Keys used both for CompList entries and for the state store. Their string values are the
		/// actual lookup names, so changing a value loses anything already saved under the old one.
		/// </summary>
		private	const string m_APCase 				= "Case";
		private	const string m_APPL					= "Contact";
		private const string m_FEE    				= "Fee";
		private const string m_FEEPAYMENT 			= "FeePayment";
		private const string m_PAGENAV				= "PageNav";
		private const string m_TotalFees			= "TotalFees";
		private const string m_PaymentKey			= "PaymentKey";
		private const string m_ContactKey			= "ContactKey";
		/// <summary>
		/// Holds the contact key that was current before the last change, so
		/// OnApplicantChangeClosed can put the earlier contact back when the user refuses to drop
		/// escrow payments.
		/// </summary>
		private const string m_ContactKey_old		= "ContactKey_old";
		private const string m_EscrowAccountID		= "EscrowAccountID";
		private const string m_EscrowMinimumBalance	= "EscrowMinimumBalance";
		private const string m_EscrowAvailableBalance= "EscrowAvailableBalance";
		private const string m_EscrowCurrentBalance	= "EScrowCurrentBalance";
		private const string m_EscrowAccountCollection = "EscrowAccountCollection";
		private const string m_SupervisorApproval	= "SupervisorApproval";
		/// <summary>
		/// Grid column IDs handed to ShowHideRespAccountHolderGridColumn on the payment page to
		/// decide which of the two columns the contacts grid shows.
		/// </summary>
		private const string PrimaryApplicantGridColumnId				= "gcPrimaryApplicant";
		private const string RespAcctHolderGridColumnId					= "gcRespAccountHolder";
		/// <summary>
		/// Payments entered in this session, keyed by the string form of each PaymentKey. The same
		/// object is saved under m_AllPayments, and several methods read it back through
		/// GetStateValue rather than through this field.
		/// </summary>
		private ComponentList	m_AllPaymentList;
		/// <summary>
		/// Source budget fee lists; GetSelectedFees clears the all-fees list on each selection
		/// change, and AddSourceBudgetNumberPaymentToList reads it.
		/// </summary>
		private ComponentList	m_SrcBudgetFeesList;
		private ComponentList	m_AllSrcBudgetFeesList;
		/// <summary>
		/// Fees currently selected in the regular fee grid, keyed by ApplicationFeeKey as a string,
		/// rebuilt from scratch whenever the selection changes.
		/// </summary>
		private ComponentList	m_AllSelectedFeesList;
		/// <summary>
		/// Sum of the TotalAmount balances of the selected regular fees; GetSelectedFees resets it
		/// to zero and FillFeeInfoFromGridRow adds each fee to it.
		/// </summary>
		private decimal	m_TotalSelectedFees;
		/// <summary>
		/// Maps a source budget number to the summed amount of the fees carrying it.
		/// </summary>
		private Hashtable		m_SrcBgtNoHashTable;
		private const string	m_AllPayments			= "AllPayments";
		private const string	m_SrcBudgetFees			= "SrcBudgetFees";
		private const string	m_AllSrcBudgetFees		= "AllSrcBudgetFees";
		private const string	m_AllSelectedFees		= "AllSelectedFees";
		private const string 	m_SrcBgtNo				= "SourceBugetPayments";
		/// <summary>
		/// State key for the detail page mode, either "AddPayment" or "EditPayment"; it decides
		/// whether InitialLoad presets amount and date and whether OnPaymentSave checks for a
		/// reused escrow account.
		/// </summary>
		private const string	m_Action				= "Action";
		/// <summary>
		/// State key for the remaining balance computed by SetTotalFields; a positive value means
		/// the fees are not yet covered, a negative one that payments exceed them.
		/// </summary>
		private const string	m_BalanceAmt			= "BalanceAmt";
		/// <summary>
		/// State key for a flag that FillFeeInfoFromGridRow sets when a selected fee has a negative
		/// total; SaveRegularPayments lets such a selection through even with no payments entered.
		/// </summary>
		private const string	m_DiscountCheck			= "DiscountCheck";
		// at cost fees
		private const string m_TotalAtCostFees			= "TotalAtCostFees"; 
		/// <summary>
		/// At-cost fees are kept apart from regular fees: their own list, their own total and their
		/// own grid, and they are paid only against a deposit balance.
		/// </summary>
		private const string m_AllAtCostFees			= "AllAtCostFees";
		private ComponentList	m_AllAtCostFeesList;
		private decimal m_TotalSelectedAtCostFees;
		#endregion



		#region State settings/default values/init load
		/// <summary>
		/// Restores every persisted field at the start of a request, after the base class has
		/// restored its own. The decimal unboxing casts need a value saved by SaveStateSettings on
		/// an earlier request, so a field added here must also be added there under the same key.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();
				m_TotalSelectedFees = (decimal)GetStateValue(m_TotalFees);
				m_SrcBgtNoHashTable = (Hashtable)GetStateValue(m_SrcBgtNo);
				m_AllPaymentList = (ComponentList)GetStateValue(m_AllPayments);
				m_SrcBudgetFeesList = (ComponentList)GetStateValue(m_SrcBudgetFees);
				m_AllSrcBudgetFeesList = (ComponentList)GetStateValue(m_AllSrcBudgetFees);
				m_AllSelectedFeesList = (ComponentList)GetStateValue(m_AllSelectedFees);
				// at cost fees
				m_TotalSelectedAtCostFees = (decimal)GetStateValue(m_TotalAtCostFees);
				m_AllAtCostFeesList = (ComponentList)GetStateValue(m_AllAtCostFees);
			return result;
		}

		/// <summary>
		/// Mirror of RetrieveStateSettings: each field written here is read back there under the
		/// same key, and the base state is saved first.
		/// </summary>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			SaveStateValue(m_TotalFees, m_TotalSelectedFees);
			SaveStateValue(m_SrcBgtNo, m_SrcBgtNoHashTable);
			SaveStateValue(m_AllPayments, m_AllPaymentList);
			SaveStateValue(m_SrcBudgetFees, m_SrcBudgetFeesList);
			SaveStateValue(m_AllSrcBudgetFees, m_AllSrcBudgetFeesList);
			SaveStateValue(m_AllSelectedFees, m_AllSelectedFeesList);
			// at cost fees
			SaveStateValue(m_TotalAtCostFees, m_TotalSelectedAtCostFees);
			SaveStateValue(m_AllAtCostFees, m_AllAtCostFeesList);
		}

		/// <summary>
		/// Clears both the persisted fields and the values written only through SaveStateValue,
		/// such as the page stack, payment key counter, contact keys, escrow balances and the
		/// add/edit action, so a later session on the same applet starts empty.
		/// </summary>
		protected override void CleanUpStateSettings() 
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_PAGENAV);
			ClearStateValue(m_TotalFees);
			ClearStateValue(m_SrcBgtNo);
			ClearStateValue(m_AllPayments);
			ClearStateValue(m_PaymentKey);
			ClearStateValue(m_ContactKey);
			ClearStateValue(m_SrcBudgetFees);
			ClearStateValue(m_AllSrcBudgetFees);
			ClearStateValue(m_AllSelectedFees);
			ClearStateValue(m_Action);
			ClearStateValue(m_BalanceAmt);
			ClearStateValue(m_DiscountCheck);
			ClearStateValue(m_EscrowAccountID);
			ClearStateValue(m_EscrowAvailableBalance);
			ClearStateValue(m_EscrowMinimumBalance);
			ClearStateValue(m_EscrowCurrentBalance);
			ClearStateValue(m_ContactKey_old);
			// at cost fees
			ClearStateValue(m_TotalAtCostFees);
			ClearStateValue(m_AllAtCostFees);
}

		/// <summary>
		/// Seeds a new session: page stack, counters and flags go into state, and CompList is
		/// cleared and rebuilt with the case, a case contact, an escrow account collection, a fee,
		/// a supervisor approval and a working payment. Each component other than the case is added
		/// only when no entry with its ID exists. Any exception is shown in an error box and the
		/// result obtained so far is returned.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			try
			{
				// The page navigation stack; its top is the page InitialLoad prepares, and
				// AddCurrentPage pushes onto it.
				Stack objPageNav = new Stack();
				if (objPageNav != null)
				{
					SaveStateValue(m_PAGENAV, objPageNav);
				}
				// init the source budget hashtable
				m_SrcBgtNoHashTable = new Hashtable();
				// The discount flag starts false; only FillFeeInfoFromGridRow sets it to true.
				SaveStateValue(m_DiscountCheck, false);
				// init. the payment list
				m_AllPaymentList = new ComponentList(CurrentUser);
				// Payment key counter. New payments take counter plus one, so the first payment
				// gets key 2 and the counter then becomes 2.
				SaveStateValue(m_PaymentKey, 1);
				// A contact key of 1 marks "no contact selected"; OnFeePaymentAddRow and
				// OngApplicantsSelect test against that value.
				SaveStateValue(m_ContactKey_old, 1);
				SaveStateValue(m_ContactKey, 1);

				// The base defaults run after the local state seeds and before the component list
				// is rebuilt.
				result = base.SetDefaultValues();

				// Dropping components left from an earlier session means the case added next
				// starts unloaded; InitView sets its key and loads it.
				if (CompList != null)
				{
					//Clear the component list first
					CompList.Clear();
				}
				CompList.Add(base.NewComponent("Welririx.CDR.CodeEnforcement.Case",Context.CurrentUser),m_APCase);
				

				if ( CompList.GetByID(m_APPL) == null )
				{
					ICaseContact objCaseContact = (ICaseContact) ServerApplication.NewComponent( "Welririx.CDR.CodeEnforcement.CaseContact", null, CurrentUser );
						
					if (objCaseContact != null)
					{
						CompList.Add(objCaseContact, m_APPL);
					}
				}
	
				// Escrow account collection shared by OnFeePaymentAddRow, which loads the
				// contact's accounts into it, and CheckEscrowPaymentApproval, which refills it
				// with accounts needing approval.
				if (CompList.GetByID(m_EscrowAccountCollection) == null)
				{
					IEscrowAccountCollection objEscrowAccountCollection = (IEscrowAccountCollection)ServerApplication.NewComponent( "Welririx.Resources.EscrowAccountCollection", null, CurrentUser );
						
					if (objEscrowAccountCollection != null)
					{
						CompList.Add(objEscrowAccountCollection, m_EscrowAccountCollection);
					}
				}

				if ( CompList.GetByID(m_FEE) == null )
				{
					IFee objFee = (IFee) ServerApplication.NewComponent( "Welririx.CDR.Fee", null, CurrentUser );
						
					if (objFee != null)
					{
						CompList.Add(objFee, m_FEE);
					}
				}
				
				// The supervisor approval component is filled by the approval page and passed to
				// ApplyRegularPayments.
				if (CompList.GetByID(m_SupervisorApproval) == null)
				{
					// create a SupervisorApproval component and add to the component list
					ISupervisorApproval objSupervisorApproval = (ISupervisorApproval)(ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.SupervisorApproval",null,CurrentUser));
					if (objSupervisorApproval != null)
					{
						CompList.Add(objSupervisorApproval, m_SupervisorApproval);
					}
				}

				// The working payment edited by the detail pages. Its concrete type follows the
				// license, and every later cast of the m_FEEPAYMENT entry assumes the same choice.
				if (CompList.GetByID(m_FEEPAYMENT) == null)
				{
					// create a CaseFeePayment and add to the component list
					if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						IFeePayment objFeePayment = (IFeePayment)(ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser));
						if (objFeePayment != null)
						{
							CompList.Add(objFeePayment, m_FEEPAYMENT);
						}
					}
					else
					{
						IPayment objFeePayment = (IPayment)(ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser));
						if (objFeePayment != null)
						{
							CompList.Add(objFeePayment, m_FEEPAYMENT);
						}
					}
				}
				// initialize component lists
				m_AllSelectedFeesList = new ComponentList(CurrentUser);
				m_AllSrcBudgetFeesList = new ComponentList(CurrentUser);
				m_SrcBudgetFeesList = new ComponentList(CurrentUser);
				// at cost fees
				m_AllAtCostFeesList = new ComponentList(CurrentUser);
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// Runs when a page loads and prepares it according to the page name on top of the
		/// navigation stack; an unknown name gets no setup beyond the base load.
		/// </summary>
		protected override Result InitialLoad()
		{

			Result result = Result.Success;

			result += base.InitialLoad();

			if ( result.IsSuccess )
			{
				// The current page comes from the stack rather than the request, so whoever opens
				// a page must push its name with AddCurrentPage.
				string sPageUrl = GetCurrentPage();
				// init fee grid
				if (sPageUrl.CompareTo("CaseFeePayGrid.aspx") == 0)
				{
                    // The fee grid page needs only the unpaid regular and at-cost fees.
                    result = LoadFees();
				}
				// init payment page
				else if (sPageUrl.CompareTo("CaseFeePayment.aspx") == 0)
				{
                    result = LoadFees();

					if (result.IsSuccess)
					{
						// The case component is also read as an ICommonApplication to find its
						// responsible account holder.
						ICommonApplication objCommonApp = CompList.GetById<ICommonApplication>(m_APCase);
						ApControls.Grid objContactsGrid = (ApControls.Grid)FindControl("gContacts");
						
						if ( objCommonApp != null )
						{
							ICommonApplicant objApplicant;
							// Selects the responsible account holder's row in the contacts grid;
							// its CaseContactKey becomes the current contact, which the escrow
							// lookup in OnFeePaymentAddRow and the payment application both use.
							result = this.SelectAndGetResponsibleAccountHolder(objCommonApp, objContactsGrid, out objApplicant);
							
							if ( result.IsSuccess )
							{
								if ( objApplicant != null )
								{
									this.SaveStateValue(m_ContactKey, ((ICaseContact)objApplicant).CaseContactKey);
								}
								
								// Shows the primary applicant or the responsible account holder
								// column depending on the application type.
								result = this.ShowHideRespAccountHolderGridColumn(objContactsGrid, objCommonApp.CommonApplicationType, CaseFeePayApplet.PrimaryApplicantGridColumnId, CaseFeePayApplet.RespAcctHolderGridColumnId);
							}
						}
					}

					// load payment info to grid
					if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
						LoadPaymentGrid();
					else
					{
						LoadBillingPaymentGrid();
						// With billing, hidden account key and account number columns are added to
						// the fee grids.
						AddAccountGridColumns();
					}

					// set total amounts
					SetTotalFields();
				}
				// 
				else if (sPageUrl.CompareTo("CaseFeePaymentDetail.aspx") == 0)
				{
					IFeePayment objPayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);

					// setup payment view
					if (objPayment != null)
					{	
						// m_Action must have been saved by OnFeePaymentAddRow or
						// OnFeePaymentChangeRow before this page opens.
						string sAction = (string)GetStateValue(m_Action);

						if (sAction.CompareTo("AddPayment") == 0)
						{
							// On an add, the amount is preset to the remaining balance when
							// something is still owed: fees of 100 with 40 already paid give a
							// balance of 60, and the new payment starts at 60. A zero or negative
							// balance leaves the amount as it is.
							decimal balanceAmt = 0.0m;
							balanceAmt = (decimal)GetStateValue(CaseFeePayApplet.m_BalanceAmt);
							if (balanceAmt > 0)
							{
								objPayment.PaymentAmount = (decimal)GetStateValue(CaseFeePayApplet.m_BalanceAmt);
							}
							// A year of 1 or less means the date was never set, as with
							// DateTime.MinValue, so it is replaced by the server's current date.
							DateTime dtTemp = objPayment.PaymentDateTime;
							if (dtTemp.Year <= 1)
							{
								objPayment.PaymentDateTime = ServerApplication.GetDateNow();
							}
						}
						// Swaps in the sub-view for the payment's method so the right detail
						// fields appear.
						OnPaymentMethodSelect();
					}
				}
				// 
				else if (sPageUrl.CompareTo("CaseFeePaymentDetailBilling.aspx") == 0)
				{
					// Billing counterpart of the detail page setup, using Amount and
					// ReceivedDateTime in place of PaymentAmount and PaymentDateTime.
					IPayment objBillingPayment = (IPayment)CompList.GetByID(m_FEEPAYMENT);

					// setup payment view
					if (objBillingPayment != null)
					{	
						string sAction = (string)GetStateValue(m_Action);

						if (sAction.CompareTo("AddPayment") == 0)
						{
							decimal balanceAmt = 0.0m;
							balanceAmt = (decimal)GetStateValue(CaseFeePayApplet.m_BalanceAmt);
							if (balanceAmt > 0)
							{
								objBillingPayment.Amount = (decimal)GetStateValue(CaseFeePayApplet.m_BalanceAmt);
							}
							if (objBillingPayment.ReceivedDateTime.Year <= 1)
							{
								objBillingPayment.ReceivedDateTime = ServerApplication.GetDateNow();
							}
						}
						OnPaymentMethodSelectBilling();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds two hidden columns to each fee grid for billing: the fee's account key and the
		/// account number. The number column zooms to the account viewer applet, taking its key
		/// from the key column named in ZoomColumn, so that name must match the key column of the
		/// same grid.
		/// </summary>
		private void AddAccountGridColumns()
		{
			// payment list
			ApControls.Grid paymentListGrid = (ApControls.Grid)FindControl("gFeePayGrid");
			if (paymentListGrid != null)
			{
				GridColumn gcFeeAccountKey = new GridColumn("gcFeeAccountKey", "Account Key", "Fee.AccountKey");
				gcFeeAccountKey.ID = "gcFeeAccountKey";
				gcFeeAccountKey.DataType = DataType.Type_Integer;
				gcFeeAccountKey.Format = EditBox.TextFormats.Normal;
				gcFeeAccountKey.HideAlways = true;
				paymentListGrid.Columns.Add(gcFeeAccountKey);
				
				GridColumn gcFeeAccountNumber = new GridColumn("gcACFeeAccountNumber", "Account #", "Account.Number");
				gcFeeAccountNumber.DataType = DataType.Type_String;
				gcFeeAccountNumber.Format = EditBox.TextFormats.NoEdit;
				gcFeeAccountNumber.Zoom = "Welririx.Billing.AccountInformationViewerApplet";
				gcFeeAccountNumber.ZoomColumn = "gcFeeAccountKey";
				gcFeeAccountNumber.HideAlways = true;
				paymentListGrid.Columns.Add(gcFeeAccountNumber);
			}

			ApControls.Grid atCostFeeGrid = (ApControls.Grid)FindControl("gAtCostFees");
			if (atCostFeeGrid != null)
			{
				GridColumn gcFeeAccountKey = new GridColumn("gcACFeeAccountKey", "Account Key", "Fee.AccountKey");
				gcFeeAccountKey.DataType = DataType.Type_Integer;
				gcFeeAccountKey.Format = EditBox.TextFormats.Normal;
				gcFeeAccountKey.HideAlways = true;
				atCostFeeGrid.Columns.Add(gcFeeAccountKey);
				
				GridColumn gcFeeAccountNumber = new GridColumn("gcACFeeAccountNumber", "Account #", "Account.Number");
				gcFeeAccountNumber.DataType = DataType.Type_String;
				gcFeeAccountNumber.Format = EditBox.TextFormats.NoEdit;
				gcFeeAccountNumber.Zoom = "Welririx.Billing.AccountInformationViewerApplet";
				gcFeeAccountNumber.ZoomColumn = "gcACFeeAccountKey";
				gcFeeAccountNumber.HideAlways = true;
				atCostFeeGrid.Columns.Add(gcFeeAccountNumber);				
			}
		}
		#endregion State settings/default values/init load


		#region Global Events
		/// <summary>
		/// Entry point for a case: objKey must be a boxed int case key, otherwise the cast throws
		/// and the error box shows it. The case is loaded and the payment page opened at 950 by
		/// 650.
		/// </summary>
		public override Result InitView( object objKey )
		{
			Result result = Result.Success;
			try
			{
				int nCaseKey = (int)objKey;

				ICase objCase = (ICase)CompList.GetByID(m_APCase);
				objCase.CaseKey = nCaseKey;
				result = objCase.LoadByKey();
				if (result.IsSuccess)
				{
					 result = OpenWindow(PagePath + "/" + "CaseFeePayment.aspx", 950, 650);
						// Pushing the page name makes GetCurrentPage report the payment page, so
						// InitialLoad runs the payment page setup for it.
						AddCurrentPage("CaseFeePayment.aspx");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		/// <summary>
		/// Pushes a page name; when no stack is in state, as after CleanUpStateSettings, nothing is
		/// recorded.
		/// </summary>
		private void AddCurrentPage(string sCurrentPageUrl)
		{
			Stack objPageNav = (Stack)GetStateValue(m_PAGENAV);

			if (objPageNav != null)
			{
				objPageNav.Push(sCurrentPageUrl);
			}
		}

		/// <summary>
		/// Discards the current page and returns the one beneath it; the stack must hold at least
		/// two names, since Peek on an emptied Stack throws.
		/// </summary>
		private string GetPreviousPage()
		{
			string sReturnPage="";
			Stack objPageNav = (Stack)GetStateValue(m_PAGENAV);

			if (objPageNav != null)
			{ 
				objPageNav.Pop();
				sReturnPage = (string)objPageNav.Peek();
			}
			return sReturnPage;
		}

		/// <summary>
		/// Returns the page on top of the stack without removing it, or an empty string when no
		/// stack is stored.
		/// </summary>
		private string GetCurrentPage()
		{
			string sReturnPage="";
			Stack objPageNav = (Stack)GetStateValue(m_PAGENAV);

			if (objPageNav != null)
			{ 
				sReturnPage = (string)objPageNav.Peek();
			}
			return sReturnPage;
		}
		#endregion Global Events
		

		#region CaseFeePayment
		/// <summary>
		/// Clears all components before closing so nothing from this payment session stays in the
		/// list.
		/// </summary>
		public Result OnFeePayClose()
		{
			CompList.Clear();
			return CloseView(true, "Close");
		}

		/// <summary>
		/// calculate and display the selected fees
		/// </summary>
		/// <returns></returns>
		public Result OnFeeSelect()
		{
			Result result = Result.Success;
			GetSelectedFees();

			// display totals
			SetTotalFields();
			
			return result;
		}

		/// <summary>
		/// Tracks a change of the selected contact. Trace with current key 42 and old key 1:
		/// picking contact 57 sets old to 42 and current to 57, the first check fails because old
		/// is no longer 1, and the second finds 57 differs from 42, so escrow payments trigger a
		/// Yes/No prompt. Starting instead from current and old both 1, picking 57 makes both 57
		/// and no prompt appears.
		/// </summary>
		public Result OngApplicantsSelect()
		{
			Result result = Result.Success;
			result += this.GetSelectedContact();
			
			if (!result.IsNoDataFound && (int)this.GetStateValue( CaseFeePayApplet.m_ContactKey_old ) == 1)     
			{
				this.SaveStateValue( CaseFeePayApplet.m_ContactKey_old, this.GetStateValue( CaseFeePayApplet.m_ContactKey ) );
			}
			
			if (! result.IsNoDataFound && (int)this.GetStateValue( CaseFeePayApplet.m_ContactKey ) != (int)this.GetStateValue( CaseFeePayApplet.m_ContactKey_old ))
			{
				ComponentList payees = (ComponentList)GetStateValue(m_AllPayments);
				
				if (payees != null && payees.Count > 0)
				{
					if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{

						// The loop stops at the first escrow payment, so one prompt is shown at
						// most; OnApplicantChangeClosed handles the answer.
						foreach(DictionaryEntry objDictionaryEntry in payees)
						{
							IFeePayment objFeePayment = (IFeePayment)(ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser));
							
							if (objFeePayment != null)
							{
								objFeePayment = (IFeePayment)objDictionaryEntry.Value;
								if (objFeePayment != null && objFeePayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
								{
									OpenMessageBox("Applicant has changed." +
										"All escrow payment related to previous applicant will be delete", 
										CmdShowMessageBox.MessageBoxType.YesNo,
										new EventDelegate( OnApplicantChangeClosed ),
										CmdShowMessageBox.MessageBoxButton.No);
									break;
								}
							}
						}
					}
					else
					{
						foreach(DictionaryEntry objDictionaryEntry in payees)
						{
							IPayment objBillingPayment = (IPayment)(ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser));
							
							if (objBillingPayment != null)
							{
								objBillingPayment = (IPayment)objDictionaryEntry.Value;
								// The method string is upper-cased before comparing, so "Escrow"
								// and "ESCROW" both match.
								if (objBillingPayment != null && objBillingPayment.Method.ToUpper() == "ESCROW")
								{
									OpenMessageBox("Applicant has changed." +
										"All escrow payment related to previous applicant will be delete", 
										CmdShowMessageBox.MessageBoxType.YesNo,
										new EventDelegate( OnApplicantChangeClosed ),
										CmdShowMessageBox.MessageBoxButton.No);
									break;
								}
							}
						}
					}
					
				}
			}

			return result;
		}


		/// <summary>
		/// Handles the applicant change prompt. args[0] carries the pressed button's name: Yes
		/// removes every escrow payment, any other button restores the previous contact key and
		/// reselects that row in the contacts grid.
		/// </summary>
		public Result OnApplicantChangeClosed( params object[] args )
		{
			Result result = Result.Success;
			string sButtonPressed = "";

			if (args != null && args.Length > 0)
			{
				sButtonPressed = args[0].ToString();
				if (sButtonPressed == CmdShowMessageBox.MessageBoxButton.Yes.ToString())
				{
					result += DeleteEscrowAccount();
				}
				else
				{
					this.SaveStateValue(CaseFeePayApplet.m_ContactKey, this.GetStateValue(CaseFeePayApplet.m_ContactKey_old));
					//refresh the grid
					string gridName = "gContacts";
					if (gridName != null)
					{
						GridState grid = GetControlValue(gridName) as GridState;
						if (grid != null)
						{
							result += grid.SelectRowByKey(this.GetStateValue(CaseFeePayApplet.m_ContactKey), true);
						}
					}
				}
			}
			return result;
		}


		/// <summary>
		/// add new payment 
		/// </summary>
		/// <returns></returns>
		
		public Result OnFeePaymentAddRow()
		{
			Result result = Result.Success;
            
			// new payment
			ICase objCase = (ICase)CompList.GetByID(m_APCase);
			if (m_AllPaymentList != null && objCase != null 
				&& objCase.CaseKey > 1)
			{
				int nEscrowContactKey = (int) GetStateValue(m_ContactKey);
				// Filter collections passed to the escrow account load: the And set picks escrow
				// accounts, the Or set restricts them to those held by the selected contact.
				DBOperativeCollection objAnd = new DBOperativeCollection();
				DBOperativeCollection objOr = new DBOperativeCollection();
                
				if (nEscrowContactKey!=1)
				{
					ICaseContact objSelectedCaseContact = Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseContact", null, CurrentUser) as ICaseContact;
					if (objSelectedCaseContact != null)
					{
						objSelectedCaseContact.CaseContactKey = nEscrowContactKey;
						result += objSelectedCaseContact.LoadByKey();
						if (result.IsSuccess)
						{
							objAnd.Add(new Welririx.Core.Data.IDOperativeByCommonID("Resources", "EscrowAccount"));
                            
							// The account holder is compared with the contact's ContactKey, not
							// with the CaseContactKey stored in state.
							objOr.Add(new Welririx.Core.Data.IDOperativeByCommonID("Resources", "EscrowAccount.AccountHolder", ComparisonOperator.Equals, objSelectedCaseContact.Contact.ContactKey));
                        
						}
					}
				}

				if (!CurrentUser.HasPurchasedServerLicense("CDR Billing")) 
				{
					// update fee payment component from database
					IFeePayment objPayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);
					if (objPayment != null)
					{
						// remove old payment from payment list
						CompList.Remove(objPayment, m_FEEPAYMENT);
						// instantiate new fee payment
						objPayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
						if (objPayment != null)
						{
							// add new payment to the payment list
							CompList.Add(objPayment, m_FEEPAYMENT);
							if (nEscrowContactKey!=1) 
							{
								IEscrowAccountCollection objEscrowAccountCollection = (IEscrowAccountCollection)CompList.GetByID(m_EscrowAccountCollection);
								if (objEscrowAccountCollection!=null) 
								{
									// If the escrow load fails or returns no accounts, the code
									// falls through to the cash default below and the modal window
									// result replaces the failure.
									result = objEscrowAccountCollection.Load(objAnd, objOr);
									if (result.IsSuccess && objEscrowAccountCollection.Count > 0) 
									{
										objPayment.PaymentMethod = ApplicationPaymentMethod.Escrow;
										// The payment is tied to the case's application so it
										// applies to that application's fees.
										objPayment.Application.ApplicationKey = objCase.Application.ApplicationKey;
										SaveStateValue(m_Action, "AddPayment");
										result = OpenModalWindow(PagePath + "/" + "CaseFeePaymentDetail.aspx", 600, 406, "Create Fee Payment");

										AddCurrentPage("CaseFeePaymentDetail.aspx");
										// Returning here skips the cash default below, so the
										// detail page opens only once.
										return result;
									}
								}
							}
							objPayment.PaymentMethod = ApplicationPaymentMethod.Cash;
							objPayment.Application.ApplicationKey = objCase.Application.ApplicationKey;
							SaveStateValue(m_Action, "AddPayment");
							result = OpenModalWindow(PagePath + "/" + "CaseFeePaymentDetail.aspx", 600, 406, "Create Fee Payment");

							AddCurrentPage("CaseFeePaymentDetail.aspx");
						}
					}
				}
				else
				{
					// update fee payment component from database
					IPayment objPayment = (IPayment)CompList.GetByID(m_FEEPAYMENT);
					if (objPayment != null)
					{
						// remove old payment from payment list
						CompList.Remove(objPayment, m_FEEPAYMENT);
						// instantiate new fee payment
						objPayment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
						if (objPayment != null)
						{
							// add new payment to the payment list
							CompList.Add(objPayment, m_FEEPAYMENT);
							if (nEscrowContactKey!=1) 
							{
								IEscrowAccountCollection objEscrowAccountCollection = (IEscrowAccountCollection)CompList.GetByID(m_EscrowAccountCollection);
								if (objEscrowAccountCollection!=null) 
								{
									result = objEscrowAccountCollection.Load(objAnd, objOr);
									if (result.IsSuccess && objEscrowAccountCollection.Count > 0) 
									{
										objPayment.Method = "ESCROW";
										// Billing payments attach to the application's billing
										// account rather than to the application itself.
										objPayment.Account.AccountKey = objCase.Application.Account;
										SaveStateValue(m_Action, "AddPayment");
										result = OpenModalWindow(PagePath + "/" + "CaseFeePaymentDetailBilling.aspx", 600, 406, "Create Fee Payment");

										AddCurrentPage("CaseFeePaymentDetailBilling.aspx");
										return result;
									}
								}
							}
							objPayment.Method = "CASH";
							objPayment.Account.AccountKey = objCase.Application.Account;
							SaveStateValue(m_Action, "AddPayment");
							result = OpenModalWindow(PagePath + "/" + "CaseFeePaymentDetailBilling.aspx", 600, 406, "Create Fee Payment");

							AddCurrentPage("CaseFeePaymentDetailBilling.aspx");
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// show the requested row
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public Result OnFeePaymentChangeRow(Object key)
		{
			Result result = Result.Success;
			try
			{				
				// retrieve detail form the payment collection
				GetFeePayment((int)key);

				SaveStateValue(m_Action, "EditPayment");

				if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					string detailViewUrl = "/CaseFeePaymentDetail.aspx";/* add cdr payment detail view for CASE */
					
					OpenModalWindow(PagePath + detailViewUrl, 600, 396, "Edit Fee Payment");

					AddCurrentPage("CaseFeePaymentDetail.aspx");
				}
				else
				{
					string detailViewUrl = "/CaseFeePaymentDetailBilling.aspx";/* add cdr payment detail view for CASE */
					
					OpenModalWindow(PagePath + detailViewUrl, 600, 396, "Edit Fee Payment");

					AddCurrentPage("CaseFeePaymentDetailBilling.aspx");
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// delete the payment using the grid deleted keys
		/// </summary>
		/// <returns></returns>
		public void OnFeePaymentDeleteRow()
		{
			// deleted by accessing the state delete keys property
			GridState grid = (GridState)GetControlValue("gFeePayments");
			if (grid != null && grid.DeletedKeys != null)
			{
				int nKey = 0;
				nKey = (int)grid.DeletedKeys[0];
				if (nKey > 0)
				{
					DeleteFeePayment(nKey);
				}
			}
		}

		/// <summary>
		/// Shows the detail sub-view for the working payment's method; Credit and Debit share one
		/// view, and a method with no branch, such as None, leaves the current view unchanged.
		/// </summary>
		public void OnPaymentMethodSelect()
		{

			IFeePayment objFeePayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);

			if (objFeePayment != null)
			{
				if (objFeePayment.PaymentMethod == ApplicationPaymentMethod.Cash)
				{
					SwapView("uccFeePaymentSwap", PagePath + "/" + "CaseFeePaymentDetailCash.ascx");
					base.PerformToWindow=true;
				}
				else if (objFeePayment.PaymentMethod == ApplicationPaymentMethod.Credit
					|| objFeePayment.PaymentMethod == ApplicationPaymentMethod.Debit)
				{
					SwapView("uccFeePaymentSwap", PagePath + "/" + "CaseFeePaymentDetailCreditDebit.ascx");
					base.PerformToWindow=true;
				}
				else if (objFeePayment.PaymentMethod == ApplicationPaymentMethod.Check)
				{
					SwapView("uccFeePaymentSwap", PagePath + "/" + "CaseFeePaymentDetailCheck.ascx");
					base.PerformToWindow=true;
				}
				else if (objFeePayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
				{
					
					SwapView("uccFeePaymentSwap", PagePath + "/" + "CaseFeePaymentDetailEscrow.ascx");
					base.PerformToWindow=true;
				}
				else if (objFeePayment.PaymentMethod == ApplicationPaymentMethod.Miscellaneous)
				{
					SwapView("uccFeePaymentSwap", PagePath + "/" +  "CaseFeePaymentDetailMisc.ascx");
					base.PerformToWindow=true;
				}
			}
		}

		/// <summary>
		/// Billing counterpart, comparing upper-cased method strings; a string matching no branch
		/// leaves the view as it is.
		/// </summary>
		public void OnPaymentMethodSelectBilling()
		{

			IPayment objFeePayment = (IPayment)CompList.GetByID(m_FEEPAYMENT);

			if (objFeePayment != null)
			{
				if (objFeePayment.Method.ToUpper() == "CASH")
				{
					SwapView("uccFeePaymentSwap", PagePath + "/" + "CaseFeePaymentDetailCashBilling.ascx");
					base.PerformToWindow=true;
				}
				else if (objFeePayment.Method.ToUpper() == "CREDIT" 
					|| objFeePayment.Method.ToUpper() == "DEBIT")
				{
					SwapView("uccFeePaymentSwap", PagePath + "/" + "CaseFeePaymentDetailCreditDebitBilling.ascx");
					base.PerformToWindow=true;
				}
				else if (objFeePayment.Method.ToUpper() == "CHECK")
				{
					SwapView("uccFeePaymentSwap", PagePath + "/" + "CaseFeePaymentDetailCheckBilling.ascx");
					base.PerformToWindow=true;
				}
				else if (objFeePayment.Method.ToUpper() == "ESCROW")
				{
					
					SwapView("uccFeePaymentSwap", PagePath + "/" + "CaseFeePaymentDetailEscrowBilling.ascx");
					base.PerformToWindow=true;
				}
				else if (objFeePayment.Method.ToUpper() == "MISCELLANEOUS")
				{
					SwapView("uccFeePaymentSwap", PagePath + "/" +  "CaseFeePaymentDetailMiscBilling.ascx");
					base.PerformToWindow=true;
				}
			}
		}

		/// <summary>
		/// Moves the working payment into the session list. Escrow payments are checked first: the
		/// amount must not exceed the current balance stored by GetSelectedEscrowAccount, a new
		/// payment may not reuse an account already in the list, and the account is loaded by its
		/// number. Then fields of other methods are blanked, expired cards are refused, and the
		/// values are copied into a fresh payment that is added or merged. The grid and totals are
		/// refreshed even when a check fails late.
		/// </summary>
		public Result OnPaymentSave()
		{
			Result result = Result.Success;
            
			if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				IFeePayment objNewPayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);
				IFeePayment objPayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
                
				if (objNewPayment != null && m_AllPaymentList != null && objPayment != null)
				{
					// Check for Valid Escrow Account Amount
					if (objNewPayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
					{
						if (((result.IsSuccess) && (!result.IsNoDataFound)))
						{
							// Check the Current Balance
							if (objNewPayment.PaymentAmount > decimal.Parse(GetStateValue(m_EscrowCurrentBalance).ToString()))
							{
								OpenMessageBox("Payment is over the escrow current balance.");
								return result;
							}
						
							// Check for Duplicate Escrow Accounts
							ComponentList objPaymentList = (ComponentList)GetStateValue(m_AllPayments);
							// In edit mode the duplicate check is skipped, so an edited escrow
							// payment is not refused for using its own account.
							if (GetStateValue(m_Action).ToString() != "EditPayment" && objPaymentList != null && objPaymentList.Count > 0)
							{
								foreach(DictionaryEntry objDictionaryEntry in objPaymentList)
								{
									IFeePayment objPaymentEntry = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
								
									if (objPaymentEntry != null)
									{
										objPaymentEntry = (IFeePayment)objDictionaryEntry.Value;
										if (objPaymentEntry != null && objPaymentEntry.EscrowAccount.AccountNumber == ((String)GetStateValue(m_EscrowAccountID)))
										{
											OpenMessageBox("Escrow account already used for payment.");
											return result;
										}
									}
								}
							}

							IEscrowAccount objEscrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount",null,CurrentUser);
							if (objEscrowAccount != null)
							{
								objEscrowAccount.AccountNumber = GetStateValue(m_EscrowAccountID).ToString();
								// LoadByID loads the escrow account by the account number just
								// set.
								result += objEscrowAccount.LoadByID();
							}
							if (result.IsSuccess)
							{
								objNewPayment.EscrowAccount = objEscrowAccount;
							}
						}
						else
						{
							return result;
						}
					}

					// cleanup old data, leave payment key
					CleanupPaymentData();

					bool bCardExpired = false;
					// Only credit and debit payments with a real expiry date are refused: a card
					// that expired yesterday shows the localized "CardExpired" message and nothing
					// is saved, while the unset date of a cash payment (year 1) passes.
					if (objNewPayment.CardExpirationDate <= DateTime.Now)
					{
						DateTime dtTemp = objNewPayment.CardExpirationDate;
						if (dtTemp.Year > 1)
						{
							if (objNewPayment.PaymentMethod == ApplicationPaymentMethod.Credit
								|| objNewPayment.PaymentMethod == ApplicationPaymentMethod.Debit)
							{
								string sMsg = NullDefault.StringDefault;
								result += ServerApplication.Strings.LoadLocalString(ref sMsg, this, "CardExpired");
								OpenMessageBox(sMsg);
								bCardExpired = true;
							}							
						}
					}
              
					if (!bCardExpired)
					{
						// copy new payment values to payment
						objPayment.CopyFrom(objNewPayment);
						objPayment.TakenBy = CurrentUser.Employee;
						// A key below 1 marks an unsaved payment and gets the next counter value:
						// with the counter at 3 the payment gets key 4.
						if (objPayment.PaymentKey < 1)
						{
							objPayment.PaymentKey = (int)GetStateValue(m_PaymentKey) + 1;
						}
                
						// After CopyFrom both keys match unless one was just assigned, so
						// differing keys mean a new payment and equal keys mean an edit of an
						// entry copied in by GetFeePayment.
						if (objPayment.PaymentKey != objNewPayment.PaymentKey)
						{
							// new payment
							if (m_AllPaymentList.GetByID(objPayment.PaymentKey.ToString()) == null)
							{
								// A positive return counts as added; only then is the working
								// payment cleared and the counter advanced to the new key, so a
								// failed add does not use up a key.
								int nRet = m_AllPaymentList.Add(objPayment, objPayment.PaymentKey.ToString());
								if (nRet > 0)
								{
									objNewPayment.Clear();
									SaveStateValue(m_PaymentKey, objPayment.PaymentKey);
								}
							}
							else
							{
								// A key already in the list is refused with a message and the list
								// stays as it was.
								string sMsg = objPayment.PaymentMethod + " payment already exists";
								OpenMessageBox(sMsg);
							}
						}
						else
						{
							// update payment
							UpdateFeePayment(objPayment.PaymentKey);
						}
					}
				}
				LoadPaymentGrid();
			}
			else
			{
				IPayment objNewPayment = (IPayment)CompList.GetByID(m_FEEPAYMENT);
				IPayment objPayment = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
                
				if (objNewPayment != null && m_AllPaymentList != null && objPayment != null)
				{
					// Check for Valid Escrow Account Amount
					if (objNewPayment.Method.ToUpper() == "ESCROW")
					{
						if (((result.IsSuccess) && (!result.IsNoDataFound)))
						{
							// Check the Current Balance
							if (objNewPayment.Amount > decimal.Parse(GetStateValue(m_EscrowCurrentBalance).ToString()))
							{
								OpenMessageBox("Payment is over the escrow current balance.");
								return result;
							}
						
							// Check for Duplicate Escrow Accounts
							ComponentList objPaymentList = (ComponentList)GetStateValue(m_AllPayments);
							if (GetStateValue(m_Action).ToString() != "EditPayment" && objPaymentList != null && objPaymentList.Count > 0)
							{
								foreach(DictionaryEntry objDictionaryEntry in objPaymentList)
								{
									IPayment objPaymentEntry = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
								
									if (objPaymentEntry != null)
									{
										objPaymentEntry = (IPayment)objDictionaryEntry.Value;
										if (objPaymentEntry != null && objPaymentEntry.EscrowAccount != null && objPaymentEntry.EscrowAccount.AccountNumber == ((String)GetStateValue(m_EscrowAccountID)))
										{
											OpenMessageBox("Escrow account already used for payment.");
											return result;
										}
									}
								}
							}

							IEscrowAccount objEscrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount",null,CurrentUser);
							if (objEscrowAccount != null)
							{
								objEscrowAccount.AccountNumber = GetStateValue(m_EscrowAccountID).ToString();
								result += objEscrowAccount.LoadByID();
							}
							if (result.IsSuccess)
							{
								objNewPayment.EscrowAccount = objEscrowAccount;
							}
						}
						else
						{
							return result;
						}
					}

					// cleanup old data, leave payment key
					CleanupPaymentData();

					bool bCardExpired = false;
					if (objNewPayment.CardExpirationDate <= DateTime.Now)
					{
						if (objNewPayment.CardExpirationDate.Year > 1)
						{
							if (objNewPayment.Method.ToUpper() == "CREDIT"
								|| objNewPayment.Method.ToUpper() == "DEBIT")
							{
								string sMsg = NullDefault.StringDefault;
								result += ServerApplication.Strings.LoadLocalString(ref sMsg, this, "CardExpired");
								OpenMessageBox(sMsg);
								bCardExpired = true;
							}							
						}
					}
              
					if (!bCardExpired)
					{
						// copy new payment values to payment
						objPayment.CopyFrom(objNewPayment);
						objPayment.ReceivedBy = CurrentUser.Employee;
						// In the billing branch a key of exactly 1 also counts as unassigned and
						// is replaced by counter plus one.
						if (objPayment.PaymentKey <= 1)
						{
							objPayment.PaymentKey = (int)GetStateValue(m_PaymentKey) + 1;
						}
                
						if (objPayment.PaymentKey != objNewPayment.PaymentKey)
						{
							// new payment
							if (m_AllPaymentList.GetByID(objPayment.PaymentKey.ToString()) == null)
							{
								int nRet = m_AllPaymentList.Add(objPayment, objPayment.PaymentKey.ToString());
								if (nRet > 0)
								{
									objNewPayment.Clear();
									SaveStateValue(m_PaymentKey, objPayment.PaymentKey);
								}
							}
							else
							{
								string sMsg = objPayment.Method + " payment already exists";
								OpenMessageBox(sMsg);
							}
						}
						else
						{
							// update payment
							UpdateFeePayment(objPayment.PaymentKey);
						}
					}
				}
				LoadBillingPaymentGrid();
			}
			// set total amounts
			SetTotalFields();

			return result;
		}

		/// <summary>
		/// Validates the supervisor approval page. The user name must be given, the user must load,
		/// the employee must be a supervisor with the "Fee Escrow NSF Override" access right, and
		/// the password must match. Each failure writes a message next to its control. Only when
		/// every check passes and the result is a success does the modal close and route to
		/// OnFeePaymentSave.
		/// </summary>
		public Result OnApproval() 
		{
			Result result = Result.Success;
			bool isValid = true;
			// validate panel controls
			if (ValidatePageControls())
			{
				ISupervisorApproval objSupervisorApproval = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);
				if (objSupervisorApproval != null)
				{
					// A blank or single-space user name is refused; the approval needs a supervisor.
					if ((objSupervisorApproval.Supervisor.UserName.Length > 0) && (objSupervisorApproval.Supervisor.UserName.CompareTo(" ") != 0))                    
					{
						// If the user cannot be loaded, isValid stays true but the failed result
						// keeps the modal open.
						result = objSupervisorApproval.Supervisor.Load();
						if (result.IsSuccess)
						{
							if (!objSupervisorApproval.Supervisor.Employee.IsSupervisor)
							{
								SetValidationMessage("ebUserName", "This user name does not belong to a supervisor");
								isValid = false;
							}
                                //access right
							else
							{
								bool acc = objSupervisorApproval.Supervisor.HaveAccRight("CDR/Code Enforcement/Supervisor Approval/Fee Escrow NSF Override");
								if (!acc)
								{
									SetValidationMessage("ebUserName", "This supervisor does not have access right.");
									isValid = false;
								}
								else
								{
									// get the supervisor password
									string sPassword = GetControlValue<string>("ebPassword");
									// bMatch starts true, so a failed comparison call leaves it
									// true; the failed result then keeps the modal open instead.
									bool bMatch = true;

									// check if passwords match
									result += objSupervisorApproval.Supervisor.ComparePassword(sPassword, ref bMatch);
									if (result.IsSuccess && !bMatch)
									{
										SetValidationMessage("ebPassword", "Invalid Password");
										isValid = false;
									}
								}
							}
						}
					}
					else
					{
						SetValidationMessage("ebUserName", "A supervisor user name is required");
						isValid = false;
					}
					if (result.IsSuccess)
					{
						if (isValid)
							result = this.CloseModalView("OnFeePaymentSave");
					}
				}
			}
			return result;
		}


		/// <summary>
		/// save payment to payment list and closes the modal window
		/// </summary>
		/// <returns></returns>
		public Result OnFeePaymentDetailSave()
		{
			Result result = Result.Success;
			IFeePayment objFeePayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);
			if (objFeePayment != null && objFeePayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
			{
				result += GetSelectedEscrowAccount();
			}

			// The detail modal closes only when an escrow selection was valid. Other payments
			// are not checked against the escrow grid.
			if (!result.IsNoDataFound)
			{
				result += this.CloseModalView("OnPaymentSave");
			}
			
			return result;
		}
		
		/// <summary>
		/// close the payment detail modal window
		/// </summary>
		/// <returns></returns>
		public Result OnFeePaymentDetailClose()
		{
			return this.CloseModalView("OnFeePaymentClose");  
		}

		/// <summary>
		/// Pushes the payment page again so GetCurrentPage reports it after the modal closes.
		/// </summary>
		public void OnFeePaymentClose()
		{
			AddCurrentPage("CaseFeePayment.aspx");
		}

		/// <summary>
		/// Blanks the card, check or escrow fields that do not belong to the working payment's
		/// method, so the copy stored in the list carries only relevant details. An escrow payment
		/// also has the stored escrow balances reset to zero, which is why OnPaymentSave calls this
		/// after its balance check. A payment with no method is left untouched.
		/// </summary>
		private void CleanupPaymentData()
		{
			if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				IFeePayment objFeePayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);
				if (objFeePayment != null && objFeePayment.PaymentMethod != ApplicationPaymentMethod.None)
				{
					// clear extraneous data
					DateTime dtNull = DateTime.MinValue;
					switch (objFeePayment.PaymentMethod)
					{
						case ApplicationPaymentMethod.Cash:
							objFeePayment.CardAuthorization = "";
							objFeePayment.CardBank = "";
							objFeePayment.CardExpirationDate = dtNull;
							objFeePayment.CardholderName = "";
							objFeePayment.CardNumber = "";
							objFeePayment.CardType = "";
							objFeePayment.CheckAccountholderName = "";
							objFeePayment.CheckIssuingBank = "";
							objFeePayment.CheckNumber = "";
							objFeePayment.CheckwriterID = "";
							break;
						case ApplicationPaymentMethod.Check:
							objFeePayment.CardAuthorization = "";
							objFeePayment.CardBank = "";
							objFeePayment.CardExpirationDate = dtNull;
							objFeePayment.CardholderName = "";
							objFeePayment.CardNumber = "";
							objFeePayment.CardType = "";
							objFeePayment.EscrowAccount.AccountNumber = "";
							break;
						case ApplicationPaymentMethod.Credit:
						case ApplicationPaymentMethod.Debit:
							objFeePayment.CheckAccountholderName = "";
							objFeePayment.CheckIssuingBank = "";
							objFeePayment.CheckNumber = "";
							objFeePayment.CheckwriterID = "";
							objFeePayment.EscrowAccount.AccountNumber = "";
							break;
						case ApplicationPaymentMethod.Escrow:
							objFeePayment.CardAuthorization = "";
							objFeePayment.CardBank = "";
							objFeePayment.CardExpirationDate = dtNull;
							objFeePayment.CardholderName = "";
							objFeePayment.CardNumber = "";
							objFeePayment.CardType = "";
							objFeePayment.CheckAccountholderName = "";
							objFeePayment.CheckIssuingBank = "";
							objFeePayment.CheckNumber = "";
							objFeePayment.CheckwriterID = "";
							SaveStateValue(m_EscrowCurrentBalance, 0);
							SaveStateValue(m_EscrowAvailableBalance, 0);
							SaveStateValue(m_EscrowMinimumBalance, 0);
							break;
					}
				}
			}
			else
			{
				IPayment objFeePayment = (IPayment)CompList.GetByID(m_FEEPAYMENT);
				if (objFeePayment != null && objFeePayment.Method != "None")
				{
					DateTime dtNull = DateTime.MinValue;
					switch (objFeePayment.Method)
					{
						case "CASH":
							objFeePayment.CardAuthorization = "";
							objFeePayment.CardBank = "";
							objFeePayment.CardExpirationDate = dtNull;
							objFeePayment.CardholderName = "";
							objFeePayment.CardNumber = "";
							objFeePayment.CardType = "";
							objFeePayment.CheckAccountholderName = "";
							objFeePayment.CheckIssuingBank = "";
							objFeePayment.CheckNumber = "";
							objFeePayment.CheckwriterID = "";
							objFeePayment.EscrowAccount = null;
							break;
						case "CHECK":
							objFeePayment.CardAuthorization = "";
							objFeePayment.CardBank = "";
							objFeePayment.CardExpirationDate = dtNull;
							objFeePayment.CardholderName = "";
							objFeePayment.CardNumber = "";
							objFeePayment.CardType = "";
							objFeePayment.EscrowAccount = null;
							break;
						case "CREDIT":
						case "DEBIT":
							objFeePayment.CheckAccountholderName = "";
							objFeePayment.CheckIssuingBank = "";
							objFeePayment.CheckNumber = "";
							objFeePayment.CheckwriterID = "";
							objFeePayment.EscrowAccount = null;
							break;
						case "ESCROW":
							objFeePayment.CardAuthorization = "";
							objFeePayment.CardBank = "";
							objFeePayment.CardExpirationDate = dtNull;
							objFeePayment.CardholderName = "";
							objFeePayment.CardNumber = "";
							objFeePayment.CardType = "";
							objFeePayment.CheckAccountholderName = "";
							objFeePayment.CheckIssuingBank = "";
							objFeePayment.CheckNumber = "";
							objFeePayment.CheckwriterID = "";
							SaveStateValue(m_EscrowCurrentBalance, 0);
							SaveStateValue(m_EscrowAvailableBalance, 0);
							SaveStateValue(m_EscrowMinimumBalance, 0);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Records each session payment's PrimaryKey under its list key before the payment
		/// transaction, so a rollback can put back the keys the payments held before.
		/// </summary>
		private Dictionary<string, int> BackupOldFeePayKeys()
		{
			Dictionary<string, int> d = new Dictionary<string, int>();
			foreach (DictionaryEntry de in m_AllPaymentList)
			{
				d.Add(de.Key.ToString(), (int)((IComponent)de.Value).PrimaryKey);
			}
			return d;
		}

		/// <summary>
		/// A list key missing from the backup leaves pk at zero from TryGetValue, and only positive
		/// keys are restored.
		/// </summary>
		private void RestoreOldFeePayKeys(Dictionary<string, int> oldKeys)
		{
			int pk;
			foreach (DictionaryEntry de in m_AllPaymentList)
			{
				oldKeys.TryGetValue(de.Key.ToString(), out pk);
				if (pk > 0)
				{
					((IComponent)de.Value).PrimaryKey = pk;
				}
			}
		}

		#region CDRBilling Pay

		/// <summary>
		/// Billing checks before saving. Every selected fee must share one billing account. If the
		/// fees belong to an account other than their application's, at least one payment is
		/// required, that account is loaded, every payment is moved to it, and a confirmation
		/// naming its number is always shown. Otherwise a payment is required whenever there are
		/// selected fees and an overpayment balance, and the save either proceeds or asks for
		/// confirmation. The box offers OK, Info and Cancel and reports to
		/// OnConfirmBillingMessageBoxClosed.
		/// </summary>
		private Result OnFeeBillingPaymentPriorSave()
		{
			Result result = Result.Success;
			decimal balanceAmt = 0.0m;
			String confirmationMessage = null;
			IEnumerable<IFee> allSelectedFees = this.m_AllSelectedFeesList.ToList().OfType<IFee>();

			// check each selected fee's billing account key - should all be the same - otherwise shoot them
			if (allSelectedFees.Select(x => x.AccountKey).Distinct().Count() > 1)
			{
				result = this.OpenMessageBox(this.LoadLocalString("CannotPayFeesFromCurrentAndPriorAccount"));	
			}
			else
			{
				// if we have any prior billing account fees selected - we need to add a payment to the
				// payment collection that has these prior selected billing account fees' billing account
				// NOTE: the payment cannot be changed to a different billing account and therefore this payment
				// and any payments after this one on the list, will be tried to be applied/allocated to fees on
				// the prior billing account.
				if (allSelectedFees.Any(x => x.AccountKey != x.Application.Account))
				{
					// no payments in the payment collection of which we need one to set the prior account
					if (this.m_AllPaymentList.ToList().Count == 0)
					{
						return this.OpenMessageBox(this.LoadLocalString("PaymentRequiredForPriorAccountFees"));
					}

					// setting up our prior account
					IAccount priorAccountForHoldingPaymentInfo = this.NewComponent<IAccount>();
					// All selected fees share one account by the check above, so the first fee's
					// account stands for all of them.
					priorAccountForHoldingPaymentInfo.AccountKey = allSelectedFees.First().AccountKey;
					result = priorAccountForHoldingPaymentInfo.Load();

					// setting up all existing payments to be on the prior account (wasn't queried) so
					// although we would like the cashier to use escrow payments - they will NOT be able to
					// because the prior account so far as we know will not have an existing escrow account
					foreach (IComponent payComponent in this.m_AllPaymentList.ToList())
					{
						if (payComponent is IPayment)
						{
							((IPayment)payComponent).Account.AccountKey = priorAccountForHoldingPaymentInfo.AccountKey;
						}
					}

					balanceAmt = (decimal)this.GetStateValue(CaseFeePayApplet.m_BalanceAmt);
					// A negative balance means overpaid and a balance above 0.005 means underpaid.
					// A balance of 0.004 counts as settled and falls to the general prior-account
					// message.
					if (this.m_AllPaymentList.Count > 0 && balanceAmt < 0.0m && this.m_TotalSelectedFees != 0.0m)
					{
						confirmationMessage = this.LoadLocalString("PayConfirmOverPriorBillingAccount", priorAccountForHoldingPaymentInfo.Number);
					}
					else if (this.m_AllPaymentList.Count > 0 && balanceAmt > 0.005m && this.m_TotalSelectedFees != 0.0m)
					{
						confirmationMessage = this.LoadLocalString("PayConfirmUnderPriorBillingAccount", priorAccountForHoldingPaymentInfo.Number);
					}
					else 
					{
						confirmationMessage = this.LoadLocalString("PayFeesForPriorAccount", priorAccountForHoldingPaymentInfo.Number);
					}
				}
				else
				{
					// just check here that if we don't have any payments - we have $0 in over payments - this check
					// is made on the server as well but we'd like a quick feedback here
					ICase objCase = (ICase)CompList.GetByID(m_APCase);
					decimal dmOverpayments = 0.0m;
					objCase.Application.GetOverpaymentBalance(ref dmOverpayments, CDRProductFamily.Fee);
					if (this.m_AllPaymentList.Count == 0 && this.m_TotalSelectedFees != 0.0m && dmOverpayments != 0.0m)
					{
						return this.OpenMessageBox(this.LoadLocalString("PaymentRequiredNotOnlyOverpayment"));
					}

					balanceAmt = (decimal)this.GetStateValue(CaseFeePayApplet.m_BalanceAmt);
					// The same over and under thresholds apply here; a balance within tolerance
					// skips confirmation and saves at once, or asks for supervisor approval first.
					if (this.m_AllPaymentList.Count > 0 && balanceAmt < 0.0m && this.m_TotalSelectedFees != 0.0m)
					{
						confirmationMessage = this.LoadLocalString("PayConfirmOver");
					}
					else if (this.m_AllPaymentList.Count > 0 && balanceAmt > 0.005m && this.m_TotalSelectedFees != 0.0m)
					{
						confirmationMessage = this.LoadLocalString("PayConfirmUnder");
					}
					else if (!this.CheckEscrowPaymentApproval())
					{
						result = this.OnFeePaymentSave();
					}
					else
					{
						result = this.OpenSupervisorApprovalWindow();
					}
				}
			}
			if (result.IsSuccess && confirmationMessage != null && confirmationMessage.Length > 0)
			{
				this.OpenMessageBox(confirmationMessage, CmdShowMessageBox.MessageBoxType.OkCancel, 
					"Pay Fee Confirm Message", "", new EventDelegate(OnConfirmBillingMessageBoxClosed), 
					new CmdShowMessageBox.MessageBoxButton[] {CmdShowMessageBox.MessageBoxButton.OK, CmdShowMessageBox.MessageBoxButton.Info, CmdShowMessageBox.MessageBoxButton.Cancel});
			}

			return result;
		}

		/// <summary>
		/// OK continues with the save or the supervisor approval window; Cancel pushes the payment
		/// page again; any other button, such as Info, does nothing.
		/// </summary>
		public Result OnConfirmBillingMessageBoxClosed(params Object[] args)
		{
			Result result = Result.Success;
			string sButtonPressed = "";

			if (args != null && args.Length > 0)
			{
				sButtonPressed = args[0].ToString();
				if (sButtonPressed == CmdShowMessageBox.MessageBoxButton.OK.ToString())
				{
					if (!this.CheckEscrowPaymentApproval())
					{
						result = this.OnFeePaymentSave();
					}
					else
					{
						result = this.OpenSupervisorApprovalWindow();
					}
				}
				else if (sButtonPressed == CmdShowMessageBox.MessageBoxButton.Cancel.ToString())
				{
					this.OnModalWindowClose();
				}
			}
			return result;
		}

		/// <summary>
		/// Applies the session payments inside the "PayFee" transaction: it reloads the case,
		/// applies payments, stamps the last activity time and updates the case, then commits.
		/// ProcessNextState runs after the commit, so its failure cannot roll back the payments. On
		/// success the components are cleared and the view closes. On any failure before commit, or
		/// an exception, the transaction is rolled back and payment keys are restored.
		/// </summary>
		public Result OnFeePaymentSave()
		{
			Result result = Result.Success;

			ICase objCase = (ICase)CompList.GetByID(m_APCase);
			if (objCase != null)
			{
				// Taken before the transaction starts, so the keys reflect the state before any
				// payment was applied.
				Dictionary<string, int> backedUpFeePayKeys = BackupOldFeePayKeys();

				// start transaction
				result += objCase.BeginTransaction("PayFee");
				if (result.IsSuccess)
				{
					try
					{
						// The case is reloaded inside the transaction so the update below works on
						// current data.
						result = objCase.LoadByKey();
						if (result.IsSuccess)
						{
							result += SaveRegularPayments();
						}
						// update case to record last activity, which will trigger lastupdated button to
						// be highlighted in GetButtonCountBatch since that is done BEFORE the update
						if (result.IsSuccess)
						{
							objCase.LastActivityDateTime = ServerApplication.GetDateNow();
							result += objCase.Update();
						}
						if (result.IsSuccess)
						{
							result += objCase.CommitTransaction("PayFee");
							if (result.IsSuccess && result.Code != Result.NoDataFound.Code)
							{
								result += objCase.ProcessNextState();
							}

							if (result.IsSuccess)
							{
								// delete the payment components to all GetButtons to update considering
								// having made payments
								CompList.Clear();
							
								result = CloseView(true, "Save");
							}
						}
						else
						{
							objCase.RollBackTransaction("PayFee");
							RestoreOldFeePayKeys(backedUpFeePayKeys);
							// NoPaymentEntered is replaced by a fresh result because
							// SaveRegularPayments has already shown its message, so no second
							// error is raised.
							if (result.Code == ResultCodesApplet.NoPaymentEntered)
							{
								result = new Result();
							}
						}
					}
					catch (Exception ex)
					{
						result += objCase.RollBackTransaction("PayFee");
						RestoreOldFeePayKeys(backedUpFeePayKeys);
						OpenErrorBox(ex);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Applies payments to the selected regular fees when there is a payment, a nonzero
		/// overpayment balance or a discounted fee. With none of these and a positive fee total it
		/// shows a message and returns the NoPaymentEntered error. At-cost fees are then paid only
		/// when that check passed, at-cost fees are selected, and the application has nonzero
		/// deposits.
		/// </summary>
		private Result SaveRegularPayments()
		{
			Result result = Result.Success;
			decimal dmOverpayments = 0.0m;
			bool bPayments = true;
			bool isDiscounted = (bool)GetStateValue(m_DiscountCheck);

			ICase objCase = (ICase)CompList.GetByID(m_APCase);
			ICaseContact objCaseContact = (ICaseContact)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseContact",null,CurrentUser);
			ISupervisorApproval objSupervisorApproval = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);
			
			if (objCase != null && objCaseContact != null && objSupervisorApproval != null)
			{
				// The overpayment balance is only looked up for a loaded application, meaning a
				// key above 1.
				if (objCase != null && objCase.Application.ApplicationKey > 1)
				{
					objCase.Application.GetOverpaymentBalance(ref dmOverpayments, CDRProductFamily.Fee);
				}

				objCaseContact.CaseContactKey = (int)GetStateValue(m_ContactKey);
				if (m_AllPaymentList.Count > 0 || dmOverpayments != 0.0m || isDiscounted)
				{
					// With no regular fees selected, payments are not applied even when some were
					// entered.
					if (m_AllSelectedFeesList.Count > 0)
					{

						result = objCase.ApplyRegularPayments(objCaseContact, 
							m_AllPaymentList, 
							m_AllSelectedFeesList,
							objSupervisorApproval);
					}
				}
				else if (this.m_TotalSelectedFees > 0.0m && this.m_AllSelectedFeesList.Count > 0)
				{
					this.OpenMessageBox("There are no payments entered");
					bPayments = false;
					result = new Result( ResultCodesApplet.NoPaymentEntered, ResultSeverity.Error, "SaveRegularPayment(): no payment entered.");
				}
				
				if (result.IsSuccess)
				{	
					if (bPayments && m_AllAtCostFeesList.Count > 0 
						&& objCase.Application.TotalDeposits != 0.0m)
					{
						result = objCase.PaySelectedAtCostFees(objCaseContact, 
							m_AllAtCostFeesList);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Pay button handler. It needs selected regular or at-cost fees and a selected contact.
		/// With billing, OnFeeBillingPaymentPriorSave takes over. Otherwise escrow payments may not
		/// exceed fees plus overpayment, and the save proceeds directly only when the balance is
		/// settled or at-cost fees meet a deposit balance; other balances ask for confirmation
		/// first.
		/// </summary>
		public Result ConfirmPayment()
		{
			Result result = Result.Success;
			decimal balanceAmt = 0.0m;
			ICase objCase = (ICase)CompList.GetByID(m_APCase);

			if (m_AllSelectedFeesList.Count > 0 || this.m_AllAtCostFeesList.Count > 0)
			{
				result = this.GetSelectedContact();

				if (result.Code != Result.NoDataFound.Code)
				{

					if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						result = this.OnFeeBillingPaymentPriorSave();
					}
					else if (!this.CheckEscrowOverpayment())
					{
						balanceAmt = (decimal)this.GetStateValue(CaseFeePayApplet.m_BalanceAmt);

						// can pay at cost fees against a deposit balance only
						if (balanceAmt == 0.0m && this.m_TotalSelectedFees != 0.0m
							|| this.m_TotalSelectedAtCostFees != 0.0m && objCase.Application.TotalDeposits > 0.0m)
						{
							if (!this.CheckEscrowPaymentApproval())
							{
								result = this.OnFeePaymentSave();
							}
							else
							{
								result = this.OpenSupervisorApprovalWindow();
							}
						}
						else if (this.m_TotalSelectedAtCostFees != 0.0m && objCase.Application.TotalDeposits == 0.0m)
						{
							this.OpenMessageBox("No deposit balance available. Cannot pay atcost fees");
						}
						else
						{
							string sMsg = null;
							if (ServerApplication.Strings != null)
							{
								if (balanceAmt < 0.0m)
								{
									result = ServerApplication.Strings.LoadLocalString(ref sMsg, this, "PayConfirmOver");
								}
								else if (balanceAmt > 0.005m)
								{
									result = ServerApplication.Strings.LoadLocalString(ref sMsg, this, "PayConfirmUnder");
								}
							}
						
							if (result.IsSuccess && sMsg != null && sMsg.Length > 0)
							{
								this.OpenMessageBox(sMsg, CmdShowMessageBox.MessageBoxType.OkCancel, 
									"Pay Fee Confirm Message", "", new EventDelegate(OnConfirmMessageBoxClosed), 
									new CmdShowMessageBox.MessageBoxButton[] {CmdShowMessageBox.MessageBoxButton.OK, CmdShowMessageBox.MessageBoxButton.Info, CmdShowMessageBox.MessageBoxButton.Cancel});
							}
						}
					}
					else
					{
						this.OpenMessageBox("Escrow payments and overpayments cannot be more than the selected fees");						
					}
				}
			}
			else
			{
				this.OpenMessageBox("There are no selected fees");
			}
			return result;
		}

		/// <summary>
		/// Pushes the supervisor page and opens it as a 600 by 600 modal; OnApproval closes it and
		/// routes to OnFeePaymentSave.
		/// </summary>
		public Result OpenSupervisorApprovalWindow()
		{
			Result result = Result.Success;
			AddCurrentPage("CaseFeeSupervisor.aspx");
			result = OpenModalWindow(PagePath + "/" + "CaseFeeSupervisor.aspx", 600, 600, "Supervisor Approval");
			return result;
		}

		/// <summary>
		/// Non-billing confirmation handler: OK saves or asks for supervisor approval, Cancel
		/// pushes the payment page again, other buttons do nothing.
		/// </summary>
		public Result OnConfirmMessageBoxClosed(params Object[] args)
		{
			Result result = Result.Success;
			string sButtonPressed = "";

			if (args != null && args.Length > 0)
			{
				sButtonPressed = args[0].ToString();
				if (sButtonPressed == CmdShowMessageBox.MessageBoxButton.OK.ToString())
				{
					if (!this.CheckEscrowPaymentApproval())
					{
						result = this.OnFeePaymentSave();
					}
					else
					{
						result = this.OpenSupervisorApprovalWindow();
					}
				}
				else if (sButtonPressed == CmdShowMessageBox.MessageBoxButton.Cancel.ToString())
				{
					this.OnModalWindowClose();
				}
			}
			return result;
		}

		/// <summary>
		/// Confirm handler for a modal: billing routes to the prior-account check, otherwise to the
		/// save, or opens supervisor approval when an escrow payment needs it.
		/// </summary>
		public Result OnPayFeeConfirmOK()
		{
			Result result = Result.Success;
			if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				result = this.CloseModalView("OnFeeBillingPaymentPriorSave");
			}
			else if (!this.CheckEscrowPaymentApproval())
			{
				result = CloseModalView("OnFeePaymentSave");
			}
			else
			{
				result = this.OpenSupervisorApprovalWindow();
			}
			return result;
		}

		/// <summary>
		/// Closes the modal and routes to OnModalWindowClose so the payment page is current again.
		/// </summary>
		public Result OnPayFeeConfirmCancel()
		{
			return this.CloseModalView("OnModalWindowClose");
		}

		/// <summary>
		/// Pushes the payment page so InitialLoad treats it as current after a modal closes.
		/// </summary>
		public void OnModalWindowClose()
		{
			AddCurrentPage("CaseFeePayment.aspx");
		}
		/// <summary>
		/// Decides whether escrow payments need supervisor approval. The escrow collection is
		/// emptied and refilled with each account whose available balance is below the payment made
		/// from it: a payment of 200 from an account with 150 available adds that account and sets
		/// the flag. The flag is then dropped when the CDR configuration says escrow payments for
		/// the case's product family need no approval; a missing configuration keeps it.
		/// </summary>
		private bool CheckEscrowPaymentApproval()
		{
			Result result = Result.Success;
			bool status = false;

			ComponentList objPayments = (ComponentList)GetStateValue(m_AllPayments);
			IEscrowAccountCollection objEscrowAccountReqApprovalCollection = (IEscrowAccountCollection)CompList.GetByID(m_EscrowAccountCollection);

			if (objEscrowAccountReqApprovalCollection != null && objPayments != null && objPayments.Count > 0)
			{
				// Clearing drops the contact's accounts loaded earlier by OnFeePaymentAddRow, so
				// the collection ends up holding only accounts that need approval.
				objEscrowAccountReqApprovalCollection.Clear();
				foreach (System.Collections.DictionaryEntry obj in objPayments)
				{
					if(CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						IPayment objBillingPayment = ServerApplication.NewComponent<IPayment>(CurrentUser);
						if (objBillingPayment != null)
						{
							objBillingPayment = (IPayment)obj.Value;
							if (objBillingPayment != null && objBillingPayment.Method.ToUpper() == "ESCROW")
							{
								IEscrowAccount objEscrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount",null,CurrentUser);
								if (objEscrowAccount != null)
								{
									objEscrowAccount.AccountNumber = objBillingPayment.EscrowAccount.AccountNumber;
									result += objEscrowAccount.LoadByID();
									if (result.IsSuccess && objBillingPayment.Amount > objEscrowAccount.AvailableBalance)
									{
										status = true;
										result += objEscrowAccountReqApprovalCollection.Add(objEscrowAccount);
									}
								}
							}
						}
					}
					else
					{
						IFeePayment objPayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
						if (objPayment != null)
						{
							objPayment = (IFeePayment)obj.Value;
							if (objPayment != null && objPayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
							{
								IEscrowAccount objEscrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount",null,CurrentUser);
								if (objEscrowAccount != null)
								{
									objEscrowAccount.AccountNumber = objPayment.EscrowAccount.AccountNumber;
									result += objEscrowAccount.LoadByID();
									if (result.IsSuccess && objPayment.PaymentAmount > objEscrowAccount.AvailableBalance)
									{
										status = true;
										result += objEscrowAccountReqApprovalCollection.Add(objEscrowAccount);
									}
								}
							}
						}
					}
				}
				
				if (result.IsSuccess)
				{
					CompList.Add(objEscrowAccountReqApprovalCollection, m_EscrowAccountCollection);
				}
				
			}
					
			// check if supervisor approval is needed
			if (status) 
			{
				CDRConfig config = (CDRConfig)ServerApplication.ConfigContext.GetConfig("CDR");
				ICase objCase = (ICase)CompList.GetByID(m_APCase);
				if (config != null && !config.PayWithEscrowRequiresApproval(objCase.Application.CDRProductFamily))
					status = false;
			}

			return status;
		}

		/// <summary>
		/// True when escrow payments exceed what they may cover, the selected fees plus the
		/// overpayment balance, which is negative for a credit. With fees of 100, an overpayment of
		/// -30 and escrow payments of 80, the limit is 70, so the result is true.
		/// </summary>
		private bool CheckEscrowOverpayment()
		{
			bool status = false;
			decimal escrowPayments = 0.0m;
			decimal overpayments = 0.0m;

			ComponentList objPayment = (ComponentList)GetStateValue(m_AllPayments);

			ICase objCase = (ICase)CompList.GetByID(m_APCase);
			objCase.Application.GetOverpaymentBalance(ref overpayments, CDRProductFamily.Fee);

			if (objPayment != null && objPayment.Count > 0)
			{
				foreach (System.Collections.DictionaryEntry obj in objPayment)
				{
					IFeePayment objFeePayment = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
					if (objFeePayment != null)
					{
						objFeePayment = (IFeePayment)obj.Value;
						if (objFeePayment != null && objFeePayment.PaymentMethod == ApplicationPaymentMethod.Escrow)
						{
							escrowPayments += objFeePayment.PaymentAmount;
						}
					}
				}
			}
			if (escrowPayments > 0 && (this.m_TotalSelectedFees + overpayments) < escrowPayments)
			{
				status = true;
			}

			return status;
		}

		/// <summary>
		/// Reads the CaseContactKey cell of each selected row of the contacts grid. On a change,
		/// the current key moves to the old key before the new one is stored, and with several
		/// selected rows the last one ends up current. With no row selected it shows a message,
		/// resets the key to 1 and returns NoDataFound; a missing grid returns Success and leaves
		/// the keys unchanged.
		/// </summary>
		private Result GetSelectedContact()
		{
			Result result = Result.Success;
			string gridName = "gContacts";
			if (gridName != null)
			{
				GridState contactGrid = GetControlValue(gridName) as GridState;
				if (contactGrid != null)
				{
					if (contactGrid.SelectedRows.Count > 0)
					{
						foreach (GridState.GridRow aRow in contactGrid.SelectedRows)
						{
							foreach (GridState.GridCell aCell in aRow.Cells)
							{
								if (aCell.Column.ID != null
									&& aCell.Column.Bind.CompareTo("CaseContactKey") == 0)
								{
									int nContactKey = 0;
									nContactKey = int.Parse(aCell.Value.ToString());
									if ((int)GetStateValue(m_ContactKey) != nContactKey)
									{
										this.SaveStateValue(m_ContactKey_old, this.GetStateValue(m_ContactKey));
										this.SaveStateValue(m_ContactKey, nContactKey);
									}
								}
							}
						}
					}
					else
					{
						OpenMessageBox("There is no selected Contact");
						this.SaveStateValue(m_ContactKey, 1);
						return Result.NoDataFound;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Removes every escrow payment from the session list: first it counts them, then it
		/// removes one per pass and leaves the foreach right after each Remove, so no enumeration
		/// continues over a list it has just changed. The list is saved to state after each
		/// removal, then the grid and totals are refreshed.
		/// </summary>
		private Result DeleteEscrowAccount()
		{
			Result result = Result.Success;
			if (m_AllPaymentList != null && m_AllPaymentList.Count > 0)
			{
				int count = 0;
				int counter = 0;
				if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					foreach(System.Collections.DictionaryEntry objDictionaryEntry in m_AllPaymentList)
					{
						IFeePayment objPaymentEntry = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
                    
						if (objPaymentEntry != null)
						{
							objPaymentEntry = (IFeePayment)objDictionaryEntry.Value;
							if (objPaymentEntry != null && objPaymentEntry.PaymentMethod == ApplicationPaymentMethod.Escrow)
							{
								count += 1;
							}
						}
					}
					if (count > 0)
					{
						while (counter < count)
						{
							foreach(System.Collections.DictionaryEntry objDictionaryEntry in m_AllPaymentList)
							{
								IFeePayment objPaymentEntry = (IFeePayment) ServerApplication.NewComponent( "Welririx.CDR.FeePayment", null, CurrentUser );

								if ( objPaymentEntry != null )
								{
									objPaymentEntry = (IFeePayment) objDictionaryEntry.Value;
									if ( objPaymentEntry != null && objPaymentEntry.PaymentMethod == ApplicationPaymentMethod.Escrow)
									{
										m_AllPaymentList.Remove(objPaymentEntry, objPaymentEntry.PaymentKey.ToString());
										this.SaveStateValue(CaseFeePayApplet.m_AllPayments, m_AllPaymentList);
										counter += 1;
										break;
									}
								}
							}
						}
					}
					// refresh the grid
					LoadPaymentGrid();
					
				}
				else
				{
					foreach(System.Collections.DictionaryEntry objDictionaryEntry in m_AllPaymentList)
					{
						IPayment objPaymentEntry = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
                    
						if (objPaymentEntry != null)
						{
							objPaymentEntry = (IPayment)objDictionaryEntry.Value;
							if (objPaymentEntry != null && objPaymentEntry.Method.ToUpper() == "ESCROW")
							{
								count += 1;
							}
						}
					}
					if (count > 0)
					{
						while (counter < count)
						{
							foreach(System.Collections.DictionaryEntry objDictionaryEntry in m_AllPaymentList)
							{
								IPayment objPaymentEntry = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment", null, CurrentUser );

								if ( objPaymentEntry != null )
								{
									objPaymentEntry = (IPayment) objDictionaryEntry.Value;
									if ( objPaymentEntry != null && objPaymentEntry.Method.ToUpper() == "ESCROW")
									{
										m_AllPaymentList.Remove(objPaymentEntry, objPaymentEntry.PaymentKey.ToString());
										this.SaveStateValue(CaseFeePayApplet.m_AllPayments, m_AllPaymentList);
										counter += 1;
										break;
									}
								}
							}
						}
					}
					// refresh the grid
					LoadBillingPaymentGrid();				
				}

				
			}
			SetTotalFields();
			return result;
		}

		/// <summary>
		/// Reads the one selected row of the escrow grid into state: account number, current,
		/// minimum and available balances. The account is then loaded by number, it must be Active,
		/// and its loaded current and available balances replace the grid values. Zero or several
		/// selected rows reset the state values and return NoDataFound, as do an inactive account
		/// and a failed load, which keeps the detail modal open.
		/// </summary>
		private Result GetSelectedEscrowAccount()
		{
			Result result = Result.Success;
			string gridName = "gEscrowAccount";
			if (gridName != null)
			{
				GridState grid = (GridState)GetControlValueContaining(gridName);
				if (grid != null)
				{
					if (grid.SelectedRows.Count > 1)
					{
						OpenMessageBox("Cannot choose multiple Escrow accounts.");
						this.SaveStateValue(m_EscrowAccountID, 1);
						this.SaveStateValue(m_EscrowCurrentBalance, 0);
						this.SaveStateValue(m_EscrowAvailableBalance, 0);
						this.SaveStateValue(m_EscrowMinimumBalance, 0);
						return Result.NoDataFound;
					}
					else if (grid.SelectedRows.Count == 1)
					{
						string sAccountNumber = "";
						foreach (GridState.GridRow aRow in grid.SelectedRows)
						{
							foreach (GridState.GridCell aCell in aRow.Cells)
							{
								if (aCell.Column.ID != null)
								{
									if (aCell.Column.Bind.CompareTo("AccountNumber") == 0)
									{
										sAccountNumber = aCell.Value.ToString();
										this.SaveStateValue(m_EscrowAccountID, aCell.Value.ToString());
									}
									if (aCell.Column.Bind.CompareTo("AccountBalance") == 0)
									{
										this.SaveStateValue(m_EscrowCurrentBalance, aCell.Value.ToString());
									}
									if (aCell.Column.Bind.CompareTo("MinimumAccountBalanceValue") == 0)
									{
										this.SaveStateValue(m_EscrowMinimumBalance, aCell.Value.ToString());
									}
									if (aCell.Column.Bind.CompareTo("AvailableBalance") == 0)
									{
										this.SaveStateValue(m_EscrowAvailableBalance, aCell.Value.ToString());
									}
								}
							}
						}
						IEscrowAccount objEscrowAccount = (IEscrowAccount)ServerApplication.NewComponent("Welririx.Resources.EscrowAccount",null,CurrentUser);
						objEscrowAccount.AccountNumber = sAccountNumber;
						result += objEscrowAccount.LoadByID();
						if (result.IsSuccess)
						{
							if (objEscrowAccount.AccountStatus != EscrowAccountStatus.Active)
							{
								OpenMessageBox("Cannot add payment. Escrow account is not Active.");
								return Result.NoDataFound;
							}
							// balances are taken from the loaded escrow account
							this.SaveStateValue(m_EscrowCurrentBalance, objEscrowAccount.AccountBalance.ToString());
							this.SaveStateValue(m_EscrowAvailableBalance, objEscrowAccount.AvailableBalance.ToString());
						}
						else
						{
							OpenMessageBox("Failed to load escrow account");
							return Result.NoDataFound;
						}
					}
					else
					{
						OpenMessageBox("Select an escrow account.");
						this.SaveStateValue(m_EscrowAccountID, 1);
						this.SaveStateValue(m_EscrowCurrentBalance, 0);
						this.SaveStateValue(m_EscrowAvailableBalance, 0);
						this.SaveStateValue(m_EscrowMinimumBalance, 0);
						return Result.NoDataFound;
					}
				}
			}
			return result;
		}
			
		/// <summary>
		/// load Fee data to Fee grid
		/// </summary>
		/// <param name="dsFeeData"></param>
		/// <returns></returns>
		private Result LoadFeeGridData(DataSet dsFeeData)
		{
			Result result = Result.Success;
			string sGridName = "gFeePayGrid";
			if (sGridName != null)
			{
				// get current grid
				GridState theGrid = (GridState)GetControlValue(sGridName);
				if (dsFeeData.Tables.Count > 0)
				{
					DataTable dtFeeTable = dsFeeData.Tables[0];
					if (theGrid != null)
					{
						theGrid.AddData(dtFeeTable);
					}
					else if (theGrid == null)
					{
						ApControls.Grid theNewGrid = (ApControls.Grid)FindControl(sGridName);
                         
						if (theNewGrid != null)
						{
							theNewGrid.AddData(dtFeeTable);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// retrieves the Fees for the case from db and puts them in the fee grid
		/// </summary>
		/// <returns></returns>
		private Result LoadFees()
		{
			Result result = Result.Success;

			DataSet dsFeeData;
			
			ICase objCase = (ICase)CompList.GetByID(m_APCase);
			if (objCase != null && objCase.Application.ApplicationKey > 1)
			{
				result = objCase.Application.GetUnpaidFees(out dsFeeData, CDRProductFamily.Fee);
				if (result.IsSuccess)
				{
					result = LoadFeeGridData(dsFeeData);
				}
				
				// load at cost fees
				if (result.IsSuccess)
				{
					result = objCase.Application.GetUnpaidAtCostFees(ref dsFeeData, CDRProductFamily.Fee);

					if (result.IsSuccess)
					{
						result = LoadAtCostFeeGridData(dsFeeData);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// retrieves the selected Fees from the grid and adds them to the fee collection
		/// </summary>
		/// <returns></returns>
		private Result GetSelectedFees()
		{
			Result result = Result.Success;
			if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				string sGridName = "gFeePayGrid";
				if (sGridName != null)
				{
					GridState theGrid = GetControlValue(sGridName) as GridState;
					if (theGrid != null)
					{
						IFee objFee;
						GridState.GridRow aRow;
						m_AllSelectedFeesList.Clear();
						m_AllSrcBudgetFeesList.Clear();
						m_TotalSelectedFees = 0.0m;
						if (theGrid.SelectedRows.Count > 0)
						{
							IEnumerator feeRows = theGrid.SelectedRows.GetEnumerator();
							while (feeRows.MoveNext())
							{
								aRow = (GridState.GridRow)feeRows.Current;
								objFee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
								result += FillFeeInfoFromGridRow(aRow, objFee, 0);
								if (result.IsSuccess
									&& m_AllSelectedFeesList != null
									&& m_AllSrcBudgetFeesList != null)
								{
									objFee.CDRProductFamily = CDRProductFamily.Fee;
									m_AllSelectedFeesList.Add(objFee, objFee.ApplicationFeeKey.ToString());
								}
							} // feeRows
						} //theGrid.SelectedRows.Count > 0
					}// theGrid != null
				}
			}
			else
			{
				result = this.GetSelectedFeesBilling();
			}

			return result;
		}
		/// <summary>
		/// retrieves the selected Fees from the grid and adds them to the fee collection
		/// </summary>
		/// <returns></returns>
		private Result GetSelectedFeesBilling()
		{
			Result result = Result.Success;
			string sGridName = "gFeePayGrid";
			int nCurrentBillingAccountKey = 0;
			bool receivedPriorAccountFeeSelect = false;
			IList priorAccountFeeKeys = new List<int>();

			if (m_AllSelectedFeesList != null)
			{
				IEnumerable<IFee> allAddedFeesThatHaveBeenSelected = m_AllSelectedFeesList.ToList().OfType<IFee>();
				if (allAddedFeesThatHaveBeenSelected.Count() > 0)
				{
					nCurrentBillingAccountKey = allAddedFeesThatHaveBeenSelected.First().AccountKey;
				}
			}

			GridState theGrid = GetControlValue(sGridName) as GridState;
			if (theGrid != null)
			{
				IFee objFee;
				m_AllSelectedFeesList.Clear();
				m_AllSrcBudgetFeesList.Clear();
				m_TotalSelectedFees = 0.0m;
				if (theGrid.SelectedRows.Count > 0)
				{
					foreach (GridState.GridRow aSelectedRow in theGrid.SelectedRows)
					{
						objFee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
						result += FillFeeInfoFromGridRow(aSelectedRow, objFee, nCurrentBillingAccountKey);
						if (result.IsSuccess)
						{
							if (m_AllSelectedFeesList != null
								&& m_AllSrcBudgetFeesList != null)
							{
								if (nCurrentBillingAccountKey == 0 || objFee.AccountKey == nCurrentBillingAccountKey)
								{
									objFee.CDRProductFamily = CDRProductFamily.Fee;
									m_AllSelectedFeesList.Add(objFee, objFee.ApplicationFeeKey.ToString());
								}
							}
							// can't have fees from different accounts selected simultaneously
							if (nCurrentBillingAccountKey > 0 && objFee.AccountKey != nCurrentBillingAccountKey)
							{
								receivedPriorAccountFeeSelect = true;
								// we cache fee keys for minor optimization here
								priorAccountFeeKeys.Add(objFee.ApplicationFeeKey);
							}
						}
					} // feeRows
				} //theGrid.SelectedRows.Count > 0

				if (result.IsSuccess)
				{
					if (receivedPriorAccountFeeSelect)
					{
						foreach (var feeKey in priorAccountFeeKeys)
						{
							theGrid.SelectRowByKey(feeKey, false);
						}
						result = this.OpenMessageBox(this.LoadLocalString("CannotPayFeesFromCurrentAndPriorAccount"));
					}
				}
			}// theGrid != null

			return result;
		}
		/// <summary>
		/// retrieves the grid cell values of the selected fee row and sets the fee property
		/// </summary>
		/// <param name="aRow"></param>
		/// <param name="objFee"></param>
		/// <returns></returns>
		private Result FillFeeInfoFromGridRow(GridState.GridRow aRow, 
			IFee objFee,
			int selectedFeeBillingAccountKey)
		{
			Result result = Result.Success;
			string sGridValue = "";
			if (objFee != null)
			{
				foreach (GridState.GridCell aCell in aRow.Cells)
				{
					if (aCell.Column.ID != null)
					{
						if (aCell.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
						{
							objFee.ApplicationFeeKey = int.Parse(aCell.Value.ToString());
						}
						// the fee's TotalAmount is not taken from the grid, it is loaded from the balances below
						else if (aCell.Column.Bind.CompareTo("Fee.TotalAmount") != 0)
						{
							if (aCell.Column.Bind.CompareTo("Fee.FeeStatus") == 0)
							{
								sGridValue = "";
								sGridValue = aCell.Value.ToString();
								if (sGridValue[0] == 'U')
								{
									objFee.FeeStatus = FeeStatus.Unpaid;
								}
								else if (sGridValue[0] == 'I')
								{
									objFee.FeeStatus = FeeStatus.Invoiced;
								}
							}
							else if ( aCell.Column.Bind.CompareTo("Fee.BudgetNumber") == 0 )
							{
								objFee.BudgetNumber.Code = aCell.Value.ToString();
							}
							else if (aCell.Column.Bind.CompareTo("Fee.FeeType") == 0)
							{
								sGridValue = aCell.Value.ToString();
								objFee.FeeType = int.Parse(aCell.Value.ToString());
							}
						}
					}
				}
				// load balance info and gl account bucket
				if (objFee.ApplicationFeeKey > 1)
				{
					result = objFee.LoadByKey();
					if (result.IsSuccess)
					{
						// Both arrays are sized by the balance index count; the fee key goes into
						// the Fee slot and the total amount is read from the TotalAmount slot.
						decimal [] balances = new decimal[(int)BalancesIndices.COUNT] ;
						
						int[] feeKeys = new int[(int)BalancesIndices.COUNT];
						
						ICase objCase = (ICase)CompList.GetByID(m_APCase);
                
						if (balances != null && objCase != null && feeKeys != null)
						{
							objFee.Application.ApplicationKey = objCase.Application.ApplicationKey;
							feeKeys.SetValue(objFee.ApplicationFeeKey, (int)BalancesIndices.Fee);
							objCase.Application.GetAllBalances(balances, (APFeeBalanceFlags.Fee | APFeeBalanceFlags.TotalAllFees | APFeeBalanceFlags.TotalAmount), feeKeys, CDRProductFamily.Fee);

							if (balances != null)
							{
								if (selectedFeeBillingAccountKey == 0 || objFee.AccountKey == selectedFeeBillingAccountKey)
								{
									m_TotalSelectedFees +=  (decimal) balances.GetValue((int)BalancesIndices.TotalAmount);
								}
								objFee.TotalAmount = (decimal)balances.GetValue((int)BalancesIndices.TotalAmount);
								// set discounted button
								if (objFee.TotalAmount < 0.0m)
								{
									// A negative total marks a discounted fee, which lets
									// SaveRegularPayments proceed without any payment.
									this.SaveStateValue(CaseFeePayApplet.m_DiscountCheck, true);
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// gets all the source budget number fees (fees that have a source bdgt number and total it up)
		/// also sets up a hashtable of all the source budget numbers (key = source bdgt no. , value = total amount)
		/// </summary>
		/// <returns></returns>
		private Result GetSourceBudgetNumberFeesTotal(out decimal dmTotalSrcBgtFees)
		{
			Result result = Result.Success;
			
			// use a hashtable to store the different source budget numbers for the fees
			dmTotalSrcBgtFees = 0.0m;
			if (m_SrcBgtNoHashTable.Count > 0)
			{
				System.Collections.IDictionaryEnumerator myEnumerator = m_SrcBgtNoHashTable.GetEnumerator();
				while (myEnumerator.MoveNext())
				{
					decimal dmTemp = (decimal)myEnumerator.Value;
					dmTotalSrcBgtFees = dmTotalSrcBgtFees + dmTemp;
				}
				dmTotalSrcBgtFees *= -1.0m;
			}
			return result;
		}

		/// <summary>
		/// creates new fee payments with the source budget numbers as the source bdgt pay category
		/// and a value of the payment amount. these payments are then added to the payment list
		/// for each payment that is applied to an account. this means that for a fee with a source bdgt no
		/// a sys generated payment for that source bdgt no will be applied to the Billing account
		/// </summary>
		/// <returns></returns>
		private Result AddSourceBudgetNumberPaymentToList()
		{
			Result result = Result.Success;

			// clear the source bdgt hashtable
			m_SrcBgtNoHashTable.Clear();

			// inits hashtable
			// go through all the fees in the all fee collection and get their source bdgt number
			// if they are the same add the amount to one entry otherwise create a new entry.
			if (m_AllSrcBudgetFeesList != null && m_AllSrcBudgetFeesList.Count > 0 
				&& m_SrcBgtNoHashTable != null)
			{
				foreach (DictionaryEntry objDictionaryEntry in m_AllSrcBudgetFeesList)
				{
					IFee objFee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee",null,CurrentUser);
                    
					if (objFee != null)
					{
						objFee = (IFee)objDictionaryEntry.Value;
						if (objFee != null && objFee.SourceBudgetNumber.Code.Length > 0)
						{
							if (m_SrcBgtNoHashTable.ContainsKey(objFee.SourceBudgetNumber))
							{
								System.Collections.IDictionaryEnumerator myEnumerator = m_SrcBgtNoHashTable.GetEnumerator();

								while (myEnumerator.MoveNext())
								{
									decimal dmTotalAmt = (decimal)myEnumerator.Value;
									if ((dmTotalAmt > 0.0m) && (myEnumerator.Key == objFee.SourceBudgetNumber))
									{
										dmTotalAmt += objFee.TotalAmount;
										m_SrcBgtNoHashTable.Remove(objFee.SourceBudgetNumber);
										m_SrcBgtNoHashTable.Add(objFee.SourceBudgetNumber, dmTotalAmt);
										break;
									}
								}
							}
							else
							{
								m_SrcBgtNoHashTable.Add(objFee.SourceBudgetNumber, objFee.TotalAmount);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// creates a source budget payment grid to add to the payment grid.
		/// </summary>
		private void LoadSourceBudgetPaymentGrid()
		{
			// creates a datatable
			DataTable dtSrcBgtPaymentTable = new DataTable();
			SetupSourceBudgetPaymentGridData(dtSrcBgtPaymentTable);
			if (m_SrcBgtNoHashTable != null && m_SrcBgtNoHashTable.Count > 0)
			{
				int nWorkingPaymentKey = (int)GetStateValue(m_PaymentKey);
				System.Collections.IDictionaryEnumerator myEnumerator = m_SrcBgtNoHashTable.GetEnumerator();
				while (myEnumerator.MoveNext())
				{
					decimal dmAmt = (decimal)myEnumerator.Value;
					string sSrcBgtNo = myEnumerator.Key.ToString();
					if (sSrcBgtNo != null)
					{
						FillSourceBudgetPaymentData(sSrcBgtNo, dmAmt, nWorkingPaymentKey, dtSrcBgtPaymentTable);
						// increment stack payment key
						nWorkingPaymentKey++;
					}
				}
				string sGridName = "gSourceBudgetPayments";
				// get payment grid
				GridState thePaymentGrid = (GridState)GetControlValue(sGridName);
				if (thePaymentGrid != null)
				{
					thePaymentGrid.AddData(dtSrcBgtPaymentTable);
				}
				else if (thePaymentGrid == null)
				{
					ApControls.Grid theNewGrid = (ApControls.Grid)FindControl(sGridName);
                     
					if (theNewGrid != null)
					{
						theNewGrid.AddData(dtSrcBgtPaymentTable);
					}
				}
				// save the stack payment key
				SaveStateValue(m_PaymentKey, nWorkingPaymentKey);
			}
		}

		/// <summary>
		/// setup the columns for the source budget payment datagrid
		/// </summary>
		/// <param name="TempTable"></param>
		private void SetupSourceBudgetPaymentGridData(DataTable TempTable)
		{
			// The column order must match the value order in FillSourceBudgetPaymentData.
			TempTable.Columns.Add("gcSPaymentKey", typeof(int));
			TempTable.Columns.Add("gcSSourceBudgetNo", typeof(string));
			TempTable.Columns.Add("gcSPaymentDate", typeof(DateTime));
			TempTable.Columns.Add("gcSPaymentAmt", typeof(decimal));
		}

		/// <summary>
		/// Fill the source budget payment grid with data
		/// </summary>
		/// <param name="sSrcBgtNo"></param>
		/// <param name="dmAmt"></param>
		/// <param name="nPaymentKey"></param>
		/// <param name="TempTable"></param>
		private void FillSourceBudgetPaymentData(string sSrcBgtNo, decimal dmAmt, int nPaymentKey, DataTable TempTable)
		{
			// add a payment row to the datatable
			TempTable.Rows.Add(new object[] {nPaymentKey, sSrcBgtNo, ServerApplication.GetDateNow(),dmAmt});
		}



		/// <summary>
		/// initializes the payment grid and fills it with data
		/// </summary>
		private void LoadPaymentGrid()
		{
			// creates a datatable
			DataTable dtPaymentTable = new DataTable();
			SetupPaymentGridData(dtPaymentTable);
			ComponentList objPaymentList = (ComponentList)GetStateValue(m_AllPayments);
			if (objPaymentList != null)
			{
				foreach (DictionaryEntry objDictionaryEntry in objPaymentList)
				{
					IFeePayment objPaymentEntry = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
                    
					if (objPaymentEntry != null)
					{
						objPaymentEntry = (IFeePayment)objDictionaryEntry.Value;
						if (objPaymentEntry != null)
						{
							string sPaymentDesc = "";
							if ((objPaymentEntry.PaymentMethod == ApplicationPaymentMethod.Check))
							{
								sPaymentDesc = "Check # ";
								sPaymentDesc += objPaymentEntry.CheckNumber.ToString();
							}
							else
							{
								if ((objPaymentEntry.PaymentMethod == ApplicationPaymentMethod.Credit)
									|| (objPaymentEntry.PaymentMethod ==  ApplicationPaymentMethod.Debit))
								{
									if (objPaymentEntry.CardType.Length > 0)
									{
										sPaymentDesc = objPaymentEntry.CardType.ToString();
										sPaymentDesc += " ";
									}
								}
								else
								{
									if (objPaymentEntry.PaymentMethod == ApplicationPaymentMethod.Escrow)
									{
										sPaymentDesc = "Escrow Account # ";
										sPaymentDesc += objPaymentEntry.EscrowAccount.AccountNumber.ToString();
									}
								}
							}
							string sPaymentMethod = "";
							sPaymentMethod = objPaymentEntry.PaymentMethod.ToString();
							FillPaymentData(sPaymentMethod, objPaymentEntry.PaymentAmount, objPaymentEntry.PaymentKey, sPaymentDesc, objPaymentEntry.PaymentDateTime, dtPaymentTable);
						}
					}
				}
				string sGridName = "gFeePayments";
				// get payment grid
				GridState thePaymentGrid = (GridState)GetControlValue(sGridName);
				if (thePaymentGrid != null)
				{
					thePaymentGrid.AddData(dtPaymentTable);
				}
				else if (thePaymentGrid == null)
				{
					ApControls.Grid theNewGrid = (ApControls.Grid)FindControl(sGridName);
                     
					if (theNewGrid != null)
					{
						theNewGrid.AddData(dtPaymentTable);
					}
				}
			}
		}

		/// <summary>
		/// Billing counterpart of LoadPaymentGrid, reading Amount and ReceivedDateTime and showing
		/// the method string as stored.
		/// </summary>
		private void LoadBillingPaymentGrid()
		{
			// creates a datatable
			DataTable dtPaymentTable = new DataTable();
			SetupPaymentGridData(dtPaymentTable);
			ComponentList objPaymentList = (ComponentList)GetStateValue(m_AllPayments);
			if (objPaymentList != null)
			{
				foreach (DictionaryEntry objDictionaryEntry in objPaymentList)
				{
					IPayment objPaymentEntry = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
                    
					if (objPaymentEntry != null)
					{
						objPaymentEntry = (IPayment)objDictionaryEntry.Value;
						if (objPaymentEntry != null)
						{
							string sPaymentDesc = "";
							if ((objPaymentEntry.Method.ToUpper() == "CHECK"))
							{
								sPaymentDesc = "Check # ";
								sPaymentDesc += objPaymentEntry.CheckNumber;
							}
							else
							{
								if ((objPaymentEntry.Method.ToUpper() == "CREDIT")
									|| (objPaymentEntry.Method.ToUpper() ==  "DEBIT"))
								{
									if (objPaymentEntry.CardType.Length > 0)
									{
										sPaymentDesc = objPaymentEntry.CardType.ToString();
										sPaymentDesc += " ";
									}
								}
								else
								{
									if (objPaymentEntry.Method.ToUpper() == "ESCROW")
									{
										sPaymentDesc = "Escrow Account # ";
										sPaymentDesc += objPaymentEntry.EscrowAccount.AccountNumber.ToString();
									}
								}
							}
							string sPaymentMethod = "";
							sPaymentMethod = objPaymentEntry.Method;
							FillPaymentData(sPaymentMethod, objPaymentEntry.Amount, objPaymentEntry.PaymentKey, sPaymentDesc, objPaymentEntry.ReceivedDateTime, dtPaymentTable);
						}
					}
				}
				string sGridName = "gFeePayments";
				// get payment grid
				GridState thePaymentGrid = (GridState)GetControlValue(sGridName);
				if (thePaymentGrid != null)
				{
					thePaymentGrid.AddData(dtPaymentTable);
				}
				else if (thePaymentGrid == null)
				{
					ApControls.Grid theNewGrid = (ApControls.Grid)FindControl(sGridName);
                     
					if (theNewGrid != null)
					{
						theNewGrid.AddData(dtPaymentTable);
					}
				}
			}
		}


		/// <summary>
		/// setup the columns for the payment datagrid
		/// </summary>
		/// <param name="TempTable"></param>
		private void SetupPaymentGridData(DataTable TempTable)
		{
			// The column order must match the value order in FillPaymentData, and gcPaymentKey
			// supplies the row key that OnFeePaymentChangeRow and the delete handler receive.
			TempTable.Columns.Add("gcPaymentKey", typeof(int));
			TempTable.Columns.Add("gcPaymentMethod", typeof(string));
			TempTable.Columns.Add("gcPaymentDate", typeof(DateTime));
			TempTable.Columns.Add("gcPaymentAmt", typeof(decimal));
			TempTable.Columns.Add("gcPaymentDesc", typeof(string));
		}



		/// <summary>
		/// Fill the payment grid with data
		/// </summary>
		/// <param name="sPaymentMethod"></param>
		/// <param name="dmAmt"></param>
		/// <param name="nPaymentKey"></param>
		/// <param name="TempTable"></param>
		private void FillPaymentData(string sPaymentMethod, decimal dmAmt, int nPaymentKey, string sPaymentDesc, DateTime dPaymentDateTime, DataTable TempTable)
		{
			// add a payment row to the datatable
			TempTable.Rows.Add(new object[] {nPaymentKey, sPaymentMethod, dPaymentDateTime, dmAmt, sPaymentDesc});
		}

		/// <summary>
		/// gets the fee payment form the fee payments list using the grid cell 'key' and populates the 
		/// Case FeePayment component so that it can be displayed on the payment detail views
		/// </summary>
		/// <param name="nPaymentKey"></param>
		private void GetFeePayment(int nPaymentKey)
		{
			ComponentList objAllPayments = (ComponentList)GetStateValue(m_AllPayments);
			if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				IFeePayment objPrevPayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);

				if (objAllPayments != null && objPrevPayment != null)
				{
					foreach (DictionaryEntry objDictionaryEntry in objAllPayments)
					{
						IFeePayment objPaymentEntry = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
                    
						if (objPaymentEntry != null)
						{
							objPaymentEntry = (IFeePayment)objDictionaryEntry.Value;
							if (objPaymentEntry != null && objPaymentEntry.PaymentKey == nPaymentKey)
							{
								objPrevPayment.CopyFrom(objPaymentEntry);
								break;
							}
						}
					}
				}
			}
			else
			{
				IPayment objPrevPayment = (IPayment)CompList.GetByID(m_FEEPAYMENT);

				if (objAllPayments != null && objPrevPayment != null)
				{
					foreach (DictionaryEntry objDictionaryEntry in objAllPayments)
					{
						IPayment objPaymentEntry = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
                    
						if (objPaymentEntry != null)
						{
							objPaymentEntry = (IPayment)objDictionaryEntry.Value;
							if (objPaymentEntry != null && objPaymentEntry.PaymentKey == nPaymentKey)
							{
								objPrevPayment.CopyFrom(objPaymentEntry);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// deletes the fee payment from the fee payments list using the grid primary key
		/// </summary>
		/// <param name="nPaymentKey"></param>
		private void DeleteFeePayment(int nPaymentKey)
		{
			if (m_AllPaymentList != null && m_AllPaymentList.Count > 0)
			{
				if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					foreach (DictionaryEntry objDictionaryEntry in m_AllPaymentList)
					{
						IFeePayment objPaymentEntry = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
                    
						if (objPaymentEntry != null)
						{
							objPaymentEntry = (IFeePayment)objDictionaryEntry.Value;
							if (objPaymentEntry != null && objPaymentEntry.PaymentKey == nPaymentKey)
							{
								m_AllPaymentList.Remove(objPaymentEntry, objPaymentEntry.PaymentKey.ToString());
								// put payment list in state
								SaveStateValue(m_AllPayments, m_AllPaymentList);
								break;
							}
						}
					}
					// refresh the grid
					LoadPaymentGrid();
				}
				else
				{
					foreach (DictionaryEntry objDictionaryEntry in m_AllPaymentList)
					{
						IPayment objPaymentEntry = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
                    
						if (objPaymentEntry != null)
						{
							objPaymentEntry = (IPayment)objDictionaryEntry.Value;
							if (objPaymentEntry != null && objPaymentEntry.PaymentKey == nPaymentKey)
							{
								m_AllPaymentList.Remove(objPaymentEntry, objPaymentEntry.PaymentKey.ToString());
								// put payment list in state
								SaveStateValue(m_AllPayments, m_AllPaymentList);
								break;
							}
						}
					}
					// refresh the grid
					LoadBillingPaymentGrid();
				}
			}
			SetTotalFields();
		}

		/// <summary>
		/// updates the fee payment in the fee payments list using the grid saved key
		/// </summary>
		/// <param name="nPaymentKey"></param>
		private void UpdateFeePayment(int nPaymentKey)
		{
			if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				IFeePayment objPrevPayment = (IFeePayment)CompList.GetByID(m_FEEPAYMENT);
				if (m_AllPaymentList != null && m_AllPaymentList.Count > 0 && objPrevPayment != null)
				{
					foreach (DictionaryEntry objDictionaryEntry in m_AllPaymentList)
					{
						if (objDictionaryEntry.Value != null)
						{
							IFeePayment objPaymentEntry = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
							objPaymentEntry = (IFeePayment)objDictionaryEntry.Value;

							if (objPaymentEntry != null && objPaymentEntry.PaymentKey == nPaymentKey)
							{
								m_AllPaymentList.Remove(objPaymentEntry, objPaymentEntry.PaymentKey.ToString());
								objPaymentEntry.CopyFrom(objPrevPayment);
								m_AllPaymentList.Add(objPaymentEntry, objPaymentEntry.PaymentKey.ToString());
								break;
							}
						}
					}
				}
			}
			else
			{
				IPayment objPrevPayment = (IPayment)CompList.GetByID(m_FEEPAYMENT);
				if (m_AllPaymentList != null && m_AllPaymentList.Count > 0 && objPrevPayment != null)
				{
					foreach (DictionaryEntry objDictionaryEntry in m_AllPaymentList)
					{
						if (objDictionaryEntry.Value != null)
						{
							IPayment objPaymentEntry = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
							objPaymentEntry = (IPayment)objDictionaryEntry.Value;

							if (objPaymentEntry != null && objPaymentEntry.PaymentKey == nPaymentKey)
							{
								m_AllPaymentList.Remove(objPaymentEntry, objPaymentEntry.PaymentKey.ToString());
								objPaymentEntry.CopyFrom(objPrevPayment);
								m_AllPaymentList.Add(objPaymentEntry, objPaymentEntry.PaymentKey.ToString());
								break;
							}
						}
					}
				}
			}
		}


		/// <summary>
		/// gets the total amount of all payments in the fee payments list
		/// </summary>
		/// <param name="dmTotalAmount"></param>
		private void GetFeePaymentTotalAmount(out decimal dmTotalAmount)
		{
			// init result
			dmTotalAmount = 0.0m;
			// get all payments
			if (m_AllPaymentList != null && m_AllPaymentList.Count > 0)
			{
				foreach (DictionaryEntry objDictionaryEntry in m_AllPaymentList)
				{
					if (objDictionaryEntry.Value != null)
					{
						if(!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
						{
							IFeePayment objPaymentEntry = (IFeePayment)ServerApplication.NewComponent("Welririx.CDR.FeePayment",null,CurrentUser);
							objPaymentEntry = (IFeePayment)objDictionaryEntry.Value;
							if (objPaymentEntry != null)
							{
								dmTotalAmount += objPaymentEntry.PaymentAmount;
							}
						}
						else
						{
							IPayment objPaymentEntry = (IPayment)ServerApplication.NewComponent("Welririx.Billing.Payment",null,CurrentUser);
							objPaymentEntry = (IPayment)objDictionaryEntry.Value;
							if (objPaymentEntry != null)
							{
								dmTotalAmount += objPaymentEntry.Amount;
							}
						}						
					}
				}
				dmTotalAmount *= -1.0m;
			}
		}

		
		/// <summary>
		/// sets the total field for the Amount owed to the total of the Selected Fees plus any overpayment
		/// </summary>
		private void SetTotalFields()
		{
			decimal dmAmountOwed = 0.0m;			
			decimal dmOverpayments = 0.0m;
			decimal dmTotalPayments = 0.0m;
			decimal dmBalance = 0.0m;

			//set the total payment amount
			GetFeePaymentTotalAmount(out dmTotalPayments);
			
			// set the total fee field
			SetControlValue("ebTotalSelectedFees", m_TotalSelectedFees.ToString());

			// set the overpayments field
			ICase objCase = (ICase)CompList.GetByID(m_APCase);
			if (objCase != null && objCase.Application.ApplicationKey > 1)
			{
				// A separate application component is loaded so the billing account set below
				// changes only this lookup and not the case's own application.
				IApplication theCaseApplication = this.NewComponent<IApplication>();
				theCaseApplication.ApplicationKey = objCase.Application.ApplicationKey;
				theCaseApplication.LoadByKey();
				if (this.CurrentUser.HasPurchasedServerLicense("CDR Billing") && this.m_AllSelectedFeesList != null)
				{
					IEnumerable<IFee> allSelectedFeesList = this.m_AllSelectedFeesList.ToList().OfType<IFee>();
					if (allSelectedFeesList.Count() > 0)
					{
						// With billing and every selected fee on one account, the overpayment is
						// read for that account, which may be a prior one.
						if (allSelectedFeesList.Select(x => x.AccountKey).Distinct().Count() == 1)
						{
							theCaseApplication.Account = allSelectedFeesList.First().AccountKey;
						}
					}
				}

				theCaseApplication.GetOverpaymentBalance(ref dmOverpayments, CDRProductFamily.Fee);

				// overpayments should never be more than total fees amount outstanding
				if (dmOverpayments != 0.0m)
				{
					// The credit is capped so it never covers more than the selected fees, and
					// never above zero. For example, fees of 20 with an overpayment of -30 become
					// -20, so the amount owed is 0 rather than -10.
					decimal credit = dmOverpayments * -1.0m;
					if (this.m_TotalSelectedFees <= credit)
					{
						dmOverpayments = Math.Max(m_TotalSelectedFees, 0m);
						dmOverpayments *= -1.0m;
					}
				}
			}
			SetControlValue("ebOverPayments", dmOverpayments.ToString());			

			// set the amount owed
			dmAmountOwed = m_TotalSelectedFees + dmOverpayments;
			SetControlValue("ebAmountOwed", dmAmountOwed.ToString());
			
			// The balance is saved to state for InitialLoad, ConfirmPayment and the billing
			// checks.
			dmBalance = dmAmountOwed + dmTotalPayments;

			// it will be needed elsewhere
			SaveStateValue(m_BalanceAmt, dmBalance);		
			// set the balance amount
			SetControlValue("ebBalance", dmBalance.ToString());

			// set the total payment amount
			SetControlValue("ebTotalPayments", dmTotalPayments.ToString());

		}

		// at cost fees
		public Result OnAtCostFeeSelect()
		{
			Result result = Result.Success;
			GetSelectedAtCostFees();

			// display totals
			SetControlValue("ebTotalAtCostSelected", m_TotalSelectedAtCostFees.ToString());
			
			return result;
		}

		// at cost fees
		private Result LoadAtCostFeeGridData(DataSet dsFeeData)
		{
			Result result = Result.Success;
			string sGridName = "gAtCostFees";

			ApControls.Grid atCostFeeGrid = (ApControls.Grid)FindControl(sGridName);
			if (dsFeeData.Tables.Count > 0)
			{
				DataTable dtFeeTable = dsFeeData.Tables[0];
				if (atCostFeeGrid != null)
				{
					atCostFeeGrid.AddData(dtFeeTable);
				}
				else
				{
					// get current grid
					GridState theGrid = (GridState)GetControlValue(sGridName);
					if (theGrid != null)
					{
						theGrid.AddData(dtFeeTable);
					}
				}
			}
			return result;
		}


		// at cost fees
		/// <summary>
		/// retrieves the selected Fees from the grid and adds them to the fee collection
		/// </summary>
		/// <returns></returns>
		private Result GetSelectedAtCostFees()
		{
			Result result = Result.Success;
			string sGridValue = "";
			string sGridName = "gAtCostFees";
			GridState theGrid = GetControlValue(sGridName) as GridState;
			if (theGrid != null)
			{
				m_AllAtCostFeesList.Clear();
				m_TotalSelectedAtCostFees = 0.0m;
				if (theGrid.SelectedRows.Count > 0)
				{
					foreach (GridState.GridRow aRow in theGrid.SelectedRows)
					{
						IFee objFee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
						foreach (GridState.GridCell aCell in aRow.Cells)
						{
							if (objFee != null && aCell.Column.ID != null)
							{
								if (aCell.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
								{
									objFee.ApplicationFeeKey = int.Parse(aCell.Value.ToString());
								}
								// the fee's TotalAmount is not taken from the grid, it is loaded from the balances below
								else if (aCell.Column.Bind.CompareTo("Fee.TotalAmount") != 0)
								{
									if (aCell.Column.Bind.CompareTo("Fee.FeeStatus") == 0)
									{
										sGridValue = "";
										sGridValue = aCell.Value.ToString();
										if (sGridValue[0] == 'U')
										{
											objFee.FeeStatus = FeeStatus.Unpaid;
										}
										else if (sGridValue[0] == 'I')
										{
											objFee.FeeStatus = FeeStatus.Invoiced;
										}
									}
									else if ( aCell.Column.Bind.CompareTo("Fee.BudgetNumber") == 0 )
									{
										objFee.BudgetNumber.Code = aCell.Value.ToString();
									}
									else if (aCell.Column.Bind.CompareTo("Fee.FeeType") == 0)
									{
										sGridValue = aCell.Value.ToString();
										objFee.FeeType = int.Parse(aCell.Value.ToString());
									}
								}
							}
						}
						// load balance info and gl account bucket
						if (objFee.ApplicationFeeKey > 1)
						{
							result = objFee.LoadByKey();
							if (result.IsSuccess)
							{
								decimal [] balances = new decimal[(int)BalancesIndices.COUNT] ;
						
								int[] feeKeys = new int[(int)BalancesIndices.COUNT];
						
								ICase objCase = (ICase)CompList.GetByID(m_APCase);
                
								if (balances != null && objCase != null && feeKeys != null)
								{
									objFee.Application.ApplicationKey = objCase.Application.ApplicationKey;
									feeKeys.SetValue(objFee.ApplicationFeeKey, (int)BalancesIndices.Fee);
									objCase.Application.GetAllBalances(balances, (APFeeBalanceFlags.Fee | APFeeBalanceFlags.TotalAllFees | APFeeBalanceFlags.TotalAmount), feeKeys, CDRProductFamily.Fee);
									if (balances != null)
									{
										m_TotalSelectedAtCostFees +=  (decimal) balances.GetValue((int)BalancesIndices.TotalAmount);
										objFee.TotalAmount = (decimal)balances.GetValue((int)BalancesIndices.TotalAmount);
									}
								}
							}
						}
						// Each selected row is added to the list, keyed by its ApplicationFeeKey.
						objFee.CDRProductFamily = CDRProductFamily.Fee;
						m_AllAtCostFeesList.Add(objFee, objFee.ApplicationFeeKey.ToString());

					} // aRow
				} //theGrid.SelectedRows.Count > 0
			}// theGrid != null
			return result;
		}

		#endregion CDRBilling Pay
		
		#endregion CaseFeePayment
    }
}
