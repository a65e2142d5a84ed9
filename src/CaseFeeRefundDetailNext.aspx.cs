using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.CDR;
using Welririx.CDR.Common;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Case Fee Refund Detail Next.
	/// </summary>
	public class CaseFeeRefundDetailNext : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Each field binds to the markup control with the same ID. Renaming only the field or only
		/// the control leaves the field null at run time.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar nbFeeRefund;
		protected Welririx.UI.Web.Controls.EditBox ebFeeDescription;
		protected Welririx.UI.Web.Controls.EditBox ebFeeAmount;
		protected Welririx.UI.Web.Controls.EditBox ebRefundAmount;
		protected Welririx.UI.Web.Controls.EditBox ebAdjReason;
		protected Welririx.UI.Web.Controls.EditBox ebAuth;
		protected Welririx.UI.Web.Controls.EditBox ebComments;
		protected Welririx.UI.Web.Controls.GroupBox gbFeeRefund;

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
			// InitializeComponent runs first, so the header title and the Load handler are set
			// before base initialisation runs.
			InitializeComponent();
			base.OnInit(e);
		}
		
		
		/// <summary>
		/// Initializes the component.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderTitle = "Fee Refund";
			this.Load += new System.EventHandler(Page_Load);
		}
	}
}
