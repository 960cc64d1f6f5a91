/*
 * Drives the program's pages through its request pipeline against the test database and the
 * assessment service, and checks the HTML, redirects and database rows that result. Each test
 * first rebuilds its seniors with Td45.Senior, which deletes earlier rows for the id, so a rerun
 * starts clean. Td45.Link adds the existing link to the assessment service, and the Import helper
 * then confirms it. Every Td45.App call rewrites the one settings file beside the program, so
 * settings from an earlier call never carry over to a later one. Most checks look for German page
 * text or for the action of an HTML form.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace telbezo.besa.Tests
{
    /// <summary>
    /// The resident export, the care reasons and the care measures, through the program's
    /// pipeline against both stand-ins.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Posts the import for an already linked senior and asserts that the answer is a redirect
        /// to that senior's care reason page; the tests call it after Td45.Link.
        /// </summary>
        private static async Task Import(Func<System.Collections.Generic.IDictionary<string, object>, Task> app, int id)
        {
            Assert.Equal($"http://localhost/cr/{id}", (await Web.Post(app, $"/cr/importPatient/{id}")).Location);
        }

        [Fact]
        public async Task Settings_show_the_service_version_or_fehler()
        {
            // With the default credentials the settings page shows the service's name and version
            // in green.
            Assert.Contains("<span style='font-size:150%;color:green'>AssessmentService stand-in 1.0</span>", (await Web.Get(Td45.App(), "/settings")).Body);
            // Only the service password differs, so the red status line and the echoed service
            // address come from the failed login alone.
            var wrong = (await Web.Get(Td45.App(besaPassword: "falsch"), "/settings")).Body;
            Assert.Contains("<p>Status: <span style='color:red'>fehler</span></p>\n<p>Adresse: http://127.0.0.1:18089/services</p>", wrong);
        }

        [Fact]
        public async Task Import_new_patient_creates_the_resident_id_and_exports_the_resident()
        {
            Td45.Senior(7100);
            Td45.Senior(7106, seniorenNummer: "S-7106");
            // One minute of slack, so a timestamp written at second precision still falls inside
            // the checked range.
            var before = DateTime.Now.AddMinutes(-1);
            // The resident id is the prefix followed by the SeniorID, so 7100 becomes T7100.
            var app = Td45.App(new { ResidentIdPrefix = "T", IsPartnerUpdateEnabled = true });
            Assert.Equal("http://localhost/cr/7100", (await Web.Post(app, "/cr/importNewPatient/7100")).Location);
            Assert.Equal(new[] { "T7100" }, Td45.Query<string>("SELECT ResidentId FROM tblSeniorBESA5 WHERE SeniorID = 7100"));
            Assert.InRange(Td45.ResidentSuccessDate(7100).Value, before, DateTime.Now);
            Assert.Contains("Keine abgeschlossene Erhebung", (await Web.Get(app, "/cr/7100")).Body);

            // App starts from a new settings file, so the prefix set above is gone and the id
            // comes from SeniorenNummer unchanged, giving S-7106.
            app = Td45.App(new { ResidentIdSource = "SeniorenNummer" });
            Assert.Equal("http://localhost/cr/7106", (await Web.Post(app, "/cr/importNewPatient/7106")).Location);
            Assert.Equal(new[] { "S-7106" }, Td45.Query<string>("SELECT ResidentId FROM tblSeniorBESA5 WHERE SeniorID = 7106"));
        }

        [Fact]
        public async Task Import_shows_the_message_for_each_refusal()
        {
            // Each senior meets one refusal: 7110 has a guest stay, 7111 leaves on the day it
            // enters, 7112 is linked under another institution, and 7113 is imported with an empty
            // InstitutionId.
            Td45.Senior(7110, aufnahmeArt: "Gast");
            Td45.Senior(7111, entry: new DateTime(2026, 1, 5), exit: new DateTime(2026, 1, 5));
            Td45.Senior(7112);
            Td45.Senior(7113);
            var app = Td45.App();
            var stayType = (await Web.Post(app, "/cr/importNewPatient/7110")).Body;
            Assert.Contains("Bei der aktuellen Belegung muss die Aufnahmeart angegeben werden.", stayType);
            // The refusal page has a retry form that GETs the same page and a suspend form.
            Assert.Contains("<form action='7110' method='get'>", stayType);
            Assert.Contains("<form action='suspend/7110' method='post'>", stayType);
            // A refused import leaves no row with a success date, so the lookup returns null.
            Assert.Null(Td45.ResidentSuccessDate(7110));
            Assert.Contains("Eventuell passt der Aufenthalt in BESA und die Belegung in TelbeZo nicht zusammen.", (await Web.Post(app, "/cr/importNewPatient/7111")).Body);

            await Web.Post(app, "/cr/importNewPatient/7112");
            // 7112 was linked under heim1; importing it while the settings name heim2 is refused,
            // and the page offers a reset form.
            var otherInstitution = (await Web.Post(Td45.App(new { InstitutionId = "heim2" }), "/cr/importPatient/7112")).Body;
            Assert.Contains("Fehler beim Zuordnen. Sie müssen die Verknüpfung zurücksetzen", otherInstitution);
            Assert.Contains("<form action='resetPatient/7112' method='post'>", otherInstitution);
            var hourAgo = DateTime.Now.AddHours(-1);
            // The guest stay makes the next import fail, and the hour-old date lets the check
            // below show that the failure did not overwrite it.
            Td45.Execute("UPDATE tblSeniorBelegung SET AufnahmeArt = 'Gast' WHERE SeniorID = 7112; UPDATE tblSeniorBESA5 SET ResidentSuccessDate = @hourAgo WHERE SeniorID = 7112", new { hourAgo });
            Assert.Contains("Aufnahmeart angegeben", (await Web.Post(Td45.App(new { IsPartnerUpdateEnabled = true }), "/cr/importPatient/7112")).Body);
            // The general ("g") format has no seconds, so this compares minutes and ignores the
            // precision the database loses.
            Assert.Equal(hourAgo.ToString("g"), Td45.ResidentSuccessDate(7112).Value.ToString("g"));
            // Status 0 and a change date after the hour-old success date; the page then offers the
            // suspend form.
            Td45.Execute("UPDATE tblSeniorBelegung SET Status = 0, letzteÄnderung = @changed WHERE SeniorID = 7112", new { changed = DateTime.Now.AddMinutes(-1) });
            Assert.Contains("<form action='suspend/7112' method='post'>", (await Web.Get(app, "/cr/7112")).Body);

            // An empty InstitutionId gives the master data error on a new import and the general
            // unknown error on a partner update.
            Assert.Contains("Bei der Aktualisierung der Stammdaten in BESA ist ein unbekannter Fehler aufgetreten.", (await Web.Post(Td45.App(new { InstitutionId = "" }), "/cr/importNewPatient/7113")).Body);
            Assert.Contains("Es ist ein unbekannter Fehler aufgetreten.", (await Web.Post(Td45.App(new { InstitutionId = "", IsPartnerUpdateEnabled = true }), "/cr/importPatient/7113")).Body);
        }

        [Fact]
        public async Task Care_reason_page_counts_the_changes_and_shows_the_diff()
        {
            Td45.Senior(7101);
            Td45.Link(7101);
            // The diff with ins tags is shown only while IsCareReasonDiffVisible is true; the last
            // assertion checks a default App, where it is absent.
            var app = Td45.App(new { IsCareReasonDiffVisible = true });
            await Import(app, 7101);
            var page = (await Web.Get(app, "/cr/7101")).Body;
            Assert.Contains("Es gibt 2 Änderungen, die in die TelbeZo-Pflegediagnosen übertragen werden können.", page);
            Assert.Contains("<form action='update/7101' method='post'>", page);
            Assert.Contains("<li><ins>Geht sicher mit Rollator</ins></li>", page);
            Assert.DoesNotContain("<ins>", (await Web.Get(Td45.App(), "/cr/7101")).Body);
        }

        [Fact]
        public async Task Update_inserts_updates_and_hides_the_diagnoses()
        {
            Td45.Senior(7102);
            Td45.Link(7102);
            // Three existing diagnoses: a BESA keyword that is still present (to be updated), a
            // BESA keyword that is missing (to be hidden) and a keyword of the home's own (to be
            // left alone).
            Td45.Execute("INSERT INTO tblDiagnose (SeniorID, Status, ATL, Stichwort, Beschreibung) VALUES (7102, 1, 3, @keyword, 'alt'), (7102, 1, 9, 'BESA: Weg', 'weg'), (7102, 1, 3, 'Sturzgefahr', 'eigene')",
                new { keyword = "BESA: Gehen beeinträchtigt" });
            var app = Td45.App();
            await Import(app, 7102);
            Assert.Equal("http://localhost/cr/7102", (await Web.Post(app, "/cr/update/7102")).Location);

            // Sorted by Stichwort, the rows are the inserted diagnosis, the updated one, the
            // home's own and the hidden one, and the indexes below rely on that order.
            var rows = Td45.Query<(int Status, int ATL, string Stichwort, string Beschreibung, string Ziel, int? PflegerID)>(
                "SELECT Status, ATL, Stichwort, Beschreibung, Ziel, PflegerID FROM tblDiagnose WHERE SeniorID = 7102 ORDER BY Stichwort");
            // Hiding prefixes the keyword with the hide marker and keeps the row instead of
            // deleting it.
            Assert.Equal(new[] { "BESA: Appetitlosigkeit am Abend", "BESA: Gehen beeinträchtigt", "Sturzgefahr", "[ausblenden] BESA: Weg" }, rows.Select(r => r.Stichwort));
            // Only the home's own diagnosis keeps status 1; the inserted, updated and hidden rows
            // end with status 3.
            Assert.Equal(new[] { 3, 3, 1, 3 }, rows.Select(r => r.Status));
            Assert.Equal(new[] { 12, 3, 3, 9 }, rows.Select(r => r.ATL));
            Assert.Contains("<li>Isst gern in Gesellschaft</li>", rows[0].Beschreibung);
            // The inserted row gets a caregiver id; the rows that were already there are not
            // checked for one.
            Assert.True(rows[0].PflegerID > 0);
            Assert.Contains("<li>Unsicherer Gang</li>", rows[1].Beschreibung);
            Assert.Contains("<li>Geht sicher mit Rollator</li>", rows[1].Ziel);
            // Neither the home's own diagnosis nor the hidden one has its description rewritten.
            Assert.Equal(new[] { "eigene", "weg" }, new[] { rows[2].Beschreibung, rows[3].Beschreibung });
            Assert.Contains("Alle BESA-Pflegeschwerpunkte bzw. -diagnosen sind in TelbeZo übertragen worden.", (await Web.Get(app, "/cr/7102")).Body);
        }

        [Fact]
        public async Task Name_change_exports_again_unless_suspended_and_reset_removes_the_link()
        {
            Td45.Senior(7103);
            Td45.Link(7103);
            var app = Td45.App();
            await Import(app, 7103);
            var hourAgo = DateTime.Now.AddHours(-1);
            // The log entry marks a surname change 30 minutes ago, after the exchange an hour ago,
            // which should trigger a new export.
            Td45.Execute("UPDATE tblSeniorBESA5 SET ResidentSuccessDate = @hourAgo WHERE SeniorID = 7103; INSERT INTO tblLog2 (LogDate, TableName, ColName, ID) VALUES (@changed, 'tblSenior', 'Nachname', 7103)",
                new { hourAgo, changed = DateTime.Now.AddMinutes(-30) });
            // The stale link makes the page export again and redirect to itself; the second GET
            // then finds the date renewed and answers 200.
            Assert.Equal("http://localhost/cr/7103", (await Web.Get(app, "/cr/7103")).Location);
            Assert.InRange(Td45.ResidentSuccessDate(7103).Value, DateTime.Now.AddMinutes(-2), DateTime.Now);
            Assert.Equal(200, (await Web.Get(app, "/cr/7103")).Status);

            Td45.Execute("UPDATE tblSeniorBESA5 SET ResidentSuccessDate = @hourAgo WHERE SeniorID = 7103", new { hourAgo });
            // After a suspend, the same stale date no longer causes an export: the page renders
            // and the date stays at its old minute.
            await Web.Post(app, "/cr/suspend/7103");
            Assert.Contains("Keine abgeschlossene Erhebung", (await Web.Get(app, "/cr/7103")).Body);
            Assert.Equal(hourAgo.ToString("g"), Td45.ResidentSuccessDate(7103).Value.ToString("g"));

            // Reset deletes the link row, and the page falls back to the form for a new import.
            Assert.Equal("http://localhost/cr/7103", (await Web.Post(app, "/cr/resetPatient/7103")).Location);
            Assert.Empty(Td45.Query<string>("SELECT ResidentId FROM tblSeniorBESA5 WHERE SeniorID = 7103"));
            Assert.Contains("<form action='importNewPatient/7103' method='post'>", (await Web.Get(app, "/cr/7103")).Body);
        }

        [Fact]
        public async Task Resident_unknown_to_the_service_gets_the_retry_form()
        {
            Td45.Senior(7104);
            Td45.Link(7104);
            var page = (await Web.Get(Td45.App(), "/cr/7104")).Body;
            Assert.Contains("Die Person scheint in BESA noch nicht importiert oder verknüpft worden zu sein.", page);
            Assert.Contains("<form action='7104' method='get'>", page);
            // The page shows both ids; Link builds the resident id as td followed by the SeniorID.
            Assert.Contains("<p>Klient: 7104 (SeniorId), td7104 (ResidentId)</p>", page);
            // Even without master data, stays or contacts, and with a fresh success date, the page
            // still offers the retry form.
            Td45.Execute("DELETE FROM tblSenior1 WHERE SeniorID = 7104; DELETE FROM tblSeniorBelegung WHERE SeniorID = 7104; DELETE FROM tblSeniorBezugspersonen WHERE SeniorID = 7104; UPDATE tblSeniorBESA5 SET ResidentSuccessDate = @now WHERE SeniorID = 7104", new { now = DateTime.Now });
            Assert.Contains("<form action='7104' method='get'>", (await Web.Get(Td45.App(), "/cr/7104")).Body);
        }

        [Fact]
        public async Task Send_care_import_records_the_date()
        {
            Td45.Senior(7105);
            Td45.Link(7105);
            // Measures are not keyed by SeniorID, so Senior's cleanup misses them; they are
            // deleted here by id before they are inserted again.
            Td45.Execute("DELETE FROM tblMaßnahme WHERE MaßnahmeID IN (71051, 71052); INSERT INTO tblMaßnahme (MaßnahmeID, Stichwort) VALUES (71051, 'Duschen'), (71052, 'Haare waschen')");
            // Three rows, two under M10 and one under M20, with counts and one remark.
            Td45.Execute("INSERT INTO tblSeniorBESALeistung (SeniorID, BESALeistungID, MaßnahmeID, Anzahl, Bemerkung) VALUES (7105, 'M10', 71051, 2, 'morgens'), (7105, 'M10', 71052, 1, NULL), (7105, 'M20', 71051, 3, NULL)");
            var app = Td45.App();
            await Import(app, 7105);
            Assert.Equal("http://localhost/ci/7105", (await Web.Post(app, "/ci/sendCareImport/7105")).Location);
            // Sending records CaredataSuccessDate, and the measures page shows it to the minute.
            var sent = Td45.Query<DateTime?>("SELECT CaredataSuccessDate FROM tblSeniorBESA5 WHERE SeniorID = 7105").Single().Value;
            Assert.InRange(sent, DateTime.Now.AddMinutes(-2), DateTime.Now);
            Assert.Contains($"zuletzt Leistungen am {sent:dd.MM.yyyy HH:mm} gesendet", (await Web.Get(app, "/ci/7105")).Body);
        }
    }
}
