/*
 * Wraps another IResouceWebService in a read-through cache for analysis lookups. GetAnalysisAsync
 * asks the cache handler first, under a key from CreateKey(residentId, startDate, endDate). It
 * calls the wrapped service only on a miss. Both helpers build the key the same way, so the three
 * arguments together identify one entry. A null cache handler turns both helpers into no-ops.
 */
using System;
using System.Threading.Tasks;
using telbezo.besa.Model;
using Provision.Interfaces;

namespace telbezo.besa.BesaResource
{
    public class CachedResourceWebService : IResouceWebService
    {
        private readonly IResouceWebService _master;
        private readonly ICacheHandler _cacheHandler;

        public CachedResourceWebService(IResouceWebService master, ICacheHandler cacheHandler)
        {
            _master = master;
            _cacheHandler = cacheHandler;
        }

        public async Task<Result<BrAnalysisWsVo>> GetAnalysisAsync(string residentId, string startDate, string endDate)
        {
            // Null here means a cache miss or no cache handler; a hit is returned as stored, even
            // with a null Value.
            var result = await GetFromCache(residentId, startDate, endDate);
            if (result == null)
            {
                result = await _master.GetAnalysisAsync(residentId, startDate, endDate);
                // Only results with ErrorCode 0 are stored, so codes such as 1 or 99 are fetched
                // from the wrapped service again on every call.
                if (result != null && result.ErrorCode == 0)
                {
                    await CacheResult(residentId, startDate, endDate, result);
                }
            }
            return result;
        }

        private async Task CacheResult(string residentId, string startDate, string endDate, Result<BrAnalysisWsVo> result)
        {
            if (_cacheHandler != null)
            {
                string cacheKey = _cacheHandler.CreateKey(residentId, startDate, endDate);
                await _cacheHandler.AddOrUpdate(cacheKey, result);
            }
        }

        private async Task<Result<BrAnalysisWsVo>> GetFromCache(string residentId, string startDate, string endDate)
        {
            Result<BrAnalysisWsVo> result = null;
            if (_cacheHandler != null)
            {
                string cacheKey = _cacheHandler.CreateKey(residentId, startDate, endDate);
                var cacheItem = await _cacheHandler.Get<Result<BrAnalysisWsVo>>(cacheKey);
                // HasValue separates a miss from a hit.
                if (cacheItem.HasValue)
                {
                    result = cacheItem.Value;
                }
            }
            return result;
        }
    }
}
