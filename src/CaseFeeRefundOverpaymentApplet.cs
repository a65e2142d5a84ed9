/*
 * Runs the overpayment refund flow for a code enforcement case across four pages: applicant
 * selection, refund amount entry, supervisor approval and receipt. SetDefaultValues seeds the
 * state values and builds the Case, FeeTransaction, Fee and SupervisorApproval components, and
 * InitView then loads the case and opens the applicant page. The flow keeps a Stack of page names
 * in state: every navigation pushes the new page, and InitialLoad peeks at the top to decide which
 * page to fill. Button handlers move data forward through state values, namely the contact key,
 * the overpayment total, the refund amount and the refund key, and the receipt page reads those
 * values back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.CDR;
using Welririx.CDR.Common;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.ConfigurationNew.Derived.CDR;
using Welririx.Resources;
using Welririx.UI.UserInteraction;
using Welririx.UI.Web.Controls;


namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Case Refund Overpayment Applet
	/// </summary>
	public class CaseFeeRefundOverpaymentApplet : CDRCommonApplet.CDRFeePayAppletBase
	{
		#region "Private Variables"

		// These are the object keys used for the CompList and the state values.
		private const string m_Case = "Case";
		private const string m_FeeTransaction = "FeeTransaction";
		private const string m_Fee = "Fee";
		private const string m_SupervisorApproval = "SupervisorApproval";
		/// <summary>
		/// State key for the Stack of page file names; the top entry is the page InitialLoad treats
		/// as current.
		/// </summary>
		private const string m_PageNav = "PageNav";
		/// <summary>
		/// Holds the selected CaseContactKey, which is 1 until GetSelectedApplicant stores the
		/// chosen row.
		/// </summary>
		private const string m_ContactKey = "ContactKey";
		private const string m_SaveOverpayment = "SaveOverpayment";
		private const string m_ActOverpayment = "ActOverpayment";
		/// <summary>
		/// Starts at 1; on the non-billing receipt path only a value above 1 is treated as a real
		/// refund transaction number.
		/// </summary>
		private const string m_SaveRefundKey = "SaveRefundKey";
		/// <summary>
		/// Column IDs passed to ShowHideRespAccountHolderGridColumn on the applicant page.
		/// </summary>
		private const string PrimaryApplicantGridColumnId = "gcPrimaryApplicant";
		private const string RespAcctHolderGridColumnId = "gcRespAccountHolder";

		#endregion

		#region Constructors

		/// <summary>
		/// A constructor.
		/// </summary>
		public CaseFeeRefundOverpaymentApplet()
		{
		}

		#endregion Constructors
		
		#region "Applet Overrides"
		
		/// <summary>
		/// Adds nothing to the base behaviour.
		/// </summary>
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
		/// Clears the five state values that SetDefaultValues seeds, after the base cleanup has
		/// run.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
						
			// Clear saved navigation
			this.ClearStateValue(m_PageNav);
			this.ClearStateValue(m_ContactKey);
			this.ClearStateValue(m_SaveOverpayment);
			this.ClearStateValue(m_ActOverpayment);
			this.ClearStateValue(m_SaveRefundKey);
		}
		
		/// <summary>
		/// Seeds state before calling the base, then rebuilds CompList from empty. Because the list
		/// is cleared first, each GetByID check below finds nothing, so a fresh component is
		/// created for each key. Any exception is shown in an error box and the base result is
		/// still returned.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
			
			try
			{
				Stack pageNav = new Stack();

				if(pageNav != null)
				{
					this.SaveStateValue(m_PageNav, pageNav);
				}

				// Save the default contact
				this.SaveStateValue(m_ContactKey, 1);
				// The decimal zero matches the decimal cast the receipt page applies to
				// m_SaveOverpayment.
				this.SaveStateValue(m_SaveOverpayment, 0m);
				this.SaveStateValue(m_ActOverpayment, 0m);
				this.SaveStateValue(m_SaveRefundKey, 1);

				res = base.SetDefaultValues();
			
				if(CompList != null)
				{
					CompList.Clear();
				}
			
				// Create new objects
				CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.Case", Context.CurrentUser), m_Case);

				// Fee Transaction Component
				if(CompList.GetByID(m_FeeTransaction) == null)
				{
					IFeeTransaction feeObj = (IFeeTransaction)ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, CurrentUser);

					if(feeObj != null)
					{
						CompList.Add(feeObj, m_FeeTransaction);
					}
				}
				
				// Fee
				if(CompList.GetByID(m_Fee) == null)
				{
					IFee fee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);

					if(fee != null)
					{
						CompList.Add(fee, m_Fee);
					}
				}

				if(CompList.GetByID(m_SupervisorApproval) == null)
				{
					ISupervisorApproval supApprove = (ISupervisorApproval)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.SupervisorApproval", null, CurrentUser);
					if(supApprove != null)
					{
						CompList.Add(supApprove, m_SupervisorApproval);
					}    
				}
			}
			catch (Exception eX)
			{
				OpenErrorBox(eX);
			}

			return res;
		}
		
		
		 /// <summary>
		 /// Dispatches on the page name at the top of the navigation stack, using an exact,
		 /// case-sensitive name match. It does nothing beyond the base when the base load fails.
		 /// </summary>
		 protected override Result InitialLoad() 
		 { 
			 Result res = Result.Success; 
			 
			 res += base.InitialLoad();

			 if (res.IsSuccess)
			 {     
				 string strPage = GetCurrentPage();
	
	#region CaseFeeRefundOverpayment.aspx
				 if ( String.Compare(strPage, "CaseFeeRefundOverpayment.aspx") == 0)
				 {
					 ICase caseObj = (ICase)CompList.GetByID(m_Case);
					 IFeeTransaction feeTrans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
	
					 if(caseObj != null && feeTrans != null)
					 {
						 // Pre-fills the refund amount with the case's whole overpayment total,
						 // which is the largest amount OnFeeRefundDetailOverpaymentNext accepts.
						 feeTrans.Amount = caseObj.Application.TotalOverpayments;
					 }
					 NavigationBar nb = FindControl<NavigationBar>("nbCaseRefundOverpaymentDetail");
					 if (nb != null)
					 {
						 Welririx.Core.ConfigurationNew.Derived.CDR.CDRConfig Config = (Welririx.Core.ConfigurationNew.Derived.CDR.CDRConfig)
						    ServerApplication.ConfigContext.GetConfig("CDR");

						// When the product family needs no approval, the Next button, which leads
						// to the supervisor page, is removed. Otherwise the refund button is
						// removed so the user must go through approval.
						if (Config != null && !Config.RefundOverpaymentsRequiresApproval(caseObj.Application.CDRProductFamily))
						{
							int nPosition = nb.Items.FindButton(Welririx.UI.Web.Controls.Button.PredefinedButtons.BtnNext);
							if (nPosition != -1)
							{
								nb.Items.RemoveAt(nPosition);
							}
						}
						else
						{
							//Grab all the buttons on the Navigation Bar.
							foreach (Welririx.UI.Web.Controls.Button btn in nb.Items)
							{
								//find the button id that has "btnRefund" in it
								if (btn.ID != null && btn.ID.Contains("btnRefund"))
								{
									//Found it then remove it.
									nb.Items.Remove(btn);
									// Stops right after Remove, because continuing the foreach
									// over a collection that has just changed would invalidate its
									// enumerator. Only the first button whose ID contains the text
									// is removed.
									break;
								}
							}
						}
					}
				 }
	#endregion
	#region CaseFeeRefundOverpaymentApplicant.aspx
				 else if (string.Compare(strPage, "CaseFeeRefundOverpaymentApplicant.aspx") == 0)
				 {
					// Get Case obj
					ICommonApplication commAppObj = CompList.GetById<ICommonApplication>(m_Case);
					
					// Applicant grid.
					Welririx.UI.Web.Controls.Grid gApplicants = (Welririx.UI.Web.Controls.Grid)FindControl("gApplicants"); 
					
					// Save the cases overpayment amount
					SaveStateValue(m_SaveOverpayment, commAppObj.Application.TotalOverpayments);

					if (commAppObj != null)
					{
						ICommonApplicant resAccountHolder;
						
						// Select responsible account holder in the grid
						res = SelectAndGetResponsibleAccountHolder(commAppObj, gApplicants, out resAccountHolder);
						
						if (res.IsSuccess)
						{
							// show/hide the responsible account holder grid column based on
							//product rules for this case's family
							res = ShowHideRespAccountHolderGridColumn(gApplicants, commAppObj.CommonApplicationType, PrimaryApplicantGridColumnId, RespAcctHolderGridColumnId);
						}
					}
				 }
	#endregion
	#region CaseFeeRefundOverpaymentReceipt.aspx
				 else if (string.Compare(strPage, "CaseFeeRefundOverpaymentReceipt.aspx") == 0)
				 {
					 // Display Overpay Amount
					 decimal ovpAmt =  (decimal)GetStateValue(m_SaveOverpayment);
					   
					 // Shows the overpayment total saved when the applicant page loaded, which is
					 // the total before the refund, not the refunded amount.
					 SetControlValue("lbOverpayAmt", ovpAmt.ToString());
	
					 string customer = "";
					 string address = "";
					 // get the contact from the contact component if the contract exist or from the refund txn					 
					 if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					 {
						 //Populate refund amount based on actual refund amount
                         SetControlValue("lbRefundAmt", (string) GetStateValue(m_ActOverpayment));

                        // Get Refund Key
                        string refundKeyBilling = (string) GetStateValue(m_SaveRefundKey);
                        // With the billing license, the saved refund key is passed to
                        // ShowRefundDetails and the receipt contact comes from the applicant
                        // chosen earlier.
                        ShowRefundDetails(refundKeyBilling);

                        // Get contact object, then load contact from db (might not be necessary but I'd like the whole object)
                        int iContactKey = (int)GetStateValue(m_ContactKey);
						ICaseContact contact = ServerApplication.NewComponent ("Welririx.CDR.CodeEnforcement.CaseContact", null, CurrentUser) as CodeEnforcement.ICaseContact;
						contact.CaseContactKey = iContactKey;
						res += contact.LoadByKey();

						if (res.IsSuccess)
						{
							// Builds the name as first name, a space, then the middle name plus ".
							// " if there is one, then the last name. For example, "First", "M" and
							// "Last" give "First M. Last", and with no middle name the result is
							// "First Last".
							customer = contact.Contact.Identity.FirstName + " ";
							if (contact.Contact.Identity.MiddleName.Length > 0)
							{
								customer += contact.Contact.Identity.MiddleName + ". ";
							}
							customer += contact.Contact.Identity.LastName;

							address += contact.Contact.AddressLine1;
							if (contact.Contact.AddressLine1.Length > 0)
								address += "\n";
							address += contact.Contact.AddressLine2;
							if (contact.Contact.AddressLine2.Length > 0)
								address += "\n";
							address += contact.Contact.City + " ";
							if (contact.Contact.State.Length > 0)
								address += contact.Contact.State + ",  ";
							address += contact.Contact.PostalCode;
						}
					}
					else // no refund payment will be processed for billing installations
					{
						int nRefundKey = (int)GetStateValue(m_SaveRefundKey);
						
						// A value of 1 is the default from SetDefaultValues, so no refund
						// transaction is loaded and the name and address stay empty.
						if (nRefundKey > 1)
						{
							//We have a refund transaction key, get the refund transaction object
							IRefundTransaction refund = ServerApplication.NewComponent("Welririx.CDR.RefundTransaction", null, CurrentUser) as IRefundTransaction;

							if (refund != null)
							{
								// Set refund transaction number and load
								refund.RefundTransactionNumber = (int)GetStateValue(m_SaveRefundKey);
								refund.LoadByKey();

								// Populate Refund amount and Refund Transaction Details
								SetControlValue("lbRefundAmt", refund.RefundAmount.ToString());
								SetControlValue("lbTransNo", refund.RefundTransactionNumber.ToString());

								// The refund transaction number and time are filled only on this
								// non-billing path.
								SetControlValue("lbTransDateTime", refund.TransactionDateTime.ToString());

								// Get contact object, then load contact from db (might not be necessary but I'd like the whole object)
								res = refund.Contact.LoadByKey();

								if (res.IsSuccess)
								{
									customer = refund.Contact.Identity.FirstName + " ";
									if (refund.Contact.Identity.MiddleName.Length > 0)
									{
										customer += refund.Contact.Identity.MiddleName + ". ";
									}
									customer += refund.Contact.Identity.LastName;

									address += refund.Contact.AddressLine1;
									if (refund.Contact.AddressLine1.Length > 0)
										address += "\n";
									address += refund.Contact.AddressLine2;
									if (refund.Contact.AddressLine2.Length > 0)
										address += "\n";
									address += refund.Contact.City + " ";
									if (refund.Contact.State.Length > 0)
										address += refund.Contact.State + ",  ";
									address += refund.Contact.PostalCode;
								}
							}
						}
					}
						
					Welririx.UI.Web.Controls.Label lbCustomer = (Welririx.UI.Web.Controls.Label) FindControl("lbCustomer");
					if (lbCustomer != null)
					{
						// The label is set only when a name was built, and a newline is added
						// after it.
						if (customer.Length > 0)
						{
							lbCustomer.Text = customer + "\n";
						}
					}
					
					Welririx.UI.Web.Controls.Label lbAddr = (Welririx.UI.Web.Controls.Label) FindControl("lbAddr");
					if (lbAddr != null)
					{
						// An empty address is still written, which blanks the label.
						lbAddr.Text = address;
					}
				 }
	#endregion
			 }
			
			return res; 
		}  

		/// <summary>
		/// Expects objKey to be an int case key. It loads that case into the component already in
		/// CompList, then opens the applicant page at 800 by 636 and pushes it as the first entry
		/// of the navigation stack. Errors go to an error box.
		/// </summary>
		public override Result InitView(object objKey)
		{
			Result res = Result.Success;
			
			try
			{
				int caseKey = (int)objKey;
	
				// Get Case
				ICase caseObj = (ICase)CompList.GetByID(m_Case);
				caseObj.CaseKey = caseKey;
				res = caseObj.LoadByKey();
			
				if (res.IsSuccess)
				{
					// Show new view
					res = OpenWindow(PagePath + "/CaseFeeRefundOverpaymentApplicant.aspx", 800, 636);

					// Add current View to navigation
					AddCurrentPage("CaseFeeRefundOverpaymentApplicant.aspx");
				}
			}
			catch (Exception eX)
			{
				OpenErrorBox(eX);
			}
			
			return res;
		}

		#endregion "Applet Overrides"

		#region "Navigation"

		/// <summary>
		/// Adds the current page.
		/// </summary>
		/// <param name="sCurrentPageUrl">The s current page URL.</param>
		private void AddCurrentPage(string sCurrentPageUrl)
		{
			// Does nothing when the stack is missing from state.
			Stack pageNav = (Stack)GetStateValue(m_PageNav);
			
			if(pageNav != null)
			{
				pageNav.Push(sCurrentPageUrl);
			}
		}

		/// <summary>
		/// Gets the Previous page.
		/// </summary>
		/// <returns>Previous Page in flow</returns>
		private string GetPreviousPage()
		{
			string sPreviousPage = "";
			
			Stack pageNav = (Stack)GetStateValue(m_PageNav);

			if(pageNav != null)
			{
				// The stack needs at least two entries: Pop discards the current page and Peek
				// reads the one beneath it, and Peek on an empty Stack throws
				// InvalidOperationException. The popped page is not restored.
				pageNav.Pop();
				sPreviousPage = (string)pageNav.Peek();
			}

			return sPreviousPage;
		}

		/// <summary>
		/// Gets the current page.
		/// </summary>
		/// <returns></returns>
		private string GetCurrentPage()
		{
			string sCurrentPage = "";
			
			Stack pageNav = (Stack)GetStateValue(m_PageNav);

			if(pageNav != null)
			{
				// Returns the top entry without removing it. Peek on an empty Stack throws, so
				// InitView must have pushed a page first.
				sCurrentPage = (string)pageNav.Peek();
			}

			return sCurrentPage;
		}
		
		#endregion "Navigation"

		#region "Button Handlers"

		/// <summary>
		/// On transaction close.
		/// </summary>
		/// <returns></returns>
		public Result OnRefundOverpaymentClose() 
		{
			// Drops every component before closing, so a new flow starts from SetDefaultValues.
			CompList.Clear();
			return this.CloseView(true);
		}

		/// <summary>
		/// On Fee Refund Refund previous.
		/// </summary>
		public void OnFeeRefundPrevious()
		{
			string sPreviousPage = "";
			string sPreviousPageUrl = "";

			// Get previous page
			sPreviousPage = GetPreviousPage();

			// Setup URL to page
			if(sPreviousPage.Length > 0)
			{
				// Navigates only when a page name was found. The previous page was already pushed,
				// so the stack is not pushed again here.
				sPreviousPageUrl = PagePath + "/" + sPreviousPage;
				SetViewPage(sPreviousPageUrl);
			}
		}

		/// <summary>
		/// On Refund Overpayment Applicant Next.
		/// </summary>
		public Result OnRefundOverpaymentApplicantNext()
		{
			Result res = Result.Success;

			// Get contact key
			res = GetSelectedApplicant();

			// GetSelectedApplicant returns NoDataFound only when the grid has state but no
			// selected row, so the flow also advances with the default contact key when the grid
			// has no state.
			if(res.Code != Result.NoDataFound.Code)
			{
				// Navigate
				SetViewPage(PagePath + "/" + "CaseFeeRefundOverpayment.aspx");

				// Add Current page to navigation
				AddCurrentPage("CaseFeeRefundOverpayment.aspx");
			}
			return res;
		}	
	
		/// <summary>
		/// On Fee Refund Detail - overpayment Next.
		/// </summary>
		public Result OnFeeRefundDetailOverpaymentNext()  
		{                                                 
			Result res = Result.Success;

			if(ValidatePageControls() == true)
			{
				ICase caseObj = (ICase)CompList.GetByID(m_Case);
				IFeeTransaction feeTrans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);

				if(feeTrans != null && caseObj != null)
				{
					// Accepts amounts from 0.001 up to the case's total overpayments. For a total
					// of 50.00, an amount of 60 or 0 is rejected and 50 is accepted. A rejection
					// returns Success, so the page stays open and shows only the validation
					// message.
					if ((feeTrans.Amount > caseObj.Application.TotalOverpayments) || (feeTrans.Amount < 0.001m))
					{
						SetValidationMessage("ebRefundAmt", "Invalid refund amount");
						return res;
					}
				}

				// Save Refund Amount for receipt screen
				SaveStateValue(m_ActOverpayment, feeTrans.Amount.ToString());

				Welririx.Core.ConfigurationNew.Derived.CDR.CDRConfig Config = (Welririx.Core.ConfigurationNew.Derived.CDR.CDRConfig)
					ServerApplication.ConfigContext.GetConfig("CDR");

				// Without required approval, the refund runs at once with the SupervisorApproval
				// component as SetDefaultValues created it. Otherwise the user is sent to the
				// supervisor page, whose button reaches OnFeeRefund.
				if (Config != null && !Config.RefundOverpaymentsRequiresApproval(caseObj.Application.CDRProductFamily))
				{
					ISupervisorApproval supervisor = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);
					res = PerformTheRefund(supervisor);
				}
				else
				{		
					// Navigate
					SetViewPage(PagePath + "/" + "CaseFeeRefundSupervisor.aspx");

					// Add Current page to navigation
					AddCurrentPage("CaseFeeRefundSupervisor.aspx");
				}
			}
			return res; 
		}     
				
		/// <summary>
		/// On Fee Refund.
		/// </summary>
		public Result OnFeeRefund()
		{
			Result res = Result.Success;
			bool bValid = true;

			if(ValidatePageControls() == true)
			{
				ISupervisorApproval supervisor = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);

				if (supervisor != null)
				{
					// A user name must be non-empty and not a single space before the supervisor
					// is loaded.
					if(bValid && supervisor.Supervisor.UserName.Length > 0 && supervisor.Supervisor.UserName.CompareTo(" ") != 0) 
					{
						res = supervisor.Supervisor.Load();
						if (res.IsSuccess)
						{
							if (!supervisor.Supervisor.Employee.IsSupervisor)
							{ 
								SetValidationMessage("ebUserName", "This user name does not belong to a supervisor");
								bValid = false;
							}  
							else
							{
								// Check password for employee
								IAccessUser user = (IAccessUser)ServerApplication.NewComponent("Welririx.Core.AccessControl.AccessUser", null, CurrentUser);  
								
								if(user != null)
								{ 
									string password = "";
									password = (string)GetControlValue("ebPassword");
									user.UserName = supervisor.Supervisor.UserName;
									user.Load();
									// Starts as true, so if ComparePassword fails, no password
									// message is set and the failed result stops the refund
									// instead.
									bool comparePassword = true;
									res += user.ComparePassword(password, ref comparePassword);
									if(res.IsSuccess && !comparePassword) 
									{
										// Set validation message 
										SetValidationMessage("ebPassword", "Invalid Password"); 
										bValid = false;
									}                                                      
								}                                                          
							}
						}
					}
					else
					{
						SetValidationMessage("ebUserName", "A supervisor user name is required");
						bValid = false;
					}

					// The refund runs only when every load and check succeeded and no validation
					// message was raised. A null approval component returns Success without
					// refunding.
					if (res.IsSuccess)
					{
						if(bValid)
						{
							res = PerformTheRefund(supervisor);
						}
					}
				}
			}
			
			return res;
		}
		
		#endregion "Button Handlers"

		#region "Private Methods"
		
		/// <summary>
		/// Performs the refund.
		/// </summary>
		/// <param name="supervisorApproval">The supervisor approval.</param>
		private Result PerformTheRefund(ISupervisorApproval supervisorApproval)
		{
			Result res = Result.Success;

			ICase caseObj = (ICase)CompList.GetByID(m_Case);
			IFeeTransaction feeTrans = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
			IFee fee = (IFee)CompList.GetByID(m_Fee);
			ICaseContact caseContactObj = ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.CaseContact", null, CurrentUser) as ICaseContact;
			IRefundTransaction refundTrans = ServerApplication.NewComponent("Welririx.CDR.RefundTransaction", null, CurrentUser) as IRefundTransaction;

			// Links the fee transaction to the case's application, and the approval to the case,
			// before calling RefundOverpayments, which fills refundTrans through the ref
			// parameter.
			feeTrans.Application.ApplicationKey = caseObj.Application.ApplicationKey;

			supervisorApproval.Case = caseObj;

			caseContactObj.CaseContactKey = (int)GetStateValue(m_ContactKey);

     		res = caseObj.RefundOverpayments(ref refundTrans, caseContactObj, feeTrans, supervisorApproval);

			if (res.IsSuccess)
			{
				// Save Refund number for receipt screen
				if(CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					// Billing installations store the application's billing refund keys, and the
					// others store the refund transaction number. The receipt page reads back
					// whichever form was saved.
					SaveStateValue(m_SaveRefundKey, caseObj.Application.RefundKeysBilling);
				}
				else
				{
					SaveStateValue(m_SaveRefundKey, refundTrans.RefundTransactionNumber);
				}

				//Navigate to fee refund receipt page
				SetViewPage(PagePath + "/" + "CaseFeeRefundOverpaymentReceipt.aspx");

				// Add Current page to navigation
				AddCurrentPage("CaseFeeRefundOverpaymentReceipt.aspx");
			}
			else if (res.Code == 8985989 || res.Code == 8985990 || res.Code == 6442001 ||
				res.Code == 6441002 || res.Code == 6442000 || res.Code == 2473970 || res.Code == 2473971)
			{
				// Only the listed result codes get a message box, each with its own suffix. The
				// result is then replaced by the message box result, while any other failure code
				// is returned unchanged.
				string sMessage = "Overpayment approval not allowed";
				switch (res.Code)
				{
					case 8985989:
						sMessage += " - No line item setup associated.";
						break;
					case 8985990:
						sMessage += " - No bill type defined.";
						break;
					case 6442001:
						sMessage += " - Approval level not set.";
						break;
					case 6441002:
						sMessage += " - No Approval level.";
						break;
					case 6442000:
						sMessage += " - Approval amounts are all zero.";
						break;
					case 2473970:
						sMessage += " - Approval setup not defined.";
						break;
					case 2473971:
						sMessage += " - No default adjustment setup.";
						break;
				}
				res = base.OpenMessageBox(sMessage);
			}

			return res;
		}
		
		
		/// <summary>
		/// Gets the selected applicant.
		/// </summary>
		/// <returns></returns>
		private Result GetSelectedApplicant()
		{
			Result res = Result.Success;

			string id = "gApplicants";
			if (id != null)
			{
				// Reads the posted grid state. When there is none, the result stays Success and
				// the contact key is left as it was.
				GridState gridStateData = GetControlValue(id) as GridState;

				if (gridStateData != null)
				{
					if (gridStateData.SelectedRows.Count > 0)
					{
						foreach (GridState.GridRow row in gridStateData.SelectedRows)
						{
							foreach (GridState.GridCell cell in row.Cells) 
							{
								if (cell.Column.ID != null)
								{
									// The key is taken from the cell bound to CaseContactKey. If
									// several rows are selected, the last row wins. Int32.Parse
									// throws on a non-numeric value.
									if (cell.Column.Bind.CompareTo("CaseContactKey") == 0)
									{
										int nContactKey = Int32.Parse(cell.Value.ToString());
										
										//Save the contact key
										SaveStateValue(m_ContactKey, nContactKey);
									}	
								}
							}
						}
					}
					else
					{
						base.OpenMessageBox("There is no selected applicant");
						// Save the default contact
						SaveStateValue(m_ContactKey, 1);
						// Resets the contact key to its default of 1 and returns NoDataFound, so
						// OnRefundOverpaymentApplicantNext does not advance.
						res = Result.NoDataFound;
					}
				}
			}
			return res;
		}
        #endregion "Private Methods"
    }
}
