<%@ Control Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeConfirmDetailCash" %>
<wx:EditBox runat="server" ID="ebCashAmt" Caption="Cash amount" Bind="FeePayment.PaymentAmount" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebAmtConfirmed" Caption="Confirmed so far" Bind="FeePayment.AmountConfirmed" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebConfirmAmt" Caption="Amount to confirm" Format="Currency" /><br/>
<wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeePayment.Comments" Format="NoEdit" />
