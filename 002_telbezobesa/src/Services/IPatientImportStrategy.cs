/*
 * Patient import for one senior, with change and suspension checks; daysToSuspend defaults to 5.
 */
using System.Threading.Tasks;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
  public interface IPatientImportStrategy
  {
    Task<Result<bool>> Import(int seniorId);

    Task<bool> IsChanged(int seniorId);

    Task<bool> IsSuspended(int seniorId, int daysToSuspend = 5);
  }
}
