<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRefundDeposits" %>
<title>Refund Deposits</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebCaseType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:Grid runat="server" ID="gContacts" Caption="Refund to" Bind="Case.Contacts" KeyColumn="gcCaseContactKey" Selection="Single">
  <wx:GridColumn ID="gcCaseContactKey" Bind="CaseContactKey" Caption="Contact #" />
  <wx:GridColumn ID="gcContactName" Bind="Name" Caption="Name" />
  <wx:GridColumn ID="gcContactType" Bind="ContactType" Caption="Role" />
  <wx:GridColumn ID="gcPrimaryApplicant" Bind="IsPrimaryApplicant" Caption="Primary applicant" />
  <wx:GridColumn ID="gcRespAccountHolder" Bind="IsRespAccountHolder" Caption="Responsible account holder" />
</wx:Grid>
<wx:Grid runat="server" ID="gDepositAccts" Caption="Deposit accounts" Bind="Case.Application.DepositAccounts" KeyColumn="gcFeeKey" Selection="Multiple">
  <wx:GridColumn ID="gcFeeKey" Bind="ApplicationFeeKey" Caption="Fee #" />
  <wx:GridColumn ID="gcFeeDesc" Bind="FeeDescription" Caption="Deposit" />
  <wx:GridColumn ID="gcAmount" Bind="TotalDepositAmount" Caption="On deposit" Format="Currency" />
  <wx:GridColumn ID="gcRefundAmt" Bind="RefundDepositAmount" Caption="Refund" Format="Currency" Editable="true" />
</wx:Grid>
<wx:GroupBox runat="server" ID="Groupbox2" Caption="Refund">
  <wx:EditBox runat="server" ID="ebAdjReason" Caption="Reason" Bind="FeeTransaction.AdjustmentReason" /><br/>
  <wx:EditBox runat="server" ID="ebAuth" Caption="Authorization" Bind="FeeTransaction.Authorization" /><br/>
  <wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeeTransaction.Comments" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="NBCaseFeeRefundDeposits">
  <wx:Button ID="btnNext" Predefined="BtnNext" Text="Next" Event="OnFeeRefundDetailDepositNext" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnRefundDepositClose" />
</wx:NavigationBar>
