/*
 * Extends the DevExpress list box with one extra settings object of type ssASPxPropertyBase, made
 * in the constructor from the list box itself and read through a get-only property.
 */
using DevExpress.Web;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace garvaNor.Controls.BrowserControls {
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxListBox runat=\"server\"></{0}:ASPxListBox>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxListBox : DevExpress.Web.ASPxListBox {
        private ssASPxPropertyBase torrirel;

        public ASPxListBox()
            : base() {
            torrirel = new ssASPxPropertyBase(this);
        }

        /// <summary>
        /// AutoFormatDisable leaves these settings out of designer auto-format schemes, and
        /// NotifyParentProperty(false) keeps edits here from being reported to the list box as its
        /// own change.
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
