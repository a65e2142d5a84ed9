using System;
using System.Web;
using Welririx.UI.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Receipt page. LoadPrintReceiptPage in the applet finds lbCustomer, lbAddr and gbInfo by ID
	/// and fills them.
	/// </summary>
	public class CaseFeeRefundDepositsReceipt : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.Label lbAPTitle;
		protected Welririx.UI.Web.Controls.Label lbAPNo;
		protected Welririx.UI.Web.Controls.Label lbAPTypeTitle;
		protected Welririx.UI.Web.Controls.Label lbAPType;
		protected Welririx.UI.Web.Controls.Label lbAPTypeDesc;
		protected Welririx.UI.Web.Controls.Label lbCustomerTitle;
		protected Welririx.UI.Web.Controls.Label lbCustomer;
		protected Welririx.UI.Web.Controls.Label lbAddrTitle;
		protected Welririx.UI.Web.Controls.Label lbAddr;
		protected Welririx.UI.Web.Controls.GroupBox gbInfo;
		protected Welririx.UI.Web.Controls.NavigationBar NBCaseFeeRefundDepositsReceipt;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			HeaderTitle = "Refund Deposit Receipt";
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so Page_Load is attached before the load
		/// event fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			HeaderTitle = "Refund Deposit Receipt";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
