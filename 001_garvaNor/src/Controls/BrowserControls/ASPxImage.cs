/*
 * Adds one ssASPxPropertyBase to the DevExpress image control, created along with the control and
 * given a reference to it, which callers reach through the Torrirel property.
 */
using DevExpress.Web;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace garvaNor.Controls.BrowserControls {
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxImage runat=\"server\"></{0}:ASPxImage>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxImage : DevExpress.Web.ASPxImage {
        private ssASPxPropertyBase torrirel;

        public ASPxImage()
            : base() {
            torrirel = new ssASPxPropertyBase(this);
        }

        /// <summary>
        /// The designer serializes the object's contents rather than replacing it, so the instance
        /// made at construction stays the same for the control's whole life.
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
