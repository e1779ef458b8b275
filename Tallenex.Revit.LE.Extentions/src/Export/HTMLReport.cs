using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Tallenex.Gui.Controls;
using Tallenex.Revit.LE.Extentions.Utilities;

namespace Tallenex.Revit.LE.Extentions.Export
{
    /// <summary>
    /// Writes the cost report as an HTML page and opens it.
    /// </summary>
    public class HTMLReport
    {
        /// <summary>
        /// One row per report line: keynote, job name, unit, amount, hours, labour, materials,
        /// machinery and cost, with the totals below. The page is written to the temporary folder
        /// under the title's name and opened in the browser; its path is returned.
        /// </summary>
        public static string MakeHtmlReport(Dictionary<string, Job> jobs, List<ReportLine> lines, string title)
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            StringBuilder html = new StringBuilder();
            html.Append("<html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(title)).Append("</title></head><body>");
            html.Append("<h1>").Append(WebUtility.HtmlEncode(title)).Append("</h1><table border=\"1\">");
            html.Append("<tr><th>Keynote</th><th>Job</th><th>Unit</th><th>Amount</th><th>Hours</th><th>Labour</th><th>Materials</th><th>Machinery</th><th>Cost</th></tr>");
            double hours = 0, cost = 0;
            foreach (ReportLine line in lines)
            {
                Job job = jobs[line.Keynote];
                hours += job.GetHours(line.Amount);
                cost += job.GetPrice(line.Amount);
                html.Append("<tr><td>").Append(WebUtility.HtmlEncode(line.Keynote)).Append("</td><td>").Append(WebUtility.HtmlEncode(job.Name))
                    .Append("</td><td>").Append(WebUtility.HtmlEncode(job.Unit)).Append("</td><td>").Append(Math.Round(line.Amount, 2).ToString(culture))
                    .Append("</td><td>").Append(Math.Round(job.GetHours(line.Amount), 1).ToString(culture))
                    .Append("</td><td>").Append(Math.Round(job.GetResourcePrice(line.Amount, Resource.HUMAN), 2).ToString(culture))
                    .Append("</td><td>").Append(Math.Round(job.GetResourcePrice(line.Amount, Resource.MATERIALS), 2).ToString(culture))
                    .Append("</td><td>").Append(Math.Round(job.GetResourcePrice(line.Amount, Resource.MACHINERY), 2).ToString(culture))
                    .Append("</td><td>").Append(Math.Round(job.GetPrice(line.Amount), 2).ToString(culture)).Append("</td></tr>");
            }
            html.Append("<tr><th colspan=\"4\">Total</th><th>").Append(Math.Round(hours, 1).ToString(culture)).Append("</th><th colspan=\"3\"></th><th>")
                .Append(Math.Round(cost, 2).ToString(culture)).Append("</th></tr></table></body></html>");

            string fileName = Path.Combine(Path.GetTempPath(), string.Join("_", title.Split(Path.GetInvalidFileNameChars())) + ".html");
            File.WriteAllText(fileName, html.ToString(), Encoding.UTF8);
            try
            {
                HttpLinkLauncher.OpenLink(fileName);
            }
            catch (Exception ex)
            {
                DebugUtilities.WriteLine(" MakeHtmlReport: no program to show " + fileName, ex);
            }
            return fileName;
        }
    }
}
