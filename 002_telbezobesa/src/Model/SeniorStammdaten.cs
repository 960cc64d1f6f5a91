/*
 * Master data of one senior keyed by SeniorID, holding two insurer-and-number pairs side by side.
 * Geburtsdatum is nullable here, unlike Patient.BirthDate, so a missing birth date can be
 * represented.
 */
using System;

namespace telbezo.besa.Model
{
    public class SeniorStammdaten
    {
        public int SeniorID { get; set; }
        public string Nachname { get; set; }
        public string Vorname { get; set; }
        public string Versicherung1 { get; set; }
        public string VNummer1 { get; set; }
        public string Versicherung2 { get; set; }
        public string VNummer2 { get; set; }
        public DateTime? Geburtsdatum { get; set; }
        public string Geschlecht { get; set; }
        public string GeburtsOrt { get; set; }
        public string vorherOrt { get; set; }
        public string StaatsangehörigkeitKürzel { get; set; }
        public string Religion { get; set; }
        public string Familienstand { get; set; }
        public string AufnahmeVon { get; set; }
    }
}
