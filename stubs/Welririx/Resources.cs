// Stand-in for the maker's escrow-account product (Welririx.Resources): accounts are rows of
// the EscrowAccount table, loaded by number or by the holder criterion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;

namespace Welririx.Resources
{
	public enum EscrowAccountStatus { Active, Inactive, Closed }

	public interface IEscrowAccount
	{
		string AccountNumber { get; set; }
		EscrowAccountStatus AccountStatus { get; }
		decimal AccountBalance { get; }
		decimal MinimumAccountBalanceValue { get; }
		decimal AvailableBalance { get; }
		Result LoadByID();
	}

	public interface IEscrowAccountCollection : IEnumerable
	{
		int Count { get; }
		Result Load(DBOperativeCollection and, DBOperativeCollection or);
		void Clear();
		Result Add(IEscrowAccount account);
	}

	[Serializable]
	public class EscrowAccount : IEscrowAccount
	{
		public EscrowAccount() { AccountNumber = ""; }

		public string AccountNumber { get; set; }
		public EscrowAccountStatus AccountStatus { get; private set; }
		public decimal AccountBalance { get; private set; }
		public decimal MinimumAccountBalanceValue { get; private set; }
		/// <summary>What may be drawn without going under the minimum balance.</summary>
		public decimal AvailableBalance { get { return AccountBalance - MinimumAccountBalanceValue; } }

		public Result LoadByID()
		{
			DataTable t = DataProvider.Instance.Query("SELECT * FROM EscrowAccount WHERE AccountNumber = @p0", AccountNumber ?? "");
			if (t.Rows.Count == 0) return Result.NoDataFound;
			Fill(t.Rows[0]);
			return Result.Success;
		}

		internal void Fill(DataRow row)
		{
			AccountNumber = Convert.ToString(row["AccountNumber"]);
			AccountStatus = (EscrowAccountStatus)Enum.Parse(typeof(EscrowAccountStatus), Convert.ToString(row["AccountStatus"]));
			AccountBalance = DataProvider.Instance.GetDecimal(row["AccountBalance"]);
			MinimumAccountBalanceValue = DataProvider.Instance.GetDecimal(row["MinimumAccountBalance"]);
		}
	}

	[Serializable]
	public class EscrowAccountCollection : IEscrowAccountCollection
	{
		private readonly List<IEscrowAccount> m_Items = new List<IEscrowAccount>();

		public int Count { get { return m_Items.Count; } }

		/// <summary>The accounts meeting all "and" criteria and any "or" criterion.</summary>
		public Result Load(DBOperativeCollection and, DBOperativeCollection or)
		{
			var args = new List<object>();
			string where = and == null ? "" : and.ToSql(Concatinator.And, args);
			string any = or == null ? "" : or.ToSql(Concatinator.Or, args);
			if (any.Length > 0) where = (where.Length > 0 ? where + " AND " : "") + "(" + any + ")";
			DataTable t = DataProvider.Instance.Query("SELECT * FROM EscrowAccount" + (where.Length > 0 ? " WHERE " + where : "") + " ORDER BY AccountNumber", args.ToArray());
			m_Items.Clear();
			foreach (DataRow row in t.Rows)
			{
				var account = new EscrowAccount();
				account.Fill(row);
				m_Items.Add(account);
			}
			return m_Items.Count > 0 ? Result.Success : Result.NoDataFound;
		}

		public void Clear() { m_Items.Clear(); }

		public Result Add(IEscrowAccount account)
		{
			m_Items.Add(account);
			return Result.Success;
		}

		public IEnumerator GetEnumerator() { return m_Items.GetEnumerator(); }
	}
}
