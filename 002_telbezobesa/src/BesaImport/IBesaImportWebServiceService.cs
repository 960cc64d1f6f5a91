/*
 * Import calls for residents and partners, each returning a long from the service.
 */
namespace telbezo.besa.BesaImport
{
  public interface IBesaImportWebServiceService
  {
    long importResident(BesaImportResidentForWsVo resident);

    long importPartner(BesaImportPartnerForWsVo partner);
  }
}
