/*
 * Moves a case application's overpayment to another case. InitView loads the source case and opens
 * the transfer page, and InitialLoad sets the fee transaction amount to the application's total
 * overpayments. The target case comes either from a typed case number or from a case lookup popup,
 * whose close handler stores the chosen case key on the TransTo component.
 * OnFeeTransferOverpayment checks the amount against the available overpayment, resolves the
 * target case, calls the source case's transfer routine and closes on success.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Security;
using Welririx.CDR;
using Welririx.Products;
using Welririx.CDR.Business;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// Summary description for CaseFeeTransferOverpaymentApplet.
	/// </summary>
	public class CaseFeeTransferOverpaymentApplet : ChildVisualApplet
	{
		#region Variable
		/// <summary>
		/// CompList IDs for the source case, the target case and the fee transaction that carries
		/// the transfer amount.
		/// </summary>
		private const string m_Case = "Case";
		private const string m_CaseTo = "TransTo";
		private const string m_FeeTransaction = "FeeTransaction";
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public CaseFeeTransferOverpaymentApplet()
		{

		}
		#endregion

		#region Properties
		protected string SessionPopupSource 
		{
			// The applet instance ID prefix keeps the stored popup source separate for each applet
			// instance in one session.
			get { return VContext.InstanceId + "_SOURCE"; }
		}
		#endregion

		#region Override Methods

		/// <summary>
		/// SetDefaultValues
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			try 
			{
				result = base.SetDefaultValues();

				if (CompList != null)
				{
					CompList.Clear();
				}

				// After the clear the source case is always a new component; the target case and
				// transaction are added only when absent and when the factory returns an object.
				CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.Case", this.Context.CurrentUser), m_Case);
				
				if (CompList.GetByID(m_CaseTo) == null)
				{
					ICase caseTo = (ICase)ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.Case", null, CurrentUser);
					if (caseTo != null)
					{
						CompList.Add(caseTo, m_CaseTo);
					}
				}

				if (CompList.GetByID(m_FeeTransaction) == null)
				{
					IFeeTransaction transaction = (IFeeTransaction)ServerApplication.NewComponent("Welririx.CDR.FeeTransaction", null, CurrentUser);
					if (transaction != null)
					{
						CompList.Add(transaction, m_FeeTransaction);
					}
				}
			}
			catch(Exception exc) 
			{
				OpenErrorBox(exc);
			}
			return result;
		}

		/// <summary>
		/// GetMainBusObjPageCollection
		/// </summary>
		/// <param name="BusObjColl"></param>
		/// <returns></returns>
		public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();

			// base on the page, add items to the collection
			BusObjColl.Add(new BusObjPageItem("CaseFeeTransferOverpayment.aspx", "Welririx.CDR.CodeEnforcement.Case", m_FeeTransaction));
			
			return Result.Success;
		}

		/// <summary>
		/// InitialLoad
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result += base.InitialLoad();

			if (result.IsSuccess)
			{
				ICase objCase = (ICase)CompList.GetByID(m_Case);
				IFeeTransaction objTransaction = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
				
				if (objCase != null && objTransaction != null)
				{
					// The transfer amount starts at the full overpayment, which is the largest
					// value the transfer check accepts.
					objTransaction.Amount = objCase.Application.TotalOverpayments;
				}
			}

			return result;
		}
		/// <summary>
		/// InitView
		/// </summary>
		/// <param name="objKey"></param>
		/// <returns></returns>
		public override Result InitView(object objKey)
		{
			Result result = Result.Success;
			try 
			{
				int caseKey = (int)objKey;
				ICase caseRef = (ICase)CompList.GetByID(m_Case);
				caseRef.CaseKey = caseKey;
				result = caseRef.LoadByKey();

				if (result.IsSuccess)
				{
					result = OpenWindow(PagePath + "/CaseFeeTransferOverpayment.aspx", 800, 636);
				}
			}
			catch(Exception exc) 
			{
				OpenErrorBox(exc);
			}
			return result;

		}
		#endregion 

		#region OnClick Methods
		/// <summary>
		/// OnFeeTransferOverpayment
		/// </summary>
		/// <returns></returns>
		public Result OnFeeTransferOverpayment()
		{
			Result result = Result.Success;
			if (ValidatePageControls())
			{
				ICase objCase = (ICase)CompList.GetByID(m_Case);
				IFeeTransaction objTransaction = (IFeeTransaction)CompList.GetByID(m_FeeTransaction);
				ICase objCaseTrans = (ICase)CompList.GetByID(m_CaseTo);

				if (objCase != null && objTransaction != null && objCaseTrans != null)
				{
					// The amount must be at least 0.001 and no more than the total overpayments;
					// with 50.00 available, 25.00 passes, while 60.00 or 0 sets a message on
					// ebTransferAmt and nothing moves.
					if(objTransaction.Amount > objCase.Application.TotalOverpayments
						|| objTransaction.Amount < 0.001m)
					{
						SetValidationMessage("ebTransferAmt", "Invalid transfer amount");
					}
					else
					{
						objTransaction.Application = objCase.Application;
						
						// A typed case number loads the target by ID; otherwise the target is used
						// as it stands, for example with the CaseKey that PopupClosed set.
						if (objCaseTrans.CaseNumber.Length > 0)
						{
							result = objCaseTrans.LoadByID();
						}

						if (result.IsSuccess)
						{
							result = objCase.TransferOverPayments(objCaseTrans, objTransaction);
						}
                        
						if (result.IsSuccess)
						{
							// The view closes only after the load and the transfer both succeed,
							// and the method returns the transfer result rather than the CloseView
							// result.
							CloseView(true);
						}
					}
				}
			}
			return result;
		}

		public Result CaseApplicationsPopup()
		{
			// The source control ID is saved in session before the popup opens because PopupClosed
			// runs later and needs it to write the chosen key back.
			Result result = Result.Success;
			object[] parameter = new object[1];
			parameter[0] = true;
			
			// store the source event for the popup
			VContext.Session[SessionPopupSource] = VContext.SourceID;

			// call the desired popup
			result = CallChildApplet("Welririx.CDR.CodeEnforcement.CodeEnforcementPopupApplet", new EventDelegate(PopupClosed), parameter);

			return result;
		}

		/// <summary>
		/// PopupClosed
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public Result PopupClosed(params object[] info)
		{
			// Only a GridState passed as the first argument is handled; anything else returns
			// success with no change.
			if (info != null && info.Length > 0 && info[0] is GridState) 
			{
				// recover the source event for the popup
				string src = ((string)VContext.Session[SessionPopupSource]);
				VContext.Session.Remove(SessionPopupSource);
				
				GridState grid = info[0] as GridState;

				if (grid != null) 
				{
					if (grid.SelectedRows.Count > 0)
					{
						foreach (GridState.GridRow row in grid.SelectedRows)
						{
							foreach (GridState.GridCell cell in row.Cells)
							{
								// The break leaves only the cell loop, so with several selected
								// rows the last row whose Case.CaseKey cell holds a key above 1
								// sets the target.
								if (cell.Column.ID != null && 
									cell.Column.Bind.CompareTo("Case.CaseKey") == 0)
								{
									int caseKey = int.Parse(cell.Value.ToString());

									if (caseKey <= 1)
									{
										break;
									}

									ICase objCaseTrans = (ICase)CompList.GetByID(m_CaseTo);

									if (objCaseTrans == null)
									{
										break;
									}

									objCaseTrans.CaseKey = caseKey;
									break;
								}
							}
						}
					}

					// The selected key is written as text to the control that opened the popup,
					// and the session entry is removed first so it is used only once.
					return SetControlValue(src, Converter.CastToString(grid.SelectedKey));
				}
			}
			return Result.Success;
		}
		#endregion
	}
}
