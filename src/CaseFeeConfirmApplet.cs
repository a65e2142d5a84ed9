/*
 * Runs a fee-payment confirmation wizard for a code enforcement case across grid, detail and
 * receipt pages. InitView loads the case and opens the grid page, pushing that page's name onto a
 * Stack kept in applet state. The Next, Confirm and Previous handlers push and pop names on that
 * stack, and InitialLoad reads the top name to decide what to load. The grid stores the chosen
 * payment's key in state; the detail and receipt pages reload that payment and swap in a user
 * control that matches its payment method. Confirming adds the entered amount to the payment's
 * confirmed total, only while it stays within the payment amount, and then hands the payment to
 * the case's ConfirmPayment.
 */
using System;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using System.Data;
using System.Data.Common;
using Welririx.UI.Data;
using Welririx.CDR;
using Welririx.Core.Reflection;
using Welririx.CDR.CDRLandManagement;

namespace Welririx.CDR.CodeEnforcement
{

    /// <summary>
    /// Summary description for CaseFeeConfirmApplet
    /// </summary>
    public class CaseFeeConfirmApplet : ChildVisualApplet
    {
        #region Constants
        /// <summary>
        /// Component-list ID of the case. GetMainBusObjPageCollection binds the grid page to it.
        /// </summary>
        private const string m_Case = "Case";
        /// <summary>
        /// Component-list ID of the payment being confirmed. The detail and receipt pages reload
        /// this component from the key stored under PaymentKey.
        /// </summary>
        private const string m_FeePayment = "FeePayment";
        /// <summary>
        /// State keys: PageNav holds the Stack of visited page names, PaymentKey holds the selected
        /// payment's key, and ConfirmAmtID holds the client ID of the amount-to-confirm edit box.
        /// </summary>
        private const string m_PageNav = "PageNav";
        private const string m_PaymentKey = "PaymentKey";
        private const string m_ConfirmAmtID = "ConfirmAmtID";
        #endregion

        #region Constructors
        ///<summary>	
        /// Required Universal Build constructor
        ///</summary>
        public CaseFeeConfirmApplet()
        {
        }
        #endregion

        #region Overrides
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
        /// Drops the three wizard values along with the base state. GetCurrentPage reads PageNav,
        /// SetPaymentData reads PaymentKey and CalculateAmountConfirmed reads ConfirmAmtID, so each
        /// must be saved again before those methods use it.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue(m_PageNav);
            this.ClearStateValue(m_PaymentKey);
            this.ClearStateValue(m_ConfirmAmtID);
        }

        /// <summary>
        /// A fresh, empty page stack is saved before the base defaults run. InitView later pushes
        /// the first page name onto it.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            try
            {
                // Save page navigation
                Stack pageNav = new Stack();
                if (pageNav != null)
                {
                    this.SaveStateValue(m_PageNav, pageNav);
                }

                res = base.SetDefaultValues();

                if (CompList != null)
                {
                    CompList.Clear();
                }
                CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.Case",Context.CurrentUser), m_Case);

                //Check if FeePayment Complist is null or not..  
                //If it is null, populate it
                //If it is not null, maintain the same set of data which was loaded earlier 
                if (CompList.GetByID(m_FeePayment) == null)
                {
                    // The payment component is added only when creation returns an object, so the
                    // list may lack it. Every lookup of FeePayment in this class checks for null.
                    IFeePayment feePayment = (IFeePayment)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.FeePayment", null, CurrentUser);
                    if (feePayment != null)
                    {
                        CompList.Add(feePayment, m_FeePayment);
                    }
                }                
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }

        #region FormSwap Pages

        /// <summary>
        /// Pairs each swappable page with the business object type and the component-list ID it
        /// works on. The grid page is paired with the case, and the detail page with the payment
        /// component.
        /// </summary>
        public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
        {
            BusObjColl = new BusObjPageCollection();

            BusObjColl.Add(new BusObjPageItem("CaseFeeConfirmGrid.aspx", "Welririx.CDR.CodeEnforcement.Case", m_Case));
            BusObjColl.Add(new BusObjPageItem("CaseFeeConfirmDetail.aspx", "Welririx.CDR.CodeEnforcement.Case", m_FeePayment));

            return Result.Success;
        }

        #endregion

