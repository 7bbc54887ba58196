/*
 * Preset cancel button built on ssSimpleButton: crimson text, a 16-pixel cancel icon, and a
 * caption held in its own field that the designer does not serialize.
 */
using System.Drawing;

namespace garvaNor
{
	[System.ComponentModel.
      DesignerAttribute(typeof(garvaNor.Designer.ssCancelDesigner))]
   public class ssCancel:ssSimpleButton
   {
		/// <summary>
		/// Caption backing field, which the getter returns instead of the base Text; the ampersand
		/// marks C as the Alt access key.
		/// </summary>
		private string _text="&Cancel";
      //=======================================================
   	public ssCancel()
		{
         ForeColor = Color.Crimson;
         using (System.Drawing.Icon icon = new System.Drawing.Icon(Properties.Resources.Cancel, 16, 16))
            Image = icon.ToBitmap();
      }
      //=======================================================
      [System.ComponentModel.DesignerSerializationVisibility(
         System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      [System.ComponentModel.DefaultValue("&Cancel")]
      public override string Text
      {
         get
         {
            return _text;
         }
         set
         {
            _text = value;
            // Repaint so the button shows the new caption.
            Invalidate();
         }
      }
   }
}
