using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// CaseFeeTransferOverpayment
	/// </summary>
	public class CaseFeeTransferOverpayment : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// The transfer and overpayment amount boxes are read by CaseFeeTransferOverpaymentApplet,
		/// which checks the transfer amount against the case's total overpayments.
		/// </summary>
		protected NavigationBar nbCaseFeeTransfer;
		protected EditBox ebTransferTo;
		protected EditBox ebOverpaymentAmt;
		protected EditBox ebTransferAmt;
		protected EditBox ebAdjReason;
		protected EditBox ebAuth;
		protected EditBox ebComments;
		protected EditBox ebApNumber;
		protected EditBox ebApplicationType;
		protected EditBox ebApplTypeDesc;
		protected GroupBox GroupBox1;
		#region WebForm Designer generated code

		private void Page_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// InitializeComponent runs before base.OnInit so Page_Load is attached in time.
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
