/*
 * Runs a multi-page web flow that refunds deposits held on a code enforcement case. InitView loads
 * the case and opens the deposits page. The Next handlers copy the chosen contact and the chosen
 * deposit rows out of the grids into state, and a Stack of page names in state drives
 * GetCurrentPage and the Previous button. OnFeeRefund can check a supervisor's user name and
 * password, then calls the case's RefundDeposits and moves to the receipt page. There, InitialLoad
 * builds the customer, address and transaction labels, taking the transaction list from state or
 * from the case's billing refund keys depending on the Billing license.
 */
using System;
using System.Web.UI;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.CDR;
using Welririx.CDR.CodeEnforcement;
using Welririx.Billing;
using CDRCommonApplet;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Keeps its business objects in CompList under the string IDs below and its page data in
	/// state. The layout constants position the receipt labels built inside the gbInfo group box.
	/// </summary>
	public class CaseFeeRefundDepositsApplet : CDRFeePayAppletBase
	{
		#region Private Members

		/// <summary>
		/// IDs under which the case and its fee transaction, fee and supervisor approval components
		/// are stored in CompList.
		/// </summary>
		private const string m_Case = "Case";
		private const string m_FeeTransaction = "FeeTransaction";
		private const string m_Fee = "Fee";
		private const string m_SupervisorApproval = "SupervisorApproval";
		/// <summary>
		/// State keys for the page navigation stack, the chosen case contact key, the selected
		/// deposit Fee objects and the refund transaction numbers.
		/// </summary>
		private const string m_PageNav = "PageNav";
		private const string m_ApplicantKey = "ApplicantKey";
		private const string m_SelectedDepAcct = "SelectedDepositAccounts";
		private const string m_RefundTrans = "RefundTransactions";

		/// <summary>
		/// Receipt rows are placed at m_iFirstRowTop + m_iRowSpacing × (row − 1), so rows 1, 2 and
		/// 3 land at 128, 144 and 160 pixels.
		/// </summary>
		private const int m_iFirstRowTop = 128;			// the default top position for 1st row
		private const int m_iFirstColOffset = 16;		// first column position
		private const int m_iSecondColOffset = 240;		// second column position
		private const int m_iFirstXtraColOffset = 26;	// first xtra column position (with respect to 1st column position), name/value
		private const int m_iRowSpacing = 16;			// register spacing between rows
		private const int m_iTotalChangeOffset = 200;   // register spacing between Total and Change fields

		/// <summary>
		/// IDs of two gContacts grid columns, passed with the case's application type to
		/// ShowHideRespAccountHolderGridColumn.
		/// </summary>
		private const string PrimaryApplicantGridColumnId = "gcPrimaryApplicant";
		private const string RespAcctHolderGridColumnId = "gcRespAccountHolder";
		#endregion

		#region Public Methods

		public CaseFeeRefundDepositsApplet()
		{
		}

		#endregion

		#region Protected/Public Properties

		/// <summary>
		/// Holds the Fee objects that GetSelectedDeposits builds from the deposit grid and
		/// OnFeeRefund passes to RefundDeposits. It is null until SetDefaultValues stores a list,
		/// and GetSelectedDeposits calls Clear on it, so that list must already exist.
		/// </summary>
		protected ArrayList SelectedDepositAccounts
		{
			get
			{
				if (GetStateValue(m_SelectedDepAcct) != null)
					return (ArrayList)GetStateValue(m_SelectedDepAcct);
				else
					return null;
			}
			set { SaveStateValue(m_SelectedDepAcct, value); }
		}

		/// <summary>
		/// Holds the refund transaction numbers returned by RefundDeposits. LoadPrintReceiptPage
		/// reads the entries as ints. OnFeeRefund fills it only when the Billing license is absent.
		/// </summary>
		protected ArrayList RefundTransactions
		{
			get
			{
				if (GetStateValue(m_RefundTrans) != null)
					return (ArrayList)GetStateValue(m_RefundTrans);
				else
					return null;
			}
			set { SaveStateValue(m_RefundTrans, value); }
		}

		#endregion

		#region State methods

		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			return result;
		}

		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
		}

		/// <summary>
		/// After the base cleanup, removes the four state values this class adds: the navigation
		/// stack, the contact key, the deposit selection and the refund numbers.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			//remove stack
			ClearStateValue(m_PageNav);			
			ClearStateValue(m_ApplicantKey);
			ClearStateValue(m_SelectedDepAcct);
			ClearStateValue(m_RefundTrans);
		}

		#endregion

		#region Overridden Methods

		/// <summary>
		/// Creates the empty navigation stack, the default contact key of 1 and the two empty
		/// lists. It then rebuilds CompList with a fresh case component. Because CompList is
		/// cleared just before the checks, each GetByID below finds nothing and all three helper
		/// components are created anew. An exception is shown in an error box, and the method then
		/// returns whatever result was last assigned.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			try
			{
				// create the stack to navigate page support
				Stack mypages = new Stack();
				if(mypages != null) SaveStateValue(m_PageNav, mypages);

				// Key 1 is also what GetSelectedApplicant stores when no contact is selected.
				// OnFeeRefund and LoadPrintReceiptPage cast this value back to int.
				SaveStateValue(m_ApplicantKey, 1);

				SelectedDepositAccounts = new ArrayList();
				RefundTransactions = new ArrayList();

				result = base.SetDefaultValues();

				if (CompList != null)
					CompList.Clear();

				//create an instance of component Case
				CompList.Add(NewComponent(Case.ClassName, Context.CurrentUser), m_Case);

				if (CompList.GetByID(m_FeeTransaction) == null)
				{
					IFeeTransaction cldFeeTransaction = (IFeeTransaction)ServerApplication.NewComponent(FeeTransaction.ClassName, null, CurrentUser);
					if (cldFeeTransaction != null)
						CompList.Add(cldFeeTransaction, m_FeeTransaction);
				}

				if (CompList.GetByID(m_Fee) == null)
				{
					IFee cldFee = (IFee)ServerApplication.NewComponent(Fee.ClassName, null, CurrentUser);
					if (cldFee != null)
						CompList.Add(cldFee, m_Fee);
				}

				if (CompList.GetByID(m_SupervisorApproval) == null)
				{
					ISupervisorApproval cldSupervisorApproval = (ISupervisorApproval)ServerApplication.NewComponent(SupervisorApproval.ClassName, null, CurrentUser);
					if (cldSupervisorApproval != null)
						CompList.Add(cldSupervisorApproval, m_SupervisorApproval);
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}
		
		/// <summary>
		/// Prepare the current page when it is first loaded
		/// </summary>
		protected override Result InitialLoad()
		{
			// Base loading must succeed before the page-specific setup runs. The page to set up is
			// chosen by the name on top of the navigation stack.
			Result result = Result.Success;

			// call any parent functionality first!  this is VERY important!
			result += base.InitialLoad();

			// any code can come after this
			if (result.IsSuccess)
			{
				// Peek needs at least one entry on the stack, which InitView supplies by pushing
				// the first page.
				string currentPage = GetCurrentPage();

				if (currentPage.CompareTo("CaseFeeRefundDeposits.aspx") == 0)
				{
					Grid grdContacts = (Grid) FindControl("gContacts");
					ICommonApplication cldApp = CompList.GetById<ICommonApplication>(m_Case);

					if (cldApp != null)
					{
						ICommonApplicant applicantUsed;

						// Uses the contacts grid and the loaded case. The grid column visibility
						// is adjusted only when this call succeeds.
						result = SelectAndGetResponsibleAccountHolder(cldApp, grdContacts, out applicantUsed);

						if (result.IsSuccess)
						{
							result = ShowHideRespAccountHolderGridColumn(grdContacts, cldApp.CommonApplicationType, PrimaryApplicantGridColumnId, RespAcctHolderGridColumnId);
						}
					}
				}
				else if (currentPage.CompareTo("CaseFeeRefundDepositsReceipt.aspx") == 0)
				{
					// The receipt page is filled entirely from state and CompList, which
					// OnFeeRefund prepared before switching pages.
					result = LoadPrintReceiptPage();
				}
			}

			return result;
		}

		public override Result InitView(Object objKey)
		{
			Result result = Result.Success;

			try
			{
				// objKey must be a boxed int, or the cast throws and the error box is shown.
				Int32 iKey = (int)objKey;
				ICase cldCase = (ICase)CompList.GetByID(m_Case);
				cldCase.CaseKey = iKey;
				result = cldCase.LoadByKey();

				if (result.IsSuccess)
				{
					// The window opens and its page is recorded as current only when the case
					// loads by the given key.
					result = OpenWindow(PagePath + "/CaseFeeRefundDeposits.aspx", 800, 636);
					AddCurrentPage("CaseFeeRefundDeposits.aspx");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		private void AddCurrentPage(string sCurrentPageUrl)
		{
			// Each forward move pushes the new page name, so the top of the stack always names the
			// page being shown.
			Stack mypages = (Stack)GetStateValue(m_PageNav);
			if(mypages != null)
				mypages.Push(sCurrentPageUrl);
		}

		/// <summary>
		/// Pops the current page and returns the one beneath it, which then becomes the current
		/// page. Example: with the supervisor page pushed over the deposits page, the call returns
		/// "CaseFeeRefundDeposits.aspx". Peek needs a second entry, so this requires at least two
		/// pages on the stack.
		/// </summary>
		private string GetPreviousPage()
		{
			string ret = "";

			Stack mypages = (Stack)GetStateValue(m_PageNav);
			if(mypages != null)
			{
				mypages.Pop();
				ret = (string)mypages.Peek();
			}

			return ret;
		}

		private string GetCurrentPage()
		{
			string ret = "";

			Stack mypages = (Stack)GetStateValue(m_PageNav);
			if(mypages != null)
			{
				ret = (string)mypages.Peek();
			}

			return ret;
		}

		public Result OnRefundDepositClose()
		{
			// Drops every component before closing, so nothing loaded here outlives the view.
			CompList.Clear();
			return CloseView(true);
		}

		public void OnFeeRefundPrevious()
		{
			string pageTo = "";
			string sPageFile = "";

			pageTo = GetPreviousPage();
			// An empty name, returned when no stack is stored, leaves the current page in place.
			if(pageTo.Length > 0)
			{
				sPageFile = PagePath + "/" + pageTo;
				this.SetViewPage(sPageFile);
			}
		}

		public Result OnRefundDepositsApplicantNext()
		{
			Result result = Result.Success;

			result = GetSelectedApplicant();
			// GetSelectedApplicant returns only Success or NoDataFound, so any selection advances.
			// An empty selection has already shown its message box.
			if (result.Code != Result.NoDataFound.Code)
			{
				SetViewPage(PagePath + "/CaseFeeRefundDeposits.aspx");
				AddCurrentPage("CaseFeeRefundDeposits.aspx");
			}

			return result;
		}

		public Result OnFeeRefundDetailDepositNext()
		{
			Result result = Result.Success;

			// Deposits are gathered only after the page's controls pass validation. The supervisor
			// page is reached only when at least one deposit row is selected.
			if (ValidatePageControls())
			{
				result = GetSelectedDeposits();

				if (result.Code != Result.NoDataFound.Code)
				{
					SetViewPage(PagePath + "/CaseFeeRefundSupervisor.aspx");
					AddCurrentPage("CaseFeeRefundSupervisor.aspx");
				}
			}

			return result;
		}

		/// <summary>
		/// process each row in the grid for updates
		/// </summary>
		protected override Result UpdateGridRows(GridState gs, string comp)
		{
			// Each updated row's refund amount must not exceed its gcAmount value and must be
			// greater than NullDefault.DecimalDefault. Example: with gcAmount 50, a refund of 60
			// sets "Invalid Amount" on the column, and a refund of 20 calls SaveGridData. The loop
			// stops at the first row whose handling does not succeed. Decimal.Parse throws if a
			// cell does not hold a number.
			Result result = Result.Success;
			decimal dmHighestValid = NullDefault.DecimalDefault;
			decimal dmRefund = NullDefault.DecimalDefault;

			IEnumerator elemEnum = gs.UpdatedRows.GetEnumerator();
			while (result.IsSuccess && elemEnum.MoveNext())
			{
				// save what they have entered for this component to the db
				GridState.GridRow updateRow = (GridState.GridRow) elemEnum.Current;

				GridState.GridCell cellRefundTotalAmt = updateRow.Cells["gcRefundAmt"];
				dmRefund = Decimal.Parse(cellRefundTotalAmt.Value.ToString());

				GridState.GridCell cellHighestValid = updateRow.Cells["gcAmount"];
				dmHighestValid = Decimal.Parse(cellHighestValid.Value.ToString());

				if (dmRefund > dmHighestValid)
				{
					string strCtrlID = "gDepositAccts!gcRefundAmt";
					result = SetValidationMessage(strCtrlID, "Invalid Amount");
				}
				else if (dmRefund > NullDefault.DecimalDefault)
				{
					result = SaveGridData();
				}
				else
				{
					// display error msg about deposit amount is not greater than zero
					string sMsg = ServerApplication.Strings.LoadLocalString("RefundDepositAmtNotGreaterThanZero", this);
					result = OpenMessageBox(sMsg, CmdShowMessageBox.MessageBoxType.Notification);
				}
			}

			return result;
		}

		public Result OnFeeRefund()
		{
			Result result = Result.Success;
			bool bFormatGood = true;
			ArrayList RefundTrans = new ArrayList();

			// Reads the contact and the deposits again from the current grids, because this page
			// can post without passing through the Next handlers.
			if (ValidatePageControls() && RefundTrans != null)
			{
				//Get selected applicant
				result = GetSelectedApplicant();

				if (result.Code != Result.NoDataFound.Code)
				{
					result = GetSelectedDeposits();
				}

				//if OK, call the refund deposits method
				if (result.Code != Result.NoDataFound.Code)
				{
					ICase cldCase = (ICase)CompList.GetByID(m_Case);
					IFeeTransaction refundTrans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
					IFee refundFee = (IFee)CompList.GetByID(m_Fee);
					ISupervisorApproval supApproval = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);
					// A new case contact object is created on each call. It gets its key from
					// state just before RefundDeposits.
					ICaseContact cldCaseApplicant = (ICaseContact)ServerApplication.NewComponent(CaseContact.ClassName, null, CurrentUser);

					if (cldCase != null && refundTrans != null && refundFee != null && supApproval != null && cldCaseApplicant != null)
					{
						//validate supervisor info if supervisor information is entered
						if (bFormatGood)
						{
							// Supervisor checks run only when a user name other than a single
							// space was entered. With no name, the refund goes ahead without any
							// approval check.
							if (supApproval.Supervisor.UserName.Length > 0 && supApproval.Supervisor.UserName.CompareTo(" ") != 0)
							{
								//Validate supervisor user name
								result = supApproval.Supervisor.Load();

								if (result.IsSuccess)
								{
									//Check if user name entered belongs to a user with supervisor profile
									if(!supApproval.Supervisor.Employee.IsSupervisor)
									{
										//user name entered does not belong to a supervisor
										SetValidationMessage("ebUserName", "This user name does not belong to a supervisor");
										// A failed check clears bFormatGood while result stays
										// successful. The refund is then skipped and the page
										// stays open with the validation message.
										bFormatGood = false;
									}
									else
									{
										//validate password
										IAccessUser supUser = (IAccessUser)ServerApplication.NewComponent(AccessUser.ClassName, null, CurrentUser);
										string password = "";
										if(supUser != null)
										{
											password = (string)GetControlValue("ebPassword");
											supUser.UserName = supApproval.Supervisor.UserName;
											supUser.Load();

											// Starts true, so only a successful comparison that
											// reports a mismatch blocks the refund. A failing
											// ComparePassword makes result unsuccessful and skips
											// the refund block below.
											bool IsIdentificationEntityUserPasswordMatch = true;
											result += supUser.ComparePassword(password, ref IsIdentificationEntityUserPasswordMatch);
											if(result.IsSuccess && !IsIdentificationEntityUserPasswordMatch)
											{
												SetValidationMessage("ebPassword", "Invalid Password");
												bFormatGood = false;
											}
										}
									}
								}
							}
						}

						//call refund deposits method
						if (result.IsSuccess)
						{
							if (bFormatGood)
							{
								IRefundTransaction refundFeeTrans = (IRefundTransaction)ServerApplication.NewComponent(RefundTransaction.ClassName, null, CurrentUser);

								// Links the fee transaction to the case's application and the
								// approval to the case. The contact key chosen earlier is set
								// before RefundDeposits runs.
								refundTrans.Application.ApplicationKey = cldCase.Application.ApplicationKey;
								supApproval.Case = cldCase;
								cldCaseApplicant.CaseContactKey = (int)GetStateValue(m_ApplicantKey);

								// RefundDeposits fills RefundTrans through the ref argument with
								// the numbers of the refund transactions it made.
								result = cldCase.RefundDeposits(SelectedDepositAccounts, ref RefundTrans, cldCaseApplicant, refundTrans, supApproval);
								
								if(result.IsSuccess)
								{
									//pass refund transactions to the Receipt page to display
									//transactions are only displayed if Billing was NOT purchased
									if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
									{
										// Stored for the receipt only without the Billing license.
										// With Billing, the receipt reads the case application's
										// RefundKeysBilling instead.
										RefundTransactions = RefundTrans;
									}
									
									this.SetViewPage(PagePath + "/CaseFeeRefundDepositsReceipt.aspx");
									AddCurrentPage("CaseFeeRefundDepositsReceipt.aspx");
								}
								else if (result.Code == 2290993L)
								{
									// display error msg about deposit amount is not greater than zero
									string sMsg = ServerApplication.Strings.LoadLocalString("RefundDepositAmtNotGreaterThanZero", this);
									result = OpenMessageBox(sMsg, CmdShowMessageBox.MessageBoxType.Notification);
									// For this result code the zero-amount message is shown, and
									// the method then reports success to its caller.
									result = Result.Success;					
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Stores the CaseContactKey cell of each selected gContacts row in state. With several
		/// rows selected, the last one read wins. No selection shows a message, resets the key to 1
		/// and returns NoDataFound. A missing grid state returns Success and leaves the key
		/// unchanged.
		/// </summary>
		private Result GetSelectedApplicant()
		{
			Result result = Result.Success;

			string strCtrlID;
			strCtrlID = "gContacts";

			if (strCtrlID != null)
			{
				GridState gs = GetControlValue(strCtrlID) as GridState;
				if (gs != null)
				{
					if (gs.SelectedRows.Count > 0)
					{
						string strCaseContactKey = "CaseContactKey";
						foreach (GridState.GridRow updateRow in gs.SelectedRows)
						{
							foreach (GridState.GridCell updateCell in updateRow.Cells)
							{
								if (updateCell.Column.ID != null && updateCell.Column.Bind.CompareTo(strCaseContactKey) == 0)
								{
									// Int32.Parse throws if the bound cell does not hold a whole
									// number.
									Int32 iKey = Int32.Parse(updateCell.Value.ToString());
									SaveStateValue(m_ApplicantKey, iKey);
								}
							}
						}
					}
					else
					{
						OpenMessageBox("There is no selected contact");
						SaveStateValue(m_ApplicantKey, 1);
						result = Result.NoDataFound;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Rebuilds SelectedDepositAccounts from the gDepositAccts grid, with one new Fee per
		/// selected row. The list is cleared first, so repeated posts never add the same deposits
		/// twice. No selection shows a message, leaves the list empty and returns NoDataFound.
		/// </summary>
		private Result GetSelectedDeposits()
		{
			Result result = Result.Success;

			string strCtrlID;
			strCtrlID = "gDepositAccts";

			if (strCtrlID != null)
			{
				GridState gs  = GetControlValue(strCtrlID) as GridState;
				if (gs != null)
				{
					SelectedDepositAccounts.Clear();
					//find out how much money the user entered and place into an ArrayList
					if (gs.SelectedRows.Count > 0)
					{
						string strDepositTransNo = "DepositTransactionNumber";
						string strApplicationFeeKey = "ApplicationFeeKey";
						string strTotalDepositAmount = "TotalDepositAmount";
						string strRefundDepositAmount = "RefundDepositAmount";

						foreach (GridState.GridRow updateRow in gs.SelectedRows)
						{
							IFee cldFee = (IFee)ServerApplication.NewComponent(Fee.ClassName, null, CurrentUser);
							if (cldFee != null)
							{
								foreach (GridState.GridCell updateCell in updateRow.Cells)
								{
									if (updateCell.Column.ID != null)
									{
										if (updateCell.Column.Bind.CompareTo(strApplicationFeeKey) == 0)
										{
											int iKey = int.Parse(updateCell.Value.ToString());

											// A key of 1 or less is not copied, so the Fee keeps
											// the key it was created with.
											if (iKey > 1)
											{
												cldFee.ApplicationFeeKey = iKey;
											}
										}
										else if(updateCell.Column.Bind.CompareTo(strTotalDepositAmount) == 0)
										{
											cldFee.TotalDepositAmount = Decimal.Parse(updateCell.Value.ToString());
										}
										else if(updateCell.Column.Bind.CompareTo(strRefundDepositAmount) == 0)
										{
											cldFee.RefundDepositAmount = Decimal.Parse(updateCell.Value.ToString());
										}
									}
								}
								// Only the fee key, total deposit and refund amount are copied
								// from each row.
								SelectedDepositAccounts.Add(cldFee);
							}
						}
					}
					else
					{
						OpenMessageBox("There is no selected deposit accounts");
						result = Result.NoDataFound;
					}
				}
			}

			return result;
		}

		private Result LoadPrintReceiptPage()
		{
			Result result = Result.Success;
			ICaseContact caseContact = (ICaseContact)ServerApplication.NewComponent(CaseContact.ClassName, null, CurrentUser);

			if (caseContact != null)
			{
				// Uses the contact key saved by GetSelectedApplicant, or the default of 1 set by
				// SetDefaultValues.
				caseContact.CaseContactKey = (int)GetStateValue(m_ApplicantKey);
				result = caseContact.LoadByKey();
			}

			if (result.IsSuccess)
			{
				string sCustomer = "";
				string sAddress = "";

				// The contact's name and address are loaded only when its key is above 1.
				// Otherwise both strings stay empty.
				if (caseContact.Contact != null && caseContact.Contact.ContactKey > 1)
				{
					result = caseContact.Contact.LoadByKey();

					if (result.IsSuccess)
					{
						// Builds "First Middle. Last", adding the middle part and its period only
						// when a middle name exists.
						sCustomer = caseContact.Contact.Identity.FirstName.ToString() + " ";
						if (caseContact.Contact.Identity.MiddleName.Length > 0)
							sCustomer += caseContact.Contact.Identity.MiddleName.ToString() + ". ";

						sCustomer += caseContact.Contact.Identity.LastName.ToString();

						// Address lines are joined with a newline only after a line that is not
						// empty. City, state and postal code follow as "City State,  Postal", with
						// the state and its comma left out when the state is empty.
						sAddress += caseContact.Contact.AddressLine1.ToString();

						if (caseContact.Contact.AddressLine1.Length > 0)
							sAddress += "\n";

						sAddress += caseContact.Contact.AddressLine2.ToString();

						if (caseContact.Contact.AddressLine2.Length > 0)
							sAddress += "\n";

						sAddress += caseContact.Contact.City.ToString() + " ";

						if (caseContact.Contact.State.Length > 0)
							sAddress += caseContact.Contact.State.ToString() + ",  ";

						sAddress += caseContact.Contact.PostalCode.ToString();
					}
				}


				//customer info
				Label oLabel;
				oLabel = (Label)FindControl("lbCustomer");
				if (oLabel != null)
				{
					// The customer label is set only when a name was built. The address label is
					// always set, even to an empty string.
					if (sCustomer.Length > 0)
						oLabel.Text = sCustomer + "\n";
				}

				oLabel = (Label)FindControl("lbAddr");
				if (oLabel != null)
					oLabel.Text = sAddress;
			}

			// create transaction information (if Billing was NOT purchased)

			if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))           //no billing
			{
				if (RefundTransactions != null && RefundTransactions.Count > 0 && result.IsSuccess)
				{
					GroupBox gb = (GroupBox)FindControl("gbInfo");
					if (gb != null)
					{
						int iRowCount = 1;

						// Post-increment computes row 1 (top 128) and moves the counter to 2. Each
						// transaction takes three rows: number and date, then amount, then a rule.
						// For the first transaction that puts labels suffixed _2 at 128, amount
						// labels suffixed _3 at 144, and the line at 160. The next transaction
						// starts at 160 with suffix _4.
						int iCurrentTopOffset = m_iFirstRowTop + (m_iRowSpacing * (iRowCount++ - 1));

						// handle refund transactions
						foreach (int refundTransactionID in RefundTransactions)
						{
							IFeeTransaction refundTransaction = ServerApplication.NewComponent<IFeeTransaction>(CurrentUser);

							if (refundTransaction != null)
							{
								// Each stored int is used as the transaction number to load, and
								// the loaded values fill the labels.
								refundTransaction.TransactionNumber = refundTransactionID;
								refundTransaction.LoadByKey();

								// set transaction number
								Label oLabel = CreateLabel("Transaction #: " + refundTransaction.TransactionNumber.ToString(),
									"lblRefundTransNo_" + iRowCount.ToString(), m_iFirstColOffset,
									iCurrentTopOffset, EditBox.TextFormats.Text, 0, 300, false);

								gb.Controls.Add(oLabel);

								// set transaction date time
								oLabel = CreateLabel("Transaction Date: " + refundTransaction.TransactionDateTime.ToString(),
									"lblRefundTransDate_" + iRowCount.ToString(), m_iSecondColOffset,
									iCurrentTopOffset, EditBox.TextFormats.Text, 0, 300, false);

								gb.Controls.Add(oLabel);

								// move down one row

								iCurrentTopOffset = m_iFirstRowTop + (m_iRowSpacing * (iRowCount++ - 1));

								// The caption sits at left 16px. The currency value label sits at
								// left 26px, as an absolute position in the group box, and is
								// shown with 2 decimal places and width 200.
								oLabel = CreateLabel("Transaction Amount: ", "lblRefundTransAmtTxt_" + iRowCount.ToString(),
									m_iFirstColOffset, iCurrentTopOffset, EditBox.TextFormats.Text, 0, 300, false);

								gb.Controls.Add(oLabel);

								// set transaction total

								oLabel = CreateLabel(refundTransaction.Amount.ToString(), "lblRefundTransAmt_" + iRowCount.ToString(),
									m_iFirstXtraColOffset, iCurrentTopOffset,
									EditBox.TextFormats.Currency, 2, m_iTotalChangeOffset, false);

								gb.Controls.Add(oLabel);

								// move down one row again

								iCurrentTopOffset = m_iFirstRowTop + (m_iRowSpacing * (iRowCount++ - 1));

								// create horizontal line

								System.Web.UI.HtmlControls.HtmlGenericControl oCounterLine = CreateHorizontalLine(m_iFirstColOffset,
									iCurrentTopOffset, 290);
								gb.Controls.Add(oCounterLine);
							}
						}
					}
				}
			}

			//display Refund trans info on Receipt if Billing purchased
			else
			{
				// With Billing, the receipt lists deposit transactions whose numbers are stored on
				// the case's application as a comma-separated string.
				ICase cldCase = (ICase)CompList.GetByID(m_Case);
				String strRefundKeysBilling = cldCase.Application.RefundKeysBilling;
				GroupBox gb = (GroupBox)FindControl("gbInfo");
				if (gb != null)
				{
					int iRowCount = 1;

					int iCurrentTopOffset = m_iFirstRowTop + (m_iRowSpacing * (iRowCount++ - 1));
					string[] split = strRefundKeysBilling.Split(',');  //parse refund keys
					foreach (string Key in split)
					{
						// Convert.ToInt64 throws if an entry is empty or not numeric, such as
						// after a trailing comma.
						long lCurrentKey = Convert.ToInt64(Key);
						IDepositTransaction depositTrans = ServerApplication.NewComponent("Welririx.Billing.DepositTransaction", null, CurrentUser.UserInfo) as IDepositTransaction;
						depositTrans.DepositTransactionNumber = lCurrentKey;
						result += depositTrans.Load();
						// A row is drawn only while the accumulated result is successful and the
						// load found a record. The row layout matches the non-Billing branch.
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							// set transaction number
							Label oLabel = CreateLabel("Transaction #: " + depositTrans.DepositTransactionNumber.ToString(),
								"lblRefundTransNo_" + iRowCount.ToString(), m_iFirstColOffset,
								iCurrentTopOffset, EditBox.TextFormats.Text, 0, 300, false);

							gb.Controls.Add(oLabel);

							// set transaction date time
							oLabel = CreateLabel("Transaction Date: " + depositTrans.TransactionDateTime.ToString(),
								"lblRefundTransDate_" + iRowCount.ToString(), m_iSecondColOffset,
								iCurrentTopOffset, EditBox.TextFormats.Text, 0, 300, false);

							gb.Controls.Add(oLabel);

							// move down one row

							iCurrentTopOffset = m_iFirstRowTop + (m_iRowSpacing * (iRowCount++ - 1));

							oLabel = CreateLabel("Transaction Amount: ", "lblRefundTransAmtTxt_" + iRowCount.ToString(),
								m_iFirstColOffset, iCurrentTopOffset, EditBox.TextFormats.Text, 0, 300, false);

							gb.Controls.Add(oLabel);

							// set transaction total

							oLabel = CreateLabel(depositTrans.TransactionAmount.ToString(), "lblRefundTransAmt_" + iRowCount.ToString(),
								m_iFirstXtraColOffset, iCurrentTopOffset,
								EditBox.TextFormats.Currency, 2, m_iTotalChangeOffset, false);

							gb.Controls.Add(oLabel);

							// move down one row again

							iCurrentTopOffset = m_iFirstRowTop + (m_iRowSpacing * (iRowCount++ - 1));

							// create horizontal line

							System.Web.UI.HtmlControls.HtmlGenericControl oCounterLine = CreateHorizontalLine(m_iFirstColOffset,
								iCurrentTopOffset, 290);
							gb.Controls.Add(oCounterLine);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Builds an absolutely positioned label with the given text, ID, format and width, and
		/// places it by pixel TOP and LEFT styles inside its container.
		/// </summary>
		private Label CreateLabel(string text, string ID, int leftOffset,
			int topOffset, EditBox.TextFormats format,  short decimalPlaces, int width, bool multiLine)
		{
			Label lbl = new Label();

			lbl.Text = text;
			lbl.Style["POSITION"] = "absolute";
			lbl.FormatType = format;
			lbl.DecimalPlaces = decimalPlaces;
			lbl.Width = System.Web.UI.WebControls.Unit.Pixel(width);


			lbl.Style["TOP"] = topOffset.ToString() + "px";

			lbl.ID = ID;
			lbl.Style["LEFT"] = leftOffset + "px";

			lbl.AllowInternalLineBreak = multiLine;

			return lbl;
		}

		/// <summary>
		/// Builds an absolutely positioned hr element of the given pixel width, one pixel thick,
		/// used to separate transactions on the receipt.
		/// </summary>
		private System.Web.UI.HtmlControls.HtmlGenericControl CreateHorizontalLine(int leftOffset, int topOffset, int width)
		{
			System.Web.UI.HtmlControls.HtmlGenericControl htmlGenericCtrlHr = new System.Web.UI.HtmlControls.HtmlGenericControl("hr");
			htmlGenericCtrlHr.Style["TOP"] = topOffset.ToString() + "px";
			htmlGenericCtrlHr.Style["LEFT"] = leftOffset.ToString() + "px";
			htmlGenericCtrlHr.Style["POSITION"] = "absolute";
			htmlGenericCtrlHr.Attributes["width"] = width.ToString() + "px";
			htmlGenericCtrlHr.Attributes["SIZE"] = "1";

			return htmlGenericCtrlHr;

		}

		#endregion
	}
}
