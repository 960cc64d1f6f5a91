/*
 * Hands out an import client configured from the current settings.
 */
namespace telbezo.besa.BesaImport
{
  public interface IBesaImportWebServiceProvider
  {
    IBesaImportWebServiceService Resolve();
  }
}
