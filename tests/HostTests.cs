/*
 * Starts the real Host, which reads its bindings from tdbesahostsettings.json and listens over
 * HTTP and HTTPS. It also calls the middleware from Middleware.GetAppFunc directly, to check
 * settings, maintenance mode and the virtual path without a listener. Settings are written and
 * read back as JSON files through Web, and the constructor resets the service settings file so no
 * test sees values another one stored. The Host tests need their fixed local ports free, and each
 * disposes its host before the next test starts.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using telbezo.besa.Services;
using telbezo.besa.suave;
using Xunit;

namespace telbezo.besa.Tests
{
    /// <summary>
    /// The start (Host) and the pages that need neither the database nor the assessment service.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. It resets the
        /// file that holds the service address, user and connection string.
        /// </summary>
        public HostTests()
        {
            Web.WriteSettings(".tdbesasettings", null);
        }

        [Fact]
        public async Task Start_writes_the_default_binding_and_serves_pages_and_assets()
        {
            // After the host settings are reset, Start writes a default binding, which the file
            // still holds once the host is disposed.
            Web.WriteSettings("tdbesahostsettings.json", null);
            using (var host = new Host())
            using (var client = Web.Client())
            {
                host.Start();
                var admin = await Web.WaitFor(client, "http://127.0.0.1:58009/admin");
                Assert.Contains("action=\"admin/reset\"", await admin.Content.ReadAsStringAsync());
                var css = await client.GetAsync("http://127.0.0.1:58009/assets/besa.css");
                Assert.Equal("text/css", css.Content.Headers.ContentType.MediaType);
                Assert.Contains(".pure-button", await css.Content.ReadAsStringAsync());

                var settings = await (await client.GetAsync("http://127.0.0.1:58009/settings")).Content.ReadAsStringAsync();
                // With nothing configured, both the service and the database show the red error
                // marker, exactly twice.
                Assert.Equal(2, settings.Split(new[] { "<span style='color:red'>fehler</span>" }, System.StringSplitOptions.None).Length - 1);
                Assert.Contains("Version: 1.0.0.0", settings);
                // Asset links are absolute, built from the scheme, host and port of the request. A
                // query string on the page does not carry into them.
                Assert.Contains("href=\"http://127.0.0.1:58009/assets/besa.css\"", settings);
                var query = await (await client.GetAsync("http://127.0.0.1:58009/admin?seniorId=1")).Content.ReadAsStringAsync();
                Assert.Contains("href=\"http://127.0.0.1:58009/assets/besa.css\"", query);
            }
            var binding = JObject.Parse(Web.ReadSettings("tdbesahostsettings.json"))["Bindings"][0];
            Assert.Equal("127.0.0.1:58009", $"{binding["Address"]}:{binding["Port"]}");
        }

        [Fact]
        public async Task Https_binding_answers_and_one_without_its_certificate_is_left_out()
        {
            var pfx = Path.Combine(Path.GetTempPath(), "telbezo-test.pfx");
            var key = Path.Combine(Path.GetTempPath(), "telbezo-test.pem");
            // openssl makes a self-signed certificate and key, then packs them into a
            // password-protected PKCS#12 file, using -legacy for the older algorithms. WaitForExit
            // makes sure each file exists before the next step or the host reads it.
            Process.Start("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.1 -days 2 -keyout {key} -out {key}.crt").WaitForExit();
            Process.Start("openssl", $"pkcs12 -export -legacy -in {key}.crt -inkey {key} -out {pfx} -passout pass:geheim").WaitForExit();
            // There are three bindings: HTTPS with a readable certificate, HTTPS whose certificate
            // file does not exist, and plain HTTP.
            Web.WriteSettings("tdbesahostsettings.json", $@"{{ ""Bindings"": [
                {{ ""Address"": ""127.0.0.1"", ""Port"": 58443, ""CertFile"": ""{pfx}"", ""CertPwd"": ""geheim"" }},
                {{ ""Address"": ""127.0.0.1"", ""Port"": 58444, ""CertFile"": ""/nowhere/missing.pfx"" }},
                {{ ""Address"": ""127.0.0.1"", ""Port"": 58010 }} ] }}");
            using (var host = new Host())
            using (var client = Web.Client())
            {
                host.Start();
                // The plain binding is waited for first. The host still starts although one
                // certificate file is absent.
                Assert.True((await Web.WaitFor(client, "http://127.0.0.1:58010/admin")).IsSuccessStatusCode);
                var admin = await client.GetAsync("https://127.0.0.1:58443/admin");
                Assert.Contains("href=\"https://127.0.0.1:58443/assets/besa.css\"", await admin.Content.ReadAsStringAsync());
                // The binding without its certificate is left out entirely, so nothing answers
                // there and the request throws.
                await Assert.ThrowsAsync<HttpRequestException>(() => client.GetAsync("https://127.0.0.1:58444/admin"));
            }
        }

        [Fact]
        public async Task Settings_keep_passwords_in_the_credential_store()
        {
            // The middleware is called without a host, so redirects and links carry localhost.
            var app = Middleware.GetAppFunc(new ServiceConfiguration());
            var besa = await Web.Post(app, "/settings/setbesa", "Address=http%3A%2F%2F127.0.0.1%3A1%2Fservices&User=pflege&Password=besa-geheim");
            var td45 = await Web.Post(app, "/settings/settd45connectionstring", "Address=Data+Source%3D127.0.0.1%2C1%3BInitial+Catalog%3Dtd45&User=telbezo&Password=td45-geheim");
            // Both settings forms answer with a 302 back to the settings page.
            Assert.Equal(new[] { 302, 302 }, new[] { besa.Status, td45.Status });
            Assert.Equal("http://localhost/settings", besa.Location);

            // The file keeps the address, the user and a connection string without credentials,
            // which gains a trailing semicolon. No password text appears anywhere in it.
            var file = JObject.Parse(Web.ReadSettings(".tdbesasettings"));
            Assert.Equal(new[] { "http://127.0.0.1:1/services", "pflege", "Data Source=127.0.0.1,1;Initial Catalog=td45;" },
                new[] { (string)file["BesaWebService"], (string)file["BesaUser"], (string)file["td45ConnectionString"] });
            Assert.DoesNotContain("geheim", file.ToString());
            var settings = new TelbezoBesaSettingsProvider();
            // The settings provider returns the passwords from the credential store and appends
            // User ID and Password to the stored connection string.
            Assert.Equal("besa-geheim", settings.GetBesaServiceInfo().Password);
            Assert.Equal("Data Source=127.0.0.1,1;Initial Catalog=td45;User ID=telbezo;Password=td45-geheim", settings.GetTd45ConnectionString());
            // An empty password field keeps the stored password instead of clearing it.
            await Web.Post(app, "/settings/setbesa", "Address=http%3A%2F%2F127.0.0.1%3A1%2Fservices&User=pflege&Password=");
            await Web.Post(app, "/settings/settd45connectionstring", "Address=Data+Source%3D127.0.0.1%2C1%3BInitial+Catalog%3Dtd45&User=telbezo&Password=");
            Assert.Equal("besa-geheim", settings.GetBesaServiceInfo().Password);
            Assert.EndsWith("Password=td45-geheim", settings.GetTd45ConnectionString());

            // The page shows addresses, connection and users, but no password.
            var page = (await Web.Get(app, "/settings")).Body;
            Assert.Contains("<p>Adresse: http://127.0.0.1:1/services</p>", page);
            Assert.Contains("<p>Benutzer: pflege</p>", page);
            Assert.Contains("<p>Verbindung: Data Source=127.0.0.1,1;Initial Catalog=td45;</p>", page);
            Assert.Contains("<p>Benutzer: telbezo</p>", page);
        }

        [Fact]
        public async Task Maintenance_mode_answers_the_heading_but_for_settings_and_assets()
        {
            // In maintenance mode every other route, GET or POST, answers only the heading.
            // /settings and the assets keep answering normally.
            var app = Middleware.GetAppFunc(new ServiceConfiguration { IsMaintanceMode = true });
            Assert.Equal("<h1>Wartungsarbeiten bei besacare</h1>", (await Web.Get(app, "/admin")).Body);
            Assert.Equal("<h1>Wartungsarbeiten bei besacare</h1>", (await Web.Post(app, "/cr/suspend/1")).Body);
            Assert.Contains("settings/setbesa", (await Web.Get(app, "/settings")).Body);
            Assert.Contains(".pure-button", (await Web.Get(app, "/assets/besa.css")).Body);
        }

        [Fact]
        public async Task Virtual_path_reaches_the_same_pages_and_links_carry_it()
        {
            // ServiceConfiguration.Default serves the same routes under the /besa prefix. Its
            // generated links carry both that prefix and the https scheme, unlike the plain
            // configuration, whose redirects use http.
            var app = Middleware.GetAppFunc(ServiceConfiguration.Default);
            var admin = await Web.Get(app, "/besa/admin");
            Assert.Contains("action=\"admin/reset\"", admin.Body);
            Assert.Contains("href=\"https://localhost/besa/assets/besa.css\"", admin.Body);
            Assert.Contains(".pure-button", (await Web.Get(app, "/besa/assets/besa.css")).Body);
        }
    }
}
