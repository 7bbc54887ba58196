// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2): the row index of the grid's row event, a data
// column's cell template (DataItemTemplate, instantiated per row and bound to the row) and the look-up of a
// control in a row's cell template, which the ReKYC status page (ReKYCstatus) calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace DevExpress.Web
{
    public partial class ASPxGridViewTableRowEventArgs
    {
        public int VisibleIndex { get; set; }
    }

    public partial class GridViewDataColumn
    {
        [TemplateContainer(typeof(GridViewDataItemTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate DataItemTemplate { get; set; }
    }

    public partial class ASPxGridView
    {
        readonly Dictionary<string, GridViewDataItemTemplateContainer> cells = new Dictionary<string, GridViewDataItemTemplateContainer>();

        /// <summary>The control of that id in the row's cell templates (of the column, or of any column when null).</summary>
        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            foreach (GridViewDataColumn c in columns)
                if ((column == null || c == column) && c.DataItemTemplate != null && visibleIndex >= 0 && visibleIndex < rows.Count)
                {
                    Control found = RowCell(visibleIndex, c).FindControl(id);
                    if (found != null) return found;
                }
            return null;
        }

        void ClearRowCells()
        {
            foreach (GridViewDataItemTemplateContainer cell in cells.Values) Controls.Remove(cell);
            cells.Clear();
        }

        /// <summary>The column's template in the row, made and bound once (per binding of the grid).</summary>
        GridViewDataItemTemplateContainer RowCell(int visibleIndex, GridViewDataColumn column)
        {
            string key = visibleIndex + "_" + columns.IndexOf(column);
            GridViewDataItemTemplateContainer cell;
            if (cells.TryGetValue(key, out cell)) return cell;
            EnsureChildControls();
            object row = rows[visibleIndex];
            PropertyDescriptor field = column.FieldName == null ? null : TypeDescriptor.GetProperties(row).Find(column.FieldName, true);
            PropertyDescriptor keyField = KeyFieldName == null ? null : TypeDescriptor.GetProperties(row).Find(KeyFieldName, true);
            cell = new GridViewDataItemTemplateContainer { ID = "cell" + key, DataItem = row, VisibleIndex = visibleIndex,
                Text = field == null ? "" : System.Convert.ToString(field.GetValue(row)), KeyValue = keyField == null ? null : keyField.GetValue(row) };
            column.DataItemTemplate.InstantiateIn(cell);
            Controls.Add(cell);
            cell.DataBind();
            cells[key] = cell;
            return cell;
        }
    }
}
