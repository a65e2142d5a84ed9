using Xunit;

namespace Welririx.CDR.Tests
{
	public class RefundFeeTests : TestDatabase
	{
		private static decimal Refunded(int fee) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE TransactionType = 'Refund' AND ApplicationFeeKey = @p0", fee)); }

		private static JobDriver Detail(int caseKey, int fee)
		{
			JobDriver job = JobDriver.Start("CaseFeeRefundApplet", caseKey);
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
			Assert.Equal(150m, fee.TotalPaidAmount);
		}

		[Fact]
		public void AnAmountAboveWhatWasPaidIsRefused()
		{
			JobDriver job = Detail(3, 23).Click("btnRefund", "ebRefundAmount", "300", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("Invalid Refund Amount", job.Html);
			Assert.Equal(0m, Refunded(23));
		}

		[Fact]
		public void ANonRefundableFeeNeedsTheSupervisorsPassword()
		{
			JobDriver job = Detail(3, 22);
			job.Click("btnNext", "ebRefundAmount", "300", "ebAdjReason", "Variance withdrawn", "ebAuth", "", "ebComments", "");
			Assert.Contains("Supervisor Approval", job.Html);
			job.Click("btnRefund", "ebUserName", "clerk", "ebPassword", "clerk");
			Assert.Contains("This user name does not belong to a supervisor", job.Html);
			job.Click("btnRefund", "ebUserName", "super", "ebPassword", "wrong");
			Assert.Contains("Invalid Password", job.Html);
			Assert.Equal(0m, Refunded(22));
			job.Click("btnRefund", "ebUserName", "super", "ebPassword", "super123");
			Assert.NotNull(job.Closed);
			Assert.Equal(300m, Refunded(22));
			Assert.Equal("super", Db.Scalar("SELECT Supervisor FROM FeeTransaction WHERE TransactionType = 'Refund' AND ApplicationFeeKey = 22"));
		}

		[Fact]
		public void DiscountsLowerTheRefundAfterConfirmation()
		{
			JobDriver job = Detail(2, 13).Click("btnRefund", "ebRefundAmount", "200", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("175", job.Html);
			Assert.Contains("can be refunded", job.Html);
			job.Click("btnOK");
			Assert.NotNull(job.Closed);
			Assert.Equal(175m, Refunded(13));

			JobDriver cancelled = Detail(2, 13).Click("btnRefund", "ebRefundAmount", "20", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			cancelled.Click("btnCancel");
			Assert.NotNull(cancelled.Closed);
			Assert.Equal(175m, Refunded(13));
		}
	}
}
