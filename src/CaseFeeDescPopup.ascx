<%@ Control Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeDescPopup" %>
<title>Fee Description</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Search">
  <wx:EditBox runat="server" ID="ebFeeDesc" Caption="Fee description" /><br/>
  <wx:EditBox runat="server" ID="ebFeeGroup" Caption="Fee group" />
  <wx:Button runat="server" ID="btnSearch" Text="Search" Event="OnFeeDescSearch" />
</wx:GroupBox>
<wx:Grid runat="server" ID="gFeeDescription" Caption="Fee types" KeyColumn="gcFeeTypeKey" Selection="Multiple">
  <wx:GridColumn ID="gcFeeTypeKey" Bind="FeeType.FeeTypeKey" Caption="Key" />
  <wx:GridColumn ID="gcFeeGroup" Bind="FeeType.FeeLibraryType.FeeGroup" Caption="Group" />
  <wx:GridColumn ID="gcFeeDescription" Bind="FeeType.FeeLibraryType.FeeDescription" Caption="Description" />
  <wx:GridColumn ID="gcFeeCode" Bind="FeeType.FeeLibraryType.FeeCode" Caption="Code" />
  <wx:GridColumn ID="gcApplicationType" Bind="FeeType.CaseType.CaseType" Caption="Case type" />
</wx:Grid>
<wx:NavigationBar runat="server" ID="nbFeeDescPopup">
  <wx:Button ID="btnSelect" Text="Select" Event="OnFeeDescSelect" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" Event="OnFeeDescClose" />
</wx:NavigationBar>
