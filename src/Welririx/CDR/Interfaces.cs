/*
 * Declares the enums and interfaces that the CDR fee and code-enforcement code programs against:
 * applications and their balances, fees, payments, ledger and refund transactions, cases, case
 * contacts, supervisor approvals and fee types. Contact, FeePayment, FeeTransaction and
 * RefundTransaction implement the payment, ledger and refund contracts. Case operations take an
 * IFeeTransaction whose budget number, reason, authorisation and comments Ledger.Post copies onto
 * each ledger row it writes. Operations that may need a supervisor also take an
 * ISupervisorApproval. Balance queries are filtered by CDRProductFamily.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Resources;
using Welririx.CDR.CodeEnforcement;

namespace Welririx.CDR
{
	/// <summary>The product families of the CDR fee screens.</summary>
	[Flags]
	public enum CDRProductFamily
	{
		None = 0,
		Fee = 1,
		CodeEnforcement = 2,
		CE = 4,
		Case = 8,
		COD = 16,
		Shared = 32,
		/// <summary>
		/// Gives Billing the display text "CDR Billing"; the other members have none.
		/// </summary>
		[System.ComponentModel.Description("CDR Billing")]
		Billing = 64
	}

	/// <summary>Fee states: Open (owed), Paid, Fail (waived); FWV/FU ask for a new fee to be waived or not;
	/// Unpaid/Invoiced are read back from the pay grid.</summary>
	public enum FeeStatus { Open, Paid, Fail, FWV, FU, Unpaid, Invoiced }

	/// <summary>
	/// Misc is an alias with the same value (6) as Miscellaneous, so stored text of either name
	/// parses to one value.
	/// </summary>
	public enum ApplicationPaymentMethod { None, Cash, Check, Credit, Debit, Escrow, Miscellaneous, Misc = Miscellaneous }

	/// <summary>
	/// The class of a fee type, read through IFeeType.FeeClass.
	/// </summary>
	public enum ApplicationFeeType { Fee, Penalty, Interest }

	public enum CommonApplicationType { Case }

	/// <summary>
	/// COUNT equals the number of members before it (here 1), so it can size an array indexed by
	/// them.
	/// </summary>
	public enum APFeeBalances { SelectedFees, COUNT }

	/// <summary>
	/// The flags combine, for example For_Selected_Fees | Ignore_Refunds is 40, and go to
	/// IApplication.GetAllBalances together with the fee keys.
	/// </summary>
	[Flags]
	public enum APFeeBalanceFlags
	{
		None = 0,
		Fee = 1,
		TotalAllFees = 2,
		TotalAmount = 4,
		For_Selected_Fees = 8,
		Include_Discount_Fees = 16,
		Ignore_Refunds = 32
	}

	/// <summary>
	/// Fee is 0, TotalAmount is 1 and COUNT is 2, the length of an array indexed by the other two.
	/// </summary>
	public enum BalancesIndices { Fee, TotalAmount, COUNT }

	/// <summary>
	/// An empty interface that ICaseContact extends, so a case contact can stand where a common
	/// applicant is expected.
	/// </summary>
	public interface ICommonApplicant
	{
	}

	/// <summary>
	/// ICase extends this, so a case exposes its application and type through it.
	/// </summary>
	public interface ICommonApplication
	{
		CommonApplicationType CommonApplicationType { get; }
		IApplication Application { get; }
	}

	/// <summary>
	/// Most balance and fee-list queries take a product family, so the same application answers
	/// differently per family.
	/// </summary>
	public interface IApplication
	{
		int ApplicationKey { get; set; }
		int Account { get; set; }
		int BillTypeKey { get; }
		CDRProductFamily CDRProductFamily { get; }
		decimal TotalOverpayments { get; }
		decimal TotalDeposits { get; }
		decimal TotalUnpaidFees { get; }
		string RefundKeysBilling { get; }
		Result LoadByKey();
		/// <summary>
		/// The balance is passed by reference and comes back in the same variable.
		/// </summary>
		Result GetOverpaymentBalance(ref decimal amount, CDRProductFamily family);
		/// <summary>
		/// The caller supplies the balances array, and the flags and keys choose what is summed
		/// into it.
		/// </summary>
		Result GetAllBalances(decimal[] balances, APFeeBalanceFlags flags, int[] keys, CDRProductFamily family);
		Result GetUnpaidFees(out DataSet ds, CDRProductFamily family);
		Result GetUnpaidFees(out IFeeCollection fees, CDRProductFamily family);
		/// <summary>
		/// Besides the family, this overload has two switches: whether hidden fees and whether
		/// at-cost fees are listed.
		/// </summary>
		Result GetUnpaidFees(out DataSet ds, CDRProductFamily family, bool includeHidden, bool includeAtCost);
		Result GetUnpaidAtCostFees(ref DataSet ds, CDRProductFamily family);
		Result GetPaidFees(out DataSet ds, CDRProductFamily family);
		Result GetAwaitingFeePayments(out DataSetPager ds, CDRProductFamily family);
		Result GetPaidFeePayments(out DataSetPager ds, CDRProductFamily family);
		Result GetWaivableFees(out DataSetPager ds, CDRProductFamily family);
		/// <summary>
		/// Takes the fee keys and the transaction whose details accompany the ledger rows written.
		/// </summary>
		Result ClearDeposits(ArrayList feeKeys, IFeeTransaction tran);
	}

	public interface IFee : IComponent
	{
		int ApplicationFeeKey { get; set; }
		IApplication Application { get; }
		int AccountKey { get; }
		decimal TotalAmount { get; set; }
		decimal TotalCharged { get; }
		decimal TotalPaidAmount { get; }
		decimal TotalPaidAtCost { get; }
		decimal TotalUnpaidPenaltyAmount { get; }
		decimal TotalDepositAmount { get; set; }
		decimal RefundDepositAmount { get; set; }
		FeeStatus FeeStatus { get; set; }
		int FeeType { get; set; }
		FeeTypeVersion FeeTypeVersion { get; }
		string FeeGroup { get; set; }
		string FeeDescription { get; set; }
		string FeeCode { get; set; }
		decimal Value { get; set; }
		double Quantity { get; set; }
		BudgetNumber BudgetNumber { get; }
		BudgetNumber SourceBudgetNumber { get; }
		CDRProductFamily CDRProductFamily { get; set; }
		/// <summary>
		/// IsWaived and IsHiddenInApplication can be set, while IsWaivable and IsRefundable are
		/// read-only.
		/// </summary>
		bool IsWaived { get; set; }
		bool IsHiddenInApplication { get; set; }
		bool IsWaivable { get; }
		bool IsRefundable { get; }
		bool IsBillLiened { get; set; }
		string Comments { get; set; }
		int AdjLineItemSetupKey { get; set; }
		int LineItemKey { get; }
		IBill BillingBill { get; }
		Result LoadByKey();
		void Clear();
		void CopyFrom(IFee source);
		/// <summary>
		/// Same as the one-argument CopyFrom, plus a switch for whether the key is copied too.
		/// </summary>
		void CopyFrom(IFee source, bool withKey);
		Result ModifyFee(IFee oldFee, string reason);
	}

	/// <summary>
	/// Only Count and Add; items are read by enumerating.
	/// </summary>
	public interface IFeeCollection : IEnumerable
	{
		int Count { get; }
		void Add(IFee fee);
	}

	/// <summary>
	/// FeePayment implements this; Application and Contact are read-only here and set by loading or
	/// copying.
	/// </summary>
	public interface IFeePayment : IComponent
	{
		int PaymentKey { get; set; }
		ApplicationPaymentMethod PaymentMethod { get; set; }
		decimal PaymentAmount { get; set; }
		decimal AmountConfirmed { get; set; }
		DateTime PaymentDateTime { get; set; }
		IApplication Application { get; }
		IEscrowAccount EscrowAccount { get; set; }
		DateTime CardExpirationDate { get; set; }
		string CardAuthorization { get; set; }
		string CardBank { get; set; }
		string CardholderName { get; set; }
		string CardNumber { get; set; }
		string CardType { get; set; }
		string CheckAccountholderName { get; set; }
		string CheckIssuingBank { get; set; }
		string CheckNumber { get; set; }
		string CheckwriterID { get; set; }
		string Comments { get; set; }
		Employee TakenBy { get; set; }
		Contact Contact { get; }
		Result LoadByKey();
		void Clear();
		void CopyFrom(IFeePayment source);
		Result GetFeesPaidByPaymentKey(out DataSet ds);
		DataProvider GetProvider();
	}

	/// <summary>
	/// FeeTransaction implements this. Ledger.Post reads BudgetNumber, AdjustmentReason,
	/// Authorization and Comments from it, writing "" for each when it is null.
	/// </summary>
	public interface IFeeTransaction
	{
		int TransactionNumber { get; set; }
		IApplication Application { get; set; }
		decimal Amount { get; set; }
		DateTime TransactionDateTime { get; }
		string BudgetNumber { get; set; }
		string AdjustmentReason { get; set; }
		string Authorization { get; set; }
		string Comments { get; set; }
		Result LoadByKey();
	}

	/// <summary>
	/// Every member except the number is read-only, so a refund is filled only by LoadByKey.
	/// </summary>
	public interface IRefundTransaction
	{
		int RefundTransactionNumber { get; set; }
		decimal RefundAmount { get; }
		DateTime TransactionDateTime { get; }
		Contact Contact { get; }
		Result LoadByKey();
	}
}

// Namespaces the code imports that hold nothing it uses.
namespace Welririx.CDR.Business { }
namespace Welririx.CDR.AccountsReceivable { }
namespace Welririx.CDR.CDRLandManagement { }
namespace Welririx.CDR.Setup { }
namespace Welririx.CDR.Common { }
namespace Welririx.CDR.CodeEnforcement.Business { }

namespace Welririx.CDR.CodeEnforcement
{
	public interface ICaseType
	{
		int CaseTypeKey { get; set; }
		string CaseType { get; }
	}

	/// <summary>
	/// Case-level fee operations. Begin, Commit and RollBack take a transaction name, and the
	/// refund operations take the payee and an approval.
	/// </summary>
	public interface ICase : ICommonApplication
	{
		int CaseKey { get; set; }
		string CaseNumber { get; set; }
		ICaseType CaseType { get; }
		CaseInfoStatus CaseInfoStatus { get; }
		DateTime LastActivityDateTime { get; set; }
		Result LoadByKey();
		Result LoadByID();
		Result Update();
		Result BeginTransaction(string name);
		Result CommitTransaction(string name);
		Result RollBackTransaction(string name);
		Result ProcessNextState();
		Result ApplyRegularPayments(ICaseContact payer, ComponentList payments, ComponentList selectedFees, ISupervisorApproval approval);
		Result PaySelectedAtCostFees(ICaseContact payer, ComponentList atCostFees);
		Result AddFee(IFee fee, string feeCode);
		Result GetFeeTypeInfo(ref IFee fee);
		Result ConfirmPayment(IFeePayment payment);
		Result RecalculateFees(ArrayList feeKeys);
		Result RefundFee(IFee fee, IFeeTransaction tran, ISupervisorApproval approval);
		/// <summary>
		/// The numbers of the refund transactions written come back through the ref list.
		/// </summary>
		Result RefundDeposits(ArrayList deposits, ref ArrayList refundTransNos, ICaseContact payee, IFeeTransaction tran, ISupervisorApproval approval);
		/// <summary>
		/// The refund object is passed by reference so the operation can return the refund it
		/// wrote.
		/// </summary>
		Result RefundOverpayments(ref IRefundTransaction refund, ICaseContact payee, IFeeTransaction tran, ISupervisorApproval approval);
		Result ReversePayment(IFeePayment payment, IFeeTransaction tran);
		Result ReversePaymentBilling(IPayment payment);
		Result TransferOverPayments(ICase target, IFeeTransaction tran);
		Result VoidPayment(IFeePayment payment);
		Result WaiveFees(ArrayList feeKeys, string comment, bool hideInApplication);
	}

	/// <summary>
	/// Joins a case's contact record to the Contact carrying the name and address.
	/// </summary>
	public interface ICaseContact : ICommonApplicant
	{
		int CaseContactKey { get; set; }
		Contact Contact { get; }
		Result LoadByKey();
	}

	/// <summary>
	/// Names the case and supervisor for operations that need approval, with the approval comments.
	/// </summary>
	public interface ISupervisorApproval
	{
		ICase Case { get; set; }
		IAccessUser Supervisor { get; }
		string Comments { get; set; }
	}

	/// <summary>
	/// Ties a fee type to a case type, with its description, code, class and group.
	/// </summary>
	public interface IFeeType
	{
		int FeeTypeKey { get; set; }
		string FeeDescription { get; set; }
		string FeeCode { get; set; }
		ApplicationFeeType FeeClass { get; }
		ICaseType CaseType { get; set; }
		FeeGroup FeeGroup { get; }
		Result LoadByKey();
		Result GetFeeTypes(out DataSetPager ds);
	}

	public interface IFeeTypeCollection : IEnumerable
	{
		int Count { get; }
		void Add(IFeeType feeType);
		/// <summary>
		/// Sits beside Add as a separate member for adding without duplicates.
		/// </summary>
		void AddUnique(IFeeType feeType);
		void Remove(IFeeType feeType);
	}
}
