/*
 * Exercises the fee refund applet: Detail opens it for a case and moves past the fee grid to one
 * fee's refund form, and Refunded sums that fee's Refund transactions. The tests cover a partial
 * refund, an amount above what was paid, the supervisor login step for a non-refundable fee, and
 * how a discounted payment and a cleared deposit cap what can be refunded.
 */
using Xunit;

namespace Welririx.CDR.Tests
{
	public class RefundFeeTests : TestDatabase
	{
		private static decimal Refunded(int fee) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE TransactionType = 'Refund' AND ApplicationFeeKey = @p0", fee)); }

		private static JobDriver Detail(int caseKey, int fee)
		{
			JobDriver job = JobDriver.Start("CaseFeeRefundApplet", caseKey);
			// Selecting the fee key and clicking Next shows the detail form; the returned driver
			// is the same job after that click.
			return job.Click("btnNext", "gFeeRefundGrid$sel", fee.ToString());
		}

		[Fact]
		public void RefundingPartOfARefundableFeeLowersWhatWasPaid()
		{
			JobDriver job = Detail(3, 23);
			Assert.Contains("value=\"250.00\"", job.Html);
			job.Click("btnRefund", "ebRefundAmount", "100", "ebAdjReason", "Cleanup done by owner", "ebAuth", "", "ebComments", "");
			Assert.NotNull(job.Closed);
			Assert.Equal(100m, Refunded(23));
			var fee = new Fee { ApplicationFeeKey = 23 };
			fee.LoadByKey();
			// The 250 paid less the 100 refund leaves 150, read back through the Fee entity rather
			// than the ledger.
			Assert.Equal(150m, fee.TotalPaidAmount);
		}

		[Fact]
		public void AnAmountAboveWhatWasPaidIsRefused()
		{
			JobDriver job = Detail(3, 23).Click("btnRefund", "ebRefundAmount", "300", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("Invalid Refund Amount", job.Html);
			// The refusal stays on the form and no Refund row is written, so the sum stays 0.
			Assert.Equal(0m, Refunded(23));
		}

		[Fact]
		public void ANonRefundableFeeNeedsTheSupervisorsPassword()
		{
			JobDriver job = Detail(3, 22);
			// A non-refundable fee goes from Next to a supervisor approval page instead of
			// refunding at once.
			job.Click("btnNext", "ebRefundAmount", "300", "ebAdjReason", "Variance withdrawn", "ebAuth", "", "ebComments", "");
			Assert.Contains("Supervisor Approval", job.Html);
			// The clerk account is refused as not a supervisor, and a supervisor with a wrong
			// password is refused too; neither writes a refund.
			job.Click("btnRefund", "ebUserName", "clerk", "ebPassword", "clerk");
			Assert.Contains("This user name does not belong to a supervisor", job.Html);
			job.Click("btnRefund", "ebUserName", "super", "ebPassword", "wrong");
			Assert.Contains("Invalid Password", job.Html);
			Assert.Equal(0m, Refunded(22));
			job.Click("btnRefund", "ebUserName", "super", "ebPassword", "super123");
			Assert.NotNull(job.Closed);
			Assert.Equal(300m, Refunded(22));
			// The approving supervisor's user name is stored on the refund transaction.
			Assert.Equal("super", Db.Scalar("SELECT Supervisor FROM FeeTransaction WHERE TransactionType = 'Refund' AND ApplicationFeeKey = 22"));
		}

		[Fact]
		public void OnlyDiscountsPaidOnTheFeeLowerTheRefundAndADepositIsRefundedOnce()
		{
			Assert.NotNull(Detail(2, 13).Click("btnRefund", "ebRefundAmount", "200", "ebAdjReason", "", "ebAuth", "", "ebComments", "").Closed);
			Assert.Equal(200m, Refunded(13));

			JobDriver pay = JobDriver.Start("CaseFeePayApplet", 2);
			// Each post resends fees 10 and 15 and contact 2 so the selection stays in place
			// across the round trip.
			pay.Post("gFeePayGrid", "select", "gFeePayGrid$sel", "10", "gFeePayGrid$sel", "15", "gContacts$sel", "2");
			pay.Post("gFeePayments", "addrow", "gFeePayGrid$sel", "10", "gFeePayGrid$sel", "15", "gContacts$sel", "2");
			pay.Click("btnSave", "ddbPaymentMethod", "Cash", "ebPaymentAmt", "85");
			Assert.NotNull(pay.Click("btnPay", "gFeePayGrid$sel", "10", "gFeePayGrid$sel", "15", "gContacts$sel", "2").Closed);
			JobDriver job = Detail(2, 10).Click("btnRefund", "ebRefundAmount", "150", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			// After the payment, asking for 150 on fee 10 is capped at 125; the message states the
			// cap and OK refunds that amount.
			Assert.Contains("$125 can be refunded", job.Html);
			Assert.NotNull(job.Click("btnOK").Closed);
			Assert.Equal(125m, Refunded(10));

			Assert.NotNull(Detail(3, 23).Click("btnRefund", "ebRefundAmount", "100", "ebAdjReason", "", "ebAuth", "", "ebComments", "").Closed);
			// Refunding 100 of fee 23 leaves 150 in its Deposit ledger.
			Assert.Equal(150m, Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Deposit' AND ApplicationFeeKey = 23")));
			JobDriver.Start("CaseFeeClearDepositsApplet", 3).Click("btnClear", "gDepositAccts$sel", "23", "ebBudgetNo", "200-2210", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			// Once the deposit is cleared to a budget number, the refund form offers 0.00, so the
			// deposit cannot be refunded a second time.
			Assert.Contains("value=\"0.00\"", Detail(3, 23).Html);
		}
	}
}
