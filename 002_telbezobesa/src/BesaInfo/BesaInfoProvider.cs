/*
 * Asks the delegator service at the configured address for its internal version string. A new
 * client is built on each call, and any failure reaches the caller as an exception.
 */
using System;
using Autofac;
using telbezo.besa.Services;

namespace telbezo.besa.BesaInfo
{
  public sealed class BesaInfoProvider : IBesaInfoProvider
  {
    private readonly ITelbezoBesaSettingsProvider _settingsProvider;

    public BesaInfoProvider(ITelbezoBesaSettingsProvider settingsProvider)
    {
      _settingsProvider = settingsProvider;
    }

    public string GetBesaVersion()
    {
      try
      {
        var serviceInfo = _settingsProvider.GetBesaServiceInfo();
        var delegatorService = new Delegator4WSDelegatorService { Url = $"{serviceInfo.Address}/Delegator4" };
        var version = delegatorService.getBesaInternalVersion();
        return version;
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}
