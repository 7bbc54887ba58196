/*
 * Extends the DevExpress hidden field with a Torrirel settings object. The object is bound to this
 * control at construction and persisted as nested markup.
 */
using System.Web;
using System.Web.UI;
using System.Security.Permissions;
using DevExpress.Web;
using System.ComponentModel;

namespace garvaNor.Controls.BrowserControls
{
    /// <summary>
    /// The Demand applies to code using the class, and the InheritanceDemand applies to any class
    /// deriving from it. Both require at least Minimal ASP.NET hosting permission.
    /// </summary>
    [
    DefaultProperty("Torrirel"),
    ToolboxData("<{0}:ASPxHiddenField runat=\"server\" Text=\"Label\"></{0}:ASPxHiddenField>"),
    AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
    ]
    public class ASPxHiddenField : DevExpress.Web.ASPxHiddenField
    {
        ssASPxPropertyBase torrirel;
        public ASPxHiddenField()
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
