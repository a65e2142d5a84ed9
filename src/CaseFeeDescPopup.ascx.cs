using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Form;
using Welririx.UI.Web.State;

namespace Welririx.CDR.CodeEnforcement
{
  /// <summary>
  /// User control for the fee description popup; it declares the search fields, group box and
  /// result grid.
  /// </summary>
  public class CaseFeeDescPopup : System.Web.UI.UserControl
  {
    protected EditBox ebFeeDesc;
    protected EditBox ebFeeGroup;
    protected Grid gFeeDescription;
    protected GridColumn gcApplicationType;
    protected GroupBox GroupBox1;



    private void Page_Load(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// InitializeComponent has to run before base.OnInit so that the Load handler is wired up
    /// first.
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.Load += new System.EventHandler(this.Page_Load);
    }

  }
}
