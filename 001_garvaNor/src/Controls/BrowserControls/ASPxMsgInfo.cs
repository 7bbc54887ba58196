/*
 * Configures the HTML editor as a borderless display panel: it opens in Preview with the design
 * view, HTML view, context menu and toolbar all turned off. The content area has no padding and
 * the preview area is white. The toolbox icon is borrowed from the DevExpress grid type.
 */
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web;
using DevExpress.Web.ASPxHtmlEditor;

namespace garvaNor.Controls.BrowserControls
{
    [DefaultProperty("TorriRel")]
    [ToolboxData("<{0}:ASPxMsgInfo runat=\"server\" ID=\"ASPxMsgInfo\"></{0}:ASPxMsgInfo>")]
    [ToolboxBitmap(typeof(DevExpress.Web.ASPxGridView))]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxMsgInfo : ASPxHtmlEditor
    {
        public ASPxMsgInfo()
            : base()
        {
            Styles.ContentArea.Paddings.Padding = new Unit(0, UnitType.Pixel);
            Styles.PreviewArea.BackColor = Color.White;
            Settings.AllowContextMenu = DevExpress.Utils.DefaultBoolean.False;
            Settings.AllowDesignView = false;
            Settings.AllowHtmlView = false;
            // With the design and HTML views turned off, Preview keeps the content shown rather
            // than editable.
            ActiveView = HtmlEditorView.Preview;
            Border.BorderStyle = BorderStyle.None;
            ToolbarMode = HtmlEditorToolbarMode.None;
        }
    }
}
