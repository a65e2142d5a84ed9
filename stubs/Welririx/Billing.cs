// Stand-in for the maker's billing product (Welririx.Billing), a separately licensed product
// that is not sold here: its types are declared so that the code compiles, nothing implements
// them, and the current user never holds its licence.
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Billing
{
	public enum PenaltyRunType { SingleUnpaidPenalty, PenaltyRunCancelCalc }
	public enum LineItemSetupTypeIndicator { Miscellaneous, ReceivablePenaltyOrInterest }
	public enum BillingFamily { Receivables }

	public interface IAccount
	{
		int AccountKey { get; set; }
		string Number { get; }
		Result Load();
	}

	public interface IBillRun { int BillRunKey { get; } }

	public interface IBill
	{
		int BillKey { get; }
		IBillRun BillRun { get; }
	}

	public interface IPayment
	{
		int PaymentKey { get; set; }
		decimal Amount { get; set; }
		DateTime ReceivedDateTime { get; set; }
		string Method { get; set; }
		IAccount Account { get; }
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
		Employee ReceivedBy { get; set; }
		Result LoadByKey();
		void CopyFrom(IPayment source);
		void Clear();
	}

	public interface ILineItem
	{
		int LineItemKey { get; set; }
		Result LoadByKey();
	}

	public interface ILineItemSetup
	{
		string Code { get; }
		string Description { get; }
		int LineItemSetupKey { get; }
		LineItemSetupTypeIndicator TypeIndicator { get; }
	}

	public interface IBillTypeLineItemSetup { ILineItemSetup LineItemSetup { get; } }

	public interface IBillType
	{
		int BillTypeKey { get; set; }
		IEnumerable BillTypeLineItemSetups { get; }
		Result LoadByKey();
	}

	public interface ILineItemSetupCollection
	{
		int Count { get; }
		object this[int index] { get; }
		Result Load(DBOperativeCollection criteria);
	}

	public interface IDepositTransaction
	{
		long DepositTransactionNumber { get; set; }
		DateTime TransactionDateTime { get; }
		decimal TransactionAmount { get; }
		Result Load();
	}
}
