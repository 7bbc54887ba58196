// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2): the editors that the pages of the "Other"
// area use (RazorPay/Order, NSDL_MPI/Order, LeadManagement/LeadStatus), each kept as the matching
// ASP.NET control. A combo box is a drop-down list whose Value is the selected value and whose Text
// is the selected item's text.
using System;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class ASPxLabel : Label, IPropertiesOwner { }

    public class ASPxMemo : TextBox, IPropertiesOwner
    {
        public ASPxMemo() { TextMode = TextBoxMode.MultiLine; }
    }

    public class ASPxTrackBar : TextBox, IPropertiesOwner { }

    public class ASPxCheckBoxList : CheckBoxList, IPropertiesOwner { }

    public class ListEditItem
    {
        public ListEditItem() { }
        public ListEditItem(string text, object value) { Text = text; Value = value; }

        public string Text { get; set; }
        public object Value { get; set; }

        public static implicit operator ListItem(ListEditItem item) => new ListItem(item.Text, Convert.ToString(item.Value));
    }

    public class ASPxComboBox : DropDownList, IPropertiesOwner
    {
        public object Value
        {
            get { return SelectedItem == null ? null : SelectedValue; }
            set { SelectedValue = Convert.ToString(value); }
        }

        public override string Text
        {
            get { return SelectedItem == null ? "" : SelectedItem.Text; }
            set { SelectedValue = value; }
        }

        public string TextField { get { return DataTextField; } set { DataTextField = value; } }
        public string ValueField { get { return DataValueField; } set { DataValueField = value; } }
        public Type ValueType { get; set; }
    }
}
