// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2), written from the callers in 001_garvaNor
// (garvaNor.Controls.BrowserControls.ASPxGridView): a grid that renders its data source as an HTML
// table, one column per visible data column.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    /// <summary>
    /// The stub's enum has only these two modes, so a new grid's Mode is Inline, while DevExpress's
    /// ASPxGridView starts in EditForm mode.
    /// </summary>
    public enum GridViewEditingMode { Inline, PopupEditForm }

    public class ASPxGridViewEditingSettings
    {
        public GridViewEditingMode Mode { get; set; }
    }

    /// <summary>A column showing the data field FieldName under the header Caption.</summary>
    public partial class GridViewDataColumn
    {
        public GridViewDataColumn()
        {
            Visible = true;
        }

        public string Name { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public Unit Width { get; set; }
        public bool Visible { get; set; }
    }

    public class GridViewDataTextColumn : GridViewDataColumn, IPropertiesOwner { }

    public partial class GridViewColumnCollection : Collection<GridViewDataColumn> { }

    /// <summary>The control a data cell's template is instantiated in (its row is the data item of the template's bindings).</summary>
    public class GridViewDataItemTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        public string Text { get; set; }
        public object KeyValue { get; set; }
        public object DataItem { get; set; }
        public int VisibleIndex { get; set; }
        int IDataItemContainer.DataItemIndex { get { return VisibleIndex; } }
        int IDataItemContainer.DisplayIndex { get { return VisibleIndex; } }
    }

    public partial class ASPxGridView : WebControl, IPropertiesOwner
    {
        readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        readonly ASPxGridViewEditingSettings settingsEditing = new ASPxGridViewEditingSettings();
        List<object> rows = new List<object>();

        public ASPxGridView() : base(HtmlTextWriterTag.Table)
        {
            AutoGenerateColumns = true;
        }

        public GridViewColumnCollection Columns { get { return columns; } }
        public ASPxGridViewEditingSettings SettingsEditing { get { return settingsEditing; } }
        /// <summary>With no columns given, one column per field of the first row.</summary>
        public bool AutoGenerateColumns { get; set; }
        /// <summary>A DataTable, DataView or any list of objects.</summary>
        public object DataSource { get; set; }

        public override void DataBind()
        {
            base.DataBind();
            rows = new List<object>();
            ClearRowCells();
            object source = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource;
            if (source is IEnumerable)
                foreach (object row in (IEnumerable)source) rows.Add(row);
            if (AutoGenerateColumns && columns.Count == 0 && rows.Count > 0)
                foreach (PropertyDescriptor field in TypeDescriptor.GetProperties(rows[0]))
                    columns.Add(new GridViewDataTextColumn { Name = field.Name, Caption = field.Name, FieldName = field.Name });
            AfterDataBind();
        }

        partial void AfterDataBind();

        /// <summary>
        /// Each visible column gets one th in the header and one td per row; a column without a
        /// FieldName, or whose field the row lacks, shows an empty cell.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            if (SettingsDetail.ShowDetailRow) { writer.RenderBeginTag(HtmlTextWriterTag.Th); writer.RenderEndTag(); }
            foreach (GridViewDataColumn column in columns)
            {
                if (!column.Visible) continue;
                if (!column.Width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, column.Width.ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.WriteEncodedText(column.Caption ?? column.FieldName ?? "");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            // Every bound row goes into one table with no pager, while DevExpress's grid shows its
            // rows a page at a time by default.
            for (int index = 0; index < rows.Count; index++)
            {
                object row = rows[index];
                PropertyDescriptorCollection fields = TypeDescriptor.GetProperties(row);
                TableRow tableRow = OnHtmlRowPrepared(row, fields);
                if (!tableRow.BackColor.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, System.Drawing.ColorTranslator.ToHtml(tableRow.BackColor));
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                RenderExpandCell(writer, index, row);
                foreach (GridViewDataColumn column in columns)
                {
                    if (!column.Visible) continue;
                    PropertyDescriptor field = column.FieldName == null ? null : fields[column.FieldName];
                    object value = field == null ? null : field.GetValue(row);
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    if (column.DataItemTemplate != null) RowCell(index, column).RenderControl(writer);
                    else writer.WriteEncodedText(value == null ? "" : value.ToString());
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                RenderDetailRow(writer, index);
            }
        }
    }
}
