/*
 * Extends the DevExpress check box with a Torrirel settings object. The object is created with the
 * control as its owner and lives as long as the control does.
 */
using System.Web;
using System.Web.UI;
using System.Security.Permissions;
using DevExpress.Web;
using System.ComponentModel;

namespace garvaNor.Controls.BrowserControls
{
    [
    DefaultProperty("Torrirel"),
    ToolboxData("<{0}:ASPxCheckBox runat=\"server\" Text=\"CheckBox\"></{0}:ASPxCheckBox>"),
    AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
    ]
    public class ASPxCheckBox : DevExpress.Web.ASPxCheckBox
    {
        ssASPxPropertyBase torrirel;
        public ASPxCheckBox()
        {
            torrirel = new ssASPxPropertyBase(this);
        }
        /// <summary>
        /// The property has no setter. Content serialization and inner-property persistence make
        /// the designer write its settings as a nested element in page markup, which the page
        /// parser applies to this same instance.
        /// </summary>
        [
        Category("Torrirel"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        AutoFormatDisable(),
        NotifyParentProperty(false),
        PersistenceMode(PersistenceMode.InnerProperty)
        ]
        public ssASPxPropertyBase Torrirel
        {
            get { return torrirel; }
        }
    }
}
