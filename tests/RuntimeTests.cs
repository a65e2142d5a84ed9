/*
 * Tests the web runtime beneath the applets: posted strings bound to typed component properties,
 * validation that blocks a save, grid selection state, a modal page returning to its caller,
 * refusals and task settings reaching an applet, and message-box answers routed to callbacks.
 * CreateFee opens fee creation for case 3 and posts a fee code change, so later posts start from a
 * described fee.
 */
using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.Tests
{
	public class RuntimeTests : TestDatabase
	{
		private static JobDriver CreateFee()
		{
			return JobDriver.Start("CaseFeeCreateApplet", 3).Post("ebFeeCode", "change", "ebFeeDescription", "Zoning Review Fee", "ebFeeCode", "ZON-01");
		}

		[Fact]
		public void PostedValuesConvertToTheBoundPropertiesTypes()
		{
			// "$1,234.50" parses despite the currency sign and group separator, and 2.5 × 1234.50
			// = 3086.25 is rendered as the total.
			JobDriver job = CreateFee().Post("ebValueDecVal", "change", "ebQtyDecVal", "2.5", "ebValueDecVal", "$1,234.50");
			var fee = (Fee)job.Applet.CompList.GetByID("Fee");
			Assert.Equal(2.5d, fee.Quantity);
			Assert.Equal(1234.50m, fee.Value);
			Assert.Contains("value=\"3086.25\"", job.Html);
			// Binder.ConvertTo also turns an ISO date into a DateTime and the checkbox value "on"
			// into true.
			Assert.Equal(new DateTime(2026, 11, 30), Binder.ConvertTo("2026-11-30", typeof(DateTime)));
			Assert.Equal(true, Binder.ConvertTo("on", typeof(bool)));
		}

		[Fact]
		public void AValueThatDoesNotParseFailsValidationAndSavesNothing()
		{
			JobDriver job = CreateFee();
			object before = Db.Scalar("SELECT COUNT(*) FROM Fee");
			// "two" cannot become a number, so the save stops at validation and the fee count is
			// unchanged.
			job.Click("btnSave", "ebQtyDecVal", "two", "ddbWaive", "None");
			Assert.Contains("Invalid value", job.Html);
			Assert.Equal(before, Db.Scalar("SELECT COUNT(*) FROM Fee"));
		}

		[Fact]
		public void PostedSelectionBecomesTheGridState()
		{
			JobDriver job = JobDriver.Start("CaseFeeWaiveApplet", 2);
			job.Post("gFeeWaiveGrid", "select", "gFeeWaiveGrid$sel", "11", "gFeeWaiveGrid$sel", "12");
			var state = (GridState)job.Value("gFeeWaiveGrid");
			// Selected rows keep the posted order, SelectedKey is the first of them, and cells are
			// looked up by component and property name.
			Assert.Equal(new object[] { 11, 12 }, state.SelectedRows.ConvertAll(r => r.Key).ToArray());
			Assert.Equal(11, state.SelectedKey);
			Assert.Equal(150m, state.SelectedRows[0].Cells["Fee.TotalAmount"].Value);
			// A select post with no sel values empties the selection in the same state object the
			// test already holds.
			job.Post("gFeeWaiveGrid", "select");
			Assert.Empty(state.SelectedRows);
		}

		[Fact]
		public void AModalWindowReturnsToThePageUnderneathWithItsState()
		{
			JobDriver job = JobDriver.Start("CaseFeePayApplet", 4);
			string payPage = job.Url;
			job.Post("gFeePayGrid", "select", "gFeePayGrid$sel", "30", "gContacts$sel", "6");
			job.Post("gFeePayments", "addrow", "gFeePayGrid$sel", "30", "gContacts$sel", "6");
			// Adding a payment row opens the payment detail page; closing it returns to the exact
			// earlier URL with fee 30 still checked and 150.00 still shown.
			Assert.Contains("CaseFeePaymentDetail.aspx", job.Url);
			job.Click("btnClose");
			Assert.Equal(payPage, job.Url);
			Assert.Contains("value=\"30\" checked", job.Html);
			Assert.Contains("value=\"150.00\"", job.Html);
		}

		[Fact]
		public void ARefusalIsShownAndEmptyDeletesAndInvalidTaskSettingsReachTheApplet()
		{
			JobDriver transfer = JobDriver.Start("CaseFeeTransferOverpaymentApplet", 3);
			// The target case number is case 3's own, so the transfer is refused and the message
			// is rendered on the page.
			transfer.Click("btnTransfer", "ebTransferTo", "CE-2026-0002", "ebTransferAmt", "10", "ebAdjReason", "", "ebAuth", "", "ebComments", "");
			Assert.Contains("The credit cannot be transferred to the same case.", transfer.Html);
			var task = new JobDriver();
			task.Follow(task.Runtime.StartTask("Welririx.CDR.CodeEnforcement.CaseRecalculateFeeTaskControlApplet", ""));
			// A deleterow post with no selected row leaves the fee type grid and its heading in
			// place.
			task.Post("uccTask_gFeeDescription", "deleterow", "uccTask_ebNumOfRec", "25");
			Assert.Contains("Fee types to recalculate", task.Html);
			task.Click("btnTaskOK", "uccTask_ebNumOfRec", "abc");
			// A non-numeric record count leaves the task config label empty.
			Assert.Contains("id=\"lbTaskConfig\"></span>", task.Html);
		}

		[Fact]
		public void AMessageBoxAnswerReachesItsCallback()
		{
			JobDriver job = JobDriver.Start("CaseFeeCreateApplet", 4);
			job.Post("ebFeeCode", "change", "ebFeeDescription", "Hardship Discount", "ebFeeCode", "DSC-01");
			job.Post("ebQtyDecVal", "change", "ebQtyDecVal", "10");
			object before = Db.Scalar("SELECT COUNT(*) FROM Fee");
			job.Click("btnSave", "ddbWaive", "None");
			// Answering No to the prompt raised by the save makes its callback drop the save, so
			// no fee row is added and the prompt is gone.
			job.Answer("No");
			Assert.Equal(before, Db.Scalar("SELECT COUNT(*) FROM Fee"));
			Assert.DoesNotContain("Do you wish to continue", job.Html);
		}
	}
}
