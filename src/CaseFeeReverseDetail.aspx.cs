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

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// CaseFeeReverseDetail
	/// </summary>
	public class CaseFeeReverseDetail : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// The comments, adjustment reason and authorization boxes are declared here but read by
		/// the owning applet.
		/// </summary>
		protected EditBox ebComments;
		protected EditBox ebAdjReason;
		protected EditBox ebAuth;
		protected NavigationBar nbFeePaymentReverse;
		protected GroupBox gbPayment;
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
