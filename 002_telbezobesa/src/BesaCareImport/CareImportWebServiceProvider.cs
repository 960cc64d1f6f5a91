using telbezo.besa.Services;
using telbezo.besa.bravizo;

namespace telbezo.besa.BesaCareImport
{
  public class CareImportWebServiceProvider : ICareImportWebServiceProvider
  {
    private readonly ITelbezoBesaSettingsProvider _settingsProvider;

    public CareImportWebServiceProvider(ITelbezoBesaSettingsProvider settingsProvider) {
      _settingsProvider = settingsProvider;
    }

    /// <summary>
    /// Builds a new SOAP client on every call, so address and credentials always come from the
    /// current settings, and disposes it once the call returns or throws.
    /// </summary>
    public long ImportCareData(string residentId, string institutionId, CareDataImportForWsVo[] careData)
    {
      var serviceInfo = _settingsProvider.GetBesaServiceInfo();
      // Overrides the default URL compiled into the generated client.
      using (var delegatorService = new CareImportWebService3WSDelegatorService { Url = $"{serviceInfo.Address}/CareImportWebService3" })
      {
        // Credentials travel as a SOAP header, not as HTTP authentication.
        var authenticationHeader = new AuthenticationHeader { username = serviceInfo.User, password = serviceInfo.Password };
        delegatorService.AuthenticationHeaderValue = authenticationHeader;

        return delegatorService.importCareData(residentId, institutionId, careData);
      }
    }
  }
}
