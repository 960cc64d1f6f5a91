/*
 * Sends a senior's stored BESA measures to the care import web service and reports the outcome as
 * a German message string instead of throwing. The resident ID and institution ID come from the
 * info and settings providers. Each measure is copied into a web service object, and the exchange
 * date is recorded only when the service returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using telbezo.besa.BesaCareImport;
using telbezo.besa.Model;
using telbezo.besa.bravizo;

namespace telbezo.besa.Services
{
    public class CareImportStrategy : ICareImportStrategy
    {
        private readonly IDataInterfaceInformationProvider _infoProvider;
        private readonly ITelbezoBesaSettingsProvider _settingsProvider;
        private readonly ICareImportRepository _careImportRepository;
        private readonly ICareImportWebServiceProvider _careImportWebServiceProvider;

        public CareImportStrategy(IDataInterfaceInformationProvider infoProvider, ITelbezoBesaSettingsProvider settingsProvider,
            ICareImportRepository careImportRepository, ICareImportWebServiceProvider careImportWebServiceProvider)
        {
            _infoProvider = infoProvider;
            _settingsProvider = settingsProvider;
            _careImportRepository = careImportRepository;
            _careImportWebServiceProvider = careImportWebServiceProvider;
        }

        public async Task<string> SendBesaMeasures(int seniorId)
        {
            var residentId = await _infoProvider.GetResidentId(seniorId, false);
            var telbezoBesaSettings = _settingsProvider.GetTelbezoBesaSettings();
            var institutionId = telbezoBesaSettings.InstitutionId;

            var careDatas = new List<CareDataImportForWsVo>();

            var measures = await _careImportRepository.GetBesaMeasures(seniorId);

            // Nothing is sent when there are no measures, though the resident ID and settings have
            // already been fetched by this point.
            if(measures.Count() == 0)
            {
                return "Keine Besa-Leistungen für diesen Klient vorhanden";
            }

            foreach(var measure in measures)
            {
                var careDataImportForWsVo = new CareDataImportForWsVo()
                {
                    measureNumber = measure.MeasureNumber,
                    frequency = measure.Frequency,
                    details = measure.Details
                };
                careDatas.Add(careDataImportForWsVo);
            }

            // The call is synchronous, and its integer return value is the only success signal
            // that is checked.
            var retVal = _careImportWebServiceProvider.ImportCareData(residentId, institutionId, careDatas.ToArray());

            if(retVal == 0)
            {
                // Local time is stored as the exchange date, and only after the service returns 0;
                // any other code leaves the date unchanged.
                await _infoProvider.SetDateExchangeCaredata(seniorId, DateTime.Now);
                return string.Format("Es wurden {0} Besa-Leistungen gesendet", measures.Count());
            }

            return "Fehler beim Senden der Besa-Leistungen.";
        }
    }
}
