using System;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Server;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Data;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.Core.Data.SQL;
using Welririx.UI.Web;

namespace Welririx.CDR.CodeEnforcement
{
    /// <summary>
    /// Code-behind for the confirmation detail; uccFeePaymentSwap receives the control for the
    /// payment method.
    /// </summary>
    public class CaseFeeConfirmDetail : Welririx.UI.Web.Controls.Page
    {
        #region Object Declarations

        protected Welririx.UI.Web.Controls.NavigationBar nbFeePaymentConfirm;
        protected Welririx.UI.Web.Controls.GroupBox gbPayment;
        protected Welririx.UI.Web.Controls.EditBox ebPaymentMethod;
        protected Welririx.UI.Web.Controls.EditBox ebPaymentRecdDate;
        protected Welririx.UI.Web.Controls.UserControlContainer uccFeePaymentSwap;
        #endregion

        #region Overrides

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first so the title and Load handler are set before
            // base.OnInit.
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderTitle = "Payment Confirm";
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
