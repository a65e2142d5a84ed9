/*
 * Code-behind for a user control that lays out check payment details for confirmation. Title
 * labels caption each value, and edit boxes hold bank, ID, name, number, comments and amounts.
 * Nothing in this class reads or writes any of these controls. The empty Page_Load is the only
 * handler.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.CDR.CodeEnforcement
{
	public abstract class CaseFeeConfirmDetailCheck : System.Web.UI.UserControl
	{
        protected Welririx.UI.Web.Controls.Label lbCheckBankTitle;
        protected Welririx.UI.Web.Controls.Label lbCheckBank;
        protected Welririx.UI.Web.Controls.Label lbCheckIDTitle;
        protected Welririx.UI.Web.Controls.Label lbCheckID;
        protected Welririx.UI.Web.Controls.Label lbCheckNameTitle;
        protected Welririx.UI.Web.Controls.Label lbCheckName;
        protected Welririx.UI.Web.Controls.Label lbCheckNumberTitle;
        protected Welririx.UI.Web.Controls.Label lbCheckNumber;
        protected Welririx.UI.Web.Controls.Label lbCheckAmtTitle;
        protected Welririx.UI.Web.Controls.Label lbCheckAmt;
        protected Welririx.UI.Web.Controls.Label lbAmtConfirmedTitle;
        /// <summary>
        /// These edit boxes are fields so other code can reach them directly; ASP.NET assigns each
        /// one only when the markup has a control with the same ID, otherwise the field stays null.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebCheckBank;
        protected Welririx.UI.Web.Controls.EditBox ebCheckID;
        protected Welririx.UI.Web.Controls.EditBox ebCheckName;
        protected Welririx.UI.Web.Controls.EditBox ebCheckNumber;
        protected Welririx.UI.Web.Controls.EditBox ebComments;
        protected Welririx.UI.Web.Controls.EditBox ebPaymentAmt;
        protected Welririx.UI.Web.Controls.EditBox ebAmtConfirmed;
        protected Welririx.UI.Web.Controls.EditBox ebConfirmAmt;
        protected Welririx.UI.Web.Controls.Label lbAmtConfirmed;
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs first so Page_Load is attached before base.OnInit raises Init
		/// to other listeners.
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
