/*
 * Drives a fee recalculation window for a code enforcement case. SetDefaultValues registers a Case
 * component under one ID. InitView loads that case by key and opens CaseFeeRecalculateGrid.aspx.
 * InitialLoad fills the grid "gFeeRecalcGrid" with the case application's unpaid fees.
 * OnFeeRecalculate collects the ApplicationFeeKey values of the selected rows, passes them to the
 * case's RecalculateFees, and on success clears the components and closes the view.
 */
#region Using Directives

using System;
using System.Web;
using System.Collections;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CDR;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.CDR.Setup;

#endregion

namespace Welririx.CDR.CodeEnforcement
{
    public class CaseFeeRecalculateApplet : ChildVisualApplet
    {
        #region Const Declarations

        /// <summary>
        /// ID under which the Case component is stored in CompList; every lookup in this class uses
        /// it.
        /// </summary>
        private const string m_Case = "Case";

        #endregion Const Declarations

        #region Constructors

        public CaseFeeRecalculateApplet()
        {
        }
        #endregion		

        #region Abstract Method Overrides		

        protected override Result SetDefaultValues()
        {
            Result myResult = Result.Success;
            try
            {
                myResult = base.SetDefaultValues();
                if (CompList != null)
                    CompList.Clear();

                // The component list ends up holding just this one Case component.
                CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.Case", Context.CurrentUser), m_Case);
            }
            catch (Exception e)
            {
                // Exceptions are shown in an error box rather than propagated, and the returned
                // result still reflects the last assignment.
                OpenErrorBox(e);
            }

            return myResult;
        }

        public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
        {
            BusObjColl = new BusObjPageCollection();

            // Binds the grid page to the same Case component by sharing the m_Case ID.
            BusObjColl.Add(new BusObjPageItem("CaseFeeRecalculateGrid.aspx", "Welririx.CDR.CodeEnforcement.Case", m_Case));

            return Result.Success;
        }

        protected override Result InitialLoad()
        {
            Result myResult = Result.Success;


            // Adds the base result to myResult, so fees load only when the base load succeeded.
            myResult += base.InitialLoad();
            
            if (myResult.IsSuccess)
            {
                // Load the grid with the unpaid fees of the case
                myResult = this.LoadAllUnpaidFees();
            }
            return myResult;
        }

        public override Result InitView(object objKey)
        {
            Result myResult = Result.Success;

            try
            {
                // objKey must be a boxed int. Any other type throws here, the error box is shown,
                // and Success is returned without opening the window.
                int parentKey = (int)objKey;

                ICase caseComp = (ICase)CompList.GetByID(m_Case);

                caseComp.CaseKey = parentKey;

                myResult = caseComp.LoadByKey();

                if (myResult.IsSuccess)
                {
                    // Opens an 800 by 636 window only after the case loaded, so the grid page sees
                    // a populated case.
                    myResult = this.OpenWindow(PagePath + "/CaseFeeRecalculateGrid.aspx", 800, 636);
                }
            }
            catch (Exception e)
            {
                OpenErrorBox(e);
            }

            return myResult;
        }
        #endregion		

        #region Defined Event Handlers		

        /// <summary>
        /// Clearing before CloseView(true) discards the loaded components instead of keeping them
        /// past the window.
        /// </summary>
        public Result OnFeeRecalcClose()
        {
            Result myResult = Result.Success;

            // Clear out the Components Collection so that we don't leave our
            // business objects in a dirty state!
            CompList.Clear();

            myResult = this.CloseView(true);

            return myResult;
        }

        public Result OnFeeRecalculate()
        {
            Result myResult = Result.Success;

            ICase oCase = (ICase)CompList.GetByID(m_Case);
            if (oCase != null)
            {      
                ArrayList SelectedFeesList = new ArrayList();
                if (SelectedFeesList != null)
                {
                    myResult = GetSelectedFees(SelectedFeesList);
                    // With no rows selected, GetSelectedFees returns NoDataFound after showing a
                    // message. That skips the recalculation and leaves the window open.
                    if (myResult.IsSuccess && myResult.Code != Result.NoDataFound.Code)
                    {
                        // The case is recalculated and the window closed only when at least one
                        // fee key was collected.
                        myResult = oCase.RecalculateFees(SelectedFeesList);
                        if (myResult.IsSuccess)
                        {
                            myResult = OnFeeRecalcClose();
                        }
                    }
                }                
            }

            return myResult;
        }

        #endregion		

        #region Private Methods

        /// <summary>
        /// Helper function to grab the latest Grid values from the screen, and put
        /// them into the business object.
        /// </summary>
        /// <param name="SelectedFeesList"></param>
        /// <returns></returns>
        private Result GetSelectedFees(ArrayList SelectedFeesList)
        {
            Result myResult = Result.Success;

            string gridName = "gFeeRecalcGrid";
            if (gridName != null)
            {
                Welririx.UI.Web.Controls.GridState gs = GetControlValue(gridName) as Welririx.UI.Web.Controls.GridState;
                if (gs != null)
                {
                    if (gs.SelectedRows.Count > 0)
                    {
                        SelectedFeesList.Clear();
                        foreach (Welririx.UI.Web.Controls.GridState.GridRow gr in gs.SelectedRows)
                        {
                            foreach (Welririx.UI.Web.Controls.GridState.GridCell gc in gr.Cells)
                            {
                                // Only cells bound to "Fee.ApplicationFeeKey" count, one per
                                // selected row. For example, selected rows whose key cells hold
                                // "12" and "40" yield the list [12, 40]. A non-numeric value makes
                                // int.Parse throw, and nothing here catches it.
                                if (gc.Column.ID != null && gc.Column.Bind.CompareTo("Fee.ApplicationFeeKey") == 0)
                                {
                                    SelectedFeesList.Add(int.Parse(gc.Value.ToString()));
                                }
                            }
                        }
                    }
                    else
                    {
                        // The user sees this message, and the NoDataFound code tells
                        // OnFeeRecalculate to stop.
                        this.OpenMessageBox("There are no selected fees");
                        return Result.NoDataFound;
                    }
                }
            }

            return myResult;
        }

        private Result LoadFeeData(DataSet dsFeeData)
        {
            Result myResult = Result.Success;
            String GridName = "gFeeRecalcGrid";

            Grid gFeeGrid = (Grid)this.FindControl(GridName);

            // Only the first table is added. An empty DataSet, or a grid not found under that ID,
            // leaves the grid unchanged but still returns Success.
            if (gFeeGrid != null && dsFeeData.Tables.Count > 0)
            {
               
                DataTable GridTable = dsFeeData.Tables[0];
                gFeeGrid.AddData(GridTable);
            }

            return myResult;
        }

        private Result LoadAllUnpaidFees()
        {
            Result myResult = Result.Success;

            ICase oCase = (ICase)CompList.GetByID(m_Case);
            // Fees are queried only when the application key is greater than 1. Otherwise the grid
            // stays empty and Success is returned.
            if (oCase != null && oCase.Application.ApplicationKey > 1)
            {
                DataSet dsFeeData;
                myResult = oCase.Application.GetUnpaidFees(out dsFeeData, CDRProductFamily.CodeEnforcement, false, false);
                if (myResult.IsSuccess)
                {
                    // Grid loading runs only when the unpaid-fee query succeeded; a failed query's
                    // result is returned as is.
                    myResult = LoadFeeData(dsFeeData);
                }
            }

            return myResult;
        }


        #endregion Private Methods
    }
}
