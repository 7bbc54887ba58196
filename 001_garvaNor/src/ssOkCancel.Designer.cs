namespace garvaNor
{
   partial class ssOkCancel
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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ssOkCancel));
         this.btnOk = new garvaNor.ssOk();
         this.btnCancel = new garvaNor.ssCancel();
         this.SuspendLayout();
         // 
         // btnOk
         // 
         this.btnOk.Appearance.Font = new System.Drawing.Font("Calibri", 10F);
         this.btnOk.Appearance.ForeColor = System.Drawing.Color.Green;
         this.btnOk.Appearance.Options.UseFont = true;
         this.btnOk.Appearance.Options.UseForeColor = true;
         this.btnOk.Image = ((System.Drawing.Image)(resources.GetObject("btnOk.Image")));
         this.btnOk.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
         this.btnOk.Location = new System.Drawing.Point(0, 0);
         this.btnOk.Name = "btnOk";
         this.btnOk.Size = new System.Drawing.Size(75, 23);
         this.btnOk.TabIndex = 0;
         // 
         // btnCancel
         // 
         this.btnCancel.Appearance.Font = new System.Drawing.Font("Calibri", 10F);
         this.btnCancel.Appearance.ForeColor = System.Drawing.Color.Crimson;
         this.btnCancel.Appearance.Options.UseFont = true;
         this.btnCancel.Appearance.Options.UseForeColor = true;
         this.btnCancel.Image = ((System.Drawing.Image)(resources.GetObject("btnCancel.Image")));
         this.btnCancel.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
         this.btnCancel.Location = new System.Drawing.Point(81, 0);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.Size = new System.Drawing.Size(75, 23);
         this.btnCancel.TabIndex = 1;
         // 
         // ssOkCancel
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.btnCancel);
         this.Controls.Add(this.btnOk);
         this.Name = "ssOkCancel";
         this.Size = new System.Drawing.Size(156, 24);
         this.ResumeLayout(false);

      }

      #endregion

      public ssOk btnOk;
      public ssCancel btnCancel;
   }
}
