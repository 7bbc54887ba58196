/*
 * Builds one HTTP request from settings gathered on an instance, sends it, and turns the reply
 * into a string. Callers fill the private collections through the add methods, set the public
 * properties, and then call sendRequest. sendRequest loads keys, builds the URI, may replace the
 * shared HttpClient for cookie handling, copies headers onto that client, and picks a body builder
 * by dataType. It then optionally encrypts the body, sends it and post-processes the response.
 * Static helpers cover GZip packing and unpacking, Rijndael in ECB mode, and streaming a GET
 * straight into a file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.IO;
using System.Security.Cryptography;
using System.Web.Http;
using System.Net.Http.Formatting;
using garvaNor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Compression;
using System.Threading.Tasks;

namespace Connect_DotNet
{
    public class CommonRestAPI
    {
        /// <summary>
        /// sendRequest compares these names as strings against the upper-cased method property, so
        /// any other verb ends in the MethodNotAllowed branch.
        /// </summary>
        public enum Methods
        {
            POST,
            GET,
            PUT,
            DELETE
        }
        /// <summary>
        /// sendRequest matches dataType against these names exactly and case-sensitively. The first
        /// six build a string body, while formurlencoded, formdata and binary each have their own
        /// builder. GraphQL, or a differently cased name, matches no branch, so the body stays
        /// null.
        /// </summary>
        public enum DataTypes
        {
            raw,
            json,
            text,
            javascript,
            html,
            xml,
            formdata,
            formurlencoded,
            binary,
            GraphQL
        }

        /// <summary>
        /// Read only by addCookies, and only when useCookies is true and at least one cookie was
        /// added.
        /// </summary>
        NameValueCollection cookieCollection = new NameValueCollection();
        /// <summary>
        /// A NameValueCollection joins repeated keys' values with commas when read by key, so
        /// calling addHeader twice with one name sends a single comma-joined value; the same holds
        /// for the other collections here.
        /// </summary>
        NameValueCollection headerCollection = new NameValueCollection();
        /// <summary>
        /// Entries override same-named parameters already present in endpoint's query string; see
        /// getUri.
        /// </summary>
        NameValueCollection queryStringCollection = new NameValueCollection();
        NameValueCollection formurlencodedCollection = new NameValueCollection();
        NameValueCollection formtextdataCollection = new NameValueCollection();
        /// <summary>
        /// Tuple items are parameter name, content type, file name and the data string, followed by
        /// per-file flags for gzip, base64 text and base64 file bytes; getMultipartFormDataContent
        /// ORs each flag with its class-wide counterpart.
        /// </summary>
        List<Tuple<string, string, string, string, bool, bool, bool>> formfiledatalist = new List<Tuple<string, string, string, string, bool, bool, bool>>();
        /// <summary>
        /// Request body text set by addData. sendRequest overwrites it in place with the decoded
        /// and encrypted form, and that form is also what reqData records.
        /// </summary>
        string cData = "";
        /// <summary>
        /// Shared client used by sendRequest; addCookies and getStreamContent may assign a new
        /// instance, and default headers accumulate on whichever instance is current.
        /// </summary>
        HttpClient client = new HttpClient();
        public string endpoint { get; set; }
        public string dataType { get; set; }
        public string method { get; set; }
        public string ContentType { get; set; }
        public string ContentEncoding { get; set; }
        /// <summary>
        /// When false, addCookies swaps in a client with cookie handling turned off, and
        /// cookieCollection is ignored.
        /// </summary>
        public bool useCookies { get; set; } = true;
        /// <summary>
        /// Applies to the binary body and to every form file, in addition to each file's own flag.
        /// </summary>
        public bool compressToGZip { get; set; } = false;
        /// <summary>
        /// Response-side switch that takes priority over the other result* flags; see the end of
        /// sendRequest.
        /// </summary>
        public bool decompressFromGZip { get; set; } = false;
        public bool dataAsBase64Encoded { get; set; } = false;
        public bool filesIsBase64Encoded { get; set; } = false;
        public bool resultContentAsBase64Encoded { get; set; } = false;
        /// <summary>
        /// Makes sendRequest decode the response bytes with the system default code page instead of
        /// the response's declared charset.
        /// </summary>
        public bool resultContentAsEncodingDefault { get; set; } = false;
        public bool resultContentCompressToGZip { get; set; } = false;
        public string apiGateway { get; set; } = "";
        public string aesGsmKey { get; set; } = "";
        public bool encrDecrAesGsmKey { get; set; } = false;
        public string aesCVLKRAKey { get; set; } = "";
        public bool encrDecrCVLKRA { get; set; } = false;
        public string cvlKraNewEncKey { get; set; } = "";
        public bool encDecCvlKraNew { get; set; } = false;
        public string bseUccPubCerKey { get; set; } = "";
        public bool bseUccPemToXML { get; set; } = false;
        public bool encrBseUcc { get; set; } = false;
        public bool isUAT { get; set; } = false;
        public string encrNSDLepiCo { get; set; } = "";
        public string nsdlEpiAesKey { get; set; } = "";
        /// <summary>
        /// When non-empty, sendRequest ignores method, body and cookies and streams a GET of the
        /// URI into this path.
        /// </summary>
        public string fileSaveToPath { get; set; } = string.Empty;
        public string AcceptType { get; set; } = "*/*";
        public string AcceptEncoding { get; set; } = "";
        public string Connection { get; set; } = "";
        /// <summary>
        /// Seconds; zero or negative keeps HttpClient's own default timeout.
        /// </summary>
        public int TimeOut { get; set; } = 0;
        /// <summary>
        /// Holds header values after addHeaders has transformed them (hashed, checksummed or
        /// encrypted), not the raw values the caller added.
        /// </summary>
        public Dictionary<string, string> reqHeaders { get; private set; } = new Dictionary<string, string>();
        /// <summary>
        /// JSON-like summary of the outgoing request. cData is inserted without quotes, so a JSON
        /// body appears as nested JSON and plain text appears bare.
        /// </summary>
        public string reqData { get; private set; } = "";
        /// <summary>
        /// Set to OK for file downloads, MethodNotAllowed for an unknown verb, ServiceUnavailable
        /// when sending throws, and otherwise the response's status code.
        /// </summary>
        public HttpStatusCode resultStatus { get; private set; }
        public HttpResponseMessage result { get; private set; }
        public bool sendingError { get; private set; } = false;

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0. Neither stream is rewound, flushed or
        /// closed, so the caller owns both streams and their positions.
        /// </summary>
        public static void CopyTo(Stream src, Stream dest)
        {
            byte[] bytes = new byte[4096];

            int cnt;

            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }

        /// <summary>
        /// Encodes the text as UTF-8 before compressing, so UnzipGZip(byte[]) returns the original
        /// string.
        /// </summary>
        public static byte[] ZipGZip(string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray so that its final block and
                // footer reach mso. ToArray still works on the MemoryStream after disposal closes
                // it.
                using (var gs = new GZipStream(mso, CompressionMode.Compress))
                {
                    CopyTo(msi, gs);
                }

                return mso.ToArray();
            }
        }
        /// <summary>
        /// Same as the string overload but compresses the bytes as given; sendRequest uses it to
        /// gzip the raw response bytes.
        /// </summary>
        public static byte[] ZipGZip(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(mso, CompressionMode.Compress))
                {
                    CopyTo(msi, gs);
                }

                return mso.ToArray();
            }
        }
        /// <summary>
        /// Decompresses from the stream's current position and decodes the result as UTF-8.
        /// Disposing gzip also closes source.
        /// </summary>
        public static string UnzipGZip(Stream source)
        {
            using (var gzip = new GZipStream(source, CompressionMode.Decompress))
            using (var reader = new MemoryStream())
            {
                gzip.CopyTo(reader);
                return Encoding.UTF8.GetString(reader.ToArray());
            }
        }
        /// <summary>
        /// Byte-array counterpart of the stream overload; input that is not GZip throws when read.
        /// </summary>
        public static string UnzipGZip(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    gs.CopyTo(mso);
                }

                return Encoding.UTF8.GetString(mso.ToArray());
            }
        }
        /// <summary>
        /// Returns the decompressed bytes without decoding them. sendRequest relies on this
        /// throwing for input that is not GZip so it can fall back to plain text.
        /// </summary>
        public static byte[] UnzipGZipBytes(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream())
            {
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    gs.CopyTo(mso);
                }

                return mso.ToArray();
            }
        }

        /// <summary>
        /// KeySize is set first, but assigning Key then fixes the size from the key's length: 16,
        /// 24 or 32 bytes work and any other length throws. ECB mode takes no IV, and PKCS7 always
        /// adds 1 to 16 padding bytes, so 16 input bytes produce 32 bytes of output.
        /// </summary>
        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            using (RijndaelManaged rm = new RijndaelManaged())
            {
                rm.KeySize = 256;
                rm.BlockSize = 128;
                rm.Key = key;
                rm.Padding = PaddingMode.PKCS7;
                rm.Mode = CipherMode.ECB;
                ICryptoTransform ct = rm.CreateEncryptor();
                return ct.TransformFinalBlock(data, 0, data.Length);
            }
        }
        /// <summary>
        /// Mirrors Encrypt with the same settings. Wrong key bytes or corrupted data usually fail
        /// the PKCS7 padding check and throw CryptographicException.
        /// </summary>
        static byte[] Decrypt(byte[] data, byte[] key)
        {
            using (RijndaelManaged rm = new RijndaelManaged())
            {
                rm.KeySize = 256;
                rm.BlockSize = 128;
                rm.Key = key;
                rm.Padding = PaddingMode.PKCS7;
                rm.Mode = CipherMode.ECB;
                ICryptoTransform ct = rm.CreateDecryptor();
                return ct.TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Sends a fixed JSON literal, gzip-compressed with Content-Encoding gzip, through its own
        /// client. It stores the response in result and returns the body text, which the handler
        /// has already decompressed if the server gzipped or deflated it.
        /// </summary>
        private string postAsGzip()
        {
            // Both ServicePointManager settings are process-wide and affect every later
            // connection, not just this request.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            string responseResult = "";

            using (var httpClientHandler = new HttpClientHandler())
            {
                httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                // disposeHandler is false, so the outer using block is what disposes the handler.
                using (HttpClient gzipClient = new HttpClient(httpClientHandler, false))
                {
                    string json = "{ \"memberCode\": \"<MEMBER_CODE>\", \"loginId\": \"<LOGIN_ID>\", \"Password\": \"<PASSWORD>\"}";
                    byte[] postdata = Encoding.UTF8.GetBytes(json);

                    var compressedStream = new MemoryStream();
                    // leaveOpen true keeps compressedStream usable after disposal writes the gzip
                    // footer. Position is then reset so StreamContent reads from the first byte.
                    using (var gzipStream = new GZipStream(compressedStream, CompressionMode.Compress, true))
                    {
                        gzipStream.Write(postdata, 0, postdata.Length);
                    }
                    compressedStream.Position = 0;
                    var streamContent = new StreamContent(compressedStream);
                    streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    streamContent.Headers.ContentEncoding.Add("gzip");

                    // .Result blocks the calling thread until the response arrives.
                    result = gzipClient.PostAsync(endpoint, streamContent).Result;

                    responseResult = result.Content.ReadAsStringAsync().Result;
                }
            }
            return responseResult;
        }

        /// <summary>
        /// Uses its own HttpClient. ResponseHeadersRead makes GetAsync return once the headers
        /// arrive, so the body is streamed to disk rather than buffered in memory. FileMode.Create
        /// truncates any existing file at the path.
        /// </summary>
        public static async Task httpGetForLargeFile(string url, NameValueCollection headers, string fileToWriteTo)
        {
            using (HttpClient client = new HttpClient())
            {
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        // Enumerating a NameValueCollection yields its keys. Add validates each
                        // header and throws for names that belong on content, such as
                        // Content-Type.
                        client.DefaultRequestHeaders.Add(header as string, headers[header as string]);
                    }
                }

                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                {
                    using (Stream streamToReadFrom = await response.Content.ReadAsStreamAsync())
                    {
                        using (Stream streamToWriteTo = File.Open(fileToWriteTo, FileMode.Create))
                        {
                            await streamToReadFrom.CopyToAsync(streamToWriteTo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps dataType to a MIME type. For example, "text" gives "text/plain", "xml" gives
        /// "text/xml", and "json" gives "application/json". "raw" would give "application/raw", but
        /// sendRequest sets ContentType for raw before this method is reached.
        /// </summary>
        string getMediaType()
        {
            string[] dataTypesJson = { "json", "javascript" };
            string[] dataTypesText = { "text", "html", "xml" };
            // The default is overwritten by one of the two branches below in every case.
            string mediaType = "application/json";
            if (dataTypesText.Contains(dataType))
            {
                if (dataType == "text") mediaType = "text/plain";
                else mediaType = "text/" + dataType;
            }
            else
            {
                mediaType = "application/" + dataType;
            }
            return mediaType;
        }
        Uri getUri()
        {
            Uri myUri = new Uri(endpoint);
            NameValueCollection baseQueryString = HttpUtility.ParseQueryString(myUri.Query);
            if (queryStringCollection != null)
            {
                foreach (var k in queryStringCollection.Keys)
                {
                    // Removing the key first makes the added value replace the endpoint's value
                    // instead of joining it with a comma.
                    baseQueryString.Remove(k as string);
                    baseQueryString.Add(k as string, queryStringCollection[k as string] as string);
                }
            }
            // UriBuilder keeps the scheme, host, port and path and swaps in only the rebuilt
            // query.
            var uriBuilder = new UriBuilder(myUri);
            string newQueryString = baseQueryString.ToString();
            uriBuilder.Query = newQueryString;
            return uriBuilder.Uri;
        }
        /// <summary>
        /// Each path that creates a new HttpClient drops any default headers set on the previous
        /// instance, so sendRequest must call this before addHeaders. Cookies are bound to the
        /// request URI's domain and path. With no cookies and useCookies true, the existing client
        /// is kept.
        /// </summary>
        void addCookies(Uri uri)
        {
            if ((!useCookies))
            {
                var handler = new HttpClientHandler { UseCookies = false };
                client = new HttpClient(handler);
            }
            else if (cookieCollection != null)
            {
                if (cookieCollection.Count > 0)
                {
                    var handler = new HttpClientHandler();
                    handler.CookieContainer = new CookieContainer();
                    foreach (var kc in cookieCollection.Keys)
                    {
                        handler.CookieContainer.Add(uri, new Cookie(kc as string, cookieCollection[kc as string] as string));
                    }
                    client = new HttpClient(handler);
                }
            }
        }
        /// <summary>
        /// Copies headerCollection onto the client's default headers, rewriting three values when
        /// their keys are set. Password is MD5-encoded and Checksum is computed, both only when
        /// bseUccPubCerKey is non-empty, and api_key is encrypted when cvlKraNewEncKey is
        /// non-empty. Key names are compared after trimming. Because sendRequest calls this before
        /// the body is encrypted, the checksum covers the plain body.
        /// </summary>
        void addHeaders()
        {
            if (headerCollection != null)
            {
                foreach (var k in headerCollection.Keys)
                {
                    string v = headerCollection[k as string] as string;
                    if (!string.IsNullOrEmpty(bseUccPubCerKey) && (k as string).Trim() == "Password")
                    {
                        v = BSEUCCService.MD5Encode(v);
                    }
                    if (!string.IsNullOrEmpty(bseUccPubCerKey) && (k as string).Trim() == "Checksum")
                    {
                        // The value "data" means the checksum input is the base64 of the minified
                        // cData. For example, a body of { "a" : 1 } becomes {"a":1} before
                        // encoding. JToken.Parse throws when cData is not JSON.
                        string checkString = v == "data" ? Convert.ToBase64String(Encoding.UTF8.GetBytes(JToken.Parse(cData).ToString(Formatting.None))) : v;
                        // When encrBseUcc is set, the key is passed as base64 of its UTF-8 text
                        // instead of the raw string.
                        v = BSEUCCService.GenerateChecksum(checkString, encrBseUcc ? Convert.ToBase64String(Encoding.UTF8.GetBytes(bseUccPubCerKey)) : bseUccPubCerKey, true, bseUccPemToXML);
                    }
                    if (!string.IsNullOrEmpty(cvlKraNewEncKey) && (k as string).Trim() == "api_key")
                    {
                        v = CVLKRACrypto.getEncryptDecryptString(cvlKraNewEncKey, v, true);
                    }
                    // The transformed value is recorded here so that reqData shows what was
                    // actually sent.
                    reqHeaders[k as string] = v;
                    try
                    {
                        // Add validates the header format. Headers it refuses are retried with
                        // TryAddWithoutValidation, which returns false without throwing for
                        // headers that belong on content.
                        client.DefaultRequestHeaders.Add(k as string, v);
                    }
                    catch (Exception ex)
                    {
                        client.DefaultRequestHeaders.TryAddWithoutValidation(k as string, v);
                    }
                }
            }
        }
        public void addCookie(string cookieName, string Value)
        {
            cookieCollection.Add(cookieName, Value);
        }
        public void addHeader(string HeaderName, string Value)
        {
            headerCollection.Add(HeaderName, Value);
        }
        /// <summary>
        /// Encoding happens at storage time, before getUri merges the value into the URI.
        /// </summary>
        public void addQueryString(string ParameterName, string Value, bool bUrlEncode = false)
        {
            if (bUrlEncode) Value = System.Web.HttpUtility.UrlEncode(Value);
            queryStringCollection.Add(ParameterName, Value);
        }
        public void addFormUrlencoded(string ParameterName, string Value)
        {
            formurlencodedCollection.Add(ParameterName, Value);
        }
        /// <summary>
        /// Builds an application/x-www-form-urlencoded body. When dataAsBase64Encoded is set, every
        /// value must be base64 of UTF-8 text, or FromBase64String throws. The Dictionary cannot
        /// receive duplicate keys because the collection's keys are already distinct.
        /// </summary>
        FormUrlEncodedContent getFormUrlEncodedContent()
        {
            var values = new Dictionary<string, string>();
            if (formurlencodedCollection != null)
            {
                foreach (var k in formurlencodedCollection.Keys)
                {
                    var v = formurlencodedCollection[k as string];
                    if (dataAsBase64Encoded)
                    {
                        byte[] data = System.Convert.FromBase64String(v as string);
                        v = System.Text.UTF8Encoding.UTF8.GetString(data);
                    }

                    values.Add(k as string, v as string);
                }
            }
            return new FormUrlEncodedContent(values);
        }
        public void addFormDataText(string ParameterName, string Value)
        {
            formtextdataCollection.Add(ParameterName, Value);
        }

        /// <summary>
        /// FileData is always a string. Unless gzip is chosen for the file, it must be base64 of
        /// the file bytes, because the non-gzip path in getMultipartFormDataContent decodes it that
        /// way.
        /// </summary>
        public void addFormDataFile(string ParameterName, string fileContentType, string FileName, string FileData, bool fileCompressToGZip = false, bool fileDataAsBase64Encoded = false, bool fileIsBase64Encoded = false)
        {
            formfiledatalist.Add(new Tuple<string, string, string, string, bool, bool, bool>(ParameterName, fileContentType, FileName, FileData, fileCompressToGZip, fileDataAsBase64Encoded, fileIsBase64Encoded));
        }
        /// <summary>
        /// Null or empty input is ignored, so the previously set body is kept.
        /// </summary>
        public void addData(string data)
        {
            if (!string.IsNullOrEmpty(data)) cData = data;
        }
        /// <summary>
        /// Builds a multipart body with the text fields first, then one part per queued file in the
        /// order they were added.
        /// </summary>
        MultipartFormDataContent getMultipartFormDataContent()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();

            if (formtextdataCollection != null)
            {
                foreach (var k in formtextdataCollection.Keys)
                {
                    var f = k as string;
                    var v = formtextdataCollection[f];
                    if (dataAsBase64Encoded)
                    {
                        byte[] data = System.Convert.FromBase64String(v);
                        v = System.Text.UTF8Encoding.UTF8.GetString(data);
                    }
                    form.Add(new StringContent(v), f);
                }
            }
            if (formfiledatalist != null)
            {
                foreach (var file in formfiledatalist)
                {
                    var ParameterName = file.Item1;
                    var fileContentType = file.Item2;
                    var FileName = file.Item3;
                    var FileData = file.Item4;
                    // Each effective flag is true if either the file's own flag or the class-wide
                    // property is set.
                    var fileCompressToGZip = file.Item5 || compressToGZip;
                    var fileDataAsBase64Encoded = file.Item6 || dataAsBase64Encoded;
                    var fileIsBase64Encoded = file.Item7 || filesIsBase64Encoded;

                    byte[] postdata;
                    // Gzip path example: FileData "aGVsbG8=" with fileIsBase64Encoded compresses
                    // the five bytes "hello". With neither base64 flag, the string's UTF-8 bytes
                    // are compressed. The non-gzip path always base64-decodes FileData, whatever
                    // fileIsBase64Encoded says.
                    if (fileCompressToGZip)
                    {
                        // When both base64 flags are set, the data is decoded twice: first to
                        // text, then that text to bytes.
                        if (fileDataAsBase64Encoded) FileData = System.Text.UTF8Encoding.UTF8.GetString(Convert.FromBase64String(FileData));
                        if (fileIsBase64Encoded) postdata = ZipGZip(Convert.FromBase64String(FileData));
                        else postdata = ZipGZip(FileData);
                        // The application/gzip default applies only on the compressed path;
                        // uncompressed files with no content type get no Content-Type on their
                        // part.
                        if (string.IsNullOrEmpty(fileContentType)) fileContentType = "application/gzip";
                    }
                    else
                    {
                        postdata = System.Convert.FromBase64String(FileData);
                    }
                    var streamContent = new ByteArrayContent(postdata);
                    if (!string.IsNullOrEmpty(fileContentType)) streamContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(fileContentType);
                    form.Add(streamContent, ParameterName, FileName);
                }
                // ContentEncoding is comma-split and applied to the whole form's headers, not to
                // individual parts.
                if (!string.IsNullOrEmpty(ContentEncoding))
                {
                    foreach (string sce in ContentEncoding.Split(','))
                    {
                        form.Headers.ContentEncoding.Add(sce);
                    }
                }
            }
            if (!string.IsNullOrEmpty(ContentType))
            {
                // A ContentType containing "multipart/form-data" is skipped so the generated
                // boundary parameter survives. Any other value replaces the header, and the
                // boundary goes with it.
                if (!ContentType.Contains("multipart/form-data")) form.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(ContentType);
            }
            return form;
        }
        /// <summary>
        /// Also writes defaults back into the AcceptType and ContentType properties when they are
        /// empty, so the changed values stay on the instance and appear in reqData.
        /// </summary>
        ByteArrayContent getByteArrayContent()
        {
            string data = cData;
            if (string.IsNullOrEmpty(AcceptType)) AcceptType = "application/bson";
            if (string.IsNullOrEmpty(ContentType)) ContentType = "application/bson";
            byte[] postdata;
            if (compressToGZip)
            {
                // Same decode-then-compress rules as form files, but driven only by the class-wide
                // flags compressToGZip, dataAsBase64Encoded and filesIsBase64Encoded.
                if (dataAsBase64Encoded) data = System.Text.UTF8Encoding.UTF8.GetString(Convert.FromBase64String(data));
                if (filesIsBase64Encoded) postdata = ZipGZip(Convert.FromBase64String(data));
                else postdata = ZipGZip(data);
            }
            else
            {
                // Without compression, cData must be base64 of the binary payload, or
                // FromBase64String throws.
                postdata = System.Convert.FromBase64String(data);
            }
            var streamContent = new ByteArrayContent(postdata);
            // This constructor accepts only a bare media type; a ContentType carrying parameters
            // such as "; charset=utf-8" throws FormatException here.
            streamContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(ContentType);
            if (!string.IsNullOrEmpty(ContentEncoding))
            {
                foreach (string sce in ContentEncoding.Split(','))
                {
                    streamContent.Headers.ContentEncoding.Add(sce);
                }
            }
            return streamContent;
        }
        /// <summary>
        /// Gzip-compresses cData as UTF-8 and returns it labelled application/json with
        /// Content-Encoding gzip. It also assigns a new decompressing HttpClient to the client
        /// field inside the using block.
        /// </summary>
        StreamContent getStreamContent()
        {
            string data = cData;

            using (var httpClientHandler = new HttpClientHandler())
            {
                httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                using (client = new HttpClient(httpClientHandler, false))
                {
                    string json = data;
                    byte[] postdata = Encoding.UTF8.GetBytes(json);

                    var compressedStream = new MemoryStream();
                    using (var gzipStream = new GZipStream(compressedStream, CompressionMode.Compress, true))
                    {
                        gzipStream.Write(postdata, 0, postdata.Length);
                    }
                    compressedStream.Position = 0;
                    var streamContent = new StreamContent(compressedStream);
                    streamContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                    streamContent.Headers.ContentEncoding.Add("gzip");

                    return streamContent;
                }
            }
        }

        /// <summary>
        /// Runs the whole request in order: key preparation, the URI, cookies (which may replace
        /// client), headers, the body by dataType, optional encryption, Accept and Connection
        /// headers, then the send. Any exception while sending is returned as a message string with
        /// sendingError set, while failures before the send propagate to the caller.
        /// </summary>
        public string sendRequest()
        {
            //--<<prepare keys>>------>>>>>>>
            string basePath = HostingEnvironment.MapPath("~");
            // Two directory levels above the application root; the certificate file for the
            // nsdlEpiAesKey signing step is kept there.
            string parentpath = System.IO.Directory.GetParent(System.IO.Directory.GetParent(basePath).ToString()).ToString();
            // MCX
            aesGsmKey = (string.IsNullOrWhiteSpace(aesGsmKey) && (encrDecrAesGsmKey || apiGateway == "MCXUCC")) ? (isUAT ? garvaNor.ssFunctions.GetKeyData("MCX_UCI_CLIENTUPLOAD_AESGSM_UAT") : garvaNor.ssFunctions.GetKeyData("MCX_UCI_CLIENTUPLOAD_AESGSM")) : aesGsmKey;
            // CvlKRA
            aesCVLKRAKey = encrDecrCVLKRA ? garvaNor.ssFunctions.GetKeyData("CVL_KRA_AESKEY") : aesCVLKRAKey;
            // A key property is refilled from GetKeyData only when its flag is set; otherwise the
            // caller's value stays. aesGsmKey is fetched only while it is still empty, and isUAT
            // picks the alternate key names.
            cvlKraNewEncKey = encDecCvlKraNew ? garvaNor.ssFunctions.GetKeyData("CVL_KRA_NEW_AESKEY") : cvlKraNewEncKey;
            // BSEUCC
            string bseKeyName = isUAT ? "BSE_UCI_CLIENTUPLOAD_PUBLICKEY_UAT" : "BSE_UCI_CLIENTUPLOAD_PUBLICKEY";
            bseUccPubCerKey = encrBseUcc ? garvaNor.ssFunctions.GetKeyData(bseKeyName) : bseUccPubCerKey;
            // A PEM-looking key is converted and stored back through SetKeyData under the same
            // name, so later calls read the converted form and skip this branch.
            if (encrBseUcc && bseUccPubCerKey.Contains("-----BEGIN PUBLIC KEY-----") && !bseUccPemToXML)
            {
                bseUccPubCerKey = BSEUCCService.ConvertPem2XML(Convert.ToBase64String(Encoding.UTF8.GetBytes(bseUccPubCerKey)), true);
                if (!string.IsNullOrEmpty(bseUccPubCerKey)) garvaNor.ssFunctions.SetKeyData(bseKeyName, bseUccPubCerKey);
            }
            //<<prepare keys>>------<<<<<<

            ServicePointManager.Expect100Continue = true;
            // Process-wide settings, applied again before every send.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;

            // The data types whose body is built from cData as a string.
            string[] dataTypes = { CommonRestAPI.DataTypes.raw.ToString(), CommonRestAPI.DataTypes.json.ToString(), CommonRestAPI.DataTypes.text.ToString(), CommonRestAPI.DataTypes.javascript.ToString(), CommonRestAPI.DataTypes.html.ToString(), CommonRestAPI.DataTypes.xml.ToString() };

            // addCookies may replace client, so it has to run before addHeaders puts default
            // headers on it.
            Uri uri = getUri();
            addCookies(uri);
            addHeaders();

            HttpContent content = null;
            // If dataType matches none of the branches below, content stays null. POST and PUT
            // then go out with no body.
            if (dataTypes.Contains(this.dataType))
            {
                if (dataType == CommonRestAPI.DataTypes.raw.ToString())
                {
                    // raw defaults to application/json; the other string types fall through to
                    // getMediaType.
                    if (string.IsNullOrEmpty(ContentType)) ContentType = "application/json";
                }
                if (string.IsNullOrEmpty(ContentType))
                {
                    ContentType = getMediaType();
                }
                // Decoding happens before encryption, so the encrypters below see the plain text.
                if (dataAsBase64Encoded)
                {
                    byte[] data = System.Convert.FromBase64String(cData);
                    cData = System.Text.UTF8Encoding.UTF8.GetString(data);
                }
                //>>>>Encrypt & Decrypt Ways>>>>>>>>>>

                // MCX
                if (!string.IsNullOrEmpty(aesGsmKey) && !string.IsNullOrEmpty(cData)) cData = AesGcmBC.Encrypt(cData, aesGsmKey);
                // CvlKRA
                if (!string.IsNullOrEmpty(aesCVLKRAKey) && !string.IsNullOrEmpty(cData)) cData = "\"" + CommonFunctions.aesEncryptCVLKRA(cData, aesCVLKRAKey) + "\"";
                // These steps rewrite cData one after another, so more than one active key chains
                // the encryptions. Endpoints containing "/getToken" skip the cvlKraNewEncKey step,
                // whose output is wrapped as {"PAYLOAD":"<cipher text>"}.
                if (!string.IsNullOrEmpty(cvlKraNewEncKey) && !string.IsNullOrEmpty(cData) && !endpoint.Contains("/getToken"))
                {
                    cData = CVLKRACrypto.getEncryptDecryptString(cvlKraNewEncKey, cData, true);
                    cData = "{\"PAYLOAD\":\"" + cData + "\"}";
                }
                // NSDL-EPI-DP
                if (!string.IsNullOrEmpty(encrNSDLepiCo) && string.IsNullOrEmpty(nsdlEpiAesKey)) nsdlEpiAesKey = garvaNor.ssFunctions.GetKeyData("NSDL_EP_API_ASEKEY_" + encrNSDLepiCo);
                // nsdlEpiAesKey is looked up only when encrNSDLepiCo is set and no key was
                // supplied; the lookup name ends with that value.
                if (!string.IsNullOrEmpty(nsdlEpiAesKey))
                {
                    // Round-tripping through Json.NET minifies the body, and it throws if cData is
                    // not JSON. The signature below covers this plain minified text, not the
                    // encrypted form.
                    var data = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(cData), Formatting.None);
                    var encryptEpiDataString = NsdlEpiCrypto.Encrypt(data, nsdlEpiAesKey);
                    // The signed text includes three header values read straight from
                    // headerCollection; a header that was never added contributes an empty string.
                    var signData = "{\"cm_bp_id\":\"" + headerCollection["cm_bp_id"] + "\",\"req_ref_num\":\"" + headerCollection["req_ref_num"] + "\",\"req_time\":\"" + headerCollection["req_time"] + "\",\"epidata\":" + data + "}";
                    string pFxFilePath = parentpath + "\\nsdlEpiAPI.pfx";
                    byte[] databytes = System.Text.UTF8Encoding.Default.GetBytes(ssConnApp.oApp.oDbEngine.GetSingleField(garvaNor.ssFunctions.GetDbTableName("sysdata"), "CDATA", "cdataid='NSDL_EP_API_PFX_FILE_" + encrNSDLepiCo + "'"));
                    // The certificate file is rewritten only when it is missing or its length
                    // differs from the stored bytes.
                    if (!File.Exists(pFxFilePath) || databytes.Length != File.ReadAllBytes(pFxFilePath).Length) File.WriteAllBytes(pFxFilePath, databytes);
                    string pFxPwd = garvaNor.ssFunctions.GetKeyData("NSDL_EP_API_PFXPWD_" + encrNSDLepiCo);
                    string signature = NsdlEpiCrypto.CreateSignature(signData, pFxFilePath, pFxPwd);
                    var myEPIData = new { epidata = encryptEpiDataString, req_sig = signature };
                    // The final body is {"epidata":"<encrypted>","req_sig":"<signature>"}.
                    cData = JsonConvert.SerializeObject(myEPIData);
                }
                //<<<<Encrypt & Decrypt Ways<<<<<<<<<<

                content = new StringContent(cData, Encoding.UTF8);
                // StringContent sets its own text/plain header with a charset, so it is removed
                // first and ContentType is then applied exactly as given.
                content.Headers.Remove("Content-Type");
                content.Headers.Add("Content-Type", ContentType);
            }
            else if (this.dataType == CommonRestAPI.DataTypes.formurlencoded.ToString())
            {
                content = getFormUrlEncodedContent();
            }
            else if (this.dataType == CommonRestAPI.DataTypes.formdata.ToString())
            {
                content = getMultipartFormDataContent();
            }
            else if (this.dataType == CommonRestAPI.DataTypes.binary.ToString())
            {
                content = getByteArrayContent();
            }


            // Accept is cleared first, so only the comma-split AcceptType values remain on the
            // client.
            if (!string.IsNullOrEmpty(AcceptType))
            {
                client.DefaultRequestHeaders.Accept.Clear();
                foreach (string ssa in AcceptType.Split(','))
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(ssa));
            }
            // AcceptEncoding is not cleared first, so values add up on a client that is reused
            // across calls.
            if (!string.IsNullOrEmpty(AcceptEncoding))
            {
                foreach (string ssa in AcceptEncoding.Split(','))
                    client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue(ssa));
            }
            if (!string.IsNullOrEmpty(Connection))
            {
                // Only the exact string "Close" sets ConnectionClose; any other value is split on
                // commas into Connection tokens.
                if (Connection == "Close")
                    client.DefaultRequestHeaders.ConnectionClose = true;
                else
                {
                    foreach (string ssa in Connection.Split(','))
                        client.DefaultRequestHeaders.Connection.Add(ssa);
                }
            }

            // A null method throws NullReferenceException here, before the try block.
            method = method.ToUpper();
            string reqHeadersStr = Newtonsoft.Json.JsonConvert.SerializeObject(reqHeaders);
            // Built before sending, so reqData is filled even when the send fails.
            reqData = "{\"endpoint\": \"" + uri.AbsoluteUri + "\",\r\n                            \"method\": \"" + method + "\",\r\n                            \"ContentType\": \"" + ContentType + "\", \r\n                            \"ContentEncoding\": \"" + ContentEncoding + "\", \r\n                            \"AcceptType\": \"" + AcceptType + "\", \r\n                            \"AcceptEncoding\": \"" + AcceptEncoding + "\", \r\n                            \"Connection\": \"" + Connection + "\",\r\n                            \"header\": " + reqHeadersStr + ", \r\n                            \"data\": " + cData + "}";
            try
            {
                // HttpClient rejects a Timeout change once it has sent a request, so this
                // assignment has to come before the send.
                if (TimeOut > 0) client.Timeout = System.TimeSpan.FromSeconds(TimeOut);
                if (!string.IsNullOrEmpty(fileSaveToPath))
                {
                    // The download uses its own client with headerCollection's raw values, so
                    // cookies, transformed headers and Timeout do not apply. Task.Run moves the
                    // awaits off the caller's context before Wait blocks, and the message is
                    // returned only after the file is written.
                    Task.Run(() => httpGetForLargeFile(uri.AbsoluteUri, headerCollection, fileSaveToPath)).Wait();
                    resultStatus = HttpStatusCode.OK;
                    return "File will be download and save in " + fileSaveToPath;
                }
                else if (this.method == CommonRestAPI.Methods.GET.ToString())
                    result = client.GetAsync(uri).Result;
                else if (this.method == CommonRestAPI.Methods.POST.ToString())
                    result = client.PostAsync(uri, content).Result;
                else if (this.method == CommonRestAPI.Methods.PUT.ToString())
                    result = client.PutAsync(uri, content).Result;
                else if (this.method == CommonRestAPI.Methods.DELETE.ToString())
                    result = client.DeleteAsync(uri).Result;
                else
                {
                    // The check runs only after method was upper-cased, so it catches verbs
                    // outside Methods, such as PATCH.
                    sendingError = true;
                    resultStatus = HttpStatusCode.MethodNotAllowed;
                    return "(" + method + ") method not available in GenericRestAPI services";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a timeout or a download error that Wait wraps in
                // AggregateException, is reported as ServiceUnavailable and its message text is
                // returned.
                sendingError = true;
                string strError = CommonFunctions.getErrorWithInnerException(ex);
                resultStatus = HttpStatusCode.ServiceUnavailable;
                return strError;
            }
            // Reached only when one of the four verbs produced a response; non-success status
            // codes still flow into the processing below.
            resultStatus = this.result.StatusCode;
            string responseResult = string.Empty;


            // Tries to gunzip twice to handle a body that was compressed twice. For example, a
            // body gzipped once makes the second attempt throw, so the first result is used. A
            // body that is not gzipped makes the first attempt throw, so it is read as plain text.
            if (decompressFromGZip)
            {
                try
                {
                    var responsebytes = result.Content.ReadAsByteArrayAsync().Result;
                    var decompressResult = UnzipGZipBytes(responsebytes);
                    try
                    {
                        var ddResult = UnzipGZipBytes(decompressResult);
                        responseResult = Encoding.UTF8.GetString(ddResult);
                    }
                    catch (Exception ex)
                    {
                        responseResult = Encoding.UTF8.GetString(decompressResult);
                    }
                }
                catch (Exception ex)
                {
                    responseResult = result.Content.ReadAsStringAsync().Result;
                }

                // Converts to base64 of the UTF-8 text of the decompressed result.
                if (resultContentAsBase64Encoded)
                {
                    var TextByte = Encoding.UTF8.GetBytes(responseResult);
                    responseResult = Convert.ToBase64String(TextByte);
                }
                else if (resultContentAsEncodingDefault)
                {
                    var TextByte = Encoding.UTF8.GetBytes(responseResult);
                    // Re-decodes the UTF-8 bytes with the system default code page, which changes
                    // any non-ASCII characters when that code page is not UTF-8.
                    responseResult = Encoding.Default.GetString(TextByte);
                }
            }
            else if (resultContentCompressToGZip)
            {
                // The raw response bytes are gzipped and returned as base64.
                var TextByte = result.Content.ReadAsByteArrayAsync().Result;
                var GzipByte = ZipGZip(TextByte);
                responseResult = Convert.ToBase64String(GzipByte);
            }
            else if (resultContentAsBase64Encoded)
            {

                var r = result.Content.ReadAsByteArrayAsync().Result;
                responseResult = Convert.ToBase64String(r);
            }
            else if (resultContentAsEncodingDefault)
            {

                var r = result.Content.ReadAsByteArrayAsync().Result;
                responseResult = Encoding.Default.GetString(r);
            }
            else
            {
                // Only this plain-text path decrypts. The aesGsmKey step runs when the text is
                // valid base64. The aesCVLKRAKey step runs when the text splits into exactly two
                // parts on ':', and quotes are stripped first.
                responseResult = result.Content.ReadAsStringAsync().Result;
                // MCX
                if (!string.IsNullOrEmpty(aesGsmKey) && CommonFunctions.IsBase64String(responseResult)) responseResult = AesGcmBC.Decrypt(responseResult, aesGsmKey);
                // CvlKRA
                if (!string.IsNullOrEmpty(aesCVLKRAKey) && responseResult.Split(':').Length == 2) responseResult = CommonFunctions.aesDecryptCVLKRA(responseResult.Replace("\"", ""), aesCVLKRAKey);
                // NSDL-EPI-DP
                if (!string.IsNullOrEmpty(nsdlEpiAesKey))
                {
                    // The response must be a JSON object. Missing data or signature members read
                    // as null, and the response is then returned unchanged.
                    dynamic postResData = JsonConvert.DeserializeObject<object>(responseResult);
                    string encryptEpiDataString = postResData.data;
                    string signature = postResData.signature;
                    if (!string.IsNullOrEmpty(encryptEpiDataString) && !string.IsNullOrEmpty(signature)) responseResult = NsdlEpiCrypto.Decrypt(encryptEpiDataString, nsdlEpiAesKey);
                }
            }
            // On every path that reaches here, result holds the full response for callers that
            // need headers or the status code.
            return responseResult;
        }

    }
}
