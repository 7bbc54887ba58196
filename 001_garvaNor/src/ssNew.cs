/*
 * Preset new button with a medium-blue "&New" caption and a 16-pixel icon from the New resource;
 * its Text property reads and writes a private field.
 */
using System.Drawing;

namespace garvaNor
{
   [System.ComponentModel.
      DesignerAttribute(typeof(garvaNor.Designer.ssNewDesigner))]
   public class ssNew:ssSimpleButton
   {
		private string _text="&New";
      //======================================================
   	public ssNew()
		{
			ForeColor=Color.MediumBlue;
         using (System.Drawing.Icon icon = new System.Drawing.Icon(Properties.Resources.New, 16, 16))
            Image = icon.ToBitmap();
      }
      //======================================================
      [System.ComponentModel.DesignerSerializationVisibility(
         System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      [System.ComponentModel.DefaultValue("&New")]
      public override string Text
      {
         get
         {
            return _text;
         }
         set
         {
            _text = value;
            // Invalidate after storing the caption, because the base Text is never set and only a
            // repaint shows the change.
            Invalidate();
         }
      }
   }
}
