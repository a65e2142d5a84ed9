using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.CDR;
using Welririx.CDR.Common;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Case Fee Refund Overpayment.
	/// </summary>
	public class CaseFeeRefundOverpayment : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// The applet looks up "ebRefundAmt" and "nbCaseRefundOverpaymentDetail" by these IDs.
		/// Renaming either breaks its validation message or its button removal.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebOverpaymentAmt;
		protected Welririx.UI.Web.Controls.EditBox ebAdjReason;
		protected Welririx.UI.Web.Controls.EditBox ebAuth;
		protected Welririx.UI.Web.Controls.EditBox ebComments;
		protected Welririx.UI.Web.Controls.EditBox ebRefundAmt;
		protected Welririx.UI.Web.Controls.NavigationBar nbCaseRefundOverpaymentDetail;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

		/// <summary>
		/// Pages the load event handler.
		/// </summary>
		private void Page_Load(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Inits specified event.
		/// </summary>
		/// <param name="e">The event.</param>
		protected override void OnInit(EventArgs e)
		{
			// Load is wired before base.OnInit runs.
			InitializeComponent();
			base.OnInit(e);
		}
		
		
		/// <summary>
		/// Initializes the component.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(Page_Load);
		}
	}
}
