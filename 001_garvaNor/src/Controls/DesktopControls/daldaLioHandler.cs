/*
 * Adds Delete-key row deletion to the grid. The base handler processes the key first, then the
 * focused row is removed.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Handler;

namespace garvaNor.Controls.DesktopControls
{
    public class daldaLioHandler : GridHandler
    {
        public daldaLioHandler(GridView gridView) : base(gridView)
        {
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // KeyData must be Delete with no modifier keys, and a Normal state rules out in-cell
            // editing.
            if (e.KeyData == Keys.Delete && View.State == GridState.Normal)
            {
                View.DeleteRow(View.FocusedRowHandle);
            }
        }
    }
}
