/*
 * Fetches the analysis for one resident between a start and an end date.
 */
using System.Threading.Tasks;
using telbezo.besa.Model;

namespace telbezo.besa.BesaResource
{
  public interface IResouceWebService
  {
    Task<Result<BrAnalysisWsVo>> GetAnalysisAsync(string residentId, string startDate, string endDate);
  }
}
