/*
 * Host settings: listening bindings, maintenance flag and virtual path, loaded from JSON.
 */
namespace telbezo.besa.suave
{
    public class TelbezoBesaHostSettings
    {
        public Binding[] Bindings { get; set; }

        public bool IsMaintenanceMode { get; set; }
        public string VirtualPath { get; set; }
    }
}
