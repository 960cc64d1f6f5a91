/*
 * Turns a BESA analysis into care reasons. Its themes are sorted and grouped by category number,
 * category name, custom diagnosis and nanda value, and each group becomes one CareReason. The
 * resident ID is mapped to a senior ID, and a keyword is picked from the group key. The group's
 * elements are split into goals and everything else, and GetHtml renders each part as headed HTML
 * lists of encoded texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using telbezo.besa.BesaResource;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
    public class BrAnalysisWsVo2CareReasonConverter
    {
        private readonly IDataInterfaceInformationProvider _patientIDProvider;
        /// <summary>
        /// Classification number treated as a goal; it matches the "Ziele" heading in
        /// GetNameOfClassification.
        /// </summary>
        private readonly int _classificationOfGoals = 7;

        public BrAnalysisWsVo2CareReasonConverter(IDataInterfaceInformationProvider patientIDProvider)
        {
            _patientIDProvider = patientIDProvider;
        }

        public async Task<IEnumerable<CareReason>> ConvertAsync(BrAnalysisWsVo analysis)
        {
            var result = new List<CareReason>();

            // GroupBy keeps keys in the order they first appear, so sorting first makes the
            // returned reasons come out in ascending category number. Themes with the same number
            // but a different name, custom diagnosis or nanda value become separate reasons.
            var pspThemes = analysis.pspThemes.OrderBy(x => x.categoryNumber).GroupBy(x => new {
                x.categoryNumber, x.categoryName, x.customDiag, x.nanda
            });

            foreach (var entry in pspThemes)
            {
                int seniorId;

                // Without a provider, the resident ID must already be a numeric senior ID;
                // int.Parse throws on anything else.
                if (_patientIDProvider != null)
                {
                    seniorId = await _patientIDProvider.GetSeniorId(analysis.residentId);
                }
                else
                {
                    seniorId = int.Parse(analysis.residentId);
                }

                var careReason = new CareReason()
                {
                    SeniorID = seniorId,
                    CategoryNumber = (int)(entry.Key.categoryNumber ?? 0),
                    Keyword = CareReason.KeywordBesaStartsWith + " " + GetKeyword(entry.Key.customDiag, entry.Key.nanda, entry.Key.categoryName),
                    HTMLDescription = GetHtml(entry.SelectMany(x=>x.elements.Where(e=> e.classification != _classificationOfGoals))),
                    HTMLGoal = GetHtml(entry.SelectMany(x => x.elements.Where(e => e.classification == _classificationOfGoals)))
                };

                result.Add(careReason);
            }

            return result;
        }

        private string GetKeyword(string customDiag, string nanda, string categoryName)
        {
            if(!string.IsNullOrEmpty(customDiag))
            {
                return customDiag;
            }
            else if(!string.IsNullOrEmpty(nanda))
            {
                return nanda;
            }
            else if(!string.IsNullOrEmpty(categoryName))
            {
                return GetShortenedCategoryName(categoryName);
            }
            // Fixed fallback used when custom diagnosis, nanda and category name are all null or
            // empty.
            return "Freier Pflegeschwerpunkt";
        }

        public string GetShortenedCategoryName(string keyword)
        {
            // Keeps the text before an optional trailing parenthesised part and drops trailing
            // whitespace, e.g. "Mobilität (Gehen)" gives "Mobilität".
            return Regex.Match(keyword, @"^(?<keyword>.*?)\s*(\(.*\)){0,1}\s*$").Groups["keyword"].Value;
        }

        internal string GetHtml(IEnumerable<BrThemeElementWsVo> themes)
        {
            var sb = new StringBuilder();

            // Classification 6 is mapped to -1 so that its group comes ahead of the other numbered
            // classifications. Each group is then written as a bold heading and a list of its
            // element texts.
            var query = themes.OrderBy(x=> { 
                if(x.classification == 6)
                {
                    return -1;
                }
                return x.classification;
            }).GroupBy(x=>x.classification);

            foreach (var grouping in query)
            {
                var format = @"<p><strong>{0}</strong></p>";

                // For a classification outside 1 to 7, GetNameOfClassification returns null, and
                // string.Format renders that as an empty heading.
                sb.AppendLine(string.Format(format, GetNameOfClassification(grouping.Key)));

                sb.AppendLine("<ul>");
                foreach (var x in grouping)
                {
                    sb.AppendLine("<li>" + WebUtility.HtmlEncode(x.text) + "</li>");
                }
                sb.AppendLine("</ul>");
            }

            return sb.ToString();
        }

        private string GetNameOfClassification(int? c)
        {
            if(!c.HasValue)
            {
                return "???";
            }

            switch (c.Value)
            {
                case 1: return "Einflüsse/Risikofaktoren";
                case 2: return "Symptome";
                case 3: return "Ressourcen";
                case 4: return "Hilfsmittel";
                case 5: return "Ergänzende Informationen";
                case 6: return "Begründungen";
                case 7: return "Ziele";
            }

            return null;
        }
    }
}
