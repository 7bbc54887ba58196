/*
 * The garvaNor WinForms controls that the buttons, dialogs and panels build on. Most are thin
 * subclasses of the DevExpress editors (ssSimpleButton, ssMemoEdit, ssPictureEdit, ssLabel,
 * ssToolTipController) or of Form (ssForm). ssWebBrowser shows an HTML string: Mono's WebBrowser
 * needs a Gecko engine that is not there and draws nothing, so this control lays out and draws the
 * small HTML subset that ssMessage writes (body, table rows and cells, img with a data: URI, br,
 * and the style properties font, font-weight, color, text-decoration, background-color,
 * padding-right and margin).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace garvaNor
{
   public class ssSimpleButton : DevExpress.XtraEditors.SimpleButton { }

   public class ssForm : Form { }

   public class ssMemoEdit : DevExpress.XtraEditors.MemoEdit { }

   public class ssPictureEdit : DevExpress.XtraEditors.PictureEdit { }

   public class ssLabel : DevExpress.XtraEditors.LabelControl { }

   public class ssToolTipController : DevExpress.Utils.ToolTipController { }

   public class ssWebBrowser : Control
   {
      /// <summary>
      /// Each match is either a tag or a run of text. For a tag, group 1 is "/" on a closing tag,
      /// group 2 is the name and group 3 is the raw attribute text. Otherwise group 4 holds the
      /// text up to the next "&lt;". For example, "&lt;td style=x&gt;Hi" yields a td tag match and
      /// then a text match "Hi".
      /// </summary>
      static readonly Regex Token = new Regex(@"<(/?)(\w+)([^>]*)>|([^<]+)", RegexOptions.Compiled);
      /// <summary>
      /// Group 2 holds a double-quoted value and group 3 a bare value that runs up to the next
      /// whitespace.
      /// </summary>
      static readonly Regex Attribute = new Regex(@"(\w[\w-]*)\s*=\s*(?:""([^""]*)""|(\S+))", RegexOptions.Compiled);
      string documentText = "";
      /// <summary>
      /// Filled once per DocumentText change and walked again on every paint.
      /// </summary>
      readonly List<Match> tokens = new List<Match>();
      bool parentAsked;

      public ssWebBrowser()
      {
         DoubleBuffered = true;
         BackColor = Color.White;
      }

      /// <summary>The HTML shown; setting it redraws the control.</summary>
      public string DocumentText
      {
         get { return documentText; }
         set
         {
            // A null value is treated as empty, and setting the same text again neither
            // re-tokenizes nor redraws.
            value = value ?? "";
            if (value == documentText) return;
            documentText = value;
            tokens.Clear();
            foreach (Match m in Token.Matches(value)) tokens.Add(m);
            Invalidate();
         }
      }

      /// <summary>Kept for callers; this control has no context menu anyway.</summary>
      public bool IsWebBrowserContextMenuEnabled { get; set; }

      /// <summary>Kept for callers; content taller than the control is cut off.</summary>
      public bool ScrollBarsEnabled { get; set; }

      /// <summary>
      /// One entry per open tag on the paint stack. Font and colour are copied from the enclosing
      /// entry, but padding and margins start at zero for each tag.
      /// </summary>
      class Style
      {
         public string Tag;
         public Font Font;
         public Color Color;
         public int PaddingRight;
         public int MarginTop, MarginLeft;
      }

      protected override void OnHandleCreated(EventArgs e)
      {
         base.OnHandleCreated(e);
         // A recreated window handle asks the parent to repaint once more.
         parentAsked = false;
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         base.OnPaint(e);
         // Under Mono a parent that this control covers entirely gets no paint of its own, and
         // ssMessage fills this control from its paint; asking the parent once after the window
         // is made lets it paint as it does on Windows.
         if (!parentAsked && Parent != null)
         {
            parentAsked = true;
            Parent.Invalidate();
         }
         Graphics g = e.Graphics;
         var stack = new Stack<Style>();
         // This root entry has an empty Tag and is never popped, because closing tags only pop
         // while more than one entry remains.
         stack.Push(new Style { Tag = "", Font = Font, Color = ForeColor });
         // left is where rows and the body start, and right stays the control's width. line is the
         // height of the tallest item on the current line.
         int left = 0, right = Width, x = 0, y = 0, line = 0;
         // rowTop and rowBottom bound the current table row. cellLeft is where the current cell
         // starts, and cellRight is the furthest x drawn in it.
         int rowTop = 0, rowBottom = 0, cellLeft = 0, cellRight = 0;
         // Fonts built by ApplyCss and decoded images are collected here and disposed in the
         // finally block, even if drawing throws.
         var owned = new List<IDisposable>();
         try
         {
            foreach (Match m in tokens)
            {
               if (m.Groups[4].Success)
               {
                  Style s = stack.Peek();
                  // The gap between words is one space's width, taken as a difference. If "a a"
                  // measures 15 px and "aa" 11 px, words are placed 4 px apart.
                  int space = TextRenderer.MeasureText(g, "a a", s.Font, Size.Empty, TextFormatFlags.NoPadding).Width
                     - TextRenderer.MeasureText(g, "aa", s.Font, Size.Empty, TextFormatFlags.NoPadding).Width;
                  // Entities are decoded first, and splitting on whitespace collapses any run of
                  // spaces or line breaks into a single gap.
                  foreach (string word in WebUtility.HtmlDecode(m.Groups[4].Value).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                  {
                     Size size = TextRenderer.MeasureText(g, word, s.Font, Size.Empty, TextFormatFlags.NoPadding);
                     // Wraps only when the word would pass the control's right edge and something
                     // is already on the line. A word wider than the space left at cellLeft is
                     // still drawn there.
                     if (x + size.Width > right && x > cellLeft) { y += line; x = cellLeft; line = 0; }
                     TextRenderer.DrawText(g, word, s.Font, new Point(x, y), s.Color, TextFormatFlags.NoPadding);
                     cellRight = Math.Max(cellRight, x + size.Width);
                     x += size.Width + space;
                     line = Math.Max(line, size.Height);
                  }
                  continue;
               }
               bool closing = m.Groups[1].Value == "/";
               string tag = m.Groups[2].Value.ToLowerInvariant();
               if (closing)
               {
                  // The next cell starts after this cell's widest content plus its padding-right.
                  // For example, content reaching x 120 with padding-right 10 puts the next cell
                  // at 130. The row's bottom grows to cover this cell's last line.
                  if (tag == "td") { x = cellRight + stack.Peek().PaddingRight; rowBottom = Math.Max(rowBottom, y + line); }
                  // The next row begins below the tallest cell of the row just closed.
                  if (tag == "tr") { y = rowBottom; x = left; line = 0; }
                  while (stack.Count > 1 && stack.Peek().Tag != tag) stack.Pop();
                  // A closing tag pops up to and including its matching open tag. Open tags inside
                  // it are dropped, and a closing tag with no match empties the stack down to the
                  // root.
                  if (stack.Count > 1) stack.Pop();
                  continue;
               }
               var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
               foreach (Match a in Attribute.Matches(m.Groups[3].Value))
                  attributes[a.Groups[1].Value] = a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Value;
               // br moves to a new line at the cell's left edge and pushes no style.
               if (tag == "br") { y += line; x = cellLeft; line = 0; continue; }
               if (tag == "img")
               {
                  string src;
                  // Only base64 data URIs are drawn, and any other src is skipped. The image is
                  // drawn at its natural size, and the payload starts after "base64,".
                  if (attributes.TryGetValue("src", out src) && src.StartsWith("data:") && src.Contains("base64,"))
                  {
                     var image = Image.FromStream(new MemoryStream(Convert.FromBase64String(src.Substring(src.IndexOf("base64,") + 7))));
                     owned.Add(image);
                     g.DrawImage(image, x, y, image.Width, image.Height);
                     x += image.Width;
                     line = Math.Max(line, image.Height);
                     cellRight = Math.Max(cellRight, x);
                  }
                  continue;
               }
               Style parent = stack.Peek();
               var style = new Style { Tag = tag, Font = parent.Font, Color = parent.Color };
               string css;
               if (attributes.TryGetValue("style", out css)) ApplyCss(css, style, g, owned);
               stack.Push(style);
               // The body's margin sets the left edge used by rows and line wraps, and the y where
               // drawing starts.
               if (tag == "body") { x = left = cellLeft = style.MarginLeft; y = style.MarginTop; }
               // A row starts at the current y, and both its top and bottom begin there.
               if (tag == "tr") { rowTop = rowBottom = y; x = left; line = 0; }
               // Every cell starts at the row's top, so the cells of one row sit side by side.
               if (tag == "td") { y = rowTop; cellLeft = cellRight = x; line = 0; }
            }
         }
         finally
         {
            foreach (IDisposable d in owned) d.Dispose();
         }
      }

      // Reads the style properties that ssMessage writes; anything else is ignored.
      void ApplyCss(string css, Style style, Graphics g, List<IDisposable> owned)
      {
         // Starts from the inherited font, so a new Font is made only when a declaration changes
         // size, family or style.
         float size = style.Font.SizeInPoints;
         string family = style.Font.FontFamily.Name;
         FontStyle fontStyle = style.Font.Style;
         foreach (string declaration in css.Split(';'))
         {
            int colon = declaration.IndexOf(':');
            if (colon < 0) continue;
            string name = declaration.Substring(0, colon).Trim().ToLowerInvariant();
            string value = declaration.Substring(colon + 1).Trim();
            // Matches rgb only when no spaces follow the commas. "rgb(1, 2, 3)" fails, and then
            // color and background-color are ignored.
            Match rgb = Regex.Match(value, @"rgb\((\d+),(\d+),(\d+)\)");
            Color color = rgb.Success ? Color.FromArgb(int.Parse(rgb.Groups[1].Value), int.Parse(rgb.Groups[2].Value), int.Parse(rgb.Groups[3].Value)) : Color.Empty;
            // Takes values like "9pt Tahoma", giving size 9 and family Tahoma. The size is parsed
            // with the invariant culture, so the decimal separator is always a point.
            Match font = Regex.Match(value, @"^([\d.]+)pt\s+(.+)$");
            if (name == "font" && font.Success)
            {
               size = float.Parse(font.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
               family = font.Groups[2].Value.Trim();
            }
            else if (name == "font-weight")
               fontStyle = value.IndexOf("bold", StringComparison.OrdinalIgnoreCase) >= 0 ? fontStyle | FontStyle.Bold : fontStyle & ~FontStyle.Bold;
            else if (name == "text-decoration" && value == "underline")
               fontStyle |= FontStyle.Underline;
            else if (name == "color" && rgb.Success)
               style.Color = color;
            else if (name == "background-color" && rgb.Success)
               using (var brush = new SolidBrush(color)) g.FillRectangle(brush, ClientRectangle);
            else if (name == "padding-right" && value.EndsWith("px"))
               style.PaddingRight = int.Parse(value.Substring(0, value.Length - 2));
            else if (name == "margin")
            {
               // top right bottom left, in px
               string[] sides = value.Replace("px", "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
               // Exactly four values are needed, and only top and left are kept. "10px 0px 0px
               // 5px" gives top 10 and left 5.
               if (sides.Length == 4) { style.MarginTop = int.Parse(sides[0]); style.MarginLeft = int.Parse(sides[3]); }
            }
         }
         if (size != style.Font.SizeInPoints || family != style.Font.FontFamily.Name || fontStyle != style.Font.Style)
         {
            style.Font = new Font(family, size, fontStyle, GraphicsUnit.Point);
            // The font belongs to this paint and is disposed when OnPaint finishes.
            owned.Add(style.Font);
         }
      }
   }
}
