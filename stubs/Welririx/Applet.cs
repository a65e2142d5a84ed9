// Stand-in for the maker's applet framework (Welririx.UI.Web): the applet bases the jobs derive
// from, with their components, state, control values, windows, child applets and messages.
// The request cycle that drives them is AppletRuntime (Runtime.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public delegate Result EventDelegate(params object[] args);

	public enum PageValidationMode { Dynamic, Static }

	/// <summary>A child applet embedded in a page through a binding (none on these pages).</summary>
	public class VisualDelegate
	{
		public string Bind { get; set; }
	}

	public class BusObjPageItem
	{
		public BusObjPageItem(string pageFile, string componentClass, string compListId)
		{
			PageFile = pageFile;
			ComponentClass = componentClass;
			CompListId = compListId;
		}
		public string PageFile { get; private set; }
		public string ComponentClass { get; private set; }
		public string CompListId { get; private set; }
	}

	public class BusObjPageCollection : List<BusObjPageItem> { }

	/// <summary>What an applet knows of the request it runs in.</summary>
	public class Context
	{
		public string InstanceId { get; set; }
		public UserContext CurrentUser { get; set; }
	}

	public class VisualContext : Context
	{
		public IDictionary Session { get; set; }
		/// <summary>ID of the control whose event is running.</summary>
		public string SourceID { get; set; }
		/// <summary>The values of the applet's controls, by key.</summary>
		public Hashtable ControlValues { get; set; }
	}

	/// <summary>The commands an applet gives the page of this request.</summary>
	public class PageCommands
	{
		public PageCommands() { Commands = new List<Command>(); }
		public List<Command> Commands { get; private set; }

		public Result AddCommand(Command command)
		{
			Commands.Add(command);
			return Result.Success;
		}
	}

	/// <summary>A call the runtime makes on the applet when its page is next shown.</summary>
	internal class PendingCall
	{
		public EventDelegate Callback;
		public string Method;
		public object[] Args;
	}

	/// <summary>Base of all applets: state, components, control values, windows and messages.</summary>
	public abstract class VisualApplet
	{
		private readonly Hashtable m_State = new Hashtable();

		internal AppletRuntime Runtime;
		internal VisualApplet ParentApplet;
		internal EventDelegate CloseCallback;
		internal string CurrentPage;
		internal bool NeedsInitialLoad;
		internal bool Closed;
		internal readonly Stack<string> ModalStack = new Stack<string>();
		internal readonly Dictionary<string, Control> Trees = new Dictionary<string, Control>(StringComparer.OrdinalIgnoreCase);
		internal readonly List<PendingCall> PendingCalls = new List<PendingCall>();
		internal readonly List<CmdShowMessageBox> MessageBoxes = new List<CmdShowMessageBox>();
		internal readonly Dictionary<string, string> InvalidValues = new Dictionary<string, string>();

		protected VisualApplet()
		{
			CompList = new ComponentList();
			Page = new PageCommands();
			VContext = new VisualContext { ControlValues = new Hashtable(), Session = new Hashtable() };
			InstanceId = Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		public string InstanceId
		{
			get { return VContext.InstanceId; }
			internal set { VContext.InstanceId = value; }
		}

		public UserContext CurrentUser
		{
			get { return VContext.CurrentUser; }
			internal set { VContext.CurrentUser = value; }
		}

		public VisualContext VContext { get; private set; }
		public Context Context { get { return VContext; } }
		public ComponentList CompList { get; private set; }
		public PageCommands Page { get; private set; }
		public bool PerformToWindow { get; set; }
		public bool IsClean { get; set; }
		public PageValidationMode PageValidationMode { get; set; }
		public IEnumerable ChildDelegates { get { return new VisualDelegate[0]; } }
		/// <summary>The folder the applet's pages are in: the web root.</summary>
		public string PagePath { get { return ""; } }
		protected virtual string PageUrl { get { return ""; } }

		#region Lifecycle

		protected virtual Result SetDefaultValues() { return Result.Success; }
		protected virtual Result InitialLoad() { return Result.Success; }
		public virtual Result InitView(object objKey) { return Result.Success; }
		protected virtual Result RetrieveStateSettings() { return Result.Success; }
		protected virtual void SaveStateSettings(bool final) { }
		protected virtual void CleanUpStateSettings()
		{
			m_State.Clear();
			VContext.ControlValues.Clear();
		}
		public virtual Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			return Result.Success;
		}

		/// <summary>Called after a post with the grid whose rows were edited and the component it binds.</summary>
		protected virtual Result UpdateGridRows(GridState gs, string comp) { return Result.Success; }

		internal Result DoUpdateGridRows(GridState gs, string comp) { return UpdateGridRows(gs, comp); }
		internal Result DoSetDefaultValues() { return SetDefaultValues(); }
		internal Result DoInitialLoad() { return InitialLoad(); }
		internal Result DoRetrieveStateSettings() { return RetrieveStateSettings(); }
		internal void DoSaveStateSettings(bool final) { SaveStateSettings(final); }
		internal void CleanUp() { CleanUpStateSettings(); }

		#endregion

		#region Components and state

		public object NewComponent(string className, object user)
		{
			return ServerApplication.NewComponent(className, null, user);
		}

		public T NewComponent<T>()
		{
			return ServerApplication.NewComponent<T>(CurrentUser);
		}

		public object GetStateValue(string id) { return m_State[id]; }

		public T GetStateValue<T>(string id)
		{
			return (T)Binder.ConvertTo(m_State[id], typeof(T));
		}

		public void SaveStateValue(string id, object value) { m_State[id] = value; }
		public void ClearStateValue(string id) { m_State.Remove(id); }

		#endregion

		#region Controls

		/// <summary>The tree of controls of the page now shown, or null.</summary>
		internal Control CurrentTree
		{
			get
			{
				Control tree;
				return CurrentPage != null && Trees.TryGetValue(CurrentPage, out tree) ? tree : null;
			}
		}

		/// <summary>The control with that ID or key on the page now shown.</summary>
		public Control FindControl(string id)
		{
			Control tree = CurrentTree;
			return tree == null ? null : MarkupReader.FindByKeyOrId(tree, id);
		}

		public T FindControl<T>(string id) where T : Control
		{
			return FindControl(id) as T;
		}

		/// <summary>The control-value key of an ID on the page now shown.</summary>
		public string GetDecoratedName(string id)
		{
			Control c = FindControl(id);
			return c == null ? id : MarkupReader.KeyOf(c);
		}

		private string KeyFor(string id)
		{
			if (id == null) return null;
			if (VContext.ControlValues.ContainsKey(id)) return id;
			Control c = FindControl(id);
			if (c != null) return MarkupReader.KeyOf(c);
			string suffix = VContext.ControlValues.Keys.Cast<string>().FirstOrDefault(k => k.EndsWith("_" + id));
			return suffix ?? id;
		}

		private string KeyContaining(string id)
		{
			Control c = FindControl(id);
			if (c != null) return MarkupReader.KeyOf(c);
			return VContext.ControlValues.Keys.Cast<string>().FirstOrDefault(k => k == id)
				?? VContext.ControlValues.Keys.Cast<string>().FirstOrDefault(k => k.Contains(id)) ?? id;
		}

		public object GetControlValue(string id) { return VContext.ControlValues[KeyFor(id)]; }
		public T GetControlValue<T>(string id) { return (T)Binder.ConvertTo(GetControlValue(id), typeof(T)); }
		public object GetControlValueContaining(string id) { return VContext.ControlValues[KeyContaining(id)]; }
		public T GetControlValueContaining<T>(string id) { return (T)Binder.ConvertTo(GetControlValueContaining(id), typeof(T)); }

		public Result SetControlValue(string id, object value) { return Runtime.SetValue(this, KeyFor(id), value); }
		public Result SetControlValueContaining(string id, object value) { return Runtime.SetValue(this, KeyContaining(id), value); }

		/// <summary>Shows the message at the control ("grid!column" for a grid column); the page is then not valid.</summary>
		public Result SetValidationMessage(string controlId, string message)
		{
			string[] parts = controlId.Split('!');
			InvalidValues[KeyFor(parts[0]) + (parts.Length > 1 ? "!" + parts[1] : "")] = message;
			return Result.Success;
		}

		public Result EnableControl(string id, bool enable)
		{
			var wc = FindControl(id) as System.Web.UI.WebControls.WebControl;
			if (wc == null) return Result.NoDataFound;
			wc.Enabled = enable;
			return Result.Success;
		}

		/// <summary>False when a value posted this request did not parse or a validation message was set.</summary>
		public bool ValidatePageControls() { return InvalidValues.Count == 0; }

		public Result ValidateChildApplets() { return Result.Success; }
		public Result ToChildApplets() { return Result.Success; }
		public object GetDelegateProperty(VisualDelegate d, string name) { return null; }

		#endregion

		#region Strings and messages

		public string LoadLocalString(string key) { return ServerApplication.Strings.LoadLocalString(key, this); }

		public string LoadLocalString(string key, object arg)
		{
			return string.Format(CultureInfo.InvariantCulture, LoadLocalString(key), arg);
		}

		public void OpenErrorBox(Exception e)
		{
			ServerApplication.LogEntry(GetType().Name, new Result(this, 1, ResultSeverity.Error, e.ToString()));
			OpenMessageBox("Error: " + e.Message);
		}

		public Result OpenMessageBox(string text)
		{
			return OpenMessageBox(text, CmdShowMessageBox.MessageBoxType.Notification);
		}

		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type)
		{
			return OpenMessageBox(text, type, "", "", null, null);
		}

		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, EventDelegate callback, CmdShowMessageBox.MessageBoxButton defaultButton)
		{
			return OpenMessageBox(text, type, "", "", callback, null);
		}

		public Result OpenMessageBox(string text, CmdShowMessageBox.MessageBoxType type, string title, string unused, EventDelegate callback, CmdShowMessageBox.MessageBoxButton[] buttons)
		{
			MessageBoxes.Add(new CmdShowMessageBox(text, type, title, callback, buttons));
			return Result.Success;
		}

		#endregion

		#region Windows

		public Result OpenWindow(string url, int width, int height)
		{
			ModalStack.Clear();
			return Runtime.Navigate(this, url, true);
		}

		public Result SetViewPage(string url) { return Runtime.Navigate(this, url, true); }

		public Result OpenModalWindow(string url, int width, int height, string title)
		{
			if (CurrentPage != null) ModalStack.Push(CurrentPage);
			return Runtime.Navigate(this, url, true);
		}

		public Result OpenModalPopupWindow(string url, int width, int height, string title)
		{
			return OpenModalWindow(url, width, height, title);
		}

		/// <summary>Loads the user control into the container on the page now shown.</summary>
		public void SwapView(string uccId, string url) { Runtime.Swap(this, uccId, url); }

		/// <summary>Back to the page under the modal one, then Method(args) on this applet.</summary>
		public Result CloseModalView(string methodName, params object[] args)
		{
			if (ModalStack.Count == 0) return CloseView(true);
			PendingCalls.Add(new PendingCall { Method = methodName, Args = args });
			return Runtime.Navigate(this, ModalStack.Pop(), false);
		}

		public Result CloseModalView(bool save, string value) { return CloseView(save, value); }

		public Result CloseView(bool save) { return Runtime.Close(this, save, new object[0]); }
		public Result CloseView(bool save, object value) { return Runtime.Close(this, save, new[] { value }); }

		public Result CallChildApplet(string appletClass, EventDelegate onClose, params object[] args)
		{
			return Runtime.CallChild(this, appletClass, onClose, args);
		}

		public Result CallChildApplet(VisualDelegate target, string methodName, object[] args)
		{
			return new Result(this, 1, ResultSeverity.Error, "No child applet is bound to " + target.Bind);
		}

		/// <summary>Lists the records of a component class; the callback receives the GridState.</summary>
		public void OpenGenericSearchWindow(EventDelegate onClose, bool single, bool showAll, string componentClass, string keyBind)
		{
			Runtime.CallChild(this, typeof(GenericSearchApplet).FullName, onClose, new object[] { componentClass, keyBind });
		}

		#endregion
	}

	public class ChildVisualApplet : VisualApplet
	{
	}

	/// <summary>A batch task's settings: the view of a task applet.</summary>
	public interface ITaskApplet
	{
		string TaskConfig { get; set; }
		string TaskConfigPageName { get; }
	}

	/// <summary>An applet shown inside a container of its host's page.</summary>
	public class ContainedVisualApplet : VisualApplet
	{
		public virtual Result InitViewEx(object key, UserControlContainer ucc)
		{
			return InitViewEx(key, ucc.ID);
		}

		public Result InitViewEx(object key, string uccId)
		{
			SwapView(uccId, PageUrl);
			return Result.Success;
		}

		public virtual Result OnValidate() { return Result.Success; }
	}
}
