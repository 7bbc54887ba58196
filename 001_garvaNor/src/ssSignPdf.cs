/*
 * Signs a PDF with an X.509 certificate and writes a copy that is encrypted with a password and
 * restricted. The certificate comes either from a certificate file with its password or, when no
 * file is given, from the current user's certificate store by serial number, checked against the
 * server date. The store is opened in the constructor and closed when the signing attempt ends.
 * The PDFSign instance created there is loaded with the document, position, encryption and signer
 * details before the signed bytes are written to cOutputPdfFile.
 */
#region

using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;

#endregion

namespace garvaNor
{
    #region

    

    #endregion

    public class ssSignPdf : ssObject
    {
        private string _cReason = "";
        private string _cContact = "";
        private string _cLocation = "";
        private string _cInputPdfFile = "";
        private string _cOutputPdfFile = "";
        private string _cCertificateFile = "";
        private string _cCertificatePassword = "";
        /// <summary>
        /// The starting value matters only for the comparison in Sign: when the requested serial
        /// equals this value, the store lookup is skipped.
        /// </summary>
        private string _cLastCertificateSerialNo = "XXX";
        private string _cCertificateSerialNo = "";
        private string _cPdfPassword = "";
        private string _cSignPosition = "Botton Left";
        private string _cErrorMsg = "";
        private bool _lSignVisible = true;
        private int _nCertificatesCount = 0;
        private X509Store oX509Store;
        private PDFSign oPDFSign;
        public X509Certificate2 oCertificate;

        public string cReason
        {
            get { return _cReason; }
            set { _cReason = value; }
        }

        public string cContact
        {
            get { return _cContact; }
            set { _cContact = value; }
        }

        public string cLocation
        {
            get { return _cLocation; }
            set { _cLocation = value; }
        }

        public string cInputPdfFile
        {
            get { return _cInputPdfFile; }
            set { _cInputPdfFile = value; }
        }

        public string cOutputPdfFile
        {
            get { return _cOutputPdfFile; }
            set { _cOutputPdfFile = value; }
        }

        public string cCertificateFile
        {
            get { return _cCertificateFile; }
            set { _cCertificateFile = value; }
        }

        public string cCertificatePassword
        {
            get { return _cCertificatePassword; }
            set { _cCertificatePassword = value; }
        }

        public string cLastCertificateSerialNo
        {
            get { return _cLastCertificateSerialNo; }
            set { _cLastCertificateSerialNo = value; }
        }

        public string cCertificateSerialNo
        {
            get { return _cCertificateSerialNo; }
            set { _cCertificateSerialNo = value; }
        }

        public string cPdfPassword
        {
            get { return _cPdfPassword; }
            set { _cPdfPassword = value; }
        }

        public string cSignPosition
        {
            get { return _cSignPosition; }
            set { _cSignPosition = value; }
        }

        public string cErrorMsg
        {
            get { return _cErrorMsg; }
        }

        public bool lSignVisible
        {
            get { return _lSignVisible; }
            set { _lSignVisible = value; }
        }

        public int nCertificatesCount
        {
            get { return _nCertificatesCount; }
            set { _nCertificatesCount = value; }
        }

        public ssSignPdf()
        {
            // The parameterless X509Store is the current user's personal store; it is opened
            // read-only because certificates are only looked up.
            oX509Store = new X509Store();
            oX509Store.Open(OpenFlags.ReadOnly);
            nCertificatesCount = oX509Store.Certificates.Count;
            oPDFSign = new PDFSign();
        }

