/*
 * Compares the care reasons BESA currently delivers for a senior with those stored locally, and
 * returns the pairs built by the comparer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using telbezo.besa.Model;
using telbezo.besa.bravizo;

namespace telbezo.besa.Services
{
    public class CareReasonCompareStrategy
    {
        private readonly BesaCareReasonsProvider _crProvider;
        private readonly ICareReasonRepository _crRepository;
        private readonly ICareReasonComparer _comparer;

        public CareReasonCompareStrategy(BesaCareReasonsProvider crProvider, ICareReasonRepository crRepository, ICareReasonComparer comparer)
        {
            _crProvider = crProvider;
            _crRepository = crRepository;
            _comparer = comparer;
        }

        public async Task<Result<IEnumerable<CareReasonTuple>>> GetDiffs(int seniorId)
        {
            var result = await _crProvider.GetAsync(seniorId);

            // A provider error is passed on as the error code alone, with Value left at its
            // default.
            if(result.ErrorCode != 0)
            {
                return new Result<IEnumerable<CareReasonTuple>>()
                {
                    ErrorCode = result.ErrorCode
                };
            }

            var besa = result.Value;

            IEnumerable<CareReasonTuple> diffs = null;

            // When BESA returns no reasons, the repository is not queried and Value stays null
            // rather than an empty sequence.
            if(besa.Any())
            {
                var existing = await _crRepository.GetAsync(seniorId);
                // BESA entries go first, so each tuple's Reason1 is the BESA side and Reason2 the
                // stored side.
                diffs = _comparer.GetTuples(besa, existing);
            }

            return new Result<IEnumerable<CareReasonTuple>>()
            {
                Value = diffs
            };
        }
    }
}
