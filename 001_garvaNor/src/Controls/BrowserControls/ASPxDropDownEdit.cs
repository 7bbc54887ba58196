/*
 * Extends the DevExpress drop-down editor with a Torrirel settings object. The object is built
 * around this control in the constructor and returned by a property that has no setter.
 */
using System.Web;
using System.Web.UI;
using System.Security.Permissions;
using DevExpress.Web;
using System.ComponentModel;

namespace garvaNor.Controls.BrowserControls
{
    /// <summary>
    /// When the control is dropped from the toolbox, {0} in the ToolboxData template is replaced by
    /// the tag prefix registered for this assembly.
    /// </summary>
    [
    DefaultProperty("Torrirel"),
    ToolboxData("<{0}:ASPxDropDownEdit runat=\"server\"></{0}:ASPxDropDownEdit>"),
    AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
    ]
    public class ASPxDropDownEdit : DevExpress.Web.ASPxDropDownEdit
    {
        ssASPxPropertyBase torrirel;
        public ASPxDropDownEdit()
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
