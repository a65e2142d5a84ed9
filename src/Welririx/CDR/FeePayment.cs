/*
 * Loads contacts, fee payments, fee ledger rows and refunds from the database by key. Each
 * LoadByKey runs one parameterised query and fills the object from the first row. Ledger.Text
 * turns null or DBNull into "", and Ledger.Date turns them into DateTime.MinValue. Related objects
 * (Application, Contact, Employee, EscrowAccount) come back holding only their key or user name,
 * so each needs its own load before its other fields mean anything. A FeePayment starts as
 * Awaiting through Clear, and its Status changes only through Clear, LoadByKey or CopyFrom.
 */
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Resources;

namespace Welririx.CDR
{
	[Serializable]
	public class ContactIdentity
	{
		/// <summary>
		/// Empty strings, not nulls, let Contact.Name read MiddleName.Length and join the parts
		/// without null checks.
		/// </summary>
		public ContactIdentity() { FirstName = MiddleName = LastName = ""; }
		public string FirstName { get; set; }
		public string MiddleName { get; set; }
		public string LastName { get; set; }
	}

	/// <summary>A person or company: name and address.</summary>
	[Serializable]
	public class Contact
	{
		public Contact() { Identity = new ContactIdentity(); AddressLine1 = AddressLine2 = City = State = PostalCode = ""; }

		public int ContactKey { get; set; }
		public ContactIdentity Identity { get; private set; }
		public string AddressLine1 { get; private set; }
		public string AddressLine2 { get; private set; }
		public string City { get; private set; }
		public string State { get; private set; }
		public string PostalCode { get; private set; }
		/// <summary>
		/// For first "Ann", middle "B" and last "Lee" this gives "Ann B. Lee". With an empty middle
		/// name it gives "Ann Lee", and Trim turns an all-empty identity into "".
		/// </summary>
		public string Name { get { return (Identity.FirstName + " " + (Identity.MiddleName.Length > 0 ? Identity.MiddleName + ". " : "") + Identity.LastName).Trim(); } }

		public Result LoadByKey()
		{
			// Keys 0 and 1 both count as no record, and a new Contact has key 0. The database is
			// not queried for them.
			if (ContactKey <= 1) return Result.NoDataFound;
			DataTable t = Ledger.Db.Query("SELECT * FROM Contact WHERE ContactKey = @p0", ContactKey);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			DataRow r = t.Rows[0];
			// A new identity object replaces the old one, so a reference to the previous Identity
			// held elsewhere keeps the old name.
			Identity = new ContactIdentity { FirstName = Ledger.Text(r["FirstName"]), MiddleName = Ledger.Text(r["MiddleName"]), LastName = Ledger.Text(r["LastName"]) };
			AddressLine1 = Ledger.Text(r["AddressLine1"]);
			AddressLine2 = Ledger.Text(r["AddressLine2"]);
			City = Ledger.Text(r["City"]);
			State = Ledger.Text(r["State"]);
			PostalCode = Ledger.Text(r["PostalCode"]);
			return Result.Success;
		}
	}

	/// <summary>A payment on an application. New payments await confirmation; a confirmed one is Paid.</summary>
	[Serializable]
	public class FeePayment : BusinessComponent, IFeePayment
	{
		/// <summary>
		/// Text values stored in the Status column. Clear sets Awaiting, and LoadByKey copies
		/// whatever text the row holds, unchecked against these four.
		/// </summary>
		public const string Awaiting = "Awaiting";
		public const string Paid = "Paid";
		public const string Voided = "Voided";
		public const string Reversed = "Reversed";

		/// <summary>
		/// Every new payment goes through Clear, so it starts Awaiting, with empty strings and
		/// fresh empty related objects.
		/// </summary>
		public FeePayment() { Clear(); }

		/// <summary>
		/// The setter converts with Convert.ToInt32, so a null key becomes 0 and non-numeric text
		/// throws.
		/// </summary>
		public override object PrimaryKey { get { return PaymentKey; } set { PaymentKey = Convert.ToInt32(value); } }

		public int PaymentKey { get; set; }
		public ApplicationPaymentMethod PaymentMethod { get; set; }
		public decimal PaymentAmount { get; set; }
		public decimal AmountConfirmed { get; set; }
		public DateTime PaymentDateTime { get; set; }
		public string Status { get; private set; }
		public IApplication Application { get; private set; }
		public IEscrowAccount EscrowAccount { get; set; }
		public DateTime CardExpirationDate { get; set; }
		public string CardAuthorization { get; set; }
		public string CardBank { get; set; }
		public string CardholderName { get; set; }
		public string CardNumber { get; set; }
		public string CardType { get; set; }
		public string CheckAccountholderName { get; set; }
		public string CheckIssuingBank { get; set; }
		public string CheckNumber { get; set; }
		public string CheckwriterID { get; set; }
		public string Comments { get; set; }
		public Employee TakenBy { get; set; }
		public Contact Contact { get; private set; }

