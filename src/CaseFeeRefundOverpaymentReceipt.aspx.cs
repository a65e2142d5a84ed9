/*
 * Code-behind for a receipt page that shows an overpayment refund for a case application: the
 * application number and type, customer and address, overpayment and refund amounts, and the
 * transaction number and date and time, grouped in one box under a navigation bar. It holds no
 * logic of its own, and any values reach these labels from outside this class.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Utils;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;
using Welririx.Billing;
using Welririx.Process;
using Welririx.Core.Exceptions;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// CaseFeeRefundOverpaymentReceipt
	/// </summary>
	public class CaseFeeRefundOverpaymentReceipt : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Each protected field must keep the ID of its control in the markup so ASP.NET can bind
		/// it at runtime; renaming only one side leaves the field null.
		/// </summary>
		protected NavigationBar nbCaseFeeConfirmReceipt;
		protected Welririx.UI.Web.Controls.Label lbAPTitle;
		protected Welririx.UI.Web.Controls.Label lbAPNo;
		protected Welririx.UI.Web.Controls.Label lbAPTypeTitle;
		protected Welririx.UI.Web.Controls.Label lbAPType;
		protected Welririx.UI.Web.Controls.Label lbAPTypeDesc;
		protected Welririx.UI.Web.Controls.Label lbCustomerTitle;
		protected Welririx.UI.Web.Controls.Label lbCustomer;
		protected Welririx.UI.Web.Controls.Label lbAddrTitle;
		protected Welririx.UI.Web.Controls.Label lbAddr;
		protected Welririx.UI.Web.Controls.Label lbOverpayTitle;
		protected Welririx.UI.Web.Controls.Label lbOverpayAmt;
		protected Welririx.UI.Web.Controls.Label lbRefundAmtTitle;
		protected Welririx.UI.Web.Controls.Label lbRefundAmt;
		protected Welririx.UI.Web.Controls.Label lbTransNoTitle;
		protected Welririx.UI.Web.Controls.Label lbTransNo;
		protected Welririx.UI.Web.Controls.Label lbTransDateTimeTitle;
		protected Welririx.UI.Web.Controls.Label lbTransDateTime;
		protected Welririx.UI.Web.Controls.GroupBox gbInfo;
		#region WebForm Designer generated code

		private void Page_Load(object sender, EventArgs e)
		{
		}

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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
