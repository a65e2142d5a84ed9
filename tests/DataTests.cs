using System.Data;
using Welririx.CDR.CodeEnforcement;
using Welririx.Core;
using Xunit;

namespace Welririx.CDR.Tests
{
	public class DataTests : TestDatabase
	{
		private static Case LoadCase(int key)
		{
			var c = new Case { CaseKey = key, CurrentUser = Clerk };
			Assert.True(c.LoadByKey().IsSuccess);
			return c;
		}

		[Fact]
		public void CaseLoadsItsApplicationTypeStatusAndTotals()
		{
			Case c = LoadCase(2);
			Assert.Equal("CE-2026-0001", c.CaseNumber);
			Assert.Equal("Property Maintenance", c.CaseType.CaseType);
			Assert.Equal("OPEN", c.CaseInfoStatus.Code);
			Assert.Equal(2, c.Application.ApplicationKey);
			Assert.Equal(40m, c.Application.TotalOverpayments);
			Assert.Equal(500m, c.Application.TotalDeposits);
			Assert.Equal(625m, c.Application.TotalUnpaidFees);
			decimal credit = 0m;
			c.Application.GetOverpaymentBalance(ref credit, CDRProductFamily.Fee);
			Assert.Equal(-40m, credit);
		}
	}
}
