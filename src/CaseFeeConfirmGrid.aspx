<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeConfirmGrid" %>
<title>Confirm Payment</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplicationType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:Grid runat="server" ID="gFeeConfirmGrid" Caption="Payments awaiting confirmation" KeyColumn="gcPaymentKey" Selection="Single">
    <wx:GridColumn ID="gcPaymentKey" Bind="FeePayment.PaymentKey" Caption="Payment #" />
    <wx:GridColumn ID="gcPaymentMethod" Bind="FeePayment.PaymentMethod" Caption="Method" />
    <wx:GridColumn ID="gcPaymentDate" Bind="FeePayment.PaymentDateTime" Caption="Received" />
    <wx:GridColumn ID="gcPayer" Bind="FeePayment.PayerName" Caption="Paid by" />
    <wx:GridColumn ID="gcPaymentAmt" Bind="FeePayment.PaymentAmount" Caption="Amount" Format="Currency" />
    <wx:GridColumn ID="gcAmtConfirmed" Bind="FeePayment.AmountConfirmed" Caption="Confirmed" Format="Currency" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="nbCaseFeeConfirmGrid">
  <wx:Button ID="btnNext" Predefined="BtnNext" Text="Next" Event="OnFeeConfirmGridNext" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnFeeConfirmClose" />
</wx:NavigationBar>
