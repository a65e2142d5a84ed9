/*
 * Loads business objects directly from the test database, without the web jobs, and checks the
 * query methods of Case, Application, Fee, FeePayment and FeeType against known rows. Most tests
 * load case 2 as the clerk through LoadCase. Keys then compares one key column of the returned
 * table, so both which rows come back and their order matter. Each query is called with a
 * CDRProductFamily flag set, which differs from test to test.
 */
using System.Data;
using System.Linq;
using Welririx.CDR.CodeEnforcement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Xunit;

namespace Welririx.CDR.Tests
{
	public class DataTests : TestDatabase
	{
		private static Case LoadCase(int key)
		{
			// LoadCase fails the test at once if the load does not succeed, so later assertions
			// never run on an unloaded case.
			var c = new Case { CaseKey = key, CurrentUser = Clerk };
			Assert.True(c.LoadByKey().IsSuccess);
			return c;
		}

		/// <summary>
		/// Projects one integer column of every row, in row order; the unboxing cast throws if the
		/// column holds another type.
		/// </summary>
		private static int[] Keys(DataTable t, string column) { return t.Rows.Cast<DataRow>().Select(r => (int)r[column]).ToArray(); }

		[Fact]
		public void CaseLoadsItsApplicationTypeStatusContactsAndTotals()
		{
			Case c = LoadCase(2);
			Assert.Equal("CE-2026-0001", c.CaseNumber);
			Assert.Equal("Property Maintenance", c.CaseType.CaseType);
			Assert.Equal("OPEN", c.CaseInfoStatus.Code);
			Assert.Equal(2, c.Application.ApplicationKey);
			// Contacts come back in key order, 2 then 3, with Ann M. Lee first.
			Assert.Equal(new[] { 2, 3 }, c.Contacts.Select(x => x.CaseContactKey).ToArray());
			Assert.Equal("Ann M. Lee", c.Contacts[0].Name);
			Assert.Equal(40m, c.Application.TotalOverpayments);
			Assert.Equal(500m, c.Application.TotalDeposits);
			Assert.Equal(625m, c.Application.TotalUnpaidFees);
			decimal credit = 0m;
			// GetOverpaymentBalance writes into the ref argument and reports the credit as
			// negative, the opposite sign to TotalOverpayments.
			c.Application.GetOverpaymentBalance(ref credit, CDRProductFamily.Fee);
			Assert.Equal(-40m, credit);
		}

		[Fact]
		public void KeysOfOneLoadNothing()
		{
			// A key of 1 gives IsNoDataFound rather than a failure for each type, and so does an
			// unused case number looked up by LoadByID.
			Assert.True(new Case { CaseKey = 1 }.LoadByKey().IsNoDataFound);
			Assert.True(new Fee { ApplicationFeeKey = 1 }.LoadByKey().IsNoDataFound);
			Assert.True(new FeePayment { PaymentKey = 1 }.LoadByKey().IsNoDataFound);
			Assert.True(new Case { CaseNumber = "CE-0000-0000" }.LoadByID().IsNoDataFound);
		}

		[Fact]
		public void AFeesBalanceIsWhatItChargesLessWhatPaidIt()
		{
			// Fee 14 charged 100 and was paid 100, leaving a balance of 0 and status Paid, while
			// fee 11 still owes 150 and is Open.
			var paid = new Fee { ApplicationFeeKey = 14 };
			paid.LoadByKey();
			Assert.Equal(100m, paid.TotalCharged);
			Assert.Equal(100m, paid.TotalPaidAmount);
			Assert.Equal(0m, paid.Balance);
			Assert.Equal(FeeStatus.Paid, paid.FeeStatus);

			var open = new Fee { ApplicationFeeKey = 11 };
			open.LoadByKey();
			Assert.Equal(150m, open.Balance);
			Assert.Equal(FeeStatus.Open, open.FeeStatus);
			Assert.Equal("Reinspection Fee", ((FeeType)open.FeeTypeVersion.FeeType).FeeDescription);
			Assert.True(open.FeeTypeVersion.UseMinimumFeeAmount);
		}

		[Fact]
		public void AtCostFeesAreListedApartAndPaidFromTheDeposits()
		{
			Case c = LoadCase(2);
			DataSet ds;
			// GetUnpaidFees returns fees 10, 11, 12 and 15 but not the at-cost fee 16. After
			// GetUnpaidAtCostFees fills the same DataSet by ref, table 0 holds only fee 16.
			c.Application.GetUnpaidFees(out ds, CDRProductFamily.Fee);
			Assert.Equal(new[] { 10, 11, 12, 15 }, Keys(ds.Tables[0], "Fee.ApplicationFeeKey"));
			c.Application.GetUnpaidAtCostFees(ref ds, CDRProductFamily.Fee);
			Assert.Equal(new[] { 16 }, Keys(ds.Tables[0], "Fee.ApplicationFeeKey"));

			var fees = new ComponentList();
			fees.Add(new Fee { ApplicationFeeKey = 16 }, "16");
			// Paying at-cost fee 16 for contact 3 takes 300 from the deposits, 500 down to 200.
			// The 300 counts as TotalPaidAtCost, not TotalPaidAmount.
			Assert.True(c.PaySelectedAtCostFees(new CaseContact { CaseContactKey = 3 }, fees).IsSuccess);
			var atCost = new Fee { ApplicationFeeKey = 16 };
			atCost.LoadByKey();
			Assert.Equal(300m, atCost.TotalPaidAtCost);
			Assert.Equal(0m, atCost.TotalPaidAmount);
			Assert.Equal(200m, c.Application.TotalDeposits);
		}

