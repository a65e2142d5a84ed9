/*
 * Exercises refunding and transferring case 3's credit of 60, which Credit reports as -60 because
 * credit sums as negative Credit-ledger amounts. RefundPage opens the refund job with contact 4
 * preselected and moves on to the amount page. The CDR.RefundOverpaymentsRequiresApproval setting
 * decides whether a supervisor approval step comes before the refund.
 */
using Welririx.Core;
using Xunit;

namespace Welririx.CDR.Tests
{
	public class OverpaymentTests : TestDatabase
	{
		private static decimal Credit(int app) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Credit' AND ApplicationKey = @p0", app)); }

		private static JobDriver RefundPage()
		{
			JobDriver job = JobDriver.Start("CaseFeeRefundOverpaymentApplet", 3);
			Assert.Contains("value=\"4\" checked", job.Html);
			job.Click("btnNext", "gApplicants$sel", "4");
			// After Next, the amount page shows the 60.00 of credit available.
			Assert.Contains("value=\"60.00\"", job.Html);
			return job;
		}

		[Fact]
		public void RefundingPartOfTheCreditWithApprovalShowsTheReceipt()
		{
			JobDriver job = RefundPage();
			// With approval required, the amount page offers Next but no Refund button.
			Assert.DoesNotContain("id=\"btnRefund\"", job.Html);
			job.Click("btnNext", "ebRefundAmt", "25", "ebAdjReason", "Overpaid by check", "ebAuth", "", "ebComments", "");
			Assert.Contains("Supervisor Approval", job.Html);
			job.Click("btnRefund", "ebUserName", "super", "ebPassword", "super123");
			Assert.Contains("Overpayment Refund Receipt", job.Html);
			Assert.Contains("Carla", job.Html);
			Assert.Contains("40 Main Street", job.Html);
			Assert.Contains("25.00", job.Html);
			// Refunding 25 of 60 leaves -35 and writes a RefundTransaction row for contact 4.
			Assert.Equal(-35m, Credit(3));
			Assert.Equal(4, Db.GetInt(Db.Scalar("SELECT ContactKey FROM RefundTransaction WHERE ApplicationKey = 3")));
		}

		[Fact]
		public void WithoutTheApprovalSettingTheRefundNeedsNoSupervisor()
		{
			// With the setting off, the page offers Refund directly, and refunding all 60 brings
			// the credit to 0.
			ServerApplication.SetSetting("CDR.RefundOverpaymentsRequiresApproval", "false");
			JobDriver job = RefundPage();
			Assert.DoesNotContain("id=\"btnNext\"", job.Html);
			job.Click("btnRefund", "ebRefundAmt", "60", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("Overpayment Refund Receipt", job.Html);
			Assert.Equal(0m, Credit(3));
		}

		[Fact]
		public void AnAmountAboveTheCreditIsRefused()
		{
			// 60.01 is one cent over the credit and is refused, a transfer of 0 is refused too,
			// and neither changes the -60.
			JobDriver job = RefundPage().Click("btnNext", "ebRefundAmt", "60.01", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("Invalid", job.Html);
			Assert.Equal(-60m, Credit(3));
			JobDriver transfer = JobDriver.Start("CaseFeeTransferOverpaymentApplet", 3);
			transfer.Click("btnTransfer", "ebTransferTo", "CE-2026-0001", "ebTransferAmt", "0", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("Invalid transfer amount", transfer.Html);
			Assert.Equal(-60m, Credit(3));
		}

		[Fact]
		public void TransferringPartOfTheCreditToACaseChosenInThePopup()
		{
			JobDriver job = JobDriver.Start("CaseFeeTransferOverpaymentApplet", 3);
			job.Post("ebTransferTo", "lookup");
			Assert.Contains("CE-2026-0001", job.Html);
			job.Click("btnSelect", "gCases$sel", "CE-2026-0001");
			Assert.Contains("value=\"CE-2026-0001\"", job.Html);
			// The posted value replaces the one chosen in the popup, and an unknown case number is
			// refused before any money moves, so case 2 keeps its -40.
			job.Click("btnTransfer", "ebTransferTo", "CE-2026-0099", "ebTransferAmt", "20", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("The case to transfer to does not exist.", job.Html);
			Assert.Equal(-40m, Credit(2));
			// CE-2026-0001 is case 2, so moving 20 of credit changes case 3 from -60 to -40 and
			// case 2 from -40 to -60.
			job.Click("btnTransfer", "ebTransferTo", "CE-2026-0001", "ebTransferAmt", "20", "ebAdjReason", "Same owner", "ebAuth", "", "ebComments", "");
			Assert.NotNull(job.Closed);
			Assert.Equal(-40m, Credit(3));
			Assert.Equal(-60m, Credit(2));
		}
	}
}
