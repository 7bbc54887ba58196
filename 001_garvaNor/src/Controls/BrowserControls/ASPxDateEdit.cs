/*
 * Extends the DevExpress date editor with a Torrirel settings object. The object is built in the
 * constructor around this control and exposed read-only.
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
    ToolboxData("<{0}:ASPxDateEdit runat=\"server\"></{0}:ASPxDateEdit>"),
    AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal),
    AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
    ]
    public class ASPxDateEdit : DevExpress.Web.ASPxDateEdit
    {
        ssASPxPropertyBase torrirel;
        public ASPxDateEdit()
        {
            torrirel = new ssASPxPropertyBase(this);
        }
        /// <summary>
        /// Saved as an inner markup element and filled in place on parse. It is left out of
        /// auto-format and does not notify the parent control when it changes.
        /// </summary>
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