		[Fact]
		public void PaymentQueriesSplitAwaitingFromPaid()
		{
			Case c = LoadCase(2);
			DataSetPager awaiting, paid;
			c.Application.GetAwaitingFeePayments(out awaiting, CDRProductFamily.CE);
			c.Application.GetPaidFeePayments(out paid, CDRProductFamily.COD | CDRProductFamily.Shared);
			// Awaiting and paid payments come from separate queries: payment 20 is awaiting, while
			// 21 and 22 are paid.
			Assert.Equal(new[] { 20 }, Keys(awaiting.Tables[0].Table, "FeePayment.PaymentKey"));
			Assert.Equal(new[] { 21, 22 }, Keys(paid.Tables[0].Table, "FeePayment.PaymentKey"));

			DataSet feesPaid;
			new FeePayment { PaymentKey = 24 }.GetFeesPaidByPaymentKey(out feesPaid);
			// Each row of fees paid by payment 24 holds the fee key, the description, a budget
			// number and the amount paid as a negative; the second row's amount is -400.
			Assert.Equal(new object[] { 23, "Cleanup Deposit", "200-2210", -250m }, feesPaid.Tables[0].Rows[0].ItemArray);
			Assert.Equal(-400m, feesPaid.Tables[0].Rows[1][3]);
		}

		[Fact]
		public void WaivableAndPaidFeeQueries()
		{
			Case c = LoadCase(2);
			DataSetPager waivable;
			c.Application.GetWaivableFees(out waivable, CDRProductFamily.CodeEnforcement);
			// Waivable fees are 10, 11 and 12, which is the unpaid list without 15; the paid list
			// is 13, 14 and 17.
			Assert.Equal(new[] { 10, 11, 12 }, Keys(waivable.Tables[0].Table, "Fee.ApplicationFeeKey"));
			DataSet paid;
			c.Application.GetPaidFees(out paid, CDRProductFamily.Case);
			Assert.Equal(new[] { 13, 14, 17 }, Keys(paid.Tables[0], "Fee.ApplicationFeeKey"));
		}

		[Fact]
		public void BalancesByEitherIndexScheme()
		{
			Case c = LoadCase(2);
			// Both arrays are sized by the COUNT member of the index enum and read by enum
			// position; the test checks only the slots its flags ask for.
			var balances = new decimal[(int)BalancesIndices.COUNT];
			var keys = new int[(int)BalancesIndices.COUNT];
			// Fee 11 goes in the Fee slot of keys, and its 150 balance comes back in the
			// TotalAmount slot.
			keys[(int)BalancesIndices.Fee] = 11;
			c.Application.GetAllBalances(balances, APFeeBalanceFlags.Fee | APFeeBalanceFlags.TotalAllFees | APFeeBalanceFlags.TotalAmount, keys, CDRProductFamily.Fee);
			Assert.Equal(150m, balances[(int)BalancesIndices.TotalAmount]);

			var selected = new decimal[(int)APFeeBalances.COUNT];
			var feeKeys = new int[(int)APFeeBalances.COUNT];
			// The second scheme indexes by APFeeBalances; selected fee 13 is paid, so its balance
			// is 0.
			feeKeys[(int)APFeeBalances.SelectedFees] = 13;
			c.Application.GetAllBalances(selected, APFeeBalanceFlags.For_Selected_Fees | APFeeBalanceFlags.Include_Discount_Fees | APFeeBalanceFlags.Ignore_Refunds, feeKeys, CDRProductFamily.Case);
			Assert.Equal(0m, selected[(int)APFeeBalances.SelectedFees]);
		}

		[Fact]
		public void FeeTypesMatchDescriptionCodeAndCaseType()
		{
			// The lower-case description still finds fee type key 2 under case type 2, while the
			// same search under case type 3 finds nothing.
			var ft = new FeeType { FeeDescription = "inspection fee", FeeCode = "INSP-01" };
			ft.CaseType.CaseTypeKey = 2;
			DataSetPager types;
			Assert.False(ft.GetFeeTypes(out types).IsNoDataFound);
			Assert.Equal(2, types.Tables[0].Rows[0]["APCASEFEETYPEKEY"]);
			ft.CaseType.CaseTypeKey = 3;
			Assert.True(ft.GetFeeTypes(out types).IsNoDataFound);
		}
	}
}
