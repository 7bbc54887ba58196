/*
 * Exercises the garvaNor utility library: SQL text built by dataFilter, date and string helpers,
 * XML to table, session-key and string encryption, sign metadata, captcha images, zip round trips,
 * HTML to PDF with signing, and a mail route. Tests that write files work in a fresh temp folder
 * from NewFolder. The crypto tests get a short-lived self-signed certificate from MakePfx, which
 * runs the openssl command through Run, so openssl must be on the PATH. The signing test also
 * checks the signature with BouncyCastle, apart from what Sign returns.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using garvaNor;
using Xunit;

namespace BackEnd.Tests
{
    public class GarvaNorTests
    {
        /// <summary>
        /// A random name under the temp path gives each test its own folder, so file names such as
        /// c.pfx or a.zip never clash between tests.
        /// </summary>
        static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void DataFilterBuildsSelectWithJoinsFiltersAndOrder()
        {
            // cTableAlias produces "AS o" after the table name, and cOrderby is emitted with "asc"
            // appended.
            var filter = new dataFilter("sales..orders") { cTableAlias = "o", cOrderby = "o.name" };
            filter.addField("o.id");
            filter.addField("c.name");
            // A join given with a full condition and an alias comes out as an INNER JOIN.
            filter.addJoin("customers", "c.id=o.custid", cAlias: "c");
            filter.addFilter("o.amount > 10");
            // Filters are joined with AND in the order they were added.
            filter.addFilter("c.city = 'X'");

            string sql = filter.sql();

            Assert.StartsWith("SELECT o.id,c.name FROM sales..orders AS o", sql);
            Assert.Contains("INNER JOIN", sql);
            Assert.Contains("WHERE o.amount > 10 AND c.city = 'X'", sql);
            Assert.EndsWith("ORDER BY o.name asc", sql);
        }

        [Fact]
        public void DataFilterJoinsOnEachSharedColumn()
        {
            var filter = new dataFilter("orders");
            // When the condition is a comma list of column names, each becomes an equality between
            // the two tables, and the extra condition is ANDed in parentheses: "custid,branch"
            // gives orders.custid=custs.custid AND orders.branch=custs.branch.
            filter.addJoin("custs", "custid,branch", "custs.active = 1");
            filter.addFilter("orders.amount > 10");

            Assert.Contains(" ON orders.custid=custs.custid AND orders.branch=custs.branch AND (custs.active = 1) WHERE orders.amount > 10", filter.sql());
        }

        [Fact]
        public void SqlDateHelpersQuoteAndFallBack()
        {
            // The day comes first, so 05/03 means the fifth of March, a two-digit year 24 is read
            // as 2024, and an empty string falls back to 1900-01-01.
            Assert.Equal("'2024-03-05'", ssFunctions.sqlDate("05/03/2024"));
            Assert.Equal("'2024-03-05'", ssFunctions.sqlDate("05/03/24"));
            Assert.Equal("'1900-01-01'", ssFunctions.sqlDate(""));
            Assert.Equal("'2024-03-05 14:07:09'", ssFunctions.sqlDateTime(new DateTime(2024, 3, 5, 14, 7, 9)));
            // The string overload of sqlDateTime does not accept this day-first text with a time
            // and throws FormatException.
            Assert.Throws<FormatException>(() => ssFunctions.sqlDateTime("05/03/2024 14:07:09"));
        }

        [Fact]
        public void StringUtilities()
        {
            // The match ignores case and the spaces around each list item.
            Assert.True("NSE".InCommaList("bse, nse ,mcx"));
            Assert.False("CDSL".InCommaList("nsdl"));
            // The last argument picks the nth bracketed piece, counting from 1, so 2 gives "d";
            // with no closing delimiter the result is empty.
            Assert.Equal("d", ssFunctions.StringExtract("a[b]c[d]", "[", "]", 2));
            Assert.Equal("", ssFunctions.StringExtract("a[b", "[", "]"));
            Assert.True("a.b@example.com".IsValidEmail());
            Assert.False("not-a-mail".IsValidEmail());
            Assert.True("   ".ssEmpty());
        }

        [Fact]
        public void Xml2DataTableReadsXmlText()
        {
            var table = ssFunctions.Xml2DataTable("<root><row><code>A</code><name>One</name></row><row><code>B</code><name>Two</name></row></root>", 2);

            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("Two", table.Rows[1]["name"]);
        }

        [Fact]
        public void AesSessionKeyAndStringRoundTrip()
        {
            string dir = NewFolder();
            string pfx = MakePfx(dir);
            // The password "pw" is the one MakePfx writes with -passout.
            var certificate = new X509Certificate2(pfx, "pw", X509KeyStorageFlags.Exportable);

            byte[] key = ssFunctions.GenerateSessionKey();
            // The session key is encrypted with the certificate and must decrypt back to the same
            // bytes below, so the pfx has to carry the private key.
            string encryptedKey = key.ssEncryptSessionKey(certificate);
            string encrypted = "PAN ABCDE1234F".ssEncryptString(key);

            Assert.Equal(key, encryptedKey.ssDecryptSessionKey(certificate));
            Assert.NotEqual("PAN ABCDE1234F", encrypted);
            Assert.Equal("PAN ABCDE1234F", encrypted.ssDecryptString(key));
        }

        [Fact]
        public void SignMetadataBuildsAndParses()
        {
            var metadata = new ssSignMetadata { cPassword = "pw", cReason = "Statement", cContact = "a@b.c", cLocation = "Mumbai", lSignVisible = true };
            // GetMetadata turns the fields and the chosen position into text; LoadData parses that
            // text into a fresh object, where TopLeft reads back as "TOP LEFT".
            string text = metadata.GetMetadata(ssSignMetadata.SignPosition.TopLeft);

            var parsed = new ssSignMetadata();
            parsed.LoadData(text);

            Assert.Equal("pw", parsed.cPassword);
            Assert.Equal("Mumbai", parsed.cLocation);
            Assert.True(parsed.lSignVisible);
            Assert.Equal("TOP LEFT", parsed.cSignPosition);
        }

        [Fact]
        public void CaptchaIsAPngImageOfItsSizeWithItsTextDrawn()
        {
            var captcha = new ssCaptcha { nTotalWidth = 120, nTotalHeight = 40 };
            string first = captcha.GetCaptcha();
            Assert.Matches("^[A-Za-z0-9]{6}$", captcha.cCaptchaText); // the text drawn, to check the answer against
            byte[] png = Convert.FromBase64String(first);

            // These four bytes open every PNG file.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
            using (var image = new System.Drawing.Bitmap(new MemoryStream(png)))
            {
                Assert.Equal("120x40", image.Width + "x" + image.Height);
                // Pixel (1,20) lies on the left edge, where a red frame is expected.
                Assert.Equal(System.Drawing.Color.Red.ToArgb(), image.GetPixel(1, 20).ToArgb());
                int inked = 0; // the text's pixels inside the frame
                // The scan stays 3 pixels inside each edge to skip the frame and counts every
                // pixel that is not white as text.
                for (int x = 3; x < 117; x++) for (int y = 3; y < 37; y++) if (image.GetPixel(x, y).ToArgb() != System.Drawing.Color.White.ToArgb()) inked++;
                Assert.True(inked > 50, inked + " pixels of text");
            }
            // Each call draws a new random text, so two images should differ.
            Assert.NotEqual(first, captcha.GetCaptcha()); // a new text each time
            Assert.Equal(6, captcha.GenerateCaptcha(6).Length);
        }

        [Fact]
        public void CompressAndExtractFolder()
        {
            string dir = NewFolder();
            Directory.CreateDirectory(Path.Combine(dir, "in"));
            File.WriteAllText(Path.Combine(dir, "in", "a.txt"), "contract note");
            var zip = new ssCompressExtractFiles();

            // The extracted file lands directly in "out", so entries are stored relative to the
            // compressed folder, without its own name.
            Assert.True(zip.CompressAll(Path.Combine(dir, "in"), Path.Combine(dir, "a.zip")));
            Assert.True(zip.ExtractAll(Path.Combine(dir, "a.zip"), Path.Combine(dir, "out")));
            Assert.Equal("contract note", File.ReadAllText(Path.Combine(dir, "out", "a.txt")));
        }

        [Fact]
        public void HtmlIsConvertedToPdfAndSigned()
        {
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "note.html"), "<html><body><h1>Contract note</h1></body></html>");
            var converter = new ssHtmlToPdf();
            // The converter's cErrorMsg is the assertion message, so a failure shows why the
            // conversion failed.
            Assert.True(converter.ConvertHtmlToPdf(Path.Combine(dir, "note.html"), Path.Combine(dir, "note.pdf")), converter.cErrorMsg);
            Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(dir, "note.pdf")));

            string pfx = MakePfx(dir);
            // The first attempt uses a wrong certificate password; cPdfPassword is what should
            // make the output encrypted.
            var signer = new ssSignPdf { cInputPdfFile = Path.Combine(dir, "note.pdf"), cOutputPdfFile = Path.Combine(dir, "signed.pdf"), cCertificateFile = pfx, cCertificatePassword = "wrong", cPdfPassword = "ABCD1234", cSignPosition = "Botton Right", cReason = "Statement" };
            // A failed Sign returns false with its reason in cErrorMsg, and the same object is
            // reused once the password is corrected.
            Assert.False(signer.Sign());
            Assert.Contains("could not be loaded", signer.cErrorMsg);

            signer.cCertificatePassword = "pw";
            Assert.True(signer.Sign(), signer.cErrorMsg);
            string signedPdf = File.ReadAllText(Path.Combine(dir, "signed.pdf"));
            Assert.Contains("/Encrypt", signedPdf);
            // the signature (CMS in /Contents) verifies over the byte ranges it names, with the certificate's key
            byte[] file = File.ReadAllBytes(Path.Combine(dir, "signed.pdf"));
            // ByteRange [a b c d] names the signed bytes: b bytes from offset a and d bytes from
            // offset c; the gap between them holds the /Contents hex.
            var range = System.Text.RegularExpressions.Regex.Match(signedPdf, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]").Groups;
            int a = int.Parse(range[1].Value), b = int.Parse(range[2].Value), c = int.Parse(range[3].Value), d = int.Parse(range[4].Value);
            // The two ranges are joined in file order, which is the content the CMS signature
            // covers.
            byte[] signedBytes = new byte[b + d];
            Array.Copy(file, a, signedBytes, 0, b);
            Array.Copy(file, c, signedBytes, b, d);
            var cms = new Org.BouncyCastle.Cms.CmsSignedData(new Org.BouncyCastle.Cms.CmsProcessableByteArray(signedBytes),
                Org.BouncyCastle.Utilities.Encoders.Hex.Decode(System.Text.Encoding.ASCII.GetString(file, a + b + 1, c - a - b - 2))); // its hex between < and >, zero-padded
            // c.pem is the certificate that MakePfx wrote beside the pfx.
            var certificate = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(File.ReadAllBytes(Path.Combine(dir, "c.pem")));
            // At least one signer must verify against that certificate's public key.
            Assert.Contains(cms.GetSignerInfos().GetSigners().Cast<Org.BouncyCastle.Cms.SignerInformation>(), signer => signer.Verify(certificate));
        }

        /// <summary>
        /// Creates a self-signed RSA 2048 certificate valid for 2 days with an unencrypted key,
        /// then packs key and certificate into a PKCS#12 file with password "pw". PBE-SHA1-3DES and
        /// a SHA-1 MAC are given explicitly instead of openssl's defaults, and k.pem and c.pem stay
        /// in the folder.
        /// </summary>
        internal static string MakePfx(string dir)
        {
            string pfx = Path.Combine(dir, "c.pfx");
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN=test -days 2 -keyout {dir}/k.pem -out {dir}/c.pem");
            Run("openssl", $"pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -inkey {dir}/k.pem -in {dir}/c.pem -passout pass:pw -out {pfx}");
            return pfx;
        }

        internal static void Run(string file, string args)
        {
            // Only standard error is redirected, and it is read to the end before waiting, so the
            // child cannot block on a full pipe.
            using (var process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                // Any nonzero exit code from the tool fails the calling test at once.
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void OutlookRouteFailsWithItsErrorWhereOutlookIsMissing()
        {
            // Mono aborted the whole process in the COM activation of Outlook's class id
            var mail = new ssMail { nMailSendingMethod = 1, cTo = "client@example.com", cSubject = "Statement", cBodyText = "<b>Statement</b>" };

            // With mail sending method 1 and no mail client installed, SendMail must return false
            // and name the missing client in cErrorMsg instead of crashing.
            Assert.False(mail.SendMail());
            Assert.Contains("Outlook", mail.cErrorMsg);
        }
    }
}
