/*
 * Runs a multi-page wizard that refunds one paid fee on a case. InitView loads the case and opens
 * the fee grid. OnFeeRefundGridNext loads the chosen fee and picks one of two detail pages, and
 * OnFeeRefundDetailNext checks the amount and moves to the supervisor page. OnFeeRefund then
 * checks the supervisor's credentials, the amount and the available balance before calling
 * RefundFee. The Case, Fee, FeeTransaction and SupervisorApproval components live in CompList
 * under the m_ constants, and a Stack of page names kept in state drives both InitialLoad and the
 * Previous button. When the available balance is below the requested amount, a confirm popup
 * passes the decision to CheckValid, which refunds the smaller amount kept in state.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Collections;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;

using Resources = Welririx.Resources;

using AccessControl = Welririx.Core.AccessControl;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using CDR = Welririx.CDR;
using Welririx.CDR.CodeEnforcement.Business;

using Config = Welririx.Core.ConfigurationNew.Derived;
using CustomComponents = Welririx.CustomComponents;

using pr = Welririx.Core.Log.PerformanceRecord;

namespace Welririx.CDR.CodeEnforcement
{
    public class CaseFeeRefundApplet : ChildVisualApplet
    {
        /// <summary>
        /// IDs under which the four business components are stored in CompList; every lookup in
        /// this class goes through these names.
        /// </summary>
        private const string m_Case = "Case";
        private const string m_FeeTransaction = "FeeTransaction";
        private const string m_Fee = "Fee";
        private const string m_SupervisorApproval = "SupervisorApproval";

        /// <summary>
        /// State key for the Stack of page file names; its top entry is the page that InitialLoad
        /// and GetCurrentPage treat as current.
        /// </summary>
        private const string m_PageNav = "PageNav";

        public CaseFeeRefundApplet()
            : base()
        { }

    
        protected override Result RetrieveStateSettings()
        {
            Result res = base.RetrieveStateSettings();

            return res;
        }

        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            // Both state values are removed, so a later run starts with no page history and no
            // leftover available refund amount.
            ClearStateValue(m_PageNav);
            ClearStateValue("AvailRefundAmt");
        }


        /// <summary>
        /// Resets the page history and rebuilds CompList with new components. Any exception is
        /// shown in an error box, and the result from base.SetDefaultValues is returned.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            try
            {
                // A new, empty Stack replaces any earlier page history before any page is pushed.
                Stack pageStack = new Stack();
                if (null != pageStack)
                {
                    SaveStateValue(m_PageNav, pageStack);
                }

                result = base.SetDefaultValues();

                // Because the list is cleared first, the GetByID checks below find nothing and
                // each component is created anew; a component whose creation returns null is
                // simply left out.
                if (null != CompList)
                    CompList.Clear();

                //Case
                CompList.Add(base.NewComponent("Welririx.CDR.CodeEnforcement.Case", Context.CurrentUser), m_Case);

                //FeeTransaction
                if (null == CompList.GetByID(m_FeeTransaction))
                {
                    IFeeTransaction feeTran = (IFeeTransaction)ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, CurrentUser);
                    if (null != feeTran)
                        CompList.Add(feeTran, m_FeeTransaction);
                }

                //Fee
                if (null == CompList.GetByID(m_Fee))
                {
                    IFee Fee = (IFee)ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser);
                    if (null != Fee)
                        CompList.Add(Fee, m_Fee);
                }

                //SupervisorApproval
                if (null == CompList.GetByID(m_SupervisorApproval))
                {
                    ISupervisorApproval supApproval = (ISupervisorApproval)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.SupervisorApproval", null, CurrentUser);
                    if (null != supApproval)
                        CompList.Add(supApproval, m_SupervisorApproval);
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return result;
        }

        /// <summary>
        /// Pairs the grid page with the Case component and the detail page with the FeeTransaction
        /// component, both under the Case type name.
        /// </summary>
        public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
        {
            BusObjColl = new BusObjPageCollection();
            BusObjColl.Add(new BusObjPageItem("CaseFeeRefundGrid.aspx", "Welririx.CDR.CodeEnforcement.Case", m_Case));
            BusObjColl.Add(new BusObjPageItem("CaseFeeRefundDetail.aspx", "Welririx.CDR.CodeEnforcement.Case", m_FeeTransaction));

           
            return Result.Success;
        }

        /// <summary>
        /// Fills whichever page is on top of the page stack, but only after base.InitialLoad
        /// succeeds; pages not named here get no extra work.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result = result + base.InitialLoad();

            if (result.IsSuccess)
            {
                string strCurrentPage = this.GetCurrentPage();
                if (strCurrentPage.CompareTo("CaseFeeRefundGrid.aspx") == 0)
                {
                    result = this.LoadPaidFees();
                }
                else if (strCurrentPage.CompareTo("CaseFeeRefundDetail.aspx") == 0
                    || (strCurrentPage.CompareTo("CaseFeeRefundDetailNext.aspx") == 0))
                {
                    // Detail pages start with the full paid amount as the refund: TotalPaidAtCost
                    // when it is nonzero, otherwise TotalPaidAmount. For example, 120 paid with 80
                    // at cost gives 80, which is written both to fee.TotalAmount and to
                    // ebFeeAmount.
                    Welririx.CDR.IFee fee = (Welririx.CDR.IFee)CompList.GetByID(m_Fee);
                    if (null != fee)
                    {
                        decimal decTotalAmount = fee.TotalPaidAmount;
                        if (fee.TotalPaidAtCost != 0.0M)
                        {
                            decTotalAmount = fee.TotalPaidAtCost;
                        }

                        fee.TotalAmount = decTotalAmount;

                        EditBox ebFeeAmount = (EditBox)this.FindControl("ebFeeAmount");
                        if (null != ebFeeAmount)
                        {
                            ebFeeAmount.Text = decTotalAmount.ToString();                        
                        }
                    }
                }
              
                else if (strCurrentPage.CompareTo("CaseFeeRefundConfirmMessage.aspx") == 0)
                {
                    decimal dmAvailRefundBal = 0.0M;
                    // The cast needs AvailRefundAmt to be in state. GetAvailRefundBalance saves it
                    // on a successful lookup, before CheckAvailRefundBalance opens this page.
                    dmAvailRefundBal = (decimal)GetStateValue("AvailRefundAmt");

                    TextButton tb = (TextButton)this.FindControl("tbFeeRefundConfirm");
                    if (null != tb)
                    {
                        string strMsg = "Discount fee(s) have been applied to this fee.  $" + dmAvailRefundBal + " can be refunded.\n  Continue?";

                        tb.Text = strMsg;
                        tb.Font.Underline = false;
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Entry point. objKey must be a boxed int case key; any other type throws and ends in the
        /// error box. The grid page is pushed only after the case loads, so it becomes the first
        /// entry in the page stack.
        /// </summary>
        public override Result InitView(object objKey)
        {
            Result result = Result.Success;
            try
            {
                int intCaseKey = (int)objKey;

                ICase objCase = (ICase)CompList.GetByID(m_Case);

                objCase.CaseKey = intCaseKey;
                result = objCase.LoadByKey();
                if (result.IsSuccess)
                {
                    result = OpenWindow(PagePath + "/CaseFeeRefundGrid.aspx", 800, 636);
                    AddCurrentPage("CaseFeeRefundGrid.aspx");
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return result;
        }


        /// <summary>
        /// Does nothing if no stack is in state, which SetDefaultValues normally prevents.
        /// </summary>
        private void AddCurrentPage(string sCurrentPageUrl)
        {
            Stack pageStack = (Stack)GetStateValue(m_PageNav);
            if (null != pageStack)
            {
                pageStack.Push(sCurrentPageUrl);
            }
        }

        /// <summary>
        /// Drops the current page and returns the one beneath it without removing it, so the stack
        /// still ends with the page being shown. It needs at least two entries, because Stack.Peek
        /// throws on an empty stack; it returns an empty string only when no stack is in state.
        /// </summary>
        private string GetPreviousPage()
        {
            string sPageUrl = "";

            Stack pageStack = (Stack)GetStateValue(m_PageNav);
            if (null != pageStack)
            {
                pageStack.Pop();
                sPageUrl = (string)pageStack.Peek();
            }

            return sPageUrl;
        }

        /// <summary>
        /// Reads the top entry without changing the stack, or returns an empty string when no stack
        /// is in state.
        /// </summary>
        private string GetCurrentPage()
        {
            string sPageUrl = "";

            Stack pageStack = (Stack)GetStateValue(m_PageNav);
            if (null != pageStack)
            {
                sPageUrl = (string)pageStack.Peek();
            }

            return sPageUrl;
        }


        /// <summary>
        /// Both confirm handlers close the popup with the name CheckValid and a flag: true goes on
        /// with the reduced refund and false stops.
        /// </summary>
        public Result OnFeeRefundConfirmOK()
        {
            return CloseModalView("CheckValid", true);
        }

        public Result OnFeeRefundConfirmCancel()
        {
            return CloseModalView("CheckValid", false);
        }

        /// <summary>
        /// obj[0] is the confirm flag. True refunds the available amount saved in state, which
        /// replaces the amount the user typed, and closes the view on success. False closes the
        /// view with no refund, and null does nothing.
        /// </summary>
        public Result CheckValid(params Object[] obj)
        {
            Result result = Result.Success;

            if (null != obj[0])
            {
                if ((bool)obj[0])
                {
                    ICase objCase = (ICase)CompList.GetByID(m_Case);
                    IFeeTransaction feeTran = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
                    IFee Fee = (IFee)CompList.GetByID(m_Fee);
                    ISupervisorApproval supApproval = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);

                    if (null != objCase && null != feeTran && null != Fee && null != supApproval)
                    {
                        // Links the transaction to the case's application and the approval to the
                        // case before RefundFee, the same way OnFeeRefund does.
                        feeTran.Application.ApplicationKey = objCase.Application.ApplicationKey;
                        supApproval.Case = objCase;

                        decimal dmAvailRefund = (decimal)GetStateValue("AvailRefundAmt");
                        Fee.TotalAmount = dmAvailRefund;

                        result = objCase.RefundFee(Fee, feeTran, supApproval);

                        if (result.IsSuccess)
                        {
                            CloseView(true);
                        }
                    }
                }
                else
                    CloseView(true);
            }

            return result;
        }

               
        /// <summary>
        /// Goes back one step. When no stack is in state the returned name is empty and the view
        /// stays where it is.
        /// </summary>
        public void OnFeeRefundPrevious()
        {
            string sPageDesc = "";
            string sPageUrl = "";

            sPageDesc = GetPreviousPage();

            if (sPageDesc.Length > 0)
            {
                sPageUrl = PagePath + "/" + sPageDesc;
                SetViewPage(sPageUrl);
            }
        }


        /// <summary>
        /// Only the NoDataFound code from GetSelectedFee stops navigation. A fee that needs
        /// approval goes to CaseFeeRefundDetailNext, otherwise to CaseFeeRefundDetail, and the
        /// chosen page is pushed so Previous can return to the grid.
        /// </summary>
        public Result OnFeeRefundGridNext()
        {
            Result result = Result.Success;

            result = GetSelectedFee();
            if (result.Code != Result.NoDataFound.Code)
            {
                Welririx.CDR.IFee fee = (Welririx.CDR.IFee)CompList.GetByID(m_Fee);
                if (this.NeedsApproval(fee))
                {
                    SetViewPage(PagePath + "/CaseFeeRefundDetailNext.aspx");
                    AddCurrentPage("CaseFeeRefundDetailNext.aspx");
                }
                else
                {
                    SetViewPage(PagePath + "/CaseFeeRefundDetail.aspx");
                    AddCurrentPage("CaseFeeRefundDetail.aspx");
                }
            }

            return result;
        }

        /// <summary>
        /// A refundable fee never needs approval. A non-refundable one does, unless the CDR config
        /// exists and says its product family needs no approval; with no config, approval stays
        /// required.
        /// </summary>
        private bool NeedsApproval(Welririx.CDR.IFee fee)
        {
            bool bNeedsApproval = !fee.IsRefundable;

            if (bNeedsApproval)
            {
                Config.CDR.CDRConfig cdrConfig = (Config.CDR.CDRConfig)ServerApplication.ConfigContext.GetConfig("CDR");
                if (cdrConfig != null && !cdrConfig.RefundFeeRequiresApproval(
                    fee.Application.CDRProductFamily))
                {
                    bNeedsApproval = false;
                }
            }
            return bNeedsApproval;
        }

        /// <summary>
        /// Limits the refund to TotalPaidAtCost when that is nonzero, otherwise to TotalPaidAmount,
        /// and rejects negatives. For example, 50 at cost with an amount of 60 fails, while 50
        /// passes. On failure it sets a message on ebRefundAmount and stays on the page, still
        /// returning Success.
        /// </summary>
        public Result OnFeeRefundDetailNext()
        {
            Result result = Result.Success;

            Welririx.CDR.IFee fee = (Welririx.CDR.IFee)CompList.GetByID(m_Fee);

            bool bRefundable = true;
            if (fee.TotalPaidAtCost != 0)
            {
                if ( (fee.TotalAmount < 0.0M) || (fee.TotalAmount > fee.TotalPaidAtCost ))
                {
                    bRefundable = false;
                    SetValidationMessage("ebRefundAmount", "Invalid Refund Amount");
                }
            } else if ((fee.TotalAmount > fee.TotalPaidAmount) || (fee.TotalAmount < 0.0M))
            {
                bRefundable = false;
                SetValidationMessage("ebRefundAmount", "Invalid Refund Amount");
            }
            if (bRefundable)
            {
                SetViewPage(PagePath + "/CaseFeeRefundSupervisor.aspx");
                AddCurrentPage("CaseFeeRefundSupervisor.aspx");
            }
            return result;
        }

        /// <summary>
        /// Final step. It checks, in order: the page controls; the supervisor's name and password
        /// when a name is given, or a name when NeedsApproval requires one; the amount limits; then
        /// the available balance. Only when all of these pass and result is still successful does
        /// it call RefundFee and close the view.
        /// </summary>
        public Result OnFeeRefund()
        {
            Result result = Result.Success;

            bool bValid = true;

            if (ValidatePageControls())
            {
                ICase objCase = (ICase)CompList.GetByID(m_Case);
                IFeeTransaction feeTran = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
                IFee Fee = (IFee)CompList.GetByID(m_Fee);
                ISupervisorApproval supApproval = (ISupervisorApproval)CompList.GetByID(m_SupervisorApproval);

                if (null != objCase && null != feeTran && null != Fee && null != supApproval)
                {
                    // A name made of one space counts as blank, so the credential checks are
                    // skipped for it.
                    if (((supApproval.Supervisor.UserName.Length > 0)) && ((supApproval.Supervisor.UserName.CompareTo(" ") != 0)))
                    {
                        result = supApproval.Supervisor.Load();
                        if (result.IsSuccess)
                        {
                            #region Verify for Supervisor's Role
                            if (supApproval.Supervisor.Employee.IsSupervisor == false)
                            {
                                SetValidationMessage("ebUserName", @"This user name does not belong to a supervisor");
                                bValid = false;
                            }
                            else
                            {
                                // The password typed in ebPassword is compared against the access
                                // user loaded by the supervisor's name. A failed ComparePassword
                                // call fails result, while a wrong password only sets bValid to
                                // false.
                                AccessControl.IAccessUser accessUser = (AccessControl.IAccessUser)ServerApplication.NewComponent("Welririx.Core.AccessControl.AccessUser", null, CurrentUser);
                                if (null != accessUser)
                                {
                                    string strPassword = "";
                                    strPassword = (string)GetControlValue("ebPassword");

                                    accessUser.UserName = supApproval.Supervisor.UserName;
                                    accessUser.Load();
                                    bool bValidPwd = true;
                                    result = result + accessUser.ComparePassword(strPassword, ref bValidPwd);
                                    if (result.IsSuccess)
                                    {
                                        if (!bValidPwd)
                                        {
                                            SetValidationMessage("ebPassword", "Invalid Password");
                                            bValid = false;
                                        }
                                    }
                                }
                            }
                            #endregion
                        }
                    }
                    else if (this.NeedsApproval(Fee))
                    {
                        // When no name is given, a fee that needs approval is stopped here; any
                        // other fee goes on without a supervisor.
                        SetValidationMessage("ebUserName", "A supervisor user name is required");
                        bValid = false;
                    }

                    //Only continue if no errors with supervisor's information
                    if (result.IsSuccess)
                    {
                        //Verify if not bound to control validation's
                        if (bValid)
                        {
                            // check for refundable amount
                            if (Fee.TotalPaidAtCost != 0)
                            {
                                // Same limits as OnFeeRefundDetailNext, checked again before the
                                // refund is made.
                                if ((Fee.TotalAmount < 0.0M) || (Fee.TotalAmount > Fee.TotalPaidAtCost))
                                {
                                    bValid = false;
                                    SetValidationMessage("ebRefundAmount", "Invalid Refund Amount");
                                }
                            }
                            else if ((Fee.TotalAmount > Fee.TotalPaidAmount) || (Fee.TotalAmount < 0.0M))
                            {
                                bValid = false;
                                SetValidationMessage("ebRefundAmount", "Invalid Refund Amount");
                            }
                            if (bValid)
                            {
                                // A false result here can mean the confirm popup was opened, in
                                // which case the refund waits for CheckValid.
                                bValid = CheckAvailRefundBalance();
                            }
                        }
                    }

                    if (result.IsSuccess)
                    {
                        if (bValid)
                        {
                            feeTran.Application.ApplicationKey = objCase.Application.ApplicationKey;
                            supApproval.Case = objCase;
                            result = objCase.RefundFee(Fee, feeTran, supApproval);

                            if (result.IsSuccess)
                            {
                                CloseView(true);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the application for the balance of this one fee, with discount fees included and
        /// refunds ignored, and adds that balance to the requested amount. For example, TotalAmount
        /// 100 and a slot value of -30 give 70, which is saved as AvailRefundAmt.
        /// </summary>
        private Result GetAvailRefundBalance(out decimal dmAvailRefundBal)
        {
            Result result = Result.Success;

            Welririx.CDR.IFee fee = (Welririx.CDR.IFee)CompList.GetByID(m_Fee);
            // If the balance lookup fails, the output stays equal to the requested amount and
            // CheckAvailRefundBalance refuses the refund.
            dmAvailRefundBal = fee.TotalAmount;

            decimal dmRefundableBalance = 0.0M;

            // Both arrays are sized by APFeeBalances.COUNT, so any APFeeBalances slot can be used
            // as an index.
            decimal[] balances = new decimal[(int)CDR.APFeeBalances.COUNT];
            int[] feeKeys = new int[(int)CDR.APFeeBalances.COUNT];

            if (null != balances && null != fee && null != feeKeys)
            {
                // The fee key goes in the SelectedFees slot, and the result is read back from the
                // same slot of balances.
                feeKeys.SetValue(fee.ApplicationFeeKey, (int)CDR.APFeeBalances.SelectedFees);
                result = fee.Application.GetAllBalances(balances, CDR.APFeeBalanceFlags.For_Selected_Fees |
                    CDR.APFeeBalanceFlags.Include_Discount_Fees | CDR.APFeeBalanceFlags.Ignore_Refunds,
                    feeKeys, CDR.CDRProductFamily.Case);
                if (result.IsSuccess)
                {
                    if (null != balances)
                    {
                        dmRefundableBalance = (decimal)balances.GetValue((int)CDR.APFeeBalances.SelectedFees);
                        dmAvailRefundBal = fee.TotalAmount + dmRefundableBalance;

                        SaveStateValue("AvailRefundAmt", dmAvailRefundBal);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Returns true only when the lookup succeeds and the available amount is at least the
        /// requested one. A failed lookup shows its message; a shortfall opens the confirm popup.
        /// Both cases return false, so OnFeeRefund does not refund yet.
        /// </summary>
        private bool CheckAvailRefundBalance()
        {
            bool bValid = true;

            decimal dmAvailRefundBal = 0.0M;

            Welririx.CDR.IFee fee = (Welririx.CDR.IFee)CompList.GetByID(m_Fee);
            if (null != fee)
            {
                // A failed balance lookup refunds nothing.
                Result result = this.GetAvailRefundBalance(out dmAvailRefundBal);
                if (result.HasFailed)
                {
                    OpenMessageBox(result.Message);
                    bValid = false;
                }
                else if (dmAvailRefundBal < fee.TotalAmount)
                {
                    // Pushing first makes the popup the top of the stack, which InitialLoad reads
                    // to fill in the confirm message.
                    this.AddCurrentPage("CaseFeeRefundConfirmMessage.aspx");
                    OpenModalPopupWindow(PagePath + "/CaseFeeRefundConfirmMessage.aspx", 600, 245, "Refund Fee Confirm Message");
                    bValid = false;
                }
            }

            return bValid;
        }

        /// <summary>
        /// Loads the Fee component from the Fee.ApplicationFeeKey cell of the selected grid row. No
        /// selected row, or a key of 1 or less, shows a message and returns NoDataFound. A missing
        /// grid state returns Success and leaves the Fee unchanged. With several rows selected,
        /// each one reloads the same Fee, so the last row's key is the one kept.
        /// </summary>
        private Result GetSelectedFee()
        {
            Result result = Result.Success;

            string strGridName = "gFeeRefundGrid";
            if (null != strGridName)
            {
                GridState gdState = GetControlValue(strGridName) as GridState;
                if (null != gdState)
                {
                    if (gdState.SelectedRows.Count > 0)
                    {
                        foreach (GridState.GridRow r in gdState.SelectedRows)
                        {
                            foreach (GridState.GridCell c in r.Cells)
                            {
                                if (null != c.Column.ID && c.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
                                {
                                    // Int32.Parse throws when the cell value is not a whole
                                    // number.
                                    int intFeeKey = Int32.Parse(c.Value.ToString());
                                    if(intFeeKey > 1)
                                    {
                                        Welririx.CDR.IFee fee = (Welririx.CDR.IFee)CompList.GetByID(m_Fee);
                                        if (null != fee)
                                        {
                                            fee.Clear();
                                            fee.ApplicationFeeKey = intFeeKey;
                                            result = fee.LoadByKey();
                                        }
                                    }
                                    else
                                    {
                                        base.OpenMessageBox("Invalid Application Fee Key");
                                        result = Result.NoDataFound;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        base.OpenMessageBox("There is no fee selected");
                        result = Result.NoDataFound;
                    }
                }
            }

            return result;
        }

        //This is the common method that loads the fee grid data
        private Result LoadFeeData(DataSet dsFeeData)
        {
            // Binds only the first table of the set to the grid. A missing grid or a set with no
            // tables is skipped and still returns Success.
            Result result = Result.Success;
            string strGridName = "gFeeRefundGrid";

            Grid grid = (Grid)FindControl(strGridName);
            if (null != grid && dsFeeData.Tables.Count > 0)
            {
                DataTable dtFeeData = dsFeeData.Tables[0];
                grid.AddData(dtFeeData);
            }

            return result;
        }

        #region Data Load Functions...
        /// <summary>
        /// Fills the grid with the paid fees of the case's application. An application key of 1 or
        /// less skips the query and leaves the grid empty.
        /// </summary>
        private Result LoadPaidFees()
        {
            Result result = Result.Success;

            DataSet dsFeeData;

            ICase objCase = (ICase)CompList.GetByID(m_Case);
            if ((null != objCase) && (objCase.Application.ApplicationKey > 1))
            {
                result = objCase.Application.GetPaidFees(out dsFeeData, CDRProductFamily.Case);
                if (result.IsSuccess)
                {
                    result = LoadFeeData(dsFeeData);
                }
            }

            return result;
        }
        #endregion

    }
}
