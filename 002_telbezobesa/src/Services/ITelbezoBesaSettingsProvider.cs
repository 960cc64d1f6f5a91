/*
 * Gets and sets the Td45 connection string and the Besa service info, and reads the combined
 * settings.
 */
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
  public interface ITelbezoBesaSettingsProvider
  {
    string GetTd45ConnectionString();

    void SetTd45ConnectionString(string cs);

    ServiceInfo GetBesaServiceInfo();

    void SetBesaServiceInfo(ServiceInfo info);

    TelbezoBesaSettings GetTelbezoBesaSettings();
  }
}
