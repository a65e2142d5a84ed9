/*
 * Clears deposit balances for fees on a code enforcement case. SetDefaultValues rebuilds the
 * component list with a Case component and a FeeTransaction component under fixed IDs. InitView
 * loads the case by the key it is given and then opens the CaseFeeClearDeposits page. On
 * confirmation, OnClearDeposits validates, collects the ApplicationFeeKey of each selected
 * gDepositAccts row, passes those keys and the transaction component to the case's application,
 * and closes the view once that succeeds.
 */
using System;
using System.Web;
using System.Collections;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Data;
using Welririx.CDR;
using Welririx.Core.Reflection;
using Welririx.CDR.CDRLandManagement;

namespace Welririx.CDR.CodeEnforcement
{
  public class CaseFeeClearDepositsApplet : ChildVisualApplet
  {
    #region Constants
    /// <summary>
    /// These are the component-list IDs used to register the case and the fee transaction. InitView
    /// and OnClearDeposits fetch the components by these same strings.
    /// </summary>
    private const string m_Case = "Case";
    private const string m_Trans = "FeeTransaction";
    #endregion

    #region Constructors
    ///<summary>	
    /// Required Universal Build constructor
    ///</summary>
    public CaseFeeClearDepositsApplet()
    {
    }
    #endregion

    #region Overrides
    protected override void CleanUpStateSettings()
    {
      base.CleanUpStateSettings();
    }


    protected override Result SetDefaultValues()
    {
      Result res = Result.Success;
      try
      {
        res = base.SetDefaultValues();

        if (CompList != null)
        {
          CompList.Clear();
        }
        CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.Case",Context.CurrentUser), m_Case);
        CompList.Add(NewComponent("Welririx.CDR.FeeTransaction", Context.CurrentUser), m_Trans);                
      }
      catch (Exception ex)
      {
        OpenErrorBox(ex);
      }
      return res;
    }


    protected override Result InitialLoad()
    {
      Result res = Result.Success;
      res += base.InitialLoad();
      return res;
    }


    /// <summary>
    /// objKey must be a boxed int case key. A failed cast is caught and shown in an error box, and
    /// the initial Success result is still returned.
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
          // The window opens only after the case has loaded, so the page starts with its case
          // component filled.
          rslt = OpenWindow(PagePath + "/CaseFeeClearDeposits.aspx", 800, 636);
        }
      }
      catch (Exception ex)
      {
        OpenErrorBox(ex);
      }
      return rslt;
    }

    #endregion

    #region Events

    public Result OnClearDeposits()
    {
        Result res = Result.Success;

        res = ValidateChildApplets();
        if (res.IsSuccess && res.Severity != ResultSeverity.Error)
        {
            ICase cas = (ICase)CompList.GetByID(m_Case);
            IFeeTransaction trans = (IFeeTransaction)CompList.GetByID(m_Trans);

            if (ValidatePageControls() && cas != null)
            {
                ArrayList array = new ArrayList();

                if (array != null)
                {
                    res = this.GetSelectedFees(array);

                    // res.code will equal no records found if none were selected
                    // otherwise true
                    if (res.IsSuccess && (res.Code != Result.NoDataFound.Code))
                    {
                        // do the clear of deposit account                        
                        res = cas.Application.ClearDeposits(array, trans);
                        if (res.IsSuccess)
                        {
                           // The view closes only after ClearDeposits succeeds. A failed clear
                           // leaves the page open and returns that result.
                           res = CloseView(true);
                        }
                    }
                }
            }
        }
        return res;
    }
    #endregion
         
    #region Initialization    
    /// <summary>
    /// Fills the caller's list with the ApplicationFeeKey of each selected grid row, clearing the
    /// list first. For example, two selected rows with keys 12 and 15 give [12, 15]. If the grid
    /// has no posted state, the list is left untouched and Success is returned.
    /// </summary>
    private Result GetSelectedFees(ArrayList SelectedFeesList)
    {
        Result res = Result.Success;
        string gridID = "gDepositAccts";

        if (gridID != null)
        {
            GridState gridState = GetControlValue(gridID ) as GridState;
            if (gridState != null)
            {
                if (gridState.SelectedRows.Count > 0)
                {
                    SelectedFeesList.Clear();
                    foreach (GridState.GridRow row in gridState.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            if (cell.Column.ID != null)
                            {
                                // Only cells whose column binds exactly to ApplicationFeeKey are
                                // read. int.Parse throws if such a cell holds anything other than
                                // an integer.
                                if (cell.Column.Bind.CompareTo("ApplicationFeeKey") == 0)
                                {
                                    SelectedFeesList.Add(int.Parse(cell.Value.ToString()));
                                }                               
                            }
                        }
                    }
                }
                else
                {
                    this.OpenMessageBox("There are no selected deposits");
                    res = Result.NoDataFound;
                }
            }
        }
        return res;

    }
    #endregion
  }

}
