<%@ Control Language="C#" %>
<wx:Grid runat="server" ID="gEscrowAccount" Caption="Escrow accounts of the payer" Bind="EscrowAccountCollection" KeyColumn="gcAccountNumber" Selection="Single">
  <wx:GridColumn ID="gcAccountNumber" Bind="AccountNumber" Caption="Account" />
  <wx:GridColumn ID="gcAccountStatus" Bind="AccountStatus" Caption="Status" />
  <wx:GridColumn ID="gcAccountBalance" Bind="AccountBalance" Caption="Balance" Format="Currency" />
  <wx:GridColumn ID="gcMinimumBalance" Bind="MinimumAccountBalanceValue" Caption="Minimum balance" Format="Currency" />
  <wx:GridColumn ID="gcAvailableBalance" Bind="AvailableBalance" Caption="Available" Format="Currency" />
</wx:Grid>
