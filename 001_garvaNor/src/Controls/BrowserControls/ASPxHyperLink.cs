/*
 * Subclasses the DevExpress hyperlink to attach one ssASPxPropertyBase per instance; the
 * constructor creates it with the link passed in, and a get-only property hands it to pages and
 * the designer.
 */
using DevExpress.Web;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace garvaNor.Controls.BrowserControls {
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxHyperLink runat=\"server\" Text=\"HyperLink\"></{0}:ASPxHyperLink>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxHyperLink : DevExpress.Web.ASPxHyperLink {
        private ssASPxPropertyBase torrirel;

        public ASPxHyperLink()
            : base() {
            torrirel = new ssASPxPropertyBase(this);
        }

        /// <summary>
        /// With no setter, markup edits the object's members in place, and InnerProperty with
        /// Content serialization writes them as a child tag of the link.
        /// </summary>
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
