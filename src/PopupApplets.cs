/*
 * Two modal popups that let the user pick rows from a grid and then close with the grid's state
 * for the applet that opened them. The fee-type popup keeps its filter as an IFeeType in CompList
 * under one id. It copies description and group into edit boxes and runs FeeType.GetFeeTypes again
 * on each search. The case popup fills its grid once, from Case.GetCaseList.
 */
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Popup listing the fee types that match the filter it is given (an IFeeType): description,
	/// group and case type. It closes with the grid's state, whose selected rows are the choice.
	/// </summary>
	public class CaseFeeDescPopupApplet : ChildVisualApplet
	{
		/// <summary>
		/// Id of the filter component in CompList; InitView stores the filter under it and every
		/// handler fetches it by this id.
		/// </summary>
		private const string m_Filter = "FeeType";

		protected override string PageUrl
		{
			get { return PagePath + "/CaseFeeDescPopup.ascx"; }
		}

		public override Result InitView(object objKey)
		{
			CompList.Clear();
			// CompList is cleared first so that a reopened popup holds only this filter; a key
			// that is not an IFeeType is replaced by a new component.
			CompList.Add(objKey as IFeeType ?? NewComponent<IFeeType>(), m_Filter);
			return OpenModalPopupWindow(PageUrl, 600, 400, "Fee Description");
		}

		protected override Result InitialLoad()
		{
			Result res = base.InitialLoad();
			IFeeType filter = CompList.GetById<IFeeType>(m_Filter);
			// The edit boxes are set before the grid loads, so they show the filter the list was
			// built from.
			SetControlValue("ebFeeDesc", filter.FeeDescription);
			SetControlValue("ebFeeGroup", filter.FeeGroup.Code);
			return res + LoadFeeTypes();
		}

		private Result LoadFeeTypes()
		{
			DataSetPager types;
			Result res = CompList.GetById<IFeeType>(m_Filter).GetFeeTypes(out types);
			GridState grid = GetControlValue("gFeeDescription") as GridState;
			if (grid != null)
				grid.AddData(types.Tables[0]);
			// An empty list is a normal outcome here, so NoDataFound becomes Success. If the grid
			// control is not found, the types are fetched but not shown.
			return res.IsNoDataFound ? Result.Success : res;
		}

		public Result OnFeeDescSearch()
		{
			IFeeType filter = CompList.GetById<IFeeType>(m_Filter);
			// Only description and group come from the screen; code and case type keep what the
			// opener passed in.
			filter.FeeDescription = Converter.CastToString(GetControlValue("ebFeeDesc"));
			filter.FeeGroup.Code = Converter.CastToString(GetControlValue("ebFeeGroup"));
			return LoadFeeTypes();
		}

		public Result OnFeeDescSelect()
		{
			GridState grid = GetControlValue("gFeeDescription") as GridState;
			// Closing needs at least one selected row; without one, a message is shown and
			// CloseView is not called.
			if (grid == null || grid.SelectedRows.Count == 0)
				return OpenMessageBox("There is no fee type selected");
			return CloseView(true, grid);
		}

		public Result OnFeeDescClose()
		{
			return CloseView(false);
		}
	}

	/// <summary>Popup listing the cases; it closes with the grid's state, keyed by case number.</summary>
	public class CodeEnforcementPopupApplet : ChildVisualApplet
	{
		protected override string PageUrl
		{
			get { return PagePath + "/CodeEnforcementPopup.ascx"; }
		}

		public override Result InitView(object objKey)
		{
			// objKey is not used because the case list takes no filter.
			return OpenModalPopupWindow(PageUrl, 600, 400, "Cases");
		}

		protected override Result InitialLoad()
		{
			Result res = base.InitialLoad();
			GridState grid = GetControlValue("gCases") as GridState;
			if (grid != null)
				grid.AddData(Case.GetCaseList());
			return res;
		}

		public Result OnCaseSelect()
		{
			GridState grid = GetControlValue("gCases") as GridState;
			if (grid == null || grid.SelectedRows.Count == 0)
				return OpenMessageBox("There is no case selected");
			return CloseView(true, grid);
		}

		public Result OnCaseClose()
		{
			return CloseView(false);
		}
	}
}
