/*
 * Address, user and password of the BESA web service, as GetBesaServiceInfo returns them.
 */
namespace telbezo.besa.Model
{
    public class ServiceInfo
    {
        public string Address { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
