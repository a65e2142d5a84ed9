/*
 * Tests fee payment both through CaseFeePayApplet and by calling Case.ApplyRegularPayments
 * directly. The job selects fees and a paying contact, adds payment rows through the payment form,
 * and Pay applies the credit and those rows to the selected fees. An excess is left as credit, and
 * escrow draws down the escrow account, with supervisor approval when the amount is above its
 * balance. Balance and Credit read the ledgers, and the direct tests wrap failing calls in
 * Db.InTransactionDo to show that nothing is left behind.
 */
using System;
using Welririx.CDR.CodeEnforcement;
using Welririx.Core;
using Welririx.Core.Business;
using Xunit;

namespace Welririx.CDR.Tests
{
	public class PayFeesTests : TestDatabase
	{
		private static decimal Balance(int fee) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Fee' AND ApplicationFeeKey = @p0", fee)); }
		private static decimal Credit(int app) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Credit' AND ApplicationKey = @p0", app)); }

		/// <summary>Case 4: fees 30 (150) and 31 (50) selected, credit 25, Eve Adams (contact 6) paying.</summary>
		private static JobDriver SelectFeesAndAddCash(string amount)
		{
			JobDriver job = JobDriver.Start("CaseFeePayApplet", 4);
			// Selecting fees 30 and 31 shows their 200 total, and 175 owed once the 25 credit is
			// taken off.
			job.Post("gFeePayGrid", "select", "gFeePayGrid$sel", "30", "gFeePayGrid$sel", "31", "gContacts$sel", "6");
			Assert.Contains("value=\"200.00\"", job.Html);
			Assert.Contains("value=\"175.00\"", job.Html);
			// The addrow post opens the Fee Payment form. Save adds a cash row of the given amount
			// dated today and returns to Pay Fees.
			job.Post("gFeePayments", "addrow", "gFeePayGrid$sel", "30", "gFeePayGrid$sel", "31", "gContacts$sel", "6");
			Assert.Contains("Fee Payment", job.Html);
			job.Click("btnSave", "ddbPaymentMethod", "Cash", "ebPaymentAmt", amount, "ebPaymentDate", DateTime.Today.ToString("yyyy-MM-dd"), "uccFeePaymentSwap_ebComments", "");
			Assert.Contains("Pay Fees", job.Html);
			return job;
		}

		[Fact]
		public void CashEqualToTheAmountOwedPaysTheSelectedFees()
		{
			JobDriver job = SelectFeesAndAddCash("175");
			// 175 pays both fees and uses up the 25 credit. The cash payment stays Awaiting and is
			// recorded against contact 6.
			job.Click("btnPay", "gFeePayGrid$sel", "30", "gFeePayGrid$sel", "31", "gContacts$sel", "6");
			Assert.NotNull(job.Closed);
			Assert.Equal(0m, Balance(30));
			Assert.Equal(0m, Balance(31));
			Assert.Equal(0m, Credit(4));
			Assert.Equal("Awaiting", Db.Scalar("SELECT Status FROM FeePayment WHERE ApplicationKey = 4 AND PaymentAmount = 175"));
			Assert.Equal(6L, Db.Scalar("SELECT ContactKey FROM FeePayment WHERE ApplicationKey = 4 AND PaymentAmount = 175"));
		}

		[Fact]
		public void PayingMoreAsksAndTheExcessBecomesCredit()
		{
			JobDriver job = SelectFeesAndAddCash("300");
			// 300 against 175 owed brings a prompt, and after OK the 125 excess is left as credit,
			// -125.
			job.Click("btnPay", "gFeePayGrid$sel", "30", "gFeePayGrid$sel", "31", "gContacts$sel", "6");
			Assert.Contains("more than the amount owed", job.Html);
			job.Answer("OK");
			Assert.NotNull(job.Closed);
			Assert.Equal(-125m, Credit(4));
		}

		[Fact]
		public void PayWithNoFeeSelectedSaysSo()
		{
			JobDriver job = JobDriver.Start("CaseFeePayApplet", 4);
			// Pay with only a contact selected is refused with a message.
			job.Click("btnPay", "gContacts$sel", "6");
			Assert.Contains("There are no selected fees", job.Html);
		}

