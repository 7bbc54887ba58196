/*
 * Converts an HTML file into a PDF file, either in-process through the WkHtmlToXSharp converter or
 * by running wkhtmltopdf.exe from the Windows system directory. The route is chosen by
 * nHtml2PdfConvMethod, which must be set before ConvertHtmlToPdf is called. Both routes return
 * true on success and false when an exception occurs or the executable exits with a non-zero
 * code without writing the PDF. cErrorMsg is only written on failure and is
 * never cleared, so read it only after a false result.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using WkHtmlToXSharp;

#endregion

namespace garvaNor
{
    #region

    

    #endregion


    public class ssHtmlToPdf : ssObject
    {
        private string _cErrorMsg = "";

        private int _nHtml2PdfConvMethod = 1;

        public string cErrorMsg
        {
            get { return _cErrorMsg; }
        }

        public int nHtml2PdfConvMethod
        {
            get { return _nHtml2PdfConvMethod; }
            set { _nHtml2PdfConvMethod = value; }
        }

        public bool ConvertHtmlToPdf(string cSourceHTMLFile, string cTargetPDFFile)
        {
            // Only the value 1 selects the in-process converter; 0 or any other number runs the
            // external executable.
            if (_nHtml2PdfConvMethod == ssConstants.Html2PdfDll)
            {
                return Html2PdfDllBased(cSourceHTMLFile, cTargetPDFFile);
            }
            else
            {
                return Html2PdfExeBased(cSourceHTMLFile, cTargetPDFFile);
            }
        }

        private bool Html2PdfDllBased(string cSourceHTMLFile, string cTargetPDFFile)
        {
            try
            {
                using (WkHtmlToPdfConverter converter = new WkHtmlToPdfConverter())
                {
                    // The HTML is read as text and handed to the converter as a string, so the
                    // converter never receives the source file path.
                    string filecontent = File.ReadAllText(cSourceHTMLFile);
                    byte[] filedata = converter.Convert(filecontent);
                    File.WriteAllBytes(cTargetPDFFile, filedata);
                }
            }
            catch (Exception ex)
            {
                _cErrorMsg = ex.Message;
                return false;
            }

            return true;
        }

        private bool Html2PdfExeBased(string cSourceHTMLFile, string cTargetPDFFile)
        {
            try
            {
                ProcessStartInfo oProc = new ProcessStartInfo();
                oProc.FileName = Environment.SystemDirectory + @"\wkhtmltopdf.exe";
                // Each path is wrapped in double quotes so that a path containing spaces reaches
                // the executable as a single argument.
                oProc.Arguments = "\"" + cSourceHTMLFile + "\" \"" + cTargetPDFFile + "\"";
                oProc.WindowStyle = ProcessWindowStyle.Hidden;

                Process proc = Process.Start(oProc);
                // Blocks the calling thread until the converter process exits.
                proc.WaitForExit();
                int nExitCode = proc.ExitCode;

                proc.Close();
                proc.Dispose();

                // wkhtmltopdf also exits with 1 when only a linked resource failed to load, and
                // still writes the PDF.
                if (nExitCode != 0 && !File.Exists(cTargetPDFFile))
                {
                    _cErrorMsg = "wkhtmltopdf.exe exited with code " + nExitCode;
                    return false;
                }
            }
            catch (Exception ex)
            {
                _cErrorMsg = ex.Message;
                return false;
            }

            return true;
        }
    }
}
