/*
 * Preset delete button: a crimson "&Delete" caption and a 16-pixel recycle bin icon, with the
 * caption kept in a private field rather than in the base Text.
 */
using System.Drawing;

namespace garvaNor
{
   [System.ComponentModel.
      DesignerAttribute(typeof(garvaNor.Designer.ssDeleteDesigner))]
   public class ssDelete:ssSimpleButton
   {
		private string _text="&Delete";
      //======================================================
   	public ssDelete()
		{
			ForeColor=Color.Crimson;
         // The Icon constructor picks the resource image closest to 16×16, and ToBitmap turns it
         // into the Image the button draws.
         using (System.Drawing.Icon icon = new System.Drawing.Icon(Properties.Resources.RecycleBin, 16, 16))
            Image = icon.ToBitmap();
		}
      //======================================================
      [System.ComponentModel.DesignerSerializationVisibility(
         System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      [System.ComponentModel.DefaultValue("&Delete")]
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
