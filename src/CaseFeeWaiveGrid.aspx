<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeWaiveGrid" %>
<title>Waive Fees</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplicationType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:Grid runat="server" ID="gFeeWaiveGrid" Caption="Waivable fees" KeyColumn="gcFeeKey" Selection="Multiple" SelectEvent="OnFeeSelect">
  <wx:GridColumn ID="gcFeeKey" Bind="Fee.ApplicationFeeKey" Caption="Fee #" />
  <wx:GridColumn ID="gcFeeCode" Bind="Fee.FeeCode" Caption="Code" />
  <wx:GridColumn ID="gcFeeDesc" Bind="Fee.FeeDescription" Caption="Description" />
  <wx:GridColumn ID="gcAmount" Bind="Fee.TotalAmount" Caption="Unpaid" Format="Currency" />
  <wx:GridColumn ID="gcPenalty" Bind="TotalUnpaidPenaltyAmount" InternalColumnID="TotalUnpaidPenaltyAmount" Caption="Unpaid penalty" Format="Currency" />
</wx:Grid>
<p>
  <wx:EditBox runat="server" ID="ebTotalSelectedFees" Caption="Total selected fees" Format="Currency" ReadOnly="true" /><br/>
  <wx:EditBox runat="server" ID="ebWaiveComment" Caption="Comment" /><br/>
  <wx:CheckBox runat="server" ID="cbHideInApplication" Text="Hide in application" />
</p>
<wx:NavigationBar runat="server" ID="nbCaseFeeWaive">
  <wx:Button ID="btnWaive" Text="Waive" Event="OnFeeWaive" />
  <wx:Button ID="btnWaivePenalty" Text="Waive penalty" Event="OnWaiveLineItemPenalty" />
  <wx:Button ID="btnClose" Text="Close" Event="OnFeeWaiveClose" />
</wx:NavigationBar>
