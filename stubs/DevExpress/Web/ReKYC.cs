// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2): the row index of the grid's row event and
// the look-up of a control in a row's cell template, which the ReKYC status page (ReKYCstatus) calls.
// The stand-in grid renders no cell templates, so the look-up finds nothing.
using System.Web.UI;

namespace DevExpress.Web
{
    public partial class ASPxGridViewTableRowEventArgs
    {
        public int VisibleIndex { get; set; }
    }

    public partial class ASPxGridView
    {
        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            return null;
        }
    }
}
