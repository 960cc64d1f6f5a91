/*
 * Builds a SOAP client for the resident and partner import service from the current settings. It
 * points the client at the configured address and attaches the configured user and password as a
 * SOAP header.
 */
using telbezo.besa.Services;

namespace telbezo.besa.BesaImport
{
  public class BesaImportWebServiceProvider : IBesaImportWebServiceProvider
  {
    private readonly ITelbezoBesaSettingsProvider _settingsProvider;

    public BesaImportWebServiceProvider(ITelbezoBesaSettingsProvider settingsProvider)
    {
      _settingsProvider = settingsProvider;
    }

    /// <summary>
    /// A new client is built on each call, and it is not disposed here, so the caller owns it.
    /// </summary>
    public IBesaImportWebServiceService Resolve()
    {
      var serviceInfo = _settingsProvider.GetBesaServiceInfo();
      var importService = new BesaImportWebService4Service { Url = $"{serviceInfo.Address}/BesaImportWebService4" };
      var authenticationHeader = new AuthenticationHeader { username = serviceInfo.User, password = serviceInfo.Password };
      importService.AuthenticationHeaderValue = authenticationHeader;

      return importService;
    }
  }
}
