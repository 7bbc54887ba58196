// Stand-in for the Word COM types Application, _Application and Document
// (Microsoft.Office.Interop.Word) called by the ReKYC and eKYC pages; only the called members. It is compiled
// into 002 beside src/Microsoft/Office/Interop/Word/ESignConfiguration.cs (Documents, WdExport* …). There is no
// Word under Mono: making an Application throws, as the COM class factory does where Word is missing.
using System;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        void Quit();
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        public Application()
        {
            throw new NotSupportedException("Microsoft Word (COM) is not available on this machine");
        }

        public bool Visible { get; set; }
        public Documents Documents { get; }
        public object Run(string MacroName, params object[] args) { throw new NotSupportedException(); }
        public void Quit() { }
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) { }
    }

    public interface _Document
    {
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface Document : _Document
    {
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor,
            WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks,
            bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr);
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport = false,
            WdExportOptimizeFor OptimizeFor = WdExportOptimizeFor.wdExportOptimizeForPrint, WdExportRange Range = WdExportRange.wdExportAllDocument,
            int From = 1, int To = 1, WdExportItem Item = WdExportItem.wdExportDocumentContent, bool IncludeDocProps = false, bool KeepIRM = true,
            WdExportCreateBookmarks CreateBookmarks = WdExportCreateBookmarks.wdExportCreateNoBookmarks, bool DocStructureTags = true,
            bool BitmapMissingFonts = true, bool UseISO19005_1 = false);
        void Close(ref object SaveChanges);
        void Close(object SaveChanges);
    }
}
