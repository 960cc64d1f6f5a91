/*
 * Renders the two sides of a set of care reason tuples as HTML and marks the changes between them
 * with the HtmlDiff library.
 */
using HtmlDiff;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
    public class CareReasonDiffFormatter : ICareReasonDiffFormatter
    {
        public string GetHtmlDiff(IEnumerable<CareReasonTuple> careReasonTuples)
        {
            // Null sides are dropped, so each rendering holds only the reasons present on that
            // side, in tuple order.
            var diffsHtmlNew = GetHtml(careReasonTuples.Select(x=>x.Reason1).Where(x=>x != null));
            var diffsHtmlOld = GetHtml(careReasonTuples.Select(x=>x.Reason2).Where(x=> x !=null));

            // Reason1 holds the service's version and Reason2 the stored one, so the markup goes
            // from the stored side to the service side.
            var html = HtmlDiff.HtmlDiff.Execute(diffsHtmlOld, diffsHtmlNew);

            return html;
        }

        private string GetHtml(IEnumerable<CareReason> cis)
        {
            var html = new StringBuilder();

            if (cis != null)
            {
                foreach (var difference in cis)
                {
                    // Only the keyword is encoded here. Description and goal are appended
                    // unchanged because they already hold HTML, which the converter builds from
                    // encoded element texts.
                    html.AppendLine("<p><strong>" + WebUtility.HtmlEncode(difference.Keyword) + "</strong></p>");
                    
                    // An empty description or goal adds no line.
                    if (!string.IsNullOrEmpty(difference.HTMLDescription))
                    {
                        html.AppendLine(difference.HTMLDescription);
                    }

                    if (!string.IsNullOrEmpty(difference.HTMLGoal))
                    {
                        html.AppendLine(difference.HTMLGoal);
                    }
                }
            }

            return html.ToString();
        }
    }
}
