/*
 * Base user control that raises an Init event after every paint and owns a component container
 * that is disposed along with it.
 */
using System;
using System.Windows.Forms;

namespace garvaNor
{
   [System.Drawing.ToolboxBitmap(typeof(UserControl))]
   public class ssUserControl:System.Windows.Forms.UserControl
	{
      /// <summary>
      /// Container created in InitializeComponent and disposed only when Dispose runs with
      /// disposing true.
      /// </summary>
      System.ComponentModel.IContainer tc=null;
      //======================================================
      public event EventHandler Init;
      // A private method to raise the event with an event
      // data object
      private void _Init(EventArgs e)
      {
         // Copying the delegate first means a handler removed after the null check cannot lead to
         // a call on null.
         EventHandler h=this.Init;
         if (h != null) h(this, e);
      }
      //------------------------------------------------------
      public ssUserControl()
		{
			InitializeComponent();
		}
      //------------------------------------------------------
      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);
         // Runs on every repaint, not just once, and passes null EventArgs, so handlers must cope
         // with repeated calls and a null argument.
         this._Init(null);
      }
      //------------------------------------------------------
      protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
            if(tc!=null) tc.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code

		private void InitializeComponent()
		{
            tc=new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
      #endregion      
   }

}
