// Stand-in for the maker's applet host (Welririx.UI.Web): the request cycle of the applets,
// kept apart from HTTP so that tests drive it directly; the page base class and the host
// handler below only adapt HTTP requests to it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>What a request gives back: a page to go to, or the HTML of the page shown.</summary>
	public class AppletResponse
	{
		public string Redirect { get; set; }
		public string Html { get; set; }
		public VisualApplet Applet { get; set; }
	}

	/// <summary>
	/// The request cycle. Applets live in the session under their InstanceId. A request restores
	/// the applet's state, runs InitialLoad on a page's first showing (or the calls left for it by
	/// a closed window), or takes the posted values and runs the handler of the control that
	/// posted; then it saves the state and either sends the browser on or renders the page.
	/// </summary>
	public class AppletRuntime
	{
		public const string StartUrl = "/start.axd";
		public const string HostUrl = "/host.axd";
		internal const string TaskView = "task";
		internal const string SearchView = "search";

		private VisualApplet m_Target;
		private string m_ClosedMessage;

		public AppletRuntime(IDictionary session, string webRoot, UserContext user)
		{
			Session = session;
			WebRoot = webRoot;
			User = user;
		}

		public IDictionary Session { get; private set; }
		public string WebRoot { get; private set; }
		public UserContext User { get; private set; }

		public static AppletRuntime ForHttp(HttpContext context)
		{
			var store = context.Session["Welririx.Session"] as Hashtable;
			if (store == null) context.Session["Welririx.Session"] = store = new Hashtable();
			return new AppletRuntime(store, HttpRuntime.AppDomainAppPath, UserContext.FromSettings());
		}

		private static string SessionKey(string id) { return "Welririx.Applet." + id; }

		public VisualApplet Find(string instanceId)
		{
			return instanceId == null ? null : Session[SessionKey(instanceId)] as VisualApplet;
		}

		/// <summary>The browser's address of an applet's page.</summary>
		public static string UrlFor(VisualApplet applet, string page)
		{
			if (page.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
				return "/" + page.TrimStart('/') + "?aid=" + applet.InstanceId;
			return HostUrl + "?view=" + HttpUtility.UrlEncode(page) + "&aid=" + applet.InstanceId;
		}

		private void Enter(VisualApplet applet)
		{
			applet.Runtime = this;
			applet.CurrentUser = User;
			applet.VContext.Session = Session;
			applet.VContext.SourceID = null;
		}

		private VisualApplet Create(string className, VisualApplet parent)
		{
			Type t = ServerApplication.FindType(className);
			if (t == null || !typeof(VisualApplet).IsAssignableFrom(t) || t.IsAbstract) return null;
			var applet = (VisualApplet)Activator.CreateInstance(t);
			applet.ParentApplet = parent;
			Session[SessionKey(applet.InstanceId)] = applet;
			Enter(applet);
			return applet;
		}

		#region Starting

		/// <summary>Starts a job the way its parent screen does: create, defaults, InitView(key).</summary>
		public AppletResponse Start(string className, object key)
		{
			BeginRequest();
			VisualApplet applet = Create(className, null);
			if (applet == null) return Message("There is no applet " + className + ".");
			applet.DoSetDefaultValues();
			applet.InitView(key);
			return Finish(applet);
		}

		/// <summary>Starts a task applet in the task host: InitViewEx(configuration, container).</summary>
		public AppletResponse StartTask(string className, string config)
		{
			BeginRequest();
			var applet = Create(className, null) as ContainedVisualApplet;
			if (applet == null) return Message("There is no task applet " + className + ".");
			applet.CurrentPage = TaskView;
			applet.NeedsInitialLoad = true;
			MarkupRoot tree = BuildTaskHost();
			applet.Trees[TaskView] = tree;
			applet.DoSetDefaultValues();
			applet.InitViewEx(config ?? "", (UserControlContainer)MarkupReader.Find(tree, c => c.ID == "uccTask"));
			m_Target = applet;
			return Finish(applet);
		}

		#endregion

		#region The request

		/// <summary>One request to an applet's page; form is null for a plain showing.</summary>
		public AppletResponse Process(string url, NameValueCollection form)
		{
			BeginRequest();
			string path = url.Split('?')[0];
			NameValueCollection query = HttpUtility.ParseQueryString(url.Contains("?") ? url.Substring(url.IndexOf('?') + 1) : "");
			VisualApplet applet = Find(query["aid"]);
			if (applet == null) return Message("This job is no longer open.");
			Enter(applet);
			applet.DoRetrieveStateSettings();
			string page = path.EndsWith(HostUrl, StringComparison.OrdinalIgnoreCase) ? query["view"] : path;
			if (!SamePage(page, applet.CurrentPage))
				return new AppletResponse { Redirect = UrlFor(applet, applet.CurrentPage), Applet = applet };

			Control tree = TreeOf(applet);
			applet.InvalidValues.Clear();
			if (form != null && !string.IsNullOrEmpty(form["__source"]))
			{
				ApplyPost(applet, tree, form);
				foreach (Grid grid in MarkupReader.All(tree).OfType<Grid>().Where(g => g.State.UpdatedRows.Count > 0).ToList())
					applet.DoUpdateGridRows(grid.State, grid.Bind);
				Dispatch(applet, tree, form["__source"], form["__kind"] ?? "", form["__arg"] ?? "");
			}
			else
			{
				if (applet.NeedsInitialLoad)
				{
					applet.NeedsInitialLoad = false;
					applet.DoInitialLoad();
				}
				List<PendingCall> calls = applet.PendingCalls.ToList();
				applet.PendingCalls.Clear();
				foreach (PendingCall call in calls)
				{
					if (applet.Closed) break;
					Report(applet, call.Callback != null ? call.Callback(call.Args) : Invoke(applet, call.Method, call.Args));
				}
			}
			return Finish(applet);
		}

		private void BeginRequest()
		{
			m_Target = null;
			m_ClosedMessage = null;
		}

		private static bool SamePage(string a, string b)
		{
			return a != null && b != null && string.Equals(a.TrimStart('/'), b.TrimStart('/'), StringComparison.OrdinalIgnoreCase);
		}

		private AppletResponse Finish(VisualApplet applet)
		{
			if (!applet.Closed) applet.DoSaveStateSettings(false);
			if (m_ClosedMessage != null)
				return new AppletResponse { Redirect = StartUrl + "?closed=" + HttpUtility.UrlEncode(m_ClosedMessage), Applet = applet };
			if (m_Target != null)
				return new AppletResponse { Redirect = UrlFor(m_Target, m_Target.CurrentPage), Applet = m_Target };
			if (applet.Closed || applet.CurrentPage == null)
				return new AppletResponse { Html = Renderer.Document("Job", Renderer.MessagesOf(applet) + "<p>The job has no page to show. <a href=\"" + StartUrl + "\">Start</a></p>"), Applet = applet };
			return new AppletResponse { Html = Renderer.Page(applet, TreeOf(applet)), Applet = applet };
		}

		private static AppletResponse Message(string text)
		{
			return new AppletResponse { Html = Renderer.Document("Job", "<p>" + HttpUtility.HtmlEncode(text) + "</p><p><a href=\"" + StartUrl + "\">Start</a></p>") };
		}

		#endregion

		#region Trees and values

		private Control TreeOf(VisualApplet applet)
		{
			Control tree;
			if (applet.Trees.TryGetValue(applet.CurrentPage, out tree)) return tree;
			if (applet.CurrentPage == SearchView) tree = ((GenericSearchApplet)applet).BuildView();
			else if (applet.CurrentPage == TaskView) tree = BuildTaskHost();
			else tree = MarkupReader.Read(Path.Combine(WebRoot, applet.CurrentPage.TrimStart('/')));
			applet.Trees[applet.CurrentPage] = tree;
			AttachState(applet, tree);
			return tree;
		}

		/// <summary>Gives each grid its kept state, and bound grids their source.</summary>
		private static void AttachState(VisualApplet applet, Control root)
		{
			foreach (Grid grid in MarkupReader.All(root).OfType<Grid>())
			{
				string key = MarkupReader.KeyOf(grid);
				var kept = applet.VContext.ControlValues[key] as GridState;
				if (kept != null && kept != grid.State)
				{
					if (kept.Columns.Count == 0) kept.Columns.AddRange(grid.State.Columns);
					grid.State = kept;
				}
				applet.VContext.ControlValues[key] = grid.State;
				grid.State.KeyColumn = grid.KeyColumn;
				grid.State.Selection = grid.Selection;
				if (!string.IsNullOrEmpty(grid.Bind))
				{
					string bind = grid.Bind;
					grid.State.Source = () => Binder.Read(applet, bind) as IEnumerable;
					grid.State.Refresh(true);
				}
			}
		}

		internal Result SetValue(VisualApplet applet, string key, object value)
		{
			applet.VContext.ControlValues[key] = value;
			Control tree = applet.CurrentTree;
			Control c = tree == null ? null : MarkupReader.Find(tree, x => MarkupReader.KeyOf(x) == key);
			var bound = c as IWxControl;
			if (bound != null && !string.IsNullOrEmpty(bound.Bind) && !(c is Grid)) Binder.Write(applet, bound.Bind, value);
			Show(c, value);
			return Result.Success;
		}

		private static void Show(Control c, object value)
		{
			if (c is EditBox) ((EditBox)c).Text = Binder.Format(value, ((EditBox)c).Format);
			else if (c is HTMLComments) ((HTMLComments)c).Text = Binder.Format(value, EditBox.TextFormats.Text);
			else if (c is Controls.Label) ((Controls.Label)c).Text = Binder.Format(value, ((Controls.Label)c).FormatType);
			else if (c is Controls.CheckBox) ((Controls.CheckBox)c).Checked = (bool)Binder.ConvertTo(value, typeof(bool));
			else if (c is DropDownBox) ((DropDownBox)c).SelectedValue = Binder.Format(value, EditBox.TextFormats.Text);
			else if (c is Grid && value is GridState) ((Grid)c).State = (GridState)value;
		}

		/// <summary>The posted values into the control values and the bound properties.</summary>
		private static void ApplyPost(VisualApplet applet, Control tree, NameValueCollection form)
		{
			Hashtable values = applet.VContext.ControlValues;
			foreach (Control c in MarkupReader.All(tree).ToList())
			{
				if (!IsShown(c) || (c is System.Web.UI.WebControls.WebControl && !((System.Web.UI.WebControls.WebControl)c).Enabled)) continue;
				string key = MarkupReader.KeyOf(c);
				var bound = c as IWxControl;
				string bind = bound == null ? null : bound.Bind;
				object value;
				if (c is EditBox || c is HTMLComments)
				{
					string text = form[key];
					if (text == null || (c is EditBox && ((EditBox)c).Format == EditBox.TextFormats.NoEdit)) continue;
					((System.Web.UI.WebControls.TextBox)c).Text = text;
					if (!Binder.TryParse(text, c is EditBox ? ((EditBox)c).Format : EditBox.TextFormats.Text, out value))
					{
						applet.InvalidValues[key] = "Invalid value";
						continue;
					}
				}
				else if (c is Controls.CheckBox) value = ((Controls.CheckBox)c).Checked = form[key] != null;
				else if (c is DropDownBox)
				{
					if (form[key] == null) continue;
					value = ((DropDownBox)c).SelectedValue = form[key];
				}
				else if (c is Grid)
				{
					ApplyGridPost(((Grid)c).State, key, form);
					continue;
				}
				else continue;
				values[key] = value;
				if (!string.IsNullOrEmpty(bind)) Binder.Write(applet, bind, value);
			}
		}

		private static void ApplyGridPost(GridState state, string key, NameValueCollection form)
		{
			state.DeletedKeys = null;
			if (state.Selection != "None")
			{
				var selected = new HashSet<string>(form.GetValues(key + "$sel") ?? new string[0]);
				foreach (GridState.GridRow row in state.Rows) row.Selected = selected.Contains(Convert.ToString(row.Key));
				GridState.GridRow first = state.SelectedRows.FirstOrDefault();
				state.SelectedKey = first == null ? null : first.Key;
			}
			foreach (GridState.GridRow row in state.Rows)
			{
				row.Updated = false;
				foreach (GridState.GridCell cell in row.Cells.Where(x => x.Column.Editable))
				{
					string text = form[key + "$" + Convert.ToString(row.Key) + "$" + cell.Column.ID];
					object value;
					if (text == null || !Binder.TryParse(text, cell.Column.Format, out value)) continue;
					if (Binder.Format(value, cell.Column.Format) != Binder.Format(cell.Value, cell.Column.Format))
					{
						cell.Value = value;
						row.Updated = true;
					}
				}
			}
		}

		private static bool IsShown(Control c)
		{
			for (; c != null; c = c.Parent)
				if (!c.Visible) return false;
			return true;
		}

		#endregion

		#region Events

		private void Dispatch(VisualApplet applet, Control tree, string source, string kind, string arg)
		{
			if (source == "__msgbox")
			{
				CmdShowMessageBox box = applet.MessageBoxes.FirstOrDefault();
				if (box == null) return;
				applet.MessageBoxes.Remove(box);
				if (box.Callback != null) Report(applet, box.Callback(arg));
				return;
			}
			Control c = MarkupReader.FindByKeyOrId(tree, source);
			if (c == null) return;
			applet.VContext.SourceID = c.ID;
			string method = null;
			if (c is Controls.Button && string.IsNullOrEmpty(((Controls.Button)c).Event) && ((Controls.Button)c).Predefined == Controls.Button.PredefinedButtons.BtnClose)
			{
				applet.CloseView(false);
				return;
			}
			if (c is Controls.Button) method = ((Controls.Button)c).Event;
			else if (c is TextButton) method = ((TextButton)c).Event;
			else if (c is EditBox) method = kind == "lookup" ? ((EditBox)c).LookupEvent : ((EditBox)c).ChangeEvent;
			else if (c is Controls.CheckBox) method = ((Controls.CheckBox)c).ChangeEvent;
			else if (c is DropDownBox) method = ((DropDownBox)c).ChangeEvent;
			else if (c is Grid)
			{
				var grid = (Grid)c;
				switch (kind)
				{
					case "addrow": method = grid.AddRowEvent; break;
					case "changerow": method = grid.ChangeRowEvent; break;
					case "deleterow":
						method = grid.DeleteRowEvent;
						grid.State.DeletedKeys = grid.State.SelectedRows.Count == 0 ? null : new ArrayList(grid.State.SelectedRows.Select(r => r.Key).ToList());
						break;
					default: method = grid.SelectEvent; break;
				}
			}
			object[] args = c is Grid && kind == "changerow" ? new[] { ((Grid)c).State.SelectedKey } : new object[0];
			if (method == "__validate") Validate((ContainedVisualApplet)applet, tree);
			else if (!string.IsNullOrEmpty(method)) Report(applet, Invoke(applet, method, args));
		}

		/// <summary>A failed result's message shows on the page the user lands on, unless it is there already.</summary>
		private void Report(VisualApplet applet, Result r)
		{
			VisualApplet shown = m_Target ?? applet;
			if (r != null && r.HasFailed && r.Message.Length > 0 && !shown.Closed && !shown.MessageBoxes.Any(b => b.Text == r.Message)) shown.OpenMessageBox(r.Message);
		}

		/// <summary>Calls an applet method by name: no parameters, params object[], or (object key).</summary>
		internal static Result Invoke(object target, string name, object[] args)
		{
			args = args ?? new object[0];
			MethodInfo m = null;
			for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length == args.Length ? 0 : 1).FirstOrDefault();
			if (m == null) throw new MissingMethodException(target.GetType().Name, name);
			ParameterInfo[] ps = m.GetParameters();
			object[] call;
			if (ps.Length == 1 && ps[0].ParameterType == typeof(object[])) call = new object[] { args };
			else if (ps.Length == 0) call = new object[0];
			else call = ps.Select((p, i) => i < args.Length ? Binder.ConvertTo(args[i], p.ParameterType) : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
			try
			{
				return m.Invoke(target, call) as Result ?? Result.Success;
			}
			catch (TargetInvocationException e)
			{
				throw new ApplicationException(name + " failed: " + e.InnerException.Message, e.InnerException);
			}
		}

		#endregion

		#region Windows and child applets

		internal Result Navigate(VisualApplet applet, string url, bool initialLoad)
		{
			applet.CurrentPage = url;
			if (initialLoad)
			{
				applet.NeedsInitialLoad = true;
				applet.Trees.Remove(url);
			}
			m_Target = applet;
			return Result.Success;
		}

		internal void Swap(VisualApplet applet, string uccId, string url)
		{
			Control tree = applet.CurrentTree;
			if (tree == null && applet.CurrentPage != null) tree = TreeOf(applet);
			var ucc = tree == null ? null : MarkupReader.Find(tree, c => c.ID == uccId) as UserControlContainer;
			if (ucc == null) return;
			foreach (Control old in MarkupReader.All(ucc)) applet.VContext.ControlValues.Remove(MarkupReader.KeyOf(old));
			ucc.Controls.Clear();
			MarkupRoot view = MarkupReader.Read(Path.Combine(WebRoot, url.TrimStart('/')));
			foreach (Control c in view.Controls.Cast<Control>().ToList()) ucc.Controls.Add(c);
			AttachState(applet, ucc);
		}

		internal Result Close(VisualApplet applet, bool save, object[] values)
		{
			applet.Closed = true;
			applet.CleanUp();
			Session.Remove(SessionKey(applet.InstanceId));
			VisualApplet parent = applet.ParentApplet;
			if (parent != null)
			{
				if (applet.CloseCallback != null)
					parent.PendingCalls.Add(new PendingCall { Callback = applet.CloseCallback, Args = values });
				m_Target = parent;
			}
			else
			{
				m_Target = null;
				string detail = values.Length > 0 && values[0] is string ? " (" + values[0] + ")" : "";
				m_ClosedMessage = applet.GetType().Name + " closed" + detail + (save ? "." : " without saving.");
			}
			return Result.Success;
		}

		internal Result CallChild(VisualApplet parent, string className, EventDelegate onClose, object[] args)
		{
			VisualApplet child = Create(className, parent);
			if (child == null)
			{
				string text = className + " is not available: it belongs to a product that is not licensed here.";
				parent.OpenMessageBox(text);
				return new Result(parent, 1, ResultSeverity.Error, text);
			}
			child.CloseCallback = onClose;
			Result r = child.DoSetDefaultValues();
			r += child.InitView(args != null && args.Length == 1 ? args[0] : args);
			Enter(parent);
			return r;
		}

		#endregion

		#region The task host

		private static MarkupRoot BuildTaskHost()
		{
			var root = new MarkupRoot { Title = "Batch task settings" };
			root.Controls.Add(new UserControlContainer { ID = "uccTask" });
			var bar = new NavigationBar { ID = "nbTaskHost" };
			bar.AddButton(new Controls.Button { ID = "btnTaskOK", Text = "OK", Event = "__validate" });
			root.Controls.Add(bar);
			root.Controls.Add(new Controls.Label { ID = "lbTaskConfig", AllowInternalLineBreak = true });
			return root;
		}

		/// <summary>The host's OK: the task validates, then its configuration is shown.</summary>
		private static void Validate(ContainedVisualApplet applet, Control tree)
		{
			Result r = applet.OnValidate();
			var label = (Controls.Label)MarkupReader.Find(tree, c => c.ID == "lbTaskConfig");
			label.Text = r.IsSuccess && applet.ValidatePageControls() ? ((ITaskApplet)applet).TaskConfig : "";
		}

		#endregion
	}

	/// <summary>The generic search: the records of a component class, its key binding as key.</summary>
	public class GenericSearchApplet : ChildVisualApplet
	{
		private string m_ClassName;
		private string m_KeyBind;

		public override Result InitView(object objKey)
		{
			var args = (object[])objKey;
			m_ClassName = (string)args[0];
			m_KeyBind = (string)args[1];
			return OpenWindow(AppletRuntime.SearchView, 600, 400);
		}

		/// <summary>The records: the rows of the table named as the component class.</summary>
		public static DataTable Records(string className)
		{
			Type t = ServerApplication.FindType(className);
			if (t == null) return new DataTable();
			return DataProvider.Instance.Query("SELECT * FROM \"" + t.Name + "\"");
		}

		internal MarkupRoot BuildView()
		{
			string table = m_ClassName.Substring(m_ClassName.LastIndexOf('.') + 1);
			var root = new MarkupRoot { Title = "Search " + table };
			DataTable records = Records(m_ClassName);
			var grid = new Grid { ID = "gSearch", Selection = "Single", KeyColumn = m_KeyBind };
			foreach (DataColumn dc in records.Columns)
				grid.Columns.Add(new GridColumn(dc.ColumnName, dc.ColumnName, table + "." + dc.ColumnName));
			grid.State.KeyColumn = m_KeyBind;
			grid.AddData(records);
			root.Controls.Add(grid);
			var bar = new NavigationBar { ID = "nbSearch" };
			bar.AddButton(new Controls.Button { ID = "btnSelect", Text = "Select", Event = "OnSelect" });
			bar.AddButton(new Controls.Button { ID = "btnClose", Text = "Close", Event = "OnClose" });
			root.Controls.Add(bar);
			return root;
		}

		public Result OnSelect()
		{
			var state = GetControlValue("gSearch") as GridState;
			if (state == null || state.SelectedRows.Count == 0) return OpenMessageBox("Select a record.");
			return CloseView(true, state);
		}

		public Result OnClose() { return CloseView(false); }
	}
}
