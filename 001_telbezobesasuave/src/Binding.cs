/*
 * Describes one listening endpoint: IP address, port, and optional certificate file with password.
 */
namespace telbezo.besa.suave
{
    public class Binding
    {
        public ushort Port { get; set; }
        public string Address { get; set; }
        public string CertFile { get; set; }
        public string CertPwd { get; set; }
    }
}
