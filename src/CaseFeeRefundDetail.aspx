<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRefundDetail" %>
<title>Refund Fee</title>
<wx:GroupBox runat="server" ID="gbFeeRefund" Caption="Refund">
  <wx:EditBox runat="server" ID="ebFeeDescription" Caption="Fee" Bind="Fee.FeeDescription" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebFeeAmount" Caption="Paid" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebRefundAmount" Caption="Refund amount" Bind="Fee.TotalAmount" Format="Currency" /><br/>
  <wx:EditBox runat="server" ID="ebAdjReason" Caption="Reason" Bind="FeeTransaction.AdjustmentReason" /><br/>
  <wx:EditBox runat="server" ID="ebAuth" Caption="Authorization" Bind="FeeTransaction.Authorization" /><br/>
  <wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeeTransaction.Comments" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="nbFeeRefund">
  <wx:Button ID="btnPrevious" Predefined="BtnPrevious" Text="Previous" Event="OnFeeRefundPrevious" />
  <wx:Button ID="btnRefund" Text="Refund" Event="OnFeeRefund" />
</wx:NavigationBar>
