/*
 * Loads host settings from the JSON file named in the constructor through the base provider. It
 * exposes the bindings and a ServiceConfiguration built from the stored values.
 */
using telbezo.besa.Services;

namespace telbezo.besa.suave
{
    public class TelbezoBesaHostSettingsProvider : SettingsProviderBase<TelbezoBesaHostSettings>
    {
        public TelbezoBesaHostSettingsProvider() : base("tdbesahostsettings.json")
        {
        }

        public Binding[] GetBindings()
        {
            var settings = GetSettings();
            // Null or empty bindings are replaced by one loopback binding on port 58009, which is
            // stored through SetSettings before being returned.
            if (settings.Bindings == null || settings.Bindings.Length == 0)
            {
                settings.Bindings = new[]
                {new Binding {Port = 58009, Address = "127.0.0.1"}};
                SetSettings(settings);
            }
            return settings.Bindings;
        }

        public ServiceConfiguration GetConfiguration()
        {
            var settings = GetSettings();
            // A new ServiceConfiguration is built on every call, copying the maintenance flag and
            // virtual path from the current settings.
            return new ServiceConfiguration
            {
                IsMaintanceMode = settings.IsMaintenanceMode,
                VirtualPath = settings.VirtualPath
            };
        }
    }
}
