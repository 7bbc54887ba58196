using DevExpress.Utils;

namespace garvaNor
{
   partial class ssHelp
   {
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.ssToolTipController1 = new garvaNor.ssToolTipController();
         this.ssPictureEdit1 = new garvaNor.ssPictureEdit();
         this.ssLabel1 = new garvaNor.ssLabel();
         ((System.ComponentModel.ISupportInitialize)(this.ssPictureEdit1.Properties)).BeginInit();
         this.SuspendLayout();
         // 
         // ssPictureEdit1
         // 
         this.ssPictureEdit1.Dock = System.Windows.Forms.DockStyle.Left;
         this.ssPictureEdit1.Location = new System.Drawing.Point(0, 0);
         this.ssPictureEdit1.Name = "ssPictureEdit";
         this.ssPictureEdit1.Size = new System.Drawing.Size(32, 32);
         this.ssPictureEdit1.TabIndex = 2;
         this.ssPictureEdit1.ToolTipController = this.ssToolTipController1;
         // 
         // ssLabel1
         // 
         this.ssLabel1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
         this.ssLabel1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.ssLabel1.Location = new System.Drawing.Point(32, 0);
         this.ssLabel1.Name = "ssLabel";
         this.ssLabel1.Size = new System.Drawing.Size(32, 32);
         this.ssLabel1.TabIndex = 3;
         this.ssLabel1.ToolTipController = this.ssToolTipController1;
         // 
         // ssHelp
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.ssLabel1);
         this.Controls.Add(this.ssPictureEdit1);
         this.Name = "ssHelp";
         this.Size = new System.Drawing.Size(64, 32);
         ((System.ComponentModel.ISupportInitialize)(this.ssPictureEdit1.Properties)).EndInit();
         this.ResumeLayout(false);

      }

      #endregion

      private ssToolTipController ssToolTipController1;
      private ssPictureEdit ssPictureEdit1;
      private ssLabel ssLabel1;
   }
}
