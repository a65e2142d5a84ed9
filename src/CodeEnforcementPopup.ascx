<%@ Control Language="C#" %>
<title>Cases</title>
<wx:Grid runat="server" ID="gCases" Caption="Cases" KeyColumn="gcCaseNumber" Selection="Single">
  <wx:GridColumn ID="gcCaseKey" Bind="Case.CaseKey" Caption="Key" />
  <wx:GridColumn ID="gcCaseNumber" Bind="Case.CaseNumber" Caption="Case number" />
  <wx:GridColumn ID="gcCaseType" Bind="Case.CaseType.CaseType" Caption="Type" />
  <wx:GridColumn ID="gcStatus" Bind="Case.CaseInfoStatus.Code" Caption="Status" />
  <wx:GridColumn ID="gcDescription" Bind="Case.Description" Caption="Description" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="nbCases">
  <wx:Button ID="btnSelect" Text="Select" Event="OnCaseSelect" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnCaseClose" />
</wx:NavigationBar>
