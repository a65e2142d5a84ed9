<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeConfirmReceipt" %>
<title>Payment Receipt</title>
<wx:GroupBox runat="server" ID="gbPayment" Caption="Receipt">
  <wx:Label runat="server" ID="lbCustomerTitle" Text="Customer: " /><wx:Label runat="server" ID="lbCustomer" /><br/>
  <wx:Label runat="server" ID="lbAddrTitle" Text="Address: " /><wx:Label runat="server" ID="lbAddr" /><br/>
  <wx:Label runat="server" ID="lbAPTitle" Text="Case: " /><wx:Label runat="server" ID="lbAPNo" Bind="Case.CaseNumber" /><br/>
  <wx:Label runat="server" ID="lbAPTypeTitle" Text="Case type: " /><wx:Label runat="server" ID="lbAPType" Bind="Case.CaseType.CaseType" />
  <wx:Label runat="server" ID="lbAPTypeDesc" Bind="Case.Description" /><br/>
  <wx:Label runat="server" ID="lbPaymentNoTitle" Text="Payment number: " /><wx:Label runat="server" ID="lbPaymentNo" Bind="FeePayment.PaymentKey" /><br/>
  <wx:Label runat="server" ID="lbPaymentDateTitle" Text="Payment date: " /><wx:Label runat="server" ID="lbPaymentDate" Bind="FeePayment.PaymentDateTime" /><br/>
  <wx:Label runat="server" ID="lbPaymentMethodTitle" Text="Payment method: " /><wx:Label runat="server" ID="lbPaymentMethod" Bind="FeePayment.PaymentMethod" />
</wx:GroupBox>
<wx:UserControlContainer runat="server" ID="uccFeePaymentSwap" />
<wx:Grid runat="server" ID="gFeesPaid" Caption="Fees paid" KeyColumn="gcFeeKey" Selection="None">
  <wx:GridColumn ID="gcFeeKey" Bind="gcFeeKey" Caption="Fee #" />
  <wx:GridColumn ID="gcFeeDesc" Bind="gcFeeDesc" Caption="Description" />
  <wx:GridColumn ID="gcBudgetNo" Bind="gcBudgetNo" Caption="Budget number" />
  <wx:GridColumn ID="gcPaymentAmt" Bind="gcPaymentAmt" Caption="Paid" Format="Currency" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="nbCaseFeeConfirmReceipt">
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnFeeConfirmClose" />
</wx:NavigationBar>
