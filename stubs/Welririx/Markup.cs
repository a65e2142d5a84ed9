// Stand-in for the maker's view loader (Welririx.UI.Web): reads a page's or user control's
// markup into a tree of the Welririx controls, gives each control its key on the page, and
// moves values between controls and bound component properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>The root of a page's controls, with the page's title.</summary>
	public class MarkupRoot : PlaceHolder
	{
		public string Title { get; set; }
	}

	public static class MarkupReader
	{
		private static readonly Regex Token = new Regex(
			@"<%--.*?--%>|<%@.*?%>|<title>(?<title>.*?)</title>|<wx:(?<open>\w+)(?<attrs>(?:\s+[\w:.\-]+\s*=\s*""[^""]*"")*)\s*(?<self>/?)>|</wx:(?<close>\w+)\s*>",
			RegexOptions.Singleline | RegexOptions.IgnoreCase);
		private static readonly Regex Attribute = new Regex(@"([\w:.\-]+)\s*=\s*""([^""]*)""");

		/// <summary>The key of a control's value: its ID, after the ID of the container it was swapped into.</summary>
		public static string KeyOf(Control c)
		{
			string prefix = "";
			for (Control p = c.Parent; p != null; p = p.Parent)
				if (p is UserControlContainer && p.ID != null) { prefix = p.ID + "_" + prefix; }
			return prefix + c.ID;
		}

		public static Control Find(Control root, Func<Control, bool> match)
		{
			foreach (Control c in All(root))
				if (c.ID != null && match(c)) return c;
			return null;
		}

		/// <summary>The control whose key is id, else the one whose ID is id.</summary>
		public static Control FindByKeyOrId(Control root, string id)
		{
			return id == null ? null : Find(root, c => KeyOf(c) == id) ?? Find(root, c => c.ID == id);
		}

		public static IEnumerable<Control> All(Control root)
		{
			foreach (Control c in root.Controls)
			{
				yield return c;
				foreach (Control d in All(c)) yield return d;
			}
		}

		public static MarkupRoot Read(string file)
		{
			var root = new MarkupRoot { Title = "" };
			var stack = new Stack<object>();
			stack.Push(root);
			string text = File.ReadAllText(file);
			int at = 0;
			foreach (Match m in Token.Matches(text))
			{
				AddLiteral(stack.Peek(), text.Substring(at, m.Index - at));
				at = m.Index + m.Length;
				if (m.Groups["title"].Success) root.Title = m.Groups["title"].Value.Trim();
				else if (m.Groups["open"].Success)
				{
					object item = Create(m.Groups["open"].Value, m.Groups["attrs"].Value);
					AddChild(stack.Peek(), item);
					if (m.Groups["self"].Value != "/") stack.Push(item);
				}
				else if (m.Groups["close"].Success && stack.Count > 1) stack.Pop();
			}
			AddLiteral(stack.Peek(), text.Substring(at));
			return root;
		}

		private static void AddLiteral(object parent, string text)
		{
			var control = parent as Control;
			if (text.Length > 0 && control != null && !(control is Grid || control is DropDownBox || control is NavigationBar))
				control.Controls.Add(new LiteralControl(text));
		}

		private static object Create(string typeName, string attrs)
		{
			Type t = typeof(Grid).Assembly.GetType("Welririx.UI.Web.Controls." + typeName, true, true);
			object item = Activator.CreateInstance(t);
			foreach (Match a in Attribute.Matches(attrs))
			{
				string name = a.Groups[1].Value, value = System.Web.HttpUtility.HtmlDecode(a.Groups[2].Value);
				if (name.Equals("runat", StringComparison.OrdinalIgnoreCase)) continue;
				PropertyInfo p = t.GetProperties().Where(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && x.CanWrite)
					.OrderBy(x => x.DeclaringType == t ? 0 : 1).FirstOrDefault();
				if (p != null)
					p.SetValue(item, p.PropertyType == typeof(string) ? value : TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString(value), null);
				else if (item is WebControl)
					((WebControl)item).Attributes[name] = value;
			}
			return item;
		}

		private static void AddChild(object parent, object item)
		{
			if (parent is Grid && item is GridColumn) ((Grid)parent).Columns.Add((GridColumn)item);
			else if (parent is DropDownBox && item is DropDownItem) ((DropDownBox)parent).Items.Add((DropDownItem)item);
			else if (parent is NavigationBar && item is Controls.Button) ((NavigationBar)parent).AddButton((Controls.Button)item);
			else if (parent is Control && item is Control) ((Control)parent).Controls.Add((Control)item);
		}
	}

	/// <summary>Reads and writes bound component properties ("CompListId.Property.Path") and converts values.</summary>
	public static class Binder
	{
		private static PropertyInfo Property(object obj, string name)
		{
			if (obj == null) return null;
			return obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Where(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && p.GetIndexParameters().Length == 0)
				.OrderBy(p => p.DeclaringType == obj.GetType() ? 0 : 1).FirstOrDefault();
		}

		public static object ReadPath(object obj, IEnumerable<string> path)
		{
			foreach (string name in path)
			{
				PropertyInfo p = Property(obj, name);
				if (p == null) return null;
				obj = p.GetValue(obj, null);
			}
			return obj;
		}

		public static object Read(VisualApplet applet, string bind)
		{
			if (string.IsNullOrEmpty(bind)) return null;
			string[] path = bind.Split('.');
			return ReadPath(applet.CompList.GetByID(path[0]), path.Skip(1));
		}

		/// <summary>A property path of a grid row's element; a leading type name may be dropped.</summary>
		public static object ReadElement(object element, string bind)
		{
			if (string.IsNullOrEmpty(bind) || element == null) return null;
			string[] path = bind.Split('.');
			if (path.Length > 1 && Property(element, path[0]) == null) path = path.Skip(1).ToArray();
			return ReadPath(element, path);
		}

		public static bool Write(VisualApplet applet, string bind, object value)
		{
			if (string.IsNullOrEmpty(bind)) return false;
			string[] path = bind.Split('.');
			object owner = ReadPath(applet.CompList.GetByID(path[0]), path.Skip(1).Take(path.Length - 2));
			PropertyInfo p = path.Length > 1 ? Property(owner, path[path.Length - 1]) : null;
			if (p == null || !p.CanWrite) return false;
			p.SetValue(owner, ConvertTo(value, p.PropertyType), null);
			return true;
		}

		/// <summary>Sets a property path of a grid row's element.</summary>
		public static bool WriteElement(object element, string bind, object value)
		{
			if (string.IsNullOrEmpty(bind) || element == null) return false;
			string[] path = bind.Split('.');
			if (path.Length > 1 && Property(element, path[0]) == null) path = path.Skip(1).ToArray();
			object owner = ReadPath(element, path.Take(path.Length - 1));
			PropertyInfo p = Property(owner, path[path.Length - 1]);
			if (p == null || !p.CanWrite) return false;
			p.SetValue(owner, ConvertTo(value, p.PropertyType), null);
			return true;
		}

		public static object ConvertTo(object value, Type type)
		{
			if (value is DBNull) value = null;
			if (value == null) return type == typeof(string) ? "" : (type.IsValueType ? Activator.CreateInstance(type) : null);
			if (type.IsInstanceOfType(value)) return value;
			string s = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
			if (type.IsEnum) return value is string ? Enum.Parse(type, s, true) : Enum.ToObject(type, value);
			if (type == typeof(bool) && value is string) return s == "on" || s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("yes", StringComparison.OrdinalIgnoreCase);
			if (type == typeof(string)) return s;
			if (value is string)
			{
				if (s.Length == 0) return Activator.CreateInstance(type);
				if (type == typeof(decimal)) return decimal.Parse(s.Replace("$", ""), NumberStyles.Number, CultureInfo.InvariantCulture);
				if (type == typeof(DateTime)) return DateTime.Parse(s, CultureInfo.InvariantCulture);
			}
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		public static string Format(object value, EditBox.TextFormats format)
		{
			if (value == null || value is DBNull) return "";
			decimal number;
			if (value is string && (format == EditBox.TextFormats.Currency || format == EditBox.TextFormats.Decimal)
				&& decimal.TryParse((string)value, NumberStyles.Number, CultureInfo.InvariantCulture, out number)) value = number;
			if (value is decimal || value is double || value is float)
				return format == EditBox.TextFormats.Integer ? Convert.ToDecimal(value).ToString("0", CultureInfo.InvariantCulture)
					: Convert.ToDecimal(value).ToString(format == EditBox.TextFormats.Currency || format == EditBox.TextFormats.Decimal || value is decimal ? "0.00" : "0.####", CultureInfo.InvariantCulture);
			if (value is DateTime)
			{
				var d = (DateTime)value;
				return d == DateTime.MinValue ? "" : d.ToString(d.TimeOfDay == TimeSpan.Zero || format == EditBox.TextFormats.Date ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>The typed value of posted text by the box's format; false when it does not parse.</summary>
		public static bool TryParse(string text, EditBox.TextFormats format, out object value)
		{
			text = (text ?? "").Trim();
			value = text;
			try
			{
				switch (format)
				{
					case EditBox.TextFormats.Currency:
					case EditBox.TextFormats.Decimal: value = ConvertTo(text, typeof(decimal)); break;
					case EditBox.TextFormats.Integer: value = text.Length == 0 ? 0 : int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); break;
					case EditBox.TextFormats.Date: value = ConvertTo(text, typeof(DateTime)); break;
				}
				return true;
			}
			catch (FormatException) { return false; }
			catch (OverflowException) { return false; }
		}
	}
}
