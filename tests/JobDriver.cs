using System.Collections;
using System.Collections.Specialized;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;

namespace Welririx.CDR.Tests
{
	/// <summary>Drives jobs through the runtime core the way the browser does: follows redirects, posts forms.</summary>
	public class JobDriver
	{
		public JobDriver()
		{
			Runtime = new AppletRuntime(new Hashtable(), TestDatabase.SourceRoot, UserContext.FromSettings());
		}

		public AppletRuntime Runtime { get; private set; }
		public string Url { get; private set; }
		public string Html { get; private set; }
		public VisualApplet Applet { get; private set; }
		/// <summary>Where a top-level job went when it closed (the start page), else null.</summary>
		public string Closed { get; private set; }

		public static JobDriver Start(string applet, object caseKey)
		{
			var d = new JobDriver();
			d.Follow(d.Runtime.Start("Welririx.CDR.CodeEnforcement." + applet, caseKey));
			return d;
		}

		public void Follow(AppletResponse r)
		{
			if (r.Applet != null) Applet = r.Applet;
			for (int hops = 0; r.Redirect != null; hops++)
			{
				if (hops > 20) throw new System.InvalidOperationException("Redirect loop at " + r.Redirect);
				Url = r.Redirect;
				if (Url.StartsWith(AppletRuntime.StartUrl)) { Closed = Url; Html = null; return; }
				r = Runtime.Process(Url, null);
				if (r.Applet != null) Applet = r.Applet;
			}
			Html = r.Html;
		}

		/// <summary>Posts the page: the control whose event runs, the event kind, then name/value pairs.</summary>
		public JobDriver Post(string source, string kind, params string[] fields)
		{
			var form = new NameValueCollection { { "__source", source }, { "__kind", kind ?? "" } };
			for (int i = 0; i + 1 < fields.Length; i += 2) form.Add(fields[i], fields[i + 1]);
			Follow(Runtime.Process(Url, form));
			return this;
		}

		public JobDriver Click(string button, params string[] fields) { return Post(button, "", fields); }

		/// <summary>Answers the open message box with that button.</summary>
		public JobDriver Answer(string button)
		{
			var form = new NameValueCollection { { "__source", "__msgbox" }, { "__arg", button } };
			Follow(Runtime.Process(Url, form));
			return this;
		}

		public object Value(string key) { return Applet.VContext.ControlValues[key]; }
	}
}
