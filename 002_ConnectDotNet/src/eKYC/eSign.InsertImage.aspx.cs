/*
 * Places uploaded files and images onto an existing PDF for the current eKYC record. One method
 * reads a placement list and calls the image insertion once per entry. The other writes uploaded
 * bytes to a temporary file, then either merges it into the PDF (if it is a PDF) or stamps it as
 * an image. It deletes the temporary file afterwards.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Connect_DotNet.eKYC
{
    public partial class eSign : System.Web.UI.Page
    {
        private void insertImageToPDF(string pdfPath, string imagePath, string CoordinatesData)
        {
            // Entries are separated by ';' and each needs five comma-separated integers, so
            // "1,100,200,50,50" causes one insertion with those numbers in that argument order.
            string[] arrCoordinatesData = CoordinatesData.Split(';');
            foreach (string CoordinatesDataString in arrCoordinatesData)
            {
                string[] arrCoordinatesString = CoordinatesDataString.Split(',');
                pdfModification.insertImageToPDF(pdfPath, Convert.ToInt32(arrCoordinatesString[0]), imagePath, Convert.ToInt32(arrCoordinatesString[1]), Convert.ToInt32(arrCoordinatesString[2]), Convert.ToInt32(arrCoordinatesString[3]), Convert.ToInt32(arrCoordinatesString[4]), "");
            }
        }

        private void insertFileintoPDF(string baseEKYCTempFolderPath, string pdfPath, string fileName, byte[] fileBytes, string fileFor="")
        {
            // The record id and a timestamp down to ten-thousandths of a second keep temporary
            // names apart, and GetFileName drops any directory part.
            string tempname = "temp_" + ekycId + "_" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(fileName);
            string tempFilePath = baseEKYCTempFolderPath + "\\" + tempname;

            File.WriteAllBytes(tempFilePath, fileBytes);

            string fileNameText = string.IsNullOrEmpty(fileFor) ? (fileName) : (fileFor + ": " + fileName);
            // The dot is removed and both sides are upper-cased, so "scan.Pdf" also counts as a
            // PDF.
            if (Path.GetExtension(fileName).Replace(".", "").Trim().ToUpper() == "PDF".ToUpper())
            {
                string destinationPath = pdfPath;

                // Source and destination are the same path, so the PDF is modified in place.
                pdfModification.insertPDFintoPDF(pdfPath, tempFilePath, destinationPath, fileNameText);
            }
            else if (fileFor == "Photo")
            {
                // Photos differ from other images only in the first position value, 310 instead of
                // 480.
                pdfModification.insertImageToPDF(pdfPath, tempFilePath, 310, 320,50, 50,fileNameText);
            }
            else
            {
                pdfModification.insertImageToPDF(pdfPath, tempFilePath, 480, 320, 50, 50, fileNameText);
            }
            CommonFunctions.deleteFile(tempFilePath);
        }
    }
}
