/*
 * Turns the text box contents into a QR code PNG and shows it on the page when the generate button
 * is clicked.
 */
using QRCoder;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Connect_DotNet.testing
{
    public partial class QRCodeTest : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btnGenerate_Click(object sender, EventArgs e)
        {
            // Error-correction level Q lets the code still be read with part of it damaged or
            // covered.
            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(txtQRCode.Text, QRCodeGenerator.ECCLevel.Q))
            using (QRCode qrCode = new QRCode(qrCodeData))
            {
                System.Web.UI.WebControls.Image objimage = new System.Web.UI.WebControls.Image();
                objimage.Height = 300;
                objimage.Width = 300;
                // Each QR module is drawn 20 pixels wide; the control then displays the bitmap
                // scaled to 300 by 300.
                using (Bitmap qrCodeImage = qrCode.GetGraphic(20))
                using (MemoryStream ms = new MemoryStream())
                {
                    qrCodeImage.Save(ms, ImageFormat.Png);
                    // The PNG is embedded as a base64 data URI, so no separate image request or
                    // file is needed.
                    objimage.ImageUrl = "data:image/png;base64," + Convert.ToBase64String(ms.ToArray());
                }



                plBarCode.Controls.Add(objimage);
            }
        }
    }
}