        /// <summary>
        /// After the base load succeeds, the page name on top of the navigation stack decides what
        /// to load. The grid page gets the awaiting payments. The detail and receipt pages both go
        /// through SetPaymentData, which branches on the page name again. Any other name loads
        /// nothing extra.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;
            res += base.InitialLoad();
            if (res.IsSuccess)
            {
                // Get the current swap page
                // Load data relevant to current page                              
                string strCurPage = GetCurrentPage();
                if (strCurPage.CompareTo("CaseFeeConfirmGrid.aspx") == 0)
                {
                    res = LoadFeePayments();
                }
                else if (strCurPage.CompareTo("CaseFeeConfirmDetail.aspx") == 0)
                {
                    res = SetPaymentData(strCurPage);
                }
                else if (strCurPage.CompareTo("CaseFeeConfirmReceipt.aspx") == 0)
                {
                    res = SetPaymentData(strCurPage);
                }
            }
            return res;
        }

        /// <summary>
        /// The cast requires objKey to be a boxed int case key. A failed cast is caught and shown
        /// in an error box; a failed load returns its result without opening the window.
        /// </summary>
        public override Result InitView(object objKey)
        {
            Result rslt = Result.Success;
            try
            {
                int caseKey = (int)objKey;

                ICase caseComp = (ICase)CompList.GetByID(m_Case);
                caseComp.CaseKey = caseKey;
                rslt = caseComp.LoadByKey();

                if (rslt.IsSuccess)
                {
                    rslt = OpenWindow(PagePath + "/CaseFeeConfirmGrid.aspx", 800, 636);
                    // The grid page name is pushed after the window opens and becomes the bottom
                    // entry that Previous navigation returns to.
                    AddCurrentPage("CaseFeeConfirmGrid.aspx");
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return rslt;
        }
        #endregion

        #region Page Navigation Methods
        /// <summary>
        /// Pushes a page name onto the stack kept in state. It does nothing if no stack was saved.
        /// </summary>
        private void AddCurrentPage(string curPageUrl)
        {
            Stack pageNav = (Stack)GetStateValue(m_PageNav);
            if (pageNav != null)
            {
                pageNav.Push(curPageUrl);
            }
        }

        /// <summary>
        /// For a stack holding Grid, Detail and Receipt with Receipt on top, the two pops return
        /// Detail and leave only Grid below it.
        /// </summary>
        private string GetPreviousPage()
        {
            string strPrevPage = "";
            Stack pageNav = (Stack)GetStateValue(m_PageNav);
            if (pageNav != null)
            {
                // Pops the current page and the one below, which the caller pushes again; with a
                // single entry the second Pop throws on an empty stack.
                pageNav.Pop();
                strPrevPage = (string)pageNav.Pop();

            }
            return strPrevPage;
        }


        /// <summary>
        /// Reads the top page name without removing it. Peek throws on an empty stack, so a name
        /// must have been pushed first; if no stack exists, an empty string is returned.
        /// </summary>
        private string GetCurrentPage()
        {
            string curPage = "";
            Stack pageNav = (Stack)GetStateValue(m_PageNav);
            if (pageNav != null)
            {
                curPage = (string)pageNav.Peek();
            }
            return curPage;
        }
        #endregion

        #region Events

        /// <summary>
        /// The component list is cleared before closing, and the next call to SetDefaultValues adds
        /// the case and payment components again.
        /// </summary>
        public Result OnFeeConfirmClose()
        {
            CompList.Clear();
            return CloseView(true);
        }

        public void OnFeeConfirmPrevious()
        {
            // Call method to get previous navigation page
            string prevPageName = "";
            string prevPageUrl = "";
            // An empty name means no stack was stored, and nothing changes. Otherwise the view
            // switches to the previous page and its name is pushed back. Going back from Detail
            // over Grid, for example, leaves Grid alone on the stack.
            prevPageName = GetPreviousPage();
            if (prevPageName.Length > 0)
            {
                prevPageUrl = PagePath + "/" + prevPageName;
                SetViewPage(prevPageUrl);
                AddCurrentPage(prevPageName);
            }
        }

        /// <summary>
        /// Moves to the detail page unless no row was selected. The selected payment key is already
        /// in state for SetPaymentData to load there.
        /// </summary>
        public Result OnFeeConfirmGridNext()
        {
            Result res = Result.Success;
            res = GetSelectedFeePayment();
            if (res.Code != Result.NoDataFound.Code)
            {
                SetViewPage(PagePath + "/CaseFeeConfirmDetail.aspx");
                AddCurrentPage("CaseFeeConfirmDetail.aspx");
            }
            return res;
        }

        /// <summary>
        /// Adds the amount typed into the confirm box to the payment's AmountConfirmed, but only
        /// while the total stays within PaymentAmount. With PaymentAmount 100, AmountConfirmed 60
        /// and 30 entered, the total is 90, which is accepted, so AmountConfirmed becomes 90.
        /// Entering 50 instead gives 110, so nothing changes, a message is shown and false is
        /// returned. A missing payment component returns true without changes.
        /// </summary>
        public bool CalculateAmountConfirmed()
        {
            bool bRV = true;

            IFeePayment feePayment = (IFeePayment)CompList.GetByID(m_FeePayment);
            if (feePayment != null)
            {
                decimal confirmAmount = 0.0M;
                decimal totalConfirmed = 0.0M;
                string strConfirmAmtID = (string)GetStateValue(m_ConfirmAmtID);

                // The control ID saved by SetPaymentData is matched by suffix against the posted
                // control value keys to find the key that holds the entered amount.
                string ConfirmDecAmt = GetDecoratedID(strConfirmAmtID);

                object objConfirmDecAmt = GetControlValue(ConfirmDecAmt);
                if (objConfirmDecAmt != null)
                {
                    // The posted value is unboxed as a decimal, so it must arrive as one. A
                    // missing value leaves the amount at zero, which adds nothing.
                    confirmAmount = (decimal)objConfirmDecAmt;
                }
                totalConfirmed = (feePayment.AmountConfirmed + confirmAmount);
                if (totalConfirmed <= feePayment.PaymentAmount)
                {
                    feePayment.AmountConfirmed += confirmAmount;
                }
                else
                {
                    bRV = false;
                    OpenMessageBox("Invalid Confirmed Amount - The total confirmed amount is greater than the payment amount");
                }
            }
            return bRV;
        }

        /// <summary>
        /// Confirms the selected payment. The entered amount is applied first, and the payment goes
        /// to the case's ConfirmPayment only when that amount is accepted. On success the view
        /// moves to the receipt page and pushes it onto the stack. A rejected amount returns
        /// Success without changing page, because the message box has already been shown.
        /// </summary>
        public Result OnFeePaymentConfirm()
        {
            Result rslt = Result.Success;
            bool success = true;

            ICase caseComp = (ICase)CompList.GetByID(m_Case);
            IFeePayment feePayment = (IFeePayment)CompList.GetByID(m_FeePayment);
            if (caseComp != null && feePayment != null)
            {
                // Updates AmountConfirmed in memory before the case saves the payment; a refused
                // save restores it.
                decimal dmConfirmedBefore = feePayment.AmountConfirmed;
                success = CalculateAmountConfirmed();
                if (success && (feePayment.AmountConfirmed <= feePayment.PaymentAmount) && rslt.IsSuccess)
                {
                    rslt = caseComp.ConfirmPayment(feePayment);
                    if (rslt.IsSuccess)
                    {
                        SetViewPage(PagePath + "/CaseFeeConfirmReceipt.aspx");
                        AddCurrentPage("CaseFeeConfirmReceipt.aspx");                        
                    }
                    else
                    {
                        feePayment.AmountConfirmed = dmConfirmedBefore;
                    }
                }
            }
            return rslt;
        }
        #endregion 

        #region Initialization

        /// <summary>
        /// Returns the first control value key that ends with sID, or the initial empty value when
        /// none does. Keys come in the dictionary's enumeration order, so if several share the
        /// suffix, the first one reached wins.
        /// </summary>
        private string GetDecoratedID(string sID)
        {
            string RetVal = "";
            string KeyVal = "";

            System.Collections.IDictionaryEnumerator controlValues = VContext.ControlValues.GetEnumerator();
            if (controlValues != null)
            {
                while (controlValues.MoveNext())
                {
                    KeyVal = controlValues.Key.ToString();
                    if (KeyVal.EndsWith(sID))
                    {
                        RetVal = KeyVal;
                        break;
                    }
                }
            }
            return RetVal;
        }

        /// <summary>
        /// Stores the PaymentKey of the selected grid row in state. Every selected row is scanned,
        /// so with several selected the last row's key is kept; rows with keys 7 and 9 leave 9. If
        /// the grid has no posted state, nothing is stored and Success is returned.
        /// </summary>
        private Result GetSelectedFeePayment()
        {
            Result res = Result.Success;
            int nPaymentKey = 0;
            string gridID = "gFeeConfirmGrid";

            if (gridID != null)
            {
                GridState gridState = GetControlValue(gridID) as GridState;
                if (gridState != null)
                {
                    if (gridState.SelectedRows.Count > 0)
                    {
                        foreach (GridState.GridRow row in gridState.SelectedRows)
                        {
                            foreach (GridState.GridCell cell in row.Cells)
                            {
                                if (cell.Column.ID != null)
                                {
                                    if (cell.Column.Bind.CompareTo("FeePayment.PaymentKey") == 0)
                                    {
                                        nPaymentKey = int.Parse(cell.Value.ToString());
                                        SaveStateValue(m_PaymentKey, nPaymentKey);                                        
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // With nothing selected, the stored key becomes 1, which SetPaymentData's
                        // greater-than-1 test treats as no payment to load. The NoDataFound result
                        // stops OnFeeConfirmGridNext from changing page.
                        OpenMessageBox("There is no selected payment");
                        SaveStateValue(m_PaymentKey, 1);
                        res = Result.NoDataFound;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Puts the first table of the pager into the fee-payment grid. It goes into the posted
        /// grid state if there is one, otherwise straight into the grid control. An empty data set
        /// or a missing control leaves the grid unchanged, and Success is returned in every case.
        /// </summary>
        private Result LoadFeePaymentData(Welririx.Core.Data.Paging.DataSetPager dsFeePaymentData)
        {
            Result res = Result.Success;
            string strGridID = "gFeeConfirmGrid";
            if (strGridID != null)
            {
                // Get the GridState for the grid.  If this is not null
                // it was a post back to process events that the grid
                // controls
                GridState gridState = (GridState)this.GetControlValue(strGridID);
                //
                // If this was not a post back of the page, then add
                // the initial data to the grid with the DataSet.
                //                
                if (dsFeePaymentData.Tables.Count > 0)
                {
                    DataTablePager table = dsFeePaymentData.Tables[0];
                    if (gridState != null)
                    {
                        gridState.AddData(table);
                    }
                    else if (gridState == null)
                    {
                        Grid feePaymentGrid = (Grid)this.FindControl(strGridID);
                        if (feePaymentGrid != null)
                        {
                            feePaymentGrid.AddData(table);
                        }
                    }
                }
            }
            return res;

        }


        /// <summary>
        /// Loads the payments awaiting confirmation for the case's application under the CE product
        /// family, but only when the application key is above 1. Otherwise the grid stays empty and
        /// Success is returned.
        /// </summary>
        private Result LoadFeePayments()
        {
            Result res = Result.Success;
            DataSetPager dsFeePaymentData;
            ICase caseComp = (ICase)CompList.GetByID(m_Case);
            if ((caseComp != null) && caseComp.Application.ApplicationKey > 1)
            {
                res = caseComp.Application.GetAwaitingFeePayments(out dsFeePaymentData, CDRProductFamily.CE);
                if (res.IsSuccess)
                {
                    res = LoadFeePaymentData(dsFeePaymentData);
                }
            }
            return res;
        }


        /// <summary>
        /// Reloads the payment whose key is in state and fills the current page from it. The
        /// component is cleared first so no data from an earlier payment remains, and keys of 1 or
        /// less skip the load. The detail page gets the payment-method control and a prefilled
        /// amount. The receipt page gets the receipt control, the contact's name and address, and
        /// the fees grid.
        /// </summary>
        private Result SetPaymentData(string sCurPage)
        {
            Result res = Result.Success;
            decimal dmAmtDiff = 0;

            IFeePayment feePayment = (IFeePayment)CompList.GetByID(m_FeePayment);
            if (feePayment != null)
            {
                feePayment.Clear();
                int paymentKey = (int)this.GetStateValue(m_PaymentKey);
                if (paymentKey > 1)
                {
                    feePayment.PaymentKey = paymentKey;
                    res = feePayment.LoadByKey();
                    if (res.IsSuccess)
                    {

                        if (sCurPage.CompareTo("CaseFeeConfirmDetail.aspx") == 0)
                        {
                            // Swap in the correct page based on payment method
                            if (feePayment.PaymentMethod == ApplicationPaymentMethod.Cash)
                            {
                                // Each payment method swaps a different control into
                                // uccFeePaymentSwap. A method other than cash, check, credit,
                                // debit or misc swaps in nothing.
                                SwapView("uccFeePaymentSwap", PagePath + "/CaseFeeConfirmDetailCash.ascx");
                                PerformToWindow = true;
                            }
                            else if (feePayment.PaymentMethod == ApplicationPaymentMethod.Check)
                            {
                                SwapView("uccFeePaymentSwap", PagePath + "/CaseFeeConfirmDetailCheck.ascx");
                                PerformToWindow = true;
                            }
                            else if ((feePayment.PaymentMethod == ApplicationPaymentMethod.Credit) ||
                                     (feePayment.PaymentMethod == ApplicationPaymentMethod.Debit))
                            {
                                SwapView("uccFeePaymentSwap", PagePath + "/CaseFeeConfirmDetailCreditDebit.ascx");
                                PerformToWindow = true;
                            }
                            else if (feePayment.PaymentMethod == ApplicationPaymentMethod.Misc)
                            {
                                SwapView("uccFeePaymentSwap", PagePath + "/CaseFeeConfirmDetailMisc.ascx");
                                PerformToWindow = true;
                            }

                            // Load confirm amount
                            dmAmtDiff = feePayment.PaymentAmount - feePayment.AmountConfirmed;
                            // The box is prefilled with the unconfirmed remainder: a PaymentAmount
                            // of 100 with 60 already confirmed shows 40. When the difference is
                            // zero, the box is left as it is and no control ID is saved for
                            // CalculateAmountConfirmed.
                            if (dmAmtDiff != 0.0M)
                            {
                                string strID = "ebConfirmAmt";
                                EditBox ebConfirmAmt = (EditBox)this.FindControl(strID);
                                if (ebConfirmAmt != null)
                                {
                                    ebConfirmAmt.Text = dmAmtDiff.ToString();
                                    // The client ID is saved so that a later post back can find
                                    // the entered amount through GetDecoratedID.
                                    this.SaveStateValue(m_ConfirmAmtID, ebConfirmAmt.ClientID.ToString());
                                }                                
                            }
                        }
                        else
                        {
                            string strCustName = "";
                            string strAddress = "";

                            // Swap in the correct page based on payment method
                            if (feePayment.PaymentMethod == ApplicationPaymentMethod.Cash)
                            {
                                SwapView("uccFeePaymentSwap", PagePath + "/CaseFeeConfirmReceiptCash.ascx");
                                PerformToWindow = true;
                            }
                            else if (feePayment.PaymentMethod == ApplicationPaymentMethod.Check)
                            {
                                SwapView("uccFeePaymentSwap", PagePath + "/CaseFeeConfirmReceiptCheck.ascx");
                                PerformToWindow = true;
                            }
                            else if ((feePayment.PaymentMethod == ApplicationPaymentMethod.Credit) ||
                                     (feePayment.PaymentMethod == ApplicationPaymentMethod.Debit))
                            {
                                SwapView("uccFeePaymentSwap", PagePath + "/CaseFeeConfirmReceiptCreditDebit.ascx");
                                PerformToWindow = true;
                            }
                            else if (feePayment.PaymentMethod == ApplicationPaymentMethod.Misc)
                            {
                                SwapView("uccFeePaymentSwap", PagePath + "/CaseFeeConfirmReceiptMisc.ascx");
                                PerformToWindow = true;
                            }

                            // The name and address are built only when the contact loads.
                            // Otherwise both stay empty, the customer label is left unset and the
                            // address label is emptied.
                            res = feePayment.Contact.LoadByKey();
                            if (res.IsSuccess)
                            {
                                // The name is the first name and a space, then the middle name
                                // with a period and a space if one exists, then the last name. A
                                // middle name of Q gives "First Q. Last".
                                strCustName = feePayment.Contact.Identity.FirstName.ToString() + " ";
                                if(feePayment.Contact.Identity.MiddleName.Length > 0)
                                {
                                   strCustName += feePayment.Contact.Identity.MiddleName.ToString() + ". ";
                                }
                                strCustName += feePayment.Contact.Identity.LastName.ToString();
                                // Each address line is followed by a newline only when it is
                                // non-empty, so blank lines collapse. The city is followed by a
                                // space, the state (when present) by a comma and two spaces, and
                                // then the postal code, as in "Line1\nCity ST,  Zip".
                                strAddress += feePayment.Contact.AddressLine1.ToString();
                                if(feePayment.Contact.AddressLine1.Length > 0)
                                {
                                    strAddress += "\n";
                                }
                                strAddress += feePayment.Contact.AddressLine2.ToString();
                                if(feePayment.Contact.AddressLine2.Length > 0)
                                {
                                    strAddress += "\n";
                                }
                                strAddress += feePayment.Contact.City.ToString() + " ";
                                if (feePayment.Contact.State.Length > 0)
                                {
                                    strAddress += feePayment.Contact.State.ToString() + ",  ";
                                }
                                strAddress += feePayment.Contact.PostalCode.ToString();
                            }

                            // On the receipt page, the confirm-amount box is hidden if the
                            // swapped-in control has one.
                            EditBox ebConfirmAmt = (EditBox)this.FindControl("ebConfirmAmt");
                            if (ebConfirmAmt != null)
                            {
                                ebConfirmAmt.Visible = false;
                            }

                            Label lbCustomer = (Label)this.FindControl("lbCustomer");
                            if (lbCustomer != null && strCustName.Length > 0)
                            {
                                lbCustomer.Text = strCustName + "\n";
                            }

                            Label lbAddr = (Label)this.FindControl("lbAddr");
                            if (lbAddr != null)
                            {
                                lbAddr.Text = strAddress;
                            }

                            // Load other grid
                            res = LoadFeesGrid();
                        }
                    }
                }
            }
            return res;
        }


        /// <summary>
        /// Fills the fees-paid grid with the fees covered by the current payment. The fetched rows
        /// are copied into a new four-column table, with nulls replaced by zero or empty text. The
        /// table goes into the posted grid state if there is one, otherwise straight into the grid
        /// control.
        /// </summary>
        private Result LoadFeesGrid()
        {
            Result res = Result.Success;
            string strGridID = "gFeesPaid";
            if (strGridID != null)
            {
                DataSet feesDs;
                IFeePayment feePayment = (IFeePayment)CompList.GetByID(m_FeePayment);
                if (feePayment != null)
                {
                    // Get fees paid
                    feePayment.GetFeesPaidByPaymentKey(out feesDs);

                    // Get the GridState for the grid.  If this is not null
                    // it was a post back to process events that the grid
                    // controls
                    GridState gridState = (GridState)this.GetControlValue(strGridID);
                    //
                    // If this was not a post back of the page, then add
                    // the initial data to the grid with the DataSet.
                    //

                    if (feesDs.Tables.Count > 0)
                    {
                        DataTable TempTable = new DataTable();
                        SetupFeesGridData(TempTable);

                        // Get Data
                        int nFeeKey;
                        string strFeeDesc;
                        string strBgtNo;
                        decimal dmAmt;
                        // Columns are read by position as fee key, description, budget number and
                        // amount, so the data set must keep that order.
                        foreach (DataRow row in feesDs.Tables[0].Rows)
                        {
                            nFeeKey = 0;
                            strFeeDesc = "";
                            strBgtNo = "";
                            dmAmt = 0.0M;

                            if (row[0] != System.DBNull.Value)
                            {
                                nFeeKey = feePayment.GetProvider().GetInt(row[0]);
                            }
                            if (row[1] != System.DBNull.Value)
                            {
                                strFeeDesc = (string)row[1];
                            }
                            if (row[2] != System.DBNull.Value)
                            {
                                strBgtNo = (string)row[2];
                            }
                            if (row[3] != System.DBNull.Value)
                            {
                                // The amount cell is unboxed directly, so it must hold a decimal.
                                dmAmt = (decimal)row[3];
                            }
                            FillFeesData(nFeeKey, strFeeDesc, strBgtNo, dmAmt, TempTable);
                        }
                        if (gridState != null)
                        {
                            gridState.AddData(TempTable, false);
                        }
                        else if (gridState == null)
                        {
                            Grid feesGrid = (Grid)this.FindControl(strGridID);
                            if (feesGrid != null)
                            {
                                feesGrid.AddData(TempTable, false);
                            }
                        }
                    }
                }
            }
            return res;
        }




        /// <summary>
        /// The column order here must match the object array built in FillFeesData, because rows
        /// are added by position.
        /// </summary>
        private void SetupFeesGridData(DataTable TempTable)
        {
            TempTable.Columns.Add("gcFeeKey", typeof(int));
            TempTable.Columns.Add("gcFeeDesc", typeof(string));
            TempTable.Columns.Add("gcBudgetNo", typeof(string));
            TempTable.Columns.Add("gcPaymentAmt", typeof(decimal));
        }

        private void FillFeesData(int nFeeKey, string sFeeDesc, string sBgtNo, decimal dmAmt, DataTable TempTable)
        {
            // The amount is stored as its absolute value, so a recorded -25.00 shows as 25.00.
            TempTable.Rows.Add(new object[]{nFeeKey,sFeeDesc,sBgtNo,Math.Abs(dmAmt)});
        }
        #endregion
    }
}
