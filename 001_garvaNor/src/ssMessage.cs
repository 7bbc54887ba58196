/*
 * Message panel that renders a heading, an optional icon and message text as an HTML page inside a
 * docked ssWebBrowser child. Each style property stores its value and invalidates the control. The
 * inherited Init event, raised on each paint, calls SetMessage, which rebuilds the whole page from
 * the current fields. A property change therefore reaches the browser on the next paint, while
 * calling SetMessage directly updates it at once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web.UI;

namespace garvaNor
{
	public class ssMessage : ssUserControl
	{
      /// <summary>
      /// Null means no icon, and SetMessage then leaves out both the icon cell and the heading
      /// colspan.
      /// </summary>
      private Bitmap _cIconFile=null;
		private System.ComponentModel.Container components = null;
      //---------------------------------------------------
		public ssMessage()
		{
			InitializeComponent();
			// Set after InitializeComponent. SetMessage copies this colour into the page
			// background, which by default is rgb(255,255,255).
			this.BackColor=Color.White;
		}
      //---------------------------------------------------
      private string _cHeading = "";
      [System.ComponentModel.CategoryAttribute("TorriRel"),
      System.ComponentModel.DefaultValue(""),
      System.ComponentModel.Editor(
         typeof(System.ComponentModel.Design.MultilineStringEditor), 
         typeof(System.Drawing.Design.UITypeEditor))]
      public string cHeading
      {
         get{return _cHeading;}
         set 
         {
            _cHeading = value;
            // Every setter follows this pattern: it stores the value, then Invalidate leads
            // through paint and Init to a page rebuild.
            this.Invalidate();
         }
      }
      //---------------------------------------------------
      private Font _cHeadingFont=new Font("Calibri",12,FontStyle.Bold);
      [System.ComponentModel.CategoryAttribute("TorriRel")]
      public Font cHeadingFont
      {
         get{return _cHeadingFont;}
         set 
         {
            _cHeadingFont = value;
            this.Invalidate();
         }
      }
      //---------------------------------------------------
      private Color _cHeadingColor=Color.Gray;
      [System.ComponentModel.CategoryAttribute("TorriRel")]
      public Color cHeadingColor
      {
         get{return _cHeadingColor;}
         set 
         {
            _cHeadingColor = value;
            this.Invalidate();
         }
      }
      //-------------------------------------------------
      private string _cMessage = "";
      [System.ComponentModel.CategoryAttribute("TorriRel"),
      System.ComponentModel.DefaultValue(""),
      System.ComponentModel.Editor(
         typeof(System.ComponentModel.Design.MultilineStringEditor), 
         typeof(System.Drawing.Design.UITypeEditor))]
      public string cMessage
      {
         get{return _cMessage;}
         set 
         {
            _cMessage = value;
            this.Invalidate();
         }
      }
      //-----------------------------------------------------------
      private Font _cMessageFont=new Font("Calibri",10,FontStyle.Regular);
      [System.ComponentModel.CategoryAttribute("TorriRel")]
      public Font cMessageFont
      {
         get{return _cMessageFont;}
         set 
         {
            _cMessageFont = value;
            this.Invalidate();
         }
      }
      //-----------------------------------------------------------
      private Color _cMessageColor=Color.Black;
      [System.ComponentModel.CategoryAttribute("TorriRel")]
      public Color cMessageColor
      {
         get{return _cMessageColor;}
         set 
         {
            _cMessageColor = value;
            this.Invalidate();
         }
      }
      //-----------------------------------------------------------
      [System.ComponentModel.CategoryAttribute("TorriRel")]
      public Bitmap cIconFile
      {
         get { return _cIconFile; }
         set 
         { 
            _cIconFile = value;
            this.Invalidate();
         }     
      }
      //-------------------------------------------------
      public void SetMessage(string cMessage = "")
      {
         // An empty argument falls back to the stored cMessage, which the Init handler relies on.
         // A non-empty argument is shown without being stored, so the next paint brings back the
         // stored text.
         if (cMessage == "") cMessage = _cMessage;
			string cColSpan = "";
         string cIconTd = "";
         if (this._cIconFile!=null)
         {
            // With an icon the table has two columns, so the heading cell must span both to sit
            // above the icon and the text.
            cColSpan = "colspan=2";
            //Convert the bitmap to a string base64
            String cBase64 = "";
            Bitmap bm = this._cIconFile;
            using (MemoryStream ms = new MemoryStream())
            {
               // The bitmap is written as PNG in memory and base64-encoded, so it can go inline as
               // a data URI with no file for the browser to load.
               bm.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
               ms.Position = 0;
               cBase64 = Convert.ToBase64String(ms.ToArray());
            }
            //-----------------------------------------
            cIconTd = @"
						<td style=""vertical-align:top;padding-right:10px"">
						 <img alt=""Embedded Image"" src=""data:image/png;base64," + cBase64 + @"""/>
						</td>";
         }

         string cHeadingTd = "";
         if (this._cHeading != "")
         {
				// The default heading font and colour trace to "font:12pt Calibri;
				// font-weight:bold; color:rgb(128,128,128)" plus an underline; Font.Size is
				// written as points, which matches fonts created in points.
				string cHeadingStyle = String.Format(System.Globalization.CultureInfo.InvariantCulture, @"
						font:{0}pt {1};
						font-weight:{2};
						font-style:{6};
						color:rgb({3},{4},{5});
						text-decoration:underline;",
            _cHeadingFont.Size, _cHeadingFont.Name, _cHeadingFont.Bold ? "bold" : "normal",
            _cHeadingColor.R, _cHeadingColor.G, _cHeadingColor.B, _cHeadingFont.Italic ? "italic" : "normal"
            );
         
				cHeadingTd = String.Format(@"
					<tr>
						<td {0} style=""{1}"">
							{2}
						</td>
					</tr>", cColSpan, cHeadingStyle, System.Net.WebUtility.HtmlEncode(this._cHeading));
         }
         //-----------------------------------------
			string cMessageStyle = string.Format(System.Globalization.CultureInfo.InvariantCulture, @"
						font:{0}pt {1};
						font-weight:{2};
						font-style:{6};
						color:rgb({3},{4},{5})",
         _cMessageFont.Size, _cMessageFont.Name, _cMessageFont.Bold ? "bold" : "normal",
         _cMessageColor.R, _cMessageColor.G, _cMessageColor.B, _cMessageFont.Italic ? "italic" : "normal"
         );

         // Page layout is an optional heading row, then one row with the optional top-aligned icon
         // cell and the message cell, on a background that matches the control's BackColor.
         string cHtmlMessage = string.Format(@"
				<body style=""margin:0px 5px 0px 5px;overflow:auto;background-color:rgb({0},{1},{2})"">
				<table>
					{3}
					<tr>
						{4}
						<td style=""{5}"">
							{6}
						</td>
					</tr>
				</table>
				</body>", 
            this.BackColor.R, this.BackColor.G, this.BackColor.B,
            cHeadingTd, cIconTd, cMessageStyle, System.Net.WebUtility.HtmlEncode(cMessage));

			// Each call replaces the previous page in the browser with the newly built one.
			this.ssMessage1.DocumentText = cHtmlMessage;
      }      
      //------------------------------------------------------
      protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Besides building the browser child, this hooks Init to ssMessage_Init, so SetMessage
		/// runs on every paint; without that hook the page would change only on explicit SetMessage
		/// calls.
		/// </summary>
		private void InitializeComponent()
		{
         this.ssMessage1 = new garvaNor.ssWebBrowser();

         this.SuspendLayout();
         // 
         // ssMessage1
         // 
         this.ssMessage1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.ssMessage1.IsWebBrowserContextMenuEnabled = false;
         this.ssMessage1.Location = new System.Drawing.Point(0, 0);
         this.ssMessage1.MinimumSize = new System.Drawing.Size(20, 20);
         this.ssMessage1.Name = "ssMessage1";
         this.ssMessage1.ScrollBarsEnabled = false;
         this.ssMessage1.Size = new System.Drawing.Size(347, 132);
         this.ssMessage1.TabIndex = 0;
         // 
         // ssMessage
         // 
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
         this.Controls.Add(this.ssMessage1);
         this.Name = "ssMessage";
         this.Size = new System.Drawing.Size(347, 132);
         //Behaviors
         this.Init += new EventHandler(ssMessage_Init);
         this.ResumeLayout(false);
		}

      private ssWebBrowser ssMessage1;
      //--------------------------------------------------
      private void ssMessage_Init(object sender, EventArgs e)
		{
			// Passing an empty string shows the stored cMessage text.
			SetMessage("");
		}
      //--------------------------------------------------
		#endregion      
   }
}
