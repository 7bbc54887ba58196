/*
 * Edits PDF files with PDFsharp: it merges files, appends or splices pages from one document into
 * another, stamps text and images onto pages, counts pages, checks whether a file opens, and
 * applies password protection. The page-copying methods open their sources in Import mode, build a
 * fresh document by adding pages in order, and then save it to a path that may be the source path
 * itself. The image methods form a chain: file or stream overloads open a document in Modify mode
 * and pick a new or existing page, then pass through path or stream overloads to the XImage
 * overload that draws. The static constructor sets up the font fallback before any method here
 * runs.
 */
using System;
using System.Web;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;

namespace Connect_DotNet
{
    public class pdfModification
    {
        /// <summary>
        /// Runs once, before the class is first used, and installs the fallback resolver only when
        /// none is set, so a resolver installed elsewhere earlier is kept.
        /// </summary>
        static pdfModification()
        {
            if (PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver == null) PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new FontFiles();
        }

        /// <summary>
        /// Pages are appended in array order: files {a, b} with 2 and 3 pages give a 5-page output,
        /// with pages 1-2 from a and 3-5 from b. An empty array still saves a document with no
        /// pages.
        /// </summary>
        public static void MergeMultiplePDFIntoSinglePDF(string outputFilePath, string[] pdfFiles)
        {

            PdfDocument outputDocument = new PdfDocument();
            foreach (string file in pdfFiles)
            {
                PdfDocument inputDocument = PdfReader.Open(file, PdfDocumentOpenMode.Import);
                // Each file overwrites the version, so the output ends up with the version of the
                // last file.
                outputDocument.Version = inputDocument.Version;
                foreach (PdfPage page in inputDocument.Pages)
                {
                    outputDocument.AddPage(page);
                }
            }

            outputDocument.Save(outputFilePath);
        }

        /// <summary>
        /// Returns true only when the file exists and opens read-only. Any exception becomes false
        /// instead of propagating.
        /// </summary>
        public static bool IsPdfValid(string filePath)
        {
            if (!File.Exists(filePath))
                return false;

            try
            {
                using (PdfDocument document = PdfReader.Open(filePath, PdfDocumentOpenMode.ReadOnly))
                {
                    // If the document opens without error, it's a valid PDF.
                    return true;
                }
            }
            catch (PdfReaderException)
            {
                // Unable to open the PDF file. It's likely not a valid PDF.
            }
            catch (Exception)
            {
                // Some error occurred while checking the PDF file.
            }
            return false;
        }

        /// <summary>
        /// The output holds every page of pdfPath followed by every page of insertPath. An empty or
        /// whitespace outputPath overwrites pdfPath, which works because the whole output is built
        /// in memory before saving.
        /// </summary>
        public static void insertPDFintoPDF(string pdfPath, string insertPath, string outputPath = "", string title = "")
        {
            if (String.IsNullOrEmpty(outputPath.Trim()))
                outputPath = pdfPath;

            PdfDocument outputDocument = new PdfDocument();

            PdfDocument inputDocument = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Import);
            outputDocument.Version = inputDocument.Version;
            foreach (PdfPage page in inputDocument.Pages)
            {
                outputDocument.AddPage(page);
            }

            PdfDocument insertDocument = PdfReader.Open(insertPath, PdfDocumentOpenMode.Import);
            // The inserted document's version replaces the one taken from pdfPath.
            outputDocument.Version = insertDocument.Version;
            int cnt = 0;
            foreach (PdfPage page in insertDocument.Pages)
            {
                PdfPage insertedPage = outputDocument.AddPage(page);
                cnt += 1;
                // A count of 1 marks the first inserted page. With a 3-page pdfPath and a 2-page
                // insert, the title lands on output page 4.
                if (cnt == 1)
                {
                    if (!string.IsNullOrEmpty(title))
                    {
                        XFont font3 = new XFont("Verdana", 10, PdfSharp.Drawing.XFontStyleEx.Bold);
                        insertTextToPDFPage(insertedPage, title, font3, XBrushes.DarkSlateGray);
                    }
                }
            }

            // Save the document...
            outputDocument.Save(outputPath);
            // The documents are closed only after the save has completed.
            inputDocument.Close();
            insertDocument.Close();
            outputDocument.Close();
            inputDocument.Dispose();
            insertDocument.Dispose();
            outputDocument.Dispose();
        }

