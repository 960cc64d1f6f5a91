/*
 * Fetches a resident's analysis for a date range from the delegator service at the configured
 * address and wraps the outcome in a Result. Failures are not thrown: the exception is logged
 * through LogError, and its message becomes a failed Result.
 */
using System;
using System.Threading.Tasks;
using telbezo.besa.Services;
using telbezo.besa.Model;
using System.Net.Http;
using Newtonsoft.Json;

namespace telbezo.besa.BesaResource
{
  public sealed class ResourceWebService : IResouceWebService
  {
    private readonly ITelbezoBesaSettingsProvider _settingsProvider;

    public ResourceWebService(ITelbezoBesaSettingsProvider settingsProvider)
    {
      _settingsProvider = settingsProvider;
    }

    public async Task<Result<BrAnalysisWsVo>> GetAnalysisAsync(string residentId, string startDate, string endDate)
    {
      try
      {
        var serviceInfo = _settingsProvider.GetBesaServiceInfo();
        var delegatorService = new Delegator4WSDelegatorService { Url = $"{serviceInfo.Address}/Delegator4" };
        var analysis = delegatorService.getAnalysis(residentId, startDate, endDate);
        return Result.Success(analysis);
      }
      catch (Exception ex)
      {

        ex.LogError();
        return Result.Failure<BrAnalysisWsVo>(ex.Message);
      }
    }
  }
}
