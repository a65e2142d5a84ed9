using System;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Server;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Data;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.Core.Data.SQL;
using Welririx.UI.Web;

namespace Welririx.CDR.CodeEnforcement
{
   /// <summary>
   /// This is the code-behind to the CaseFeeClearDeposits page.
   /// </summary>
   public class CaseFeeClearDeposits : Welririx.UI.Web.Controls.Page
   {
      #region Object Declarations

      protected Welririx.UI.Web.Controls.EditBox			ebApNumber;
      protected Welririx.UI.Web.Controls.EditBox			ebCaseType;
      protected Welririx.UI.Web.Controls.EditBox			ebApplTypeDesc;
      protected Welririx.UI.Web.Controls.GroupBox			GroupBox1;
      protected Welririx.UI.Web.Controls.EditBox			ebBudgetNo;
      protected Welririx.UI.Web.Controls.EditBox			ebAdjReason;
      protected Welririx.UI.Web.Controls.EditBox			ebAuth;
      protected Welririx.UI.Web.Controls.EditBox			ebComments;
      protected Welririx.UI.Web.Controls.GroupBox			Groupbox2;
      protected Welririx.UI.Web.Controls.Grid				gDepositAccts;
      protected Welririx.UI.Web.Controls.NavigationBar		NBCaseFeeClearDeposits;
		
		#endregion

		#region Overrides

      private void Page_Load(object sender, EventArgs e)
      {
          // The title is set here as well as in InitializeComponent; both must be changed together
          // or the page shows the Page_Load value.
          base.HeaderTitle = "Clear Deposit";
      }


      protected override void OnInit(EventArgs e)
      {
         //
         // CODEGEN: This call is required by the ASP.NET Web Form Designer.
         //
         InitializeComponent();
         // InitializeComponent runs first so the title and Load handler exist before base
         // initialization.
         base.OnInit(e);
      }
		
      /// <summary>
      ///		Required method for Designer support - do not modify
      ///		the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          base.HeaderTitle = "Clear Deposit";
          this.Load += new System.EventHandler(this.Page_Load);
      }

		#endregion
   }
}
