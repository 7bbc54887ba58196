/*
 * Gives the DevExpress panel one ssASPxPropertyBase instance, constructed together with the panel
 * and handed the panel, exposed without a setter so it cannot be swapped out.
 */
using DevExpress.Web;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace garvaNor.Controls.BrowserControls {
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxPanel runat=\"server\" ID=\"ASPxPanel\"></{0}:ASPxPanel>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxPanel : DevExpress.Web.ASPxPanel {
        /// <summary>
        /// Set once in the constructor; pages reach it only through Torrirel.
        /// </summary>
        private ssASPxPropertyBase torrirel;

        public ASPxPanel()
            : base() {
            torrirel = new ssASPxPropertyBase(this);
        }

        /// <summary>
        /// Persisted as an inner tag, so its values appear inside the panel's markup.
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
