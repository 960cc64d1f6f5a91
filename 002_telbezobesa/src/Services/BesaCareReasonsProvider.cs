/*
 * Loads a senior's care reasons from the besa web service and moves the per-senior resource
 * exchange date forward. It resolves the resident ID, reads the stored exchange date, asks the
 * service for the analysis from that date through the end of today, converts it, and writes a new
 * exchange date. The read has to come before the call and the write only after a successful
 * answer, so a failed call leaves the stored date unchanged. Repeated IDs among the converted
 * reasons are logged but still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
    public class BesaCareReasonsProvider
    {
        private readonly BesaResource.ResourceWebServiceProvider _rwsProvider;
        private readonly BrAnalysisWsVo2CareReasonConverter _converter;
        private readonly IDataInterfaceInformationProvider _infoProvider;

        public BesaCareReasonsProvider(BesaResource.ResourceWebServiceProvider rwsProvider, BrAnalysisWsVo2CareReasonConverter converter, IDataInterfaceInformationProvider infoProvider)
        {
            _rwsProvider = rwsProvider;
            _converter = converter;
            _infoProvider = infoProvider;
        }

        /// <summary>
        /// Returns ResidentIdEmpty before any service call when no resident ID exists. Otherwise it
        /// returns the service's own error code, or all converted reasons.
        /// </summary>
        public async Task<Result<IEnumerable<Model.CareReason>>> GetAsync(int seniorId)
        {
            var residentID = await _infoProvider.GetResidentId(seniorId, false);
            if (string.IsNullOrEmpty(residentID))
                return new Result<IEnumerable<Model.CareReason>>() { ErrorCode = ResultErrorCodes.ResidentIdEmpty };

            var beginDate = await _infoProvider.GetDateExchangeRessource(seniorId); //letzter Export von Ressourcen
            // The end bound is today at 23:59, so entries from the whole current day are included.
            var analysis = await _rwsProvider.Resolve().GetAnalysisAsync(residentID, beginDate.ToString("yyyy-MM-dd"), DateTime.Today.ToString("yyyy-MM-dd 23:59"));
            // None is treated as success; any other code is passed on and the exchange
            // date is not updated.
            if (analysis.ErrorCode != ResultErrorCodes.None)
                return new Result<IEnumerable<Model.CareReason>>() { ErrorCode = analysis.ErrorCode };

            var result = new List<Model.CareReason>();
            if (analysis.Value != null)
            {
                result.AddRange(await _converter.ConvertAsync(analysis.Value));
                //Wenn alle Ressourcen zu besa exportiert wurden, dann speichere überlappendes Enddatum
                var beginDateFromBesa = DateTime.Parse(analysis.Value.date);
                var endDateFromBesa = DateTime.Parse(analysis.Value.observationSurveyDate);
                // Stores the earlier of the two parsed dates. If date lies a week before
                // observationSurveyDate, date is stored.
                await _infoProvider.SetDateExchangeRessource(seniorId, beginDateFromBesa < endDateFromBesa ? beginDateFromBesa : endDateFromBesa);
            }
            else
                await _infoProvider.SetDateExchangeRessource(seniorId, null);

            // Grouping is by the composite ID (SeniorID, CategoryNumber, Keyword). Duplicates only
            // trigger a warning and are not removed from the result.
            if (result.GroupBy(x => x.ID).Any(x => x.Count() > 1))
            {
                var duplicateWarningList = new List<string>();
                foreach (var d in result.GroupBy(x => x.ID).Where(x => x.Count() > 1))
                {
                    duplicateWarningList.Add($"SeniorID: {d.Key.SeniorID}");
                    duplicateWarningList.Add($"CategoryNumber: {d.Key.CategoryNumber}");
                    duplicateWarningList.Add($"Keyword: {d.Key.Keyword}");
                }

                Log.Warning($"Der ID aus besa ist nicht eindeutig! {string.Join(", ", duplicateWarningList)}");
            }

            return new Result<IEnumerable<Model.CareReason>>() { Value = result };
        }
    }
}
