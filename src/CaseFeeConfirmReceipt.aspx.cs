/*
 * Code-behind for the payment receipt page. It declares fields for the controls in its markup: a
 * grid of paid fees, caption and value label pairs for payer and payment facts, a user control
 * container and a navigation bar. During Init it sets the header title. Its Load handler is empty,
 * so nothing in this class fills or binds any of these controls.
 */
using System;
using System.Data.Common;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Security.Authentication;
using Welririx.Common.Cache;
using Welririx.Common;
using Welririx.Common.Utilities;
using Welririx.CustomAttributes;
using Welririx.Extensions;
using Welririx.Extensions.Configuration;
using Welririx.Extensions.Utilities.Calendar;
using Welririx.Setup;
using Welririx.UI.Web.Controls;
using Welririx.Utilities;
using Welririx.Web;
using Welririx.Web.Context;
namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Summary description for CaseFeeConfirmReceipt.
	/// </summary>
	public class CaseFeeConfirmReceipt : Welririx.UI.Web.Controls.Page
	{
        /// <summary>
        /// Nothing in this class chooses or loads the user control that this container holds.
        /// </summary>
        protected Welririx.UI.Web.Controls.UserControlContainer uccFeePaymentSwap;
        protected Welririx.UI.Web.Controls.GroupBox gbPayment;
        /// <summary>
        /// No data source is bound to this grid in this class.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid gFeesPaid;
        protected Welririx.UI.Web.Controls.Label lbCustomer;
        protected Welririx.UI.Web.Controls.Label lbCustomerTitle;
        protected Welririx.UI.Web.Controls.Label lbAPTitle;
        protected Welririx.UI.Web.Controls.Label lbAPNo;
        protected Welririx.UI.Web.Controls.Label lbAPTypeTitle;
        protected Welririx.UI.Web.Controls.Label lbAPType;
        protected Welririx.UI.Web.Controls.Label lbAPTypeDesc;
        protected Welririx.UI.Web.Controls.Label lbPaymentNoTitle;
        protected Welririx.UI.Web.Controls.Label lbPaymentNo;
        protected Welririx.UI.Web.Controls.Label lbPaymentDateTitle;
        protected Welririx.UI.Web.Controls.Label lbPaymentDate;
        protected Welririx.UI.Web.Controls.Label lbPaymentMethodTitle;
        protected Welririx.UI.Web.Controls.Label lbPaymentMethod;
        protected Welririx.UI.Web.Controls.Label lbAddrTitle;
        protected Welririx.UI.Web.Controls.Label lbAddr;

        protected Welririx.UI.Web.Controls.NavigationBar nbCaseFeeConfirmReceipt;
/// <summary>
/// The handler is empty, so every label keeps the text given to it outside this class.
/// </summary>
private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so HeaderTitle is already "Payment Receipt"
		/// when Init listeners and the later page stages run.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            this.HeaderTitle = "Payment Receipt";
			this.Load += new System.EventHandler(this.Page_Load);
		}
        
		#endregion
	}
}
