using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Core = Welririx.Core;
using UI = Welririx.UI;
using CustomComponents = Welririx.CustomComponents;

namespace Welririx.CDR
{
	/// <summary>
	/// Summary description for CaseFeeRefundConfirmMessage.
	/// </summary>
	public class CaseFeeRefundConfirmMessage : UI.Web.Controls.Page
	{
        /// <summary>
        /// Its text is set by the applet's InitialLoad to the discount message together with the
        /// refundable amount.
        /// </summary>
        protected Welririx.UI.Web.Controls.TextButton tbFeeRefundConfirm;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

		/// <summary>
		/// This page only sets its title; the confirm message and the OK/Cancel handling come from
		/// the applet.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			HeaderTitle = "Confirm Refund";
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
            this.Load += new System.EventHandler(this.Page_Load);
        
        }
		#endregion
	}
}
