using System;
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
   /// Code-behind for the adjust-fee grid page; it sets no header title, and the grid is filled
   /// elsewhere.
   /// </summary>
   public class CaseAdjustFeeGrid : Welririx.UI.Web.Controls.Page
   {
      protected Welririx.UI.Web.Controls.EditBox ebApNumber;
      protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
      protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
      protected Welririx.UI.Web.Controls.Grid gAdjustFeeGrid;
      protected Welririx.UI.Web.Controls.NavigationBar nbBldgAdjustFee;
      protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

      private void Page_Load(object sender, EventArgs e)
      {

      }

      protected override void OnInit(EventArgs e)
      {
         //
         // CODEGEN: This call is required by the ASP.NET Web Form Designer.
         //
         InitializeComponent();
         // The Load handler is wired in InitializeComponent, so it must run before base.OnInit.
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
   }
}
