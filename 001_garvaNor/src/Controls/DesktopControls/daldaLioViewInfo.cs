/*
 * Grid row layout that sets every row's minimum height two below the base value, so rows can be
 * drawn shorter.
 */
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace garvaNor.Controls.DesktopControls
{
    public class daldaLioViewInfo : GridViewInfo
    {
        public daldaLioViewInfo(GridView gridView)
            : base(gridView)
        {
        }

        public override int CalcRowHeight(System.Drawing.Graphics graphics, int rowHandle, int min, int level, bool useCache, GridColumnsInfo columns)
        {
            // The caller's min is ignored and the overridden MinRowHeight, which is base minus
            // two, is passed instead.
            return base.CalcRowHeight(graphics, rowHandle, MinRowHeight, level, useCache, columns);
        }
        public override int MinRowHeight
        {
            get { return base.MinRowHeight - 2; }
        }



    }
}
