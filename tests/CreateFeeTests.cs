/*
 * Tests fee creation both through the CaseFeeCreateApplet job and by calling Case.AddFee directly.
 * Typing a fee code or picking a popup row loads a fee type, which fills the value and total;
 * changing the quantity recomputes the total. Saving writes a Fee row and a transaction for the
 * same amount. An invalid group or type is refused and writes nothing, and a credit beyond the
 * unpaid total is saved only after confirmation; FeeCount shows this by counting rows before and
 * after.
 */
using Welririx.CDR.CodeEnforcement;
using Welririx.Core;
using Xunit;

namespace Welririx.CDR.Tests
{
	public class CreateFeeTests : TestDatabase
	{
		private static long FeeCount(int app) { return (long)Db.Scalar("SELECT COUNT(*) FROM Fee WHERE ApplicationKey = @p0", app); }

		[Fact]
		public void TypedFeeTypeFillsTheAmountsAndSaveAddsTheUnpaidFee()
		{
			JobDriver job = JobDriver.Start("CaseFeeCreateApplet", 3);
			job.Post("ebFeeCode", "change", "ebFeeDescription", "Zoning Review Fee", "ebFeeCode", "ZON-01");
			// ZON-01 loads a total of 120 at quantity 1; changing the quantity to 2 recomputes it
			// to 240.
			Assert.Contains("value=\"120.00\"", job.Html);
			job.Post("ebQtyDecVal", "change", "ebQtyDecVal", "2");
			Assert.Contains("value=\"240.00\"", job.Html);

			job.Click("btnSave", "hcComments", "Second review", "ddbWaive", "None");
			Assert.Contains("The fee was saved successfully", job.Html);
			// Reads the newest fee on application 3 with its total, its comments and the sum of
			// all its transactions. The sum equals the 240 total because nothing has paid it yet.
			var fee = Db.Query("SELECT f.TotalAmount, f.Comments, (SELECT SUM(Amount) FROM FeeTransaction x WHERE x.ApplicationFeeKey = f.ApplicationFeeKey) AS Balance "
				+ "FROM Fee f WHERE f.ApplicationKey = 3 ORDER BY f.ApplicationFeeKey DESC LIMIT 1").Rows[0];
			Assert.Equal(240m, Db.GetDecimal(fee["TotalAmount"]));
			Assert.Equal(240m, Db.GetDecimal(fee["Balance"]));
			Assert.Equal("Second review", fee["Comments"]);
		}

		[Fact]
		public void PopupAndGroupSearchFillTheFeeType()
		{
			JobDriver job = JobDriver.Start("CaseFeeCreateApplet", 2);
			// The popup lists fee types matching the typed description. Selecting a row copies
			// Permit Fee and its 200 total onto the Fee component as well as onto the page.
			job.Click("tbFeeDescPopup", "ebFeeDescription", "Permit");
			Assert.Contains("Fee Description", job.Html);
			Assert.Contains("PRM-01", job.Html);
			job.Click("btnSelect", "gFeeDescription$sel", "5");
			Assert.Contains("value=\"Permit Fee\"", job.Html);
			Assert.Equal("Permit Fee", ((Fee)job.Applet.CompList.GetByID("Fee")).FeeDescription);
			Assert.Equal(200m, ((Fee)job.Applet.CompList.GetByID("Fee")).TotalAmount);

			// A lookup post on the group box opens a search grid, and selecting ADMIN sets
			// FeeGroup on the component.
			job.Post("ebFeeGroup", "lookup");
			Assert.Contains("INSP", job.Html);
			job.Click("btnSelect", "gSearch$sel", "ADMIN");
			Assert.Equal("ADMIN", ((Fee)job.Applet.CompList.GetByID("Fee")).FeeGroup);
			Assert.Contains("value=\"ADMIN\"", job.Html);
		}

		[Fact]
		public void AddFeeRefusesUnknownGroupUnknownTypeAndMismatch()
		{
			var c = new Case { CaseKey = 2 };
			c.LoadByKey();
			long before = FeeCount(2);
			// Each call returns its own result code and adds no row. The cases are an unknown
			// group, an unknown description, and a known description given under the wrong group.
			Assert.Equal(2287992L, c.AddFee(new Fee { FeeGroup = "NOPE", FeeDescription = "Inspection Fee", TotalAmount = 1m }, "INSP-01").Code);
			Assert.Equal(2287993L, c.AddFee(new Fee { FeeGroup = "INSP", FeeDescription = "No Such Fee", TotalAmount = 1m }, "X-1").Code);
			Assert.Equal(2287991L, c.AddFee(new Fee { FeeGroup = "ADMIN", FeeDescription = "Inspection Fee", TotalAmount = 1m }, "INSP-01").Code);
			Assert.Equal(before, FeeCount(2));
		}

		[Fact]
		public void UnknownGroupShowsItsMessageAndSavesNothing()
		{
			JobDriver job = JobDriver.Start("CaseFeeCreateApplet", 2);
			job.Post("ebFeeCode", "change", "ebFeeDescription", "Inspection Fee", "ebFeeCode", "INSP-01");
			long before = FeeCount(2);
			// The group posted at save replaces the loaded one. NOPE is refused with a message,
			// and the count of fees does not change.
			job.Click("btnSave", "ebFeeGroup", "NOPE", "ddbWaive", "None");
			Assert.Contains("Invalid value for Fee Group", job.Html);
			Assert.Equal(before, FeeCount(2));
		}

		[Fact]
		public void MinimumAppliesWhenValueTimesQuantityIsBelowIt()
		{
			JobDriver job = JobDriver.Start("CaseFeeCreateApplet", 3);
			job.Post("ebFeeCode", "change", "ebFeeDescription", "Site Visit Fee", "ebFeeCode", "INSP-03");
			// Site Visit Fee loads with a total of 60. Total is then called directly on fee type
			// 14, where 10 at quantity 1 comes out raised to 40.
			Assert.Equal(60m, ((Fee)job.Applet.CompList.GetByID("Fee")).TotalAmount);
			var type = new FeeType { FeeTypeKey = 14 };
			type.LoadByKey();
			Assert.Equal(40m, type.Total(10m, 1));
			Assert.Equal(240m, type.Total(60m, 5));
		}

		[Fact]
		public void ACreditBeyondTheUnpaidTotalAsksFirstAndYesAddsIt()
		{
			JobDriver job = JobDriver.Start("CaseFeeCreateApplet", 4);
			// At quantity 10, the Hardship Discount credit is more than case 4's unpaid total.
			// Save and Close therefore asks first and writes nothing; only the Yes answer adds the
			// fee and closes the job.
			job.Post("ebFeeCode", "change", "ebFeeDescription", "Hardship Discount", "ebFeeCode", "DSC-01");
			job.Post("ebQtyDecVal", "change", "ebQtyDecVal", "10");
			long before = FeeCount(4);
			job.Click("btnSaveClose", "ddbWaive", "None");
			Assert.Contains("Do you wish to continue", job.Html);
			Assert.Equal(before, FeeCount(4));
			job.Answer("Yes");
			Assert.Equal(before + 1, FeeCount(4));
			Assert.NotNull(job.Closed);
		}
	}
}
