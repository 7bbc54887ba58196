/*
 * Serves a QR code for text taken from the request, either built locally with QRCoder or fetched
 * as an image from a remote chart service. Page_Load takes the text from the POST body and falls
 * back to the data query value. It can Base64-decode that text, then dispatches on useapi, which
 * defaults to "sharepro" and is compared case-insensitively. Any other useapi value writes
 * nothing. Both generators finish the same way: the image bytes go to the response, either raw
 * with an image/png content type or, when getBase64=1, as a Base64 string for a data: URI.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using QRCoder;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Drawing;
using garvaNor;

namespace Connect_DotNet.TorriRelAPI
{
    public partial class genQRCode : System.Web.UI.Page
    {
        /// <summary>
        /// These are the values accepted for the useapi query parameter, matched ignoring case.
        /// </summary>
        private const string apiGoogle = "google";
        private const string apiSharePro = "sharepro";
        
        protected void Page_Load(object sender, EventArgs e)
        {
            string useapi = Request.QueryString["useapi"];
            // Only the exact value "1" turns these flags on; any other value, or no value, leaves
            // them false.
            bool bResponseAsBase64String = Request.QueryString["getBase64"] == "1";
            bool decodeBase64 = Request.QueryString["decodeBase64"] == "1";

            if (string.IsNullOrEmpty(useapi)) useapi = apiSharePro;

            string width = Request.QueryString["width"];
            string data = "";

            //Convert.QueryString is not working for very long string values
            //also as this API is invoked via POST via cabcontrol->javascript, capture data from POST request
            try
            {
                // If the read throws, the exception is dropped and data stays empty, so the query
                // value below is used instead.
                using (var reader = new StreamReader(Request.InputStream))
                    data = reader.ReadToEnd();
            }
            catch (Exception ex)
            {
            }

            // When both are present, the body always wins over the data query value.
            if (string.IsNullOrEmpty(data))
                data = Request.QueryString["data"];

            // Decoding happens after the source is chosen, so it applies equally to body data and
            // query data.
            if (decodeBase64)
                data  = Encoding.UTF8.GetString(Convert.FromBase64String(data));



            if (useapi.ToLower() == apiSharePro.ToLower())
            {
                QRCodeUsingSharePro(width, data, bResponseAsBase64String);
            }
            else if(useapi.ToLower() == apiGoogle.ToLower())
            {
                QRCodeUsingGoogle(width, data, bResponseAsBase64String);
            }
            
        }

        
        /// <summary>
        /// Fetches a square image from the remote chart endpoint; width defaults to "300", so a
        /// request with no width asks for chs=300x300.
        /// </summary>
        private void QRCodeUsingGoogle(string width, string data, bool bResponseAsBase64String = false)
        {
            if (string.IsNullOrEmpty(width)) width = "300";
            string height = width;

            string URL = "http://chart.apis.google.com/chart?cht=qr&chs={1}x{2}&chl={0}";
            WebResponse response = null;
            Stream stream = null;
            StreamReader sr = null;

            // Get the image from the URL
            URL = string.Format(URL, Uri.EscapeDataString(data ?? ""), height, width);
            // String.Format puts the escaped data in {0} and height then width in {1} and {2}; the
            // two are equal, so width 200 gives chs=200x200, and null data becomes an empty chl.
            WebRequest wrGETURL = WebRequest.Create(URL);

            // GetResponse runs before the try, so if it throws, the exception leaves the page and
            // the finally block does not run.
            response = wrGETURL.GetResponse();
            try
            {
            stream = response.GetResponseStream();
            sr = new StreamReader(stream);

            using (var output = new MemoryStream())
            {
                // The downloaded bytes are decoded as an image and saved again in their own
                // RawFormat, so the output keeps whatever format the remote service returned.
                using (System.Drawing.Image img = System.Drawing.Image.FromStream(stream))
                {
                    img.Save(output, img.RawFormat);
                }

                byte[] qrCodeImage = output.ToArray();

                if (bResponseAsBase64String)
                {
                    Response.Write(Convert.ToBase64String(output.ToArray()));
                }
                else
                {
                    Response.ContentType = "image/png";
                    Response.OutputStream.Write(qrCodeImage, 0, qrCodeImage.Length);
                }

            }

            }
            finally
            {
                response.Close();
                if (stream != null) stream.Close();
                if (sr != null) sr.Close();
            }

        }
        /// <summary>
        /// Builds the code locally with error-correction level Q; GetGraphic takes pixels per
        /// module, so the requested width only sets a module size, not an exact image width.
        /// </summary>
        private void QRCodeUsingSharePro(string width, string data, bool bResponseAsBase64String = false)
        {
            using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
            {
                using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(data, QRCodeGenerator.ECCLevel.Q))
                {
                    using (QRCode qrCode = new QRCode(qrCodeData))
                    {
                        // With no width given, each module is 2 pixels.
                        int w = 2;

                        if (!string.IsNullOrEmpty(width))
                        {
                            // Width is divided by 150 and rounded, and decimal Math.Round rounds
                            // halves to even: "450" gives 3, "225" (1.5) gives 2, and "75" (0.5)
                            // gives 0, which the next line raises to 1. A non-numeric width makes
                            // Convert.ToDecimal throw.
                            w = (int)Math.Round((Convert.ToDecimal(width)) / 150);
                            if (w == 0) w = 1;
                        }
                        using (Bitmap qrCodeImage = qrCode.GetGraphic(w))

                        using (var output = new MemoryStream())
                        {
                            // Saving as PNG here means the image/png content type set below
                            // matches the bytes.
                            qrCodeImage.Save(output, ImageFormat.Png);

                            byte[] qrCode1 = output.ToArray();

                            
                            //instead of generating an image file on disk -> response.write as image/png ([unspecform] - png is default output for library)
                            //html <img> tag can directly accept embedded src in this fashion

                            //2 options to response.Write -> bResponseAsBase64String
                            //1) write as blob to response stream (ContentType = "image/png" + Response.OutputStream.Write(qrCodeImage, 0, qrCodeImage.Length))
                            //2) write as Base64 string [in HTML: <img src="data:image/png;base64,{ThisString}"/>]
                            if (bResponseAsBase64String)
                            {
                                // output.ToArray() yields the same bytes as qrCode1, and the
                                // Base64 text is written with the response's default content type.
                                Response.Write(Convert.ToBase64String(output.ToArray()));
                            }
                            else
                            {
                                Response.ContentType = "image/png";
                                Response.OutputStream.Write(qrCode1, 0, qrCode1.Length); 
                            }

                        }                        

                    }
                }
            }
        }
    }
}
