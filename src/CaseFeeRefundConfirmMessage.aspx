<%@ Page Language="C#" Inherits="Welririx.CDR.CaseFeeRefundConfirmMessage" %>
<title>Refund Fee Confirm Message</title>
<wx:GroupBox runat="server" ID="GroupBox1">
  <wx:TextButton runat="server" ID="tbFeeRefundConfirm" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="NavigationBar1">
  <wx:Button ID="btnOK" Predefined="BtnOK" Text="OK" Event="OnFeeRefundConfirmOK" />
  <wx:Button ID="btnCancel" Predefined="BtnCancel" Text="Cancel" Event="OnFeeRefundConfirmCancel" />
</wx:NavigationBar>
