/*
 * Drives the fee recalculation applet and its batch task configuration applet by posting clicks
 * against a fresh database copy, then checks ledger sums and stored totals. Balance adds every
 * Fee-ledger transaction amount for one fee key, so each assertion reads the net effect of what
 * the applet posted rather than a single row.
 */
using Welririx.UI.Web;
using Xunit;

namespace Welririx.CDR.Tests
{
	public class RecalculateTests : TestDatabase
	{
		private static decimal Balance(int fee) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Fee' AND ApplicationFeeKey = @p0", fee)); }

		[Fact]
		public void RecalculatingTakesTheFeeTypesCurrentValue()
		{
			Db.Execute("UPDATE FeeType SET Value = @p0 WHERE FeeTypeKey = 10", 150m);
			JobDriver job = JobDriver.Start("CaseFeeRecalculateApplet", 3);
			job.Click("btnRecalculate");
			// A click with no grid selection keeps the job open with a message, so the next click
			// can still select fee 20 on the same job.
			Assert.Contains("There are no selected fees", job.Html);
			job.Click("btnRecalculate", "gFeeRecalcGrid$sel", "20");
			Assert.NotNull(job.Closed);
			Assert.Equal(150m, Balance(20));
			// Only fee 20 was selected, so fee 21 keeps its balance of 60.
			Assert.Equal(60m, Balance(21));
			Assert.Equal(150m, Db.GetDecimal(Db.Scalar("SELECT TotalAmount FROM Fee WHERE ApplicationFeeKey = 20")));
		}

		[Fact]
		public void RecalculatingKeepsTheFeesOwnQuantity()
		{
			JobDriver.Start("CaseFeeRecalculateApplet", 2).Click("btnRecalculate", "gFeeRecalcGrid$sel", "11");
			Assert.Equal(150m, Balance(11));
			Db.Execute("UPDATE FeeType SET Value = @p0 WHERE FeeTypeKey = 3", 80m);
			JobDriver.Start("CaseFeeRecalculateApplet", 2).Click("btnRecalculate", "gFeeRecalcGrid$sel", "11");
			// The asserted 160 matches the new value of 80 times a quantity of 2, so the fee's own
			// quantity is reused.
			Assert.Equal(160m, Balance(11));
		}

		/// <summary>
		/// An empty config string opens the task with no saved settings, while passing the XML it
		/// produced reopens it with those settings.
		/// </summary>
		private static JobDriver StartTask(string config)
		{
			var job = new JobDriver();
			job.Follow(job.Runtime.StartTask("Welririx.CDR.CodeEnforcement.CaseRecalculateFeeTaskControlApplet", config));
			return job;
		}

		[Fact]
		public void BatchSettingsRoundTripThroughTheConfigurationXml()
		{
			JobDriver job = StartTask("");
			foreach (string key in new[] { "2", "10" })
			{
				// Each add click posts a record count of 0 and opens the fee type picker, and the
				// select click then picks keys 2 and 10 in turn.
				job.Click("uccTask_btnFeeTypeAdd", "uccTask_ebNumOfRec", "0");
				job.Click("btnSelect", "gFeeDescription$sel", key);
			}
			Assert.Contains("Zoning Review Fee", job.Html);
			job.Click("btnTaskOK", "uccTask_ebNumOfRec", "25");
			string xml = ((ITaskApplet)job.Applet).TaskConfig;
			Assert.Contains("25", xml);
			// Selected fee type keys are written with an underscore after each, so "2_10_" shows
			// both in order.
			Assert.Contains("2_10_", xml);

			JobDriver reopened = StartTask(xml);
			Assert.Contains("Inspection Fee", reopened.Html);
			Assert.Contains("Zoning Review Fee", reopened.Html);
			Assert.Contains("value=\"25\"", reopened.Html);
			reopened.Post("uccTask_gFeeDescription", "deleterow", "uccTask_gFeeDescription$sel", "2", "uccTask_ebNumOfRec", "25");
			Assert.DoesNotContain("Inspection Fee", reopened.Html);
		}
	}
}
