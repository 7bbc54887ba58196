// Stand-in for the vendor PDF-signing library used by 001 src/ssSignPdf.cs (class PDFSign and the
// enums BasicSignatureLocation, PDFDocumentRestrictions, PDFEncryptionAlgorithm and
// PDFEncryptionMethod, all in the global namespace). Only the members that ssSignPdf calls are
// here. The work is handed to PDFsharp 6 (reading and rewriting the PDF, the signature field and
// its appearance, AES-128 password encryption with permission flags) and BouncyCastle (the
// detached CMS/PKCS#7 signature over the signed byte ranges): see PdfSignSupport.cs.

using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Security;
using PdfSharp.Pdf.Signatures;

/// <summary>Where a visible signature box is put on its page.</summary>
public enum BasicSignatureLocation
{
    BottomLeft,
    BottomMiddle,
    BottomRight,
    TopLeft,
    TopMiddle,
    TopRight
}

/// <summary>What a reader of the encrypted document may not do (the owner password lifts them).</summary>
[Flags]
public enum PDFDocumentRestrictions
{
    /// <summary>No restriction (the default).</summary>
    None = 0,
    /// <summary>Insert, rotate or delete pages, create bookmarks or thumbnails (spelling as the callers use it).</summary>
    DisallowAssemlby = 1,
    DisallowExtraction = 2,
    DisallowModification = 4,
    DisallowPrinting = 8,
    DisallowEditCommenting = 16,
    DisallowSigningExistingSignatureFields = 32
}

public enum PDFEncryptionAlgorithm
{
    /// <summary>AES with a 128-bit key (PDF standard security handler V4, crypt filter AESV2).</summary>
    AES128
}

public enum PDFEncryptionMethod
{
    /// <summary>The document is not encrypted (the default).</summary>
    None = 0,
    /// <summary>The document is encrypted; UserPassword is needed to open it.</summary>
    UsePassword = 1
}

/// <summary>The encryption settings of a PDFSign (its Encryption property).</summary>
public class PDFEncryption
{
    public PDFDocumentRestrictions DocumentRestrictions { get; set; }
    public PDFEncryptionAlgorithm EncryptionAlgorithm { get; set; }
    public PDFEncryptionMethod EncryptionMethod { get; set; }
    public string UserPassword { get; set; }
}

/// <summary>Signs a PDF document with an X.509 certificate that has a private key.</summary>
public class PDFSign
{
    private byte[] _document;

    public PDFSign()
    {
        Encryption = new PDFEncryption();
        SignaturePage = 1;
        VisibleSignature = true;
    }

    public X509Certificate2 DigitalSignatureCertificate { get; set; }

    /// <summary>The page that carries the signature field; the first page is 1.</summary>
    public int SignaturePage { get; set; }

    public BasicSignatureLocation SignatureBasicPosition { get; set; }

    /// <summary>
    /// True would keep the document's earlier revisions (and their signatures) by appending an
    /// incremental update. The stand-in rewrites the document, so only false is supported.
    /// </summary>
    public bool AppendSignature { get; set; }

    public string SigningReason { get; set; }
    public string SigningLocation { get; set; }
    public string SignerContactInformation { get; set; }
    public bool VisibleSignature { get; set; }
    public PDFEncryption Encryption { get; private set; }

