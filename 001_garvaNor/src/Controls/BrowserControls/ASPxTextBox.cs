/*
 * Extends the DevExpress text box with an ssASPxPropertyBase and, before rendering, fills Text
 * from one column of a data table held in a public field of the page, found by reflection from the
 * ControlSource setting.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using DevExpress.Web;

namespace garvaNor.Controls.BrowserControls {
    [DefaultProperty("Torrirel")]
    [ToolboxData("<{0}:ASPxTextBox runat=\"server\" ID=\"ssTextBox\"></{0}:ASPxTextBox>")]
    [AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ASPxTextBox : DevExpress.Web.ASPxTextBox {
        public ssASPxPropertyBase torrirel;

        public ASPxTextBox()
            : base() {
            torrirel = new ssASPxPropertyBase(this);
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]

        [NotifyParentProperty(false)]

        [AutoFormatDisable]

        [Category("Torrirel")]

        [Browsable(true)]

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ssASPxPropertyBase Torrirel {
            get { return torrirel; }
        }

        protected override void OnPreRender(EventArgs e) {
            if (!Torrirel.ControlSource.ssEmpty()) {
                // ControlSource must look like "orders.Total", which gives page field "orders" and
                // column "Total"; text after a second dot is ignored, and with no dot index 1
                // throws IndexOutOfRangeException.
                string masterSource = Torrirel.ControlSource.Split('.')[0].ToString();
                string columnSource = Torrirel.ControlSource.Split('.')[1].ToString();
                // GetField finds only public fields; if none matches, GetValue is called on null
                // and throws.
                ssDataTable masterTable = (ssDataTable)this.Page.GetType().GetField(masterSource).GetValue(this.Page);
                this.Text = masterTable.ssDataRow[columnSource].ToString();
            }
            base.OnPreRender(e);
        }
    }
}
