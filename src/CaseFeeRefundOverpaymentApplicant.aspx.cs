/*
 * Page code for the applicant selection step of the overpayment refund flow. It only declares the
 * controls and registers an empty Load handler, while the applet selects rows in gApplicants and
 * later reads the CaseContactKey of the chosen row.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.CDR;
using Welririx.CDR.Common;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// 	Case Fee Refund Overpayment Applicant
	/// </summary>
	
	public class CaseFeeRefundOverpaymentApplicant : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.EditBox ebApNumber;
		protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebCaseType;
		protected Welririx.UI.Web.Controls.NavigationBar nbCaseRefundOverpayment;
		protected Welririx.UI.Web.Controls.Grid gApplicants;
		
		private void Page_Load(object sender, EventArgs e)
		{
		}
		
		protected override void OnInit(EventArgs e)
		{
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
