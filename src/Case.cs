/*
 * Loads a code-enforcement case with its application, type, status and contacts, and carries out
 * the fee, payment, credit and deposit operations of the case-fee screens by posting rows through
 * Ledger. Most operations run through InTransaction, which refuses a case or application whose key
 * is 1 or less and otherwise hands the body to Ledger.Db.InTransactionDo; ApplyRegularPayments and
 * PaySelectedAtCostFees make the same key check but post directly. Fee ownership is checked
 * against the case's application key before any posting. Sign rules run through all of it: fee
 * charges are positive and settlements negative, while overpayment credit sits on the credit
 * ledger as a negative balance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.CDR.CodeEnforcement
{
	/// <summary>
	/// A code-enforcement case: its application, type, status and contacts, and every fee
	/// operation of the case-fee screens, each written to the ledger inside one transaction.
	/// </summary>
	[Serializable]
	public class Case : BusinessComponent, ICase
	{
		public static string ClassName = "Welririx.CDR.CodeEnforcement.Case";

		/// <summary>
		/// Every member is given a non-null empty value, so AppKey, CaseType.CaseTypeKey and
		/// Contacts can be read before Load has filled them.
		/// </summary>
		public Case()
		{
			CaseNumber = "";
			Description = "";
			Application = new Application();
			CaseType = new CaseTypeInfo();
			CaseInfoStatus = new CaseInfoStatus();
			Contacts = new List<CaseContact>();
		}

		/// <summary>
		/// Setting the key goes through Convert.ToInt32, so it accepts any convertible object, such
		/// as a boxed long or a numeric string.
		/// </summary>
		public override object PrimaryKey { get { return CaseKey; } set { CaseKey = Convert.ToInt32(value); } }

		public int CaseKey { get; set; }
		public string CaseNumber { get; set; }
		public string Description { get; private set; }
		public IApplication Application { get; private set; }
		public ICaseType CaseType { get; private set; }
		public CaseInfoStatus CaseInfoStatus { get; private set; }
		public DateTime LastActivityDateTime { get; set; }
		public CommonApplicationType CommonApplicationType { get { return CommonApplicationType.Case; } }
		/// <summary>The case's contacts, for the contact grids.</summary>
		public List<CaseContact> Contacts { get; private set; }

		/// <summary>
		/// Follows whichever Application object is current; Load replaces the default one, so the
		/// fee methods use the loaded application's key.
		/// </summary>
		private int AppKey { get { return Application.ApplicationKey; } }

		public Result LoadByKey()
		{
			// Keys of 1 or less count as no case and are answered NoDataFound without querying.
			return CaseKey <= 1 ? Result.NoDataFound : Load("c.CaseKey = @p0", CaseKey);
		}

		/// <summary>Loads the case by its number.</summary>
		public Result LoadByID()
		{
			// The number is trimmed and compared without case, so " ce-12 " finds CE-12; an empty
			// number is NoDataFound.
			return string.IsNullOrEmpty(CaseNumber) ? Result.NoDataFound : Load("c.CaseNumber = @p0 COLLATE NOCASE", CaseNumber.Trim());
		}

		private Result Load(string where, object id)
		{
			DataTable t = Ledger.Db.Query("SELECT c.*, ct.CaseType FROM \"Case\" c JOIN CaseType ct ON ct.CaseTypeKey = c.CaseTypeKey WHERE " + where, id);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			DataRow r = t.Rows[0];
			CaseKey = Ledger.Db.GetInt(r["CaseKey"]);
			CaseNumber = Ledger.Text(r["CaseNumber"]);
			Description = Ledger.Text(r["Description"]);
			CaseType = new CaseTypeInfo { CaseTypeKey = Ledger.Db.GetInt(r["CaseTypeKey"]), CaseType = Ledger.Text(r["CaseType"]) };
			CaseInfoStatus = new CaseInfoStatus { Code = Ledger.Text(r["StatusCode"]) };
			LastActivityDateTime = Ledger.Date(r["LastActivityDateTime"]);
			// The application is loaded by its own key with the case's current user; its result is
			// not checked.
			var app = new Application { ApplicationKey = Ledger.Db.GetInt(r["ApplicationKey"]), CurrentUser = CurrentUser };
			app.LoadByKey();
			Application = app;
			Contacts = new List<CaseContact>();
			// Contacts are rebuilt in CaseContactKey order, so FirstOrDefault over them, as in
			// SelectAndGetResponsibleAccountHolder, picks the lowest-keyed responsible account
			// holder.
			foreach (DataRow cr in Ledger.Db.Query("SELECT * FROM CaseContact WHERE CaseKey = @p0 ORDER BY CaseContactKey", CaseKey).Rows)
			{
				var cc = new CaseContact { CurrentUser = CurrentUser };
				cc.Fill(cr);
				Contacts.Add(cc);
			}
			return Result.Success;
		}

		/// <summary>Every case with its number, type and status, as the case grids bind them.</summary>
		public static DataTable GetCaseList()
		{
			// Column aliases are dotted property paths such as Case.CaseType.CaseType, so grid
			// binding can map each column onto the Case component's nested properties.
			return Ledger.Db.Query("SELECT c.CaseKey AS \"Case.CaseKey\", c.CaseNumber AS \"Case.CaseNumber\", ct.CaseType AS \"Case.CaseType.CaseType\", "
				+ "c.StatusCode AS \"Case.CaseInfoStatus.Code\", c.Description AS \"Case.Description\" FROM \"Case\" c JOIN CaseType ct ON ct.CaseTypeKey = c.CaseTypeKey ORDER BY c.CaseNumber");
		}

		public Result Update()
		{
			// Only LastActivityDateTime is written back; every other property changed in memory
			// stays as it was in the table.
			Ledger.Db.Execute("UPDATE \"Case\" SET LastActivityDateTime = @p0 WHERE CaseKey = @p1", LastActivityDateTime, CaseKey);
			return Result.Success;
		}

		/// <summary>The case has no workflow states among these screens; there is no next state.</summary>
		public Result ProcessNextState() { return Result.Success; }

		/// <summary>
		/// Any operation on an unloaded case, where CaseKey or AppKey is still 1 or less, ends as
		/// NoDataFound before the body runs; the name labels the transaction.
		/// </summary>
		private Result InTransaction(string name, Func<Result> body)
		{
			return CaseKey <= 1 || AppKey <= 1 ? Result.NoDataFound : Ledger.Db.InTransactionDo(name, body);
		}

		/// <summary>
		/// A fee belongs to the case when it belongs to the case's application, so every fee check
		/// is by AppKey.
		/// </summary>
		private bool OwnsFee(int feeKey)
		{
			return Ledger.OwnsFee(AppKey, feeKey);
		}

		/// <summary>
		/// Only a SupervisorApproval yields a name; null or any other implementation gives an empty
		/// approver, which StorePayment treats as no approval.
		/// </summary>
		private static string Approver(ISupervisorApproval approval)
		{
			var sa = approval as SupervisorApproval;
			return sa == null ? "" : sa.ApprovedBy;
		}

		#region Fees

		/// <summary>Fills the fee from its fee type (FeeType holds the key): value, quantity, total within minimum and maximum.</summary>
		public Result GetFeeTypeInfo(ref IFee fee)
		{
			// fee.FeeType is read as the fee type's key. A failure or NoDataFound from loading it
			// is returned unchanged and leaves the fee untouched.
			var type = new FeeType { FeeTypeKey = fee.FeeType };
			Result r = type.LoadByKey();
			if (!r.IsSuccess || r.IsNoDataFound) return r;
			((Fee)fee).SetType(type);
			fee.Value = type.Value;
			fee.Quantity = type.Quantity;
			fee.TotalAmount = type.Total(type.Value, type.Quantity);
			return Result.Success;
		}

		/// <summary>
		/// Adds the fee and its charge (and its waiver when it is added waived). The type is the
		/// fee's FeeType key, else the one with the fee's description and that code in the case type.
		/// </summary>
		public Result AddFee(IFee fee, string feeCode)
		{
			return InTransaction("AddFee", () =>
			{
				// A blank or null group skips the group checks; a non-empty one must exist in
				// FeeGroup (compared without case) and must match the resolved type's group.
				string group = (fee.FeeGroup ?? "").Trim();
				if (group.Length > 0 && Ledger.Db.GetInt(Ledger.Db.Scalar("SELECT COUNT(*) FROM FeeGroup WHERE Code = @p0 COLLATE NOCASE", group)) == 0)
					return Ledger.Fail(2287992, "Invalid value for Fee Group");
				// With a key above 1 the type is looked up by key; otherwise by trimmed
				// description and code. Either way it must belong to this case's type, so a type
				// from another case type resolves to null.
				object typeKey = fee.FeeType > 1
					? Ledger.Db.Scalar("SELECT FeeTypeKey FROM FeeType WHERE FeeTypeKey = @p0 AND CaseTypeKey = @p1", fee.FeeType, CaseType.CaseTypeKey)
					: Ledger.Db.Scalar("SELECT FeeTypeKey FROM FeeType WHERE FeeDescription = @p0 COLLATE NOCASE AND FeeCode = @p1 COLLATE NOCASE AND CaseTypeKey = @p2",
						(fee.FeeDescription ?? "").Trim(), (feeCode ?? "").Trim(), CaseType.CaseTypeKey);
				if (typeKey == null) return Ledger.Fail(2287993, "Invalid fee type");
				var type = new FeeType { FeeTypeKey = Ledger.Db.GetInt(typeKey) };
				type.LoadByKey();
				if (group.Length > 0 && !string.Equals(type.FeeGroup.Code, group, StringComparison.OrdinalIgnoreCase))
					return Ledger.Fail(2287991, "Fee Group and Fee Type are not defined for each other");
				// A fee can be added waived through either the flag or FWV status; being hidden in
				// the application is stored only for waived fees.
				bool waived = fee.IsWaived || fee.FeeStatus == FeeStatus.FWV;
				int key = Ledger.Db.Insert("INSERT INTO Fee (ApplicationKey, FeeTypeKey, Value, Quantity, TotalAmount, IsWaived, IsHiddenInApplication, IsBillLiened, Comments, CreatedDateTime) "
					+ "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)", AppKey, type.FeeTypeKey, fee.Value, fee.Quantity, fee.TotalAmount, waived,
					waived && fee.IsHiddenInApplication, fee.IsBillLiened, fee.Comments ?? "", ServerApplication.GetDateNow());
				var tran = new FeeTransaction { BudgetNumber = type.BudgetNumber };
				// The charge is posted for the full TotalAmount. For a waived fee an equal
				// negative Waive follows, so a waived fee of 75 nets to 0 on the fee ledger.
				Ledger.Post(AppKey, key, 0, Ledger.FeeLedger, "Charge", fee.TotalAmount, tran, "", CurrentUser);
				if (waived && fee.TotalAmount > 0m)
					Ledger.Post(AppKey, key, 0, Ledger.FeeLedger, "Waive", -fee.TotalAmount, tran, "", CurrentUser);
				// The new key is written back into the caller's fee only once both postings are
				// made.
				fee.ApplicationFeeKey = key;
				return Result.Success;
			});
		}

		/// <summary>Waives each fee: what it still owes is settled by a waiver carrying the comment.</summary>
		public Result WaiveFees(ArrayList feeKeys, string comment, bool hideInApplication)
		{
			return InTransaction("WaiveFees", () =>
			{
				var tran = new FeeTransaction { Comments = comment ?? "" };
				// A foreign fee stops the loop with a failure after earlier fees have been posted
				// within the same transaction body.
				foreach (object k in feeKeys)
				{
					int feeKey = Convert.ToInt32(k);
					if (!OwnsFee(feeKey)) return Ledger.Fail(2287994, "The fee is not on this case.");
					decimal balance = Ledger.FeeBalance(feeKey);
					// Only a positive balance is waived, as a posting of minus that balance, e.g.
					// balance 40 posts -40. A fee already at zero or in credit gets no posting but
					// is still marked waived.
					if (balance > 0m) Ledger.Post(AppKey, feeKey, 0, Ledger.FeeLedger, "Waive", -balance, tran, "", CurrentUser);
					Ledger.Db.Execute("UPDATE Fee SET IsWaived = 1, IsHiddenInApplication = @p0 WHERE ApplicationFeeKey = @p1", hideInApplication, feeKey);
				}
				return Result.Success;
			});
		}

		/// <summary>Charges each fee again from its fee type's value and its own quantity, within its minimum and maximum.</summary>
		public Result RecalculateFees(ArrayList feeKeys)
		{
			return InTransaction("RecalculateFees", () =>
			{
				foreach (object k in feeKeys)
				{
					var fee = new Fee { ApplicationFeeKey = Convert.ToInt32(k) };
					if (!OwnsFee(fee.ApplicationFeeKey) || !fee.LoadByKey().IsSuccess) return Ledger.Fail(2287994, "The fee is not on this case.");
					var type = (FeeType)fee.FeeTypeVersion.FeeType;
					// The new total uses the type's current value with the fee's own quantity, and
					// only the difference from what was charged is posted. Charged 100, new total
					// 120 posts +20; new total 80 posts -20; no change posts nothing.
					decimal total = type.Total(type.Value, fee.Quantity);
					if (total != fee.TotalCharged)
						Ledger.Post(AppKey, fee.ApplicationFeeKey, 0, Ledger.FeeLedger, "Recalculation", total - fee.TotalCharged, new FeeTransaction { BudgetNumber = type.BudgetNumber }, "", CurrentUser);
					Ledger.Db.Execute("UPDATE Fee SET Value = @p0, TotalAmount = @p1 WHERE ApplicationFeeKey = @p2", type.Value, total, fee.ApplicationFeeKey);
				}
				return Result.Success;
			});
		}

		/// <summary>Refunds the fee's TotalAmount, at most what was paid on it (at cost for at-cost fees,
		/// what is still on the deposit for deposit fees, which it takes off the deposit too).</summary>
		public Result RefundFee(IFee fee, IFeeTransaction tran, ISupervisorApproval approval)
		{
			return InTransaction("RefundFee", () =>
			{
				var stored = new Fee { ApplicationFeeKey = fee.ApplicationFeeKey };
				if (!OwnsFee(fee.ApplicationFeeKey) || !stored.LoadByKey().IsSuccess) return Ledger.Fail(2287994, "The fee is not on this case.");
				// A nonzero at-cost paid total takes precedence over the regular paid amount as
				// the refund ceiling.
				decimal paid = stored.TotalPaidAtCost != 0m ? stored.TotalPaidAtCost : stored.TotalPaidAmount;
				// The refund must be above zero and at most what was paid: paid 50 allows 0.01 to
				// 50; 60 fails.
				if (fee.TotalAmount <= 0m || fee.TotalAmount > paid) return Ledger.Fail(2287995, "Invalid Refund Amount");
				Ledger.Post(AppKey, fee.ApplicationFeeKey, 0, Ledger.FeeLedger, "Refund", fee.TotalAmount, tran, Approver(approval), CurrentUser);
				// A deposit fee also has the amount taken off its deposit ledger, with the same
				// transaction and approver.
				if (stored.IsDeposit)
					Ledger.Post(AppKey, fee.ApplicationFeeKey, 0, Ledger.DepositLedger, "DepositRefund", -fee.TotalAmount, tran, Approver(approval), CurrentUser);
				return Result.Success;
			});
		}

		#endregion

		#region Payments

		/// <summary>Stores the amount confirmed; a payment confirmed in full is paid.</summary>
		public Result ConfirmPayment(IFeePayment payment)
		{
			return InTransaction("ConfirmPayment", () =>
			{
				var stored = new FeePayment { PaymentKey = payment.PaymentKey };
				// The payment must exist, belong to this case's application and still await
				// confirmation, so a payment already paid, voided or reversed cannot be confirmed
				// again.
				if (!stored.LoadByKey().IsSuccess || stored.Application.ApplicationKey != AppKey || stored.Status != FeePayment.Awaiting)
					return Ledger.Fail(2288001, "The payment is not awaiting confirmation on this case.");
				if (payment.AmountConfirmed <= 0m || payment.AmountConfirmed > stored.PaymentAmount)
					return Ledger.Fail(2288002, "Invalid Confirmed Amount");
				// Confirming less than the amount stores it but keeps the payment awaiting:
				// payment 100 confirmed at 40 stays awaiting with 40; confirmed at 100 becomes
				// Paid.
				Ledger.Db.Execute("UPDATE FeePayment SET AmountConfirmed = @p0, Status = @p1 WHERE PaymentKey = @p2", payment.AmountConfirmed,
					payment.AmountConfirmed >= stored.PaymentAmount ? FeePayment.Paid : FeePayment.Awaiting, payment.PaymentKey);
				return Result.Success;
			});
		}

		/// <summary>Voids a payment awaiting confirmation: its fees owe again, its credit is taken back.</summary>
		public Result VoidPayment(IFeePayment payment)
		{
			// Only a payment still awaiting confirmation can be voided; the void postings carry
			// each original row's budget number.
			return InTransaction("VoidPayment", () => Undo(payment.PaymentKey, FeePayment.Awaiting, FeePayment.Voided, "Void", null));
		}

		/// <summary>Reverses a paid payment with the transaction's reason, authorisation and comments.</summary>
		public Result ReversePayment(IFeePayment payment, IFeeTransaction tran)
		{
			// Only a paid payment can be reversed, and every reversing posting shares the caller's
			// transaction object.
			return InTransaction("ReversePayment", () => Undo(payment.PaymentKey, FeePayment.Paid, FeePayment.Reversed, "Reverse", tran));
		}

		private Result Undo(int paymentKey, string fromStatus, string toStatus, string type, IFeeTransaction tran)
		{
			var stored = new FeePayment { PaymentKey = paymentKey };
			if (!stored.LoadByKey().IsSuccess || stored.Application.ApplicationKey != AppKey || stored.Status != fromStatus)
				return Ledger.Fail(2288003, "There is no such payment to " + type.ToLower() + " on this case.");
			// Every posting made under the payment is reversed on the same ledger and fee with the
			// opposite sign, including deposit postings and overpayment credit. Earlier Void and
			// Reverse rows are excluded so they are not reversed again.
			foreach (DataRow row in Ledger.Db.Query("SELECT ApplicationFeeKey, Ledger, Amount, BudgetNumber FROM FeeTransaction WHERE PaymentKey = @p0 "
				+ "AND TransactionType NOT IN ('Void','Reverse')", paymentKey).Rows)
			{
				// Without a caller transaction each reversal gets a fresh one carrying the
				// original row's budget number.
				var undo = tran ?? new FeeTransaction();
				if (tran == null) undo.BudgetNumber = Ledger.Text(row["BudgetNumber"]);
				Ledger.Post(AppKey, Ledger.Db.GetInt(row["ApplicationFeeKey"]), paymentKey, Ledger.Text(row["Ledger"]), type, -Ledger.Db.GetDecimal(row["Amount"]), undo, "", CurrentUser);
			}
			// An escrow payment gives its full amount back to the escrow account's balance.
			if (stored.PaymentMethod == ApplicationPaymentMethod.Escrow)
				Ledger.Db.Execute("UPDATE EscrowAccount SET AccountBalance = AccountBalance + @p0 WHERE AccountNumber = @p1", stored.PaymentAmount, stored.EscrowAccount.AccountNumber);
			Ledger.Db.Execute("UPDATE FeePayment SET Status = @p0 WHERE PaymentKey = @p1", toStatus, paymentKey);
			return Result.Success;
		}

		/// <summary>Billing payments belong to the billing product, which is not licensed here.</summary>
		public Result ReversePaymentBilling(IPayment payment)
		{
			return Ledger.Fail(2288004, "Billing payments need the CDR Billing licence.");
		}

		/// <summary>
		/// Pays the selected fees (TotalAmount owed each, discount fees negative): the discounts,
		/// then the overpayment credit, then the payments in turn settle the fees; each payment is
		/// stored awaiting confirmation (escrow payments draw their account and are paid at once),
		/// and what the payments leave over becomes overpayment credit.
		/// </summary>
		public Result ApplyRegularPayments(ICaseContact payer, ComponentList payments, ComponentList selectedFees, ISupervisorApproval approval)
		{
			// This operation does not use InTransaction, but applies the same key check to an
			// unloaded case.
			if (CaseKey <= 1 || AppKey <= 1) return Result.NoDataFound;
			string approver = Approver(approval);
			var contact = new CaseContact { CaseContactKey = payer.CaseContactKey };
			contact.LoadByKey();

			// owed holds each selected fee with what it still owes; a fee with a negative balance
			// counts as a discount instead, and a zero balance is skipped.
			var owed = new List<KeyValuePair<Fee, decimal>>();
			decimal discounts = 0m;
			foreach (IFee f in selectedFees.ToList().OfType<IFee>())
			{
				var fee = new Fee { ApplicationFeeKey = f.ApplicationFeeKey };
				if (!OwnsFee(f.ApplicationFeeKey) || !fee.LoadByKey().IsSuccess) return Ledger.Fail(2287994, "The fee is not on this case.");
				if (fee.Balance < 0m)
				{
					// The discount is turned positive and posted onto the discount fee itself,
					// bringing it to zero; e.g. a balance of -10 posts +10 and adds 10 to
					// discounts.
					discounts -= fee.Balance;
					Ledger.Post(AppKey, fee.ApplicationFeeKey, 0, Ledger.FeeLedger, "DiscountApplied", -fee.Balance, new FeeTransaction { BudgetNumber = fee.BudgetNumber.Code }, approver, CurrentUser);
				}
				else if (fee.Balance > 0m) owed.Add(new KeyValuePair<Fee, decimal>(fee, fee.Balance));
			}

			// next is shared by every call of settle, so discounts, credit and payments settle the
			// owed fees in selection order, each one carrying on where the previous stopped.
			int next = 0;
			Func<decimal, string, int, decimal> settle = (available, type, paymentKey) =>
			{
				while (available > 0m && next < owed.Count)
				{
					Fee fee = owed[next].Key;
					// Each step pays the smaller of what is left and what the current fee owes.
					// With fees owing 30 and 50, 60 pays 30 then 30, moves next past the first fee
					// and returns 0; a later 40 pays the remaining 20 and returns 20.
					decimal part = Math.Min(available, owed[next].Value);
					var tran = new FeeTransaction { BudgetNumber = fee.BudgetNumber.Code };
					Ledger.Post(AppKey, fee.ApplicationFeeKey, paymentKey, Ledger.FeeLedger, type, -part, tran, approver, CurrentUser);
					// Only real payments into a deposit fee also credit its deposit ledger;
					// discounts and credit applied do not.
					if (fee.IsDeposit && type == "Payment")
						Ledger.Post(AppKey, fee.ApplicationFeeKey, paymentKey, Ledger.DepositLedger, "Deposit", part, tran, approver, CurrentUser);
					available -= part;
					owed[next] = new KeyValuePair<Fee, decimal>(fee, owed[next].Value - part);
					if (owed[next].Value == 0m) next++;
				}
				return available;
			};

			settle(discounts, "DiscountApplied", 0);
			// Credit is kept negative on the credit ledger, so it is negated into a positive
			// amount available.
			decimal credit = -Ledger.Credit(AppKey);
			// The credit used is capped at what the fees still owe after discounts: credit 100
			// against 35 owed applies 35.
			decimal creditApplied = Math.Min(credit, owed.Skip(next).Sum(o => o.Value));
			decimal creditUsed = creditApplied - settle(creditApplied, "CreditApplied", 0);
			// The used credit is posted positive to reduce the negative credit balance by that
			// amount.
			if (creditUsed > 0m) Ledger.Post(AppKey, 0, 0, Ledger.CreditLedger, "CreditApplied", creditUsed, null, approver, CurrentUser);

			foreach (IFeePayment payment in payments.ToList().OfType<IFeePayment>())
			{
				Result stored = StorePayment(payment, contact, approver);
				if (!stored.IsSuccess) return stored;
				// Each payment is stored first so its new PaymentKey tags its settlement postings;
				// whatever it leaves over becomes overpayment credit as a negative credit posting.
				decimal left = settle(payment.PaymentAmount, "Payment", payment.PaymentKey);
				if (left > 0m) Ledger.Post(AppKey, 0, payment.PaymentKey, Ledger.CreditLedger, "Overpayment", -left, null, approver, CurrentUser);
			}
			// Any payment in the list that is not a fee payment ends the call with a failure; the
			// check comes after the fee payments have been stored and posted.
			if (payments.ToList().Any(p => !(p is IFeePayment))) return Ledger.Fail(2288004, "Billing payments need the CDR Billing licence.");
			return Result.Success;
		}

		private Result StorePayment(IFeePayment p, CaseContact payer, string approver)
		{
			if (p.PaymentAmount <= 0m) return Ledger.Fail(2288005, "The payment amount must be above zero.");
			bool card = p.PaymentMethod == ApplicationPaymentMethod.Credit || p.PaymentMethod == ApplicationPaymentMethod.Debit;
			DateTime today = ServerApplication.GetDateNow().Date;
			// A card expiring on any day of the current month still passes; one dated in an
			// earlier month fails.
			if (card && p.CardExpirationDate < new DateTime(today.Year, today.Month, 1))
				return Ledger.Fail(2288006, ServerApplication.Strings.LoadLocalString("CardExpired", this));
			string escrow = "";
			if (p.PaymentMethod == ApplicationPaymentMethod.Escrow)
			{
				var account = new EscrowAccount { AccountNumber = p.EscrowAccount.AccountNumber };
				// The escrow account must exist and be active, and the payment must fit its
				// current balance.
				if (!account.LoadByID().IsSuccess || account.AccountStatus != EscrowAccountStatus.Active)
					return Ledger.Fail(2288007, "The escrow account is not active.");
				if (p.PaymentAmount > account.AccountBalance)
					return Ledger.Fail(2288008, "The escrow payment is above the account's current balance.");
				// Going above the available balance but within the account balance needs a named
				// approver.
				if (p.PaymentAmount > account.AvailableBalance && approver.Length == 0)
					return Ledger.Fail(2288009, "An escrow payment above the available balance needs a supervisor's approval.");
				Ledger.Db.Execute("UPDATE EscrowAccount SET AccountBalance = AccountBalance - @p0 WHERE AccountNumber = @p1", p.PaymentAmount, account.AccountNumber);
				escrow = account.AccountNumber;
			}
			// The parameter list is out of order: AmountConfirmed is @p20, the last value, so
			// escrow payments are stored Paid and confirmed in full while others are stored
			// Awaiting with 0 confirmed.
			p.PaymentKey = Ledger.Db.Insert("INSERT INTO FeePayment (ApplicationKey, CaseContactKey, ContactKey, PaymentMethod, PaymentAmount, AmountConfirmed, PaymentDateTime, Status, "
				+ "CardType, CardNumber, CardholderName, CardBank, CardAuthorization, CardExpirationDate, CheckNumber, CheckIssuingBank, CheckAccountholderName, CheckwriterID, "
				+ "EscrowAccountNumber, TakenBy, Comments) VALUES (@p0, @p1, @p2, @p3, @p4, @p20, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17, @p18, @p19)",
				AppKey, payer.CaseContactKey, payer.Contact.ContactKey, p.PaymentMethod.ToString(), p.PaymentAmount,
				p.PaymentDateTime.Year > 1 ? p.PaymentDateTime : ServerApplication.GetDateNow(), escrow.Length > 0 ? FeePayment.Paid : FeePayment.Awaiting,
				p.CardType ?? "", p.CardNumber ?? "", p.CardholderName ?? "", p.CardBank ?? "", p.CardAuthorization ?? "",
				card ? (object)p.CardExpirationDate : null, p.CheckNumber ?? "", p.CheckIssuingBank ?? "", p.CheckAccountholderName ?? "", p.CheckwriterID ?? "",
				escrow, p.TakenBy == null ? "" : p.TakenBy.UserName ?? "", p.Comments ?? "", escrow.Length > 0 ? p.PaymentAmount : 0m);
			return Result.Success;
		}

		/// <summary>Pays the at-cost fees from the deposit accounts, oldest deposit first.</summary>
		public Result PaySelectedAtCostFees(ICaseContact payer, ComponentList atCostFees)
		{
			if (CaseKey <= 1 || AppKey <= 1) return Result.NoDataFound;
			// Only deposit accounts with money on them take part, in the order the application
			// gives them.
			var deposits = new Application { ApplicationKey = AppKey }.DepositAccounts
				.Select(f => new { Key = f.ApplicationFeeKey, Amount = f.TotalDepositAmount }).Where(x => x.Amount > 0m).ToList();
			int d = 0;
			decimal onDeposit = deposits.Count > 0 ? deposits[0].Amount : 0m;
			foreach (IFee f in atCostFees.ToList().OfType<IFee>().Where(x => x.ApplicationFeeKey > 1))
			{
				if (!OwnsFee(f.ApplicationFeeKey)) return Ledger.Fail(2287994, "The fee is not on this case.");
				decimal owed = Ledger.FeeBalance(f.ApplicationFeeKey);
				// Each fee draws from the current deposit until it is empty, then moves to the
				// next. Deposits of 100 and 50 paying a fee owing 120 draw 100 from the first and
				// 20 from the second, leaving 30 for the next fee.
				while (owed > 0m && d < deposits.Count)
				{
					decimal part = Math.Min(owed, onDeposit);
					Ledger.Post(AppKey, deposits[d].Key, 0, Ledger.DepositLedger, "DepositDraw", -part, null, "", CurrentUser);
					Ledger.Post(AppKey, f.ApplicationFeeKey, 0, Ledger.FeeLedger, "AtCostPayment", -part, null, "", CurrentUser);
					owed -= part;
					onDeposit -= part;
					if (onDeposit == 0m && ++d < deposits.Count) onDeposit = deposits[d].Amount;
				}
			}
			return Result.Success;
		}

		#endregion

		#region Credit and deposits

		/// <summary>Refunds part of the overpayment credit to the payee; refund is the refund transaction written.</summary>
		public Result RefundOverpayments(ref IRefundTransaction refund, ICaseContact payee, IFeeTransaction tran, ISupervisorApproval approval)
		{
			// number is set inside the transaction body and only copied to the caller's refund
			// after the body succeeds.
			int number = 0;
			Result r = InTransaction("RefundOverpayments", () =>
			{
				decimal credit = -Ledger.Credit(AppKey);
				// The refund must be above zero and no more than the credit on hand.
				if (tran.Amount <= 0m || tran.Amount > credit) return Ledger.Fail(2288010, "Invalid refund amount");
				var contact = new CaseContact { CaseContactKey = payee.CaseContactKey };
				if (!contact.LoadByKey().IsSuccess || contact.CaseKey != CaseKey) return Ledger.Fail(2288011, "The payee is not a contact of this case.");
				// The positive posting reduces the negative credit balance; its returned number is
				// stored on the refund record.
				int tn = Ledger.Post(AppKey, 0, 0, Ledger.CreditLedger, "OverpaymentRefund", tran.Amount, tran, Approver(approval), CurrentUser);
				number = Ledger.Db.Insert("INSERT INTO RefundTransaction (ApplicationKey, CaseContactKey, ContactKey, RefundAmount, TransactionDateTime, TransactionNumber, Supervisor) "
					+ "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", AppKey, contact.CaseContactKey, contact.Contact.ContactKey, tran.Amount, ServerApplication.GetDateNow(), tn, Approver(approval));
				return Result.Success;
			});
			// The refund is left untouched on failure or when no number above 1 was inserted.
			if (r.IsSuccess && number > 1) refund.RefundTransactionNumber = number;
			return r;
		}

		/// <summary>Moves part of this case's overpayment credit to the target case (loaded by its number, else by key).</summary>
		public Result TransferOverPayments(ICase target, IFeeTransaction tran)
		{
			return InTransaction("TransferOverPayments", () =>
			{
				// The target is loaded by number when it has one, otherwise by key, so a number
				// takes precedence over the key.
				Result loaded = !string.IsNullOrEmpty(target.CaseNumber) ? target.LoadByID() : target.LoadByKey();
				if (!loaded.IsSuccess || loaded.IsNoDataFound) return Ledger.Fail(2288012, "The case to transfer to does not exist.");
				if (target.CaseKey == CaseKey) return Ledger.Fail(2288013, "The credit cannot be transferred to the same case.");
				decimal credit = -Ledger.Credit(AppKey);
				if (tran.Amount <= 0m || tran.Amount > credit) return Ledger.Fail(2288014, "Invalid transfer amount");
				// The amount leaves this case's credit as a positive posting and arrives on the
				// target's application as a negative one, keeping both credit balances in the
				// negative-is-credit form.
				Ledger.Post(AppKey, 0, 0, Ledger.CreditLedger, "TransferOut", tran.Amount, tran, "", CurrentUser);
				Ledger.Post(target.Application.ApplicationKey, 0, 0, Ledger.CreditLedger, "TransferIn", -tran.Amount, tran, "", CurrentUser);
				return Result.Success;
			});
		}

		/// <summary>
		/// Refunds from each deposit account (IFee: key, RefundDepositAmount) to the payee, one
		/// transaction an account; transNos receives their numbers.
		/// </summary>
		public Result RefundDeposits(ArrayList deposits, ref ArrayList refundTransNos, ICaseContact payee, IFeeTransaction tran, ISupervisorApproval approval)
		{
			// numbers collects each refund's transaction number and reaches the caller's list only
			// when the whole body succeeds.
			var numbers = new ArrayList();
			Result r = InTransaction("RefundDeposits", () =>
			{
				var contact = new CaseContact { CaseContactKey = payee.CaseContactKey };
				if (!contact.LoadByKey().IsSuccess || contact.CaseKey != CaseKey) return Ledger.Fail(2288011, "The payee is not a contact of this case.");
				// Each element is cast to IFee; the first one with a non-positive amount, a
				// foreign fee or an amount above its deposit balance fails the call.
				foreach (IFee fee in deposits)
				{
					if (fee.RefundDepositAmount <= 0m) return Ledger.Fail(2290993, "The amount to refund must be above zero.");
					if (!OwnsFee(fee.ApplicationFeeKey) || fee.RefundDepositAmount > Ledger.DepositBalance(fee.ApplicationFeeKey))
						return Ledger.Fail(2290994, "The amount to refund is above what is on the deposit account.");
					int tn = Ledger.Post(AppKey, fee.ApplicationFeeKey, 0, Ledger.DepositLedger, "DepositRefund", -fee.RefundDepositAmount, tran, Approver(approval), CurrentUser);
					Ledger.Db.Insert("INSERT INTO RefundTransaction (ApplicationKey, CaseContactKey, ContactKey, RefundAmount, TransactionDateTime, TransactionNumber, Supervisor) "
						+ "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", AppKey, contact.CaseContactKey, contact.Contact.ContactKey, fee.RefundDepositAmount, ServerApplication.GetDateNow(), tn, Approver(approval));
					numbers.Add(tn);
				}
				return Result.Success;
			});
			if (r.IsSuccess) refundTransNos.AddRange(numbers);
			return r;
		}

		#endregion
	}
}
