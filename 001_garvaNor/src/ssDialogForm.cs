/*
 * Base dialog window that is fixed and not resizable, has no taskbar entry, opens centred on its
 * parent and closes when Escape is pressed anywhere in it.
 */
using System.Windows.Forms;

namespace garvaNor
{
   public partial class ssDialogForm : ssForm
   {
      //=====================================================
      public ssDialogForm()
      {
         InitializeComponent();
         MinimizeBox = false;
         MaximizeBox = false;
         FormBorderStyle = FormBorderStyle.FixedDialog;
         ShowInTaskbar = false;
         StartPosition = FormStartPosition.CenterParent;
         // KeyPreview lets the form see keys before the focused child control, so Escape reaches
         // the handler from any field.
         KeyPreview = true;
         KeyDown += new KeyEventHandler(SsDialogForm_KeyDown);
      }
      //=====================================================
      private void SsDialogForm_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.KeyCode == Keys.Escape)
         {
            Close();
         }

      }
   }
}
