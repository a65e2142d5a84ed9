// Stand-in for the maker's core framework (Welririx.Core): results, the server application
// (components by class name, settings, strings, configuration), conversions and defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;

namespace Welririx.Core
{
	public enum ResultSeverity { Success, Information, Warning, Error }

	/// <summary>Outcome of an operation: a code, a severity and a message; results add up.</summary>
	public class Result
	{
		public const long SuccessCode = 0;
		public const long NoDataFoundCode = 100;

		public Result() : this(SuccessCode, ResultSeverity.Success, "") { }
		public Result(long code, ResultSeverity severity, string message)
		{
			Code = code;
			Severity = severity;
			Message = message ?? "";
		}
		public Result(object source, long code, ResultSeverity severity, string message) : this(code, severity, message) { }

		public static Result Success { get { return new Result(); } }
		public static Result NoDataFound { get { return new Result(NoDataFoundCode, ResultSeverity.Information, "No data found"); } }

		public long Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Message { get; private set; }

		public bool IsSuccess { get { return Severity != ResultSeverity.Error; } }
		public bool HasFailed { get { return !IsSuccess; } }
		public bool IsNoDataFound { get { return Code == NoDataFoundCode; } }

		/// <summary>The more severe of the two wins; of equal severity, the later one.</summary>
		public static Result operator +(Result a, Result b)
		{
			if (a == null) return b ?? Success;
			if (b == null) return a;
			return b.Severity >= a.Severity ? b : a;
		}

		public void Assert(string message)
		{
			if (HasFailed)
				ServerApplication.LogEntry(message, this);
		}

		public override string ToString() { return Code + " " + Severity + " " + Message; }
	}

	/// <summary>Conversions that treat null, DBNull and text alike.</summary>
	public static class Converter
	{
		public static string CastToString(object value)
		{
			return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static int CastToInt(object value)
		{
			string s = CastToString(value).Trim();
			int i;
			if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
			decimal d;
			return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}
	}

	public static class EnumHelper
	{
		/// <summary>The value's [Description], or its name when it has none.</summary>
		public static string GetDescription(Enum value)
		{
			FieldInfo field = value.GetType().GetField(value.ToString());
			var attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
			return attr != null ? attr.Description : value.ToString();
		}
	}

	/// <summary>Looks up local strings in the string resources of the loaded assemblies.</summary>
	public class StringTable
	{
		public string LoadLocalString(string key, object owner)
		{
			string text = null;
			LoadLocalString(ref text, owner, key);
			return text;
		}

		public Result LoadLocalString(ref string text, object owner, string key)
		{
			Assembly first = owner == null ? null : (owner as Type ?? owner.GetType()).Assembly;
			foreach (Assembly asm in new[] { first }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null && !a.IsDynamic))
				foreach (string res in SafeResourceNames(asm).Where(n => n.EndsWith(".resources")))
				{
					string value = new ResourceManager(res.Substring(0, res.Length - ".resources".Length), asm).GetString(key);
					if (value != null) { text = value; return Result.Success; }
				}
			text = key;
			return Result.NoDataFound;
		}

		public void LoadStringFromResourceFile(ref string text, string key, string resFile)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
				if (SafeResourceNames(asm).Contains(resFile + ".resources"))
				{
					string value = new ResourceManager(resFile, asm).GetString(key);
					if (value != null) { text = value; return; }
				}
		}

