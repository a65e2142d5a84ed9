using System;
using System.Linq;
using Welririx.CDR;
using Welririx.CDR.CodeEnforcement;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace CDRCommonApplet
{
	/// <summary>
	/// Base of the applets that take money from or pay it back to a case's contact (pay, refund
	/// overpayment, refund deposits): the contact grids and the grid edits they share.
	/// </summary>
	public abstract class CDRFeePayAppletBase : ChildVisualApplet
	{
		public struct ResultCodesApplet
		{
			public const long NoPaymentEntered = 2288100;
		}

		/// <summary>Preselects the responsible account holder in the contacts grid and answers it (null when there is none).</summary>
		public Result SelectAndGetResponsibleAccountHolder(ICommonApplication app, Grid contactsGrid, out ICommonApplicant holder)
		{
			var theCase = app as Case;
			CaseContact contact = theCase == null ? null : theCase.Contacts.FirstOrDefault(c => c.IsRespAccountHolder);
			holder = contact;
			if (contact != null && contactsGrid != null)
				contactsGrid.State.SelectRowByKey(contact.CaseContactKey, true);
			return Result.Success;
		}

		/// <summary>Shows the primary-applicant and responsible-account-holder columns for cases.</summary>
		public Result ShowHideRespAccountHolderGridColumn(Grid grid, CommonApplicationType type, string primaryApplicantColumnId, string respAcctHolderColumnId)
		{
			if (grid == null) return Result.Success;
			foreach (GridColumn column in grid.State.Columns.Where(c => c.ID == primaryApplicantColumnId || c.ID == respAcctHolderColumnId))
				column.HideAlways = type != CommonApplicationType.Case;
			return Result.Success;
		}

		/// <summary>Takes the edited cells of the grids into the components their rows show.</summary>
		public Result SaveGridData()
		{
			foreach (GridState state in VContext.ControlValues.Values.OfType<GridState>())
				foreach (GridState.GridRow row in state.UpdatedRows)
				{
					foreach (GridState.GridCell cell in row.Cells.Where(c => c.Column.Editable))
						Binder.WriteElement(row.Item, cell.Column.Bind, cell.Value);
					row.Updated = false;
				}
			return Result.Success;
		}

		/// <summary>Shows the billing refund transactions of a refund.</summary>
		public void ShowRefundDetails(string refundKeysBilling)
		{
			Page.AddCommand(new CmdSetPageLevelMsg("", "Refund transactions: " + refundKeysBilling, false));
		}
	}
}
