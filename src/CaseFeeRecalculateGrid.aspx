<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRecalculateGrid" %>
<title>Recalculate Fees</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplicationType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:Grid runat="server" ID="gFeeRecalcGrid" Caption="Unpaid fees" KeyColumn="gcFeeKey" Selection="Multiple">
  <wx:GridColumn ID="gcFeeKey" Bind="Fee.ApplicationFeeKey" Caption="Fee #" />
  <wx:GridColumn ID="gcFeeCode" Bind="Fee.FeeCode" Caption="Code" />
  <wx:GridColumn ID="gcFeeDesc" Bind="Fee.FeeDescription" Caption="Description" />
  <wx:GridColumn ID="gcQuantity" Bind="Fee.Quantity" Caption="Quantity" />
  <wx:GridColumn ID="gcValue" Bind="Fee.Value" Caption="Value" Format="Currency" />
  <wx:GridColumn ID="gcCharged" Bind="Fee.TotalCharged" Caption="Charged" Format="Currency" />
  <wx:GridColumn ID="gcUnpaid" Bind="Fee.TotalAmount" Caption="Unpaid" Format="Currency" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="nbCaseFeeRecalcGrid">
  <wx:Button ID="btnRecalculate" Text="Recalculate" Event="OnFeeRecalculate" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnFeeRecalcClose" />
</wx:NavigationBar>
