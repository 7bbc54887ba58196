/*
 * Turns an e-Aadhaar certificate XML string into read-only properties and can draw them onto a PDF
 * template. Setting eAadhaarXML stores the text and calls setValues, which reads
 * CertificateData/KycRes and its UidData, Poi, Poa, LData and Pht children, using setDefaultValue
 * to turn missing values into "". It then derives combined address lines, a city, a pin code and a
 * state code looked up through eKYC.eKYCfunctions. No exception is caught during parsing, so
 * malformed XML propagates out of the property setter. convertToPDF relies on the fields set by
 * that parse: it draws them onto a copy of a template and returns the file path, or "" on any
 * failure.
 */
using System;
using System.IO;
using System.Xml;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Connect_DotNet
{
    public class eAadhaarData
    {
        /// <summary>
        /// Stored before setValues runs, so if parsing throws, this keeps the new text while the
        /// fields may be only partly updated.
        /// </summary>
        private string _eAadhaarXML = "";
        public string eAadhaarXML {
            get { return _eAadhaarXML; }
            set { _eAadhaarXML = value; setValues(value); }
        }

        /// <summary>
        /// The five KycRes_* values are attributes of the CertificateData/KycRes element.
        /// </summary>
        private string _KycRes_code = "";
        public string KycRes_code
        {
            get { return _KycRes_code; }
        }
        private string _KycRes_ret = "";
        public string KycRes_ret
        {
            get { return _KycRes_ret; }
        }
        private string _KycRes_ts = "";
        public string KycRes_ts
        {
            get { return _KycRes_ts; }
        }
        private string _KycRes_ttl = "";
        public string KycRes_ttl
        {
            get { return _KycRes_ttl; }
        }
        private string _KycRes_txn = "";
        public string KycRes_txn
        {
            get { return _KycRes_txn; }
        }

        /// <summary>
        /// tkn and uid come from UidData; dob, gender and name come from its Poi child.
        /// </summary>
        private string _tkn = "";
        public string tkn
        {
            get { return _tkn; }
        }
        private string _uid = "";
        public string uid
        {
            get { return _uid; }
        }
        private string _dob = "";
        public string dob
        {
            get { return _dob; }
        }
        private string _gender = "";
        public string gender
        {
            get { return _gender; }
        }
        private string _name = "";
        public string name
        {
            get { return _name; }
        }

        /// <summary>
        /// These address fields are attributes of the Poa element under UidData.
        /// </summary>
        private string _co = "";
        public string co
        {
            get { return _co; }
        }
        private string _loc = "";
        public string loc
        {
            get { return _loc; }
        }
        private string _po = "";
        public string po
        {
            get { return _po; }
        }
        private string _house = "";
        public string house
        {
            get { return _house; }
        }
        private string _street = "";
        public string street
        {
            get { return _street; }
        }
        private string _lm = "";
        public string lm
        {
            get { return _lm; }
        }
        private string _dist = "";
        public string dist
        {
            get { return _dist; }
        }
        private string _subdist = "";
        public string subdist
        {
            get { return _subdist; }
        }
        private string _vtc = "";
        public string vtc
        {
            get { return _vtc; }
        }
        private string _pc = "";
        public string pc
        {
            get { return _pc; }
        }
        private string _state = "";
        public string state
        {
            get { return _state; }
        }
        private string _country = "";
        public string country
        {
            get { return _country; }
        }

        /// <summary>
        /// LData_* values are read with the same attribute names from the LData element, plus a
        /// lang attribute that Poa does not supply.
        /// </summary>
        private string _LData_co = "";
        public string LData_co
        {
            get { return _LData_co; }
        }
        private string _LData_lang = "";
        public string LData_lang
        {
            get { return _LData_lang; }
        }
        private string _LData_loc = "";
        public string LData_loc
        {
            get { return _LData_loc; }
        }
        private string _LData_name = "";
        public string LData_name
        {
            get { return _LData_name; }
        }
        private string _LData_house = "";
        public string LData_house
        {
            get { return _LData_house; }
        }
        private string _LData_street = "";
        public string LData_street
        {
            get { return _LData_street; }
        }
        private string _LData_lm = "";
        public string LData_lm
        {
            get { return _LData_lm; }
        }
        private string _LData_dist = "";
        public string LData_dist
        {
            get { return _LData_dist; }
        }
        private string _LData_vtc = "";
        public string LData_vtc
        {
            get { return _LData_vtc; }
        }
        private string _LData_state = "";
        public string LData_state
        {
            get { return _LData_state; }
        }
        private string _LData_pc = "";
        public string LData_pc
        {
            get { return _LData_pc; }
        }
        private string _LData_country = "";
        public string LData_country
        {
            get { return _LData_country; }
        }

        /// <summary>
        /// Taken from the inner text of the Pht element, not from an attribute.
        /// </summary>
        private string _Pht = "";
        public string Pht
        {
            get { return _Pht; }
        }


        /// <summary>
        /// Add1 to stateCode are not read from the XML; setValues derives them from the fields
        /// above.
        /// </summary>
        private string _Add1 = "";
        public string Add1
        {
            get { return _Add1; }
        }
        private string _Add2 = "";
        public string Add2
        {
            get { return _Add2; }
        }
        private string _Add3 = "";
        public string Add3
        {
            get { return _Add3; }
        }
        private string _City = "";
        public string City
        {
            get { return _City; }
        }
        private string _pinCode = "";
        public string pinCode
        {
            get { return _pinCode; }
        }
        private string _stateCode = "";
        public string stateCode
        {
            get { return _stateCode; }
        }

        /// <summary>
        /// Reads every raw field first and derives the combined values last, because the
        /// derivations read the raw fields through their properties.
        /// </summary>
        private void setValues(string cXML)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws on malformed input, and nothing here catches it, so the exception
            // reaches whoever set eAadhaarXML.
            xmlDoc.LoadXml(cXML);


            // Every path uses ?. on both the node and the attribute, so a missing element or
            // attribute gives "" rather than an exception.
            _KycRes_code = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes")?.Attributes["code"]?.InnerText,"");
            _KycRes_ret = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes")?.Attributes["ret"]?.InnerText, "");
            _KycRes_ts = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes")?.Attributes["ts"]?.InnerText, "");
            _KycRes_ttl = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes")?.Attributes["ttl"]?.InnerText, "");
            _KycRes_txn = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes")?.Attributes["txn"]?.InnerText, "");


            // Paths are relative to the root element, e.g. CertificateData/KycRes/UidData is
            // looked for below it.
            _tkn = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData")?.Attributes["tkn"]?.InnerText, "");
            _uid = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData")?.Attributes["uid"]?.InnerText, "");
            _dob = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poi")?.Attributes["dob"]?.InnerText, "");
            _gender = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poi")?.Attributes["gender"]?.InnerText, "");
            _name = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poi")?.Attributes["name"]?.InnerText, "");

            _co = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["co"]?.InnerText, "");
            _loc = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["loc"]?.InnerText, "");
            _po = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["po"]?.InnerText, "");
            _subdist = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["subdist"]?.InnerText, "");
            _house = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["house"]?.InnerText, "");
            _street = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["street"]?.InnerText, "");
            _lm = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["lm"]?.InnerText, "");
            _dist = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["dist"]?.InnerText, "");
            _vtc = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["vtc"]?.InnerText, "");
            _pc = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["pc"]?.InnerText, "");
            _state = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["state"]?.InnerText, "");
            _country = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Poa")?.Attributes["country"]?.InnerText, "");

            _LData_co = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["co"]?.InnerText, "");
            _LData_lang = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["lang"]?.InnerText, "");
            _LData_loc = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["loc"]?.InnerText, "");
            _LData_name = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["name"]?.InnerText, "");
            _LData_house = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["house"]?.InnerText, "");
            _LData_street = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["street"]?.InnerText, "");
            _LData_lm = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["lm"]?.InnerText, "");
            _LData_dist = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["dist"]?.InnerText, "");
            _LData_vtc = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["vtc"]?.InnerText, "");
            _LData_pc = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["pc"]?.InnerText, "");
            _LData_state = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["state"]?.InnerText, "");
            _LData_country = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/LData")?.Attributes["country"]?.InnerText, "");

            // Inner text of Pht; an absent element gives "".
            _Pht = setDefaultValue(xmlDoc.DocumentElement.SelectSingleNode("CertificateData/KycRes/UidData/Pht")?.InnerText, "");

            // Only co gets a separator before house, e.g. co "C", house "12" gives "C, 12", and an
            // empty co gives just "12".
            _Add1 = (string.IsNullOrEmpty(co) ? "" : co+", ") + house ;
            // Each non-empty part is followed by ", ", e.g. street "Main Rd", lm "", loc "Ward 3"
            // gives "Main Rd, Ward 3, " before the next line trims it.
            _Add2 = (string.IsNullOrEmpty(street) ? "" : street + ", ") + (string.IsNullOrEmpty(lm) ? "" : lm + ", ") + (string.IsNullOrEmpty(loc) ? "" : loc + ", ");
            // The pattern ", $" removes one trailing comma-space, turning "Main Rd, Ward 3, " into
            // "Main Rd, Ward 3"; an empty string stays empty.
            _Add2 = System.Text.RegularExpressions.Regex.Replace(_Add2, ", $", "");
            // The third part tests vtc but appends dist, so dist appears only when vtc is
            // non-empty, and no trailing separator is trimmed, e.g. subdist "A", po "B", vtc ""
            // gives "A, B, ", while vtc "V" with dist "D" gives "A, B, D".
            _Add3 = (string.IsNullOrEmpty(subdist) ? "" : subdist + ", ") + (string.IsNullOrEmpty(po) ? "" : po + ", ")+ (string.IsNullOrEmpty(vtc) ? "" : dist);
            // Prefers vtc and falls back to dist when vtc is empty.
            _City = string.IsNullOrEmpty(vtc) ? dist : vtc;
            _pinCode = pc;
            // Must come after _state is set, since the state text is what gets looked up, with
            // "KRA_CKYC" and "STATE" as the other arguments.
            _stateCode = eKYC.eKYCfunctions.getKRAMASTERCodeFromUsingDescr("KRA_CKYC","STATE",_state);
        }

        /// <summary>
        /// Same rule as in PANdata: null or "" gives the default, anything else is returned as is.
        /// </summary>
        public static string setDefaultValue(string cValue,string cDefaultValue="")
        {
            return string.IsNullOrEmpty(cValue) ? cDefaultValue : cValue;
        }

        /// <summary>
        /// Expects the XML to have been parsed already, since every drawn value comes from the
        /// fields; uri, trimmed, names both the output PDF and the PNG image it embeds.
        /// </summary>
        public string convertToPDF(string uri,string baseEKYCFolderPath)
        {
            string pdfPath = "";
            try
            {
                // Replacing "\ReKYC" with "\eKYC" makes a ReKYC base share the eKYC templates,
                // e.g. "C:\data\ReKYC" becomes "C:\data\eKYC\Templates" before the lookup.
                string cPDF_Template = CommonFunctions.getFolder(baseEKYCFolderPath.Replace("\\ReKYC", "\\eKYC") + "\\Templates");
                string cPDF_Temp = CommonFunctions.getFolder(baseEKYCFolderPath + "\\temp");

                // The copy overwrites any earlier PDF with the same name in the temp folder.
                pdfPath = cPDF_Temp + "\\" + uri.Trim() + ".pdf";
                System.IO.File.Copy(cPDF_Template + "\\eAadhaar_template.pdf", pdfPath, true);

                // The image must already exist beside the PDF with the same base name, e.g. uri
                // "abc" needs temp\abc.png; a missing file ends in the catch.
                string cImagePath = cPDF_Temp + "\\" + uri.Trim() + ".png";
                pdfModification.insertImageToPDF(pdfPath, 1, cImagePath, 178, 225, 542, 236);

                // Opened again in Modify mode after the image insertion, so the text is drawn onto
                // the file that already carries the image.
                PdfDocument document = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Modify);
                XGraphics gfx = XGraphics.FromPdfPage(document.Pages[0]);

                // In PDFsharp, XGraphics coordinates are in points from the top-left corner with y
                // growing downward; the timestamp is drawn twice on the same line at two x
                // positions.
                gfx.DrawString(_KycRes_ts, new XFont("Times New Roman", 11, XFontStyleEx.Regular), XBrushes.Black, 248, 170);
                gfx.DrawString(_KycRes_ts, new XFont("Times New Roman", 11, XFontStyleEx.Regular), XBrushes.Black, 530, 170);

                gfx.DrawString(_uid, new XFont("Times New Roman", 20, XFontStyleEx.Bold), XBrushes.Black, 360, 210);
                gfx.DrawString(_name, new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 245);
                gfx.DrawString(_dob, new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 270);
                // Maps the gender codes M, F and T to words; any other value, including "", draws
                // an empty string.
                gfx.DrawString((_gender == "M"?"Male":_gender == "F"?"Female":_gender == "T"?"Transgender":""), new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 297);

                // This address block is built directly from the fields and ends each line with ",
                // ", even when the following field is empty.
                gfx.DrawString((!string.IsNullOrEmpty(_co)?_co+", ":"")+_house+", ", new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 350);
                gfx.DrawString((!string.IsNullOrEmpty(_street) ? _street + ", " : "") + (!string.IsNullOrEmpty(_lm) ? _lm + ", " : ""), new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 368);
                gfx.DrawString((!string.IsNullOrEmpty(_loc) ? _loc + ", " : "") + (!string.IsNullOrEmpty(_po) ? _po + ", " : ""), new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 386);
                // When vtc is empty, City equals dist, so with dist "D" both this line and the
                // next read "D, ".
                gfx.DrawString(_City+", ", new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 404);
                gfx.DrawString(_dist + ", ", new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 422);
                gfx.DrawString(_state + ", " + _pinCode, new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 440);


                // A second block lower on the page uses two columns at x 248 and 530.
                gfx.DrawString(_lm, new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 489);
                gfx.DrawString(_loc, new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 530, 489);
                // Gives dist alone when vtc is empty, otherwise "vtc, dist", e.g. "V, D".
                gfx.DrawString((string.IsNullOrEmpty(_vtc) ? _dist : _vtc + ", " + _dist), new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 516);
                gfx.DrawString(_pinCode, new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 248, 548);
                gfx.DrawString(_state, new XFont("Times New Roman", 14, XFontStyleEx.Regular), XBrushes.Black, 530, 548);

                // Saves to the same path it was opened from, before gfx and the document are
                // disposed.
                document.Save(pdfPath);
                gfx.Dispose();
                document.Close();
                document.Dispose();
            }
            catch (Exception ex)
            {
                // No path for a PDF that was not made: the callers keep only a path they are given
                pdfPath = "";
            }
            // Holds the temp PDF path on success or "" when any step failed.
            return pdfPath;
        }

    }
}
