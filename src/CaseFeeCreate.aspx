<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeCreate" %>
<title>Create Fee</title>
<wx:GroupBox runat="server" ID="Groupbox2" Caption="Fee type">
  <wx:EditBox runat="server" ID="ebFeeGroup" Caption="Fee group" Bind="Fee.FeeGroup" LookupEvent="OnFeeGroupPopup" /><br/>
  <wx:EditBox runat="server" ID="ebFeeDescription" Caption="Fee description" Bind="Fee.FeeDescription" ChangeEvent="OnFeeTextChange" />
  <wx:TextButton runat="server" ID="tbFeeDescPopup" Text="Find fee type" Event="OnFeeDescPopup" /><br/>
  <wx:EditBox runat="server" ID="ebFeeCode" Caption="Fee code" Bind="Fee.FeeCode" ChangeEvent="OnFeeTextChange" />
</wx:GroupBox>
<wx:GroupBox runat="server" ID="Groupbox3" Caption="Amount">
  <wx:EditBox runat="server" ID="ebQtyDecVal" Caption="Quantity" Bind="Fee.Quantity" Format="Decimal" ChangeEvent="OnQtyChange" /><br/>
  <wx:EditBox runat="server" ID="ebValueDecVal" Caption="Value" Bind="Fee.Value" Format="Currency" ChangeEvent="OnValueChange" /><br/>
  <wx:EditBox runat="server" ID="ebFeeAmount" Caption="Total" Bind="Fee.TotalAmount" Format="Currency" ReadOnly="true" /><br/>
  <wx:DropDownBox runat="server" ID="ddbWaive" Caption="Waive" SelectedValue="None" ChangeEvent="OnWaivedDropDownSelectionChanged">
    <wx:DropDownItem Value="None" Text="None" />
    <wx:DropDownItem Value="Waive" Text="Waive" />
    <wx:DropDownItem Value="WaiveHide" Text="Waive and hide" />
  </wx:DropDownBox><br/>
  <wx:CheckBox runat="server" ID="cbWaived" Text="Waived" ChangeEvent="OnWaivedCheckboxChange" />
  <wx:CheckBox runat="server" ID="cbLien" Text="Lien" Bind="Fee.IsBillLiened" /><br/>
  <wx:HTMLComments runat="server" ID="hcComments" Caption="Comments (at most 300 characters)" Bind="Fee.Comments" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="NavigationBar1">
  <wx:Button ID="btnSave" Predefined="BtnSave" Text="Save" Event="OnCaseFeeCreate" />
  <wx:Button ID="btnSaveClose" Text="Save and Close" Event="OnSaveAndClose" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="CloseCaseFeeCreateWindow" />
</wx:NavigationBar>
