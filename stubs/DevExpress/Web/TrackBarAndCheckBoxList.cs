// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2): the editors that the pages
// RazorPay/Order, NSDL_MPI/Order, LeadManagement/LeadStatus use, each kept as the matching
// ASP.NET control (the combo box, label and memo are in EditorsGridAndPageControl.cs).
using System;
using System.Web.UI.WebControls;

namespace DevExpress.Web
{
    public class ASPxTrackBar : TextBox, IPropertiesOwner { }

    public class ASPxCheckBoxList : CheckBoxList, IPropertiesOwner { }
}
