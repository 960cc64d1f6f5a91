/*
 * Turns a senior's master data, occupancy and address records into a Patient, and attaches related
 * persons to it as partners. Create calls one Set...Properties method for each input that is not
 * null, and AddPartners is called separately on the result. Most coded fields come from matching
 * free German text against case-insensitive regular expressions in a fixed order. The first match
 * wins, and an empty or unmatched text leaves the field unchanged unless a default is named.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
    public class PatientFactory
    {
        private TelbezoBesaSettings _settings;

        public PatientFactory(TelbezoBesaSettings settings)
        {
            this._settings = settings;
        }

        /// <summary>
        /// Each null argument skips its group of properties, so a Patient built only from address
        /// data has no names or dates set.
        /// </summary>
        public Patient Create(SeniorStammdaten stammdaten, SeniorBelegung belegung, SeniorAdresse adresse)
        {
            Patient patient = new Patient();
            if (stammdaten != null)
            {
                SetStammdatenProperties(patient, stammdaten);
            }
            if (belegung != null)
            {
                SetBelegungProperties(patient, belegung);
            }
            if (adresse != null)
            {
                SetAdresseProperties(patient, adresse);
            }
            return patient;
        }

        /// <summary>
        /// Replaces patient.Partners with a new array built from every entry. A null sequence
        /// throws from the foreach.
        /// </summary>
        public void AddPartners(Patient patient, IEnumerable<SeniorBezugsperson> bezugspersonen)
        {
            List<Partner> partners = new List<Partner>();
            foreach (SeniorBezugsperson b in bezugspersonen)
            {
                Partner partner = new Partner();
                partner.PartnerID = b.BPersonID.ToString();
                // Type 5 is the default and stays unless one of the patterns below matches
                // Beziehung.
                partner.RelationType = 5;

                // 5 = Andere/Verwandte
                // 1 = Hausarzt
                if (!string.IsNullOrEmpty(b.Beziehung))
                {
                    // Order matters here: "Hausarzt" would also match the general doctor pattern,
                    // so it is tested first and gives 1. The second pattern has no anchor, so
                    // "Zahnärztin" gives 2.
                    if (Regex.Match(b.Beziehung, @"(haus[aä]rzt.*|bezugs[aä]rzt.*)", RegexOptions.IgnoreCase).Success)
                    {
                        partner.RelationType = 1;
                    }
                    else
                    if (Regex.Match(b.Beziehung, @"[aä]rzt.*", RegexOptions.IgnoreCase).Success)
                    {
                        partner.RelationType = 2;
                    }
                    else
                    if (Regex.Match(b.Beziehung, @"^versicher.*", RegexOptions.IgnoreCase).Success)
                    {
                        // The anchor keeps "Grundversicherung" out of this branch, so it reaches
                        // the next test and gives 4.
                        partner.RelationType = 3;
                    }
                    else
                    if (Regex.Match(b.Beziehung, @"^grundversicher.*", RegexOptions.IgnoreCase).Success)
                    {
                        partner.RelationType = 4;
                    }
                    else
                    if (Regex.Match(b.Beziehung, @"therapeut.*vertret.*", RegexOptions.IgnoreCase).Success)
                    {
                        partner.RelationType = 6;
                    }
                    else
                    if (Regex.Match(b.Beziehung, @"administrativ.*vertret.*", RegexOptions.IgnoreCase).Success)
                    {
                        partner.RelationType = 7;
                    }
                }
                partner.Name = b.Nachname;
                partner.Firstname = b.Vorname;
                // An Anrede other than Herr or Frau leaves Gender unset. Partners use "W" for
                // women, while patients get "F".
                if (string.Equals(b.Anrede, "herr", StringComparison.InvariantCultureIgnoreCase))
                {
                    partner.Gender = "M";
                }
                else if (string.Equals(b.Anrede, "frau", StringComparison.InvariantCultureIgnoreCase))
                {
                    partner.Gender = "W";
                }
                // Partner records carry no start date, so the minimum value is always sent.
                partner.RelationStart = DateTime.MinValue;
                partner.Street = b.Anschrift;
                partner.Postcode = b.Postleitzahl;
                partner.City = b.Ort;
                partner.Country = b.Land;
                partner.ProfessionalPhone = b.Telefon;
                partner.MobilePhone = b.Handy;
                partner.Email = b.Mail;
                partner.Fax = b.Fax;
                partner.Comment = b.Notizen;
                // Only partners of the catch-all type 5 keep the free-text relationship, with null
                // turned into an empty string.
                if (partner.RelationType == 5)
                {
                    partner.Relationship = b.Beziehung ?? string.Empty;
                }

                partners.Add(partner);
            }
            patient.Partners = partners.ToArray();
        }

        public void SetAdresseProperties(Patient patient, SeniorAdresse adresse)
        {
            // The salutation is copied unchanged, with no mapping to a gender.
            patient.Politeness = adresse.Anrede;
            patient.Street = adresse.Anschrift;
            patient.Postcode = adresse.Postleitzahl;
            patient.City = adresse.Ort;
            patient.Country = adresse.Land;
            patient.PhoneNumber = adresse.Telefon;
        }

        public void SetStammdatenProperties(Patient patient, SeniorStammdaten stammdaten)
        {
            patient.Lastname = stammdaten.Nachname;
            patient.Firstname = stammdaten.Vorname;

            // 20180322 Neue Logik: Wenn die 2. Versicherung wie AHV aussieht, dann die AHV-Nummer aus der zweiten Versicherung verwenden
            if (!string.IsNullOrEmpty(stammdaten.Versicherung2) && stammdaten.Versicherung2.ToLower().StartsWith("ahv"))
            {
                // ToLower makes "AHV" and "ahv" match alike; in every other case VNummer1 is used,
                // even when it is empty.
                patient.NumAVS = stammdaten.VNummer2;
            }
            else
            {
                patient.NumAVS = stammdaten.VNummer1;
            }

            // A missing birth date becomes DateTime.MinValue instead of null.
            patient.BirthDate = stammdaten.Geburtsdatum ?? DateTime.MinValue;
            if (!string.IsNullOrEmpty(stammdaten.Geschlecht))
            {
                // "m" or "M" gives "M"; any other non-empty value, "w" for example, gives "F"; an
                // empty value leaves Gender unset.
                patient.Gender = stammdaten.Geschlecht.ToLower() == "m" ? "M" : "F";
            }
            patient.BirthPlace = stammdaten.GeburtsOrt;
            patient.CityOfOrigin = stammdaten.vorherOrt;
            patient.Nationality = stammdaten.StaatsangehörigkeitKürzel;

            // 1 : Andere, 2 : Buddhaist, 3 : Catholic, 4 : Protestant, 5 : Hindu, 6 : Jew, 7 : Muslim, 8 : Orthodox / 9 : Without

            if (!string.IsNullOrEmpty(stammdaten.Religion))
            {
                // "Römisch-katholisch" matches the second alternative and gives 3; text that
                // matches none of the patterns leaves Religion at its default.
                if (Regex.Match(stammdaten.Religion, @"(^kath.*|^röm.*kath.*)", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 3;
                else if (Regex.Match(stammdaten.Religion, @"(^evang.*|^reform.*)", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 4;
                else if (Regex.Match(stammdaten.Religion, @"(^islam.*|^muslim.*)", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 7;
                else if (Regex.Match(stammdaten.Religion, @"^bud.*", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 2;
                else if (Regex.Match(stammdaten.Religion, @"^hind.*", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 5;
                else if (Regex.Match(stammdaten.Religion, @"^j[uü]d.*", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 6;
                else if (Regex.Match(stammdaten.Religion, @"^ort.*odox", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 8;
                else if (Regex.Match(stammdaten.Religion, @"(^keine.*|^ohne.*|^konfessionslos.*)", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 9;
                else if (Regex.Match(stammdaten.Religion, @"^ander.*", RegexOptions.IgnoreCase).Success)
                    patient.Religion = 1;

            }

            // 1 : Single / 2 : Divorced / 3 : Married / 4 : Separated / 5 : Alliance separated (partner)
            // 6 : Alliance registered (partner) / 7 : Separated Widowhood (Widowed)
            if (!string.IsNullOrEmpty(stammdaten.Familienstand))
            {
                // For "verheiratet, getrennt lebend" the negative lookahead blocks 3 and the
                // unanchored "getrennt" pattern gives 4. "Verwitwet" gives 7 because "witwe" may
                // match anywhere in the text.
                if (Regex.Match(stammdaten.Familienstand, @"^ledig.*", RegexOptions.IgnoreCase).Success)
                    patient.MaritalStatus = 1;
                else if (Regex.Match(stammdaten.Familienstand, @"(^geschieden.*|scheidung.*)", RegexOptions.IgnoreCase).Success)
                    patient.MaritalStatus = 2;
                else if (Regex.Match(stammdaten.Familienstand, @"^verheiratet(?!.*getrennt).*", RegexOptions.IgnoreCase).Success)
                    patient.MaritalStatus = 3;
                else if (Regex.Match(stammdaten.Familienstand, @"getrennt.*", RegexOptions.IgnoreCase).Success)
                    patient.MaritalStatus = 4;
                else if (Regex.Match(stammdaten.Familienstand, @"^aufgelöst.*Partner.*", RegexOptions.IgnoreCase).Success)
                    patient.MaritalStatus = 5;
                else if (Regex.Match(stammdaten.Familienstand, @"^eingetr.*Partner.*", RegexOptions.IgnoreCase).Success)
                    patient.MaritalStatus = 6;
                else if (Regex.Match(stammdaten.Familienstand, @"witwe.*", RegexOptions.IgnoreCase).Success)
                    patient.MaritalStatus = 7;
            }

            // 1 : Home, 2 : Nursing Home, 3 : Hospital, 4 : Rehabilitation / Assisted home, 5 : Other entries Home,
            // 6 : Other Entries Hospital

            if (!string.IsNullOrEmpty(stammdaten.AufnahmeVon))
            {
                // Senior and assisted-living origins share code 4 with aftercare facilities, and
                // any other non-empty text gives 6.
                if (Regex.Match(stammdaten.AufnahmeVon, @"^Krankenhaus.*", RegexOptions.IgnoreCase).Success)
                    patient.ComingFrom = 3;
                else if (Regex.Match(stammdaten.AufnahmeVon, @"^Nachsorgeeinrichtung.*", RegexOptions.IgnoreCase).Success)
                    patient.ComingFrom = 4;
                else if (Regex.Match(stammdaten.AufnahmeVon, @"^Zuhause.*", RegexOptions.IgnoreCase).Success)
                    patient.ComingFrom = 1;
                else if (Regex.Match(stammdaten.AufnahmeVon, @"(^Senior.*|^Betreut.*)", RegexOptions.IgnoreCase).Success)
                    patient.ComingFrom = 4;
                else if (Regex.Match(stammdaten.AufnahmeVon, @"^Pflegeheim.*", RegexOptions.IgnoreCase).Success)
                    patient.ComingFrom = 2;
                else
                    patient.ComingFrom = 6;
            }
        }

        public void SetBelegungProperties(Patient patient, SeniorBelegung belegung)
        {
            patient.Unit = belegung.Station;
            patient.Room = belegung.Zimmer;

            // 26.05.2018: Eintrittsdatum sollte um 18:00 Uhr am Eintrittstag liegen
            // 03.07.2018: Sonderfall berücksichtigen, bei dem das "Aufnahme am" um 00:59:59 des Startdatums liegt (x:59:59 ist ein Indiz für anderer Aufnahmeart endet am)
            patient.EntryDate = belegung.vonDatum.Date + new TimeSpan(18, 0, 0);
            // Wir prüfen, ob ein abweichendes Aufnahme-Datum in der BESA vorliegt. Wenn ja, dann plus eine Minute für das "because only dates are preserved in telbezo.besa, not hours or minutes"
            if (belegung.bisDatumAndereAufnahmeart.HasValue)
            {
                // Example: vonDatum at 00:00 and bisDatumAndereAufnahmeart at 00:59:59 give
                // 01:00:59, which replaces the 18:00 entry time only if it lies strictly after
                // vonDatum and before bisDatum.
                var altDate = belegung.bisDatumAndereAufnahmeart.Value.AddMinutes(1);
                if (altDate > belegung.vonDatum && altDate < belegung.bisDatum)
                {
                    patient.EntryDate = altDate;
                }
            }

            // GetStayType gives 0 for empty or unrecognised text.
            int stayType = GetStayType(belegung.AufnahmeArt);
            // The occupancy number and the stay type are packed into one id: Nummer 3 with
            // "Kurzzeitpflege" (type 1) gives 301, and an unrecognised type gives 300.
            int stayPeriod = belegung.Nummer * 100 + stayType;

            patient.StayType = stayType;
            patient.StayPeriodId = stayPeriod.ToString();

            // The exit is set to noon only for end dates before the year 2077; later years leave
            // ExitDate and Destination unset.
            if (belegung.bisDatum.Year < 2077)
            {
                patient.ExitDate = belegung.bisDatum.Date + new TimeSpan(12, 0, 0);
                if (!string.IsNullOrEmpty(belegung.GrundEntlassung))
                {
                    // "Verstorben" and "gestorben" give 5 and "Entlassung" gives 6; any other
                    // reason leaves Destination unset.
                    if (Regex.Match(belegung.GrundEntlassung, @"^(ver|ge)storben.*", RegexOptions.IgnoreCase).Success)
                        patient.Destination = 5;
                    else if (Regex.Match(belegung.GrundEntlassung, @"^Entlass.*", RegexOptions.IgnoreCase).Success)
                        patient.Destination = 6;
                }
            }
        }

        private int GetStayType(string aufnahmeart)
        {
            int stayType = 0;

            // 1 : Short stay, 2 : Temporary home, 4 : Day Care, 6 : Long Stay, 9 : Other, 10 : Mobile Service
            if (!string.IsNullOrEmpty(aufnahmeart))
            {
                if (Regex.Match(aufnahmeart, @"(^Kurzzeit.*|^Kurzaufent.*|^Ferien.*)", RegexOptions.IgnoreCase).Success)
                    stayType = 1;
                else if (Regex.Match(aufnahmeart, @"(^Betreut.*Wohn.*|^Senioren.*)", RegexOptions.IgnoreCase).Success)
                    stayType = 2;
                else if (Regex.Match(aufnahmeart, @"(^Tages(strukt|betreu|patient).*|^Nacht(strukt|betreu|patient).*)", RegexOptions.IgnoreCase).Success)
                    stayType = 4;
                else if (Regex.Match(aufnahmeart, @"(^Dauer.*|^Langzeit.*|^Heimbewohner.*)", RegexOptions.IgnoreCase).Success)
                    stayType = 6;
                if (Regex.Match(aufnahmeart, @"(^Urlaub.*|^Probe.*|^Übergang.*|^Überleitung.*|^Krankenhaus.*|^Krisen.*|Remobilisation|^Notübernachtung.*)", RegexOptions.IgnoreCase).Success)
                    stayType = 9;
                else if (Regex.Match(aufnahmeart, @"(^Spitex.*|^HKP.*|^Hauskrank.*|^Extern.*|^Mahlzeit.*|^Essen.*)", RegexOptions.IgnoreCase).Success)
                    stayType = 10;
            }
            return stayType;
        }
    }
}
