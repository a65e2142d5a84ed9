using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Summary description for CaseFeeCreate.
	/// </summary>
	public class CaseFeeCreate : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// NavigationBar1 keeps its generated ID. The field name must still match the markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.EditBox ebFeeDescription;
        /// <summary>
        /// Quantity and value edit boxes for the fee. The fee amount is computed by the shared
        /// controls, not in this class.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebQtyDecVal;
        protected Welririx.UI.Web.Controls.EditBox ebValueDecVal;
        protected Welririx.UI.Web.Controls.EditBox ebFeeGroup;
        protected Welririx.UI.Web.Controls.EditBox ebFeeAmount;
        protected Welririx.UI.Web.Controls.HTMLComments hcComments;
        protected Welririx.UI.Web.Controls.GroupBox Groupbox2;
        protected Welririx.UI.Web.Controls.GroupBox Groupbox3;
        /// <summary>
        /// The lien and waived checkboxes are independent controls. Nothing here stops both from
        /// being checked.
        /// </summary>
        protected Welririx.UI.Web.Controls.CheckBox cbLien;
        protected Welririx.UI.Web.Controls.CheckBox cbWaived;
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
			// base.OnInit runs after HeaderTitle is set in InitializeComponent, so the page sees
			// the title during its own initialisation.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.HeaderTitle = "Case Application Fee";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
