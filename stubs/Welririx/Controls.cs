// Stand-in for the maker's web controls (Welririx.UI.Web.Controls): each derives from the
// matching System.Web control and carries what the applet runtime needs (binding, format,
// events); the runtime renders them and reads back what the browser posts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;

namespace Welririx.UI.Web.Controls
{
	/// <summary>What every control of the runtime has: its binding and its key on the page.</summary>
	public interface IWxControl
	{
		string Bind { get; set; }
	}

	public class EditBox : TextBox, IWxControl
	{
		public enum TextFormats { Text, Normal, NoEdit, Currency, Decimal, Integer, Date }

		public EditBox() { Format = TextFormats.Text; }

		public string Bind { get; set; }
		public TextFormats Format { get; set; }
		public string Caption { get; set; }
		/// <summary>Applet method run when the value changes.</summary>
		public string ChangeEvent { get; set; }
		/// <summary>Applet method behind the box's look-up button; the box is the event's source.</summary>
		public string LookupEvent { get; set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
	}

	public class HTMLComments : TextBox, IWxControl
	{
		public HTMLComments() { TextMode = TextBoxMode.MultiLine; }
		public string Bind { get; set; }
		public string Caption { get; set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
	}

	public class Label : System.Web.UI.WebControls.Label, IWxControl
	{
		public Label() { FormatType = EditBox.TextFormats.Text; DecimalPlaces = 2; }
		public string Bind { get; set; }
		public string Caption { get; set; }
		public EditBox.TextFormats FormatType { get; set; }
		public short DecimalPlaces { get; set; }
		public bool AllowInternalLineBreak { get; set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
	}

	public class CheckBox : System.Web.UI.WebControls.CheckBox, IWxControl
	{
		public string Bind { get; set; }
		public string ChangeEvent { get; set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
	}

	public class DropDownItem
	{
		public DropDownItem() { Value = ""; Text = ""; }
		public string Value { get; set; }
		public string Text { get; set; }
	}

	[ParseChildren(true, "Items"), PersistChildren(false)]
	public class DropDownBox : WebControl, IWxControl
	{
		public DropDownBox() { Items = new List<DropDownItem>(); SelectedValue = ""; }
		public string Bind { get; set; }
		public string Caption { get; set; }
		public string ChangeEvent { get; set; }
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public List<DropDownItem> Items { get; private set; }
		public string SelectedValue { get; set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
	}

	[ParseChildren(false), PersistChildren(true)]
	public class GroupBox : Panel
	{
		public string Caption { get; set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
	}

	public class Button : System.Web.UI.WebControls.Button
	{
		public enum PredefinedButtons { None, BtnNext, BtnPrevious, BtnSave, BtnClose, BtnOK, BtnCancel }

		public Button() { Predefined = PredefinedButtons.None; }
		/// <summary>Applet method run when the button is pressed.</summary>
		public string Event { get; set; }
		public PredefinedButtons Predefined { get; set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
	}

	public class ButtonCollection : List<Button>
	{
		/// <summary>Index of the predefined button, -1 when the bar has none.</summary>
		public int FindButton(Button.PredefinedButtons which)
		{
			return FindIndex(b => b.Predefined == which);
		}
	}

	[ParseChildren(true, "Items"), PersistChildren(false)]
	public class NavigationBar : WebControl
	{
		public NavigationBar() { Items = new ButtonCollection(); }
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public ButtonCollection Items { get; private set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }

		/// <summary>Adds the button to the bar's items and, so that it is found, to its controls.</summary>
		public void AddButton(Button button)
		{
			Items.Add(button);
			Controls.Add(button);
		}
	}

	public class TextButton : LinkButton
	{
		public string Event { get; set; }
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
	}

	/// <summary>The place a user control is swapped into.</summary>
	public class UserControlContainer : PlaceHolder
	{
		public override string ClientID { get { return MarkupReader.KeyOf(this); } }
		public override string UniqueID { get { return MarkupReader.KeyOf(this); } }
	}

	/// <summary>A grid column: its ID, the binding it shows, caption, format and whether it is edited.</summary>
	[Serializable]
	public class GridColumn
	{
		public GridColumn() { Caption = ""; Format = EditBox.TextFormats.Text; DataType = DataType.Type_String; }
		public GridColumn(string id, string header, string bind) : this() { ID = id; Caption = header; Bind = bind; }

