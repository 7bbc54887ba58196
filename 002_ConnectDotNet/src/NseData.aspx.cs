/*
 * Sends NSE data as a downloadable CSV attachment instead of rendering a page. shNSE builds the
 * data using the Downloads/NseData folder under the site root, and the text is written to the
 * buffered response. Response.End then stops further page processing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Web.Hosting;
using TalmeDex;

namespace Connect_DotNet
{
    public partial class NseData : TalmeDex.shPageClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Clear();
            Response.Buffer = true;
            Response.Charset = "";
            Response.AddHeader("content-disposition",
             "attachment;filename=NseData.csv");
            Response.ContentType = "application/text";
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            shNSE oNseData = new shNSE();
            oNseData.cDownloadFolder = HostingEnvironment.MapPath("~/Downloads/NseData/");
            string strbuf = oNseData.GetNseData(TalmeDex.shNSE.DataFormat.CSV).ToString();
            Response.Output.Write(strbuf);
            Response.Flush();
            Response.End();
        }
    }
}
