using System;
using System.Collections;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Child applet over one case: lists the case's waivable fees, keeps a running total of the
	/// selected fees, and either waives the selected fees with a comment or hands a single fee's
	/// unpaid penalty to the billing penalty applet.
	/// </summary>
	public class CaseFeeWaiveApplet : ChildVisualApplet
	{
		#region Fields

		/// <summary>
		/// Component list key for the case; also used as the page item key and as one element of
		/// the security paths below.
		/// </summary>
		private const string m_Case = "Case";

		private const string ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID = "IsHideInApplicationVisible";

		private decimal m_TotalSelectedFees = 0m;

		#endregion Fields

		/// <summary>
		/// Gets or sets value of ISHIDEINAPPLCHECKBOXVISIBLE statevalue
		/// </summary>
		public bool IsHideInApplCheckBoxVisible
		{
			get
			{
				// An unset state value reads as false, so the checkbox value is only read on waive
				// after InitialLoad has granted access.
				return GetStateValue(ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID) != null && GetStateValue<bool>(ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID);
			}
			set
			{
				SaveStateValue(ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID, value);
			}
		}

		#region Overrides

		/// <summary>
		/// Retrieve applet settings
		/// </summary>
		/// <returns></returns>
		protected override Result RetrieveStateSettings()
		{
			Result rRet;

			rRet = base.RetrieveStateSettings();

			return rRet;
		}

		/// <summary>
		/// Save applet settings
		/// </summary>
		/// <param name="final"></param>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);

			// Persists the running total built by GetSelectedFees so it is kept in state between
			// round trips.
			this.SaveStateValue("TotalSelectedFees", m_TotalSelectedFees);
		}

		/// <summary>
		/// Cleanup State settings
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();

			ClearStateValue("TotalSelectedFees");
			ClearStateValue(ISHIDEINAPPLCHECKBOXVISIBLE_STATEVALUEID);

		}

		/// <summary>
		/// Add a new Case component to the Component List
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result rRet = Result.Success;
			try
			{
				rRet = base.SetDefaultValues();

				if (this.CompList != null)
					this.CompList.Clear();

				// The case is always registered under m_Case; InitView, LoadWaivableFees and
				// OnFeeWaive all look it up by that key.
				this.CompList.Add(this.NewComponent("Welririx.CDR.CodeEnforcement.Case", this.Context.CurrentUser), m_Case);
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return rRet;
		}

		/// <summary>
		/// Get transition to Grid page
		/// </summary>
		/// <param name="BusObjColl"></param>
		/// <returns></returns>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			BusObjColl.Add(new BusObjPageItem("CaseFeeWaiveGrid.aspx", "Welririx.CDR.CodeEnforcement.Case", m_Case));
			return Result.Success;
		}

		/// <summary>
		/// Check for Server Purchased License for 'CDR Billing' 
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result rRet = Result.Success;
			// The fee grid is filled only when the base load succeeds; a failed base load skips
			// the license and checkbox handling as well.
			rRet += base.InitialLoad();
			
			if (rRet.IsSuccess)
			{
				rRet = LoadWaivableFees();
				#region Find btnWaivePenalty button and hide it if 'CDR Billing' License not taken
				// Without the billing license the penalty button is hidden and the unpaid penalty
				// column is dropped from the grid state, so the grid never shows penalty amounts.
				if (!CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					NavigationBar navFeeWaiveBar = FindControl<NavigationBar>("nbCaseFeeWaive");

					if (navFeeWaiveBar != null)
					{
						Button btnWaivePenalty = FindControl<Button>("btnWaivePenalty");
						if (btnWaivePenalty != null)
							btnWaivePenalty.Visible = false;
					}
					// The grid control may not exist on this request; its state is then taken from
					// the stored control value instead.
					Grid gridFeeWaive = FindControl<Grid>("gFeeWaiveGrid");
					GridState feeGridState = null;

					// Verify our control reference to the grid.  
					// If its null then we probably have a control value we can retrieve
					if (gridFeeWaive == null)
						feeGridState = (GridState)this.GetControlValueContaining("gFeeWaiveGrid");
					else
						feeGridState = gridFeeWaive.State;

					// Verify that we have a valid GridState
					if (feeGridState != null)
					{
						GridColumn columnPenalty = null;

						foreach (GridColumn feeColumn in feeGridState.Columns)
						{
							// Find the 'Total Unpaid Penalty Amount' column and remove it
							if (feeColumn.InternalColumnID == "TotalUnpaidPenaltyAmount")
							{
								columnPenalty = feeColumn;
								break;
							}
						}
						// Remove the Penalty Column
						if (columnPenalty != null)
							feeGridState.Columns.Remove(columnPenalty);
					}

				}

				#endregion Find btnWaivePenalty button and hide it if 'CDR Billing' License not taken

				#region Hide IsHideInApplication Checkbox
				// The checkbox needs access on both the case-type path and the status path; either
				// one missing hides it.
				ICase currCase = CompList.GetById<ICase>(m_Case);
				if (currCase != null)
				{
					string[] caseTypeArray = { "CDR", "Code Enforcement", "Case Types", currCase.CaseType.CaseType, m_Case, "View Case", "View Fees", "Hide Fees" };
					string[] caseStatusArray = { "CDR", "Code Enforcement", "Status Codes", m_Case, "View Case", "View Fees", "Hide Fees", "Status", currCase.CaseInfoStatus.Code };

					bool hasSecurityAccess = CurrentUser.HasAccess(caseTypeArray) && CurrentUser.HasAccess(caseStatusArray);
					CheckBox cbHideInApplication = FindControl<CheckBox>("cbHideInApplication");

					if (cbHideInApplication != null)
						cbHideInApplication.Visible = hasSecurityAccess;

					// Stored so OnFeeWaive can tell whether to read the checkbox on a later
					// postback, when visibility is not known directly.
					IsHideInApplCheckBoxVisible = hasSecurityAccess;
				}
				#endregion Hide IsHideInApplication Checkbox

			}
			return rRet;
		}

		public override Result InitView(object objKey)
		{
			Result rRet = Result.Success;

			try
			{
				// objKey must be a boxed int; any other type throws and is reported through the
				// error box.
				int iKey = (int)objKey;
				ICase myCase = (ICase)CompList.GetByID(m_Case);
				myCase.CaseKey = iKey;

				rRet = myCase.LoadByKey();

				// The grid window opens only after the case has loaded from its key.
				if (rRet.IsSuccess)
					rRet = OpenWindow(PagePath + "/CaseFeeWaiveGrid.aspx", 800, 636);

			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return rRet;
		}

		#endregion Overrides

		#region Events

		/// <summary>
		/// Fee Selection Changed. 
		/// Look for permissions and enable/disable WaivePenalty button
		/// Handler for onClick of Fee Checkbox
		/// </summary>
		/// <returns></returns>
		public Result OnFeeSelect()
		{
			Result rRet = Result.Success;

			ArrayList alSelectedFees = new ArrayList();

			// Parse the Grid and make an array list of the Application Fee Keys the user selected
			GetSelectedFees(alSelectedFees);
			// The total is set even when nothing is selected; it is then 0.
			SetControlValue("ebTotalSelectedFees", m_TotalSelectedFees);

			#region Manage WaivePenalty button Security
			if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
			{
				// Single Fee Selected
				if (alSelectedFees.Count == 1)
				{
					// Enable or Disable the WaivePenalty button
					bool enableWaivePenalty = false;

					// Instantiate a new Fee
					IFee fee = NewComponent<IFee>();
					fee.ApplicationFeeKey = (int)alSelectedFees[0];
					fee.LoadByKey();

					// Check to see if this fee has any unpaid penalty
					if (fee.TotalUnpaidPenaltyAmount > 0m)
					{
						enableWaivePenalty = true;
					}
					rRet += Page.AddCommand(new CmdSetInternalButtonDisabled("btnWaivePenalty", !enableWaivePenalty));
				}
				else
				{
					rRet += Page.AddCommand(new CmdSetInternalButtonDisabled("btnWaivePenalty", true));
				}
			}
			#endregion Manage WaivePenalty button Security
			return rRet;
		}


		public Result OnFeeWaiveClose()
		{
			CompList.Clear();
			return CloseView(true);
		}

		/// <summary>
		/// Gets the list of selected fees to Waive fees
		/// </summary>
		/// <returns></returns>
		public Result OnFeeWaive()
		{
			Result rRet = Result.Success;

			string sComment = null;

			if (ValidatePageControls())
			{
				ICase myCase = (ICase)CompList.GetByID(m_Case);

				// Case is valid?
				if (myCase != null)
				{
					// Initialize our list for the FeeKeys
					ArrayList alSelectedFees = new ArrayList();

					if (alSelectedFees != null)
					{
						// Parse the grid for the Application Fee Keys the user selected
						rRet = GetSelectedFees(alSelectedFees);

						// GetSelectedFees returns NoDataFound when no rows are checked; that case
						// shows a message instead of waiving.
						if (rRet.IsSuccess && rRet.Code != Result.NoDataFound.Code)
						{
							bool hideInApplication = false;
							if (IsHideInApplCheckBoxVisible)
							{
								hideInApplication = this.GetControlValueContaining<bool>("cbHideInApplication");
							}

							sComment = (string)GetControlValue("ebWaiveComment");

							// Call Case.WaiveFees to Waive the array of fees we have acquired				
							rRet = myCase.WaiveFees(alSelectedFees, sComment, hideInApplication);

							if (rRet.IsSuccess)
							{
								// A successful waive clears the component list and closes the
								// view.
								rRet = OnFeeWaiveClose();
							}
						}
						else if (rRet.Code == Result.NoDataFound.Code)
						{
							// Nothing was Checked in the grid
							string sMessageBoxText = string.Empty;

							// Load the localized resource for message (no fees were selected)
							sMessageBoxText = ServerApplication.Strings.LoadLocalString("NoSelectedFees", this);

							// Open a Message Box
							OpenMessageBox(sMessageBoxText);
						}
					}
				}
			}

			return rRet;
		}

		/// <summary>
		/// Fee WaiveLineItem 
		/// </summary>
		/// <returns></returns>
		public Result OnWaiveLineItemPenalty()
		{
			Result rRet = Result.Success;

			// Initialize our list for the FeeKeys
			ArrayList alSelectedFees = new ArrayList();

			// User Security Check for 'CDR Billing' Server License
			if (CurrentUser.HasPurchasedServerLicense(EnumHelper.GetDescription(CDRProductFamily.Billing)))
			{
				// Parse the grid for the Application Fee Keys the user selected
				GetSelectedFees(alSelectedFees);

				// Check if the user has selected single fee
				if (alSelectedFees.Count == 1)
				{
					// Get an instance of the Fee to make sure its has a LineItemKey and Unpaid Penalty
					IFee fee = NewComponent<IFee>();
					fee.ApplicationFeeKey = (int)alSelectedFees[0];
					fee.LoadByKey();

					// Check to see if this fee has unpaid penalty > than a penny
					if (fee.LineItemKey > 1 && fee.TotalUnpaidPenaltyAmount > 0.01m)
					{
						// Waive a single penalty from a lineitem
						ILineItem lineItem = NewComponent<ILineItem>();
						lineItem.LineItemKey = fee.LineItemKey;
						lineItem.LoadByKey();
						rRet += CallChildApplet("Welririx.Billing.PenaltyRunWaivePenaltyApplet", new EventDelegate(OnWaiveLineItemPenaltyPopupClose), lineItem, PenaltyRunType.SingleUnpaidPenalty, ServerApplication.GetDateNow());
					}
				}
			}

			return rRet;
		}

		/// <summary>
		/// Method to perform close processing for the fee waive popup
		/// </summary>
		/// <param name="p_objParams"></param>
		/// <returns></returns>
		public Result OnWaiveLineItemPenaltyPopupClose(params object[] p_objParams)
		{
			Result rRet = Result.Success;
			if (p_objParams.Length > 0)
			{
				// The popup returns the run type as its first parameter; Enum.Parse throws if that
				// text is not a PenaltyRunType name.
				var penaltyRun = (PenaltyRunType)Enum.Parse(typeof(PenaltyRunType), p_objParams[0].ToString());
                // A cancelled run leaves this window open; any other result closes it.
                if (penaltyRun != PenaltyRunType.PenaltyRunCancelCalc)
				{
					rRet += OnFeeWaiveClose();
				}
			}
			return rRet;
		}

		#endregion Events

		#region Private Helpers

		/// <summary>
		/// Read grid through grid state and perform operations
		/// with the selected rows.
		/// </summary>
		/// <param name="SelectedFeesList"></param>
		/// <returns></returns>
		private Result GetSelectedFees(ArrayList SelectedFeesList)
		{
			Result rRet = Result.Success;

			string sGridID = "gFeeWaiveGrid";

			// Check for null
			if (sGridID != null)
			{
				// Get the GridState control value
				GridState gridState = base.GetControlValue(sGridID) as GridState;

				if (gridState != null)
				{
					// Reset our total selected fee variable
					m_TotalSelectedFees = 0m;

					// Check for the selected rows count
					if (gridState.SelectedRows.Count > 0)
					{
						// Clear the session list of keys
						SelectedFeesList.Clear();

						// Loop through the selected rows
						foreach (GridState.GridRow row in gridState.SelectedRows)
						{
							// Create a reference of a Fee
							IFee fee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, this.CurrentUser);
							foreach (GridState.GridCell cell in row.Cells)
							{
								// Column ID
								if (fee != null && cell.Column.ID != null)
								{
									// Get it by key
									if (cell.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
									{
										// Push our key on the ArrayList
										SelectedFeesList.Add(int.Parse(cell.Value.ToString()));
									}
									// Add up the fees
									else if (cell.Column.Bind.CompareTo("Fee.TotalAmount") == 0)
									{
										// Create a decimal instance
										decimal feeSelected = 0m;

										// Get decimal value from GridState cell
										feeSelected = decimal.Parse(cell.Value.ToString());

										// Increment our total amount selected
										m_TotalSelectedFees += feeSelected;
									}
								}
							}
						}
					}
					else
					{
						rRet = Result.NoDataFound;
					}
				}
			}


			return rRet;
		}

		/// <summary>
		/// Load the Waivables
		/// </summary>
		/// <param name="dsFeeData"></param>
		/// <returns></returns>
		private Result LoadWaivableFeeData(DataSetPager dsFeeData)
		{
			Result rRet = Result.Success;

			string sGridID = "gFeeWaiveGrid";
			Grid gridFeeWaive = (Grid)FindControl(sGridID);
			if (dsFeeData.Tables.Count > 0)
			{
				DataTablePager tpFeeData = dsFeeData.Tables[0];
				// Paging is turned off so every waivable fee is loaded into the grid at once.
				tpFeeData.AutoPage = false;
				if (gridFeeWaive != null)
				{
					if (rRet.IsSuccess)
						gridFeeWaive.AddData(tpFeeData);
				}
				else
				{
					GridState grdFeeState = (GridState)GetControlValue(sGridID);
					if (grdFeeState != null && rRet.IsSuccess)
						grdFeeState.AddData(tpFeeData);
				}
			}

			return rRet;
		}

		/// <summary>
		/// Load Scheduled Related Fees into grid
		/// </summary>
		/// <returns></returns>
		private Result LoadWaivableFees()
		{
			Result rRet = Result.Success;

			DataSetPager dsFeeData;

			// Get the case by key
			ICase myCase = (ICase)CompList.GetByID(m_Case);

			if (myCase != null)
			{
				// Check to see if we have a valid application
				if (myCase.Application.ApplicationKey > 1)
				{
					// Retrieve the Scheduled Related Fees
					rRet = myCase.Application.GetWaivableFees(out dsFeeData, CDRProductFamily.CodeEnforcement);

					if (rRet.IsSuccess)
					{
						// Load the Waivable Fee Data
						rRet = LoadWaivableFeeData(dsFeeData);
					}
				}
			}

			return rRet;
		}
		#endregion Private Helpers
	}
}
