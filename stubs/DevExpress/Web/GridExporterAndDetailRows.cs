// Stand-in for DevExpress ASP.NET (DevExpress.Web v14.2, DevExpress.XtraPrinting): the grid's pager
// setting, its XLSX exporter (DailyExposure) and its detail rows with a page control of tabs
// (CallStatusReport, InventoryStockHoldings). The exporter writes a real workbook with
// DocumentFormat.OpenXml. A grid with ShowDetailRow gets a "+" link per row that posts back to
// expand it (its ClientSideEvents.DetailRowExpanding runs first, with s.GetRowKey); the expanded
// row's DetailRow template is kept over postbacks, as are the grid's rows (in its view state).
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Control = System.Web.UI.Control;

namespace DevExpress.Web
{
    public class ASPxGridViewPagerSettings
    {
        /// <summary>Kept only: the stand-in grid shows all its rows.</summary>
        public int PageSize { get; set; }
    }

    public class GridViewClientSideEvents
    {
        /// <summary>A JavaScript function(s, e), run before a row is expanded (e.visibleIndex, s.GetRowKey(i)).</summary>
        public string DetailRowExpanding { get; set; }
    }

    public class GridViewTemplates
    {
        [TemplateContainer(typeof(GridViewDetailRowTemplateContainer)), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate DetailRow { get; set; }
    }

    public class GridViewDetailRowTemplateContainer : Control, INamingContainer
    {
        public int VisibleIndex { get; set; }
    }

    public partial class ASPxGridView : IPostBackEventHandler
    {
        readonly ASPxGridViewPagerSettings settingsPager = new ASPxGridViewPagerSettings();
        readonly GridViewTemplates templates = new GridViewTemplates();
        readonly GridViewClientSideEvents clientSideEvents = new GridViewClientSideEvents();
        GridViewDetailRowTemplateContainer detail;

        public ASPxGridViewPagerSettings SettingsPager { get { return settingsPager; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewTemplates Templates { get { return templates; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewClientSideEvents ClientSideEvents { get { return clientSideEvents; } }
        public event ASPxGridViewDetailRowEventHandler DetailRowExpandedChanged;
        public event EventHandler PageIndexChanged;

        int ExpandedIndex { get { return ViewState["expanded"] as int? ?? -1; } set { ViewState["expanded"] = value; } }

        public Control FindDetailRowTemplateControl(int visibleIndex, string id)
        {
            EnsureChildControls();
            return detail != null && detail.VisibleIndex == visibleIndex ? detail.FindControl(id) : null;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            detail = null;
            if (ExpandedIndex < 0 || Templates.DetailRow == null) return;
            detail = new GridViewDetailRowTemplateContainer { ID = "dxdt" + ExpandedIndex, VisibleIndex = ExpandedIndex };
            Templates.DetailRow.InstantiateIn(detail);
            Controls.Add(detail);
        }

        /// <summary>The expanded row's template is there before the postback events.</summary>
        protected override void OnLoad(EventArgs e)
        {
            EnsureChildControls();
            base.OnLoad(e);
        }

        /// <summary>"update:…": see UpdateRow. "expand:i" expands data row i (the one row expanded) or collapses it when expanded,
        /// raising DetailRowExpandedChanged; any other argument raises CustomCallback.</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument.StartsWith("update:")) { UpdateRow(eventArgument.Substring(7)); return; }
            if (!eventArgument.StartsWith("expand:")) { if (CustomCallback != null) CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(eventArgument)); return; }
            int index = int.Parse(eventArgument.Substring(7), CultureInfo.InvariantCulture);
            ExpandedIndex = index == ExpandedIndex ? -1 : index;
            ChildControlsCreated = false;
            EnsureChildControls();
            if (DetailRowExpandedChanged != null) DetailRowExpandedChanged(this, new ASPxGridViewDetailRowEventArgs { VisibleIndex = index });
        }

        /// <summary>After a bind: no row is expanded, and the rows of a grid with detail rows are kept in the view state as text.</summary>
        partial void AfterDataBind()
        {
            if (ExpandedIndex >= 0) { ExpandedIndex = -1; ChildControlsCreated = false; }
            if (!SettingsDetail.ShowDetailRow) return;
            string[] shown = columns.Select(c => c.FieldName).Where(f => f != null).Distinct().ToArray();
            string[] fields = KeyFieldName == null || shown.Contains(KeyFieldName) ? shown : shown.Concat(new[] { KeyFieldName }).ToArray();
            ArrayList kept = new ArrayList { shown, fields };
            foreach (object row in rows)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(row);
                kept.Add(fields.Select(f => Convert.ToString(props.Find(f, true)?.GetValue(row), CultureInfo.InvariantCulture)).ToArray());
            }
            ViewState["rows"] = kept;
        }

        protected override object SaveViewState()
        {
            if (SettingsDetail.ShowDetailRow) ViewState["detail"] = true;
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (ViewState["detail"] != null) SettingsDetail.ShowDetailRow = true;
            ArrayList kept = ViewState["rows"] as ArrayList;
            if (kept == null || rows.Count > 0) return;
            DataTable table = new DataTable();
            foreach (string field in (string[])kept[1]) table.Columns.Add(field);
            if (columns.Count == 0)
                foreach (string field in (string[])kept[0]) columns.Add(new GridViewDataTextColumn { Name = field, Caption = field, FieldName = field });
            foreach (string[] values in kept.Cast<object>().Skip(2)) table.Rows.Add(values);
            rows = table.DefaultView.Cast<object>().ToList();
        }

        void RenderExpandCell(HtmlTextWriter writer, int index, object row)
        {
            if (!SettingsDetail.ShowDetailRow) return;
            // Expanding posts the whole page back here, unlike DevExpress, whose grid by default
            // expands a detail row through a callback that refreshes only the grid.
            string call = Page.ClientScript.GetPostBackClientHyperlink(this, "expand:" + index, true).Substring("javascript:".Length);
            if (!string.IsNullOrEmpty(ClientSideEvents.DetailRowExpanding))
            {
                object key = KeyFieldName == null ? null : TypeDescriptor.GetProperties(row).Find(KeyFieldName, true)?.GetValue(row);
                call = "(" + ClientSideEvents.DetailRowExpanding + ")({GetRowKey:function(){return " + HttpUtility.JavaScriptStringEncode(Convert.ToString(key), true) + ";}},{visibleIndex:" + index + "});" + call;
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
            writer.AddAttribute(HtmlTextWriterAttribute.Onclick, call + ";return false;");
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.Write(index == ExpandedIndex ? "-" : "+");
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        void RenderDetailRow(HtmlTextWriter writer, int index)
        {
            if (detail == null || index != ExpandedIndex) return;
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, (columns.Count(c => c.Visible) + 1).ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            detail.RenderControl(writer);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>The visible columns' captions, then each row's values, as an XLSX workbook of one sheet.</summary>
        internal byte[] ToXlsx()
        {
            GridViewDataColumn[] shown = columns.Where(c => c.Visible).ToArray();
            using (MemoryStream stream = new MemoryStream())
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
                {
                    WorkbookPart workbook = document.AddWorkbookPart();
                    workbook.Workbook = new Workbook();
                    WorksheetPart sheet = workbook.AddNewPart<WorksheetPart>();
                    SheetData data = new SheetData();
                    sheet.Worksheet = new Worksheet(data);
                    workbook.Workbook.AppendChild(new Sheets()).AppendChild(new Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Sheet1" });
                    data.AppendChild(XlsxRow(shown.Select(c => (object)(c.Caption ?? c.FieldName))));
                    foreach (object row in rows)
                    {
                        PropertyDescriptorCollection props = TypeDescriptor.GetProperties(row);
                        data.AppendChild(XlsxRow(shown.Select(c => c.FieldName == null ? null : props.Find(c.FieldName, true)?.GetValue(row))));
                    }
                }
                return stream.ToArray();
            }
        }

        static Row XlsxRow(System.Collections.Generic.IEnumerable<object> values)
        {
            // Dates are written as text cells here, unlike the DevExpress exporter, which keeps
            // them as date values in the workbook.
            return new Row(values.Select(v => v is IConvertible && !(v is string) && !(v is DateTime) && !(v is bool) && !(v is DBNull)
                ? new Cell { DataType = CellValues.Number, CellValue = new CellValue(Convert.ToString(v, CultureInfo.InvariantCulture)) }
                : new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v ?? ""))) }));
        }
    }

