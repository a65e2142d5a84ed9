/*
 * Backs the fee payment page. It declares edit boxes for totals (selected fees, at-cost fees,
 * overpayments, amount owed, payments, balance, deposit balance), grids for fees, payments,
 * contacts and at-cost fees, and group boxes for the layout. Its own code only wires an empty load
 * handler. Unlike the two grid pages, it assigns no header title here.
 */
#region Imports

using System;
using System.Web;
using System.Web.UI;
using Welririx.UI.Web;
using Welririx.CDR;
using Welririx.CDR.Setup;

#endregion Imports

namespace Welririx.CDR.CodeEnforcement
{
    public class CaseFeePayment : Welririx.UI.Web.Controls.Page
    {
        #region Variable Declarations
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        /// <summary>
        /// The page assigns these protected fields to the markup controls with matching IDs.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebTotalSelectedFees;
        protected Welririx.UI.Web.Controls.EditBox ebOverPayments;
        protected Welririx.UI.Web.Controls.EditBox ebAmountOwed;
        protected Welririx.UI.Web.Controls.EditBox ebTotalPayments;
        protected Welririx.UI.Web.Controls.EditBox ebBalance;
        protected Welririx.UI.Web.Controls.Grid gFeePayments;
        protected Welririx.UI.Web.Controls.EditBox ebApNumber;
        protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
        protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
        protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
        /// <summary>
        /// These three grids share their IDs with the fee and contact grids on the separate pay-fee
        /// grid pages.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid gFeePayGrid;
        protected Welririx.UI.Web.Controls.Grid gContacts;
        protected Welririx.UI.Web.Controls.Grid gAtCostFees;
        protected Welririx.UI.Web.Controls.EditBox ebTotalAtCostSelected;
        protected Welririx.UI.Web.Controls.EditBox ebDepositBalance;
        protected Welririx.UI.Web.Controls.GroupBox Groupbox3;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

        #endregion Variable Declarations		

        #region Custom Event Handlers					
        /// <summary>
        /// Empty, so no load-time logic runs in this class.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {

        }
        #endregion Custom Event Handlers		
        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // The handler is attached before the base init runs.
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
		
		
        #endregion Web Form Designer generated code		
    }
}