        /// <summary>
        /// pdfPageNo and otherPdfReplacePageNo are 1-based. With 5 input pages, pdfPageNo 2 and a
        /// 3-page other document: replace 0 gives 8 pages (1, 2, o1, o2, o3, 3, 4, 5), while
        /// replace 2 gives 5 pages (1, o2, 3, 4, 5). A pdfPageNo outside 1 to the page count
        /// matches nothing, so the output is an unchanged copy.
        /// </summary>
        public static void insertOtherPDFpagesIntoPDF(string pdfPath, string otherPdfPath, int pdfPageNo, int otherPdfReplacePageNo = 0, string outputPath = "")
        {
            if (String.IsNullOrEmpty(outputPath.Trim()))
                outputPath = pdfPath;

            PdfDocument outputDocument = new PdfDocument();

            PdfDocument inputDocument = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Import);
            outputDocument.Version = inputDocument.Version;

            PdfDocument otherPdfDocument = PdfReader.Open(otherPdfPath, PdfDocumentOpenMode.Import);

            int cnt = 0;
            foreach (PdfPage page in inputDocument.Pages)
            {
                cnt += 1;
                if (cnt == pdfPageNo)
                {
                    // Zero selects insert-after mode; any other value selects replacement.
                    if (otherPdfReplacePageNo == 0)
                    {
                        outputDocument.AddPage(page);
                        foreach (PdfPage otherPdfPage in otherPdfDocument.Pages)
                        {
                            outputDocument.AddPage(otherPdfPage);
                        }
                    }
                    else
                    {
                        // Converts to a zero-based index, so 1 selects Pages[0]. The original page
                        // at this position is never added.
                        outputDocument.AddPage(otherPdfDocument.Pages[otherPdfReplacePageNo - 1]);
                    }
                }
                else
                {
                    outputDocument.AddPage(page);
                }
            }