		public string ID { get; set; }
		public string Bind { get; set; }
		public string Caption { get; set; }
		public EditBox.TextFormats Format { get; set; }
		public DataType DataType { get; set; }
		public bool Editable { get; set; }
		public bool HideAlways { get; set; }
		public string Zoom { get; set; }
		public string ZoomColumn { get; set; }
		private string m_InternalColumnID;
		/// <summary>The column's fixed internal name; its ID unless markup names another.</summary>
		public string InternalColumnID { get { return m_InternalColumnID ?? ID; } set { m_InternalColumnID = value; } }

		public bool Matches(string name)
		{
			return name != null && (string.Equals(ID, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Bind, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	[ParseChildren(true, "Columns"), PersistChildren(false)]
	public class Grid : WebControl, IWxControl
	{
		private GridState m_State;

		public Grid() { Selection = "Multiple"; }

		/// <summary>An enumerable component path whose elements are the rows.</summary>
		public string Bind { get; set; }
		public string Caption { get; set; }
		/// <summary>ID or Bind of the column whose value is a row's key.</summary>
		public string KeyColumn { get; set; }
		/// <summary>None, Single or Multiple.</summary>
		public string Selection { get; set; }
		public string SelectEvent { get; set; }
		public string AddRowEvent { get; set; }
		public string ChangeRowEvent { get; set; }
		public string DeleteRowEvent { get; set; }
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public List<GridColumn> Columns { get { return State.Columns; } }

		public GridState State
		{
			get { return m_State ?? (m_State = new GridState()); }
			set { m_State = value; }
		}

		public override string ClientID { get { return MarkupReader.KeyOf(this); } }

		public void AddData(DataTable table) { State.AddData(table); }
		public void AddData(DataTable table, bool append) { State.AddData(table, append); }
		public void AddData(DataTablePager table) { State.AddData(table); }
	}

	/// <summary>A grid's columns, rows, selection and edits; kept between requests.</summary>
	[Serializable]
	public class GridState
	{
		[Serializable]
		public class GridCell
		{
			public GridColumn Column { get; set; }
			public object Value { get; set; }
		}

		[Serializable]
		public class GridCellCollection : List<GridCell>
		{
			public GridCell this[string name]
			{
				get { return this.FirstOrDefault(c => c.Column.Matches(name)) ?? this.FirstOrDefault(c => c.Column.Bind != null && c.Column.Bind.EndsWith("." + name)); }
			}
		}

		[Serializable]
		public class GridRow
		{
			public GridRow() { Cells = new GridCellCollection(); }
			public GridCellCollection Cells { get; private set; }
			public object Key { get; set; }
			public bool Selected { get; set; }
			public bool Updated { get; set; }
			[NonSerialized] private object m_Item;
			/// <summary>The component the row shows, for a bound grid.</summary>
			public object Item { get { return m_Item; } set { m_Item = value; } }
		}

		public GridState()
		{
			Columns = new List<GridColumn>();
			Rows = new List<GridRow>();
		}

		public List<GridColumn> Columns { get; private set; }
		public List<GridRow> Rows { get; private set; }
		public string KeyColumn { get; set; }
		/// <summary>Reads the rows again from the bound component; set by the runtime for bound grids.</summary>
		[NonSerialized] public Func<IEnumerable> Source;

		public List<GridRow> SelectedRows { get { return Rows.Where(r => r.Selected).ToList(); } }
		public List<GridRow> UpdatedRows { get { return Rows.Where(r => r.Updated).ToList(); } }
		public ArrayList DeletedKeys { get; set; }
		public object SelectedKey { get; set; }

		public GridColumn KeyGridColumn
		{
			get { return Columns.FirstOrDefault(c => c.Matches(KeyColumn)) ?? Columns.FirstOrDefault(); }
		}

		/// <summary>A new row holding the value of each column from the named field, if any.</summary>
		public GridRow NewRow(Func<GridColumn, object> valueOf)
		{
			var row = new GridRow();
			foreach (GridColumn col in Columns)
				row.Cells.Add(new GridCell { Column = col, Value = valueOf(col) });
			GridColumn key = KeyGridColumn;
			row.Key = key == null ? (object)Rows.Count : row.Cells.First(c => c.Column == key).Value;
			return row;
		}

		public void AddData(DataTable table) { AddData(table, false); }

		/// <summary>Rows from a table: a data column fills the grid column whose ID or Bind is its name.</summary>
		public void AddData(DataTable table, bool append)
		{
			if (!append) Rows.Clear();
			foreach (DataRow dr in table.Rows)
				Rows.Add(NewRow(col =>
				{
					DataColumn dc = table.Columns.Cast<DataColumn>().FirstOrDefault(c => col.Matches(c.ColumnName));
					return dc == null || dr[dc] is DBNull ? null : dr[dc];
				}));
		}

		public void AddData(DataTablePager table) { AddData(table.Table, false); }

		/// <summary>Reads the rows of a bound grid again, keeping the selection by key.</summary>
		public void Refresh(bool keepSelection)
		{
			if (Source == null) return;
			var selected = new HashSet<string>(SelectedRows.Select(r => Convert.ToString(r.Key)));
			Rows.Clear();
			IEnumerable items = Source();
			if (items == null) return;
			foreach (object item in items)
			{
				GridRow row = NewRow(col => Binder.ReadElement(item, col.Bind));
				row.Item = item;
				row.Selected = keepSelection && selected.Contains(Convert.ToString(row.Key));
				Rows.Add(row);
			}
		}

		public Result SelectRowByKey(object key, bool select)
		{
			GridRow row = Rows.FirstOrDefault(r => Convert.ToString(r.Key) == Convert.ToString(key));
			if (row == null) return Result.NoDataFound;
			if (select && Selection == "Single") Rows.ForEach(r => r.Selected = false);
			row.Selected = select;
			if (select) SelectedKey = row.Key;
			return Result.Success;
		}

		public string Selection { get; set; }
	}

	/// <summary>A command to the page, rendered with it.</summary>
	public abstract class Command { }

	public class CmdSetInternalButtonDisabled : Command
	{
		public CmdSetInternalButtonDisabled(string id, bool disabled) { ID = id; Disabled = disabled; }
		public string ID { get; private set; }
		public bool Disabled { get; private set; }
	}

	public class CmdSetDropDownBoxSelectedValue : Command
	{
		public CmdSetDropDownBoxSelectedValue(string id, string value) { ID = id; Value = value; }
		public string ID { get; private set; }
		public string Value { get; private set; }
	}

	public class CmdSetFocus : Command
	{
		public CmdSetFocus(string id) { ID = id; }
		public string ID { get; private set; }
	}

	public class CmdSetValidationMsg : Command
	{
		public CmdSetValidationMsg(string id, string message) { ID = id; Message = message; }
		public string ID { get; private set; }
		public string Message { get; private set; }
	}

	public class CmdRemoveDropDownSelection : Command
	{
		public CmdRemoveDropDownSelection(string id, string itemText) { ID = id; ItemText = itemText; }
		public string ID { get; private set; }
		public string ItemText { get; private set; }
	}

	public class CmdSetPageLevelMsg : Command
	{
		public CmdSetPageLevelMsg(string id, string message, bool isError) { ID = id; Message = message; IsError = isError; }
		public string ID { get; private set; }
		public string Message { get; private set; }
		public bool IsError { get; private set; }
	}

	public class CmdSetControlAttribute : Command
	{
		public CmdSetControlAttribute(string id, string attribute, object value) { ID = id; Attribute = attribute; Value = value; }
		public string ID { get; private set; }
		public string Attribute { get; private set; }
		public object Value { get; private set; }
	}

	public class CmdShowMessageBox : Command
	{
		public enum MessageBoxType { Notification, Question, YesNo, OkCancel, NoOptions }
		public enum MessageBoxButton { OK, Cancel, Yes, No, YesNo, Info }

		public CmdShowMessageBox(string text, MessageBoxType type, string title, EventDelegate callback, MessageBoxButton[] buttons)
		{
			Text = text ?? "";
			Type = type;
			Title = title ?? "";
			Callback = callback;
			Buttons = buttons;
		}

		public string Text { get; private set; }
		public MessageBoxType Type { get; private set; }
		public string Title { get; private set; }
		public EventDelegate Callback { get; private set; }
		public MessageBoxButton[] Buttons { get; private set; }

		/// <summary>The buttons shown: YesNo stands for Yes and No; Info and none give OK.</summary>
		public IEnumerable<MessageBoxButton> ShownButtons
		{
			get
			{
				var list = new List<MessageBoxButton>();
				foreach (MessageBoxButton b in Buttons ?? new MessageBoxButton[0])
				{
					if (b == MessageBoxButton.YesNo) { list.Add(MessageBoxButton.Yes); list.Add(MessageBoxButton.No); }
					else if (b != MessageBoxButton.Info) list.Add(b);
				}
				if (list.Count == 0)
				{
					if (Type == MessageBoxType.YesNo || Type == MessageBoxType.Question) { list.Add(MessageBoxButton.Yes); list.Add(MessageBoxButton.No); }
					else if (Type == MessageBoxType.OkCancel) { list.Add(MessageBoxButton.OK); list.Add(MessageBoxButton.Cancel); }
					else list.Add(MessageBoxButton.OK);
				}
				return list.Distinct();
			}
		}
	}
}
