<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRefundOverpayment" %>
<title>Refund Overpayment</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Refund">
  <wx:EditBox runat="server" ID="ebOverpaymentAmt" Caption="Overpayment credit" Bind="Case.Application.TotalOverpayments" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebRefundAmt" Caption="Refund amount" Bind="FeeTransaction.Amount" Format="Currency" /><br/>
  <wx:EditBox runat="server" ID="ebAdjReason" Caption="Reason" Bind="FeeTransaction.AdjustmentReason" /><br/>
  <wx:EditBox runat="server" ID="ebAuth" Caption="Authorization" Bind="FeeTransaction.Authorization" /><br/>
  <wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeeTransaction.Comments" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="nbCaseRefundOverpaymentDetail">
  <wx:Button ID="btnPrevious" Predefined="BtnPrevious" Text="Previous" Event="OnFeeRefundPrevious" />
  <wx:Button ID="btnNext" Predefined="BtnNext" Text="Next" Event="OnFeeRefundDetailOverpaymentNext" />
  <wx:Button ID="btnRefund" Text="Refund" Event="OnFeeRefundDetailOverpaymentNext" />
</wx:NavigationBar>
