/*
 * Help panel pairing a 32-pixel picture docked at the left with a label filling the rest, both
 * wired to one tooltip controller. The designer part creates these children, and this class only
 * exposes them read-only.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace garvaNor
{
	[System.ComponentModel.
      DesignerAttribute(typeof(garvaNor.Designer.ssHelpDesigner))]
   public partial class ssHelp:ssUserControl
   {
      #region Constructors________________________________________
   	public ssHelp()
		{
			// Must run before any getter is used, since it creates the children the properties
			// return.
			InitializeComponent();
		}
      #endregion
      #region Properties__________________________________________
      /// <summary>
      /// Content serialization writes changes to the child's own properties into the host form's
      /// code, while Browsable(false) keeps the child out of the property grid.
      /// </summary>
      [Category("ssChildControls")]
      [DesignerSerializationVisibility(
         DesignerSerializationVisibility.Content)]
      [Browsable(false)]
      public ssPictureEdit pictureEdit
      {
         get { return ssPictureEdit1; }
      }
      //-----------------------------------------------------------
      [Category("ssChildControls")]
      [DesignerSerializationVisibility(
         DesignerSerializationVisibility.Content)]
      [Browsable(false)]
      public ssLabel label
      {
         get { return ssLabel1; }
      }
      //-----------------------------------------------------------
      [Category("ssChildControls")]
      [DesignerSerializationVisibility(
         DesignerSerializationVisibility.Content)]
      [Browsable(false)]
      public ssToolTipController toolTipController
      {
         get { return ssToolTipController1; }
      }
      #endregion
   }
}
