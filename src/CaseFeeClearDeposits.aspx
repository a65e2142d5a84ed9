<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeClearDeposits" %>
<title>Clear Deposits</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebCaseType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:Grid runat="server" ID="gDepositAccts" Caption="Deposit accounts" Bind="Case.Application.DepositAccounts" KeyColumn="gcFeeKey" Selection="Multiple">
  <wx:GridColumn ID="gcFeeKey" Bind="ApplicationFeeKey" Caption="Fee #" />
  <wx:GridColumn ID="gcFeeDesc" Bind="FeeDescription" Caption="Deposit" />
  <wx:GridColumn ID="gcAmount" Bind="TotalDepositAmount" Caption="On deposit" Format="Currency" />
</wx:Grid>
<wx:GroupBox runat="server" ID="Groupbox2" Caption="Clearing">
  <wx:EditBox runat="server" ID="ebBudgetNo" Caption="Budget number" Bind="FeeTransaction.BudgetNumber" /><br/>
  <wx:EditBox runat="server" ID="ebAdjReason" Caption="Reason" Bind="FeeTransaction.AdjustmentReason" /><br/>
  <wx:EditBox runat="server" ID="ebAuth" Caption="Authorization" Bind="FeeTransaction.Authorization" /><br/>
  <wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeeTransaction.Comments" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="NBCaseFeeClearDeposits">
  <wx:Button ID="btnClear" Text="Clear" Event="OnClearDeposits" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" />
</wx:NavigationBar>
