/*
 * Sends a senior's Besa measures to the care import service and returns a JSON summary. It
 * resolves the resident ID and loads both the measures and the care reasons held in telbezo. Only
 * for large assessments does it compare the two sets into an HTML diff report. The service's
 * Active setting and an empty measure list each end the run before any import. After the import it
 * logs the resident IDs returned, records the care data exchange date and reports the input and
 * received counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using telbezo.besa.BesaCareImport;
using telbezo.besa.Model;
using telbezo.besa.Services;
using telbezo.besa.bravizo;

namespace telbezo.besa.Services
{
  public sealed partial class CareImportStrategy : ICareImportStrategy
  {
    #region Fields

    private readonly int _maxAssessmentCount;

    private readonly ICareReasonComparer _careReasonComparer;

    private readonly ITelbezoBesaSettingsProvider _tdbSettings;

    private readonly IResidentIdProvider _residentIdProvider;

    private readonly IPatientRepository _patientRepo;

    private readonly ICareReasonRepository _careReasonRepo;

    private readonly ICareImportRepository _careImportRepo;

    #endregion

    public CareImportStrategy(
      ITelbezoBesaSettingsProvider tdbSettings,
      IResidentIdProvider residentIdProvider,
      IPatientRepository patientRepo,
      ICareReasonRepository careReasonRepo,
      ICareImportRepository careImportRepo,
      ICareReasonComparer careReasonComparer)
    {
      _tdbSettings = tdbSettings;
      _careImportRepo = careImportRepo;
      _patientRepo = patientRepo;
      _residentIdProvider = residentIdProvider;
      // The threshold is 48 measures (16 times 3); only assessments with more measures, such as
      // 50, are compared with telbezo.
      _maxAssessmentCount = 16 * 3;
      _careReasonComparer = careReasonComparer;
      _careReasonRepo = careReasonRepo;
    }

    public async Task<string> SendBesaMeasures(int seniorId)
    {
      // Get resident ID
      var residentId = await _residentIdProvider.GetId(seniorId);

      // Get Besa measures
      var measures = (await _careImportRepo.GetBesaMeasures(seniorId)).ToArray();

      // Fetch restrictions on nadl (1-34) and vkl flags from telbezo
      var careReasonsInTelbezo = await GetCareReasons(seniorId);

      IEnumerable<CareReasonTuple> diffs = null;

      // Compare restrictions from Besa with restrictions from telbezo
      if (measures.Length > _maxAssessmentCount)
      {
        var importedCareReasonsInTelbezo = measures.Select(x => CareReason.FromBesaMeasure(x, seniorId));

        diffs = _careReasonComparer.GetTuples(careReasonsInTelbezo, importedCareReasonsInTelbezo);
      }

      // This check comes after the comparison, so an inactive service still loads and compares
      // data but returns the resident ID without importing.
      if (_tdbSettings.GetBesaServiceInfo().Active == false)
      {
        return residentId;
      }
      // With no measures nothing is sent, and the result is null.
      if (measures.Length == 0)
      {
        return default(string);
      }
      // Runs the import on a separate task and sorts the returned entries by relationDate.
      var result =
        (await Task.Factory.StartNew(() => SoapAdapter.ImportCareData(measures, residentId)))
        .OrderBy(e => e.relationDate);

      var diffReport = string.Empty;
      var diffFormatter = new CareReasonDiffFormatter();

      if (diffs?.Any() == true)
      {
        diffReport = diffFormatter.GetHtmlDiff(diffs);
      }

      var mergedMeasuresReport = string.Empty;

      // Lists the returned entries whose resident ID differs from the one that was sent.
      Console.WriteLine($"Importing Besa measures for senior with ID {seniorId} (resident ID {residentId}), other resident IDs: {String.Join(", ", result.Where(e => e.residentId != residentId).Select(e => e.residentId))}");

      // save import date (used in resource import mainly)
      await Task.Run(() => bravizo.DataInterfaceInformation.UpdateCaredataExchangeDate(seniorId, DateTime.Now));

      return new { InputCount = measures.Length, ReceivedCount = result.Count(), AssessmentDiff = diffReport, MergedMeasuresReport = mergedMeasuresReport }.ToJson();
    }
  }
}
