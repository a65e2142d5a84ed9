using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

namespace Welririx.CDR
{
	/// <summary>
	/// The application behind a case: its totals and balances, summed from the ledger, and the
	/// queries that fill the fee and payment grids (columns named as the grids bind them).
	/// </summary>
	[Serializable]
	public class Application : BusinessComponent, IApplication
	{
		private const string FeeColumns = "f.ApplicationFeeKey AS \"Fee.ApplicationFeeKey\", t.FeeCode AS \"Fee.FeeCode\", t.FeeDescription AS \"Fee.FeeDescription\", "
			+ "t.FeeGroupCode AS \"Fee.FeeGroup\", f.FeeTypeKey AS \"Fee.FeeType\", t.BudgetNumber AS \"Fee.BudgetNumber\", f.TotalAmount AS \"Fee.TotalCharged\", ";
		private const string FeeFrom = " FROM Fee f JOIN FeeType t ON t.FeeTypeKey = f.FeeTypeKey WHERE f.ApplicationKey = @p0 ";

		public Application() { RefundKeysBilling = ""; CDRProductFamily = CDRProductFamily.CodeEnforcement; }

		public override object PrimaryKey { get { return ApplicationKey; } set { ApplicationKey = Convert.ToInt32(value); } }

		public int ApplicationKey { get; set; }
		/// <summary>The billing account; 0 when the application has none.</summary>
		public int Account { get; set; }
		public int BillTypeKey { get; private set; }
		public CDRProductFamily CDRProductFamily { get; private set; }
		/// <summary>The billing deposit transactions of the last deposit refund; none without billing.</summary>
		public string RefundKeysBilling { get; private set; }

		/// <summary>The overpayment credit available, as a positive amount.</summary>
		public decimal TotalOverpayments { get { return -Ledger.Credit(ApplicationKey); } }
		public decimal TotalDeposits { get { return Ledger.Sum("Ledger = 'Deposit' AND ApplicationKey = @p0", ApplicationKey); } }
		/// <summary>What the application's fees still owe; discount fees count negative.</summary>
		public decimal TotalUnpaidFees { get { return Ledger.Sum("Ledger = 'Fee' AND ApplicationKey = @p0", ApplicationKey); } }

		public Result LoadByKey()
		{
			if (ApplicationKey <= 1) return Result.NoDataFound;
			DataTable t = Ledger.Db.Query("SELECT Account, BillTypeKey FROM Application WHERE ApplicationKey = @p0", ApplicationKey);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			m_DepositAccounts = null;
			Account = Ledger.Db.GetInt(t.Rows[0]["Account"]);
			BillTypeKey = Ledger.Db.GetInt(t.Rows[0]["BillTypeKey"]);
			return Result.Success;
		}

		/// <summary>The overpayment credit as a negative amount, or 0.</summary>
		public Result GetOverpaymentBalance(ref decimal amount, CDRProductFamily family)
		{
			amount = Ledger.Credit(ApplicationKey);
			return Result.Success;
		}

		/// <summary>
		/// Balances of fees, by the caller's index scheme: for the selected fee (APFeeBalances),
		/// its balance without refunds plus what discount fees paid on it (negative); otherwise
		/// (BalancesIndices) the fee's balance.
		/// </summary>
		public Result GetAllBalances(decimal[] balances, APFeeBalanceFlags flags, int[] keys, CDRProductFamily family)
		{
			if ((flags & APFeeBalanceFlags.For_Selected_Fees) != 0)
			{
				int key = keys[(int)APFeeBalances.SelectedFees];
				string refunds = (flags & APFeeBalanceFlags.Ignore_Refunds) != 0 ? " AND TransactionType <> 'Refund'" : "";
				decimal balance = Ledger.Sum("Ledger = 'Fee' AND ApplicationFeeKey = @p0" + refunds, key);
				if ((flags & APFeeBalanceFlags.Include_Discount_Fees) != 0)
					balance += Ledger.Sum("Ledger = 'Fee' AND ApplicationFeeKey = @p0 AND TransactionType = 'DiscountApplied'", key);
				balances[(int)APFeeBalances.SelectedFees] = balance;
			}
			else
				balances[(int)BalancesIndices.TotalAmount] = Ledger.FeeBalance(keys[(int)BalancesIndices.Fee]);
			return Result.Success;
		}

		private DataTable UnpaidFees(bool atCost, bool includeDiscounts)
		{
			return Ledger.Db.Query("SELECT " + FeeColumns + Ledger.FeeBalanceSql + " AS \"Fee.TotalAmount\", 'Unpaid' AS \"Fee.FeeStatus\", f.Value AS \"Fee.Value\", f.Quantity AS \"Fee.Quantity\""
				+ FeeFrom + "AND f.IsWaived = 0 AND t.IsAtCost = @p1 AND " + Ledger.FeeBalanceSql + (includeDiscounts ? " <> 0" : " > 0") + " ORDER BY f.ApplicationFeeKey",
				ApplicationKey, atCost);
		}

		private static DataSet Set(DataTable table)
		{
			var ds = new DataSet();
			ds.Tables.Add(table);
			return ds;
		}

		/// <summary>The fees still owing (discount fees included), at-cost fees aside.</summary>
		public Result GetUnpaidFees(out DataSet ds, CDRProductFamily family)
		{
			ds = Set(UnpaidFees(false, true));
			return Result.Success;
		}

