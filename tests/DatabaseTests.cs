/*
 * Drives the program's request pipeline, built by Td45.App, with GET and POST requests through
 * Web, and checks the HTML or redirect it answers against rows Td45 writes into and reads from the
 * database. Each test seeds its own senior ID in the 7001 to 7007 range, so no test reads or
 * changes rows another test relies on. One test skips the pipeline and builds PatientRepository by
 * hand from the settings, connection and exchange-state providers.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using telbezo.besa.bravizo;
using telbezo.besa.Services;
using Xunit;

namespace telbezo.besa.Tests
{
    /// <summary>
    /// The pages that read and write the care-documentation database, through the program's
    /// pipeline against the SQL Server stand-in.
    /// </summary>
    public class DatabaseTests
    {
        [Fact]
        public async Task Settings_show_the_database_ok_with_the_right_password_only()
        {
            // With the right password the status is a large green ok. A wrong password turns it
            // red, and the connection line still shows only data source and catalog, without user
            // or password.
            Assert.Contains("Status: <span style='font-size:150%;color:green'>ok</span>", (await Web.Get(Td45.App(), "/settings")).Body);
            var wrong = (await Web.Get(Td45.App(password: "falsch"), "/settings")).Body;
            Assert.Contains("<p>Status: <span style='color:red'>fehler</span></p>\n<p>Verbindung: Data Source=127.0.0.1,14330;Initial Catalog=td45;</p>", wrong);
        }

        [Fact]
        public async Task Admin_reset_removes_the_link()
        {
            Td45.Senior(7001);
            Td45.Link(7001);
            var app = Td45.App();
            // The reset answers with a redirect to the admin page and deletes the senior's
            // exchange row, so the query finds no row at all.
            var reset = await Web.Post(app, "/admin/reset", "seniorId=7001");
            Assert.Equal("http://localhost/admin", reset.Location);
            Assert.Empty(Td45.Query<string>("SELECT ResidentId FROM tblSeniorBESA5 WHERE SeniorID = 7001"));
        }

        [Fact]
        public async Task Care_measure_page_tells_unlinked_never_sent_and_last_sent()
        {
            // The same page has three states: not linked, linked but no care data sent yet, and
            // linked with a stored CaredataSuccessDate. In the last state it shows that date as
            // day.month.year hours:minutes and offers the send form.
            Td45.Senior(7002);
            var app = Td45.App();
            Assert.Contains("noch nicht verknüpft", (await Web.Get(app, "/ci/7002")).Body);
            Td45.Link(7002);
            Assert.Contains("bisher noch keine Leistungen gesendet", (await Web.Get(app, "/ci/7002")).Body);
            Td45.Execute("UPDATE tblSeniorBESA5 SET CaredataSuccessDate = @date WHERE SeniorID = 7002", new { date = new DateTime(2026, 3, 4, 5, 6, 0) });
            var page = (await Web.Get(app, "/ci/7002")).Body;
            Assert.Contains("zuletzt Leistungen am 04.03.2026 05:06 gesendet", page);
            Assert.Contains("<form action='sendCareImport/7002' method='post'>", page);
        }

        [Fact]
        public async Task Many_requests_at_once_leave_no_connection_behind()
        {
            Td45.Senior(7006);
            var app = Td45.App();
            // 300 parallel requests are far more than a default connection pool holds, so every
            // page succeeds only if each request gives its connection back.
            var pages = await Task.WhenAll(Enumerable.Range(0, 300).Select(i => Task.Run(() => Web.Get(app, "/ci/7006"))));
            Assert.All(pages, page => Assert.Contains("noch nicht verknüpft", page.Body));
        }

        [Fact]
        public async Task First_import_page_shows_the_form_or_what_is_missing()
        {
            Td45.Senior(7003);
            // This senior has neither an admission type nor a birth date. The page lists the
            // missing items, birth date first, and offers no import form.
            Td45.Senior(7004, aufnahmeArt: null, birthDate: false);
            var app = Td45.App();
            Assert.Contains("<form action='importNewPatient/7003' method='post'>", (await Web.Get(app, "/cr/7003")).Body);
            var missing = (await Web.Get(app, "/cr/7004")).Body;
            Assert.Contains("<li>Geburtsdatum</li>\n<li>Aufnahmeart</li>", missing);
            Assert.DoesNotContain("importNewPatient", missing);

            // Without any related-person rows the page reports incomplete data, even though the
            // master data are complete.
            Td45.Execute("DELETE FROM tblSeniorBezugspersonen WHERE SeniorID = 7003");
            Assert.Contains("Daten unvollständig", (await Web.Get(app, "/cr/7003")).Body);
        }

        [Fact]
        public async Task Admission_from_hospital_only_when_the_stored_answer_is_yes()
        {
            Td45.Senior(7007);
            Td45.Execute("INSERT INTO tblSenior2 (SeniorID, ctlName, WertText, vonDatum, bisDatum) VALUES (@id, 'KrankenhausVorAufnahme', 'Nein', @from, @to)",
                new { id = 7007, from = new DateTime(2026, 1, 1), to = new DateTime(2099, 12, 31) });
            // The return value is unused. The repository below reads its settings through
            // TelbezoBesaSettingsProvider.
            Td45.App();
            var settings = new TelbezoBesaSettingsProvider();
            var connections = new SqlConnectionProvider(settings);
            var repository = new PatientRepository(connections, new DataInterfaceInformationProvider(connections, new ResidentIdProvider(settings)), settings);
            // ComingFrom stays null while the stored answer is 'Nein' and becomes 3 once it is
            // 'Ja', the same code the factory gives for Krankenhaus.
            Assert.Null((await repository.WithIdAsync(7007)).ComingFrom);
            Td45.Execute("UPDATE tblSenior2 SET WertText = 'Ja' WHERE SeniorID = 7007");
            Assert.Equal(3, (await repository.WithIdAsync(7007)).ComingFrom);
        }

        [Fact]
        public async Task Suspend_stores_the_date()
        {
            Td45.Senior(7005);
            Td45.Link(7005);
            // The lower bound lies one minute back, so the check allows for the clock moving
            // between the request and the query. The stored value must still not lie after now.
            var before = DateTime.Now.AddMinutes(-1);
            var suspend = await Web.Post(Td45.App(), "/cr/suspend/7005");
            Assert.Equal("http://localhost/cr/7005", suspend.Location);
            var date = Td45.Query<DateTime?>("SELECT SuspendPatientImportDate FROM tblSeniorBESA5 WHERE SeniorID = 7005").Single();
            Assert.InRange(date.Value, before, DateTime.Now);
        }
    }
}
