<%@ Control Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseRecalculateFeeTaskControl" %>
<wx:GroupBox runat="server" ID="gbRecalcFee" Caption="Recalculate fees">
  <wx:EditBox runat="server" ID="ebNumOfRec" Caption="Records to commit at a time" Format="Integer" /><br/>
  <wx:Grid runat="server" ID="gFeeDescription" Caption="Fee types to recalculate" Bind="FeeTypeCollection" KeyColumn="gcFeeTypeKey" Selection="Single" DeleteRowEvent="OnFeeTypeRemove">
    <wx:GridColumn ID="gcFeeTypeKey" Bind="FeeType.FeeTypeKey" Caption="Key" />
    <wx:GridColumn ID="gcFeeGroup" Bind="FeeType.FeeGroup.Code" Caption="Group" />
    <wx:GridColumn ID="gcFeeDescription" Bind="FeeType.FeeDescription" Caption="Description" />
    <wx:GridColumn ID="gcFeeCode" Bind="FeeType.FeeCode" Caption="Code" />
  </wx:Grid>
  <wx:Button runat="server" ID="btnFeeTypeAdd" Text="Add fee type" Event="OnFeeTypeAdd" />
</wx:GroupBox>
