// Stand-in for the maker's sign-in and access-rights service (Welririx.Core.AccessControl) and
// for its configuration store (CDRConfig): users, passwords, supervisor flags and rights are
// rows of the database; the current user is the "CurrentUser" setting. No licence is sold here.
using System;
using System.Data;
using Welririx.Core.Data;

namespace Welririx.Core.AccessControl
{
	[Serializable]
	public class Employee
	{
		public string UserName { get; set; }
		public bool IsSupervisor { get; set; }
	}

	[Serializable]
	public class UserInfo
	{
		public UserContext Owner { get; set; }
	}

	public interface IAccessUser
	{
		string UserName { get; set; }
		Employee Employee { get; }
		Result Load();
		Result ComparePassword(string password, ref bool match);
		bool HaveAccRight(string path);
	}

	/// <summary>A user row: name, password, supervisor flag and access rights.</summary>
	[Serializable]
	public class AccessUser : IAccessUser
	{
		public static string ClassName = "Welririx.Core.AccessControl.AccessUser";

		private string m_Password;
		private bool m_Loaded;

		public AccessUser() { UserName = ""; Employee = new Employee(); }

		public string UserName { get; set; }
		public Employee Employee { get; private set; }

		public Result Load()
		{
			DataTable t = DataProvider.Instance.Query("SELECT UserName, Password, IsSupervisor FROM AppUser WHERE UserName = @p0", (UserName ?? "").Trim());
			m_Loaded = t.Rows.Count == 1;
			if (!m_Loaded)
			{
				Employee = new Employee();
				return Result.NoDataFound;
			}
			m_Password = Convert.ToString(t.Rows[0]["Password"]);
			Employee = new Employee { UserName = UserName.Trim(), IsSupervisor = Convert.ToInt32(t.Rows[0]["IsSupervisor"]) != 0 };
			return Result.Success;
		}

		/// <summary>Sets match to whether the password is the loaded user's.</summary>
		public Result ComparePassword(string password, ref bool match)
		{
			if (!m_Loaded && !Load().IsSuccess)
			{
				match = false;
				return Result.Success;
			}
			match = m_Password == (password ?? "");
			return Result.Success;
		}

		public bool HaveAccRight(string path)
		{
			return UserContext.HasRight(UserName, path);
		}
	}

	/// <summary>The signed-in user of a request.</summary>
	[Serializable]
	public class UserContext
	{
		public UserContext(string userName)
		{
			UserName = userName ?? "";
			UserInfo = new UserInfo { Owner = this };
			Employee = new Employee { UserName = UserName };
		}

		public static UserContext FromSettings()
		{
			return new UserContext(ServerApplication.GetSetting("CurrentUser"));
		}

		public string UserName { get; private set; }
		public Employee Employee { get; private set; }
		public UserInfo UserInfo { get; private set; }

		/// <summary>Server licences are sold separately; none is held here.</summary>
		public bool HasPurchasedServerLicense(string license)
		{
			return false;
		}

		public bool HasAccess(string[] path)
		{
			return HasRight(UserName, string.Join("/", path));
		}

		internal static bool HasRight(string user, string path)
		{
			object n = DataProvider.Instance.Scalar("SELECT COUNT(*) FROM UserRight WHERE UserName = @p0 AND RightPath = @p1", (user ?? "").Trim(), path);
			return Convert.ToInt32(n) > 0;
		}
	}
}

namespace Welririx.Core.ConfigurationNew.Derived.CDR
{
	/// <summary>The CDR settings, read from the "CDR.*" settings.</summary>
	public class CDRConfig
	{
		private static bool Flag(string name)
		{
			bool b;
			return bool.TryParse(ServerApplication.GetSetting("CDR." + name), out b) && b;
		}

		public bool RefundFeeRequiresApproval(Enum family) { return Flag("RefundFeeRequiresApproval"); }
		public bool RefundOverpaymentsRequiresApproval(Enum family) { return Flag("RefundOverpaymentsRequiresApproval"); }
		public bool PayWithEscrowRequiresApproval(Enum family) { return Flag("PayWithEscrowRequiresApproval"); }
	}
}
