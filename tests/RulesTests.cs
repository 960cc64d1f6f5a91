/*
 * Exercises the mapping and comparison rules without database or network. PatientFactory turns
 * master data, stay and related persons into a Patient; CareReasonComparer and
 * CareReasonDiffFormatter pair and compare care reasons; the converter turns an assessment
 * analysis into care reasons. Providers get null dependencies or the in-memory InfoProvider, so
 * each test also shows which paths finish without touching them. Test parallelization is switched
 * off for the whole assembly, because the database and host tests share settings files, seeded
 * rows and fixed ports.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using telbezo.besa.BesaResource;
using telbezo.besa.Model;
using telbezo.besa.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace telbezo.besa.Tests
{
    /// <summary>
    /// The rules the pages rest on, through the program's own classes.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Every patient gets the same address, so the street and city mapping can be checked.
        /// Either record may be null and the factory still builds a patient.
        /// </summary>
        private static Patient Create(SeniorStammdaten s = null, SeniorBelegung b = null) =>
            new PatientFactory(new TelbezoBesaSettings()).Create(s, b, new SeniorAdresse { Anschrift = "Weg 1", Ort = "Bern" });

        [Fact]
        public void PatientFactory_maps_master_data()
        {
            // When Versicherung2 is 'AHV-Nummer', NumAVS comes from VNummer2, and gender 'w'
            // becomes 'F'.
            var p = Create(new SeniorStammdaten { Nachname = "Muster", Vorname = "Anna", VNummer1 = "K-1", Versicherung2 = "AHV-Nummer", VNummer2 = "756.1", Geburtsdatum = new DateTime(1940, 2, 3), Geschlecht = "w" });
            Assert.Equal(new object[] { "Muster", "Anna", "756.1", new DateTime(1940, 2, 3), "F", "Weg 1", "Bern" },
                new object[] { p.Lastname, p.Firstname, p.NumAVS, p.BirthDate, p.Gender, p.Street, p.City });

            // With any other second insurance, NumAVS falls back to VNummer1. 'M' stays 'M', and
            // an unset Geburtsdatum leaves BirthDate at DateTime.MinValue.
            p = Create(new SeniorStammdaten { VNummer1 = "K-1", Versicherung2 = "Zusatz", VNummer2 = "Z-2", Geschlecht = "M" });
            Assert.Equal(new object[] { "K-1", "M", DateTime.MinValue }, new object[] { p.NumAVS, p.Gender, p.BirthDate });
        }

        [Theory]
        [InlineData("röm.-kath.", 3)] [InlineData("Evangelisch", 4)] [InlineData("Muslim", 7)] [InlineData("Buddhismus", 2)]
        [InlineData("Hinduismus", 5)] [InlineData("jüdisch", 6)] [InlineData("orthodox", 8)] [InlineData("konfessionslos", 9)]
        [InlineData("andere", 1)] [InlineData("Zeuge", null)]
        public void PatientFactory_maps_religion(string religion, int? code)
        {
            // Each known religion text gets its code. An unknown text such as 'Zeuge' gives null,
            // not the code 1 that 'andere' gets.
            Assert.Equal(code, Create(new SeniorStammdaten { Religion = religion }).Religion);
        }

        [Theory]
        [InlineData("ledig", 1)] [InlineData("geschieden", 2)] [InlineData("verheiratet", 3)] [InlineData("getrennt lebend", 4)]
        [InlineData("aufgelöste Partnerschaft", 5)] [InlineData("eingetragene Partnerschaft", 6)] [InlineData("verwitwet", 7)] [InlineData("unbekannt", null)]
        public void PatientFactory_maps_marital_status(string status, int? code)
        {
            // A marital status text the factory does not know gives null.
            Assert.Equal(code, Create(new SeniorStammdaten { Familienstand = status }).MaritalStatus);
        }

        [Theory]
        [InlineData("Krankenhaus", 3)] [InlineData("Nachsorgeeinrichtung", 4)] [InlineData("Zuhause", 1)] [InlineData("Betreutes Wohnen", 4)]
        [InlineData("Pflegeheim", 2)] [InlineData("Hotel", 6)] [InlineData(null, null)]
        public void PatientFactory_maps_admission_source(string source, int? code)
        {
            // Nachsorgeeinrichtung and Betreutes Wohnen share code 4. A null source stays null
            // rather than taking a default.
            Assert.Equal(code, Create(new SeniorStammdaten { AufnahmeVon = source }).ComingFrom);
        }

        [Theory]
        [InlineData("Kurzzeitpflege", 1, "301")] [InlineData("Betreutes Wohnen", 2, "302")] [InlineData("Tagesbetreuung", 4, "304")]
        [InlineData("Dauerpflege", 6, "306")] [InlineData("Urlaubspflege", 9, "309")] [InlineData("Spitex", 10, "310")] [InlineData("Gast", 0, "300")]
        public void PatientFactory_maps_stay_type_and_period(string aufnahmeArt, int stayType, string stayPeriodId)
        {
            // StayPeriodId is 300 plus StayType, as text: Spitex gives type 10 and '310'. An
            // unknown admission type such as 'Gast' gives 0 and '300'. Nummer 3 does not enter the
            // ID.
            var p = Create(b: new SeniorBelegung { Nummer = 3, AufnahmeArt = aufnahmeArt, vonDatum = new DateTime(2018, 5, 26), bisDatum = new DateTime(2099, 12, 31) });
            Assert.Equal(new object[] { stayType, stayPeriodId }, new object[] { p.StayType, p.StayPeriodId });
        }

        [Fact]
        public void PatientFactory_sets_entry_and_exit_dates()
        {
            // An open stay enters at 18:00 of its start day, whatever the start time (9:30 becomes
            // 18:00). It has no exit date or destination, even with a discharge reason.
            var open = Create(b: new SeniorBelegung { vonDatum = new DateTime(2018, 5, 26, 9, 30, 0), bisDatum = new DateTime(2099, 12, 31), GrundEntlassung = "verstorben" });
            Assert.Equal(new object[] { new DateTime(2018, 5, 26, 18, 0, 0), null, null }, new object[] { open.EntryDate, open.ExitDate, open.Destination });

            // When another admission type ended inside the stay, entry is that end plus one
            // minute, so 00:59:59 becomes 01:00:59. Exit is the stay end at 12:00, and
            // 'verstorben' gives destination 5.
            var other = Create(b: new SeniorBelegung { vonDatum = new DateTime(2018, 5, 26), bisDatum = new DateTime(2018, 7, 3), bisDatumAndereAufnahmeart = new DateTime(2018, 6, 1, 0, 59, 59), GrundEntlassung = "verstorben" });
            Assert.Equal(new object[] { new DateTime(2018, 6, 1, 1, 0, 59), new DateTime(2018, 7, 3, 12, 0, 0), 5 }, new object[] { other.EntryDate, other.ExitDate, other.Destination });

            // An end of the other admission type that lies after the stay is ignored, so entry
            // falls back to 18:00 of the start day. 'Entlassung' gives destination 6.
            var outside = Create(b: new SeniorBelegung { vonDatum = new DateTime(2018, 5, 26), bisDatum = new DateTime(2018, 7, 3), bisDatumAndereAufnahmeart = new DateTime(2018, 8, 1), GrundEntlassung = "Entlassung" });
            Assert.Equal(new object[] { new DateTime(2018, 5, 26, 18, 0, 0), 6 }, new object[] { outside.EntryDate, outside.Destination });
        }

        [Fact]
        public void PatientFactory_adds_partners()
        {
            var patient = new Patient();
            // Partners keep their input order. Beziehung maps to a relation type, and Anrede maps
            // to gender: Frau to W, Herr to M, none to null.
            new PatientFactory(new TelbezoBesaSettings()).AddPartners(patient, new[]
            {
                new SeniorBezugsperson { BPersonID = 1, Beziehung = "Hausärztin", Anrede = "Frau" },
                new SeniorBezugsperson { BPersonID = 2, Beziehung = "Facharzt", Anrede = "Herr" },
                new SeniorBezugsperson { BPersonID = 3, Beziehung = "Versicherung" },
                new SeniorBezugsperson { BPersonID = 4, Beziehung = "Grundversicherung" },
                new SeniorBezugsperson { BPersonID = 5, Beziehung = "therapeutische Vertretung" },
                new SeniorBezugsperson { BPersonID = 6, Beziehung = "administrative Vertretung" },
                new SeniorBezugsperson { BPersonID = 7, Beziehung = "Tochter", Nachname = "Muster", Handy = "079" },
            });
            // Therapeutic and administrative representation get 6 and 7. Any other relation, here
            // Tochter, gets 5 and keeps its text in Relationship.
            Assert.Equal(new[] { 1, 2, 3, 4, 6, 7, 5 }, patient.Partners.Select(x => x.RelationType));
            Assert.Equal(new[] { "W", "M", null, null, null, null, null }, patient.Partners.Select(x => x.Gender));
            Assert.Equal(new[] { null, null, null, null, null, null, "Tochter" }, patient.Partners.Select(x => x.Relationship));
            // PartnerID is the BPersonID as text, and RelationStart stays DateTime.MinValue when
            // none is given.
            Assert.Equal(new object[] { "7", "Muster", "079", DateTime.MinValue }, new object[] { patient.Partners[6].PartnerID, patient.Partners[6].Name, patient.Partners[6].MobilePhone, patient.Partners[6].RelationStart });
        }

        /// <summary>
        /// All reasons belong to senior 7, so pairing and diffing depend on the category number
        /// alone.
        /// </summary>
        private static CareReason Reason(int category, string keyword, string description) =>
            new CareReason { SeniorID = 7, CategoryNumber = category, Keyword = keyword, HTMLDescription = description };

        [Fact]
        public void CareReasonComparer_pairs_entries_by_id()
        {
            var besa = new[] { Reason(2, "BESA: B", "neu"), Reason(1, "BESA: A", "gleich"), Reason(3, "BESA: C", "nur BESA") };
            var stored = new[] { Reason(1, "BESA: A", "gleich"), Reason(2, "BESA: B", "alt"), Reason(4, "BESA: D", "nur TelbeZo") };
            // Reason1 comes from the first list and Reason2 from the second. Tuples are ordered by
            // category number, and HasDiff is true when the descriptions differ or a side is
            // absent.
            var tuples = new CareReasonComparer().GetTuples(besa, stored).ToList();

            Assert.Equal(new[] { 1, 2, 3, 4 }, tuples.Select(t => t.ID.CategoryNumber));
            Assert.Equal(new[] { false, true, true, true }, tuples.Select(t => t.HasDiff));
            Assert.Equal(new[] { "gleich", "neu", "nur BESA", null }, tuples.Select(t => t.Reason1?.HTMLDescription));
            Assert.Equal(new[] { "gleich", "alt", null, "nur TelbeZo" }, tuples.Select(t => t.Reason2?.HTMLDescription));
        }

        [Fact]
        public void CareReasonComparer_finds_added_modified_and_removed()
        {
            var existing = new[] { Reason(1, "BESA: A", "gleich"), Reason(2, "BESA: B", "alt"), Reason(4, "BESA: D", "weg") };
            var incoming = new[] { Reason(1, "BESA: A", "gleich"), Reason(2, "BESA: B", "neu"), Reason(3, "BESA: C", "dazu") };
            // Differences are grouped per senior, so one senior gives exactly one result.
            var diffs = new CareReasonComparer().FindDiffs(existing, incoming).Single();

            Assert.Equal(7, diffs.SeniorId);
            // Added holds reasons found only in the incoming list, Modified the incoming version
            // of changed ones, and Removed those found only in the existing list. Unchanged
            // category 1 appears in none of them.
            Assert.Equal(new[] { "dazu" }, diffs.Added.Select(x => x.HTMLDescription));
            Assert.Equal(new[] { "neu" }, diffs.Modified.Select(x => x.HTMLDescription));
            Assert.Equal(new[] { "weg" }, diffs.Removed.Select(x => x.HTMLDescription));
        }

        [Fact]
        public void CareReasonDiffFormatter_marks_the_service_side_as_inserted()
        {
            // The first reason is the service side, the second the stored side.
            var tuple = new CareReasonTuple(Reason(1, "BESA: A", "<ul><li>neu</li></ul>"), Reason(1, "BESA: A", "<ul><li>alt</li></ul>"));
            var html = new CareReasonDiffFormatter().GetHtmlDiff(new[] { tuple });

            Assert.Contains("<p><strong>BESA: A</strong></p>", html);
            // The keyword heads the block in bold, and the diff works inside list items: stored
            // text goes in del, service text in ins.
            Assert.Contains("<li><del>alt</del><ins>neu</ins></li>", html);
        }

        [Fact]
        public async Task Converter_builds_one_care_reason_per_theme()
        {
            BrThemeElementWsVo Element(int classification, string text) => new BrThemeElementWsVo { classification = classification, text = text };
            // Two themes share category 5 and must merge into one reason, and one theme has no
            // category number.
            var analysis = new BrAnalysisWsVo
            {
                residentId = "42",
                pspThemes = new[]
                {
                    new BrThemeWsVo { categoryNumber = 5, nanda = "Schmerz", elements = new[] { Element(2, "a<b"), Element(7, "schmerzfrei"), Element(6, "Sturz") } },
                    new BrThemeWsVo { categoryNumber = 5, nanda = "Schmerz", elements = new[] { Element(1, "Alter") } },
                    new BrThemeWsVo { categoryNumber = 3, customDiag = "Eigene", nanda = "Nanda", elements = new BrThemeElementWsVo[0] },
                    new BrThemeWsVo { categoryNumber = 4, categoryName = "Mobilität (Gehen)", elements = new BrThemeElementWsVo[0] },
                    new BrThemeWsVo { categoryNumber = null, elements = new BrThemeElementWsVo[0] },
                }
            };
            // The converter is built with a null argument, and this input converts without needing
            // it.
            var reasons = (await new BrAnalysisWsVo2CareReasonConverter(null).ConvertAsync(analysis)).ToList();

            // Reasons are ordered by category number, with the uncategorized theme first under a
            // fixed keyword. The keyword prefers customDiag over nanda and otherwise uses
            // categoryName cut before its parenthesis.
            Assert.Equal(new[] { "BESA: Freier Pflegeschwerpunkt", "BESA: Eigene", "BESA: Mobilität", "BESA: Schmerz" }, reasons.Select(r => r.Keyword));
            // SeniorID is parsed from the residentId text.
            Assert.All(reasons, r => Assert.Equal(42, r.SeniorID));
            var pain = reasons[3];
            Assert.Equal(5, pain.CategoryNumber);
            // The merged description must hold the section headings in this order, followed by the
            // HTML-encoded text a&lt;b. IndexOf gives -1 for an absent part, which the next check
            // rejects.
            var order = new[] { "Begründungen", "Einflüsse/Risikofaktoren", "Symptome", "a&lt;b" }.Select(s => pain.HTMLDescription.IndexOf(s)).ToList();
            Assert.Equal(order.OrderBy(i => i), order);
            Assert.DoesNotContain(-1, order);
            // The classification 7 element goes into the goal under Ziele, not into the
            // description.
            Assert.DoesNotContain("schmerzfrei", pain.HTMLDescription);
            Assert.Contains("<p><strong>Ziele</strong></p>", pain.HTMLGoal);
            Assert.Contains("<li>schmerzfrei</li>", pain.HTMLGoal);
        }

        [Fact]
        public async Task CareReasons_without_resident_id_report_ResidentIdEmpty()
        {
            // With no resident ID stored, the provider reports ResidentIdEmpty before it uses any
            // of its null dependencies.
            var result = await new BesaCareReasonsProvider(null, null, new InfoProvider()).GetAsync(1);
            Assert.Equal(ResultErrorCodes.ResidentIdEmpty, result.ErrorCode);
            Assert.Contains("Zuordnung der Person", ResultErrorCodes.GetErrorMessage(result.ErrorCode));
        }

        [Theory]
        [InlineData(null, false)] [InlineData(-2, true)] [InlineData(-6, false)] [InlineData(3, true)]
        public async Task PatientImportStrategy_is_suspended_for_five_days(int? daysFromNow, bool suspended)
        {
            // The suspension lasts five days from the stored date. Two days ago is still suspended
            // and six days ago is not. A date in the future also counts as suspended, and no date
            // never suspends.
            var info = new InfoProvider { SuspendDate = daysFromNow.HasValue ? DateTime.Now.AddDays(daysFromNow.Value) : (DateTime?)null };
            Assert.Equal(suspended, await new PatientImportStrategy(null, null, info, null).IsSuspended(1));
        }

        [Theory]
        [InlineData(ResultErrorCodes.None, "")]
        [InlineData(ResultErrorCodes.ResidentNotFound, "noch nicht importiert")]
        [InlineData(ResultErrorCodes.InvalidStayType, "Aufnahmeart")]
        [InlineData(ResultErrorCodes.StayPeriodProblem, "Aufenthalt in BESA")]
        [InlineData(ResultErrorCodes.UnknownResidentImportError, "Aktualisierung der Stammdaten")]
        [InlineData(ResultErrorCodes.Unknown, "unbekannter Fehler aufgetreten")]
        public void ResultErrorCodes_give_the_page_message(int code, string text)
        {
            var message = ResultErrorCodes.GetErrorMessage(code);
            Assert.Contains(text, message);
            // Only None gives an empty message, and every other code gives non-empty text.
            Assert.Equal(text == "", message == "");
        }

        /// <summary>
        /// Exchange state of one senior, as tblSeniorBESA5 would hold it.
        /// </summary>
        private class InfoProvider : IDataInterfaceInformationProvider
        {
            /// <summary>
            /// Only the resident ID and the suspend date are served. Every other member throws
            /// NotSupportedException, so any other call fails the test.
            /// </summary>
            public string ResidentId;
            public DateTime? SuspendDate;
            /// <summary>
            /// checkSuccess is ignored, and the stored value is returned as is.
            /// </summary>
            public Task<string> GetResidentId(int seniorId, bool checkSuccess) => Task.FromResult(ResidentId);
            public Task<DateTime?> GetDateSuspendPatientImport(int seniorId) => Task.FromResult(SuspendDate);
            public Task<string> GetNewResidentId(int seniorId) => throw new NotSupportedException();
            public Task ResetResidentId(int seniorID) => throw new NotSupportedException();
            public Task<int> GetSeniorId(string residentId) => throw new NotSupportedException();
            public Task<DateTime> GetDateExchangeResident(int seniorId) => throw new NotSupportedException();
            public Task<DateTime> GetDateExchangeRessource(int seniorId) => throw new NotSupportedException();
            public Task<DateTime> GetDateExchangeCaredata(int seniorId) => throw new NotSupportedException();
            public Task SetDateExchangeResident(int seniorId, DateTime date) => throw new NotSupportedException();
            public Task SetDateExchangeRessource(int seniorId, DateTime? date) => throw new NotSupportedException();
            public Task SetDateExchangeCaredata(int seniorId, DateTime date) => throw new NotSupportedException();
            public Task SetDateSuspendPatientImport(int seniorId, DateTime date) => throw new NotSupportedException();
        }
    }
}