    /// <summary>
    /// Reads a PKCS#12 (.pfx/.p12) file's bytes with its password. Returns null when the data
    /// cannot be read, the password is wrong, or the certificate has no private key.
    /// </summary>
    public X509Certificate2 LoadCertificate(byte[] certificateRawData, string password)
    {
        if (certificateRawData == null || certificateRawData.Length == 0) return null;
        try
        {
            X509Certificate2 cert = new X509Certificate2(certificateRawData, password ?? "",
                X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            return cert.HasPrivateKey ? cert : null;
        }
        catch (CryptographicException)
        {
            // Mono reads only the older PKCS#12 encryptions (3DES/RC2 with SHA-1); files made
            // with AES and PBKDF2 (OpenSSL 3's default) are read with BouncyCastle instead.
            return PdfSignSupport.LoadPkcs12(certificateRawData, password ?? "");
        }
    }

    /// <summary>Takes the PDF document to be signed.</summary>
    public void LoadPDFDocument(byte[] pdfDocument)
    {
        if (pdfDocument == null || pdfDocument.Length == 0) throw new ArgumentException("The PDF document is empty.", "pdfDocument");
        _document = (byte[])pdfDocument.Clone();
    }

    /// <summary>Signs (and, when asked, encrypts) the loaded document and returns the new PDF.</summary>
    public byte[] ApplyDigitalSignature()
    {
        if (_document == null) throw new InvalidOperationException("No PDF document is loaded: call LoadPDFDocument first.");
        X509Certificate2 cert = DigitalSignatureCertificate;
        if (cert == null) throw new InvalidOperationException("DigitalSignatureCertificate is not set.");
        if (!cert.HasPrivateKey) throw new InvalidOperationException("The signing certificate has no private key.");
        if (AppendSignature) throw new NotSupportedException("AppendSignature = true (incremental update) is not supported: the document is rewritten.");

        PdfSignSupport.EnsureFonts();
        BouncyCastleSigner signer = new BouncyCastleSigner(cert);

        using (MemoryStream input = new MemoryStream(_document))
        using (PdfDocument doc = PdfReader.Open(input, PdfDocumentOpenMode.Modify))
        {
            if (doc.PageCount == 0) throw new InvalidOperationException("The PDF document has no page.");
            int pageIndex = Math.Min(Math.Max(SignaturePage, 1), doc.PageCount) - 1;
            PdfPage page = doc.Pages[pageIndex];

            DigitalSignatureOptions options = new DigitalSignatureOptions
            {
                PageIndex = pageIndex,
                Reason = SigningReason ?? "",
                Location = SigningLocation ?? "",
                ContactInfo = SignerContactInformation ?? "",
                AppName = "ssCommon",
                // An invisible signature still gets a field, with an empty rectangle.
                Rectangle = VisibleSignature ? SignatureRectangle(page, SignatureBasicPosition) : new XRect(0, 0, 0, 0),
                AppearanceHandler = VisibleSignature ? new SignatureAppearance(signer.CertificateName, SigningReason, SigningLocation) : null
            };

            if (Encryption.EncryptionMethod == PDFEncryptionMethod.UsePassword)
            {
                ApplyEncryption(doc);
            }

            DigitalSignatureHandler.ForDocument(doc, signer, options);

            using (MemoryStream output = new MemoryStream())
            {
                doc.Save(output, false);
                return output.ToArray();
            }
        }
    }

    private void ApplyEncryption(PdfDocument doc)
    {
        PdfSecuritySettings security = doc.SecuritySettings;
        security.UserPassword = Encryption.UserPassword ?? "";
        // The vendor API has no owner password; a random one keeps the restrictions in force
        // for everybody who only knows the user password.
        security.OwnerPassword = Guid.NewGuid().ToString("N");

        PDFDocumentRestrictions r = Encryption.DocumentRestrictions;
        security.PermitAssembleDocument = (r & PDFDocumentRestrictions.DisallowAssemlby) == 0;
        security.PermitExtractContent = (r & PDFDocumentRestrictions.DisallowExtraction) == 0;
        security.PermitModifyDocument = (r & PDFDocumentRestrictions.DisallowModification) == 0;
        bool print = (r & PDFDocumentRestrictions.DisallowPrinting) == 0;
        security.PermitPrint = print;
        security.PermitFullQualityPrint = print;
        security.PermitAnnotations = (r & PDFDocumentRestrictions.DisallowEditCommenting) == 0;
        security.PermitFormsFill = (r & PDFDocumentRestrictions.DisallowSigningExistingSignatureFields) == 0;

        switch (Encryption.EncryptionAlgorithm)
        {
            case PDFEncryptionAlgorithm.AES128:
                doc.SecurityHandler.SetEncryptionToV4UsingAES(true);
                break;
            default:
                throw new NotSupportedException("Encryption algorithm " + Encryption.EncryptionAlgorithm + " is not supported.");
        }
    }

    /// <summary>A 200 x 60 point box, 36 points from the page's edges, in PDF page coordinates (bottom-left origin).</summary>
    private static XRect SignatureRectangle(PdfPage page, BasicSignatureLocation position)
    {
        const double width = 200, height = 60, margin = 36;
        double pageWidth = page.Width.Point, pageHeight = page.Height.Point;
        double x, y;
        switch (position)
        {
            case BasicSignatureLocation.BottomMiddle:
            case BasicSignatureLocation.TopMiddle:
                x = (pageWidth - width) / 2;
                break;
            case BasicSignatureLocation.BottomRight:
            case BasicSignatureLocation.TopRight:
                x = pageWidth - margin - width;
                break;
            default:
                x = margin;
                break;
        }
        switch (position)
        {
            case BasicSignatureLocation.TopLeft:
            case BasicSignatureLocation.TopMiddle:
            case BasicSignatureLocation.TopRight:
                y = pageHeight - margin - height;
                break;
            default:
                y = margin;
                break;
        }
        return new XRect(Math.Max(0, x), Math.Max(0, y), width, height);
    }
}
