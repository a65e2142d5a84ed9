/*
 * Checks the fee waiver applet on case 2: Unpaid loads the case and reads its application's unpaid
 * total, so the tests compare it before and after a waive. One test waives two selected fees and
 * inspects the flags and comment written; the other clears the selection and expects a refusal
 * with no Waive transaction.
 */
using System.Data;
using Welririx.CDR.CodeEnforcement;
using Welririx.Core.Data.Paging;
using Xunit;

namespace Welririx.CDR.Tests
{
	public class WaiveTests : TestDatabase
	{
		private static decimal Unpaid(int caseKey)
		{
			var c = new Case { CaseKey = caseKey };
			c.LoadByKey();
			return c.Application.TotalUnpaidFees;
		}

		[Fact]
		public void WaivingTwoSelectedFeesSettlesThemAndClosesTheJob()
		{
			decimal before = Unpaid(2);
			JobDriver job = JobDriver.Start("CaseFeeWaiveApplet", 2);
			Assert.Contains("Inspection Fee", job.Html);
			Assert.Contains("Administrative Fee", job.Html);

			job.Post("gFeeWaiveGrid", "select", "gFeeWaiveGrid$sel", "10", "gFeeWaiveGrid$sel", "12");
			// Selecting fees 10 and 12 shows 200.00 as the amount to waive.
			Assert.Contains("value=\"200.00\"", job.Html);

			job.Click("btnWaive", "gFeeWaiveGrid$sel", "10", "gFeeWaiveGrid$sel", "12", "ebWaiveComment", "Hardship", "cbHideInApplication", "on");
			Assert.NotNull(job.Closed);

			// The unpaid total drops by exactly that 200.
			Assert.Equal(before - 200m, Unpaid(2));
			DataTable fees = Db.Query("SELECT ApplicationFeeKey, IsWaived, IsHiddenInApplication FROM Fee WHERE ApplicationFeeKey IN (10, 11, 12) ORDER BY 1");
			// Rows ordered by key give 10, 11, 12; only 10 and 12 are waived, and the "on"
			// checkbox also marks fee 10 hidden.
			Assert.Equal(new object[] { 1, 0, 1 }, new[] { fees.Rows[0][1], fees.Rows[1][1], fees.Rows[2][1] });
			Assert.Equal(1, fees.Rows[0][2]);
			Assert.Equal("Hardship", Db.Scalar("SELECT Comments FROM FeeTransaction WHERE TransactionType = 'Waive' AND ApplicationFeeKey = 10"));

			JobDriver again = JobDriver.Start("CaseFeeWaiveApplet", 2);
			// The trailing "<" matches the name as a whole cell, so "Reinspection Fee" containing
			// "Inspection Fee" does not trip the check.
			Assert.DoesNotContain("Inspection Fee<", again.Html);
			Assert.Contains("Reinspection Fee", again.Html);
		}

		[Fact]
		public void WaiveWithNothingSelectedSaysSoAndChangesNothing()
		{
			JobDriver job = JobDriver.Start("CaseFeeWaiveApplet", 2);
			job.Post("gFeeWaiveGrid", "select", "gFeeWaiveGrid$sel", "10");
			job.Post("gFeeWaiveGrid", "select");
			// Selecting fee 10 and then posting select with nothing clears it, so the total reads
			// 0.00.
			Assert.Contains("value=\"0.00\"", job.Html);
			job.Click("btnWaive", "ebWaiveComment", "x");
			Assert.Null(job.Closed);
			Assert.Contains("There are no selected fees", job.Html);
			// The count comes back as a long, so it is compared with 0L.
			Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM FeeTransaction WHERE TransactionType = 'Waive'"));
		}
	}
}
