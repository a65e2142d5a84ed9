<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRefundOverpaymentApplicant" %>
<title>Refund Overpayment</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebCaseType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:Grid runat="server" ID="gApplicants" Caption="Refund to" Bind="Case.Contacts" KeyColumn="gcCaseContactKey" Selection="Single">
  <wx:GridColumn ID="gcCaseContactKey" Bind="CaseContactKey" Caption="Contact #" />
  <wx:GridColumn ID="gcContactName" Bind="Name" Caption="Name" />
  <wx:GridColumn ID="gcContactType" Bind="ContactType" Caption="Role" />
  <wx:GridColumn ID="gcPrimaryApplicant" Bind="IsPrimaryApplicant" Caption="Primary applicant" />
  <wx:GridColumn ID="gcRespAccountHolder" Bind="IsRespAccountHolder" Caption="Responsible account holder" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="nbCaseRefundOverpayment">
  <wx:Button ID="btnNext" Predefined="BtnNext" Text="Next" Event="OnRefundOverpaymentApplicantNext" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnRefundOverpaymentClose" />
</wx:NavigationBar>
