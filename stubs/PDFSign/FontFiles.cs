// Part of the stand-ins: the fonts that PDFsharp finds by itself on Windows. FontFiles gives it the
// TrueType files of the machine (Debian: fonts-dejavu-core) in place of the Windows families the code
// names (Verdana, Times New Roman ...). Built into the PDFSign stand-in and, linked, into
// Connect_DotNet (pdfModification registers it as PDFsharp's fallback).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

/// <summary>Resolves every family to a TrueType font file installed on the machine.</summary>
internal sealed class FontFiles : IFontResolver
{
    public const string Family = "DejaVu Sans";

    private static readonly string[] Folders = { "/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };
    private static readonly string[] Regular = { "DejaVuSans.ttf", "LiberationSans-Regular.ttf", "FreeSans.ttf", "arial.ttf" };
    private static readonly string[] Bold = { "DejaVuSans-Bold.ttf", "LiberationSans-Bold.ttf", "FreeSansBold.ttf", "arialbd.ttf" };

    private readonly Dictionary<string, string> _files;

    public FontFiles()
    {
        _files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (string folder in Folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
        {
            IEnumerable<string> files;
            try { files = Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories).ToList(); }
            catch (IOException) { continue; }
            catch (UnauthorizedAccessException) { continue; }
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                if (!_files.ContainsKey(name)) _files[name] = file;
            }
        }
    }

    public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
    {
        string face = Pick(isBold ? Bold : Regular);
        bool simulateBold = false;
        if (face == null && isBold)
        {
            face = Pick(Regular);
            simulateBold = true;
        }
        if (face == null) face = _files.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase).FirstOrDefault();
        if (face == null) return null;
        return new FontResolverInfo(face, simulateBold, isItalic);
    }

    public byte[] GetFont(string faceName)
    {
        string file;
        return _files.TryGetValue(faceName, out file) ? File.ReadAllBytes(file) : null;
    }

    private string Pick(IEnumerable<string> names)
    {
        return names.FirstOrDefault(n => _files.ContainsKey(n));
    }
}
