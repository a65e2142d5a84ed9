using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Code-behind for the check payment confirmation control. It declares only the edit boxes; all
	/// behaviour comes from the shared controls. It is abstract, so it is only used through its
	/// markup.
	/// </summary>
	public abstract class CaseFeeConfirmReceiptCheck : System.Web.UI.UserControl
	{
        /// <summary>
        /// Each field name must match the ID of a control in the markup. Otherwise the field stays
        /// null at runtime.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebCheckBank;
        protected Welririx.UI.Web.Controls.EditBox ebCheckID;
        protected Welririx.UI.Web.Controls.EditBox ebCheckName;
        protected Welririx.UI.Web.Controls.EditBox ebCheckNumber;
        protected Welririx.UI.Web.Controls.EditBox ebComments;
        protected Welririx.UI.Web.Controls.EditBox ebPaymentAmt;
        protected Welririx.UI.Web.Controls.EditBox ebAmtConfirmed;
        protected Welririx.UI.Web.Controls.EditBox ebConfirmAmt;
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
			// InitializeComponent runs before base.OnInit, so the Load handler is already attached
			// when initialisation continues.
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
