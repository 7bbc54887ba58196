// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2): the editors and grid members that the
// top-folder pages of 002_ConnectDotNet call. Each editor is the matching ASP.NET control.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public partial class ASPxDateEdit
    {
        /// <summary>The date in the box (DateTime.MinValue when it holds none); setting it writes yyyy-MM-dd.</summary>
        public DateTime Date
        {
            get { DateTime d; return DateTime.TryParse(Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d.Date : DateTime.MinValue; }
            set { Text = value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
        }

        /// <summary>The date as a DateTime, or null when the box is empty.</summary>
        public object Value
        {
            get { return string.IsNullOrEmpty(Text) ? null : (object)Date; }
            set { Text = value == null ? "" : ((DateTime)value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>Time editor, a text box holding HH:mm; Value is today at that time, or null.</summary>
    public class ASPxTimeEdit : TextBox, IPropertiesOwner
    {
        public object Value
        {
            get { DateTime d; return DateTime.TryParse(Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? (object)d : null; }
            set { Text = value == null ? "" : ((DateTime)value).ToString("HH:mm", CultureInfo.InvariantCulture); }
        }
    }

    public class ASPxMemo : TextBox, IPropertiesOwner
    {
        public ASPxMemo() { TextMode = TextBoxMode.MultiLine; }
    }

    public class ASPxLabel : Label, IPropertiesOwner { }

    public partial class ASPxCheckBox
    {
        /// <summary>A read-only box is shown disabled.</summary>
        public bool ReadOnly { get { return !Enabled; } set { Enabled = !value; } }
        public object Value { get { return Checked; } set { Checked = Convert.ToBoolean(value); } }
    }

    /// <summary>An item of a combo box, standing for an option of its list.</summary>
    public class ListEditItem
    {
        internal readonly ListItem Item;

        public ListEditItem() { Item = new ListItem(); }
        public ListEditItem(string text, object value) { Item = new ListItem(text, Convert.ToString(value)); }
        internal ListEditItem(ListItem item) { Item = item; }

        public string Text { get { return Item.Text; } set { Item.Text = value; } }
        public object Value { get { return Item.Value; } set { Item.Value = Convert.ToString(value); } }
        public bool Selected { get { return Item.Selected; } set { Item.Selected = value; } }

        public static implicit operator ListItem(ListEditItem item) => item.Item;
    }

    /// <summary>The items of a combo box, over the options of its list.</summary>
    public class ListEditItemCollection : System.Collections.Generic.IEnumerable<ListEditItem>
    {
        readonly ListItemCollection items;

        internal ListEditItemCollection(ListItemCollection items) { this.items = items; }

        public int Count { get { return items.Count; } }
        public ListEditItem this[int index] { get { return new ListEditItem(items[index]); } }
        public void Add(ListEditItem item) { items.Add(item.Item); }
        public ListEditItem Add(string text, object value) { ListEditItem item = new ListEditItem(text, value); items.Add(item.Item); return item; }
        public void Clear() { items.Clear(); }
        public void Add(string text) { items.Add(text); }
        public void Insert(int index, ListEditItem item) { items.Insert(index, item.Item); }

        public System.Collections.Generic.IEnumerator<ListEditItem> GetEnumerator()
        {
            foreach (ListItem item in items) yield return new ListEditItem(item);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>Combo box: a drop-down list; TextField/ValueField name the bound fields, Value is the selected item's value.</summary>
    [System.Web.UI.ParseChildren(true, "ListItems")]
    public class ASPxComboBox : DropDownList, IPropertiesOwner
    {
        public new ListEditItemCollection Items { get { return new ListEditItemCollection(base.Items); } }

        /// <summary>The list's items as the markup gives them (&lt;asp:ListItem&gt; children).</summary>
        [System.Web.UI.PersistenceMode(System.Web.UI.PersistenceMode.InnerDefaultProperty)]
        public ListItemCollection ListItems { get { return base.Items; } }

        /// <summary>Setting selects the list's option with the item's value.</summary>
        public new ListEditItem SelectedItem
        {
            get { return base.SelectedItem == null ? null : new ListEditItem(base.SelectedItem); }
            set { ClearSelection(); ListItem item = value == null ? null : base.Items.FindByValue(value.Item.Value); if (item != null) item.Selected = true; }
        }

        public string TextField { get { return DataTextField; } set { DataTextField = value; } }
        public string ValueField { get { return DataValueField; } set { DataValueField = value; } }
        public Type ValueType { get; set; }

        /// <summary>The selected item's text; setting selects the item with that value.</summary>
        public override string Text
        {
            get { return base.SelectedItem == null ? "" : base.SelectedItem.Text; }
            set { SelectedValue = value; }
        }

        public object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set { SelectedValue = value == null ? null : value.ToString(); }
        }

        /// <summary>Binding again keeps the chosen value when the new items still hold it.</summary>
        protected override void PerformDataBinding(System.Collections.IEnumerable dataSource)
        {
            string cValue = SelectedIndex >= 0 ? SelectedValue : null;
            base.PerformDataBinding(dataSource);
            if (cValue != null && base.Items.FindByValue(cValue) != null) SelectedValue = cValue;
        }
    }

    public enum GridViewRowType { Data }

    public partial class ASPxGridViewTableRowEventArgs : EventArgs
    {
        readonly object row;
        readonly PropertyDescriptorCollection fields;

        public ASPxGridViewTableRowEventArgs(object row, PropertyDescriptorCollection fields, TableRow tableRow)
        {
            this.row = row;
            this.fields = fields;
            Row = tableRow;
        }

        public GridViewRowType RowType { get { return GridViewRowType.Data; } }
        /// <summary>The row as rendered: a BackColor set here colours it.</summary>
        public TableRow Row { get; private set; }
        /// <summary>The value of the grid's KeyFieldName in the row.</summary>
        public object KeyValue { get; set; }
        public object GetValue(string fieldName)
        {
            PropertyDescriptor field = fields.Find(fieldName, true);
            object value = field == null ? null : field.GetValue(row);
            return value is DBNull ? null : value;
        }
    }

    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    public partial class ASPxGridView
    {
        /// <summary>Raised for each data row as it is rendered (HtmlRowCreated first).</summary>
        public event ASPxGridViewTableRowEventHandler HtmlRowPrepared;

        /// <summary>The field's value in the row at that index of the bound rows (null when none).</summary>
        public object GetRowValues(int visibleIndex, string fieldName)
        {
            if (visibleIndex < 0 || visibleIndex >= rows.Count) return null;
            PropertyDescriptor field = TypeDescriptor.GetProperties(rows[visibleIndex]).Find(fieldName, true);
            return field == null ? null : field.GetValue(rows[visibleIndex]);
        }

        TableRow OnHtmlRowPrepared(object row, PropertyDescriptorCollection fields)
        {
            TableRow tableRow = new TableRow();
            ASPxGridViewTableRowEventArgs e = new ASPxGridViewTableRowEventArgs(row, fields, tableRow) { KeyValue = KeyFieldName == null ? null : fields.Find(KeyFieldName, true)?.GetValue(row), VisibleIndex = rows.IndexOf(row) };
            if (HtmlRowCreated != null) HtmlRowCreated(this, e);
            if (HtmlRowPrepared != null) HtmlRowPrepared(this, e);
            return tableRow;
        }
    }

    public class ASPxGridViewDetailSettings
    {
        public bool ShowDetailRow { get; set; }
        public bool AllowOnlyOneMasterRowExpanded { get; set; }
    }

    public class ASPxGridViewDetailRowEventArgs : EventArgs
    {
        public int VisibleIndex { get; set; }
    }

    public delegate void ASPxGridViewDetailRowEventHandler(object sender, ASPxGridViewDetailRowEventArgs e);

    /// <summary>Detail rows: see GridExporterAndDetailRows.cs.</summary>
    public partial class ASPxGridView
    {
        readonly ASPxGridViewDetailSettings settingsDetail = new ASPxGridViewDetailSettings();
        public ASPxGridViewDetailSettings SettingsDetail { get { return settingsDetail; } }
        /// <summary>The stand-in grid has no edit form: a postback "update:key;Field=value;…" raises RowUpdating for the row of that key
        /// (values typed as the bound rows' fields).</summary>
        public event EventHandler<Data.ASPxDataUpdatingEventArgs> RowUpdating;
        public void CancelEdit() { }
        void UpdateRow(string argument)
        {
            string[] parts = argument.Split(';');
            PropertyDescriptorCollection fields = rows.Count == 0 ? PropertyDescriptorCollection.Empty : TypeDescriptor.GetProperties(rows[0]);
            Func<string, string, object> typed = (name, text) => { PropertyDescriptor f = fields.Find(name, true);
                return f == null ? text : Convert.ChangeType(text, Nullable.GetUnderlyingType(f.PropertyType) ?? f.PropertyType, CultureInfo.InvariantCulture); };
            var e = new Data.ASPxDataUpdatingEventArgs();
            e.Keys[KeyFieldName] = typed(KeyFieldName, parts[0]);
            for (int i = 1; i < parts.Length; i++) { string[] kv = parts[i].Split(new[] { '=' }, 2); e.NewValues[kv[0]] = typed(kv[0], kv[1]); }
            if (RowUpdating != null) RowUpdating(this, e);
        }
    }

    public partial class TabPage : Control
    {
        public string Text { get; set; }
    }

    public class TabControlCancelEventArgs : EventArgs
    {
        public TabPage Tab { get; set; }
    }

    public partial class ASPxPageControl : WebControl, IPropertiesOwner { }
}

namespace DevExpress.Web.Data
{
    /// <summary>The edited row of a grid update: its key and old/new field values.</summary>
    public class ASPxDataUpdatingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public System.Collections.Specialized.OrderedDictionary Keys { get; } = new System.Collections.Specialized.OrderedDictionary();
        public System.Collections.Specialized.OrderedDictionary OldValues { get; } = new System.Collections.Specialized.OrderedDictionary();
        public System.Collections.Specialized.OrderedDictionary NewValues { get; } = new System.Collections.Specialized.OrderedDictionary();
    }
}

namespace DevExpress.Web
{
    /// <summary>A callback's argument (the stand-in raises callbacks as postbacks with this argument).</summary>
    public class CallbackEventArgsBase : EventArgs
    {
        public CallbackEventArgsBase(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
    }

    public class ASPxGridViewCustomCallbackEventArgs : CallbackEventArgsBase
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameter) : base(parameter) { }
    }

    public delegate void CallbackEventHandlerBase(object sender, CallbackEventArgsBase e);
    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    /// <summary>A panel whose Callback is raised by a postback to it (__EVENTTARGET its UniqueID, __EVENTARGUMENT the parameter);
    /// JSProperties are written into the page as the panel's data-* attributes.</summary>
    public class ASPxCallbackPanel : Panel, IPropertiesOwner, IPostBackEventHandler
    {
        public System.Collections.Generic.Dictionary<string, object> JSProperties { get; } = new System.Collections.Generic.Dictionary<string, object>();
        public event CallbackEventHandlerBase Callback;
        public void RaisePostBackEvent(string eventArgument) { if (Callback != null) Callback(this, new CallbackEventArgsBase(eventArgument)); }
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            foreach (var p in JSProperties) writer.AddAttribute("data-" + p.Key, Convert.ToString(p.Value));
        }
    }

    public partial class ASPxGridView : IPostBackEventHandler
    {
        /// <summary>Raised by a postback to the grid (__EVENTTARGET its UniqueID, __EVENTARGUMENT the parameter) other than a detail row's expand.</summary>
        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
        /// <summary>Groups by the column: the stand-in marks the column (GroupIndex) and renders the rows flat.</summary>
        public int GroupBy(GridViewDataColumn column, int value) { if (column != null) column.GroupIndex = value; return value; }
    }

    public partial class GridViewDataColumn
    {
        public int GroupIndex { get; set; } = -1;
    }

    public partial class GridViewColumnCollection
    {
        /// <summary>The column with that name, field name or caption (null when none).</summary>
        public GridViewDataColumn this[string name] { get { foreach (GridViewDataColumn c in this) if (c.Name == name || c.FieldName == name || c.Caption == name) return c; return null; } }
    }
}
