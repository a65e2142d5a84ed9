<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeRefundSupervisor" %>
<title>Supervisor Approval</title>
<wx:GroupBox runat="server" ID="gbFeeRefundSupervisor" Caption="Supervisor">
  <wx:EditBox runat="server" ID="ebUserName" Caption="Supervisor" Bind="SupervisorApproval.Supervisor.UserName" /><br/>
  <wx:EditBox runat="server" ID="ebPassword" Caption="Password" TextMode="Password" />
</wx:GroupBox>
<wx:GroupBox runat="server" ID="gbComments" Caption="Comments">
  <wx:HTMLComments runat="server" ID="HTMLSupervisorComments" Bind="SupervisorApproval.Comments" />
</wx:GroupBox>
<wx:NavigationBar runat="server" ID="nbFeeRefundSupervisor">
  <wx:Button ID="btnPrevious" Predefined="BtnPrevious" Text="Previous" Event="OnFeeRefundPrevious" />
  <wx:Button ID="btnRefund" Text="Refund" Event="OnFeeRefund" />
</wx:NavigationBar>
