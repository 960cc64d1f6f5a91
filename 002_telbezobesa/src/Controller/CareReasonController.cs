/*
 * Drives a per-senior page that first keeps the senior's master data linked with the remote system
 * and then offers to carry over changed care reasons. GetFromSeniorID is the entry point. With
 * patient import enabled, a senior without a resident id gets the create page from GetFirstImport,
 * and a senior with changed names goes through ImportPatient unless the import is suspended. In
 * every other case the diffs from CareReasonCompareStrategy are rendered. Each POST action does
 * its one step and redirects to the route named fromSeniorID, so all checks run again in the same
 * order.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using telbezo.besa.Model;
using telbezo.besa.Services;
using System;
using telbezo.besa.bravizo;
using System.Linq;
using System.Text;
using telbezo.besa.Assets;

namespace telbezo.besa.Controller
{
    [RoutePrefix("cr")]
    public class CareReasonController : ApiController
    {
        private readonly IDataInterfaceInformationProvider _infoProvider;
        private readonly IPatientRepository _patientRepository;
        private readonly IPatientImportStrategy _patientImportStrategy;
        private readonly CareReasonCompareStrategy _crCompareStrategy;
        private readonly CareReasonUpdater _crUpdater;
        private readonly ICareReasonDiffFormatter _diffFormatter;
        private readonly ITelbezoBesaSettingsProvider _settingsProvider;
        private readonly HtmlActionResultProvider _htmlResultProvider;
        
        public CareReasonController(IDataInterfaceInformationProvider infoProvider, IPatientRepository patientRepository, IPatientImportStrategy patientImportStrategy, CareReasonCompareStrategy crCompareStrategy, ICareReasonDiffFormatter diffFormatter, CareReasonUpdater crUpdater, ITelbezoBesaSettingsProvider settingsProvider, HtmlActionResultProvider htmlResultProvider)
        {
            _infoProvider = infoProvider;
            _patientRepository = patientRepository;
            _patientImportStrategy = patientImportStrategy;
            _crCompareStrategy = crCompareStrategy;
            _diffFormatter = diffFormatter;
            _crUpdater = crUpdater;
            _settingsProvider = settingsProvider;
            _htmlResultProvider = htmlResultProvider;
        }

        [Route("importPatient/{seniorId:int}")]
        [HttpPost]
        public async Task<IHttpActionResult> ImportPatient(int seniorId)
        {
            StringBuilder html = new StringBuilder();
            var camRes = await _patientImportStrategy.Import(seniorId);
            // ErrorCode 0 means the import worked, and the index runs its checks again. Code 2
            // gets a page asking to reset the link. Any other code gets its message from
            // ResultErrorCodes and a retry button.
            if (camRes.ErrorCode == 0)
            {
                return RedirectToRoute("fromSeniorID", seniorId);
            }
            else if (camRes.ErrorCode == 2)
            {
                html.AppendLine("<p>Fehler beim Zuordnen. Sie müssen die Verknüpfung zurücksetzen</p>");
                html.AppendLine("<p>Danach muss der Klient neu übertragen und in der <strong>BESA-Software das Dossier erneut verknüpft</strong> werden.</p>");
                // Form actions are relative: when rendered from GetFromSeniorID at cr/5, this
                // posts to cr/resetPatient/5, and the retry action '5' loads cr/5 again.
                html.AppendLine($"<form action='resetPatient/{seniorId}' method='post'>");
                html.AppendLine("<input type='submit' class='pure-button' value='Verknüpfung zurücksetzen'>");
                html.AppendLine("</form>");
            } else
            {
                html.AppendLine("<p>" + ResultErrorCodes.GetErrorMessage(camRes.ErrorCode) + "</p>");
                html.AppendLine($"<form action='{seniorId}' method='get'>");
                html.AppendLine("<input type='submit' class='pure-button' value='Wiederholen'>");
                html.AppendLine("</form>");
            }

            html.AppendLine($"<p>Klient: {seniorId} (SeniorId)</p>");

            // Every failed import also offers Suspend, which lets the user reach the care reason
            // diffs without matching master data.
            html.AppendLine("<p></p><p>Sie können den Fehler vorübergehend ignorieren. ");
            html.AppendLine("Damit werden vorerst keine Stammdaten abgeglichen und Sie werden zum Import der ");
            html.AppendLine("BESA-Pflegeschwerpunkte bzw. -diagnosen weiter geleitet. </p>");
            html.AppendLine($"<form action='suspend/{seniorId}' method='post'>");
            html.AppendLine("<input type='submit' class='pure-button' value='vorübergehend ignorieren'>");
            html.AppendLine("</form>");
            return _htmlResultProvider.Get("template.html", html.ToString(), Request.RequestUri);
        }
        [Route("importNewPatient/{seniorId:int}")]
        [HttpPost]
        public async Task<IHttpActionResult> ImportNewPatient(int seniorId)
        {
            // The returned id is not used here; ImportPatient then runs the same import and error
            // handling as for an existing link.
            await _infoProvider.GetNewResidentId(seniorId);
            return await ImportPatient(seniorId);
        }

        [Route("resetPatient/{seniorId:int}")]
        [HttpPost]
        public async Task<IHttpActionResult> ResetPatient(int seniorId)
        {
            await _infoProvider.ResetResidentId(seniorId);
            // Redirects so that the index reads the resident id again after the reset.
            return RedirectToRoute("fromSeniorID", seniorId);
        }

        [Route("update/{seniorId:int}")]
        [HttpPost]
        public async Task<IHttpActionResult> Update(int seniorId)
        {
            await _crUpdater.UpdateAsync(seniorId);
            return RedirectToRoute("fromSeniorID", seniorId);
        }

        [Route("suspend/{seniorId:int}")]
        [HttpPost]
        public async Task<IHttpActionResult> Suspend(int seniorId)
        {
            // Stores the current local time as the suspension date; back on the index, IsSuspended
            // decides whether changed names still trigger an import.
            await _infoProvider.SetDateSuspendPatientImport(seniorId, DateTime.Now);
            return RedirectToRoute("fromSeniorID", seniorId);
        }

        [Route("{seniorId:int}", Name = "fromSeniorID")]
        [HttpGet]
        public async Task<IHttpActionResult> GetFromSeniorID(int seniorId)
        {
            var settings = _settingsProvider.GetTelbezoBesaSettings();

            // The second argument follows IsPatientImportEnabled, the same flag that picks the
            // branch below.
            string residentID = await _infoProvider.GetResidentId(seniorId, settings.IsPatientImportEnabled);

            if ((settings.IsPatientImportEnabled))
            {
                if (string.IsNullOrEmpty(residentID))
                {
                    return await GetFirstImport(seniorId);
                } else
                {
                    bool hasNamesChanged = await _patientImportStrategy.IsChanged(seniorId);
                    // IsSuspended is only queried when names changed; with no change the flag
                    // stays false and the call is skipped.
                    bool isImportSuspended = hasNamesChanged ? await _patientImportStrategy.IsSuspended(seniorId, 5) : false;
                    // A changed but suspended senior falls through to the diff display, just like
                    // an unchanged one.
                    if (hasNamesChanged && !isImportSuspended)
                    {
                        return await ImportPatient(seniorId);
                    }
                }
            } else if (string.IsNullOrEmpty(residentID))
            {
                // With import disabled, a missing resident id is requested through
                // GetNewResidentId, and the page goes on to the diffs.
                await _infoProvider.GetNewResidentId(seniorId);
            }

            var diffResult = await _crCompareStrategy.GetDiffs(seniorId);

            StringBuilder html = new StringBuilder();
            if (diffResult.ErrorCode == 0)
            {
                var diffs = diffResult.Value;
                // A null or empty list counts as "no completed assessment", not as an error.
                if (diffs != null && diffs.Any())
                {
                    // Only entries with HasDiff count. For 3 entries of which 2 differ, the page
                    // reports 2 changes and offers the update form; with 0 it reports everything
                    // as transferred.
                    var countDiffs = diffs.Where(x => x.HasDiff).Count();
                    if (countDiffs > 0)
                    {
                        if (countDiffs == 1)
                        {
                            html.AppendLine("<p>Es gibt eine Änderung, die in eine TelbeZo-Pflegediagnose übertragen werden kann.</p>");
                        } else
                        {
                            html.AppendLine($"<p>Es gibt {countDiffs} Änderungen, die in die TelbeZo-Pflegediagnosen übertragen werden können.</p>");
                        }
                        html.AppendLine($"<form action='update/{seniorId}' method='post'>");
                        html.AppendLine("<input type='submit' class='pure-button' value='Jetzt übertragen'>");
                        html.AppendLine("</form>");
                        // The detailed diff from ICareReasonDiffFormatter is added below the
                        // update button, and only when IsCareReasonDiffVisible is set.
                        if (settings.IsCareReasonDiffVisible)
                        {
                            html.AppendLine(_diffFormatter.GetHtmlDiff(diffs));
                        }
                    } else
                    {
                        html.AppendLine("<p>Alle BESA-Pflegeschwerpunkte bzw. -diagnosen sind in TelbeZo übertragen worden.</p>");
                    }
                } else
                {
                    html.AppendLine("<p>Keine abgeschlossene Erhebung von Pflegeschwerpunkten bzw. -diagnosen in BESA vorhanden.</p>");
                }
            } else
            {
                html.AppendLine("<p>" + ResultErrorCodes.GetErrorMessage(diffResult.ErrorCode) + "</p>");
                html.AppendLine($"<form action='{seniorId}' method='get'>");
                html.AppendLine("<input type='submit' class='pure-button' value='Wiederholen'>");
                html.AppendLine("</form>");
                // The resident id is HTML-encoded because it is text from the info provider;
                // seniorId is an int and is printed directly.
                html.AppendLine($"<p>Klient: {seniorId} (SeniorId), {System.Net.WebUtility.HtmlEncode(residentID)} (ResidentId)</p>");
                // The hint about creating the person elsewhere only applies when master data is
                // not sent from here.
                if (!settings.IsPatientImportEnabled)
                {
                    html.AppendLine("<p></p><p>Die Klienten und deren Stammdaten werden nicht aus TelbeZo übertragen. ");
                    html.AppendLine("Prüfen Sie in BESA, dass die Person entweder direkt oder durch eine andere Software mit Schnittstelle angelegt wurde.</p>");
                }
            }
            return _htmlResultProvider.Get("template.html", html.ToString(), Request.RequestUri);
        }

        /// <summary>
        /// Renders the first-time creation page. A missing patient stops with an incomplete-data
        /// message. Otherwise each required field is checked, and the create form appears only when
        /// none is missing.
        /// </summary>
        private async Task<IHttpActionResult> GetFirstImport(int seniorId)
        {
            var patient = await _patientRepository.WithIdAsync(seniorId);

            StringBuilder html = new StringBuilder();
            if (patient == null) {
                html.AppendLine("<p><strong>Daten unvollständig</strong></p>");
                html.AppendLine("<p>Prüfen Sie, dass der/die KlientIn eine aktuelle Belegung und Adresse hat.</p>");
                return _htmlResultProvider.Get("template.html", html.ToString(), Request.RequestUri);
            }

            html.AppendLine("<p><strong>KlientIn in BESA anlegen</strong></p>");
            StringBuilder errors = new StringBuilder();
            if (string.IsNullOrEmpty(patient.Lastname)) errors.AppendLine("<li>Nachname</li>");
            if (string.IsNullOrEmpty(patient.Firstname)) errors.AppendLine("<li>Vorname</li>");
            if (string.IsNullOrEmpty(patient.NumAVS)) errors.AppendLine("<li>Versicherungsnummer</li>");
            // DateTime.MinValue dates and a StayType of 0 count as missing, just like empty
            // strings.
            if (patient.BirthDate == DateTime.MinValue) errors.AppendLine("<li>Geburtsdatum</li>");
            if (string.IsNullOrEmpty(patient.Gender)) errors.AppendLine("<li>Geschlecht</li>");
            if (patient.StayType == 0) errors.AppendLine("<li>Aufnahmeart</li>");
            if (patient.EntryDate == DateTime.MinValue) errors.AppendLine("<li>Aufnahmedatum</li>");
            // Any missing field lists all gaps and hides the form, so this page links to
            // importNewPatient only with complete data.
            if (errors.Length > 0)
            {
                html.AppendLine("<p>Folgende Fehler enthalten keine Daten:</p><ul>");
                html.AppendLine(errors.ToString());
                html.AppendLine("</ul><p>KlientIn kann daher nicht angelegt werden.</p>");
            }
            else
            {
                html.AppendLine($"<form action='importNewPatient/{seniorId}' method='post'>");
                html.AppendLine("<input type='submit' class='pure-button' value='Jetzt anlegen'>");
                html.AppendLine("</form>");
            }
            return _htmlResultProvider.Get("template.html", html.ToString(), Request.RequestUri);
        }
    }
}
