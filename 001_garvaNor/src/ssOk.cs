/*
 * Preset OK button: a green "&Ok" caption, a 16-pixel OK icon, and a caption stored in a field the
 * designer does not serialize.
 */
using System.Drawing;

namespace garvaNor
{
   [System.ComponentModel.
      DesignerAttribute(typeof(garvaNor.Designer.ssOkDesigner))]
   public class ssOk:ssSimpleButton
   {
		/// <summary>
		/// Backing value for Text; the ampersand marks O as the Alt access key, and the setter
		/// replaces this value and repaints.
		/// </summary>
		private string _text="&Ok";
      //======================================================
   	public ssOk()
		{
			ForeColor=Color.Green;
         using (System.Drawing.Icon icon = new System.Drawing.Icon(Properties.Resources.Ok, 16, 16))
            Image = icon.ToBitmap();
      }
      //======================================================
      [System.ComponentModel.DesignerSerializationVisibility(
         System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      [System.ComponentModel.DefaultValue("&Ok")]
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
