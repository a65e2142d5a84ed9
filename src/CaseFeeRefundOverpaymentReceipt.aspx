<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRefundOverpaymentReceipt" %>
<title>Overpayment Refund Receipt</title>
<wx:GroupBox runat="server" ID="gbInfo" Caption="Receipt">
  <wx:Label runat="server" ID="lbAPTitle" Text="Case: " /><wx:Label runat="server" ID="lbAPNo" Bind="Case.CaseNumber" /><br/>
  <wx:Label runat="server" ID="lbAPTypeTitle" Text="Case type: " /><wx:Label runat="server" ID="lbAPType" Bind="Case.CaseType.CaseType" />
  <wx:Label runat="server" ID="lbAPTypeDesc" Bind="Case.Description" /><br/>
  <wx:Label runat="server" ID="lbCustomerTitle" Text="Refunded to: " /><wx:Label runat="server" ID="lbCustomer" /><br/>
  <wx:Label runat="server" ID="lbAddrTitle" Text="Address: " /><wx:Label runat="server" ID="lbAddr" /><br/>
  <wx:Label runat="server" ID="lbOverpayTitle" Text="Overpayment: " /><wx:Label runat="server" ID="lbOverpayAmt" FormatType="Currency" /><br/>
  <wx:Label runat="server" ID="lbRefundAmtTitle" Text="Refund amount: " /><wx:Label runat="server" ID="lbRefundAmt" FormatType="Currency" /><br/>
  <wx:Label runat="server" ID="lbTransNoTitle" Text="Transaction number: " /><wx:Label runat="server" ID="lbTransNo" /><br/>
  <wx:Label runat="server" ID="lbTransDateTimeTitle" Text="Date: " /><wx:Label runat="server" ID="lbTransDateTime" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="nbCaseFeeConfirmReceipt">
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnRefundOverpaymentClose" />
</wx:NavigationBar>
