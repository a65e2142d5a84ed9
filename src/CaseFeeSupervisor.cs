using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Utils;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// CaseFeeSupervisor
	/// </summary>
	public class CaseFeeSupervisor : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Supervisor approval page with an escrow account grid; the header title is set in
		/// InitializeComponent.
		/// </summary>
		protected NavigationBar nbFeeSupervisor;
		protected EditBox ebUserName;
		protected HTMLComments HTMLSupervisorComments;
		protected GroupBox gbComments;
		protected EditBox ebPassword;
		protected Grid gEscrowAccount;
		protected GroupBox gbFeeSupervisor;
		#region WebForm Designer generated code

		private void Page_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// InitializeComponent runs first so the header title and Load handler are set before
		/// base.OnInit.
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
			base.HeaderTitle = "Supervisor Approval";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
