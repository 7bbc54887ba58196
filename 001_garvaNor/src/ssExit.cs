/*
 * Preset exit button with a crimson "&Exit" caption and a 16-pixel exit icon; the Text override
 * stores the caption locally and repaints when it changes.
 */
using System.Drawing;

namespace garvaNor
{
	[System.ComponentModel.
      DesignerAttribute(typeof(garvaNor.Designer.ssExitDesigner))]
   public class ssExit:ssSimpleButton
   {
		/// <summary>
		/// Initial caption. Text is hidden from designer serialization, so a form's generated code
		/// never replaces this value and any change must be made at run time.
		/// </summary>
		private string _text="&Exit";
      //=======================================================
   	public ssExit()
		{
         ForeColor = Color.Crimson;
         using (System.Drawing.Icon icon = new System.Drawing.Icon(Properties.Resources.Exit, 16, 16))
            Image = icon.ToBitmap();
      }
      //=======================================================
      [System.ComponentModel.DesignerSerializationVisibility(
         System.ComponentModel.DesignerSerializationVisibility.Hidden)]
      [System.ComponentModel.DefaultValue("&Exit")]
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
