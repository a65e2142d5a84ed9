using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;

namespace Welririx.CDR
{
	/// <summary>
	/// The fee ledger (table FeeTransaction). Ledger "Fee" rows sum to a fee's balance, "Credit"
	/// rows to an application's overpayment credit (negative), "Deposit" rows to what is on a
	/// deposit fee. Every operation writes rows here; every balance is summed from here.
	/// </summary>
	internal static class Ledger
	{
		public const string FeeLedger = "Fee";
		public const string CreditLedger = "Credit";
		public const string DepositLedger = "Deposit";

		/// <summary>Row types that make up what a fee charges; the other fee rows pay, waive or refund it.</summary>
		public const string ChargeTypes = "('Charge','Adjustment','Recalculation')";

		/// <summary>SQL of a fee's balance, for a query over Fee f.</summary>
		public const string FeeBalanceSql = "(SELECT TOTAL(Amount) FROM FeeTransaction x WHERE x.Ledger = 'Fee' AND x.ApplicationFeeKey = f.ApplicationFeeKey)";
		/// <summary>SQL of what is on a deposit fee, for a query over Fee f.</summary>
		public const string DepositBalanceSql = "(SELECT TOTAL(Amount) FROM FeeTransaction x WHERE x.Ledger = 'Deposit' AND x.ApplicationFeeKey = f.ApplicationFeeKey)";
		/// <summary>SQL of what was paid on a fee (payments less refunds and undoings), for a query over Fee f.</summary>
		public const string FeePaidSql = "-(SELECT TOTAL(Amount) FROM FeeTransaction x WHERE x.Ledger = 'Fee' AND x.ApplicationFeeKey = f.ApplicationFeeKey "
			+ "AND x.TransactionType NOT IN " + ChargeTypes + " AND x.TransactionType NOT IN ('Waive','Unwaive'))";

		public static DataProvider Db { get { return DataProvider.Instance; } }

		public static decimal Sum(string where, params object[] args)
		{
			return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE " + where, args));
		}

		public static decimal FeeBalance(int feeKey)
		{
			return Sum("Ledger = 'Fee' AND ApplicationFeeKey = @p0", feeKey);
		}

		public static decimal DepositBalance(int feeKey)
		{
			return Sum("Ledger = 'Deposit' AND ApplicationFeeKey = @p0", feeKey);
		}

		public static decimal Credit(int applicationKey)
		{
			return Sum("Ledger = 'Credit' AND ApplicationKey = @p0", applicationKey);
		}

		/// <summary>Whether the fee is charged on that application.</summary>
		public static bool OwnsFee(int applicationKey, int feeKey)
		{
			return Db.GetInt(Db.Scalar("SELECT COUNT(*) FROM Fee WHERE ApplicationFeeKey = @p0 AND ApplicationKey = @p1", feeKey, applicationKey)) > 0;
		}

		/// <summary>Writes one row and answers its transaction number.</summary>
		public static int Post(int applicationKey, int feeKey, int paymentKey, string ledger, string type, decimal amount,
			IFeeTransaction tran, string supervisor, UserContext user)
		{
			return Db.Insert("INSERT INTO FeeTransaction (ApplicationKey, ApplicationFeeKey, PaymentKey, Ledger, TransactionType, Amount, TransactionDateTime, "
				+ "BudgetNumber, AdjustmentReason, Authorization, Comments, Supervisor, UserName) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
				applicationKey, feeKey > 1 ? (object)feeKey : null, paymentKey > 1 ? (object)paymentKey : null, ledger, type, amount, ServerApplication.GetDateNow(),
				tran == null ? "" : tran.BudgetNumber, tran == null ? "" : tran.AdjustmentReason, tran == null ? "" : tran.Authorization,
				tran == null ? "" : tran.Comments, supervisor ?? "", user == null ? "" : user.UserName);
		}

		public static Result Fail(long code, string message)
		{
			return new Result(code, ResultSeverity.Error, message);
		}

		public static string Text(object value) { return value == null || value is DBNull ? "" : Convert.ToString(value); }
		public static bool Flag(object value) { return value != null && !(value is DBNull) && Convert.ToInt32(value) != 0; }
		public static DateTime Date(object value) { return value == null || value is DBNull ? DateTime.MinValue : Convert.ToDateTime(value); }
	}
}
