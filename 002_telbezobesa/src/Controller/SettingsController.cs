/*
 * Shows and edits two connection settings: the database connection string used by the patient
 * repository, and the address and login of the remote information service. Index fills
 * placeholders in the settings page asset with a live check, the address and user of each side,
 * and the assembly file version. The two POST actions store the submitted values and redirect back
 * to Index by route name.
 */
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using telbezo.besa.Services;
using Serilog;
using telbezo.besa.Model;
using telbezo.besa.bravizo;
using telbezo.besa.Assets;
using System.Diagnostics;
using System.Reflection;
using System;
using System.Data.SqlClient;
using System.Net;
using telbezo.besa.BesaInfo;

namespace telbezo.besa.Controller
{
    [RoutePrefix("settings")]
    public class SettingsController : ApiController
    {
        private readonly ITelbezoBesaSettingsProvider _settingsProvider;
        private readonly IPatientRepository _repository;
        private readonly HtmlActionResultProvider _htmlResultProvider;

        public SettingsController(ITelbezoBesaSettingsProvider settingsProvider, IPatientRepository repository, HtmlActionResultProvider htmlResultProvider)
        {
            _settingsProvider = settingsProvider;
            _repository = repository;
            _htmlResultProvider = htmlResultProvider;
        }

        [Route("", Name = "settings.index")]
        [HttpGet]
        public async Task<IHttpActionResult> Index()
        {
            string html = AssetsHelper.ReadAsset("partial_settings_index.html");

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(_settingsProvider.GetTd45ConnectionString());
            var user = builder.UserID;
            var pwd = builder.Password;
            // The address shown is the connection string with user and password removed; address
            // and user are HTML-encoded before insertion.
            var address = ConnectionStringHelper.RemoveUserAndPasswordFromConnectionString(builder.ConnectionString);
            var isOk = await _repository.CheckConnection();
            html = html.Replace("{{bravizo_status}}", isOk ? "<span style='font-size:150%;color:green'>ok</span>" : "<span style='color:red'>fehler</span>");

            html = html.Replace("{{bravizo_address}}", WebUtility.HtmlEncode(address));
            html = html.Replace("{{bravizo_user}}", WebUtility.HtmlEncode(user));

            var fileVer = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            html = html.Replace("{{version}}", fileVer);

            var besaInfo = _settingsProvider.GetBesaServiceInfo();
            // CheckBesaInfo returns null on any failure, so any non-empty version string counts as
            // a working connection.
            var besaOutput = CheckBesaInfo(besaInfo);
            html = html.Replace("{{besa_status}}", !string.IsNullOrEmpty(besaOutput) ? "<span style='font-size:150%;color:green'>" + WebUtility.HtmlEncode(besaOutput) + "</span>" : "<span style='color:red'>fehler</span>");
            html = html.Replace("{{besa_address}}", WebUtility.HtmlEncode(besaInfo.Address));
            html = html.Replace("{{besa_user}}", WebUtility.HtmlEncode(besaInfo.User));

            return _htmlResultProvider.Get("template.html", html.ToString(), Request.RequestUri);
        }

        /// <summary>
        /// Builds a new client from the stored settings and asks the service for its internal
        /// version.
        /// </summary>
        private string CheckBesaInfo(ServiceInfo besaInfo)
        {
            string output = null;
            try
            {
                // The service name is appended after a slash, so the stored address is expected
                // without a trailing slash.
                var ws = new BesaInformationWebService1Service()
                {
                    Url = besaInfo.Address + "/BesaInformationWebService1",
                    AuthenticationHeaderValue = new AuthenticationHeader()
                    {
                        username = besaInfo.User,
                        password = besaInfo.Password
                    }
                };
                output = ws.getBesaInternalVersion();
            }
            catch (Exception ex)
            {
                // Every exception is logged and mapped to null, so Index still renders and shows
                // the red status.
                Log.Error(ex, "Fehler beim Zugriff auf den BESA Webservice.");
                output = null;
            }
            return output;
        }

        [Route("settd45connectionstring")]
        [HttpPost]
        public IHttpActionResult SetTd45ConnectionString(ServiceInfo info)
        {
            if (info != null)
            {
                // The submitted address is parsed as a connection string; a malformed one makes
                // this constructor throw ArgumentException.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(info.Address);
                // Non-empty User and Password fields override the values inside the address. For
                // the password the order is: submitted field, then the password inside the
                // address, then the stored one.
                if (!string.IsNullOrEmpty(info.User))
                {
                    builder.UserID = info.User;
                }
                if (!string.IsNullOrEmpty(info.Password))
                {
                    builder.Password = info.Password;
                }
                else if (string.IsNullOrEmpty(builder.Password))
                {
                    // The page never shows the stored password, so an empty field keeps it.
                    builder.Password = new SqlConnectionStringBuilder(_settingsProvider.GetTd45ConnectionString()).Password;
                }
                // Stores the full string including credentials; Index strips them again before
                // display.
                _settingsProvider.SetTd45ConnectionString(builder.ConnectionString);
            }
            // Null info changes nothing and still redirects.
            return RedirectToRoute("settings.index", null);
        }

        [Route("setbesa")]
        [HttpPost]
        public IHttpActionResult SetBesa(ServiceInfo info)
        {
            if (info != null)
            {
                // As with the connection string, an empty password keeps the stored one; all other
                // fields are taken as submitted.
                if (string.IsNullOrEmpty(info.Password))
                {
                    info.Password = _settingsProvider.GetBesaServiceInfo().Password;
                }
                _settingsProvider.SetBesaServiceInfo(info);
            }
            return RedirectToRoute("settings.index", null);
        }
    }
}