            // Save the document...
            outputDocument.Save(outputPath);
            inputDocument.Close();
            otherPdfDocument.Close();
            outputDocument.Close();
            inputDocument.Dispose();
            otherPdfDocument.Dispose();
            outputDocument.Dispose();
        }

        /// <summary>
        /// The default of 1 makes the other document's first page replace page pdfPageNo. Passing 0
        /// instead switches to inserting the whole other document after that page.
        /// </summary>
        public static void replacePDFPageWithOtherPDFpage(string pdfPath, string otherPdfPath, int pdfPageNo, int otherPdfPageNo = 1, string outputPath = "")
        {
            insertOtherPDFpagesIntoPDF(pdfPath, otherPdfPath, pdfPageNo, otherPdfPageNo, outputPath);
        }

        /// <summary>
        /// Draws five fixed labels in several fonts at x 0, with baselines 30 to 170 points down
        /// the page.
        /// </summary>
        public static void insertTextToExistingPDF(PdfPage page)
        {
            XFont font1 = new XFont("Verdana", 12, PdfSharp.Drawing.XFontStyleEx.Bold);
            XFont font2 = new XFont("Times New Roman", 12, PdfSharp.Drawing.XFontStyleEx.Regular);
            XFont font3 = new XFont("Times New Roman", 12, PdfSharp.Drawing.XFontStyleEx.Bold);
            XFont font4 = new XFont("Times New Roman", 12, PdfSharp.Drawing.XFontStyleEx.Italic);
            XFont font5 = new XFont("Times New Roman", 22, PdfSharp.Drawing.XFontStyleEx.BoldItalic);

            XGraphics gfx = XGraphics.FromPdfPage(page);
            gfx.DrawString("Alex Sample", font1, XBrushes.DarkSlateGray, 0, 170);
            gfx.DrawString("Times (regular)", font2, XBrushes.DarkSlateGray, 0, 30);
            gfx.DrawString("Times (bold)", font3, XBrushes.DarkSlateGray, 0, 65);
            gfx.DrawString("Times (italic)", font4, XBrushes.DarkSlateGray, 0, 100);
            gfx.DrawString("Times (bold italic)", font5, XBrushes.DarkSlateGray, 0, 135);
        }

        /// <summary>
        /// x and y are in points from the page's top-left corner.
        /// </summary>
        public static void insertTextToPDFPage(PdfPage page, string text, XFont font, XBrush brush, double x = 10, double y = 10)
        {
            XGraphics gfx = XGraphics.FromPdfPage(page);
            gfx.DrawString(text, font, brush, x, y);
        }

        /// <summary>
        /// Appends a new blank page at the end of the document, draws the image on it, and
        /// overwrites the file in place.
        /// </summary>
        public static void insertImageToPDF(string pdfPath, string imagePath, double imageWidth, double imageHeight, double x = 50, double y = 50, string title = "")
        {
            PdfDocument outputDocument = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Modify);
            insertImageToPDFPage(outputDocument.AddPage(), imagePath, imageWidth, imageHeight, x, y, title);
            outputDocument.Save(pdfPath);
            outputDocument.Close();
            outputDocument.Dispose();
        }

        /// <summary>
        /// pageNo is 1-based, so page 1 maps to Pages[0]. The image is drawn over whatever that
        /// page already contains.
        /// </summary>
        public static void insertImageToPDF(string pdfPath, int pageNo, string imagePath, double imageWidth, double imageHeight, double x = 50, double y = 50, string title = "")
        {
            PdfDocument outputDocument = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Modify);
            insertImageToPDFPage(outputDocument.Pages[pageNo - 1], imagePath, imageWidth, imageHeight, x, y, title);
            outputDocument.Save(pdfPath);
            outputDocument.Close();
            outputDocument.Dispose();
        }

        /// <summary>
        /// Opens the file read-only only to read the page count.
        /// </summary>
        public static int getPdfDocumentLastPageNo(string pdfPath) {
            PdfDocument outputDocument = PdfReader.Open(pdfPath, PdfDocumentOpenMode.ReadOnly);
            int pageCount = outputDocument.Pages.Count;
            outputDocument.Close();
            outputDocument.Dispose();
            return pageCount;
        }

        /// <summary>
        /// Returns the saved path, or an empty string if any step throws. When only an owner
        /// password is given, the user password copies it, so that same password opens the file. If
        /// both are empty, the user password stays empty and the file opens without a password
        /// while the permissions still apply.
        /// </summary>
        public static String pdfEncryption(String inputPdfPath, String ownerPassword = "", String outputPdfPath = "", String userPassword = "")
        {
            try
            {
                if (String.IsNullOrEmpty(userPassword))
                    userPassword = ownerPassword;

                // Without an owner password of the caller's, one that nobody knows keeps the permissions
                if (String.IsNullOrEmpty(ownerPassword))
                    ownerPassword = Guid.NewGuid().ToString("N");

                // Strips the extension and adds a suffix, so "C:\docs\report.pdf" becomes
                // "C:\docs\report_protected.pdf".
                if (String.IsNullOrEmpty(outputPdfPath))
                    outputPdfPath = inputPdfPath.Replace(Path.GetExtension(inputPdfPath), "") + "_protected.pdf";

                using (PdfDocument document = PdfReader.Open(inputPdfPath, PdfDocumentOpenMode.Modify))
                {
                // Get the security settings of the document.
                PdfSecuritySettings securityHandler = document.SecuritySettings;

                // Set passwords for security
                securityHandler.UserPassword = userPassword; // User password to open the document
                securityHandler.OwnerPassword = ownerPassword; // Owner password for administrative rights

                // Set permissions
                securityHandler.PermitPrint = true;
                // Printing stays allowed, while modifying the document and extracting its content
                // are both refused.
                securityHandler.PermitModifyDocument = false;
                securityHandler.PermitExtractContent = false;

                // Save the document
                document.Save(outputPdfPath);
                }
                return outputPdfPath;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Same as the file-path overload, but reads the image from a stream and appends it on a
        /// new last page.
        /// </summary>
        public static void insertImageToPDF(string pdfPath, Stream imageStream, double imageWidth, double imageHeight, double x = 50, double y = 50, string title = "")
        {
            PdfDocument outputDocument = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Modify);
            insertImageToPDFPage(outputDocument.AddPage(), imageStream, imageWidth, imageHeight, x, y, title);
            outputDocument.Save(pdfPath);
            outputDocument.Close();
            outputDocument.Dispose();
        }

        public static void insertImageToPDFPage(PdfPage page, string filePath, double width, double height, double x = 50, double y = 50, string title = "")
        {
            // The using block disposes the loaded image once it has been drawn.
            using (XImage img = XImage.FromFile(filePath))
            {
                insertImageToPDFPage(page, img, width, height, x, y, title);
            }
        }

        public static void insertImageToPDFPage(PdfPage page, Stream fileStream, double width, double height, double x = 50, double y = 50, string title = "")
        {
            // Reads the image from the stream's current position. This method does not close the
            // stream.
            XImage img = XImage.FromStream(fileStream);
            insertImageToPDFPage(page, img, width, height, x, y, title);
        }

        /// <summary>
        /// width and height scale the image to fit that box in points, whatever its native size.
        /// The title is always drawn at 10,10, independent of x and y.
        /// </summary>
        public static void insertImageToPDFPage(PdfPage page, XImage image, double width, double height, double x = 50, double y = 50, string title = "")
        {
            XGraphics gfx = XGraphics.FromPdfPage(page);
            gfx.DrawImage(image, x, y, width, height);

            if (!string.IsNullOrEmpty(title))
            {
                XFont font1 = new XFont("Verdana", 10, PdfSharp.Drawing.XFontStyleEx.Bold);
                gfx.DrawString(title, font1, XBrushes.DarkSlateGray, 10, 10);
            }
        }
    }
}
