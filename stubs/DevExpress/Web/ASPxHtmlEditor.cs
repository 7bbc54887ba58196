// Stand-in for DevExpress ASP.NET (DevExpress.Web.ASPxHtmlEditor v14.2), written from the callers
// in 001_garvaNor (ASPxHtmlEditor wrapper and the read-only ASPxMsgInfo preview): an HTML editor
// reduced to a <div> that carries the editor's border, padding and preview colour.
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Utils;

namespace DevExpress.Web
{
    public class Border
    {
        public BorderStyle BorderStyle { get; set; }
    }

    public class Paddings
    {
        public Unit Padding { get; set; }
    }
}

namespace DevExpress.Web.ASPxHtmlEditor
{
    public enum HtmlEditorView { Design, Html, Preview }

    public enum HtmlEditorToolbarMode { Menu, None }

    public class HtmlEditorContentAreaStyle
    {
        readonly Paddings paddings = new Paddings();
        public Paddings Paddings { get { return paddings; } }
    }

    public class HtmlEditorPreviewAreaStyle
    {
        public Color BackColor { get; set; }
    }

    public class HtmlEditorStyles
    {
        readonly HtmlEditorContentAreaStyle contentArea = new HtmlEditorContentAreaStyle();
        readonly HtmlEditorPreviewAreaStyle previewArea = new HtmlEditorPreviewAreaStyle();
        public HtmlEditorContentAreaStyle ContentArea { get { return contentArea; } }
        public HtmlEditorPreviewAreaStyle PreviewArea { get { return previewArea; } }
    }

    public class ASPxHtmlEditorSettings
    {
        public ASPxHtmlEditorSettings()
        {
            AllowDesignView = true;
            AllowHtmlView = true;
        }

        public DefaultBoolean AllowContextMenu { get; set; }
        public bool AllowDesignView { get; set; }
        public bool AllowHtmlView { get; set; }
    }

    /// <summary>
    /// This is only a div styled with the border, padding and preview colour, with no toolbar and
    /// no editing area, unlike DevExpress's editor. Settings and ToolbarMode change nothing here,
    /// and ActiveView is read only to pick the preview background.
    /// </summary>
    public class ASPxHtmlEditor : WebControl, IPropertiesOwner
    {
        readonly HtmlEditorStyles styles = new HtmlEditorStyles();
        readonly ASPxHtmlEditorSettings settings = new ASPxHtmlEditorSettings();
        readonly Border border = new Border();

        public ASPxHtmlEditor() : base(HtmlTextWriterTag.Div) { }

        public HtmlEditorStyles Styles { get { return styles; } }
        public ASPxHtmlEditorSettings Settings { get { return settings; } }
        public Border Border { get { return border; } }
        public HtmlEditorView ActiveView { get; set; }
        public HtmlEditorToolbarMode ToolbarMode { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (border.BorderStyle != BorderStyle.NotSet)
                writer.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, border.BorderStyle.ToString().ToLowerInvariant());
            if (!styles.ContentArea.Paddings.Padding.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Padding, styles.ContentArea.Paddings.Padding.ToString());
            if (ActiveView == HtmlEditorView.Preview && !styles.PreviewArea.BackColor.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, ColorTranslator.ToHtml(styles.PreviewArea.BackColor));
        }
    }
}
