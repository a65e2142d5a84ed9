/*
 * Code-behind for a user control that shows card payment details on a receipt; it declares only
 * caption and value labels, and its one handler, Page_Load, is empty, so no label text is set in
 * this class.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Abstract because ASP.NET compiles the matching .ascx markup into a concrete subclass, and
	/// that subclass assigns each protected field whose name matches a control ID; a field with no
	/// matching control stays null.
	/// </summary>
	public abstract class CaseConfirmReceiptCreditDebit : System.Web.UI.UserControl
	{
        protected Welririx.UI.Web.Controls.Label lbCheckAmtTitle;
        protected Welririx.UI.Web.Controls.Label lbCheckAmt;
        protected Welririx.UI.Web.Controls.Label lbAmtConfirmedTitle;
        protected Welririx.UI.Web.Controls.Label lbCardTypeTitle;
        protected Welririx.UI.Web.Controls.Label lbCardType;
        protected Welririx.UI.Web.Controls.Label lbCardAuthTitle;
        protected Welririx.UI.Web.Controls.Label lbCardAuth;
        protected Welririx.UI.Web.Controls.Label lbCardBankTitle;
        protected Welririx.UI.Web.Controls.Label lbCardBank;
        protected Welririx.UI.Web.Controls.Label lbCardNameTitle;
        protected Welririx.UI.Web.Controls.Label lbCardName;
        protected Welririx.UI.Web.Controls.Label lbExpireTitle;
        protected Welririx.UI.Web.Controls.Label lbExpire;
        protected Welririx.UI.Web.Controls.Label lbAmtConfirmed;
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches Page_Load to Load before base.OnInit raises Init, and Load
		/// fires later in the lifecycle, so the handler is in place when it runs.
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
