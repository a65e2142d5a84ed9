/*
 * Backs the "Pay Fee - Contacts" page, which shows the case's contacts in a grid under case
 * number, type and description boxes. Its only work is to set the header title and attach an empty
 * load handler during init.
 */
#region Imports

using System;
using System.Web;
using System.Web.UI;
using Welririx.UI.Web;
using Welririx.CDR;
using Welririx.CDR.Setup;

#endregion Imports

namespace Welririx.CDR.CodeEnforcement
{
    public class CaseFeePayContactGrid : Welririx.UI.Web.Controls.Page
    {
        #region Variable Declarations
        /// <summary>
        /// ASP.NET assigns these protected fields to the markup controls whose IDs match the field
        /// names.
        /// </summary>
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.EditBox ebApNumber;		
        protected Welririx.UI.Web.Controls.EditBox ebCaseType;
        protected Welririx.UI.Web.Controls.EditBox ebApplTypeDesc;
        protected Welririx.UI.Web.Controls.Grid gContacts;
        protected Welririx.UI.Web.Controls.GridColumn gcCaseContactKey;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

        #endregion Variable Declarations		

        #region Custom Event Handlers					
        /// <summary>
        /// Empty, so the page runs no load-time logic of its own.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {

        }
        #endregion Custom Event Handlers		
        #region Web Form Designer generated code
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs first so the title and Load handler are set before the base
            // page's init runs.
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            base.HeaderTitle = "Pay Fee - Contacts";
            this.Load += new System.EventHandler(this.Page_Load);
        }
		
		
        #endregion Web Form Designer generated code		
    }
}
