/*
 * Registers the view name daldaLioViewControl with the grid and supplies the matching view, view
 * info and handler. daldaLioControl uses this registration to create its default view.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;

namespace garvaNor.Controls.DesktopControls
{
    public class daldaLioViewInfoRegistrator : GridInfoRegistrator
    {
        public override string ViewName
        {
            get { return "daldaLioViewControl"; }
        }
        public override BaseView CreateView(GridControl grid)
        {
            return new daldaLioViewControl(grid);
        }

        public override DevExpress.XtraGrid.Views.Base.ViewInfo.BaseViewInfo CreateViewInfo(BaseView view)
        {
            // The as casts pass null when the view is not an daldaLioViewControl.
            return new daldaLioViewInfo(view as daldaLioViewControl);
        }
        public override DevExpress.XtraGrid.Views.Base.Handler.BaseViewHandler CreateHandler(BaseView view)
        {
            return new daldaLioHandler(view as daldaLioViewControl);
        }
    }
}
