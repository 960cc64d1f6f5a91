/*
 * Fetches a senior's care reasons from BESA and hands them to the repository's UpdateAsync.
 */
using System;
using System.Threading.Tasks;
using telbezo.besa.Model;
using telbezo.besa.bravizo;

namespace telbezo.besa.Services
{
    public class CareReasonUpdater
    {
        private readonly BesaCareReasonsProvider _crProvider;
        private readonly ICareReasonRepository _crRepository;

        public CareReasonUpdater(BesaCareReasonsProvider crProvider, ICareReasonRepository crRepository)
        {
            _crProvider = crProvider;
            _crRepository = crRepository;
        }

        public async Task UpdateAsync(int seniorId)
        {
            var besaResult = await _crProvider.GetAsync(seniorId);

            // On a non-zero error code nothing is written, and the caller gets no signal because
            // the task still completes normally.
            if(besaResult.ErrorCode == 0)
            {
                await _crRepository.UpdateAsync(besaResult.Value);
            }
        }
    }
}
