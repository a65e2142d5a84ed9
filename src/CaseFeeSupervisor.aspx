<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeSupervisor" %>
<title>Supervisor Approval</title>
<wx:GroupBox runat="server" ID="gbFeeSupervisor" Caption="Escrow payments above the available balance">
  <wx:Grid runat="server" ID="gEscrowAccount" Bind="EscrowAccountCollection" KeyColumn="gcAccountNumber" Selection="None">
    <wx:GridColumn ID="gcAccountNumber" Bind="AccountNumber" Caption="Account" />
    <wx:GridColumn ID="gcAccountBalance" Bind="AccountBalance" Caption="Balance" Format="Currency" />
    <wx:GridColumn ID="gcMinimumBalance" Bind="MinimumAccountBalanceValue" Caption="Minimum balance" Format="Currency" />
    <wx:GridColumn ID="gcAvailableBalance" Bind="AvailableBalance" Caption="Available" Format="Currency" />
  </wx:Grid>
  <wx:EditBox runat="server" ID="ebUserName" Caption="Supervisor" Bind="SupervisorApproval.Supervisor.UserName" /><br/>
  <wx:EditBox runat="server" ID="ebPassword" Caption="Password" TextMode="Password" />
</wx:GroupBox>
<wx:GroupBox runat="server" ID="gbComments" Caption="Comments">
  <wx:HTMLComments runat="server" ID="HTMLSupervisorComments" Bind="SupervisorApproval.Comments" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="nbFeeSupervisor">
  <wx:Button ID="btnApprove" Text="Approve" Event="OnApproval" />
  <wx:Button ID="btnCancel" Predefined="BtnCancel" Text="Cancel" Event="OnPayFeeConfirmCancel" />
</wx:NavigationBar>
