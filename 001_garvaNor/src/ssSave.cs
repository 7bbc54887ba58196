/*
 * Preset save button with a green "&Save" caption and a 16-pixel save icon; Text lives in a
 * private field, and setting it repaints the button.
 */
using System.Drawing;

namespace garvaNor
{
   [System.ComponentModel.
      DesignerAttribute(typeof(garvaNor.Designer.ssCancelDesigner))]
   public class ssSave:ssSimpleButton
   {
		private string _text="&Save";
      //======================================================
   	public ssSave()
		{
			ForeColor=Color.Green;
         // Icon(..., 16, 16) selects the closest-sized image in the icon resource before ToBitmap
         // turns it into the button Image.
         using (System.Drawing.Icon icon = new System.Drawing.Icon(Properties.Resources.Save, 16, 16))
            Image = icon.ToBitmap();
      }
      //======================================================
      [System.ComponentModel.DesignerSerializationVisibility(
         System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      [System.ComponentModel.DefaultValue("&Save")]
      public override string Text
      {
         get
         {
            return _text;
         }
         set
         {
            _text = value;
            Invalidate();
         }
      }
   }
}
