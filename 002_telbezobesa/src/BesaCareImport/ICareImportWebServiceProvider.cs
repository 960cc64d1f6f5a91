/*
 * Sends care data for one resident and institution and returns a long.
 */
namespace telbezo.besa.BesaCareImport
{
  public interface ICareImportWebServiceProvider
  {
    long ImportCareData(string residentId, string institutionId, CareDataImportForWsVo[] careData);
  }
}
