using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.CDR;
using Welririx.CDR.Common;


namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Case Info Fee Refund Grid.
	/// </summary>
	public class CaseFeeRefundGrid : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Fields bind by ID to markup controls. This page sets no HeaderTitle, unlike the refund
		/// detail pages.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar nbCaseFeeRefund;
		protected Welririx.UI.Web.Controls.EditBox ebApNumber;
		protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
		protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebCaseType;
		protected Welririx.UI.Web.Controls.Grid gFeeRefundGrid;

		/// <summary>
		/// Handles the page load event.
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
			// Load is wired before base.OnInit, so the subscription is in place before the base
			// page initialises.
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
