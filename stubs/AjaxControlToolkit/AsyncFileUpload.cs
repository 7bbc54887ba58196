// Stand-in for AjaxControlToolkit.AsyncFileUpload: a plain <input type="file"> whose file is read
// from the postback that carries it (the form must be multipart), raising UploadedComplete then.
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class AsyncFileUploadEventArgs : EventArgs
    {
    }

    public class AsyncFileUpload : WebControl
    {
        public event EventHandler<AsyncFileUploadEventArgs> UploadedComplete;

        private HttpPostedFile PostedFile
        {
            get { return Page == null ? null : Page.Request.Files[UniqueID]; }
        }

        public bool HasFile
        {
            get { return PostedFile != null && PostedFile.ContentLength > 0; }
        }

        public byte[] FileBytes
        {
            get
            {
                HttpPostedFile file = PostedFile;
                byte[] bytes = new byte[file.ContentLength];
                file.InputStream.Position = 0;
                file.InputStream.Read(bytes, 0, bytes.Length);
                return bytes;
            }
        }

        public string FileName
        {
            get { return HasFile ? Path.GetFileName(PostedFile.FileName) : ""; }
        }

        /// <summary>
        /// This does nothing in the stub, while the toolkit's AsyncFileUpload clears the uploaded
        /// files it keeps between requests.
        /// </summary>
        public void ClearAllFilesFromPersistedStore()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Page.IsPostBack && HasFile && UploadedComplete != null)
                UploadedComplete(this, new AsyncFileUploadEventArgs());
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"file\" id=\"" + ClientID + "\" name=\"" + UniqueID + "\" />");
        }
    }
}
