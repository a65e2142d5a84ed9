<%@ Control Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeConfirmDetailCheck" %>
<wx:EditBox runat="server" ID="ebCheckNumber" Caption="Check number" Bind="FeePayment.CheckNumber" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebCheckBank" Caption="Issuing bank" Bind="FeePayment.CheckIssuingBank" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebCheckName" Caption="Account holder" Bind="FeePayment.CheckAccountholderName" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebCheckID" Caption="Check writer ID" Bind="FeePayment.CheckwriterID" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebPaymentAmt" Caption="Check amount" Bind="FeePayment.PaymentAmount" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebAmtConfirmed" Caption="Confirmed so far" Bind="FeePayment.AmountConfirmed" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebConfirmAmt" Caption="Amount to confirm" Format="Currency" /><br/>
<wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeePayment.Comments" Format="NoEdit" />
