/*
 * Prepares the test database and the program's settings for the tests: App rewrites the settings
 * file and builds the pipeline, Senior rebuilds one senior's rows from nothing, Link adds the link
 * row an earlier export would leave, and Execute and Query run SQL with Dapper. Every call opens
 * its own connection, so the helpers share no state except the database and the settings file.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Newtonsoft.Json.Linq;
using telbezo.besa.Services;

namespace telbezo.besa.Tests
{
    /// <summary>
    /// The care-documentation database behind the SQL Server stand-in (port 14330, started by
    /// .ci/run) and the assessment service stand-in (port 18089, data tests/analyses.json).
    /// </summary>
    public static class Td45
    {
        public const string Address = "Data Source=127.0.0.1,14330;Initial Catalog=td45";
        public const string BesaAddress = "http://127.0.0.1:18089/services";

        /// <summary>
        /// Points the program at both stand-ins as the settings page does, sets the other settings
        /// and builds the program's pipeline.
        /// </summary>
        public static Func<IDictionary<string, object>, Task> App(object settings = null, string password = "telbezo", string besaPassword = "besa")
        {
            // Deleting the file first means the provider's calls and the merge below start from no
            // earlier settings.
            Web.WriteSettings(".tdbesasettings", null);
            var provider = new TelbezoBesaSettingsProvider();
            provider.SetTd45ConnectionString($"{Address};User ID=telbezo;Password={password}");
            provider.SetBesaServiceInfo(new Model.ServiceInfo { Address = BesaAddress, User = "besa", Password = besaPassword });
            // Reads the file back after the provider calls and sets InstitutionId to heim1 before
            // the merge, so a caller's object can replace it (the tests pass heim2 or an empty
            // string).
            var file = JObject.Parse(Web.ReadSettings(".tdbesasettings"));
            file["InstitutionId"] = "heim1";
            // A null settings argument merges an empty object and adds nothing; properties of an
            // anonymous object replace values of the same name.
            file.Merge(JObject.FromObject(settings ?? new object()));
            Web.WriteSettings(".tdbesasettings", file.ToString());
            return Middleware.GetAppFunc(new ServiceConfiguration());
        }

        /// <summary>
        /// Always logs in with the fixed test credentials, whatever password App was given, and
        /// returns Dapper's count of affected rows.
        /// </summary>
        public static int Execute(string sql, object param = null)
        {
            using (var connection = new SqlConnection(Address + ";User ID=telbezo;Password=telbezo"))
                return connection.Execute(sql, param);
        }

        /// <summary>
        /// The list is filled before the connection is disposed, so callers can index it and count
        /// it freely.
        /// </summary>
        public static List<T> Query<T>(string sql, object param = null)
        {
            using (var connection = new SqlConnection(Address + ";User ID=telbezo;Password=telbezo"))
                return connection.Query<T>(sql, param).ToList();
        }

        /// <summary>
        /// Null both when there is no link row and when the row has no date; two rows for one id
        /// would make SingleOrDefault throw.
        /// </summary>
        public static DateTime? ResidentSuccessDate(int id) => Query<DateTime?>("SELECT ResidentSuccessDate FROM tblSeniorBESA5 WHERE SeniorID = @id", new { id }).SingleOrDefault();

        /// <summary>
        /// A senior with master data, a stay in a room and an address; a daughter as contact
        /// person. Whatever the database held for this id before is removed.
        /// </summary>
        public static void Senior(int id, string aufnahmeArt = "Dauerpflege", bool birthDate = true, DateTime? entry = null, DateTime? exit = null, string seniorenNummer = null)
        {
            // Table names come only from this fixed array, so interpolating them into the SQL
            // involves no outside input.
            foreach (var table in new[] { "tblSenior", "tblSenior1", "tblSenior2", "tblSeniorBelegung", "tblSeniorBezugspersonen", "tblSeniorBESA5", "tblDiagnose", "tblSeniorBESALeistung" })
                Execute($"DELETE FROM {table} WHERE SeniorID = @id", new { id });
            Execute("DELETE FROM tblLog2 WHERE ID = @id", new { id });
            // Contact ids are derived from the senior id: 7100 gives 71000 and 71001, and the room
            // Z7100.
            Execute("DELETE FROM tblBezugspersonen WHERE BPersonID IN (@a, @b)", new { a = id * 10, b = id * 10 + 1 });
            Execute("DELETE FROM tblZimmer WHERE Zimmer = @room", new { room = "Z" + id });

            // The change date lies two days back, well before the hour-old exchange date that Link
            // writes.
            var changed = DateTime.Now.AddDays(-2);
            Execute("INSERT INTO tblSenior (SeniorID, Nachname, Vorname, SeniorenNummer) VALUES (@id, 'Muster', 'Anna', @seniorenNummer)", new { id, seniorenNummer });
            Execute("INSERT INTO tblSenior1 (SeniorID, Versicherung1, VNummer1, Geburtsdatum, Geschlecht, letzteÄnderung) VALUES (@id, 'AHV', '756.1', @birthDate, 'w', @changed)",
                new { id, birthDate = birthDate ? new DateTime(1940, 2, 3) : (DateTime?)null, changed });
            Execute("INSERT INTO tblZimmer (Zimmer, Station, imaginaer) VALUES (@room, 'Station A', 0)", new { room = "Z" + id });
            Execute("INSERT INTO tblSeniorBelegung (SeniorID, Nummer, Zimmer, Status, vonDatum, bisDatum, AufnahmeArt, letzteÄnderung) VALUES (@id, 1, @room, 1, @entry, @exit, @aufnahmeArt, @changed)",
                new { id, room = "Z" + id, entry = entry ?? new DateTime(2026, 1, 5), exit = exit ?? new DateTime(2099, 12, 31), aufnahmeArt, changed });
            Execute("INSERT INTO tblBezugspersonen (BPersonID, Nachname, Vorname, Anrede, Anschrift, Postleitzahl, Ort, Land, letzteÄnderung) VALUES (@a, 'Muster', 'Anna', 'Frau', 'Heimweg 1', '3000', 'Bern', 'CH', @changed), (@b, 'Muster', 'Eva', 'Frau', 'Gasse 2', '3001', 'Bern', 'CH', @changed)",
                new { a = id * 10, b = id * 10 + 1, changed });
            // The first contact row, with relation Adresse, holds the senior's own address, and
            // the second is the relative.
            Execute("INSERT INTO tblSeniorBezugspersonen (SeniorID, BPersonID, Beziehung, letzteÄnderung) VALUES (@id, @a, 'Adresse', @changed), (@id, @b, 'Tochter', @changed)",
                new { id, a = id * 10, b = id * 10 + 1, changed });
        }

        /// <summary>
        /// Links the senior as an earlier export would have: resident id "td" + id, exchanged an hour ago.
        /// </summary>
        public static void Link(int id)
        {
            Execute("INSERT INTO tblSeniorBESA5 (SeniorID, ResidentId, ResidentSuccessDate) VALUES (@id, @residentId, @date)", new { id, residentId = "td" + id, date = DateTime.Now.AddHours(-1) });
        }
    }
}
