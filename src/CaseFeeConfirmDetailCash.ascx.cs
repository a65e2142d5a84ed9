/*
 * Code-behind for the cash payment confirm panel; it only wires an empty Load handler during
 * OnInit, and its edit boxes come from the designer partial.
 */
using System;
using System.Web.UI;

namespace Welririx.CDR.CodeEnforcement
{
    public abstract partial class CaseFeeConfirmDetailCash : System.Web.UI.UserControl
    {
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
