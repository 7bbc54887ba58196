/*
 * Extends the DevExpress button with a Torrirel settings object. The designer shows and saves it
 * under the Torrirel category as an inner element of the button's markup.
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
    ToolboxData("<{0}:ASPxButton runat=\"server\" Text=\"Button\"></{0}:ASPxButton>"),
    AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
    ]
    public class ASPxButton : DevExpress.Web.ASPxButton
    {
        ssASPxPropertyBase torrirel;
        /// <summary>
        /// The settings object receives this button at construction, and because the property has
        /// no setter, the same instance is kept for the control's lifetime.
        /// </summary>
        public ASPxButton()
        {
            torrirel = new ssASPxPropertyBase(this);
        }
        [
        Browsable(true),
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
