/*
 * Address and telephone of one senior, keyed by SeniorID; the field names are German as they
 * stand.
 */
namespace telbezo.besa.Model
{
    public class SeniorAdresse
    {
        public int SeniorID { get; set; }
        public string Anrede { get; set; }
        public string Anschrift { get; set; }
        public string Postleitzahl { get; set; }
        public string Ort { get; set; }
        public string Land { get; set; }
        public string Telefon { get; set; }
    }
}
