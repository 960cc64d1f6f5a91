using Provision.Interfaces;
using telbezo.besa.Services;

namespace telbezo.besa.BesaResource
{
  public class ResourceWebServiceProvider
  {
    private readonly ITelbezoBesaSettingsProvider _settingsProvider;
    private readonly ICacheHandler _cacheHandler;

    public ResourceWebServiceProvider(ITelbezoBesaSettingsProvider settingsProvider, ICacheHandler cacheHandler)
    {
      _settingsProvider = settingsProvider;
      _cacheHandler = cacheHandler;
    }

    /// <summary>
    /// Returns a new client on every call, wrapped in the shared cache.
    /// </summary>
    public IResouceWebService Resolve()
    {
      var serviceInfo = _settingsProvider.GetBesaServiceInfo();
      var resourceService = new ResourceWebService3Service { Url = $"{serviceInfo.Address}/ResourceWebService3" };
      // The service expects the credentials as a SOAP header.
      var authenticationHeader = new AuthenticationHeader { username = serviceInfo.User, password = serviceInfo.Password };
      resourceService.AuthenticationHeaderValue = authenticationHeader;

      return new CachedResourceWebService(resourceService, _cacheHandler);
    }
  }
}
