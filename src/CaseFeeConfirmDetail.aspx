<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeConfirmDetail" %>
<title>Confirm Payment</title>
<wx:GroupBox runat="server" ID="gbPayment" Caption="Payment">
  <wx:EditBox runat="server" ID="ebPaymentMethod" Caption="Payment method" Bind="FeePayment.PaymentMethod" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebPaymentRecdDate" Caption="Received" Bind="FeePayment.PaymentDateTime" Format="NoEdit" />
</wx:GroupBox>
<wx:UserControlContainer runat="server" ID="uccFeePaymentSwap" />
<wx:NavigationBar runat="server" ID="nbFeePaymentConfirm">
  <wx:Button ID="btnPrevious" Predefined="BtnPrevious" Text="Previous" Event="OnFeeConfirmPrevious" />
  <wx:Button ID="btnConfirm" Text="Confirm" Event="OnFeePaymentConfirm" />
</wx:NavigationBar>