		/// <summary>
		/// The related objects are replaced with new ones rather than emptied, so objects shared
		/// with another payment through CopyFrom are not touched.
		/// </summary>
		public void Clear()
		{
			PaymentKey = 0;
			PaymentMethod = ApplicationPaymentMethod.None;
			PaymentAmount = AmountConfirmed = 0m;
			PaymentDateTime = CardExpirationDate = DateTime.MinValue;
			Status = Awaiting;
			Application = new Application();
			EscrowAccount = new EscrowAccount();
			CardAuthorization = CardBank = CardholderName = CardNumber = CardType = "";
			CheckAccountholderName = CheckIssuingBank = CheckNumber = CheckwriterID = Comments = "";
			TakenBy = new Employee();
			Contact = new Contact();
		}

		public Result LoadByKey()
		{
			// The same key rule as Contact.LoadByKey applies: 0 or 1 returns NoDataFound with no
			// query, and the properties keep their current values.
			if (PaymentKey <= 1) return Result.NoDataFound;
			DataTable t = Ledger.Db.Query("SELECT * FROM FeePayment WHERE PaymentKey = @p0", PaymentKey);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			DataRow r = t.Rows[0];
			var db = Ledger.Db;
			// Only the key is set here. The application's own LoadByKey must run before its
			// balances or family are read.
			Application = new Application { ApplicationKey = db.GetInt(r["ApplicationKey"]) };
			// Enum.Parse is case-sensitive and throws when the stored text names no member,
			// including the "" that DBNull becomes. "Misc" parses to Miscellaneous.
			PaymentMethod = (ApplicationPaymentMethod)Enum.Parse(typeof(ApplicationPaymentMethod), Ledger.Text(r["PaymentMethod"]));
			PaymentAmount = db.GetDecimal(r["PaymentAmount"]);
			AmountConfirmed = db.GetDecimal(r["AmountConfirmed"]);
			PaymentDateTime = Ledger.Date(r["PaymentDateTime"]);
			Status = Ledger.Text(r["Status"]);
			CardType = Ledger.Text(r["CardType"]);
			CardNumber = Ledger.Text(r["CardNumber"]);
			CardholderName = Ledger.Text(r["CardholderName"]);
			CardBank = Ledger.Text(r["CardBank"]);
			CardAuthorization = Ledger.Text(r["CardAuthorization"]);
			CardExpirationDate = Ledger.Date(r["CardExpirationDate"]);
			CheckNumber = Ledger.Text(r["CheckNumber"]);
			CheckIssuingBank = Ledger.Text(r["CheckIssuingBank"]);
			CheckAccountholderName = Ledger.Text(r["CheckAccountholderName"]);
			CheckwriterID = Ledger.Text(r["CheckwriterID"]);
			Comments = Ledger.Text(r["Comments"]);
			// The employee is identified by user name only, and IsSupervisor stays false until
			// someone loads it.
			TakenBy = new Employee { UserName = Ledger.Text(r["TakenBy"]) };
			Contact = new Contact { ContactKey = db.GetInt(r["ContactKey"]) };
			EscrowAccount = new EscrowAccount { AccountNumber = Ledger.Text(r["EscrowAccountNumber"]) };
			return Result.Success;
		}

		public void CopyFrom(IFeePayment source)
		{
			// The cast throws InvalidCastException when the source is any other IFeePayment
			// implementation.
			var p = (FeePayment)source;
			PaymentKey = p.PaymentKey;
			PaymentMethod = p.PaymentMethod;
			PaymentAmount = p.PaymentAmount;
			AmountConfirmed = p.AmountConfirmed;
			PaymentDateTime = p.PaymentDateTime;
			Status = p.Status;
			// Application is rebuilt holding only the key. EscrowAccount, TakenBy and Contact are
			// assigned by reference instead, so both payments then share those objects.
			Application = new Application { ApplicationKey = p.Application.ApplicationKey };
			EscrowAccount = p.EscrowAccount;
			CardExpirationDate = p.CardExpirationDate;
			CardAuthorization = p.CardAuthorization;
			CardBank = p.CardBank;
			CardholderName = p.CardholderName;
			CardNumber = p.CardNumber;
			CardType = p.CardType;
			CheckAccountholderName = p.CheckAccountholderName;
			CheckIssuingBank = p.CheckIssuingBank;
			CheckNumber = p.CheckNumber;
			CheckwriterID = p.CheckwriterID;
			Comments = p.Comments;
			TakenBy = p.TakenBy;
			Contact = p.Contact;
		}

