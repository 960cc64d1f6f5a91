/*
 * Per-senior interface bookkeeping: lookups between senior and resident IDs, a pending new
 * resident ID that can be cleared, and exchange and suspension dates. Only the resource exchange
 * date setter accepts null, and only the suspension getter can return null.
 */
using System;
using System.Threading.Tasks;

namespace telbezo.besa.Services
{
  public interface IDataInterfaceInformationProvider
  {
    Task<string> GetResidentId(int seniorId, bool checkSuccess);

    Task<string> GetNewResidentId(int seniorId);

    Task ResetResidentId(int seniorID);

    Task<int> GetSeniorId(string residentId);

    Task<DateTime> GetDateExchangeResident(int seniorId);

    Task<DateTime> GetDateExchangeRessource(int seniorId);

    Task<DateTime> GetDateExchangeCaredata(int seniorId);

    Task<DateTime?> GetDateSuspendPatientImport(int seniorId);

    Task SetDateExchangeResident(int seniorId, DateTime date);

    Task SetDateExchangeRessource(int seniorId, DateTime? date);

    Task SetDateExchangeCaredata(int seniorId, DateTime date);

    Task SetDateSuspendPatientImport(int seniorId, DateTime date);
  }
}