        public bool Sign()
        {
            string cError = "";

            // The store is searched only when no certificate file is set and cCertificateSerialNo
            // differs from cLastCertificateSerialNo; in every other case the certificate is read
            // from cCertificateFile.
            if (string.IsNullOrEmpty(_cCertificateFile) && _cCertificateSerialNo != _cLastCertificateSerialNo)
            {
                oCertificate = null;
                oX509Store.Open(OpenFlags.ReadOnly);
                X509Certificate2Enumerator enm = oX509Store.Certificates.GetEnumerator();
                while (enm.MoveNext())
                {
                    X509Certificate2 oCert = enm.Current;
                    // Both sides are lower-cased, so hex serials match whatever letter case they
                    // were typed in.
                    if (oCert.SerialNumber.ToLower() == _cCertificateSerialNo.ToLower())
                    {
                        // Validity is judged against the server's date, not the local clock, and
                        // only whole days are compared, so a certificate is accepted on both its
                        // first and its last valid day.
                        DateTime dtNow = DateTime.Parse(ssFunctions.GetServerDateTime(false), CultureInfo.CurrentCulture).Date;

                        if (dtNow <= oCert.NotAfter.Date)
                        {
                            if (dtNow >= oCert.NotBefore.Date)
                            {
                                oCertificate = oCert;
                                break;
                            }
                        }
                        // A matching serial that falls outside its validity window ends the search
                        // with this message; later certificates in the store are not examined.
                        cError = "Certificate " + cCertificateSerialNo + @" is not valid or expired !";
                        break;
                    }
                }

                // This is reached with an empty cError both when nothing matched and when a valid
                // certificate was found. The text only surfaces if oCertificate is still null at
                // the check below.
                if (string.IsNullOrEmpty(cError))
                {
                    cError = "Certificate " + cCertificateSerialNo + @" not found in Store !";
                }
            }
            else
            {
                try
                {
                    byte[] certificateRawData = File.ReadAllBytes(_cCertificateFile);
                    oCertificate = oPDFSign.LoadCertificate(certificateRawData, _cCertificatePassword);
                }
                catch (Exception)
                {
                    oCertificate = null;
                }
                // The error text is prepared in advance and is used only if loading left
                // oCertificate null.
                cError = "Certificate " + _cCertificateFile + @" not found or could not be loaded!";
            }

            if (oCertificate == null)
            {
                _cErrorMsg = cError;
                return false;
            }

            try
            { 
                X509Certificate2 certificateObj = oCertificate;

                // The whole input file is loaded into memory and handed to PDFSign as bytes.
                byte[] pdfDocument = File.ReadAllBytes(_cInputPdfFile);
                oPDFSign.LoadPDFDocument(pdfDocument);

                //x509Certificate2 object needs private key.
                //If digital certificate is saved in a PKCS#12 based .pfx file then it includes private key too
                oPDFSign.DigitalSignatureCertificate = certificateObj; //set the digital certificate to sign the document

                //Signing page for the digital signature
                //The page number for the digital signature to appear. The first page is 1.
                oPDFSign.SignaturePage = 1;

                //Signature Location in mentioned page.  
                switch (cSignPosition.ToUpper())
                {
                    // The position is compared upper-cased, so "top left" also matches. The labels
                    // must match the spelling of the default "Botton Left", and any other text
                    // leaves SignatureBasicPosition as it was.
                    case "BOTTON LEFT":
                        oPDFSign.SignatureBasicPosition = BasicSignatureLocation.BottomLeft;
                        break;

                    case "BOTTON MIDDLE":
                        oPDFSign.SignatureBasicPosition = BasicSignatureLocation.BottomMiddle;
                        break;

                    case "BOTTON RIGHT":
                        oPDFSign.SignatureBasicPosition = BasicSignatureLocation.BottomRight;
                        break;

                    case "TOP LEFT":
                        oPDFSign.SignatureBasicPosition = BasicSignatureLocation.TopLeft;
                        break;

                    case "TOP MIDDLE":
                        oPDFSign.SignatureBasicPosition = BasicSignatureLocation.TopMiddle;
                        break;

                    case "TOP RIGHT":
                        oPDFSign.SignatureBasicPosition = BasicSignatureLocation.TopRight;
                        break;

                }

                oPDFSign.AppendSignature = false;

              

                // All of these restriction flags are combined and applied to the output together.
                oPDFSign.Encryption.DocumentRestrictions = PDFDocumentRestrictions.DisallowAssemlby | PDFDocumentRestrictions.DisallowExtraction | PDFDocumentRestrictions.DisallowModification | PDFDocumentRestrictions.DisallowPrinting |
                    PDFDocumentRestrictions.DisallowEditCommenting | PDFDocumentRestrictions.DisallowSigningExistingSignatureFields;

                // The output is encrypted with AES-128, and cPdfPassword becomes the password
                // needed to open it.
                oPDFSign.Encryption.EncryptionAlgorithm = PDFEncryptionAlgorithm.AES128;
                oPDFSign.Encryption.EncryptionMethod = PDFEncryptionMethod.UsePassword; //e.g Encrypt the PDF document using the given userpassword .i.e. UsePassword;
                oPDFSign.Encryption.UserPassword = _cPdfPassword;
                oPDFSign.SigningReason = _cReason; //e.g to specify the reason for signing the PDF document
                oPDFSign.SigningLocation = _cLocation; //e.g  to specify the place of signing the PDF document
                oPDFSign.SignerContactInformation = _cContact; //e.g to specify the contact information of the signer

                oPDFSign.VisibleSignature = _lSignVisible;

                var signedPdf = oPDFSign.ApplyDigitalSignature();
                
                // Any existing file at cOutputPdfFile is overwritten with the signed bytes.
                File.WriteAllBytes(_cOutputPdfFile, signedPdf);
            }
            catch (Exception ex)
            {
                _cErrorMsg = ex.Message;
                return false;
            }
            finally
            {
                // Runs after every signing attempt that got past the certificate check, whether it
                // succeeded or failed.
                oX509Store.Close();
            }

            return true;
        }
    }
}
