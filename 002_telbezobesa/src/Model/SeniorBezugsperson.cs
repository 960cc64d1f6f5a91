/*
 * A contact person of a senior, keyed by SeniorID and BPersonID, with relation, name, address,
 * phone, mail, fax and notes. Unlike Partner, it has no relation dates.
 */
namespace telbezo.besa.Model
{
    public class SeniorBezugsperson
    {
        public int SeniorID { get; set; }
        public int BPersonID { get; set; }
        public string Beziehung { get; set; }
        public string Nachname { get; set; }
        public string Vorname { get; set; }
        public string Anrede { get; set; }
        public string Anschrift { get; set; }
        public string Postleitzahl { get; set; }
        public string Ort { get; set; }
        public string Land { get; set; }
        public string Telefon { get; set; }
        public string Handy { get; set; }
        public string Mail { get; set; }
        public string Fax { get; set; }
        public string Notizen { get; set; }
    }
}
