/*
 * Serves a small admin page for clearing the link between a SeniorId and its ResidentId. A GET
 * builds a fixed HTML form and hands it to the HTML result provider, which wraps it in a template.
 * The form posts to admin/reset, which clears the link through the information provider and
 * redirects back to the page.
 */
using System.Threading.Tasks;
using System.Text;
using System.Web.Http;
using telbezo.besa.Model;
using telbezo.besa.Services;

namespace telbezo.besa.Controller
{
    [RoutePrefix("admin")]
    public class AdminController : ApiController
    {
        private readonly IDataInterfaceInformationProvider _infoProvider;
        private readonly HtmlActionResultProvider _htmlResultProvider;

        /// <summary>
        /// No ViewEngine used... therfore data is build here
        /// </summary>
        /// <param name="infoProvider">IOC-Service for resetting the ResidentId</param>
        public AdminController(IDataInterfaceInformationProvider infoProvider, HtmlActionResultProvider htmlResultProvider) 
        {
            this._infoProvider = infoProvider;
            this._htmlResultProvider = htmlResultProvider;
        }

        /// <summary>
        /// Reset redirects to this route name, so renaming it breaks the redirect.
        /// </summary>
        [Route("", Name = "admin.index")]
        [HttpGet]
        public IHttpActionResult Index()
        {
            var frag = new StringBuilder();
            frag.AppendLine(@"
<form class=""pure-form pure-form-stacked"" method=""post"" action=""admin/reset"">
    <fieldset>
        <legend>Hier kann die Zuordnung SeniorId-ResidentId in TelbeZo gelöscht werden.</legend>
        
            <label for=""seniorid"">SeniorId</label>
            <input id=""seniorId"" class=""pure-input-1-2"" name=""seniorId"" value=""0"" />
        
            <button type=""submit"" class=""pure-button"">Ausführen</button>        
    </fieldset>
</form>
");
            return _htmlResultProvider.Get("template.html", frag.ToString(), Request.RequestUri);
        }


        [Route("reset")]
        [HttpPost]
        public async Task<IHttpActionResult> Reset(ResetData data)
        {
            await this._infoProvider.ResetResidentId(data.SeniorId);
            // Redirecting after the post means a browser refresh reloads the form instead of
            // repeating the reset.
            return RedirectToRoute("admin.index",null);
        }

    }
}
