// Stand-in for DevExpress XtraCharts (DevExpress.XtraCharts, .Web v14.2), written from its caller
// MfClientDashboard: a pie series bound to a data table (argument and value fields), drawn by the
// web chart control as an SVG pie with a legend (LegendTextPattern: {A} argument, {V} value,
// {VP} share of the total, each with an optional :format).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.XtraCharts
{
    public enum ViewType { Pie }
    public enum ScaleType { Qualitative, Numerical }
    public enum ResolveOverlappingMode { Default }
    public enum LegendAlignmentVertical { BottomOutside }
    public enum LegendAlignmentHorizontal { Center }

    public class SeriesLabel { public ResolveOverlappingMode ResolveOverlappingMode { get; set; } }

    public class Series
    {
        public Series(string name, ViewType view) { Name = name; View = view; }
        public string Name { get; set; }
        public ViewType View { get; set; }
        public object DataSource { get; set; }
        public ScaleType ArgumentScaleType { get; set; }
        public string ArgumentDataMember { get; set; }
        public ScaleType ValueScaleType { get; set; }
        public List<string> ValueDataMembers { get; } = new List<string>();
        public string LegendTextPattern { get; set; }
        public SeriesLabel Label { get; } = new SeriesLabel();

        /// <summary>(argument, value) of each row of the data source.</summary>
        internal List<Tuple<string, double>> Points()
        {
            object source = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource;
            List<Tuple<string, double>> points = new List<Tuple<string, double>>();
            foreach (object row in (System.Collections.IEnumerable)source ?? new object[0])
            {
                PropertyDescriptorCollection fields = TypeDescriptor.GetProperties(row);
                object value = fields.Find(ValueDataMembers[0], true)?.GetValue(row);
                points.Add(Tuple.Create(Convert.ToString(fields.Find(ArgumentDataMember, true)?.GetValue(row)), value is DBNull || value == null ? 0 : Convert.ToDouble(value)));
            }
            return points;
        }
    }

    public class Legend
    {
        public LegendAlignmentVertical AlignmentVertical { get; set; }
        public LegendAlignmentHorizontal AlignmentHorizontal { get; set; }
    }

    public class BorderOptions { public DevExpress.Utils.DefaultBoolean Visibility { get; set; } }
}

namespace DevExpress.XtraCharts.Web
{
    public class WebChartControl : WebControl
    {
        static readonly string[] Colours = { "#4e79a7", "#f28e2b", "#e15759", "#76b7b2", "#59a14f", "#edc948", "#b07aa1", "#ff9da7" };

        public WebChartControl() : base(HtmlTextWriterTag.Div) { }
        public List<Series> Series { get; } = new List<Series>();
        /// <summary>
        /// BorderOptions is never read, so no border is drawn whatever Visibility holds, unlike
        /// DevExpress, which draws the chart border unless Visibility is False.
        /// </summary>
        public BorderOptions BorderOptions { get; } = new BorderOptions();
        public Legend Legend { get; } = new Legend();

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (Series series in Series)
            {
                List<Tuple<string, double>> points = series.Points();
                double total = points.Sum(p => p.Item2), start = 0;
                // The pie is always drawn 200 by 200 pixels, whatever Width and Height are set to,
                // unlike DevExpress, which sizes the chart by them.
                writer.Write("<svg width=\"200\" height=\"200\" viewBox=\"-1 -1 2 2\">");
                for (int i = 0; i < points.Count && total > 0; i++)
                {
                    double share = points[i].Item2 / total, end = start + share * 2 * Math.PI;
                    string colour = Colours[i % Colours.Length];
                    if (share >= 0.9999) writer.Write("<circle r=\"1\" fill=\"" + colour + "\"/>");
                    else writer.Write(string.Format(CultureInfo.InvariantCulture, "<path d=\"M0 0 L{0:0.####} {1:0.####} A1 1 0 {2} 1 {3:0.####} {4:0.####} Z\" fill=\"{5}\"/>",
                        Math.Cos(start), Math.Sin(start), share > 0.5 ? 1 : 0, Math.Cos(end), Math.Sin(end), colour));
                    start = end;
                }
                writer.Write("</svg><ul>");
                for (int i = 0; i < points.Count; i++)
                {
                    Tuple<string, double> p = points[i];
                    string text = Regex.Replace(series.LegendTextPattern ?? "{A}", @"\{(VP|A|V)(?::([^}]*))?\}", m =>
                        m.Groups[1].Value == "A" ? p.Item1 : (m.Groups[1].Value == "V" ? p.Item2 : (total == 0 ? 0 : p.Item2 / total)).ToString(m.Groups[2].Value, CultureInfo.CurrentCulture));
                    writer.Write("<li style=\"color:" + Colours[i % Colours.Length] + "\">");
                    writer.WriteEncodedText(text);
                    writer.Write("</li>");
                }
                writer.Write("</ul>");
            }
        }
    }
}
