<%@ Control Language="C#" %>
<wx:Label runat="server" ID="lbPaymentAmt" Caption="Amount" Bind="FeePayment.PaymentAmount" FormatType="Currency" /><br/>
<wx:Label runat="server" ID="lbAmtConfirmed" Caption="Amount confirmed" Bind="FeePayment.AmountConfirmed" FormatType="Currency" />