		private static string[] SafeResourceNames(Assembly asm)
		{
			try { return asm.GetManifestResourceNames(); } catch { return new string[0]; }
		}
	}

	/// <summary>Configuration objects by name ("CDR").</summary>
	public class ConfigurationContext
	{
		public object GetConfig(string name)
		{
			return name == "CDR" ? new ConfigurationNew.Derived.CDR.CDRConfig() : null;
		}
	}

	/// <summary>The server application: settings, components by class name, strings and log.</summary>
	public static class ServerApplication
	{
		public const int NullDefaultInteger = -1;

		private static readonly Dictionary<string, string> m_Settings = new Dictionary<string, string>();

		public static StringTable Strings = new StringTable();
		public static ConfigurationContext ConfigContext = new ConfigurationContext();

		/// <summary>A setting: one set in code (tests) wins over the application's appSettings.</summary>
		public static string GetSetting(string name)
		{
			lock (m_Settings)
			{
				string value;
				if (m_Settings.TryGetValue(name, out value)) return value;
			}
			return ConfigurationManager.AppSettings[name];
		}

		public static void SetSetting(string name, string value)
		{
			lock (m_Settings) m_Settings[name] = value;
		}

		public static DateTime GetDateNow() { return DateTime.Now; }

		public static void LogEntry(string text, Result result)
		{
			Console.Error.WriteLine("[Welririx] " + text + ": " + result);
		}

		private static bool s_Loaded;

		/// <summary>Loads the application's assemblies: those ASP.NET builds with, else the ones beside this one.</summary>
		public static void LoadProjectAssemblies()
		{
			if (s_Loaded) return;
			s_Loaded = true;
			if (System.Web.Hosting.HostingEnvironment.IsHosted)
			{
				System.Web.Compilation.BuildManager.GetReferencedAssemblies();
				return;
			}
			foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Welririx*.dll"))
				try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (BadImageFormatException) { }
		}

		/// <summary>The class of that full name among the loaded assemblies.</summary>
		public static Type FindType(string className)
		{
			LoadProjectAssemblies();
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(className, false);
				if (t != null) return t;
			}
			return null;
		}

		/// <summary>The one concrete class among the loaded assemblies that implements T.</summary>
		public static Type FindImplementation(Type contract)
		{
			LoadProjectAssemblies();
			if (!contract.IsInterface && !contract.IsAbstract) return contract;
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				Type found = types.FirstOrDefault(t => t.IsClass && !t.IsAbstract && contract.IsAssignableFrom(t) && t.Namespace != null && t.Namespace.StartsWith("Welririx"));
				if (found != null) return found;
			}
			return null;
		}

		public static object NewComponent(string className, object user)
		{
			return NewComponent(className, null, user);
		}

		public static object NewComponent(string className, object parent, object user)
		{
			Type t = FindType(className);
			return t == null ? null : Create(t, user);
		}

		public static T NewComponent<T>(object user)
		{
			Type t = FindImplementation(typeof(T));
			return t == null ? default(T) : (T)Create(t, user);
		}

		private static object Create(Type t, object user)
		{
			object comp = Activator.CreateInstance(t);
			var bc = comp as BusinessComponent;
			if (bc != null) bc.CurrentUser = user as UserContext ?? (user is UserInfo ? ((UserInfo)user).Owner : bc.CurrentUser);
			return comp;
		}
	}
}

namespace Welririx.Core.Business
{
	public static class NullDefault
	{
		public static string StringDefault = "";
		public static decimal DecimalDefault = 0m;
	}

	public interface IComponent
	{
		object PrimaryKey { get; set; }
	}

	/// <summary>Base of the business components: the user it runs for and its data provider.</summary>
	[Serializable]
	public abstract class BusinessComponent : IComponent
	{
		public UserContext CurrentUser { get; set; }

		public abstract object PrimaryKey { get; set; }

		public Data.DataProvider GetProvider() { return Data.DataProvider.Instance; }

		public Result BeginTransaction(string name) { return GetProvider().BeginTransaction(name); }
		public Result CommitTransaction(string name) { return GetProvider().CommitTransaction(name); }
		public Result RollBackTransaction(string name) { return GetProvider().RollBackTransaction(name); }
	}

	/// <summary>Components by key, in the order they were added.</summary>
	[Serializable]
	public class ComponentList : IEnumerable
	{
		private readonly List<KeyValuePair<string, object>> m_Items = new List<KeyValuePair<string, object>>();

		public ComponentList() { }
		public ComponentList(object user) { }

		public int Count { get { return m_Items.Count; } }

		public int Add(object comp, string key)
		{
			int i = m_Items.FindIndex(p => p.Key == key);
			if (i >= 0) m_Items[i] = new KeyValuePair<string, object>(key, comp);
			else m_Items.Add(new KeyValuePair<string, object>(key, comp));
			return m_Items.Count;
		}

		public object GetByID(string key)
		{
			int i = m_Items.FindIndex(p => p.Key == key);
			return i >= 0 ? m_Items[i].Value : null;
		}

		public T GetById<T>(string key)
		{
			object o = GetByID(key);
			return o is T ? (T)o : default(T);
		}

		public void Remove(object comp, string key)
		{
			m_Items.RemoveAll(p => p.Key == key);
		}

		public void Clear() { m_Items.Clear(); }

		public List<object> ToList() { return m_Items.Select(p => p.Value).ToList(); }

		public IEnumerator GetEnumerator()
		{
			return m_Items.Select(p => (object)new DictionaryEntry(p.Key, p.Value)).ToList().GetEnumerator();
		}
	}
}
