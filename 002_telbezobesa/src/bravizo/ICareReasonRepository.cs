/*
 * Reads a senior's care reasons and writes a set back, returning an int.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using telbezo.besa.Model;

namespace telbezo.besa.bravizo
{
  public interface ICareReasonRepository
  {
    Task<IEnumerable<CareReason>> GetAsync(int seniorID);

    Task<int> UpdateAsync(IEnumerable<CareReason> entries);
  }
}
