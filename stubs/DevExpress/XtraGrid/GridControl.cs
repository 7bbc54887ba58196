// Stand-in for DevExpress WinForms (DevExpress.XtraGrid v14.2), written from the callers in
// 001_garvaNor (daldaLioControl and its view, view info, handler and registrator). The grid shows
// its main view in a System.Windows.Forms.DataGridView; views are made by name through the
// registrators that RegisterAvailableViewsCore adds, each giving its view, view info and handler.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl
    {
        readonly InfoCollection availableViews = new InfoCollection();
        readonly List<BaseView> views = new List<BaseView>();
        internal readonly DataGridView Table = new DataGridView();

        public GridControl()
        {
            Table.Dock = DockStyle.Fill;
            Table.AllowUserToAddRows = false;
            Table.AllowUserToDeleteRows = false;
            Table.RowHeadersVisible = false;
            Table.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (views.Count > 0 && views[0].Handler != null) views[0].Handler.ProcessKeyDown(e);
            };
            Controls.Add(Table);
            RegisterAvailableViewsCore(availableViews);
            BaseView mainView = CreateDefaultView();
            if (mainView != null) views.Add(mainView);
        }

        /// <summary>The grid's views; the first is the main view, made by CreateDefaultView.</summary>
        public ReadOnlyCollection<BaseView> ViewCollection { get { return views.AsReadOnly(); } }

        /// <summary>Makes the view registered under name (null if none), with its view info and handler.</summary>
        public virtual BaseView CreateView(string name)
        {
            foreach (GridInfoRegistrator registrator in availableViews)
            {
                if (registrator.ViewName != name) continue;
                BaseView view = registrator.CreateView(this);
                view.ViewInfo = registrator.CreateViewInfo(view);
                view.Handler = registrator.CreateHandler(view);
                GridViewInfo gridViewInfo = view.ViewInfo as GridViewInfo;
                if (gridViewInfo != null)
                    using (Bitmap bitmap = new Bitmap(1, 1))
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                        Table.RowTemplate.Height = gridViewInfo.CalcRowHeight(graphics, 0, gridViewInfo.MinRowHeight, 0, false, new GridColumnsInfo());
                return view;
            }
            return null;
        }

        protected virtual BaseView CreateDefaultView()
        {
            return CreateView("GridView");
        }

        protected virtual void RegisterAvailableViewsCore(InfoCollection collection)
        {
            collection.Add(new GridInfoRegistrator());
        }
    }
}

namespace DevExpress.XtraGrid.Registrator
{
    public class InfoCollection : Collection<GridInfoRegistrator> { }

    /// <summary>Registers the view name "GridView" with the plain grid view, view info and handler.</summary>
    public class GridInfoRegistrator
    {
        public virtual string ViewName { get { return "GridView"; } }

        public virtual BaseView CreateView(GridControl grid)
        {
            return new Views.Grid.GridView(grid);
        }

        public virtual Views.Base.ViewInfo.BaseViewInfo CreateViewInfo(BaseView view)
        {
            return new GridViewInfo(view as Views.Grid.GridView);
        }

        public virtual Views.Base.Handler.BaseViewHandler CreateHandler(BaseView view)
        {
            return new Views.Grid.Handler.GridHandler(view as Views.Grid.GridView);
        }
    }
}
