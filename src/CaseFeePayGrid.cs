/*
 * Backs the "Pay Fee - Fees" page, which shows a case's fees in a grid with case number, type and
 * type description above it. It sets the header title and attaches an empty load handler before
 * the base page initialises.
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
    public class CaseFeePayGrid : Welririx.UI.Web.Controls.Page
    {
        #region Variable Declarations
        /// <summary>
        /// The page assigns these fields to the markup controls whose IDs match.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebCaseNumber;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.EditBox ebCaseType;
        protected Welririx.UI.Web.Controls.Grid gFeePayGrid;
        /// <summary>
        /// This column is declared on its own so code can reach it directly.
        /// </summary>
        protected Welririx.UI.Web.Controls.GridColumn gcUnpaidAmt;
        protected Welririx.UI.Web.Controls.EditBox ebCaseTypeDesc;

        #endregion Variable Declarations		

        #region Custom Event Handlers					
        /// <summary>
        /// Empty, so the page has no load-time behaviour here.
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
            // The title and handler are set before base initialisation.
            base.OnInit(e);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            base.HeaderTitle = "Pay Fee - Fees";
            this.Load += new System.EventHandler(this.Page_Load);
        }
		
		
        #endregion Web Form Designer generated code		
    }
}
