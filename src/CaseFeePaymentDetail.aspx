<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeePaymentDetail" %>
<title>Fee Payment</title>
<wx:GroupBox runat="server" ID="gbPaymentDetail" Caption="Payment">
  <wx:DropDownBox runat="server" ID="ddbPaymentMethod" Caption="Payment method" Bind="FeePayment.PaymentMethod" ChangeEvent="OnPaymentMethodSelect">
    <wx:DropDownItem Value="Cash" Text="Cash" />
    <wx:DropDownItem Value="Check" Text="Check" />
    <wx:DropDownItem Value="Credit" Text="Credit card" />
    <wx:DropDownItem Value="Debit" Text="Debit card" />
    <wx:DropDownItem Value="Escrow" Text="Escrow" />
    <wx:DropDownItem Value="Miscellaneous" Text="Miscellaneous" />
  </wx:DropDownBox><br/>
  <wx:EditBox runat="server" ID="ebPaymentAmt" Caption="Amount" Bind="FeePayment.PaymentAmount" Format="Currency" /><br/>
  <wx:EditBox runat="server" ID="ebPaymentDate" Caption="Received" Bind="FeePayment.PaymentDateTime" Format="Date" />
</wx:GroupBox>
<wx:UserControlContainer runat="server" ID="uccFeePaymentSwap" />
<wx:NavigationBar runat="server" ID="nbPaymentDetail">
  <wx:Button ID="btnSave" Predefined="BtnSave" Text="Save" Event="OnFeePaymentDetailSave" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnFeePaymentDetailClose" />
</wx:NavigationBar>
