/*
 * Code-behind for the billing variant of the fee adjustment detail page, with the same set of
 * controls. While initializing, it looks up the EditFeeTitle string in the Welririx.CDR resource
 * file and uses it as the page header. It then hooks an empty Load handler.
 */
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
   public class CaseAdjustFeeDetailBilling : Welririx.UI.Web.Controls.Page
   {
      protected Welririx.UI.Web.Controls.GroupBox gbFeeRefund;
      protected Welririx.UI.Web.Controls.EditBox ebFeeDescription;
      protected Welririx.UI.Web.Controls.NavigationBar nbAdjustFee;
      protected Welririx.UI.Web.Controls.EditBox ebQtyDecVal;
      protected Welririx.UI.Web.Controls.EditBox ebValueDecVal;
      protected Welririx.UI.Web.Controls.EditBox ebFeeAmount;
      protected Welririx.UI.Web.Controls.EditBox ebDestBudgetNo;
      protected Welririx.UI.Web.Controls.HTMLComments ebComments;

      private void Page_Load(object sender, EventArgs e)
      {
      }


      /// <summary>
      /// The header text is assigned inside InitializeComponent, which runs ahead of the base
      /// OnInit call. All the work of this page happens here, because Page_Load is empty.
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
         string localizedString = "";
         
         Welririx.Core.ServerApplication.Strings.LoadStringFromResourceFile(ref localizedString, "EditFeeTitle", "Welririx.CDR");
         
         base.HeaderTitle = localizedString;
         this.Load += new System.EventHandler(this.Page_Load);
      }
   }
}
