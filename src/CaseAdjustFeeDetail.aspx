<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseAdjustFeeDetail" %>
<title>Adjust Fee</title>
<wx:GroupBox runat="server" ID="gbFeeRefund" Caption="Fee">
  <wx:EditBox runat="server" ID="ebFeeDescription" Caption="Fee description" Bind="Fee.FeeDescription" Format="NoEdit" /><br/>
  <wx:CheckBox runat="server" ID="cbAjustFee" Text="Adjust" ChangeEvent="EnableEditableFields" /><br/>
  <wx:EditBox runat="server" ID="ebQtyDecVal" Caption="Quantity" Bind="Fee.Quantity" Format="Decimal" ChangeEvent="OnQtyChange" /><br/>
  <wx:EditBox runat="server" ID="ebValueDecVal" Caption="Value" Bind="Fee.Value" Format="Currency" ChangeEvent="OnValueChange" /><br/>
  <wx:EditBox runat="server" ID="ebFeeAmount" Caption="Total" Bind="Fee.TotalAmount" Format="Currency" ReadOnly="true" /><br/>
  <wx:EditBox runat="server" ID="ebDestBudgetNo" Caption="Budget number" Bind="Fee.BudgetNumber.Code" Format="NoEdit" /><br/>
  <wx:CheckBox runat="server" ID="cbLien" Text="Lien" Bind="Fee.IsBillLiened" /><br/>
  <wx:DropDownBox runat="server" ID="ddbWaive" Caption="Waive" SelectedValue="None" ChangeEvent="OnWaivedDropDownSelectionChanged">
    <wx:DropDownItem Value="None" Text="None" />
    <wx:DropDownItem Value="Waive" Text="Waive" />
    <wx:DropDownItem Value="WaiveHide" Text="Waive and hide" />
  </wx:DropDownBox><br/>
  <wx:HTMLComments runat="server" ID="ebComments" Caption="Comments" Bind="Fee.Comments" /><br/>
  <wx:EditBox runat="server" ID="ebAdjustmentReason" Caption="Adjustment reason" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="nbAdjustFee">
  <wx:Button ID="nbbtnSave" Predefined="BtnSave" Text="Save" Event="OnSave" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" />
</wx:NavigationBar>