		/// <summary>The same fees, loaded.</summary>
		public Result GetUnpaidFees(out IFeeCollection fees, CDRProductFamily family)
		{
			var coll = new FeeCollection();
			foreach (DataRow row in UnpaidFees(false, true).Rows)
			{
				var fee = new Fee { ApplicationFeeKey = Ledger.Db.GetInt(row["Fee.ApplicationFeeKey"]), CurrentUser = CurrentUser };
				if (fee.LoadByKey().IsSuccess) coll.Add(fee);
			}
			fees = coll;
			return Result.Success;
		}

		/// <summary>The fees still owing, with or without the at-cost fees and the discount fees.</summary>
		public Result GetUnpaidFees(out DataSet ds, CDRProductFamily family, bool includeAtCost, bool includeDiscounts)
		{
			DataTable table = UnpaidFees(false, includeDiscounts);
			if (includeAtCost) table.Merge(UnpaidFees(true, includeDiscounts));
			ds = Set(table);
			return Result.Success;
		}

		/// <summary>The at-cost fees still owing, paid from the deposits; they replace what ds held.</summary>
		public Result GetUnpaidAtCostFees(ref DataSet ds, CDRProductFamily family)
		{
			ds = Set(UnpaidFees(true, false));
			return Result.Success;
		}

		/// <summary>The fees something was paid on.</summary>
		public Result GetPaidFees(out DataSet ds, CDRProductFamily family)
		{
			string paid = Ledger.FeePaidSql;
			ds = Set(Ledger.Db.Query("SELECT " + FeeColumns + "CASE WHEN t.IsAtCost = 0 THEN " + paid + " ELSE 0 END AS \"Fee.TotalPaidAmount\", "
				+ "CASE WHEN t.IsAtCost = 1 THEN " + paid + " ELSE 0 END AS \"Fee.TotalPaidAtCost\", " + Ledger.FeeBalanceSql + " AS \"Fee.TotalAmount\""
				+ FeeFrom + "AND " + paid + " > 0 ORDER BY f.ApplicationFeeKey", ApplicationKey));
			return Result.Success;
		}

		private DataSetPager Payments(string status)
		{
			return new DataSetPager(Ledger.Db.Query("SELECT p.PaymentKey AS \"FeePayment.PaymentKey\", p.PaymentMethod AS \"FeePayment.PaymentMethod\", "
				+ "p.PaymentAmount AS \"FeePayment.PaymentAmount\", p.AmountConfirmed AS \"FeePayment.AmountConfirmed\", p.PaymentDateTime AS \"FeePayment.PaymentDateTime\", "
				+ "TRIM(c.FirstName || ' ' || c.LastName) AS \"FeePayment.PayerName\" FROM FeePayment p LEFT JOIN Contact c ON c.ContactKey = p.ContactKey "
				+ "WHERE p.ApplicationKey = @p0 AND p.Status = @p1 ORDER BY p.PaymentKey", ApplicationKey, status));
		}

		/// <summary>The payments still awaiting confirmation.</summary>
		public Result GetAwaitingFeePayments(out DataSetPager ds, CDRProductFamily family)
		{
			ds = Payments(FeePayment.Awaiting);
			return Result.Success;
		}

		/// <summary>The confirmed payments.</summary>
		public Result GetPaidFeePayments(out DataSetPager ds, CDRProductFamily family)
		{
			ds = Payments(FeePayment.Paid);
			return Result.Success;
		}

		/// <summary>The fees still owing that their type lets be waived.</summary>
		public Result GetWaivableFees(out DataSetPager ds, CDRProductFamily family)
		{
			ds = new DataSetPager(Ledger.Db.Query("SELECT " + FeeColumns + Ledger.FeeBalanceSql + " AS \"Fee.TotalAmount\", 0 AS \"TotalUnpaidPenaltyAmount\""
				+ FeeFrom + "AND f.IsWaived = 0 AND t.IsWaivable = 1 AND " + Ledger.FeeBalanceSql + " > 0 ORDER BY f.ApplicationFeeKey", ApplicationKey));
			return Result.Success;
		}

		[NonSerialized] private System.Collections.Generic.List<Fee> m_DepositAccounts;

		/// <summary>The deposit accounts: the deposit fees with what is on each, kept until the application is loaded again.</summary>
		public System.Collections.Generic.List<Fee> DepositAccounts
		{
			get
			{
				if (m_DepositAccounts == null)
				{
					m_DepositAccounts = new System.Collections.Generic.List<Fee>();
					foreach (DataRow row in Ledger.Db.Query(Fee.Select + "WHERE f.ApplicationKey = @p0 AND t.IsDeposit = 1 ORDER BY f.ApplicationFeeKey", ApplicationKey).Rows)
					{
						var fee = new Fee { CurrentUser = CurrentUser };
						fee.Fill(row);
						m_DepositAccounts.Add(fee);
					}
				}
				return m_DepositAccounts;
			}
		}

		/// <summary>Takes each selected deposit account to zero, with the transaction's budget number, reason and comments.</summary>
		public Result ClearDeposits(ArrayList feeKeys, IFeeTransaction tran)
		{
			return Ledger.Db.InTransactionDo("ClearDeposits", () =>
			{
				foreach (object key in feeKeys)
				{
					int feeKey = Convert.ToInt32(key);
					if (!Ledger.OwnsFee(ApplicationKey, feeKey))
						return Ledger.Fail(2290994, "The deposit account is not on this case.");
					decimal onDeposit = Ledger.DepositBalance(feeKey);
					if (onDeposit != 0m)
						Ledger.Post(ApplicationKey, feeKey, 0, Ledger.DepositLedger, "DepositClear", -onDeposit, tran, "", CurrentUser);
				}
				return Result.Success;
			});
		}
	}
}
