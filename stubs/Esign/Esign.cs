/*
 * Stand-in for the vendor eSign assemblies (PKCS7PDF_Signature.dll, MultiEsignDLL.dll): only the
 * members that the callers use. CreateRequestXml writes "<pdf name>_eSignRequestXml.txt" beside the
 * PDF (an unsigned request naming the document, ASP id, response URL and the document's SHA-256)
 * and returns its path; stampSignOnDocument writes "<pdf name>_signedFinal.pdf" (a copy of the PDF,
 * no signature) into the destination folder (or beside the PDF) and returns its path; the log
 * methods append to "<dir>\<name>.txt".
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace EsignStandIn
{
    /// <summary>
    /// Both vendor classes pass their calls to these shared helpers, which use only the PDF path,
    /// the destination folder, the log arguments and a few request fields (the ASP id, the response
    /// URL, the eKYC id and the auth mode), so the two classes name their output files the same
    /// way. The signed copy overwrites any earlier file of that name, and MultiEsignDLL's WriteLog
    /// ignores its level and always appends to log.txt.
    /// </summary>
    internal static class Files
    {
        internal static string RequestXml(string pdf, string aspId, string respUrl, string ekycId, string authMode)
        {
            string hash;
            using (SHA256 sha = SHA256.Create()) hash = BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(pdf))).Replace("-", "");
            string path = Path.Combine(Path.GetDirectoryName(pdf), Path.GetFileNameWithoutExtension(pdf) + "_eSignRequestXml.txt");
            File.WriteAllText(path, "<Esign ver=\"2.1\" ts=\"" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\" txn=\"" + ekycId + "\" aspId=\"" + aspId
                + "\" AuthMode=\"" + authMode + "\" responseUrl=\"" + respUrl + "\"><Docs><InputHash id=\"1\" hashAlgorithm=\"SHA256\">" + hash + "</InputHash></Docs></Esign>");
            return path;
        }

        internal static string SignedCopy(string pdf, string destDir)
        {
            string dir = string.IsNullOrEmpty(destDir) ? Path.GetDirectoryName(pdf) : destDir;
            string path = Path.Combine(dir, Path.GetFileNameWithoutExtension(pdf) + "_signedFinal.pdf");
            File.Copy(pdf, path, true);
            return path;
        }

        internal static void Log(string msg, string name, string dir)
        {
            File.AppendAllText(Path.Combine(dir, name + ".txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine);
        }
    }
}

namespace PKCS7PDF_Signature
{
    public class Pkcs7pdfEsign
    {
        public string CreateRequestXml(string pdf, string jar, string ekycId, string aspId, string authMode, string respUrl, string certPath, string certPwd,
            string tick, string x, string y, int serverTime, string alias, int pageNo, string name, string location, string reason, int w, int h,
            string pdfPwd, string locCoords, string funcCall, string jreBin, int isTest)
        {
            return EsignStandIn.Files.RequestXml(pdf, aspId, respUrl, ekycId, authMode);
        }

        public string stampSignOnDocument(string pdf, string jar, string tick, string x, string y, string respXmlPath, int serverTime, int pageNo,
            string name, string location, string reason, int w, int h, string pdfPwd, string destDir, string jreBin, int logFlag)
        {
            return EsignStandIn.Files.SignedCopy(pdf, destDir);
        }

        public void WriteTextFileLog(string msg, string name, string dir)
        {
            EsignStandIn.Files.Log(msg, name, dir);
        }
    }
}

namespace MultiEsignDLL
{
    public class Esign
    {
        public string CreateRequestXml(string jar, string ekycId, string pdf, string aspId, string authMode, string respUrl, string certPath, string certPwd,
            string tick, int serverTime, string alias, string name, string location, string reason, string pdfPwd, string locCoords, string coordinatesPath, int isTest)
        {
            return EsignStandIn.Files.RequestXml(pdf, aspId, respUrl, ekycId, authMode);
        }

        public string stampSignOnDocument(string pdf, string jar, string tick, string respXmlPath, int serverTime, string name, string location, string reason,
            string pdfPwd, string destDir, string coordinatesPath, int logFlag)
        {
            return EsignStandIn.Files.SignedCopy(pdf, destDir);
        }

        public void WriteLog(string msg, int level, string dir)
        {
            EsignStandIn.Files.Log(msg, "log", dir);
        }
    }
}
