// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2): the editors and grid members that the
// top-folder pages of 002_ConnectDotNet (area Root) call. Each editor is the matching ASP.NET control.
using System;
using System.ComponentModel;
using System.Globalization;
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
    }

    /// <summary>Combo box: a drop-down list; TextField/ValueField name the bound fields, Value is the selected item's value.</summary>
    public class ASPxComboBox : DropDownList, IPropertiesOwner
    {
        public string TextField { get { return DataTextField; } set { DataTextField = value; } }
        public string ValueField { get { return DataValueField; } set { DataValueField = value; } }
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
            if (cValue != null && Items.FindByValue(cValue) != null) SelectedValue = cValue;
        }
    }

    public enum GridViewRowType { Data }

    public class ASPxGridViewTableRowEventArgs : EventArgs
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
        /// <summary>Raised for each data row as it is rendered.</summary>
        public event ASPxGridViewTableRowEventHandler HtmlRowPrepared;

        TableRow OnHtmlRowPrepared(object row, PropertyDescriptorCollection fields)
        {
            TableRow tableRow = new TableRow();
            if (HtmlRowPrepared != null) HtmlRowPrepared(this, new ASPxGridViewTableRowEventArgs(row, fields, tableRow));
            return tableRow;
        }
    }
}
