/*
 * Runs a modal window that adds one fee to an existing code enforcement case. SetDefaultValues
 * seeds the component list with a blank case under "Case" and a blank fee under "Fee", and every
 * handler then reads and edits those two components by those keys. InitView loads the case and
 * opens the window. Picking a fee type, whether by typed code and description or by the
 * description popup, goes through LoadFeeTypeInfo, which fills value and quantity, applies minimum
 * and maximum totals and enables waiving by access rights. Saving reloads the case to check the
 * unpaid balance, asks before letting it go negative, then hands a copy of the fee to the case.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.Core.Handlers;
using Welririx.Core.Messages;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Form;
using Welririx.UI.Web.State;

namespace Welririx.CDR.CodeEnforcement
{
  public class CaseFeeCreateApplet : ChildVisualApplet
  {

    /// <summary>
    /// Keys for the components in CompList; "Case" is also reused as a segment of the access paths
    /// checked for hiding and waiving fees.
    /// </summary>
    private readonly string m_Case = "Case";
    private readonly string m_Fee = "Fee";
    private readonly string m_FeeTrans = "FeeTransaction";

    public CaseFeeCreateApplet()
    {
    }

    protected override string PageUrl
    {
      get
      {
        return PagePath + "/CaseFeeCreate.aspx";
      }
    }

    protected string SessionPopupSource
    {
      // Prefixing with the instance ID keeps each open window's popup source entry apart in the
      // shared session.
      get { return ((Context)VContext).InstanceId + "_SOURCE"; } 
    }

    protected override Result RetrieveStateSettings()
    {
      Result rRes = base.RetrieveStateSettings();
      return rRes;
    }

    protected override void SaveStateSettings(bool final)
    {
      base.SaveStateSettings(final);
    }

    protected override void CleanUpStateSettings()
    {
      // Besides base state, drops the fee group client ID saved in InitialLoad and the popup
      // source key.
      base.CleanUpStateSettings();
      ClearStateValue("FeeGroupID");
      ClearStateValue(SessionPopupSource);
    }

    /// <summary>
    /// Clears the component list before adding a fresh case and fee; a component whose creation
    /// returns null is simply not added, and any exception is shown in an error box while the
    /// result so far is returned.
    /// </summary>
    protected override Result SetDefaultValues()
    {
      Result rRes = Result.Success;
      try
      {
        rRes = base.SetDefaultValues();
        if (CompList != null)
        {
          CompList.Clear();
        }
        // Add components to the list.
        ICase newCase = (ICase)(ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.Case", null, CurrentUser));
        if (newCase != null)
        {
          CompList.Add(newCase, m_Case);
        }
        IFee newFee = (IFee)(ServerApplication.NewComponent("Welririx.CDR.Fee", null, CurrentUser));
        if (newFee != null)
        {
          CompList.Add(newFee, m_Fee);
        }
      }
      catch (Exception e)
      {
        OpenErrorBox(e);
      }
      return rRes;
    }

    public override Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
    {
      BusObjColl = new BusObjPageCollection();
      // Registers the Case business type, stored under the "Case" key, as the main object of this
      // page.
      BusObjColl.Add(new BusObjPageItem("CaseFeeCreate.aspx", typeof(Case).FullName, m_Case));
      return Result.Success;
    }

    /// <summary>
    /// Initialize the CaseFee Create Windows
    /// </summary>
    public override Result InitView(object objKey)
    {
      Result rRes = Result.Success;
      try
      {
        int key = Converter.CastToInt(objKey);

        // Keys of 1 or less load nothing and open no window, and the result stays Success; a key
        // of 42 loads case 42 into the list's case and, if that succeeds, opens the page as a
        // modal window sized 700 by 636.
        if (key > 1)
        {
          ICase c = (ICase)CompList.GetByID(m_Case);
          c.CaseKey = key;
          rRes = c.LoadByKey();

          if (rRes.IsSuccess)
          {
            rRes = OpenModalWindow(PageUrl, 700, 636, "Create Fee");
          }
        }
      }
      catch (Exception e)
      {
        OpenErrorBox(e);
      }
      return rRes;
    }

    /// <summary>
    /// Initialize Applet CaseFeeCreateApplet.
    /// </summary>
    protected override Result InitialLoad()
    {
      Result res = Result.Success;
      try
      {
        res = base.InitialLoad();
        if (res.IsSuccess)
        {
          #region Set Any state for client-side JavaScript, etc.
          // otherwise leave unset so client side script will know its been reset.
          EditBox eb = (EditBox)FindControl("ebFeeGroup");
          // Only saved when the edit box exists; FeeDescPopupClosed reads this state value to know
          // which client control gets the chosen fee group.
          if (eb != null)
          {
            // using ClientId of the Input HTML object since the ClientID is not currently accessible
            SaveStateValue("FeeGroupID", eb.ClientID);
          }
          #endregion
          ICase c = CompList.GetById<ICase>(m_Case);
          if (c != null)
          {
            // The two access paths below differ in their fourth and last segments: one names the
            // case type, the other the case's current status code.
            PageValidationMode = PageValidationMode.Static;
            // The following hides the waiver options for users who cannot waive a specific fee 
            string[] CaseTypePath = new string[8];
            CaseTypePath[0] = "CDR";
            CaseTypePath[1] = "Code Enforcement";
            CaseTypePath[2] = "Case Types";
            CaseTypePath[3] = c.CaseType.CaseType;
            CaseTypePath[4] = m_Case;
            CaseTypePath[5] = "View Case";
            CaseTypePath[6] = "View Fees";
            CaseTypePath[7] = "Hide Fees";

            string[] StatusPath = new string[9];
            StatusPath[0] = "CDR";
            StatusPath[1] = "Code Enforcement";
            StatusPath[2] = "Status Codes";
            StatusPath[3] = m_Case;
            StatusPath[4] = "View Case";
            StatusPath[5] = "View Fees";
            StatusPath[6] = "Hide Fees";
            StatusPath[7] = "Status";
            StatusPath[8] = c.CaseInfoStatus.Code;
            // The hide-and-waive option stays only when the user has access on both paths; failing
            // either one removes it.
            Boolean HideOption = !(CurrentUser.HasAccess(CaseTypePath)) || !(CurrentUser.HasAccess(StatusPath));
            if (HideOption)
            {
              DropDownBox ddbWaive = FindControl<DropDownBox>(GetDecoratedName("ddbWaive"));
              if ( ddbWaive != null )
              {
                string HiddenKey = "" ;
                // Finds the display text of the item whose value is "WaiveHide"; if several match,
                // the last one's text is used, and if none match nothing is removed.
                foreach ( DropDownItem ddi in ddbWaive.Items )
                {
                  if ( ddi.Value == "WaiveHide" )
                  {
                    HiddenKey = ddi.Text ;
                  }
                }
                if ( HiddenKey.Length > 0 )
                {
                  // The removal is sent as a page command naming the item by its text, not by its
                  // value.
                  Page.AddCommand(new CmdRemoveDropDownSelection(GetDecoratedName("ddbWaive"), HiddenKey));
                }
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        OpenErrorBox(e);
      }
      return res;
    }

    /// <summary>
    /// Quantity and value edits both just recompute the fee total.
    /// </summary>
    public Result OnQtyChange()
    {
      Result res = Result.Success;
      CalculateTotalAmount();
      return res;
    }

    public Result OnValueChange()
    {
      Result res = Result.Success;
      CalculateTotalAmount();
      return res;
    }

    /// <summary>
    /// With both description and code non-blank, looks up fee types by description, code and the
    /// case's type; only a single row with a non-empty key loads that fee type, while several rows
    /// do nothing and no data shows the invalid fee type message.
    /// </summary>
    public Result OnFeeTextChange()
    {
      Result res = Result.Success;
      IFee f = (IFee)CompList.GetByID(m_Fee);
      if (f != null)
      {
        if (!string.IsNullOrEmpty(f.FeeDescription.Trim()) && !string.IsNullOrEmpty(f.FeeCode.Trim()))
        {
          ICase c = (ICase)CompList.GetByID(m_Case);
          IFeeType ft = NewComponent<IFeeType>();
          ft.FeeDescription = f.FeeDescription;
          ft.FeeCode = f.FeeCode;
          ft.CaseType.CaseTypeKey = c.CaseType.CaseTypeKey;
          DataSetPager feeTypeTable;
          res = ft.GetFeeTypes(out feeTypeTable);
          if (res.IsSuccess && res.IsNoDataFound == false)
          {
            if (feeTypeTable.Tables != null && feeTypeTable.Tables.Count > 0
                && feeTypeTable.Tables[0].Rows.Count == 1
                && (string.IsNullOrEmpty(feeTypeTable.Tables[0].Rows[0]["APCASEFEETYPEKEY"].ToString()) == false))
            {
              int feeTypeKey = int.Parse(feeTypeTable.Tables[0].Rows[0]["APCASEFEETYPEKEY"].ToString());
              res += LoadFeeTypeInfo(feeTypeKey);
            }
          }
          else if (res.IsSuccess)
          {
            SetValidationMessage("ebFeeDescription", LoadLocalString("InvalidFeeType"));
          }
        }
        else
        {
          // A blank description or code resets the fee type to 1, which LoadFeeTypeInfo records
          // without loading anything, as it only acts on keys above 1.
          res += LoadFeeTypeInfo(1);
        }
      }

      return res;
    }

    /// <summary>
    /// Maps the dropdown: "Waive" waives and keeps the fee shown, "WaiveHide" waives and hides it,
    /// anything else clears both flags; status becomes FWV when waived and FU otherwise.
    /// </summary>
    public Result OnWaivedDropDownSelectionChanged()
    {
      Result res = Result.Success;
      IFee f = (IFee)CompList.GetByID(m_Fee);
      if (f != null)
      {
        string status = GetControlValue("ddbWaive").ToString();
        switch (status)
        {
          case "Waive":
            f.IsWaived = true;
            f.IsHiddenInApplication = false;
            break;
          case "WaiveHide":
            f.IsWaived = true;
            f.IsHiddenInApplication = true;
            break;
          default:
            f.IsWaived = false;
            f.IsHiddenInApplication = false;
            break;
        }

        if (f.IsWaived)
        {
          f.FeeStatus = FeeStatus.FWV;
        }
        else
        {
          f.FeeStatus = FeeStatus.FU;
        }
      }
      return res;
    }

    /// <summary>
    /// Checkbox variant: sets only the fee status from the box, leaving IsWaived and
    /// IsHiddenInApplication untouched.
    /// </summary>
    public Result OnWaivedCheckboxChange()
    {
      Result res = Result.Success;

      IFee f = (IFee)CompList.GetByID(m_Fee);

      if (f != null)
      {
        //Waived control is a checkbox
        bool status = (bool)GetControlValue("cbWaived");

        if (status)
        {
          f.FeeStatus = FeeStatus.FWV;
        }
        else
        {
          f.FeeStatus = FeeStatus.FU;
        }
      }
      return res;
    }


    public Result CloseCaseFeeCreateWindow()
    {
      // Empties the component list before closing the modal view with "Close".
      CompList.Clear();
      return CloseModalView(true,
                            "Close");
    }

    public Result OnSaveAndClose()
    {
      Result res = Result.Success;
      res += OnCaseFeeCreate("SaveClose");
      return res;
    }

    /// <summary>
    /// The first element, when present, is a source tag such as "SaveClose" that decides later
    /// whether the window closes after saving.
    /// </summary>
    public Result OnCaseFeeCreate(params object[] objValues)
    {
      Result res = Result.Success;

      if (ValidatePageControls())
      {
        bool cmtlength = false;
        string cmt = Converter.CastToString(GetControlValue("hcComments"));
        // Comments over 300 characters set a page message and block the save below; validation
        // failures also save nothing.
        if ( cmt.Length > 300 )
        {
          res += Page.AddCommand ( new CmdSetPageLevelMsg ( "", "Comments exceed max length of 300", false )) ;
          cmtlength = true ;
        }
        ICase c = (ICase)CompList.GetByID(m_Case);
        IFee f = (IFee)CompList.GetByID(m_Fee);

        if (c != null && f != null && !cmtlength)
        {
          // fetch the latest update from database
          ICase latestCase = (ICase)(ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.Case", null, CurrentUser));

          if (latestCase != null)
          {
            latestCase.CaseKey = c.CaseKey;
            res += latestCase.LoadByKey();

            if (res.IsSuccess && res.IsNoDataFound == false)
            {
              decimal totalUnpaid = 0.0m;
              totalUnpaid = latestCase.Application.TotalUnpaidFees;
              decimal newTotalDue = 0.0m;
              // For example, unpaid 50.00 plus a fee of -80.00 gives -30.00, so the user is asked
              // first; unpaid 50.00 plus 20.00 gives 70.00 and the fee is added straight away.
              newTotalDue = totalUnpaid + f.TotalAmount;
              if (newTotalDue < 0.0m)
              {
                string message = "The credit or, discount fee amount exceeds the unpaid fee amount. \r\n Do you wish to continue ?";
                // The answer is handed on with the caller's source.
                object source = (objValues != null && objValues.Length > 0) ? objValues[0] : "";
                res += OpenMessageBox(message,
                  Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Question,
                  new EventDelegate(answer => OnContinueWithFeeAdd(answer[0], source)),
                  Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxButton.YesNo);
              }
              else
              {
                // The first element is the dialog answer and the second the caller's source,
                // as the question's callback above passes them.
                object[] values = { "YES", "" };
                // Only a string source is passed on; anything else leaves it as the empty string,
                // which never matches "SaveClose".
                if (objValues != null && objValues.Length > 0 && objValues[0] is string)
                {
                  values[1] = objValues[0];
                }
                res += OnContinueWithFeeAdd(values);
              }
            }
          }
        }
      }
      return res;

    }

    public Result OnContinueWithFeeAdd(params object[] p_Response)
    {
      Result rRes = Result.Success;

      // The answer is compared in upper case, so "yes" also proceeds; any other answer does
      // nothing and returns Success.
      string dialogAns = Converter.CastToString(p_Response[0]);
      dialogAns = dialogAns.ToUpper();
      if ( dialogAns.Equals("YES") )
      {
        ICase c = (ICase)CompList.GetByID(m_Case);
        IFee f = (IFee)CompList.GetByID(m_Fee);
        // The fee code typed in the edit box goes to AddFee alongside the fee itself.
        string feeCode = (string)GetControlValue("ebFeeCode");

        if (c != null && f != null)
        {
          // Re-reading the waive dropdown here makes the fee's waiver flags and status match the
          // control at save time.
          rRes += OnWaivedDropDownSelectionChanged();
          // Add valid Fee to Case.Fees collection
          IFee newFee = NewComponent<IFee>();
          newFee.CopyFrom(f, true);
          rRes = c.AddFee(newFee, feeCode);

          if (rRes.HasFailed)
          {
            // Known failure codes from AddFee each set a message on the fee group or fee
            // description field; other codes set no field message.
            switch (rRes.Code)
            {
              case 2287992L:
                SetValidationMessage("ebFeeGroup", "Invalid value for Fee Group");
                break;
              case 2287993L:
                SetValidationMessage("ebFeeDescription", LoadLocalString("InvalidFeeType"));
                break;
              case 2287991L:
                SetValidationMessage("ebFeeGroup", "Fee Group and Fee Type are not defined for each other");
                break;
              default:
                break;
            }

          }

          if (rRes.IsSuccess)
          {
            string source = Welririx.Core.Business.NullDefault.StringDefault;
            if (p_Response != null && p_Response.Length > 1 && p_Response[1] is string)
            {
              source = Converter.CastToString(p_Response[1]);
            }


            // "SaveClose" clears the list and closes with "Save"; any other source keeps the
            // window open, marks it clean and shows a success message.
            if (source.Equals("SaveClose"))
            {
              CompList.Clear();
              return CloseModalView(true, "Save");
            }

            IsClean = true;
            string message = LoadLocalString("FeeSavedSuccessfully");
            Page.AddCommand(new CmdSetPageLevelMsg(null, message, true));
          }
        }
      }
      return rRes;
    }

    /// <summary>
    /// Builds a fee type filter from the typed group code, the fee's description and the case's
    /// type, records this view's source ID in the session, and opens the description popup with
    /// FeeDescPopupClosed as its callback.
    /// </summary>
    public Result OnFeeDescPopup()
    {
      IFee f = (IFee)CompList.GetByID(m_Fee);
      ICase c = (ICase)CompList.GetByID(m_Case);
      Result r = Result.Success;
      IFeeType ft = (IFeeType)(ServerApplication.NewComponent("Welririx.CDR.CodeEnforcement.FeeType", null, CurrentUser));
      string groupCode = (string)GetControlValue("ebFeeGroup");

      if (ft != null && f != null)
      {
        if (groupCode != null && groupCode.Length > 0)
        {
          ft.FeeGroup.Code = groupCode;
        }

        ft.FeeDescription = f.FeeDescription;
        ft.CaseType = c.CaseType;
        VContext.Session[SessionPopupSource] = VContext.SourceID;
        r = CallChildApplet("Welririx.CDR.CodeEnforcement.CaseFeeDescPopupApplet", new EventDelegate(FeeDescPopupClosed), ft);
      }
      return r;
    }

    /// <summary>
    /// Walks every cell of every selected row and acts on it by its bind path, so with several
    /// selected rows the later rows overwrite earlier values; the session entry is removed whatever
    /// was returned.
    /// </summary>
    public Result FeeDescPopupClosed(params object[] val)
    {
      if (val != null && (val.Length > 0) && (val[0] is GridState))
      {
        GridState gs = val[0] as GridState;

        if (gs != null && gs.SelectedRows.Count > 0)
        {
          foreach (GridState.GridRow row in gs.SelectedRows)
          {
            foreach (GridState.GridCell cell in row.Cells)
            {
              if (cell.Column.ID != null)
              {
                if (cell.Column.Bind.CompareTo("FeeType.FeeTypeKey") == 0)
                {
                  int feeTypeKey = int.Parse(cell.Value.ToString());
                  // A key of 1 or less is skipped, matching LoadFeeTypeInfo, which only loads keys
                  // above 1.
                  if (feeTypeKey > 1)
                  {
                    LoadFeeTypeInfo(feeTypeKey);
                  }
                }
                else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeGroup") == 0)
                {
                  string feeGroup = cell.Value.ToString();
                  if (feeGroup != null)
                  {
                    // Uses the client ID saved in InitialLoad; when that value is empty the group
                    // is not written.
                    string feeGroupID = (string)GetStateValue("FeeGroupID");
                    if (feeGroupID.Length > 0)
                    {
                      SetControlValue(feeGroupID, feeGroup);
                    }
                  }
                }
                else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeDescription") == 0)
                {
                  string feeDesc = cell.Value.ToString();
                  if (feeDesc != null)
                  {
                    SetControlValue("ebFeeDescription", feeDesc);
                  }
                }
                else if (cell.Column.Bind.CompareTo("FeeType.FeeLibraryType.FeeCode") == 0)
                {
                  string feeCode = cell.Value.ToString();
                  if (feeCode != null)
                  {
                    SetControlValue("ebFeeCode", feeCode);
                  }
                }
              }
            }
          }
        }
      }
      VContext.Session.Remove(SessionPopupSource);
      return Result.Success;
    }

    /// <summary>
    /// Records this view's source ID in the session and opens a generic search over fee groups
    /// keyed by FeeGroup.Code; the callback writes the chosen key back to that source.
    /// </summary>
    public void OnFeeGroupPopup()
    {
      VContext.Session[SessionPopupSource] = VContext.SourceID;
      this.OpenGenericSearchWindow(new EventDelegate(FeeGroupPopupClosed), true, true, "Welririx.CDR.FeeGroup", "FeeGroup.Code");
    }

    public Result FeeGroupPopupClosed(params object[] val)
    {
      if (val != null && (val.Length > 0) && (val[0] is GridState))
      {
        GridState gs = val[0] as GridState;
        if (gs != null)
        {
          string strFeeGroupCode = "";

          strFeeGroupCode = gs.SelectedKey.ToString();
          if (strFeeGroupCode != null)
          {
            // The control to fill is the source ID stored when the search opened, so the code
            // lands in whichever control started the search.
            string retFeeGroup = (string)VContext.Session[SessionPopupSource];
            SetControlValue(retFeeGroup, strFeeGroupCode);
          }
        }
      }
      VContext.Session.Remove(SessionPopupSource);
      return Result.Success;
    }

    /// <summary>
    /// Total is value times quantity rounded to two decimals, for example 1.333 × 3 = 3.999 becomes
    /// 4.00; if either is zero the total is 0, and midpoints round to even under Math.Round's
    /// default.
    /// </summary>
    private void CalculateTotalAmount()
    {
      IFee f = (IFee)CompList.GetByID(m_Fee);
      if (f != null)
      {
        if (f.Value != 0 && f.Quantity != 0)
        {
          f.TotalAmount = f.Value * (decimal)f.Quantity;
          f.TotalAmount = System.Math.Round(f.TotalAmount, 2);
        }
        else
        {
          f.TotalAmount = 0;
        }
      }
    }

    /// <summary>
    /// Acts only when the key differs from the fee's current type and is above 1; otherwise it just
    /// stores the key and returns Success.
    /// </summary>
    private Result LoadFeeTypeInfo(int feeTypeKey)
    {
      Result rRes = Result.Success;
      IFee f = (IFee)CompList.GetByID(m_Fee);
      if (f != null)
      {
        bool FeeChanged = f.FeeType != feeTypeKey;
        f.FeeType = feeTypeKey;

        if ( FeeChanged && f.FeeType > 1 )
        {
          // Value and quantity are zeroed before the case fills the fee from the fee type, so
          // nothing from the previous type carries over.
          f.Value = 0;
          f.Quantity = 0;

          ICase theCase = CompList.GetById<ICase>(m_Case);
          if (theCase != null)
            rRes += theCase.GetFeeTypeInfo(ref f);
          if (rRes.IsSuccess)
          {
            // Bounds are applied only when the rounded product differs from the total that was
            // filled; for example value 5 and quantity 2 give 10, and with a minimum of 25 in use
            // the total becomes 25 and a message is shown.
            decimal calculatedTotal = f.Value * (decimal)f.Quantity;
            if (System.Math.Round(calculatedTotal, 2) != f.TotalAmount)
            {
              if (f.FeeTypeVersion.UseMinimumFeeAmount && calculatedTotal < f.FeeTypeVersion.MinimumFeeAmount)
              {
                f.TotalAmount = f.FeeTypeVersion.MinimumFeeAmount;
                Page.AddCommand(new CmdSetPageLevelMsg("", LoadLocalString("MinimumFeeAmountApplied"), true)).Assert("Unable to add page msg");
              }


              // The maximum check runs after the minimum, so if both bounds apply the maximum sets
              // the final total.
              if (f.FeeTypeVersion.UseMaximumFeeAmount && calculatedTotal > f.FeeTypeVersion.MaximumFeeAmount)
              {
                f.TotalAmount = f.FeeTypeVersion.MaximumFeeAmount;
                Page.AddCommand(new CmdSetPageLevelMsg("", LoadLocalString("MaximumFeeAmountApplied"), true)).Assert("Unable to add page msg");
              }
            }

            // Passes the updated fee on to any child applets.
            rRes += ToChildApplets();
          }
          // The same pair of access paths as in InitialLoad, but with "Waive Fees" in place of
          // "Hide Fees".
          string[] CaseTypePath = new string[8];
          CaseTypePath[0] = "CDR";
          CaseTypePath[1] = "Code Enforcement";
          CaseTypePath[2] = "Case Types";
          CaseTypePath[3] = theCase.CaseType.CaseType;
          CaseTypePath[4] = m_Case;
          CaseTypePath[5] = "View Case";
          CaseTypePath[6] = "View Fees";
          CaseTypePath[7] = "Waive Fees";

          string[] StatusPath = new string[9];
          StatusPath[0] = "CDR";
          StatusPath[1] = "Code Enforcement";
          StatusPath[2] = "Status Codes";
          StatusPath[3] = m_Case;
          StatusPath[4] = "View Case";
          StatusPath[5] = "View Fees";
          StatusPath[6] = "Waive Fees";
          StatusPath[7] = "Status";
          StatusPath[8] = theCase.CaseInfoStatus.Code;
          // Waiving needs the fee type to allow it and access on both paths, and a failed lookup
          // also disables it.
          Boolean IsWaivable = f.IsWaivable && CurrentUser.HasAccess(CaseTypePath) && CurrentUser.HasAccess(StatusPath);

          if ( rRes.HasFailed || feeTypeKey == 1 )
          {
            IsWaivable = false;
          }
          EnableControl("ddbWaive", IsWaivable);
          // When waiving is not allowed, any earlier waiver choice is cleared and the dropdown is
          // set back to "None".
          if ( !IsWaivable )
          {
            f.IsWaived = false;
            f.IsHiddenInApplication = false;
            SetControlValue("ddbWaive", "None");
          }

          // Sets the TextValueNoFire attribute of the quantity and value edit boxes to the values
          // just loaded from the fee type.
          Page.AddCommand ( new CmdSetControlAttribute("ebQtyDecVal", "TextValueNoFire", f.Quantity )) ;
          Page.AddCommand ( new CmdSetControlAttribute("ebValueDecVal", "TextValueNoFire", f.Value )) ;
        }
      }
      return rRes;
    }

  }
}