		[Fact]
		public void NoToAPayerChangeKeepsThePayerAndOnlyEscrowIsCheckedAgainstTheEscrowGrid()
		{
			JobDriver job = JobDriver.Start("CaseFeePayApplet", 3);
			job.Post("gFeePayGrid", "select", "gFeePayGrid$sel", "20", "gFeePayGrid$sel", "21", "gContacts$sel", "4");
			job.Post("gFeePayments", "addrow", "gFeePayGrid$sel", "20", "gFeePayGrid$sel", "21", "gContacts$sel", "4");
			job.Click("btnSave", "ddbPaymentMethod", "Escrow", "ebPaymentAmt", "60", "uccFeePaymentSwap_gEscrowAccount$sel", "ESC-2001");
			// Selecting contact 5 after a payment row exists asks whether to change payer, and No
			// keeps contact 4 checked.
			job.Post("gContacts", "select", "gFeePayGrid$sel", "20", "gFeePayGrid$sel", "21", "gContacts$sel", "5");
			job.Answer("No");
			Assert.Contains("value=\"4\" checked", job.Html);
			job.Post("gFeePayments", "addrow", "gFeePayGrid$sel", "20", "gFeePayGrid$sel", "21", "gContacts$sel", "4");
			// A cash row with no escrow account is not checked against the escrow grid. Both the
			// escrow and cash payments are then written for contact 4.
			job.Click("btnSave", "ddbPaymentMethod", "Cash", "ebPaymentAmt", "60");
			Assert.DoesNotContain("Select an escrow account", job.Html);
			job.Click("btnPay", "gFeePayGrid$sel", "20", "gFeePayGrid$sel", "21", "gContacts$sel", "4");
			Assert.NotNull(job.Closed);
			Assert.Equal(2L, Db.Scalar("SELECT COUNT(*) FROM FeePayment WHERE ApplicationKey = 3 AND CaseContactKey = 4 AND PaymentMethod IN ('Escrow', 'Cash')"));
		}

		[Fact]
		public void EscrowAboveTheAvailableBalanceNeedsASupervisorsNameAndPassword()
		{
			JobDriver job = JobDriver.Start("CaseFeePayApplet", 3);
			job.Post("gFeePayGrid", "select", "gFeePayGrid$sel", "20", "gFeePayGrid$sel", "21", "gContacts$sel", "4");
			job.Post("gFeePayments", "addrow", "gFeePayGrid$sel", "20", "gFeePayGrid$sel", "21", "gContacts$sel", "4");
			// 120 is above the escrow account's available balance, so Pay asks for approval. A
			// blank user name is refused without writing an escrow payment, and a valid login pays
			// and takes the balance from 150 to 30.
			job.Click("btnSave", "ddbPaymentMethod", "Escrow", "ebPaymentAmt", "120", "uccFeePaymentSwap_gEscrowAccount$sel", "ESC-2001");
			job.Click("btnPay", "gFeePayGrid$sel", "20", "gFeePayGrid$sel", "21", "gContacts$sel", "4");
			Assert.Contains("Supervisor Approval", job.Html);
			job.Click("btnApprove", "ebUserName", " ", "ebPassword", "");
			Assert.Contains("A supervisor user name is required", job.Html);
			Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM FeePayment WHERE PaymentMethod = 'Escrow'"));
			job.Click("btnApprove", "ebUserName", "super", "ebPassword", "super123");
			Assert.NotNull(job.Closed);
			Assert.Equal(30m, Db.GetDecimal(Db.Scalar("SELECT AccountBalance FROM EscrowAccount WHERE AccountNumber = 'ESC-2001'")));
		}

		private static Case Load(int key)
		{
			var c = new Case { CaseKey = key };
			c.LoadByKey();
			return c;
		}

		/// <summary>
		/// Builds the fee list ApplyRegularPayments takes, with each Fee keyed by its key as a
		/// string.
		/// </summary>
		private static ComponentList Fees(params int[] keys)
		{
			var list = new ComponentList();
			foreach (int k in keys) list.Add(new Fee { ApplicationFeeKey = k }, k.ToString());
			return list;
		}

		/// <summary>
		/// Wraps one payment in a ComponentList under a fixed key.
		/// </summary>
		private static ComponentList Payments(FeePayment p)
		{
			var list = new ComponentList();
			list.Add(p, "2");
			return list;
		}

