/*
 * Static helpers that gzip-compress or decompress one stream into another, both copying through
 * Pump, plus a generator of a random 16-byte value returned as Base64 text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Connect_DotNet.testing
{
    public partial class testing : System.Web.UI.Page
    {
        static void Compress(Stream source, Stream destination)
        {
            // Disposing the GZipStream writes the final gzip data and, with this constructor, also
            // closes destination.
            using (GZipStream zipStream = new GZipStream(destination, CompressionMode.Compress))
            {
                Pump(source, zipStream);
            }
        }

        static void Decompress(Stream source, Stream destination)
        {
            using (GZipStream zipStream = new GZipStream(source, CompressionMode.Decompress))
            {
                Pump(zipStream, destination);
            }
        }

        static void Pump(Stream input, Stream output)
        {
            byte[] bytes = new byte[4096];
            int n;
            // Read returns 0 only at end of stream, so this copies all of input in chunks of at
            // most 4096 bytes.
            while ((n = input.Read(bytes, 0, bytes.Length)) != 0)
            {
                output.Write(bytes, 0, n);
            }
        }

        /// <summary>
        /// Bytes come from a cryptographic random generator; 16 bytes always encode to 24 Base64
        /// characters, the last two being "=" padding.
        /// </summary>
        string GenerateRandom16Bytes()
        {
            // Create a byte array to hold the random bytes
            byte[] randomBytes = new byte[16];

            // Use a RandomNumberGenerator to generate the bytes
            using (RandomNumberGenerator rng = RNGCryptoServiceProvider.Create())
            {
                rng.GetBytes(randomBytes);
            }

            // Convert the byte array to a string
            return Convert.ToBase64String(randomBytes);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
