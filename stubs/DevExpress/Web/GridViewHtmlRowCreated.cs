// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2): the grid's row event that the ReKYC
// account modification page handles (ASPxGridView.HtmlRowCreated), and KeyFieldName.
using System;

namespace DevExpress.Web
{
    public partial class ASPxGridView
    {
        public string KeyFieldName { get; set; }
        public event ASPxGridViewTableRowEventHandler HtmlRowCreated;
    }
}
