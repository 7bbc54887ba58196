/*
 * Declares a page class derived from ssPageClass with a load handler, a ClearData helper and a
 * click handler for the upload button.
 */
using System;
using System.Data.SqlClient;
using garvaNor;
using DevExpress.Web;

namespace Connect_DotNet
{
    public partial class AddScannedImage : ssPageClass
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        private void ClearData()
        {
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
        }
    }
}
