using System;
using System.Web.UI;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Settings of the recalculate-fee batch task; its fields are found by name by
	/// CaseRecalculateFeeTaskControlApplet.
	/// </summary>
	public abstract class CaseRecalculateFeeTaskControl : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GroupBox gbRecalcFee;
		protected Welririx.UI.Web.Controls.EditBox ebNumOfRec;
		protected Welririx.UI.Web.Controls.Grid gFeeDescription;
		protected Welririx.UI.Web.Controls.Button btnFeeTypeAdd;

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
