/*
 * Gives each test a fresh database: the constructor points the settings at the data scripts, sets
 * the current user to clerk and turns on three approval flags, builds a pristine database the
 * first time, then copies it to a new file that becomes the test's database. Parallel test runs
 * are off for the assembly, since every constructor rewrites the same shared settings.
 */
using System;
using System.IO;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CDR.Tests
{
	/// <summary>Points the settings at a fresh copy of the sample database for each test.</summary>
	public abstract class TestDatabase
	{
		/// <summary>
		/// Set by the first constructor to run; later constructors copy this file instead of
		/// rebuilding it.
		/// </summary>
		private static string s_Pristine;

		public static string SourceRoot
		{
			get
			{
				// Walks up from the test binaries until a folder holds src/App_Data; if none does,
				// GetDirectoryName reaches null and Path.Combine throws.
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(dir, "src", "App_Data"))) dir = Path.GetDirectoryName(dir);
				return Path.Combine(dir, "src");
			}
		}

		protected TestDatabase()
		{
			string temp = Path.Combine(Path.GetTempPath(), "welririx-tests");
			Directory.CreateDirectory(temp);
			ServerApplication.SetSetting("DataScripts", Path.Combine(SourceRoot, "App_Data"));
			ServerApplication.SetSetting("CurrentUser", "clerk");
			foreach (string flag in new[] { "RefundFeeRequiresApproval", "RefundOverpaymentsRequiresApproval", "PayWithEscrowRequiresApproval" })
				ServerApplication.SetSetting("CDR." + flag, "true");
			if (s_Pristine == null)
			{
				s_Pristine = Path.Combine(temp, "pristine-" + Guid.NewGuid().ToString("N") + ".db");
				ServerApplication.SetSetting("DatabaseFile", s_Pristine);
				DataProvider.EnsureDatabase();
			}
			string copy = Path.Combine(temp, Guid.NewGuid().ToString("N") + ".db");
			// Each test writes only to its own copy, so no test sees another test's changes.
			File.Copy(s_Pristine, copy);
			ServerApplication.SetSetting("DatabaseFile", copy);
		}

		protected static DataProvider Db { get { return DataProvider.Instance; } }
		protected static UserContext Clerk { get { return UserContext.FromSettings(); } }
	}
}
