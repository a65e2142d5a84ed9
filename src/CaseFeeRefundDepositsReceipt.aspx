<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRefundDepositsReceipt" %>
<title>Deposit Refund Receipt</title>
  <wx:Label runat="server" ID="lbAPTitle" Text="Case: " /><wx:Label runat="server" ID="lbAPNo" Bind="Case.CaseNumber" /><br/>
  <wx:Label runat="server" ID="lbAPTypeTitle" Text="Case type: " /><wx:Label runat="server" ID="lbAPType" Bind="Case.CaseType.CaseType" />
  <wx:Label runat="server" ID="lbAPTypeDesc" Bind="Case.Description" /><br/>
  <wx:Label runat="server" ID="lbCustomerTitle" Text="Refunded to: " /><wx:Label runat="server" ID="lbCustomer" /><br/>
  <wx:Label runat="server" ID="lbAddrTitle" Text="Address: " /><wx:Label runat="server" ID="lbAddr" /><br/>
<wx:GroupBox runat="server" ID="gbInfo" Caption="Refund transactions" Height="260px" />
<wx:NavigationBar runat="server" ID="NBCaseFeeRefundDepositsReceipt">
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnRefundDepositClose" />
</wx:NavigationBar>