		/// <summary>The fees this payment paid: key, description, budget number, amount (negative).</summary>
		public Result GetFeesPaidByPaymentKey(out DataSet ds)
		{
			ds = new DataSet();
			// Fee-ledger rows of this payment are grouped per fee and budget number. For example,
			// rows of -30 and -20 on fee 7 with the same budget number give one row of -50. A
			// payment with no rows gives an empty table and still returns Success.
			ds.Tables.Add(Ledger.Db.Query("SELECT x.ApplicationFeeKey, t.FeeDescription, x.BudgetNumber, TOTAL(x.Amount) AS Amount FROM FeeTransaction x "
				+ "JOIN Fee f ON f.ApplicationFeeKey = x.ApplicationFeeKey JOIN FeeType t ON t.FeeTypeKey = f.FeeTypeKey "
				+ "WHERE x.Ledger = 'Fee' AND x.PaymentKey = @p0 GROUP BY x.ApplicationFeeKey, t.FeeDescription, x.BudgetNumber ORDER BY x.ApplicationFeeKey", PaymentKey));
			return Result.Success;
		}
	}

	/// <summary>A row of the ledger; the pages bind its amount, reason, authorisation and comments.</summary>
	[Serializable]
	public class FeeTransaction : BusinessComponent, IFeeTransaction
	{
		/// <summary>
		/// The full type name as a string, the form that NewComponent(string, object) takes.
		/// </summary>
		public static string ClassName = "Welririx.CDR.FeeTransaction";

		public FeeTransaction()
		{
			Application = new Application();
			// Empty strings, so Ledger.Post copies "" rather than null when this object is passed
			// as its transaction.
			BudgetNumber = AdjustmentReason = Authorization = Comments = "";
		}

		public override object PrimaryKey { get { return TransactionNumber; } set { TransactionNumber = Convert.ToInt32(value); } }

		public int TransactionNumber { get; set; }
		public IApplication Application { get; set; }
		/// <summary>The amount moved, as a positive number.</summary>
		public decimal Amount { get; set; }
		public DateTime TransactionDateTime { get; private set; }
		public string BudgetNumber { get; set; }
		public string AdjustmentReason { get; set; }
		public string Authorization { get; set; }
		public string Comments { get; set; }

		public Result LoadByKey()
		{
			// Numbers 0 and 1 return NoDataFound without querying.
			if (TransactionNumber <= 1) return Result.NoDataFound;
			DataTable t = Ledger.Db.Query("SELECT * FROM FeeTransaction WHERE TransactionNumber = @p0", TransactionNumber);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			DataRow r = t.Rows[0];
			Application = new Application { ApplicationKey = Ledger.Db.GetInt(r["ApplicationKey"]) };
			// The stored amount is signed, but Math.Abs drops the sign: both -25.00 and 25.00 load
			// as 25.00, so the direction has to come from the row type or ledger.
			Amount = Math.Abs(Ledger.Db.GetDecimal(r["Amount"]));
			// This is the only assignment, so a transaction that was never loaded has the default
			// DateTime.
			TransactionDateTime = Ledger.Date(r["TransactionDateTime"]);
			BudgetNumber = Ledger.Text(r["BudgetNumber"]);
			AdjustmentReason = Ledger.Text(r["AdjustmentReason"]);
			Authorization = Ledger.Text(r["Authorization"]);
			Comments = Ledger.Text(r["Comments"]);
			return Result.Success;
		}
	}

	/// <summary>Money paid back to a contact out of the overpayment credit.</summary>
	[Serializable]
	public class RefundTransaction : BusinessComponent, IRefundTransaction
	{
		public static string ClassName = "Welririx.CDR.RefundTransaction";

		public RefundTransaction() { Contact = new Contact(); }

		public override object PrimaryKey { get { return RefundTransactionNumber; } set { RefundTransactionNumber = Convert.ToInt32(value); } }

		public int RefundTransactionNumber { get; set; }
		public decimal RefundAmount { get; private set; }
		public DateTime TransactionDateTime { get; private set; }
		public Contact Contact { get; private set; }

		public Result LoadByKey()
		{
			if (RefundTransactionNumber <= 1) return Result.NoDataFound;
			DataTable t = Ledger.Db.Query("SELECT * FROM RefundTransaction WHERE RefundTransactionNumber = @p0", RefundTransactionNumber);
			if (t.Rows.Count == 0) return Result.NoDataFound;
			// Unlike FeeTransaction.Amount, the refund amount keeps the sign stored in the row.
			RefundAmount = Ledger.Db.GetDecimal(t.Rows[0]["RefundAmount"]);
			TransactionDateTime = Ledger.Date(t.Rows[0]["TransactionDateTime"]);
			// Only the contact key is set, and Contact.LoadByKey fills the name and address.
			Contact = new Contact { ContactKey = Ledger.Db.GetInt(t.Rows[0]["ContactKey"]) };
			return Result.Success;
		}
	}
}
