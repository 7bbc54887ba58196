/*
 * Adds a designer-editable ssASPxPropertyBase to the DevExpress radio button; the constructor
 * creates the object with the button passed in, and the Torrirel getter returns that same object
 * every time.
 */
using DevExpress.Web;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace garvaNor.Controls.BrowserControls {
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxRadioButton runat=\"server\" Text=\"RadioButton\"></{0}:ASPxRadioButton>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxRadioButton : DevExpress.Web.ASPxRadioButton {
        private ssASPxPropertyBase torrirel;

        public ASPxRadioButton()
            : base() {
            torrirel = new ssASPxPropertyBase(this);
        }

        /// <summary>
        /// Listed under the Torrirel category in the property grid and saved as the content of a
        /// nested tag, since the property itself has no setter.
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
