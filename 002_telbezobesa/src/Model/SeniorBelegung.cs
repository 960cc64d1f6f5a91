/*
 * One stay of a senior, keyed by SeniorID and Nummer. Unlike bisDatumAndereAufnahmeart, bisDatum
 * is not nullable, so it always holds some date.
 */
using System;

namespace telbezo.besa.Model
{
    public class SeniorBelegung
    {
        public int SeniorID { get; set; }
        public int Nummer { get; set; }
        public string AufnahmeArt { get; set; }
        public DateTime vonDatum { get; set; }
        public string Station { get; set; }
        public string Zimmer { get; set; }
        public DateTime bisDatum { get; set; }
        public string GrundEntlassung { get; set; }
        public DateTime? bisDatumAndereAufnahmeart { get; set; }
    }
}
