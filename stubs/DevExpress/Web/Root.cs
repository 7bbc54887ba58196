// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2): the members the top-folder pages of
// 002_ConnectDotNet (area Root) call on the editors.
using System;
using System.Globalization;

namespace DevExpress.Web
{
    public partial class ASPxDateEdit
    {
        /// <summary>The date in the box (DateTime.MinValue when it holds none); setting it writes yyyy-MM-dd.</summary>
        public DateTime Date
        {
            get { DateTime d; return DateTime.TryParse(Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d.Date : DateTime.MinValue; }
            set { Text = value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }
        }
    }
}
