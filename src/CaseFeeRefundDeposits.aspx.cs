using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;

using UI = Welririx.UI.Web;
using CodeEnforcement = Welririx.CDR.CodeEnforcement.Business;
using CustomComponents = Welririx.CustomComponents;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Summary description for Deposits.
	/// </summary>
	public class CaseFeeRefundDeposits : Welririx.UI.Web.Controls.Page
	{
        /// <summary>
        /// These controls are declared but are neither filled nor read in this class.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebApNumber;
        protected Welririx.UI.Web.Controls.EditBox ebCaseType;
        protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
        protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
        protected Welririx.UI.Web.Controls.EditBox ebAdjReason;
        protected Welririx.UI.Web.Controls.EditBox ebAuth;
        protected Welririx.UI.Web.Controls.EditBox ebComments;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.Grid gContacts;
        protected Welririx.UI.Web.Controls.Grid gDepositAccts;
        protected Welririx.UI.Web.Controls.NavigationBar NBCaseFeeRefundDeposits;
	
		/// <summary>
		/// HeaderTitle is also set in InitializeComponent, so Page_Load assigns the same value a
		/// second time.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			HeaderTitle = "Refund Deposit";
		}

		#region Web Form Designer generated code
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
            this.HeaderTitle = "Refund Deposit";
            this.Load += new System.EventHandler(this.Page_Load);        
		}
		#endregion
	}
}
