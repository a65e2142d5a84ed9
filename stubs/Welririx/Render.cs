// Stand-in for the maker's page rendering and HTTP hosting (Welririx.UI.Web): HTML of an
// applet's page with its values, commands and message boxes; the start page that starts a job
// as a parent screen does; the handler and page base class that adapt HTTP to AppletRuntime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	internal static class Renderer
	{
		private const string Script = "<script>function wx(s,k,a){var f=document.forms[0];f.__source.value=s;f.__kind.value=k||'';f.__arg.value=a||'';f.submit();}</script>";

		private static string E(object text) { return HttpUtility.HtmlEncode(Convert.ToString(text)); }

		public static string Document(string title, string body)
		{
			return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + E(title) + "</title>"
				+ "<style>body{font-family:sans-serif;font-size:14px}fieldset{position:relative;margin:6px 0}table.grid{border-collapse:collapse}table.grid td,table.grid th{border:1px solid #999;padding:2px 6px}"
				+ ".msg{background:#ffe;border:1px solid #cc9;padding:6px;margin:6px 0}.err{color:#b00}label.cap{display:inline-block;min-width:160px}</style>"
				+ "</head><body>\n" + body + "\n" + Script + "</body></html>";
		}

		public static string MessagesOf(VisualApplet applet)
		{
			var sb = new StringBuilder();
			foreach (CmdShowMessageBox box in applet.MessageBoxes.ToList())
			{
				sb.Append("<div class=\"msg\" id=\"messageBox\">").Append(Lines(box.Text));
				if (box.Callback != null)
					foreach (CmdShowMessageBox.MessageBoxButton b in box.ShownButtons)
						sb.Append(" <button type=\"button\" onclick=\"wx('__msgbox','','" + b + "')\">" + b + "</button>");
				else applet.MessageBoxes.Remove(box);
				sb.Append("</div>\n");
			}
			return sb.ToString();
		}

		private static string Lines(string text) { return E(text).Replace("\r\n", "\n").Replace("\n", "<br/>"); }

		/// <summary>The page: the commands of this request applied, then every control with its value.</summary>
		public static string Page(VisualApplet applet, Control tree)
		{
			foreach (Grid g in MarkupReader.All(tree).OfType<Grid>().Where(g => g.State.Source != null)) g.State.Refresh(true);
			var view = new View { Applet = applet };
			foreach (Command cmd in applet.Page.Commands) view.Apply(cmd, tree);
			applet.Page.Commands.Clear();
			foreach (var invalid in applet.InvalidValues) view.Validation[invalid.Key] = invalid.Value;

			var sb = new StringBuilder();
			sb.Append("<form method=\"post\" action=\"" + E(AppletRuntime.UrlFor(applet, applet.CurrentPage)) + "\">");
			sb.Append("<input type=\"hidden\" name=\"__source\"/><input type=\"hidden\" name=\"__kind\"/><input type=\"hidden\" name=\"__arg\"/>\n");
			foreach (string m in view.PageMessages) sb.Append("<div class=\"msg\">" + Lines(m) + "</div>\n");
			sb.Append(MessagesOf(applet));
			view.RenderChildren(tree, sb);
			sb.Append("</form>");
			return Document(((MarkupRoot)tree).Title, sb.ToString());
		}

		private class View
		{
			public VisualApplet Applet;
			public readonly List<string> PageMessages = new List<string>();
			public readonly Dictionary<string, string> Validation = new Dictionary<string, string>();
			public readonly HashSet<string> Disabled = new HashSet<string>();
			public string Focus;

			private static Control Find(Control tree, string id)
			{
				return MarkupReader.FindByKeyOrId(tree, id);
			}

			public void Apply(Command cmd, Control tree)
			{
				if (cmd is CmdSetPageLevelMsg) PageMessages.Add(((CmdSetPageLevelMsg)cmd).Message);
				else if (cmd is CmdSetValidationMsg)
				{
					var v = (CmdSetValidationMsg)cmd;
					Control c = Find(tree, v.ID.Split('!')[0]);
					Validation[(c == null ? v.ID.Split('!')[0] : MarkupReader.KeyOf(c)) + (v.ID.Contains("!") ? "!" + v.ID.Split('!')[1] : "")] = v.Message;
				}
				else if (cmd is CmdSetInternalButtonDisabled)
				{
					var d = (CmdSetInternalButtonDisabled)cmd;
					Control c = Find(tree, d.ID);
					string key = c == null ? d.ID : MarkupReader.KeyOf(c);
					if (d.Disabled) Disabled.Add(key); else Disabled.Remove(key);
				}
				else if (cmd is CmdRemoveDropDownSelection)
				{
					var r = (CmdRemoveDropDownSelection)cmd;
					var dd = Find(tree, r.ID) as DropDownBox;
					if (dd != null) dd.Items.RemoveAll(i => i.Text == r.ItemText);
				}
				else if (cmd is CmdSetDropDownBoxSelectedValue)
				{
					var s = (CmdSetDropDownBoxSelectedValue)cmd;
					Control c = Find(tree, s.ID);
					if (c != null) Applet.Runtime.SetValue(Applet, MarkupReader.KeyOf(c), s.Value);
				}
				else if (cmd is CmdSetControlAttribute)
				{
					var a = (CmdSetControlAttribute)cmd;
					Control c = Find(tree, a.ID);
					if (c != null && a.Attribute.IndexOf("value", StringComparison.OrdinalIgnoreCase) >= 0) Applet.Runtime.SetValue(Applet, MarkupReader.KeyOf(c), a.Value);
					else if (c is System.Web.UI.WebControls.WebControl) ((System.Web.UI.WebControls.WebControl)c).Attributes[a.Attribute] = Convert.ToString(a.Value);
				}
				else if (cmd is CmdSetFocus) Focus = ((CmdSetFocus)cmd).ID;
			}

			public void RenderChildren(Control parent, StringBuilder sb)
			{
				foreach (Control c in parent.Controls) Render(c, sb);
			}

			private string Attrs(Control c, string key)
			{
				string s = " id=\"" + E(key) + "\"";
				var wc = c as System.Web.UI.WebControls.WebControl;
				if (wc != null)
				{
					if (!wc.Enabled || Disabled.Contains(key)) s += " disabled";
					string style = wc.Style.Value ?? "";
					if (!wc.Width.IsEmpty) style += ";width:" + wc.Width;
					if (!wc.Height.IsEmpty) style += ";height:" + wc.Height;
					if (c is Controls.Label && ((Controls.Label)c).FormatType == EditBox.TextFormats.Currency) style += ";text-align:right";
					if (style.Length > 0) s += " style=\"" + E(style.TrimStart(';')) + "\"";
				}
				if (Focus != null && (Focus == key || Focus == c.ID)) s += " autofocus";
				return s;
			}

			private string Msg(string key)
			{
				string m;
				return Validation.TryGetValue(key, out m) ? " <span class=\"err\">" + E(m) + "</span>" : "";
			}

			/// <summary>What a control shows: its bound property, else its own text.</summary>
			private string Display(IWxControl c, string own, EditBox.TextFormats format)
			{
				string key = MarkupReader.KeyOf((Control)c);
				if (string.IsNullOrEmpty(c.Bind) || Applet.InvalidValues.ContainsKey(key)) return own ?? "";
				return Binder.Format(Binder.Read(Applet, c.Bind), format);
			}

			private static string Caption(string caption, string key)
			{
				return string.IsNullOrEmpty(caption) ? "" : "<label class=\"cap\" for=\"" + E(key) + "\">" + E(caption) + "</label> ";
			}

			private void Render(Control c, StringBuilder sb)
			{
				if (!c.Visible) return;
				string key = MarkupReader.KeyOf(c);
				if (c is LiteralControl) sb.Append(((LiteralControl)c).Text);
				else if (c is EditBox)
				{
					var eb = (EditBox)c;
					string type = eb.TextMode == System.Web.UI.WebControls.TextBoxMode.Password ? "password" : "text";
					sb.Append(Caption(eb.Caption, key) + "<input type=\"" + type + "\" name=\"" + E(key) + "\"" + Attrs(c, key) + " value=\"" + (type == "password" ? "" : E(Display(eb, Binder.Format(eb.Text, eb.Format), eb.Format))) + "\"");
					if (eb.Format == EditBox.TextFormats.NoEdit || eb.ReadOnly) sb.Append(" readonly");
					if (!string.IsNullOrEmpty(eb.ChangeEvent)) sb.Append(" onchange=\"wx('" + key + "','change')\"");
					sb.Append("/>");
					if (!string.IsNullOrEmpty(eb.LookupEvent)) sb.Append("<button type=\"button\" onclick=\"wx('" + key + "','lookup')\">&hellip;</button>");
					sb.Append(Msg(key));
				}
				else if (c is HTMLComments)
				{
					var hc = (HTMLComments)c;
					sb.Append(Caption(hc.Caption, key) + "<textarea name=\"" + E(key) + "\"" + Attrs(c, key) + " rows=\"3\" cols=\"50\">" + E(Display(hc, hc.Text, EditBox.TextFormats.Text)) + "</textarea>" + Msg(key));
				}
				else if (c is Controls.Label)
				{
					var lb = (Controls.Label)c;
					sb.Append(Caption(lb.Caption, key) + "<span" + Attrs(c, key) + ">" + Lines(Display(lb, Binder.Format(lb.Text, lb.FormatType), lb.FormatType)) + "</span>");
				}
				else if (c is Controls.CheckBox)
				{
					var cb = (Controls.CheckBox)c;
					bool on = string.IsNullOrEmpty(cb.Bind) ? cb.Checked : (bool)Binder.ConvertTo(Binder.Read(Applet, cb.Bind), typeof(bool));
					sb.Append("<label><input type=\"checkbox\" name=\"" + E(key) + "\"" + Attrs(c, key) + (on ? " checked" : "")
						+ (string.IsNullOrEmpty(cb.ChangeEvent) ? "" : " onclick=\"wx('" + key + "','change')\"") + "/> " + E(cb.Text) + "</label>" + Msg(key));
				}
				else if (c is DropDownBox)
				{
					var dd = (DropDownBox)c;
					string selected = Display(dd, dd.SelectedValue, EditBox.TextFormats.Text);
					sb.Append(Caption(dd.Caption, key) + "<select name=\"" + E(key) + "\"" + Attrs(c, key) + (string.IsNullOrEmpty(dd.ChangeEvent) ? "" : " onchange=\"wx('" + key + "','change')\"") + ">");
					foreach (DropDownItem i in dd.Items)
						sb.Append("<option value=\"" + E(i.Value) + "\"" + (string.Equals(i.Value, selected, StringComparison.OrdinalIgnoreCase) ? " selected" : "") + ">" + E(i.Text) + "</option>");
					sb.Append("</select>" + Msg(key));
				}
				else if (c is GroupBox)
				{
					sb.Append("<fieldset" + Attrs(c, key) + ">" + (string.IsNullOrEmpty(((GroupBox)c).Caption) ? "" : "<legend>" + E(((GroupBox)c).Caption) + "</legend>"));
					RenderChildren(c, sb);
					sb.Append("</fieldset>");
				}
				else if (c is NavigationBar)
				{
					sb.Append("<div class=\"nav\"" + Attrs(c, key) + ">");
					foreach (Controls.Button b in ((NavigationBar)c).Items) Render(b, sb);
					sb.Append("</div>");
				}
				else if (c is Controls.Button)
				{
					var b = (Controls.Button)c;
					string text = string.IsNullOrEmpty(b.Text) ? b.Predefined.ToString().Replace("Btn", "") : b.Text;
					sb.Append("<button type=\"button\"" + Attrs(c, key) + " onclick=\"wx('" + key + "')\">" + E(text) + "</button> ");
				}
				else if (c is TextButton)
					sb.Append("<a href=\"#\"" + Attrs(c, key) + " onclick=\"wx('" + key + "');return false;\">" + E(((TextButton)c).Text) + "</a>");
				else if (c is Grid) RenderGrid((Grid)c, key, sb);
				else if (c is MarkupRoot || c is UserControlContainer || c is System.Web.UI.WebControls.PlaceHolder) RenderChildren(c, sb);
				else
				{
					var w = new StringWriter();
					c.RenderControl(new HtmlTextWriter(w));
					sb.Append(w);
				}
			}

			private void RenderGrid(Grid grid, string key, StringBuilder sb)
			{
				GridState state = grid.State;
				List<GridColumn> cols = state.Columns.Where(col => !col.HideAlways).ToList();
				bool select = state.Selection != "None";
				sb.Append(string.IsNullOrEmpty(grid.Caption) ? "" : "<div><b>" + E(grid.Caption) + "</b></div>");
				sb.Append("<table class=\"grid\"" + Attrs(grid, key) + "><tr>" + (select ? "<th></th>" : ""));
				foreach (GridColumn col in cols) sb.Append("<th>" + E(col.Caption) + "</th>");
				sb.Append("</tr>");
				foreach (GridState.GridRow row in state.Rows)
				{
					string rowKey = Convert.ToString(row.Key);
					sb.Append("<tr>");
					if (select)
						sb.Append("<td><input type=\"" + (state.Selection == "Single" ? "radio" : "checkbox") + "\" name=\"" + E(key) + "$sel\" value=\"" + E(rowKey) + "\"" + (row.Selected ? " checked" : "")
							+ (string.IsNullOrEmpty(grid.SelectEvent) || (state.Selection == "Single" && row.Selected) ? "" : " onclick=\"wx('" + key + "','select')\"") + "/></td>");
					foreach (GridColumn col in cols)
					{
						GridState.GridCell cell = row.Cells.FirstOrDefault(x => x.Column == col);
						string text = cell == null ? "" : Binder.Format(cell.Value, col.Format);
						sb.Append(col.Editable
							? "<td><input type=\"text\" name=\"" + E(key + "$" + rowKey + "$" + col.ID) + "\" value=\"" + E(text) + "\"/></td>"
							: "<td>" + E(text) + "</td>");
					}
					sb.Append("</tr>");
				}
				sb.Append("</table>");
				foreach (GridColumn col in state.Columns) sb.Append(Msg(key + "!" + col.ID));
				sb.Append(Msg(key));
				sb.Append("<div>");
				foreach (var ev in new[] { Tuple.Create(grid.AddRowEvent, "addrow", "Add"), Tuple.Create(grid.ChangeRowEvent, "changerow", "Edit"), Tuple.Create(grid.DeleteRowEvent, "deleterow", "Delete") })
					if (!string.IsNullOrEmpty(ev.Item1)) sb.Append("<button type=\"button\" onclick=\"wx('" + key + "','" + ev.Item2 + "')\">" + ev.Item3 + "</button> ");
				sb.Append("</div>");
			}
		}
	}

	/// <summary>The host's start: the sample cases and the jobs, each started as its parent screen does.</summary>
	public static class StartPage
	{
		public const string CaseClass = "Welririx.CDR.CodeEnforcement.Case";

		/// <summary>The jobs: the applets of the loaded project assemblies, popups aside.</summary>
		public static List<Type> Jobs()
		{
			ServerApplication.LoadProjectAssemblies();
			return AppDomain.CurrentDomain.GetAssemblies().Where(a => a != typeof(VisualApplet).Assembly && !a.IsDynamic)
				.SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.Where(t => typeof(VisualApplet).IsAssignableFrom(t) && !t.IsAbstract && !t.Name.Contains("Popup"))
				.OrderBy(t => t.Name).ToList();
		}

		public static AppletResponse Start(AppletRuntime runtime, string className, string caseKey, string config)
		{
			Type t = ServerApplication.FindType(className);
			if (t != null && typeof(ContainedVisualApplet).IsAssignableFrom(t)) return runtime.StartTask(className, config);
			int key;
			int.TryParse(caseKey, out key);
			return runtime.Start(className, key);
		}

		public static string Html(string closedMessage)
		{
			var sb = new StringBuilder("<h1>Case fees</h1>");
			if (!string.IsNullOrEmpty(closedMessage)) sb.Append("<div class=\"msg\">" + HttpUtility.HtmlEncode(closedMessage) + "</div>");
			DataTable cases = GenericSearchApplet.Records(CaseClass);
			sb.Append("<form method=\"get\" action=\"" + AppletRuntime.StartUrl + "\"><table class=\"grid\"><tr><th></th>");
			foreach (DataColumn dc in cases.Columns) sb.Append("<th>" + HttpUtility.HtmlEncode(dc.ColumnName) + "</th>");
			sb.Append("</tr>");
			bool first = true;
			foreach (DataRow row in cases.Rows)
			{
				sb.Append("<tr><td><input type=\"radio\" name=\"case\" value=\"" + HttpUtility.HtmlEncode(Convert.ToString(row[0])) + "\"" + (first ? " checked" : "") + "/></td>");
				foreach (DataColumn dc in cases.Columns) sb.Append("<td>" + HttpUtility.HtmlEncode(Convert.ToString(row[dc])) + "</td>");
				sb.Append("</tr>");
				first = false;
			}
			sb.Append("</table><h2>Jobs</h2><p>Task configuration (XML, for batch task settings):<br/><textarea name=\"config\" rows=\"3\" cols=\"80\"></textarea></p><ul>");
			foreach (Type job in Jobs())
				sb.Append("<li><button type=\"submit\" name=\"applet\" value=\"" + job.FullName + "\">" + HttpUtility.HtmlEncode(job.Name) + "</button></li>");
			sb.Append("</ul></form>");
			return Renderer.Document("Case fees", sb.ToString());
		}
	}

	/// <summary>The HTTP handler of the start page and of the host's own views.</summary>
	public class HostHandler : IHttpHandler, IRequiresSessionState
	{
		public bool IsReusable { get { return true; } }

		public void ProcessRequest(HttpContext context)
		{
			AppletRuntime runtime = AppletRuntime.ForHttp(context);
			HttpRequest request = context.Request;
			AppletResponse r;
			if (request.Path.EndsWith(AppletRuntime.StartUrl, StringComparison.OrdinalIgnoreCase))
				r = request.QueryString["applet"] != null
					? StartPage.Start(runtime, request.QueryString["applet"], request.QueryString["case"], request.QueryString["config"])
					: new AppletResponse { Html = StartPage.Html(request.QueryString["closed"]) };
			else
				r = runtime.Process(request.RawUrl, request.HttpMethod == "POST" ? request.Form : null);
			Write(context, r);
		}

		internal static void Write(HttpContext context, AppletResponse r)
		{
			if (r.Redirect != null) context.Response.Redirect(r.Redirect, false);
			else
			{
				context.Response.ContentType = "text/html";
				context.Response.Write(r.Html);
			}
		}
	}
}

namespace Welririx.UI.Web.Controls
{
	/// <summary>Base of the code-behind pages: hands the request to the applet runtime and writes its answer.</summary>
	public class Page : System.Web.UI.Page
	{
		private string m_Html = "";

		public string HeaderTitle { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AppletResponse r = AppletRuntime.ForHttp(Context).Process(Request.RawUrl, Request.HttpMethod == "POST" ? Request.Form : null);
			if (r.Redirect != null)
			{
				Response.Redirect(r.Redirect, false);
				Context.ApplicationInstance.CompleteRequest();
				return;
			}
			m_Html = r.Html;
			if (!string.IsNullOrEmpty(HeaderTitle))
			{
				int start = m_Html.IndexOf("<title>"), end = m_Html.IndexOf("</title>");
				m_Html = m_Html.Substring(0, start + 7) + HttpUtility.HtmlEncode(HeaderTitle) + m_Html.Substring(end);
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write(m_Html);
		}
	}
}
