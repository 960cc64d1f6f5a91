/*
 * Loads the Besa measures recorded for one senior.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using telbezo.besa.Model;

namespace telbezo.besa.bravizo
{
  public interface ICareImportRepository
  {
    Task<IEnumerable<BesaMeasure>> GetBesaMeasures(int SeniorId);
  }
}
