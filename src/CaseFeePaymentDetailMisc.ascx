<%@ Control Language="C#" %>
<wx:EditBox runat="server" ID="ebComments" Caption="Comments" Bind="FeePayment.Comments" />
