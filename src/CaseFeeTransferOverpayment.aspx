<%@ Page Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeTransferOverpayment" %>
<title>Transfer Overpayment</title>
<wx:GroupBox runat="server" ID="GroupBox1" Caption="Case">
  <wx:EditBox runat="server" ID="ebApNumber" Caption="Case number" Bind="Case.CaseNumber" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplicationType" Caption="Case type" Bind="Case.CaseType.CaseType" Format="NoEdit" /><br/>
  <wx:EditBox runat="server" ID="ebApplTypeDesc" Caption="Description" Bind="Case.Description" Format="NoEdit" />
</wx:GroupBox>
<wx:EditBox runat="server" ID="ebTransferTo" Caption="Transfer to case" Bind="TransTo.CaseNumber" LookupEvent="CaseApplicationsPopup" /><br/>
<wx:EditBox runat="server" ID="ebOverpaymentAmt" Caption="Overpayment credit" Bind="Case.Application.TotalOverpayments" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebTransferAmt" Caption="Transfer amount" Bind="FeeTransaction.Amount" Format="Currency" /><br/>
  <wx:EditBox runat="server" ID="ebAdjReason" Caption="Reason" Bind="FeeTransaction.AdjustmentReason" /><br/>
  <wx:EditBox runat="server" ID="ebAuth" Caption="Authorization" Bind="FeeTransaction.Authorization" /><br/>
  <wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeeTransaction.Comments" />
<wx:NavigationBar runat="server" ID="nbCaseFeeTransfer">
  <wx:Button ID="btnTransfer" Text="Transfer" Event="OnFeeTransferOverpayment" />
  <wx:Button ID="btnClose" Predefined="BtnClose" Text="Close" />
</wx:NavigationBar>
