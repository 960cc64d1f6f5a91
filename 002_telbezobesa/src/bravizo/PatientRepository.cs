/*
 * Reads patient data from the SQL database through Dapper and builds Patient objects from it. For
 * a batch of senior IDs it runs one query each for master data, current occupancy and address, and
 * joins the rows in memory by SeniorID. PatientFactory then builds each patient, and it adds
 * relatives only when the partner-update setting is on. The resident ID is attached last. A
 * separate query finds the latest change time of a senior's data across several tables, and a
 * scalar call checks that the database connection works.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using telbezo.besa.Model;
using telbezo.besa.Services;

namespace telbezo.besa.bravizo
{
    public class PatientRepository : IPatientRepository
    {
        private readonly ISqlConnectionProvider _connectionProvider;

        private readonly IDataInterfaceInformationProvider _patientIDProvider;

        private readonly ITelbezoBesaSettingsProvider _settingsProvider;

        public PatientRepository(ISqlConnectionProvider connectionProvider, IDataInterfaceInformationProvider patientIDProvider, ITelbezoBesaSettingsProvider settingsProvider)
        {
            _connectionProvider = connectionProvider;
            _patientIDProvider = patientIDProvider;
            _settingsProvider = settingsProvider;
        }

        /// <summary>
        /// Returns null when the senior is missing, or when it lacks an occupancy row or an address
        /// row.
        /// </summary>
        public async Task<Patient> WithIdAsync(int seniorId)
        {
            return (await WithIdAsync(new[] { seniorId })).FirstOrDefault();
        }

        public async Task<IEnumerable<Patient>> WithIdAsync(IEnumerable<int> seniorIds)
        {
            var result = new List<Patient>();
            // Returning early avoids building an empty `IN ()` list, which would be invalid SQL.
            if (!seniorIds.Any())
            {
                return result;
            }
            // The settings are read once and serve both the factory and the partner check for
            // every senior in the batch.
            var settings = _settingsProvider.GetTelbezoBesaSettings();
            var isPartnerUpdatesEnabled = settings.IsPartnerUpdateEnabled;
            var connection = _connectionProvider.GetConnection();
            var seniorStammdaten = await GetSeniorStammdaten(connection, seniorIds);
            var seniorBelegung = await GetSeniorBelegungen(connection, seniorIds);
            var seniorAdresse = await GetSeniorAdressen(connection, seniorIds);
            var factory = new PatientFactory(settings);
            foreach (var s in seniorStammdaten)
            {
                // If a query yields several rows for a senior, only the first one is used.
                var b = seniorBelegung.Where(x => x.SeniorID == s.SeniorID).FirstOrDefault();
                var a = seniorAdresse.Where(x => x.SeniorID == s.SeniorID).FirstOrDefault();
                // A senior without both an occupancy row and an address row is skipped, so the
                // result can hold fewer patients than the IDs requested.
                if (a != null && b != null)
                {
                    var patient = factory.Create(s, b, a);
                    if (isPartnerUpdatesEnabled)
                    {
                        // This runs one extra query per built patient, inside the loop.
                        var bezugspersonen = await GetSeniorBezugspersonen(connection, s.SeniorID);
                        factory.AddPartners(patient, bezugspersonen);
                    }

                    patient.ResidentID = await _patientIDProvider.GetResidentId(s.SeniorID, false);
                    result.Add(patient);
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the latest timestamp from name changes in tblLog2, tblSenior1, selected tblSenior2
        /// fields, occupancies, relations, and reference persons and their contacts. MAX ignores
        /// NULLs, so a branch without rows adds nothing, and the result is NULL only when every
        /// branch is empty.
        /// </summary>
        public async Task<DateTime> GetLastChangeAsync(int seniorId)
        {
            var command = new CommandDefinition(@"
SELECT MAX(q.dtm) AS letzteÄnderung FROM 
(
    SELECT MAX(LogDate) AS dtm FROM tblLog2 WHERE TableName = 'tblSenior' 
		AND ColName IN ('Nachname','Vorname') AND ID = @SeniorID
    UNION 
    SELECT MAX(letzteÄnderung) AS dtm FROM tblSenior1 WHERE SeniorID = @SeniorID
    UNION 
	SELECT MAX(EintragAm) AS dtm FROM tblSenior2 WHERE SeniorID = @SeniorID
		AND ctlName IN ('Religion', 'Konfession', 'ReligionAndere', 'Familienstand', 'Wohnform', 'KrankenhausVorAufnahme', 'NachsorgeeinrichtungVorAufnahme')
	UNION
    SELECT MAX(letzteÄnderung) AS dtm FROM tblSeniorBelegung WHERE SeniorID = @SeniorID
    UNION
	SELECT MAX(letzteÄnderung) AS dtm FROM tblSeniorBezugspersonen WHERE SeniorID = @SeniorID
    UNION 
	SELECT MAX(b.letzteÄnderung) AS dtm FROM tblBezugspersonen b 
		INNER JOIN tblSeniorBezugspersonen sb ON b.BPersonID = sb.BPersonID WHERE sb.SeniorID = @SeniorID
    UNION 
	SELECT MAX(bk.letzteÄnderung) AS dtm FROM tblBezugspersonKontakt bk
		INNER JOIN tblSeniorBezugspersonen sb ON bk.BPersonID = sb.BPersonID WHERE sb.SeniorID = @SeniorID
) q", new { SeniorID = seniorId });
            // Querying as DateTime? lets a NULL aggregate come through as null instead of failing.
            var result = (await _connectionProvider.GetConnection().QueryAsync<DateTime?>(command)).FirstOrDefault();
            if (result.HasValue)
            {
                return result.Value;
            }

            // Falls back to today when the query returns no row or NULL.
            return DateTime.Today;
        }

        /// <summary>
        /// Returns true only if the scalar function returns a value above 0. An exception is logged
        /// and gives false.
        /// </summary>
        public async Task<bool> CheckConnection()
        {
            var connected = false;
            try
            {
                connected = (await _connectionProvider.GetConnection()
                    .QueryAsync<int>("SELECT dbo.tdGetCurPflegerID()")).FirstOrDefault() > 0;
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Fehler bei der Verbindung zur Telbezo-Datenbank.");
                connected = false;
            }

            return connected;
        }

        /// <summary>
        /// The inner join keeps only seniors that have a tblSenior1 row. Each correlated subquery
        /// refers to the outer alias s. Nationality is mapped to a tblLand code by matching
        /// Bezeichnung with LIKE.
        /// </summary>
        private Task<IEnumerable<SeniorStammdaten>> GetSeniorStammdaten(SqlConnection connection, IEnumerable<int> seniorIds)
        {
            // Only takes non-empty values valid today. The ascending ORDER BY gives 'Religion' the
            // key 1 and the other fields 0, so Konfession or ReligionAndere is preferred when
            // present.
            var religionQuery = @"
SELECT TOP 1 s2.WertText FROM tblSenior2 s2 
WHERE s2.ctlName IN ('Religion', 'Konfession', 'ReligionAndere')
	AND LEN(COALESCE(s2.WertText,'')) > 0 AND GETDATE() between s2.vonDatum and s2.bisDatum
	AND s2.SeniorID = s.SeniorID
ORDER BY CASE WHEN s2.ctlName Like 'Religion' THEN 1 ELSE 0 END";
            // Takes one non-empty Familienstand value valid today. There is no ORDER BY, so the
            // order among several matches is not specified.
            var famStatusQuer = @"
SELECT TOP 1 s2.WertText FROM tblSenior2 s2 
WHERE s2.ctlName IN ('Familienstand')
	AND LEN(COALESCE(s2.WertText,'')) > 0 AND GETDATE() between s2.vonDatum and s2.bisDatum
	AND s2.SeniorID = s.SeniorID";
            // Hospital and aftercare facility before admission count only with value 'Ja'; hospital
            // wins, then aftercare facility, else Wohnform and its WertText is returned.
            var aufnahmeVonQuery = @"
SELECT TOP 1
	CASE WHEN s2.ctlName like 'KrankenhausVorAufnahme' THEN 'Krankenhaus'
		WHEN s2.ctlName like 'NachsorgeeinrichtungVorAufnahme' THEN 'Nachsorgeeinrichtung'
		ELSE WertText END AS AufnahmeVon
FROM tblSenior2 s2
WHERE s2.ctlName IN ('KrankenhausVorAufnahme', 'NachsorgeeinrichtungVorAufnahme', 'Wohnform') 
	AND (s2.ctlName like 'Wohnform' OR s2.WertText LIKE 'Ja')
	AND GETDATE() between s2.vonDatum and s2.bisDatum 
	AND s2.SeniorID = s.SeniorID
ORDER BY CASE WHEN s2.ctlName like 'KrankenhausVorAufnahme' AND s2.WertText LIKE 'Ja' THEN 1
	WHEN s2.ctlName like 'NachsorgeeinrichtungVorAufnahme' AND s2.WertText LIKE 'Ja' THEN 2
	ELSE 3 END, CASE WHEN s2.ctlName like 'Wohnform' THEN 0 ELSE 1 END";
            // The IDs are inlined as a comma list. For example, the IDs 3 and 7 become `IN (3,7)`.
            var query = $@"
SELECT s.SeniorID, s.Nachname, s.Vorname, s1.Versicherung1, s1.VNummer1, s1.Versicherung2, s1.VNummer2,
	s1.Geburtsdatum, s1.Geschlecht, s1.GeburtsOrt, s1.vorherOrt,
    (SELECT TOP 1 Land FROM tblLand WHERE Bezeichnung LIKE s1.Staatsangehörigkeit) AS StaatsangehörigkeitKürzel,
    ({religionQuery}) AS Religion,
    ({famStatusQuer}) AS Familienstand,
    ({aufnahmeVonQuery}) AS AufnahmeVon
FROM tblSenior s 
INNER JOIN tblSenior1 s1 ON s.SeniorID = s1.SeniorID
WHERE s.SeniorID IN ({string.Join(",", seniorIds)})";
            return connection.QueryAsync<SeniorStammdaten>(query);
        }

        private Task<IEnumerable<SeniorBelegung>> GetSeniorBelegungen(SqlConnection connection, IEnumerable<int> seniorIds)
        {
            // Selects the highest admission number per senior among rows that have status bit 1
            // set, are in non-imaginary rooms, and start no later than seven days from now.
            string aufnahmeNummerQuery = $@"
--Aufnahmenummer pro SeniorID
SELECT sb.SeniorID, MAX(sb.Nummer) AS Nummer
FROM tblSeniorBelegung sb
INNER JOIN tblZimmer z ON z.Zimmer = sb.Zimmer and z.imaginaer = 0 
WHERE sb.Status & 1 = 1 AND sb.vonDatum <= DATEADD(day, 7, GETDATE())
	AND sb.SeniorID IN ({string.Join(",", seniorIds)})
GROUP BY sb.SeniorID";
            // Gives the span of that admission: the earliest vonDatum and the latest bisDatum
            // across its occupancy rows.
            string vonBisQuery = $@"
--Beginn und Ende der Aufnahme
SELECT sb1.SeniorID, MIN(sb1.vonDatum) as vonDatum, MAX(sb1.bisDatum) as bisDatum
FROM tblSeniorBelegung sb1
INNER JOIN tblZimmer z1 ON z1.Zimmer = sb1.Zimmer and z1.imaginaer = 0
INNER JOIN ({aufnahmeNummerQuery}) sbNr on sb1.SeniorID = sbNr.SeniorID and sb1.Nummer = sbNr.Nummer
WHERE sb1.Status & 1 = 1
GROUP BY sb1.SeniorID";
            // Joining on bisDatum picks the occupancy segment that ends the admission, so its
            // station, room and discharge reason are returned. bisDatumAndereAufnahmeart holds the
            // latest end of segments in that admission whose discharge reason matches
            // '%andere%Aufnahmeart%'.
            var query = $@"
SELECT sb2.SeniorID, sb2.Nummer, sb2.AufnahmeArt, sbVonBis.vonDatum, 
	z2.Station, sb2.Zimmer,
	sbVonBis.bisDatum, sb2.GrundEntlassung,
    (SELECT max(bisDatum) FROM tblSeniorBelegung sb3 
		    WHERE sb3.SeniorID = sb2.SeniorID AND sb3.Nummer = sb2.Nummer
		    AND sb3.Status & 1 = 1 AND sb3.GrundEntlassung LIKE '%andere%Aufnahmeart%'
		    ) AS bisDatumAndereAufnahmeart
FROM tblSeniorBelegung sb2
INNER JOIN tblZimmer z2 ON z2.Zimmer = sb2.Zimmer and z2.imaginaer = 0
INNER JOIN ({vonBisQuery}) sbVonBis ON sbVonBis.SeniorID = sb2.SeniorID AND sbVonBis.bisDatum = sb2.bisDatum
WHERE sb2.Status & 1 = 1";
            return connection.QueryAsync<SeniorBelegung>(query);
        }

        /// <summary>
        /// Uses the lowest BPersonID among relations whose Beziehung contains 'Adresse'. For the
        /// phone, entries with 'Telefon' come first, then the rest alphabetically by Bezeichnung.
        /// </summary>
        private Task<IEnumerable<SeniorAdresse>> GetSeniorAdressen(SqlConnection connection, IEnumerable<int> seniorIds)
        {
            var query = $@"
SELECT q.SeniorID, b.Anrede, b.Anschrift, b.Postleitzahl, b.Ort, b.Land,
	(SELECT TOP 1 Kontakt FROM tblBezugspersonKontakt bk
		WHERE bk.BPersonID = b.BPersonID
			AND (Bezeichnung like '%telefon%' OR Bezeichnung like '%handy%' OR Bezeichnung like '%mobil%' OR Bezeichnung like '%natel%')
		ORDER BY CASE WHEN Bezeichnung like '%Telefon%' THEN 0 ELSE 1 END, Bezeichnung
	) AS Telefon
FROM tblBezugspersonen b
INNER JOIN 
	(SELECT sb.SeniorID, min(BPersonID) as BPersonID FROM tblSeniorBezugspersonen sb
		WHERE sb.Beziehung like '%Adresse%' AND sb.SeniorID IN ({string.Join(",", seniorIds)})
		GROUP BY sb.SeniorID
	) q ON q.BPersonID = b.BPersonID
";
            return connection.QueryAsync<SeniorAdresse>(query);
        }

        /// <summary>
        /// Returns every relation except address ones. Telefon prefers descriptions without a '2'.
        /// Handy also accepts 'telefon…2' entries. Mail and Fax take any matching contact.
        /// </summary>
        private Task<IEnumerable<SeniorBezugsperson>> GetSeniorBezugspersonen(SqlConnection connection, int seniorId)
        {
            var command = new CommandDefinition(@"
SELECT sb.SeniorID, b.BPersonID,  sb.Beziehung, 
	b.Nachname, b.Vorname, b.Anrede, b.Anschrift, b.Postleitzahl, b.Ort, b.Land,
	(SELECT TOP 1 Kontakt FROM tblBezugspersonKontakt bk
        WHERE bk.BPersonID = b.BPersonID
            AND(Bezeichnung like '%telefon%')
        ORDER BY CASE WHEN Bezeichnung like '%2%' THEN 1 ELSE 0 END, Bezeichnung
	) AS Telefon,
    (SELECT TOP 1 Kontakt FROM tblBezugspersonKontakt bk
        WHERE bk.BPersonID = b.BPersonID
            AND(Bezeichnung like '%handy%' OR Bezeichnung like '%mobil%' OR Bezeichnung like '%natel%'
                    OR Bezeichnung like '%telefon%2%')--bei Importschnittstellen ist telefon 2 oft das Handy
	) AS Handy,
    (SELECT TOP 1 Kontakt FROM tblBezugspersonKontakt bk
        WHERE bk.BPersonID = b.BPersonID
            AND(Bezeichnung like '%mail%')
	) AS Mail,
    (SELECT TOP 1 Kontakt FROM tblBezugspersonKontakt bk
        WHERE bk.BPersonID = b.BPersonID
            AND(Bezeichnung like '%fax%')
	) AS Fax,
    b.Notizen
FROM tblBezugspersonen b
INNER JOIN tblSeniorBezugspersonen sb ON b.BPersonID = sb.BPersonID
WHERE sb.Beziehung not like '%Adresse%' AND sb.SeniorID = @SeniorID
", new { SeniorID = seniorId });
            return connection.QueryAsync<SeniorBezugsperson>(command);
        }
    }
}
