<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeePayment" %>
<title>Pay Fees</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplicationType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:GroupBox runat="server" ID="Groupbox2" Caption="Fees">
  <wx:Grid runat="server" ID="gFeePayGrid" Caption="Unpaid fees" KeyColumn="gcFeeKey" Selection="Multiple" SelectEvent="OnFeeSelect">
    <wx:GridColumn ID="gcFeeKey" Bind="Fee.ApplicationFeeKey" Caption="Fee #" />
    <wx:GridColumn ID="gcFeeCode" Bind="Fee.FeeCode" Caption="Code" />
    <wx:GridColumn ID="gcFeeDesc" Bind="Fee.FeeDescription" Caption="Description" />
    <wx:GridColumn ID="gcFeeStatus" Bind="Fee.FeeStatus" Caption="Status" />
    <wx:GridColumn ID="gcBudgetNo" Bind="Fee.BudgetNumber" Caption="Budget number" />
    <wx:GridColumn ID="gcFeeType" Bind="Fee.FeeType" Caption="Fee type" HideAlways="true" />
    <wx:GridColumn ID="gcUnpaidAmt" Bind="Fee.TotalAmount" Caption="Unpaid" Format="Currency" />
  </wx:Grid>
  <wx:Grid runat="server" ID="gAtCostFees" Caption="At-cost fees (paid from deposits)" KeyColumn="gcACFeeKey" Selection="Multiple" SelectEvent="OnAtCostFeeSelect">
    <wx:GridColumn ID="gcACFeeKey" Bind="Fee.ApplicationFeeKey" Caption="Fee #" />
    <wx:GridColumn ID="gcACFeeCode" Bind="Fee.FeeCode" Caption="Code" />
    <wx:GridColumn ID="gcACFeeDesc" Bind="Fee.FeeDescription" Caption="Description" />
    <wx:GridColumn ID="gcACFeeStatus" Bind="Fee.FeeStatus" Caption="Status" />
    <wx:GridColumn ID="gcACBudgetNo" Bind="Fee.BudgetNumber" Caption="Budget number" />
    <wx:GridColumn ID="gcACFeeType" Bind="Fee.FeeType" Caption="Fee type" HideAlways="true" />
    <wx:GridColumn ID="gcACUnpaidAmt" Bind="Fee.TotalAmount" Caption="Unpaid" Format="Currency" />
  </wx:Grid>
  <wx:EditBox runat="server" ID="ebTotalAtCostSelected" Caption="At-cost fees selected" Format="Currency" ReadOnly="true" /><br/>
  <wx:EditBox runat="server" ID="ebDepositBalance" Caption="Deposit balance" Bind="Case.Application.TotalDeposits" Format="Currency" ReadOnly="true" />
</wx:GroupBox>
<wx:Grid runat="server" ID="gContacts" Caption="Paid by" Bind="Case.Contacts" KeyColumn="gcCaseContactKey" Selection="Single" SelectEvent="OngApplicantsSelect">
  <wx:GridColumn ID="gcCaseContactKey" Bind="CaseContactKey" Caption="Contact #" />
  <wx:GridColumn ID="gcContactName" Bind="Name" Caption="Name" />
  <wx:GridColumn ID="gcContactType" Bind="ContactType" Caption="Role" />
  <wx:GridColumn ID="gcPrimaryApplicant" Bind="IsPrimaryApplicant" Caption="Primary applicant" />
  <wx:GridColumn ID="gcRespAccountHolder" Bind="IsRespAccountHolder" Caption="Responsible account holder" />
</wx:Grid>
<wx:GroupBox runat="server" ID="Groupbox3" Caption="Payments">
  <wx:Grid runat="server" ID="gFeePayments" KeyColumn="gcPaymentKey" Selection="Single" AddRowEvent="OnFeePaymentAddRow" ChangeRowEvent="OnFeePaymentChangeRow" DeleteRowEvent="OnFeePaymentDeleteRow">
    <wx:GridColumn ID="gcPaymentKey" Bind="gcPaymentKey" Caption="#" />
    <wx:GridColumn ID="gcPaymentMethod" Bind="gcPaymentMethod" Caption="Method" />
    <wx:GridColumn ID="gcPaymentDate" Bind="gcPaymentDate" Caption="Date" Format="Date" />
    <wx:GridColumn ID="gcPaymentAmt" Bind="gcPaymentAmt" Caption="Amount" Format="Currency" />
    <wx:GridColumn ID="gcPaymentDesc" Bind="gcPaymentDesc" Caption="Description" />
  </wx:Grid>
  <wx:EditBox runat="server" ID="ebTotalSelectedFees" Caption="Selected fees" Format="Currency" ReadOnly="true" /><br/>
  <wx:EditBox runat="server" ID="ebOverPayments" Caption="Overpayment credit" Format="Currency" ReadOnly="true" /><br/>
  <wx:EditBox runat="server" ID="ebAmountOwed" Caption="Amount owed" Format="Currency" ReadOnly="true" /><br/>
  <wx:EditBox runat="server" ID="ebTotalPayments" Caption="Payments" Format="Currency" ReadOnly="true" /><br/>
  <wx:EditBox runat="server" ID="ebBalance" Caption="Balance" Format="Currency" ReadOnly="true" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="NavigationBar1">
  <wx:Button ID="btnPay" Text="Pay" Event="ConfirmPayment" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnFeePayClose" />
</wx:NavigationBar>
