<%@ Control Language="C#" %>
<wx:EditBox runat="server" ID="ebCheckNumber" Caption="Check number" Bind="FeePayment.CheckNumber" /><br/>
<wx:EditBox runat="server" ID="ebCheckBank" Caption="Issuing bank" Bind="FeePayment.CheckIssuingBank" /><br/>
<wx:EditBox runat="server" ID="ebCheckName" Caption="Account holder" Bind="FeePayment.CheckAccountholderName" /><br/>
<wx:EditBox runat="server" ID="ebCheckID" Caption="Check writer ID" Bind="FeePayment.CheckwriterID" />
