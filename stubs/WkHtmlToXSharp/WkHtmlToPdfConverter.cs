// Stand-in for the WkHtmlToXSharp library (WkHtmlToXSharp.WkHtmlToPdfConverter, which runs the
// native wkhtmltox in process on Windows). Only what 001 src/ssHtmlToPdf.cs calls is here: the
// parameterless constructor, byte[] Convert(string html) and Dispose(). The work is handed to the
// wkhtmltopdf command (Debian package wkhtmltopdf), which renders headless through Qt's offscreen
// platform: the HTML goes to a temporary file as UTF-8, the command writes the PDF next to it,
// and Convert returns the PDF's bytes.

using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace WkHtmlToXSharp
{
    public class WkHtmlToPdfConverter : IDisposable
    {
        private const int TimeoutMilliseconds = 5 * 60 * 1000;

        private string _workDir;
        private bool _disposed;

        public WkHtmlToPdfConverter()
        {
        }

        /// <summary>Renders the HTML text to a PDF document and returns its bytes.</summary>
        public byte[] Convert(string html)
        {
            if (_disposed) throw new ObjectDisposedException(GetType().Name);
            if (html == null) throw new ArgumentNullException("html");

            if (_workDir == null)
            {
                _workDir = Path.Combine(Path.GetTempPath(), "wkhtmltox-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_workDir);
            }

            string id = Guid.NewGuid().ToString("N");
            string htmlFile = Path.Combine(_workDir, id + ".html");
            string pdfFile = Path.Combine(_workDir, id + ".pdf");
            try
            {
                File.WriteAllText(htmlFile, html, new UTF8Encoding(false));

                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = FindExecutable();
                // The in-process library read local files referenced by the page (images, style
                // sheets), which wkhtmltopdf 0.12.6 refuses unless told otherwise.
                psi.Arguments = "--quiet --encoding utf-8 --enable-local-file-access \"" + htmlFile + "\" \"" + pdfFile + "\"";
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.WorkingDirectory = _workDir;
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                {
                    psi.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                }
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("XDG_RUNTIME_DIR")))
                {
                    psi.EnvironmentVariables["XDG_RUNTIME_DIR"] = _workDir;
                }

                StringBuilder errors = new StringBuilder();
                using (Process proc = new Process())
                {
                    proc.StartInfo = psi;
                    proc.OutputDataReceived += (s, e) => { };
                    proc.ErrorDataReceived += (s, e) =>
                    {
                        if (e.Data != null) lock (errors) errors.AppendLine(e.Data);
                    };
                    proc.Start();
                    proc.BeginOutputReadLine();
                    proc.BeginErrorReadLine();
                    if (!proc.WaitForExit(TimeoutMilliseconds))
                    {
                        try { proc.Kill(); } catch (InvalidOperationException) { }
                        throw new TimeoutException("wkhtmltopdf did not finish within " + (TimeoutMilliseconds / 1000) + " seconds.");
                    }
                    proc.WaitForExit();

                    // wkhtmltopdf exits with 1 when a linked resource failed to load but still
                    // writes the document; only a missing or empty PDF is a failure.
                    FileInfo pdf = new FileInfo(pdfFile);
                    if (!pdf.Exists || pdf.Length == 0)
                    {
                        throw new InvalidOperationException("wkhtmltopdf failed (exit code " + proc.ExitCode + "): " + errors.ToString().Trim());
                    }
                }
                return File.ReadAllBytes(pdfFile);
            }
            finally
            {
                TryDelete(htmlFile);
                TryDelete(pdfFile);
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (_workDir != null)
            {
                try { Directory.Delete(_workDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                _workDir = null;
            }
        }

        private static string FindExecutable()
        {
            string configured = Environment.GetEnvironmentVariable("WKHTMLTOPDF");
            if (!string.IsNullOrEmpty(configured)) return configured;
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            foreach (string dir in path.Split(Path.PathSeparator))
            {
                if (dir.Length == 0) continue;
                string candidate = Path.Combine(dir, "wkhtmltopdf");
                if (File.Exists(candidate)) return candidate;
            }
            foreach (string candidate in new[] { "/usr/bin/wkhtmltopdf", "/usr/local/bin/wkhtmltopdf" })
            {
                if (File.Exists(candidate)) return candidate;
            }
            return "wkhtmltopdf";
        }

        private static void TryDelete(string file)
        {
            try { if (File.Exists(file)) File.Delete(file); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
