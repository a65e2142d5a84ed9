<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeReverseDetail" %>
<title>Reverse Payment</title>
<wx:GroupBox runat="server" ID="gbPayment" Caption="Reversal">
  <wx:EditBox runat="server" ID="ebAdjReason" Caption="Reason" Bind="FeeTransaction.AdjustmentReason" /><br/>
  <wx:EditBox runat="server" ID="ebAuth" Caption="Authorization" Bind="FeeTransaction.Authorization" /><br/>
  <wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeeTransaction.Comments" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="nbFeePaymentReverse">
  <wx:Button ID="btnPrevious" Predefined="BtnPrevious" Text="Previous" Event="OnFeeReversePrevious" />
  <wx:Button ID="btnReverse" Text="Reverse" Event="OnFeePaymentReverse" />
</wx:NavigationBar>
