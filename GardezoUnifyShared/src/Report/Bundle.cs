/*
 * Turns a report's title, details, comment and items into one file. Write picks HTML or CSV and
 * names the file after the title and the local time. The HTML text holds a details table, the
 * comment, then for each item its texts, its plot exported as SVG and a data table. The CSV text
 * holds, for each item, a title line, a header line and data lines. Both formats take their data
 * lines from Lines, which thins each item's rows to at most LinesCount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using OxyPlot;

namespace Gardezo.Report
{
    public enum ReportTheme
    {
        Light,
        Dark,
    }

    public enum ReportOutputType
    {
        Html,
        Csv,
    }

    /// <summary>
    /// The shape of an item's plot in the report: 2:1, 4:3 or 1:1.
    /// </summary>
    public enum PlotFormFactor
    {
        Wide,
        Standard,
        Square,
    }
}

namespace Gardezo.Report.Version2
{
    /// <summary>
    /// One item of a report: its texts, its plot and its data lines (one column per name).
    /// </summary>
    public class BundleItem
    {
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public string DateTimeString { get; set; }
        public string Location { get; set; }
        public IList<string> Tags { get; set; }
        public PlotModel Plot { get; set; }
        public PlotFormFactor FormFactor { get; set; }
        public IList<string> ColumnNames { get; set; }
        public IList<double[]> Rows { get; set; }
    }

    /// <summary>
    /// Writes a report as one HTML file (details, then each item with its plot as SVG and its data
    /// lines) or as one CSV file of the items' data lines.
    /// </summary>
    public class Bundle
    {
        /// <summary>
        /// The platform context (an Android Context on the phone).
        /// </summary>
        public static object Context { get; set; }

        public string Title { get; set; }
        public IList<KeyValuePair<string, string>> Details { get; set; }
        public string Comment { get; set; }
        public ReportTheme Theme { get; set; }
        public int LinesCount { get; set; }
        public IList<BundleItem> Items { get; set; }

        /// <summary>
        /// Writes the report into the folder and returns the file's path.
        /// </summary>
        public string Write(string folder, ReportOutputType outputType)
        {
            string extension = outputType == ReportOutputType.Html ? ".html" : ".csv";
            // Splitting on the invalid file-name characters and joining the pieces removes them,
            // e.g. "A/B" becomes "AB"; a space and the local time as yyyyMMdd_HHmmss follow.
            string name = string.Concat(Title.Split(Path.GetInvalidFileNameChars())) + DateTime.Now.ToString(" yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + extension;
            string path = Path.Combine(folder, name);

            // Encoding.UTF8 makes File.WriteAllText start the file with the UTF-8 byte-order mark.
            File.WriteAllText(path, outputType == ReportOutputType.Html ? WriteHtml() : WriteCsv(), Encoding.UTF8);
            return path;
        }

        private IEnumerable<double[]> Lines(BundleItem item)
        {
            // Picks count rows spread evenly over the item, keeping the first and the last; e.g.
            // 201 rows with LinesCount 5 give indexes i*200/4 = 0, 50, 100, 150, 200. One line
            // gives row 0, and a LinesCount of zero gives no lines.
            int count = Math.Min(LinesCount, item.Rows.Count);
            return Enumerable.Range(0, count).Select(i => item.Rows[count > 1 ? i * (item.Rows.Count - 1) / (count - 1) : 0]);
        }

        private string WriteHtml()
        {
            bool light = Theme == ReportTheme.Light;
            var html = new StringBuilder();

            // Every user text passes through Encode, so a null text becomes empty and markup
            // characters are escaped.
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(Encode(Title)).Append("</title><style>")
                .Append(light ? "body{background:#fff;color:#222}" : "body{background:#222;color:#ccc}")
                .Append("body{font-family:sans-serif}table{border-collapse:collapse}th,td{border:1px solid #888;padding:2px 8px;text-align:left}.tag{border:1px solid #6cb042;border-radius:8px;padding:0 6px;margin-right:4px}</style></head><body>")
                .Append("<h1>").Append(Encode(Title)).Append("</h1><table class=\"details\">");

            foreach (var detail in Details)
            {
                html.Append("<tr><th>").Append(Encode(detail.Key)).Append("</th><td>").Append(Encode(detail.Value)).Append("</td></tr>");
            }

            html.Append("</table><p class=\"comment\">").Append(Encode(Comment)).Append("</p>");

            foreach (var item in Items)
            {
                // The item's PlotModel is recoloured in place for the theme, so the new colours
                // stay on it after the report is written; axis tick lines take the text colour.
                item.Plot.Background = light ? OxyColors.White : OxyColor.FromRgb(0x22, 0x22, 0x22);
                item.Plot.TextColor = item.Plot.PlotAreaBorderColor = light ? OxyColor.FromRgb(0x22, 0x22, 0x22) : OxyColor.FromRgb(0xCC, 0xCC, 0xCC);
                foreach (var axis in item.Plot.Axes)
                {
                    axis.TicklineColor = item.Plot.TextColor;
                }

                // The width is always 800, so Wide is 800x400 (2:1), Standard 800x600 (4:3) and
                // Square 800x800 (1:1).
                double height = item.FormFactor == PlotFormFactor.Wide ? 400 : item.FormFactor == PlotFormFactor.Standard ? 600 : 800;
                string svg = SvgExporter.ExportToString(item.Plot, 800, height, false);

                // The location separator is added only when Location is not null. The SVG text is
                // cut at its first "<svg" so that only the element itself is embedded in the page.
                html.Append("<section><h2>").Append(Encode(item.Title)).Append("</h2><p>").Append(Encode(item.Subtitle)).Append("</p><p>")
                    .Append(Encode(item.DateTimeString)).Append(item.Location == null ? "" : " &middot; " + Encode(item.Location)).Append("</p><p>")
                    .Append(string.Concat(item.Tags.Select(tag => "<span class=\"tag\">" + Encode(tag) + "</span>"))).Append("</p>")
                    .Append(svg.Substring(svg.IndexOf("<svg")))
                    .Append("<table class=\"data\"><tr>").Append(string.Concat(item.ColumnNames.Select(c => "<th>" + Encode(c) + "</th>"))).Append("</tr>");

                foreach (var row in Lines(item))
                {
                    // Format gives at most three decimals with '.' as the decimal sign, e.g.
                    // -12.34567 becomes "-12.346" and 5.0 becomes "5".
                    html.Append("<tr>").Append(string.Concat(row.Select(v => "<td>" + Format(v) + "</td>"))).Append("</tr>");
                }

                html.Append("</table></section>");
            }

            return html.Append("</body></html>").ToString();
        }

        private string WriteCsv()
        {
            var csv = new StringBuilder();

            foreach (var item in Items)
            {
                // Item blocks follow each other with no blank line between them; texts are quoted,
                // while numbers are not, since the invariant format never puts a comma in them.
                csv.AppendLine(Quote(item.Title) + "," + Quote(item.DateTimeString));
                csv.AppendLine(string.Join(",", item.ColumnNames.Select(Quote)));

                foreach (var row in Lines(item))
                {
                    csv.AppendLine(string.Join(",", row.Select(Format)));
                }
            }

            return csv.ToString();
        }

        private static string Encode(string text)
        {
            // WebUtility.HtmlEncode escapes characters such as <, >, & and quotes, so that texts
            // cannot break the page's markup.
            return WebUtility.HtmlEncode(text ?? "");
        }

        private static string Format(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        private static string Quote(string text)
        {
            // Inner quotes are doubled, e.g. say "hi" becomes "say ""hi""", so commas and quotes
            // stay inside a single CSV field.
            return "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";
        }
    }
}
