/*
 * Holds the code-enforcement records that load themselves through Ledger.Db: case types, case
 * contacts, supervisor approvals and the fee-type library. CaseContact and FeeType each read one
 * row by key in LoadByKey, and CaseContact then loads its Contact by the key found on that row.
 * FeeType also serves as a search filter: the description, code, group and case type set on it
 * narrow GetFeeTypes, whose table the popup applets bind to grids. FeeTypeCollection keeps a list
 * of fee types and drops repeats by key only when AddUnique is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

namespace Welririx.CDR.CodeEnforcement
{
	[Serializable]
	public class CaseTypeInfo : ICaseType
	{
		public CaseTypeInfo() { CaseType = ""; }
		public int CaseTypeKey { get; set; }
		public string CaseType { get; set; }
	}

	[Serializable]
	public class CaseInfoStatus
	{
		public CaseInfoStatus() { Code = ""; }
		public string Code { get; set; }
	}

	/// <summary>A contact of a case, with its role; the responsible account holder pays and is refunded.</summary>
	[Serializable]
	public class CaseContact : BusinessComponent, ICaseContact
	{
		public static string ClassName = "Welririx.CDR.CodeEnforcement.CaseContact";

		public CaseContact() { Contact = new Contact(); ContactType = ""; }

		/// <summary>
		/// Setting PrimaryKey goes through Convert.ToInt32, so a value that cannot convert throws
		/// instead of being stored.
		/// </summary>
		public override object PrimaryKey { get { return CaseContactKey; } set { CaseContactKey = Convert.ToInt32(value); } }

		public int CaseContactKey { get; set; }
		public int CaseKey { get; private set; }
		public Contact Contact { get; private set; }
		public string ContactType { get; private set; }
		public bool IsPrimaryApplicant { get; private set; }
		public bool IsRespAccountHolder { get; private set; }
		public string Name { get { return Contact.Name; } }

		public Result LoadByKey()
		{
			// Keys 0 and 1 count as no record, so no query is run for them.
			if (CaseContactKey <= 1) return Result.NoDataFound;
			DataTable t = Ledger.Db.Query("SELECT * FROM CaseContact WHERE CaseContactKey = @p0", CaseContactKey);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			Fill(t.Rows[0]);
			return Result.Success;
		}

		internal void Fill(DataRow r)
		{
			CaseContactKey = Ledger.Db.GetInt(r["CaseContactKey"]);
			CaseKey = Ledger.Db.GetInt(r["CaseKey"]);
			ContactType = Ledger.Text(r["ContactType"]);
			IsPrimaryApplicant = Ledger.Flag(r["IsPrimaryApplicant"]);
			IsRespAccountHolder = Ledger.Flag(r["IsRespAccountHolder"]);
			// The contact is rebuilt from the row's ContactKey and loaded by its own query,
			// replacing whatever Contact held; Name reads through this object.
			Contact = new Contact { ContactKey = Ledger.Db.GetInt(r["ContactKey"]) };
			Contact.LoadByKey();
		}
	}

	/// <summary>A supervisor's approval of an operation on a case.</summary>
	[Serializable]
	public class SupervisorApproval : BusinessComponent, ISupervisorApproval
	{
		public static string ClassName = "Welririx.CDR.CodeEnforcement.SupervisorApproval";

		public SupervisorApproval() { Supervisor = new AccessUser(); Comments = ""; }

		/// <summary>
		/// PrimaryKey is always 0 and the setter discards its value, so an approval has no key of
		/// its own.
		/// </summary>
		public override object PrimaryKey { get { return 0; } set { } }

		public ICase Case { get; set; }
		public IAccessUser Supervisor { get; private set; }
		public string Comments { get; set; }

		/// <summary>The approving supervisor's name, or "" when none approved.</summary>
		internal string ApprovedBy { get { return Supervisor.UserName == null ? "" : Supervisor.UserName.Trim(); } }
	}

	/// <summary>A type of the fee library: value, quantity, minimum/maximum and how its fees behave.</summary>
	[Serializable]
	public class FeeType : BusinessComponent, IFeeType
	{
		public FeeType()
		{
			FeeDescription = FeeCode = BudgetNumber = "";
			CaseType = new CaseTypeInfo();
			FeeGroup = new FeeGroup();
			// Quantity starts at 1, so a fee type that has not been loaded counts one unit.
			Quantity = 1;
		}

		public override object PrimaryKey { get { return FeeTypeKey; } set { FeeTypeKey = Convert.ToInt32(value); } }

		public int FeeTypeKey { get; set; }
		public string FeeDescription { get; set; }
		public string FeeCode { get; set; }
		public ApplicationFeeType FeeClass { get; private set; }
		public ICaseType CaseType { get; set; }
		public FeeGroup FeeGroup { get; private set; }
		public decimal Value { get; private set; }
		public double Quantity { get; private set; }
		public bool UseMinimumFeeAmount { get; private set; }
		public decimal MinimumFeeAmount { get; private set; }
		public bool UseMaximumFeeAmount { get; private set; }
		public decimal MaximumFeeAmount { get; private set; }
		public bool IsWaivable { get; private set; }
		public bool IsRefundable { get; private set; }
		public bool IsAtCost { get; private set; }
		public bool IsDeposit { get; private set; }
		public string BudgetNumber { get; private set; }

		public Result LoadByKey()
		{
			// As in CaseContact, keys of 1 or less return NoDataFound without a query.
			if (FeeTypeKey <= 1) return Result.NoDataFound;
			DataTable t = Ledger.Db.Query("SELECT * FROM FeeType WHERE FeeTypeKey = @p0", FeeTypeKey);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			DataRow r = t.Rows[0];
			var db = Ledger.Db;
			FeeCode = Ledger.Text(r["FeeCode"]);
			FeeDescription = Ledger.Text(r["FeeDescription"]);
			FeeGroup = new FeeGroup { Code = Ledger.Text(r["FeeGroupCode"]) };
			CaseType = new CaseTypeInfo { CaseTypeKey = db.GetInt(r["CaseTypeKey"]) };
			Value = db.GetDecimal(r["Value"]);
			Quantity = Convert.ToDouble(r["Quantity"]);
			UseMinimumFeeAmount = Ledger.Flag(r["UseMinimumFeeAmount"]);
			MinimumFeeAmount = db.GetDecimal(r["MinimumFeeAmount"]);
			UseMaximumFeeAmount = Ledger.Flag(r["UseMaximumFeeAmount"]);
			MaximumFeeAmount = db.GetDecimal(r["MaximumFeeAmount"]);
			IsWaivable = Ledger.Flag(r["IsWaivable"]);
			IsRefundable = Ledger.Flag(r["IsRefundable"]);
			IsAtCost = Ledger.Flag(r["IsAtCost"]);
			IsDeposit = Ledger.Flag(r["IsDeposit"]);
			// FeeClass is stored as the text of an ApplicationFeeType member name. Text that names
			// no member makes Enum.Parse throw, and the fields set above stay filled.
			FeeClass = (ApplicationFeeType)Enum.Parse(typeof(ApplicationFeeType), Ledger.Text(r["FeeClass"]));
			BudgetNumber = Ledger.Text(r["BudgetNumber"]);
			return Result.Success;
		}

		/// <summary>value × quantity rounded to cents, then held within the minimum and maximum.</summary>
		public decimal Total(decimal value, double quantity)
		{
			// The product is rounded only when it falls inside the limits; a minimum or maximum
			// that applies is returned as stored. Example: value 12.50 × quantity 3 = 37.50; with
			// UseMinimumFeeAmount and a minimum of 50 the result is 50, otherwise 37.50. The
			// minimum is checked first, so when both limits apply and the minimum is above the
			// maximum, a low total gets the minimum. Math.Round on a decimal rounds halves to
			// even, so 2.345 becomes 2.34.
			decimal total = value * (decimal)quantity;
			if (UseMinimumFeeAmount && total < MinimumFeeAmount) return MinimumFeeAmount;
			if (UseMaximumFeeAmount && total > MaximumFeeAmount) return MaximumFeeAmount;
			return Math.Round(total, 2);
		}

		/// <summary>
		/// The fee types matching what is set: description (a part of it), code, group and case type.
		/// APCASEFEETYPEKEY is the key; the other columns are named as the fee-type grids bind them.
		/// </summary>
		public Result GetFeeTypes(out DataSetPager ds)
		{
			// An empty filter string, or a case-type key of 1 or less, turns its condition off.
			// The description may match anywhere in FeeDescription, so a % or _ typed into it acts
			// as a LIKE wildcard. Code and group must match whole, ignoring case. The inner join
			// leaves out fee types that have no CaseType row. Example: the description "park" with
			// nothing else set returns every type whose description contains "park", ordered by
			// group and then by description.
			DataTable t = Ledger.Db.Query("SELECT t.FeeTypeKey AS APCASEFEETYPEKEY, t.FeeTypeKey AS \"FeeType.FeeTypeKey\", t.FeeGroupCode AS \"FeeType.FeeLibraryType.FeeGroup\", "
				+ "t.FeeDescription AS \"FeeType.FeeLibraryType.FeeDescription\", t.FeeCode AS \"FeeType.FeeLibraryType.FeeCode\", ct.CaseType AS \"FeeType.CaseType.CaseType\", "
				+ "t.Value AS \"FeeType.Value\" FROM FeeType t JOIN CaseType ct ON ct.CaseTypeKey = t.CaseTypeKey "
				+ "WHERE (@p0 = '' OR t.FeeDescription LIKE '%' || @p0 || '%') AND (@p1 = '' OR t.FeeCode = @p1 COLLATE NOCASE) "
				+ "AND (@p2 = '' OR t.FeeGroupCode = @p2 COLLATE NOCASE) AND (@p3 <= 1 OR t.CaseTypeKey = @p3) ORDER BY t.FeeGroupCode, t.FeeDescription",
				(FeeDescription ?? "").Trim(), (FeeCode ?? "").Trim(), (FeeGroup.Code ?? "").Trim(), CaseType.CaseTypeKey);
			ds = new DataSetPager(t);
			// ds is a pager over the table even when the table is empty; only the Result tells
			// NoDataFound apart.
			return t.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}

	/// <summary>Fee types, each once at most through AddUnique.</summary>
	[Serializable]
	public class FeeTypeCollection : IFeeTypeCollection
	{
		private readonly List<IFeeType> m_Types = new List<IFeeType>();

		public int Count { get { return m_Types.Count; } }
		public void Add(IFeeType feeType) { m_Types.Add(feeType); }

		public void AddUnique(IFeeType feeType)
		{
			// Uniqueness is by FeeTypeKey alone, so two different objects with the same key count
			// as one. Add does not make this check.
			if (!m_Types.Any(t => t.FeeTypeKey == feeType.FeeTypeKey)) m_Types.Add(feeType);
		}

		/// <summary>
		/// List.Remove matches by Equals, not by FeeTypeKey.
		/// </summary>
		public void Remove(IFeeType feeType) { m_Types.Remove(feeType); }
		public IEnumerator GetEnumerator() { return m_Types.GetEnumerator(); }
	}
}
