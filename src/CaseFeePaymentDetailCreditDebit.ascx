<%@ Control Language="C#" %>
<wx:EditBox runat="server" ID="ebCardType" Caption="Card type" Bind="FeePayment.CardType" /><br/>
<wx:EditBox runat="server" ID="ebCardNumber" Caption="Card number" Bind="FeePayment.CardNumber" /><br/>
<wx:EditBox runat="server" ID="ebCardName" Caption="Cardholder" Bind="FeePayment.CardholderName" /><br/>
<wx:EditBox runat="server" ID="ebCardBank" Caption="Bank" Bind="FeePayment.CardBank" /><br/>
<wx:EditBox runat="server" ID="ebCardAuth" Caption="Authorization" Bind="FeePayment.CardAuthorization" /><br/>
<wx:EditBox runat="server" ID="ebExpireDate" Caption="Expires" Bind="FeePayment.CardExpirationDate" Format="Date" />