    /// <summary>Exports the grid GridViewID (of the same naming container) to the response as a file.</summary>
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }

        /// <summary>
        /// The options argument is ignored, so its ExportType has no effect here, unlike
        /// DevExpress, where it chooses data-aware or WYSIWYG export.
        /// </summary>
        public void WriteXlsxToResponse(string fileName, XtraPrinting.XlsxExportOptionsEx options)
        {
            byte[] workbook = ((ASPxGridView)NamingContainer.FindControl(GridViewID)).ToXlsx();
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            response.AddHeader("Content-Disposition", "attachment; filename=" + fileName + ".xlsx");
            response.BinaryWrite(workbook);
            response.End();
        }
    }

    public delegate void TabControlCancelEventHandler(object source, TabControlCancelEventArgs e);

    /// <summary>Tabs (its TabPage children, shown one at a time); clicking a tab's header posts back and raises TabClick.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public partial class ASPxPageControl : IPostBackEventHandler
    {
        public event TabControlCancelEventHandler TabClick;
        public int ActiveTabIndex { get { return ViewState["tab"] as int? ?? 0; } set { ViewState["tab"] = value; } }
        TabPage[] Tabs { get { return Controls.OfType<TabPage>().ToArray(); } }

        public void RaisePostBackEvent(string eventArgument)
        {
            ActiveTabIndex = int.Parse(eventArgument, CultureInfo.InvariantCulture);
            if (TabClick != null) TabClick(this, new TabControlCancelEventArgs { Tab = Tabs[ActiveTabIndex] });
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            TabPage[] tabs = Tabs;
            for (int i = 0; i < tabs.Length; i++)
            {
                // Every tab switch is a postback here, unlike DevExpress, which switches tabs in
                // the browser unless AutoPostBack is set.
                if (i != ActiveTabIndex) writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, i.ToString(), true));
                writer.RenderBeginTag(i == ActiveTabIndex ? HtmlTextWriterTag.B : HtmlTextWriterTag.A);
                writer.WriteEncodedText(tabs[i].Text ?? "");
                writer.RenderEndTag();
                writer.Write(" ");
            }
            if (ActiveTabIndex < tabs.Length) tabs[ActiveTabIndex].RenderControl(writer);
        }
    }

    [ParseChildren(false), PersistChildren(true)]
    public partial class TabPage { }
}

namespace DevExpress.XtraPrinting
{
    public class XlsxExportOptionsEx
    {
        public DevExpress.Export.ExportType ExportType { get; set; }
    }
}

namespace DevExpress.Export
{
    public enum ExportType { Default, DataAware, WYSIWYG }
}
