// Part of the stand-in for the vendor PDF-signing library (see PDFSign.cs): the pieces that
// PDFsharp needs from its user to sign a document. BouncyCastleSigner makes the detached CMS
// (PKCS#7) signature with BouncyCastle, because the framework's SignedCms is not usable under
// Mono; SignatureAppearance draws the visible signature box; FontFiles (FontFiles.cs) gives PDFsharp the
// TrueType fonts of the machine (Debian: fonts-dejavu-core), which it cannot find by itself off
// Windows.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Collections;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.Signatures;
using BcX509Certificate = Org.BouncyCastle.X509.X509Certificate;

internal static class PdfSignSupport
{
    private static readonly object Sync = new object();
    private static bool _fontsReady;

    /// <summary>Gives PDFsharp a font resolver for the machine's TrueType files, once per process.</summary>
    public static void EnsureFonts()
    {
        lock (Sync)
        {
            if (_fontsReady) return;
            _fontsReady = true;
            if (GlobalFontSettings.FontResolver == null && GlobalFontSettings.FallbackFontResolver == null)
            {
                GlobalFontSettings.FallbackFontResolver = new FontFiles();
            }
        }
    }

    /// <summary>
    /// Reads a PKCS#12 file with BouncyCastle and writes it again with the encryptions Mono
    /// knows (3DES for the key, RC2 for the certificates, SHA-1 MAC), then loads that. Returns
    /// null when the data, the password or the key doesn't do.
    /// </summary>
    public static X509Certificate2 LoadPkcs12(byte[] data, string password)
    {
        try
        {
            Pkcs12Store source = new Pkcs12StoreBuilder().Build();
            using (MemoryStream input = new MemoryStream(data))
            {
                source.Load(input, password.ToCharArray());
            }
            foreach (string alias in source.Aliases)
            {
                if (!source.IsKeyEntry(alias)) continue;
                Pkcs12Store legacy = new Pkcs12StoreBuilder()
                    .SetKeyAlgorithm(PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc)
                    .SetCertAlgorithm(PkcsObjectIdentifiers.PbewithShaAnd40BitRC2Cbc)
                    .Build();
                legacy.SetKeyEntry(alias, source.GetKey(alias), source.GetCertificateChain(alias));
                using (MemoryStream output = new MemoryStream())
                {
                    legacy.Save(output, password.ToCharArray(), new SecureRandom());
                    X509Certificate2 cert = new X509Certificate2(output.ToArray(), password,
                        X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
                    return cert.HasPrivateKey ? cert : null;
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) when (e is CryptographicException || e is Org.BouncyCastle.Security.GeneralSecurityException
                                  || e is Org.BouncyCastle.Crypto.CryptoException || e is ArgumentException)
        {
        }
        return null;
    }
}

/// <summary>Signs the byte ranges PDFsharp hands over: SHA-256 with RSA, detached CMS.</summary>
internal sealed class BouncyCastleSigner : IDigitalSigner
{
    private readonly BcX509Certificate _certificate;
    private readonly AsymmetricKeyParameter _privateKey;
    private int _size;

    public BouncyCastleSigner(X509Certificate2 certificate)
    {
        _certificate = DotNetUtilities.FromX509Certificate(certificate);
        RSA rsa = certificate.GetRSAPrivateKey() ?? certificate.PrivateKey as RSA;
        if (rsa == null) throw new NotSupportedException("Only certificates with an RSA private key can sign.");
        _privateKey = DotNetUtilities.GetRsaKeyPair(rsa.ExportParameters(true)).Private;
        CertificateName = certificate.GetNameInfo(X509NameType.SimpleName, false);
    }

    public string CertificateName { get; private set; }

    public Task<int> GetSignatureSizeAsync()
    {
        // Room for the signature of anything: one made over nothing, plus slack for the
        // attributes whose encoded length varies.
        if (_size == 0) _size = Sign(new byte[0]).Length + 1024;
        return Task.FromResult(_size);
    }

    public Task<byte[]> GetSignatureAsync(Stream stream)
    {
        // PDFsharp's range stream can't report CanSeek, which Stream.CopyTo asks, and is handed
        // over positioned at its end: rewind it and read by hand.
        stream.Position = 0;
        using (MemoryStream data = new MemoryStream())
        {
            byte[] buffer = new byte[81920];
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0) data.Write(buffer, 0, n);
            return Task.FromResult(Sign(data.ToArray()));
        }
    }

    private byte[] Sign(byte[] content)
    {
        CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
        ISignatureFactory factory = new Asn1SignatureFactory("SHA256WITHRSA", _privateKey);
        generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(factory, _certificate));
        generator.AddCertificates(CollectionUtilities.CreateStore(new List<BcX509Certificate> { _certificate }));
        CmsSignedData signed = generator.Generate(new CmsProcessableByteArray(content), false);
        return signed.GetEncoded("DER");
    }
}

/// <summary>The visible signature: a framed box with the signer, date, reason and location.</summary>
internal sealed class SignatureAppearance : IAnnotationAppearanceHandler
{
    private readonly string _signer;
    private readonly string _reason;
    private readonly string _location;
    private readonly DateTime _date = DateTime.Now;

    public SignatureAppearance(string signer, string reason, string location)
    {
        _signer = signer ?? "";
        _reason = reason ?? "";
        _location = location ?? "";
    }

    public void DrawAppearance(XGraphics gfx, XRect annotationRect)
    {
        // gfx draws on the appearance form, whose origin is the box's top-left corner.
        XRect rect = new XRect(0, 0, annotationRect.Width, annotationRect.Height);
        XPen pen = new XPen(XColors.DarkBlue, 0.8);
        gfx.DrawRectangle(pen, new XRect(rect.X + 0.5, rect.Y + 0.5, rect.Width - 1, rect.Height - 1));
        XFont bold = new XFont(FontFiles.Family, 7.5, XFontStyleEx.Bold);
        XFont font = new XFont(FontFiles.Family, 6.5, XFontStyleEx.Regular);
        List<string> lines = new List<string> { "Date: " + _date.ToString("yyyy.MM.dd HH:mm:ss zzz") };
        if (_reason.Length > 0) lines.Add("Reason: " + _reason);
        if (_location.Length > 0) lines.Add("Location: " + _location);

        double x = rect.X + 4, y = rect.Y + 11;
        gfx.DrawString("Digitally signed by " + _signer, bold, XBrushes.DarkBlue, x, y);
        foreach (string line in lines)
        {
            y += 9.5;
            if (y > rect.Bottom - 2) break;
            gfx.DrawString(line, font, XBrushes.Black, x, y);
        }
    }
}
