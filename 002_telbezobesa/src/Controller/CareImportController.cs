/*
 * Serves a per-senior HTML page for sending care measures and handles the form post behind it. The
 * GET action builds a fragment from the stored resident id and the last send date, and
 * HtmlActionResultProvider wraps it in template.html. Its form posts to the POST action, which
 * calls the care import strategy and then redirects back to the GET action by route name.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Web.Http;
using telbezo.besa.Services;
using telbezo.besa.bravizo;
using telbezo.besa.Model;
using telbezo.besa.Assets;

namespace telbezo.besa.Controller
{
    [RoutePrefix("ci")]
    public class CareImportController : ApiController
    {
        private readonly IDataInterfaceInformationProvider _infoProvider;
        private readonly ICareImportStrategy _careImportStrategy;
        private readonly HtmlActionResultProvider _htmlResultProvider;

        public CareImportController(IDataInterfaceInformationProvider infoProvider, ICareImportStrategy careImportStrategy, HtmlActionResultProvider htmlResultProvider)
        {
            _infoProvider = infoProvider;
            _careImportStrategy = careImportStrategy;
            _htmlResultProvider = htmlResultProvider;
        }

        [Route("{seniorId:int}", Name = "sendCareImportIndex")]
        [HttpGet]
        public async Task<IHttpActionResult> SendCareImportIndex(int seniorId)
        {
            string residentId = await _infoProvider.GetResidentId(seniorId, true);
            StringBuilder html = new StringBuilder();
            // Without a resident id the page only explains that the person is not linked yet, and
            // it offers no send form.
            if (string.IsNullOrEmpty(residentId))
            {
                html.AppendLine("<p>Diese Person ist zwischen TelbeZo und BESA noch nicht verknüpft.</p>");
                html.AppendLine("<p>Daher können keine Leistungen gesendet werden.</p>");
                html.AppendLine("<p>Wechseln Sie zum Zweig 'BESA', um die Person an zu legen.</p>");
            } else
            {
                html.AppendLine("<p>Hier können die Leistungen an BESA gesendet werden.</p>");
                var lastSentDate = await _infoProvider.GetDateExchangeCaredata(seniorId);
                // DateTime.MinValue stands for "never sent"; any other value is shown as
                // dd.MM.yyyy HH:mm.
                if (lastSentDate == DateTime.MinValue)
                {
                    html.AppendLine("<p>Für diese Person wurden bisher noch keine Leistungen gesendet.</p>");
                }
                else
                {
                    html.AppendLine("<p>Für diese Person wurden zuletzt Leistungen am " + lastSentDate.ToString("dd.MM.yyyy HH:mm") + " gesendet.</p>");
                }
                // The relative action resolves against the page URL: from ci/5 the form posts to
                // ci/sendCareImport/5, which matches the POST route.
                html.AppendLine($"<form action='sendCareImport/{seniorId}' method='post'>");
                html.AppendLine("<input type='submit' class='pure-button' value='Jetzt senden'>");
                html.AppendLine("</form>");
            }
            return _htmlResultProvider.Get("template.html", html.ToString(), Request.RequestUri);
        }

        [Route("sendCareImport/{seniorId:int}")]
        [HttpPost]
        public async Task<IHttpActionResult> SendCareImport(int seniorId)
        {
            var bmResult = await _careImportStrategy.SendBesaMeasures(seniorId);
            // The send result is only written to the console; the redirect happens whatever the
            // result holds.
            Console.WriteLine(bmResult);
            // The route name must match the Name given on the GET action.
            return RedirectToRoute("sendCareImportIndex", seniorId);
        }
    }
}
