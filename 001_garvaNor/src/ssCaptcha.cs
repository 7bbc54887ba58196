/*
 * Produces captcha images of random characters, either saved to a file or returned as a base64
 * string. Both paths draw through CreateCaptchaBitmap. It generates text with GenerateCaptcha,
 * draws its two halves in different fonts and colours, and adds a border. The text of the last image
 * stays in cCaptchaText, to check the user's answer against.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.IO;
using System.Web;

namespace garvaNor
{
    public class ssCaptcha
    {
        private int _nCaptchaLength = 6;
        public int nCaptchaLength
        {
            get { return _nCaptchaLength; }
            set { _nCaptchaLength = value; }
        }
        private int _nTotalHeight = 30;
        public int nTotalHeight
        {
            get { return _nTotalHeight; }
            set { _nTotalHeight = value; }
        }
        private string _cCaptchaText = "";
        public string cCaptchaText
        {
            get { return _cCaptchaText; }
        }
        private int _nTotalWidth = 100;
        public int nTotalWidth
        {
            get { return _nTotalWidth; }
            set { _nTotalWidth = value; }
        }
        /// <summary>
        /// An empty folder returns "" without drawing anything. A null format means PNG, and the
        /// file name comes from the current tick count.
        /// </summary>
        public string GetCaptchaPath(string cCaptchaFolderPath, System.Drawing.Imaging.ImageFormat imageFormat = null)
        {
            if (cCaptchaFolderPath == "")
            {
                return "";
            }
            if (imageFormat == null)
            {
                imageFormat = System.Drawing.Imaging.ImageFormat.Png;
            }
            string cFileName = System.IO.Path.Combine(cCaptchaFolderPath, DateTime.Now.Ticks.ToString() + "." + imageFormat.ToString().ToLowerInvariant());
            using (Bitmap captchaImage = CreateCaptchaBitmap())
            {
                captchaImage.Save(cFileName, imageFormat);
            }
            return cFileName;
        }
        /// <summary>
        /// Returns the encoded image bytes as base64, PNG unless another format is given.
        /// </summary>
        public string GetCaptcha(System.Drawing.Imaging.ImageFormat imageFormat = null)
        {
            if (imageFormat == null)
            {
                imageFormat = System.Drawing.Imaging.ImageFormat.Png;
            }

            string base64String = "";

            using (Bitmap captchaImage = CreateCaptchaBitmap())
            {
                using (MemoryStream oMemoryStream = new MemoryStream())
                {
                    captchaImage.Save(oMemoryStream, imageFormat);
                    oMemoryStream.Position = 0;
                    base64String = Convert.ToBase64String(oMemoryStream.ToArray());
                }
            }

            return base64String;
        }

        private Bitmap CreateCaptchaBitmap()
        {
            var captchaImage = new Bitmap(_nTotalWidth, _nTotalHeight);
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(captchaImage))
            {
                g.Clear(Color.White);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                string cCaption = _cCaptchaText = GenerateCaptcha(_nCaptchaLength);
                // Each half gets half the inner width: a 100-pixel image gives (100 - 4) / 2 = 48.
                // The first half starts at x = 2 and the second at x = 48.
                int nWidth = (_nTotalWidth - 4) / 2;
                RectangleF oRectangleF1 = new RectangleF(2.0F, 2.0F, nWidth, _nTotalHeight - 4);
                // Integer division splits the text: length 6 gives 3 and 3, and length 7 gives 3
                // then 4.
                using (var oFont1 = new System.Drawing.Font("Segoe Script", 12F, FontStyle.Italic))
                {
                    g.DrawString(cCaption.Substring(0, _nCaptchaLength / 2), oFont1, Brushes.DarkGreen, oRectangleF1);
                }
                RectangleF oRectangleF2 = new RectangleF(nWidth, 2.0F, nWidth, _nTotalHeight - 4);
                using (var oFont2 = new System.Drawing.Font("Segoe Print", 12F, FontStyle.Strikeout))
                {
                    g.DrawString(cCaption.Substring(_nCaptchaLength / 2), oFont2, Brushes.MediumBlue, oRectangleF2);
                }
                // A 2-pixel red frame inset by one pixel from the image edge.
                using (var oPen = new Pen(Color.Red, 2.0F))
                {
                    g.DrawRectangle(oPen, 1, 1, _nTotalWidth - 2, _nTotalHeight - 2);
                }
                g.Flush();
            }
            return captchaImage;
        }

        /// <summary>
        /// Picks nLength characters from 62 letters and digits. Each index is a cryptographic
        /// random 32-bit value modulo 62, and zero or a negative length returns "".
        /// </summary>
        public string GenerateCaptcha(int nLength)
        {
            string characters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz";
            StringBuilder captcha = new StringBuilder();
            using (var random = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < nLength; i++)
                {
                    random.GetBytes(buffer);
                    captcha.Append(characters[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)characters.Length)]);
                }
            }
            return captcha.ToString();
        }
    }
}
