/*
 * Drives the fee adjustment job through JobDriver and checks what it saves in the FeeTransaction
 * and Fee tables. A fee is picked from the grid, the adjust box is ticked, then quantity and value
 * are edited. Balance sums one fee's Fee-ledger rows, so each test can compare it with the total
 * the page showed.
 */
using Xunit;

namespace Welririx.CDR.Tests
{
	public class AdjustFeeTests : TestDatabase
	{
		private static decimal Balance(int fee) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Fee' AND ApplicationFeeKey = @p0", fee)); }

		private static JobDriver OpenDetail(int fee)
		{
			JobDriver job = JobDriver.Start("CaseAdjustFeeApplet", 2);
			// Selecting the fee and clicking Next opens the detail step, which the reason box
			// proves. The change post on cbAjustFee then ticks the adjust box and returns the
			// resulting page.
			job.Click("btnNext", "gAdjustFeeGrid$sel", fee.ToString());
			Assert.Contains("ebAdjustmentReason", job.Html);
			return job.Post("cbAjustFee", "change", "cbAjustFee", "on");
		}

		[Fact]
		public void AdjustingTheQuantityRecordsTheDifferenceAndClosesTheJob()
		{
			JobDriver job = OpenDetail(11);
			// Quantity 3 at value 75 gives 225, and the change event must show that total before
			// anything is saved.
			job.Post("ebQtyDecVal", "change", "cbAjustFee", "on", "ebQtyDecVal", "3", "ebValueDecVal", "75");
			Assert.Contains("value=\"225.00\"", job.Html);
			job.Click("nbbtnSave", "cbAjustFee", "on", "ebQtyDecVal", "3", "ebValueDecVal", "75", "ddbWaive", "None", "ebAdjustmentReason", "Third visit");
			Assert.NotNull(job.Closed);
			// The loaded total was 150, so the new 225 is recorded as an Adjustment row of 75
			// carrying the reason, and the Fee row's TotalAmount follows to 225.
			Assert.Equal(225m, Balance(11));
			Assert.Equal("Third visit", Db.Scalar("SELECT AdjustmentReason FROM FeeTransaction WHERE TransactionType = 'Adjustment' AND ApplicationFeeKey = 11 AND Amount = 75"));
			Assert.Equal(225m, Db.GetDecimal(Db.Scalar("SELECT TotalAmount FROM Fee WHERE ApplicationFeeKey = 11")));
		}

		[Fact]
		public void SavingWithTheValueAndQuantityUnchangedKeepsTheMinimum()
		{
			JobDriver.Start("CaseFeeCreateApplet", 2).Post("ebFeeCode", "change", "ebFeeDescription", "Reinspection Fee", "ebFeeCode", "INSP-02")
				.Click("btnSaveClose", "ddbWaive", "None");
			int fee = Db.GetInt(Db.Scalar("SELECT MAX(ApplicationFeeKey) FROM Fee"));
			Assert.Equal(100m, Balance(fee));
			// One at 75 is below the 100 minimum, so the total stays 100. With value and quantity
			// unchanged, no Adjustment row is written even though comments are posted.
			OpenDetail(fee).Click("nbbtnSave", "cbAjustFee", "on", "ebQtyDecVal", "1", "ebValueDecVal", "75", "ddbWaive", "None", "ebComments", "Noted", "ebAdjustmentReason", "");
			Assert.Equal(100m, Balance(fee));
			Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM FeeTransaction WHERE TransactionType = 'Adjustment' AND ApplicationFeeKey = @p0", fee));
		}

		[Fact]
		public void UntickingAdjustRestoresTheLoadedAmounts()
		{
			JobDriver job = OpenDetail(11);
			job.Post("ebQtyDecVal", "change", "cbAjustFee", "on", "ebQtyDecVal", "3", "ebValueDecVal", "75");
			// A change post with no field values unticks the box, and the Fee component must
			// return to the loaded quantity 2 and total 150.
			job.Post("cbAjustFee", "change");
			var fee = (Fee)job.Applet.CompList.GetByID("Fee");
			Assert.Equal(2d, fee.Quantity);
			Assert.Equal(150m, fee.TotalAmount);
		}

		[Fact]
		public void OnlyFeesWithAdjustRightsAreListedAndNextNeedsASelection()
		{
			// Only fees the user may adjust are listed, and Next with no grid selection stays on
			// the page with a message.
			JobDriver job = JobDriver.Start("CaseAdjustFeeApplet", 2);
			Assert.Contains("Reinspection Fee", job.Html);
			Assert.DoesNotContain("Administrative Fee", job.Html);
			job.Click("btnNext");
			Assert.Contains("There is no fee selected", job.Html);
		}
	}
}
