/*
 * Models fees charged on an application, along with the small value types they carry. A Fee is
 * read with the Select query, which joins the fee's type and adds the balance, deposit balance and
 * amount paid computed by Ledger's SQL fragments. Fill then loads the fee's Application and
 * FeeType through their own LoadByKey queries. FeeTypeVersion passes on the limits of the FeeType
 * it wraps. ModifyFee compares the fee with an earlier snapshot, posts ledger entries for what
 * changed and rewrites the Fee row inside one Ledger.Db.InTransactionDo call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CDR.CodeEnforcement;

namespace Welririx.CDR
{
	/// <summary>A budget (GL) number.</summary>
	[Serializable]
	public class BudgetNumber
	{
		public BudgetNumber() { Code = ""; }
		public string Code { get; set; }
		public int BudgetNumberKey { get; set; }
		public override string ToString() { return Code; }
	}

	/// <summary>A fee group of the fee-type library (table FeeGroup).</summary>
	[Serializable]
	public class FeeGroup
	{
		public FeeGroup() { Code = ""; Description = ""; }
		public string Code { get; set; }
		public string Description { get; set; }
		public override string ToString() { return Code; }
	}

	/// <summary>The fee type a fee was charged from, with its minimum and maximum.</summary>
	[Serializable]
	public class FeeTypeVersion
	{
		public FeeTypeVersion() { FeeType = new FeeType(); }
		public IFeeType FeeType { get; set; }
		/// <summary>
		/// Each limit casts FeeType to the concrete FeeType class, so an IFeeType of another class
		/// throws InvalidCastException here.
		/// </summary>
		public bool UseMinimumFeeAmount { get { return ((FeeType)FeeType).UseMinimumFeeAmount; } }
		public decimal MinimumFeeAmount { get { return ((FeeType)FeeType).MinimumFeeAmount; } }
		public bool UseMaximumFeeAmount { get { return ((FeeType)FeeType).UseMaximumFeeAmount; } }
		public decimal MaximumFeeAmount { get { return ((FeeType)FeeType).MaximumFeeAmount; } }
	}

	/// <summary>A fee charged on an application. TotalAmount is what it charges, or what the screen
	/// in hand works with (the balance to pay, the amount to refund).</summary>
	[Serializable]
	public class Fee : BusinessComponent, IFee
	{
		public static string ClassName = "Welririx.CDR.Fee";

		/// <summary>
		/// The query ends after the join with a trailing space, so callers append only a WHERE
		/// clause. Balance, DepositBalance and Paid are computed for each row by the Ledger SQL and
		/// are not stored on Fee.
		/// </summary>
		internal const string Select = "SELECT f.ApplicationFeeKey, f.ApplicationKey, f.FeeTypeKey, f.Value, f.Quantity, f.TotalAmount, f.IsWaived, f.IsHiddenInApplication, "
			+ "f.IsBillLiened, f.Comments, t.FeeCode, t.FeeDescription, t.FeeGroupCode, t.IsAtCost, t.IsDeposit, t.BudgetNumber, "
			+ Ledger.FeeBalanceSql + " AS Balance, " + Ledger.DepositBalanceSql + " AS DepositBalance, " + Ledger.FeePaidSql + " AS Paid "
			+ "FROM Fee f JOIN FeeType t ON t.FeeTypeKey = f.FeeTypeKey ";

		private FeeStatus m_FeeStatus;

		public Fee() { Clear(); }

		public override object PrimaryKey { get { return ApplicationFeeKey; } set { ApplicationFeeKey = Convert.ToInt32(value); } }

		public int ApplicationFeeKey { get; set; }
		public IApplication Application { get; private set; }
		public int AccountKey { get { return Application.Account; } }
		public decimal TotalAmount { get; set; }
		public decimal TotalCharged { get; private set; }
		public decimal Balance { get; private set; }
		public decimal TotalPaidAmount { get; private set; }
		public decimal TotalPaidAtCost { get; private set; }
		public decimal TotalUnpaidPenaltyAmount { get { return 0m; } }
		public decimal TotalDepositAmount { get; set; }
		public decimal RefundDepositAmount { get; set; }
		public FeeStatus FeeStatus { get { return m_FeeStatus; } set { m_FeeStatus = value; } }
		public int FeeType { get; set; }
		public FeeTypeVersion FeeTypeVersion { get; private set; }
		public string FeeGroup { get; set; }
		public string FeeDescription { get; set; }
		public string FeeCode { get; set; }
		public decimal Value { get; set; }
		public double Quantity { get; set; }
		public BudgetNumber BudgetNumber { get; private set; }
		public BudgetNumber SourceBudgetNumber { get; private set; }
		public CDRProductFamily CDRProductFamily { get; set; }
		public bool IsWaived { get; set; }
		public bool IsHiddenInApplication { get; set; }
		public bool IsWaivable { get { return ((FeeType)FeeTypeVersion.FeeType).IsWaivable; } }
		public bool IsRefundable { get { return ((FeeType)FeeTypeVersion.FeeType).IsRefundable; } }
		public bool IsAtCost { get { return ((FeeType)FeeTypeVersion.FeeType).IsAtCost; } }
		public bool IsDeposit { get { return ((FeeType)FeeTypeVersion.FeeType).IsDeposit; } }
		public bool IsBillLiened { get; set; }
		public string Comments { get; set; }
		public int AdjLineItemSetupKey { get; set; }
		public int LineItemKey { get { return 0; } }
		/// <summary>The billing bill of the fee; fees are not billed without the billing product.</summary>
		public IBill BillingBill { get { return null; } }

		public void Clear()
		{
			ApplicationFeeKey = 0;
			Application = new Application();
			// Clear resets every field, including a new, empty Application, so AccountKey reads 0
			// until Fill or CopyFrom sets an account.
			TotalAmount = TotalCharged = Balance = TotalPaidAmount = TotalPaidAtCost = TotalDepositAmount = RefundDepositAmount = 0m;
			m_FeeStatus = FeeStatus.Open;
			FeeType = 0;
			FeeTypeVersion = new FeeTypeVersion();
			FeeGroup = FeeDescription = FeeCode = Comments = "";
			Value = 0m;
			Quantity = 0d;
			BudgetNumber = new BudgetNumber();
			SourceBudgetNumber = new BudgetNumber();
			CDRProductFamily = CDRProductFamily.CodeEnforcement;
			IsWaived = IsHiddenInApplication = IsBillLiened = false;
			AdjLineItemSetupKey = 1;
		}

		public Result LoadByKey()
		{
			// Keys 0 and 1 count as no record and run no query.
			if (ApplicationFeeKey <= 1) return Result.NoDataFound;
			DataTable t = Ledger.Db.Query(Select + "WHERE f.ApplicationFeeKey = @p0", ApplicationFeeKey);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			Fill(t.Rows[0]);
			return Result.Success;
		}

		internal void Fill(DataRow row)
		{
			var db = Ledger.Db;
			ApplicationFeeKey = db.GetInt(row["ApplicationFeeKey"]);
			var app = new Application { ApplicationKey = db.GetInt(row["ApplicationKey"]) };
			// The application and the fee type each take a further query per fee. When one of
			// those rows is not found, its LoadByKey returns early and the object keeps its
			// default values.
			app.LoadByKey();
			Application = app;
			FeeType = db.GetInt(row["FeeTypeKey"]);
			var type = new FeeType { FeeTypeKey = FeeType };
			type.LoadByKey();
			// FeeTypeVersion must be set before the IsAtCost and IsDeposit reads below, because
			// both go through it.
			FeeTypeVersion = new FeeTypeVersion { FeeType = type };
			FeeCode = Ledger.Text(row["FeeCode"]);
			FeeDescription = Ledger.Text(row["FeeDescription"]);
			FeeGroup = Ledger.Text(row["FeeGroupCode"]);
			Value = db.GetDecimal(row["Value"]);
			Quantity = Convert.ToDouble(row["Quantity"]);
			// Both start from the stored total; TotalAmount may later be overwritten by a screen,
			// while TotalCharged keeps the stored value.
			TotalAmount = TotalCharged = db.GetDecimal(row["TotalAmount"]);
			Balance = db.GetDecimal(row["Balance"]);
			decimal paid = db.GetDecimal(row["Paid"]);
			TotalPaidAtCost = IsAtCost ? paid : 0m;
			TotalDepositAmount = db.GetDecimal(row["DepositBalance"]);
			// What a deposit fee can give back is at most what is still on its deposit.
			TotalPaidAmount = IsAtCost ? 0m : IsDeposit ? Math.Min(paid, TotalDepositAmount) : paid;
			IsWaived = Ledger.Flag(row["IsWaived"]);
			IsHiddenInApplication = Ledger.Flag(row["IsHiddenInApplication"]);
			IsBillLiened = Ledger.Flag(row["IsBillLiened"]);
			Comments = Ledger.Text(row["Comments"]);
			BudgetNumber = new BudgetNumber { Code = Ledger.Text(row["BudgetNumber"]) };
			// A waived fee is Fail whatever its balance. Any nonzero balance, negative ones
			// included, is Open, and only a balance of exactly zero is Paid.
			m_FeeStatus = IsWaived ? FeeStatus.Fail : (Balance != 0m ? FeeStatus.Open : FeeStatus.Paid);
		}

		/// <summary>Takes the fee type's description, code, group and limits.</summary>
		internal void SetType(FeeType type)
		{
			// Value, Quantity and the totals are left unchanged, so a new type does not reprice
			// the fee.
			FeeType = type.FeeTypeKey;
			FeeTypeVersion = new FeeTypeVersion { FeeType = type };
			FeeDescription = type.FeeDescription;
			FeeCode = type.FeeCode;
			FeeGroup = type.FeeGroup.Code;
			BudgetNumber = new BudgetNumber { Code = type.BudgetNumber };
		}

		public void CopyFrom(IFee source) { CopyFrom(source, true); }

		/// <summary>Copies the source's values, its key too when withKey.</summary>
		public void CopyFrom(IFee source, bool withKey)
		{
			// source must be a Fee; any other IFee implementation throws InvalidCastException.
			var f = (Fee)source;
			if (withKey) ApplicationFeeKey = f.ApplicationFeeKey;
			// The Application copy carries only key and account; its BillTypeKey stays 0, and its
			// deposit accounts are queried again when first read.
			Application = new Application { ApplicationKey = f.Application.ApplicationKey, Account = f.Application.Account };
			TotalAmount = f.TotalAmount;
			TotalCharged = f.TotalCharged;
			Balance = f.Balance;
			TotalPaidAmount = f.TotalPaidAmount;
			TotalPaidAtCost = f.TotalPaidAtCost;
			TotalDepositAmount = f.TotalDepositAmount;
			RefundDepositAmount = f.RefundDepositAmount;
			m_FeeStatus = f.FeeStatus;
			FeeType = f.FeeType;
			// The wrapper is new but shares the source's FeeType object, whereas the budget
			// numbers below are fresh copies.
			FeeTypeVersion = new FeeTypeVersion { FeeType = f.FeeTypeVersion.FeeType };
			FeeGroup = f.FeeGroup;
			FeeDescription = f.FeeDescription;
			FeeCode = f.FeeCode;
			Value = f.Value;
			Quantity = f.Quantity;
			BudgetNumber = new BudgetNumber { Code = f.BudgetNumber.Code, BudgetNumberKey = f.BudgetNumber.BudgetNumberKey };
			SourceBudgetNumber = new BudgetNumber { Code = f.SourceBudgetNumber.Code, BudgetNumberKey = f.SourceBudgetNumber.BudgetNumberKey };
			CDRProductFamily = f.CDRProductFamily;
			IsWaived = f.IsWaived;
			IsHiddenInApplication = f.IsHiddenInApplication;
			IsBillLiened = f.IsBillLiened;
			Comments = f.Comments;
			AdjLineItemSetupKey = f.AdjLineItemSetupKey;
		}

		/// <summary>
		/// Saves the edited fee against the snapshot taken when it was loaded: the change of its
		/// total is an adjustment with the reason; waiving settles what is owed, unwaiving takes
		/// the waiver back.
		/// </summary>
		public Result ModifyFee(IFee oldFee, string reason)
		{
			// A fee with key 1 or less has no saved row, so there is nothing to modify.
			if (ApplicationFeeKey <= 1) return Result.NoDataFound;
			return Ledger.Db.InTransactionDo("ModifyFee", () =>
			{
				int app = Application.ApplicationKey;
				var tran = new FeeTransaction { AdjustmentReason = reason ?? "" };
				// The adjustment is posted before the balance is read. Example: an old total of
				// 100 and a new total of 120 post an Adjustment of +20.
				decimal diff = TotalAmount - oldFee.TotalAmount;
				if (diff != 0m)
					Ledger.Post(app, ApplicationFeeKey, 0, Ledger.FeeLedger, "Adjustment", diff, tran, "", CurrentUser);
				decimal balance = Ledger.FeeBalance(ApplicationFeeKey);
				// The negated balance is posted only on the change from unwaived to waived, and
				// only while something is owed; a balance of 70 posts -70. At zero or below
				// nothing is posted, but IsWaived is still saved.
				if (IsWaived && !oldFee.IsWaived && balance > 0m)
					Ledger.Post(app, ApplicationFeeKey, 0, Ledger.FeeLedger, "Waive", -balance, tran, "", CurrentUser);
				else if (!IsWaived && oldFee.IsWaived)
				{
					// Unwaiving reverses the net of all earlier Waive and Unwaive entries. After a
					// -70 waiver it posts +70; after several cycles it reverses the net amount,
					// not just the last waiver.
					decimal waived = Ledger.Sum("Ledger = 'Fee' AND ApplicationFeeKey = @p0 AND TransactionType IN ('Waive','Unwaive')", ApplicationFeeKey);
					if (waived != 0m)
						Ledger.Post(app, ApplicationFeeKey, 0, Ledger.FeeLedger, "Unwaive", -waived, tran, "", CurrentUser);
				}
				// IsHiddenInApplication is stored only for a waived fee, so unwaiving clears it in
				// the row even though the object keeps its flag.
				Ledger.Db.Execute("UPDATE Fee SET Value = @p0, Quantity = @p1, TotalAmount = @p2, IsBillLiened = @p3, Comments = @p4, IsWaived = @p5, "
					+ "IsHiddenInApplication = @p6 WHERE ApplicationFeeKey = @p7",
					Value, Quantity, TotalAmount, IsBillLiened, Comments ?? "", IsWaived, IsWaived && IsHiddenInApplication, ApplicationFeeKey);
				return Result.Success;
			});
		}
	}

	/// <summary>Fees, in the order they were added.</summary>
	[Serializable]
	public class FeeCollection : IFeeCollection
	{
		private readonly List<IFee> m_Fees = new List<IFee>();
		public int Count { get { return m_Fees.Count; } }
		/// <summary>
		/// Add keeps duplicates and makes no check by key.
		/// </summary>
		public void Add(IFee fee) { m_Fees.Add(fee); }
		public IEnumerator GetEnumerator() { return m_Fees.GetEnumerator(); }
	}
}
