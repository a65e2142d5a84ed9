<%@ Control Language="C#" Inherits="Welririx.CDR.CodeEnforcement.CaseConfirmReceiptCreditDebit" %>
<wx:Label runat="server" ID="lbCardTypeTitle" Text="Card type: " /><wx:Label runat="server" ID="lbCardType" Bind="FeePayment.CardType" /><br/>
<wx:Label runat="server" ID="lbCardNameTitle" Text="Cardholder: " /><wx:Label runat="server" ID="lbCardName" Bind="FeePayment.CardholderName" /><br/>
<wx:Label runat="server" ID="lbCardBankTitle" Text="Bank: " /><wx:Label runat="server" ID="lbCardBank" Bind="FeePayment.CardBank" /><br/>
<wx:Label runat="server" ID="lbCardAuthTitle" Text="Authorization: " /><wx:Label runat="server" ID="lbCardAuth" Bind="FeePayment.CardAuthorization" /><br/>
<wx:Label runat="server" ID="lbExpireTitle" Text="Expires: " /><wx:Label runat="server" ID="lbExpire" Bind="FeePayment.CardExpirationDate" FormatType="Date" /><br/>
<wx:Label runat="server" ID="lbCheckAmtTitle" Text="Amount: " /><wx:Label runat="server" ID="lbCheckAmt" Bind="FeePayment.PaymentAmount" FormatType="Currency" /><br/>
<wx:Label runat="server" ID="lbAmtConfirmedTitle" Text="Amount confirmed: " /><wx:Label runat="server" ID="lbAmtConfirmed" Bind="FeePayment.AmountConfirmed" FormatType="Currency" />
