<%@ Control Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseFeeConfirmDetailCreditDebit" %>
<wx:EditBox runat="server" ID="ebCardType" Caption="Card type" Bind="FeePayment.CardType" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebCardName" Caption="Cardholder" Bind="FeePayment.CardholderName" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebCardBank" Caption="Bank" Bind="FeePayment.CardBank" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebCardAuth" Caption="Authorization" Bind="FeePayment.CardAuthorization" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebExpireDate" Caption="Expires" Bind="FeePayment.CardExpirationDate" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebPaymentAmt" Caption="Amount" Bind="FeePayment.PaymentAmount" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebAmtConfirmed" Caption="Confirmed so far" Bind="FeePayment.AmountConfirmed" Format="NoEdit" /><br/>
<wx:EditBox runat="server" ID="ebConfirmAmt" Caption="Amount to confirm" Format="Currency" /><br/>
<wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeePayment.Comments" Format="NoEdit" />
