/*
 * Reads the ResidentId prefix and source from settings once, at construction. It falls back to
 * "td" and "SeniorID" when no settings provider is given or a value is empty, and later settings
 * changes are not seen.
 */
namespace telbezo.besa.Services
{
    public class ResidentIdProvider
    {
        public ResidentIdProvider(ITelbezoBesaSettingsProvider settings)
        {
            var prefix = "";
            var source = "";
            if (settings != null)
            {
                prefix = settings.GetTelbezoBesaSettings().ResidentIdPrefix;
                source = settings.GetTelbezoBesaSettings().ResidentIdSource;
            }

            _prefix = string.IsNullOrEmpty(prefix) ? "td" : prefix;
            _source = string.IsNullOrEmpty(source) ? "SeniorID" : source;
        }

        private string _prefix;
        public string Prefix
        {
            get { return _prefix; }
        }

        private string _source;
        public string Source
        {
            get { return _source; }
        }
    }
}
