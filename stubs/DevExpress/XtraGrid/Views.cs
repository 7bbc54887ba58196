// Stand-in for DevExpress WinForms (DevExpress.XtraGrid v14.2), written from the callers in
// 001_garvaNor: the grid view (columns, options, row deletion), its view info (row height) and its
// handler (keys), applied to the DataGridView of the GridControl that shows the view.
using System.Collections.ObjectModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base.Handler;
using DevExpress.XtraGrid.Views.Base.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ScrollVisibility { Auto, Always }

    public abstract class BaseView
    {
        internal readonly GridControl Grid;
        internal BaseViewInfo ViewInfo;
        internal BaseViewHandler Handler;

        protected BaseView(GridControl grid)
        {
            Grid = grid;
        }

        internal DataGridView Table { get { return Grid == null ? null : Grid.Table; } }
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    public abstract class BaseViewInfo { }
}

namespace DevExpress.XtraGrid.Views.Base.Handler
{
    public abstract class BaseViewHandler
    {
        protected virtual void OnKeyDown(KeyEventArgs e) { }

        internal void ProcessKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        readonly AppearanceObject appearanceCell = new AppearanceObject();

        public GridColumn()
        {
            Width = 75;
            Visible = true;
        }

        public string Name { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public int Width { get; set; }
        public bool Visible { get; set; }
        public AppearanceObject AppearanceCell { get { return appearanceCell; } }
    }

    /// <summary>A view's columns; an added column appears in the grid with its settings at that time.</summary>
    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly Views.Base.BaseView view;

        internal GridColumnCollection(Views.Base.BaseView view)
        {
            this.view = view;
        }

        protected override void InsertItem(int index, GridColumn column)
        {
            base.InsertItem(index, column);
            DataGridView table = view.Table;
            if (table == null) return;
            DataGridViewTextBoxColumn tableColumn = new DataGridViewTextBoxColumn();
            tableColumn.Name = column.Name;
            tableColumn.HeaderText = column.Caption;
            tableColumn.DataPropertyName = column.FieldName;
            tableColumn.Width = column.Width;
            tableColumn.Visible = column.Visible;
            tableColumn.DefaultCellStyle.Font = column.AppearanceCell.Font;
            table.Columns.Insert(index, tableColumn);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridState { Normal, Editing }

    public class GridOptionsView
    {
        readonly GridView view;
        bool columnAutoWidth;

        internal GridOptionsView(GridView view)
        {
            this.view = view;
            ColumnAutoWidth = true;
        }

        /// <summary>True stretches the columns over the grid's width; false keeps their own widths.</summary>
        public bool ColumnAutoWidth
        {
            get { return columnAutoWidth; }
            set
            {
                columnAutoWidth = value;
                if (view.Table != null)
                    view.Table.AutoSizeColumnsMode = value ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            }
        }
    }

    public class GridView : Base.BaseView
    {
        readonly GridOptionsView optionsView;
        readonly GridColumnCollection columns;

        public GridView(GridControl grid) : base(grid)
        {
            columns = new GridColumnCollection(this);
            optionsView = new GridOptionsView(this);
        }

        protected virtual string ViewName { get { return "GridView"; } }

        public GridOptionsView OptionsView { get { return optionsView; } }
        public GridColumnCollection Columns { get { return columns; } }
        /// <summary>Kept only: the DataGridView shows its horizontal scroll bar whenever the columns are wider than it.</summary>
        public Base.ScrollVisibility HorzScrollVisibility { get; set; }

        /// <summary>The row with the focus, or -1 when there is none.</summary>
        public int FocusedRowHandle
        {
            get { return Table == null || Table.CurrentCell == null ? -1 : Table.CurrentCell.RowIndex; }
        }

        public GridState State
        {
            get { return Table != null && Table.IsCurrentCellInEditMode ? GridState.Editing : GridState.Normal; }
        }

        public void DeleteRow(int rowHandle)
        {
            if (Table != null && rowHandle >= 0 && rowHandle < Table.Rows.Count) Table.Rows.RemoveAt(rowHandle);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>Column layout passed to row-height calculation.</summary>
    public class GridColumnsInfo { }

    public class GridViewInfo : BaseViewInfo
    {
        public GridViewInfo(GridView gridView) { }

        /// <summary>Row height: the font's height plus padding, at least min.</summary>
        public virtual int CalcRowHeight(System.Drawing.Graphics graphics, int rowHandle, int min, int level, bool useCache, GridColumnsInfo columns)
        {
            return System.Math.Max(min, Control.DefaultFont.Height + 4);
        }

        public virtual int MinRowHeight { get { return Control.DefaultFont.Height + 9; } }
    }
}

namespace DevExpress.XtraGrid.Views.Grid.Handler
{
    public class GridHandler : BaseViewHandler
    {
        public GridHandler(GridView gridView)
        {
            View = gridView;
        }

        public GridView View { get; private set; }
    }
}
