using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Code-behind for the card payment confirmation control. It is abstract and holds no logic of
	/// its own. The shared EditBox controls handle input, display and validation.
	/// </summary>
	public abstract class CaseFeeConfirmDetailCreditDebit : System.Web.UI.UserControl
	{
       /// <summary>
       /// These fields are bound by matching the control IDs in the markup. Renaming one here
       /// without the markup leaves it null.
       /// </summary>
       protected Welririx.UI.Web.Controls.EditBox ebPaymentAmt;
        protected Welririx.UI.Web.Controls.EditBox ebCardType;
        protected Welririx.UI.Web.Controls.EditBox ebCardAuth;
        protected Welririx.UI.Web.Controls.EditBox ebCardBank;
        protected Welririx.UI.Web.Controls.EditBox ebCardName;
        protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
        protected Welririx.UI.Web.Controls.EditBox ebAmtConfirmed;
        protected Welririx.UI.Web.Controls.EditBox ebConfirmAmt;
        protected Welririx.UI.Web.Controls.EditBox ebComments;
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The Load handler is wired in InitializeComponent before base.OnInit runs. Moving the
			// call after the base would change when the handler is attached.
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
