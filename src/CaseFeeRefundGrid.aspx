<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRefundGrid" %>
<title>Refund Fee</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplicationType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:EditBox runat="server" ID="ebCaseType" Caption="Status" Bind="Case.CaseInfoStatus.Code" Format="NoEdit" />
<wx:Grid runat="server" ID="gFeeRefundGrid" Caption="Paid fees" KeyColumn="gcFeeKey" Selection="Single">
  <wx:GridColumn ID="gcFeeKey" Bind="Fee.ApplicationFeeKey" Caption="Fee #" />
  <wx:GridColumn ID="gcFeeCode" Bind="Fee.FeeCode" Caption="Code" />
  <wx:GridColumn ID="gcFeeDesc" Bind="Fee.FeeDescription" Caption="Description" />
  <wx:GridColumn ID="gcCharged" Bind="Fee.TotalCharged" Caption="Charged" Format="Currency" />
  <wx:GridColumn ID="gcPaid" Bind="Fee.TotalPaidAmount" Caption="Paid" Format="Currency" />
  <wx:GridColumn ID="gcPaidAtCost" Bind="Fee.TotalPaidAtCost" Caption="Paid at cost" Format="Currency" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="nbCaseFeeRefund">
  <wx:Button ID="btnNext" Predefined="BtnNext" Text="Next" Event="OnFeeRefundGridNext" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" />
</wx:NavigationBar>
