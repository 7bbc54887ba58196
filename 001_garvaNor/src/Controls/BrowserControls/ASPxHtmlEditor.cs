/*
 * Wraps the DevExpress HTML editor so that each instance carries one ssASPxPropertyBase, built in
 * the constructor with the editor itself passed in and exposed through a get-only property that
 * the page designer shows under its own category.
 */
using DevExpress.Web;
using DevExpress.Web.ASPxHtmlEditor;
using System.Web.UI;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;

namespace garvaNor.Controls.BrowserControls {
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxHtmlEditor runat=\"server\" ID=\"ASPxHtmlEditor\"></{0}:ASPxHtmlEditor>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxHtmlEditor : DevExpress.Web.ASPxHtmlEditor.ASPxHtmlEditor {
        /// <summary>
        /// Assigned only in the constructor, so the Torrirel getter never returns null.
        /// </summary>
        private ssASPxPropertyBase torrirel;

        public ASPxHtmlEditor()
            : base() {
            torrirel = new ssASPxPropertyBase(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]

        [NotifyParentProperty(false)] 

        [AutoFormatDisable]

        [Category("Torrirel")]

        [Browsable(true)]

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ssASPxPropertyBase Torrirel {
            get { return torrirel; }
        }
    }
}
