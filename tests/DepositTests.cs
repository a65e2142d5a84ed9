/*
 * Covers clearing and refunding deposits on case 3, whose deposits are held against fees 23 and 24
 * with 250 and 400 on them. OnDeposit sums one fee's Deposit-ledger rows, so each test sees how
 * much is still held.
 */
using Xunit;

namespace Welririx.CDR.Tests
{
	public class DepositTests : TestDatabase
	{
		private static decimal OnDeposit(int fee) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Deposit' AND ApplicationFeeKey = @p0", fee)); }

		[Fact]
		public void ClearingADepositAccountTakesItToZero()
		{
			JobDriver job = JobDriver.Start("CaseFeeClearDepositsApplet", 3);
			// Clear with nothing selected is refused. Clearing account 23 with a budget number and
			// reason leaves 0 on it, leaves 24 untouched, and stores the reason on the
			// DepositClear row.
			job.Click("btnClear", "ebBudgetNo", "", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("There are no selected deposits", job.Html);
			job.Click("btnClear", "gDepositAccts$sel", "23", "ebBudgetNo", "200-2210", "ebAdjReason", "Cleanup finished", "ebAuth", "", "ebComments", "");
			Assert.NotNull(job.Closed);
			Assert.Equal(0m, OnDeposit(23));
			Assert.Equal(400m, OnDeposit(24));
			Assert.Equal("Cleanup finished", Db.Scalar("SELECT AdjustmentReason FROM FeeTransaction WHERE TransactionType = 'DepositClear'"));
		}

		private static JobDriver Deposits()
		{
			JobDriver job = JobDriver.Start("CaseFeeRefundDepositsApplet", 3);
			// The refund page opens with contact 4 already selected.
			Assert.Contains("value=\"4\" checked", job.Html);
			return job;
		}

		[Fact]
		public void RefundingPartOfADepositWithApprovalShowsTheTransaction()
		{
			JobDriver job = Deposits();
			// The refund amount field is keyed by account row: only account 24 gets 150, while 23
			// is sent as 0.
			job.Click("btnNext", "gContacts$sel", "4", "gDepositAccts$sel", "24", "gDepositAccts$24$gcRefundAmt", "150", "gDepositAccts$23$gcRefundAmt", "0",
				"ebAdjReason", "Partial demolition", "ebAuth", "", "ebComments", "");
			// Next leads to supervisor approval. After a valid login the receipt shows the payee
			// and the amount, and 400 less 150 leaves 250 held against fee 24.
			Assert.Contains("Supervisor Approval", job.Html);
			job.Click("btnRefund", "ebUserName", "super", "ebPassword", "super123");
			Assert.Contains("Deposit Refund Receipt", job.Html);
			Assert.Contains("Carla", job.Html);
			Assert.Contains("150.00", job.Html);
			Assert.Equal(250m, OnDeposit(24));
			Assert.Equal(250m, OnDeposit(23));
		}

		[Fact]
		public void ARefundAboveTheDepositIsRefused()
		{
			JobDriver job = Deposits();
			// 500 is more than the 400 held against fee 24, so the job stays on the Refund
			// Deposits page and nothing moves.
			job.Click("btnNext", "gContacts$sel", "4", "gDepositAccts$sel", "24", "gDepositAccts$24$gcRefundAmt", "500", "gDepositAccts$23$gcRefundAmt", "0",
				"ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("Invalid Amount", job.Html);
			Assert.Contains("Refund Deposits", job.Html);
			Assert.Equal(400m, OnDeposit(24));
		}
	}
}
