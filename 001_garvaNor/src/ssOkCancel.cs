/*
 * OK and Cancel buttons combined in one user control. The designer part places them side by side,
 * with OK at the left and Cancel 81 pixels over. The properties return the buttons themselves, so
 * hosts can attach click handlers or change captions.
 */
using System.ComponentModel;
using System.Drawing;

namespace garvaNor
{
	[System.ComponentModel.
      DesignerAttribute(typeof(garvaNor.Designer.ssOkCancelDesigner))]
   [System.Drawing.ToolboxBitmap(typeof(DevExpress.XtraEditors.SimpleButton))]
   public partial class ssOkCancel:ssUserControl
	{
      #region Constructors________________________________________
   	public ssOkCancel()
		{
			InitializeComponent();
		}
      #endregion
      #region Properties__________________________________________
      /// <summary>
      /// Content serialization saves edits made to the button's own properties into the host's
      /// code, and Browsable(false) keeps the button out of the property grid.
      /// </summary>
      [Category("ChieldControls")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Browsable(false)]
      public ssOk Ok
      {
         get{return this.btnOk;}
      }
      //---------------------------------------------------
      [Category("ChieldControls")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
      [Browsable(false)]
      public ssCancel Cancel
      {
         get{return this.btnCancel;}
      }
      #endregion
   }
}