		[Fact]
		public void CreditIsCappedAtTheSelectedFees()
		{
			Case c = Load(3);
			decimal credit = 0m;
			c.Application.GetOverpaymentBalance(ref credit, CDRProductFamily.Fee);
			Assert.Equal(-60m, credit);
			// With no payment rows, case 3's 60 of credit goes to fee 21 alone. Fee 21 is cleared
			// and the credit reaches 0, while fee 20, which was not selected, keeps its 120.
			Assert.True(c.ApplyRegularPayments(new CaseContact { CaseContactKey = 4 }, new ComponentList(), Fees(21), new SupervisorApproval()).IsSuccess);
			Assert.Equal(0m, Balance(21));
			Assert.Equal(0m, Credit(3));
			Assert.Equal(120m, Balance(20));
		}

		[Fact]
		public void CreditIsNeverCappedAboveZeroAndOnlyTheCreditAppliedIsUsed()
		{
			JobDriver job = JobDriver.Start("CaseFeePayApplet", 2);
			job.Post("gFeePayGrid", "select", "gFeePayGrid$sel", "15", "gContacts$sel", "2");
			// Fee 15 alone leaves -25 owed, and the credit box shows 0.00 instead of a negative
			// amount.
			Assert.Contains("id=\"ebOverPayments\" value=\"0.00\"", job.Html);
			Assert.Contains("id=\"ebAmountOwed\" value=\"-25.00\"", job.Html);
			// Paying fees 12 and 15 clears fee 12 and leaves -15, so only part of case 2's 40
			// credit is used.
			Assert.True(Load(2).ApplyRegularPayments(new CaseContact { CaseContactKey = 2 }, new ComponentList(), Fees(12, 15), new SupervisorApproval()).IsSuccess);
			Assert.Equal(0m, Balance(12));
			Assert.Equal(-15m, Credit(2));
		}

		[Fact]
		public void EscrowAboveTheBalanceAndExpiredCardsAreRefusedAndRolledBack()
		{
			Case c = Load(3);
			var escrow = new FeePayment { PaymentMethod = ApplicationPaymentMethod.Escrow, PaymentAmount = 500m };
			escrow.EscrowAccount.AccountNumber = "ESC-2001";
			// Each failing call runs inside InTransactionDo. The 500 escrow is above the balance
			// and the card's expiry date has passed, and afterwards fee 20, the credit and the
			// escrow balance are all unchanged.
			Assert.True(Db.InTransactionDo("PayFee", () => c.ApplyRegularPayments(new CaseContact { CaseContactKey = 4 }, Payments(escrow), Fees(20), new SupervisorApproval())).HasFailed);
			var card = new FeePayment { PaymentMethod = ApplicationPaymentMethod.Credit, PaymentAmount = 20m, CardExpirationDate = new DateTime(2020, 1, 31) };
			Assert.True(Db.InTransactionDo("PayFee", () => c.ApplyRegularPayments(new CaseContact { CaseContactKey = 4 }, Payments(card), Fees(20), new SupervisorApproval())).HasFailed);
			Assert.Equal(120m, Balance(20));
			Assert.Equal(-60m, Credit(3));
			Assert.Equal(150m, Db.GetDecimal(Db.Scalar("SELECT AccountBalance FROM EscrowAccount WHERE AccountNumber = 'ESC-2001'")));
		}

		[Fact]
		public void EscrowWithinTheAvailableBalanceDrawsTheAccount()
		{
			Case c = Load(3);
			var escrow = new FeePayment { PaymentMethod = ApplicationPaymentMethod.Escrow, PaymentAmount = 60m };
			escrow.EscrowAccount.AccountNumber = "ESC-2001";
			// 60 is within the 150 available, so it is drawn to 90 with no approval and fee 20
			// reaches 0.
			Assert.True(c.ApplyRegularPayments(new CaseContact { CaseContactKey = 4 }, Payments(escrow), Fees(20), new SupervisorApproval()).IsSuccess);
			Assert.Equal(90m, Db.GetDecimal(Db.Scalar("SELECT AccountBalance FROM EscrowAccount WHERE AccountNumber = 'ESC-2001'")));
			Assert.Equal(0m, Balance(20));
		}
	}
}
