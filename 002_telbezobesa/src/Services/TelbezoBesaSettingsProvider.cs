/*
 * Stores the settings in the .tdbesasettings file through the base class and keeps passwords in
 * the Windows credential store via CredentialManagement. Connection-string credentials are filed
 * under server and database, and the web service password under user and address. Save and load
 * must therefore build the same target from the same values.
 */
using System.Data.Common;
using System.Data.SqlClient;
using telbezo.besa.Model;
using CredentialManagement;

namespace telbezo.besa.Services
{
    public class TelbezoBesaSettingsProvider : SettingsProviderBase<TelbezoBesaSettings>, ITelbezoBesaSettingsProvider
    {
        public TelbezoBesaSettingsProvider() : base(".tdbesasettings")
        {
        }    

        /// <summary>
        /// Reads the file on every call. For SQL authentication with a server and database but no
        /// user or password, the stored credential fills both. For example, Data Source=srv and
        /// Initial Catalog=db look up the target built from srv and db. The result is the builder's
        /// normalized string, and an empty setting is returned unchanged.
        /// </summary>
        public string GetTd45ConnectionString()
        {
            // get from configfile
            var cfgCS = GetSettings().td45ConnectionString;
            if (!string.IsNullOrEmpty(cfgCS))
            {
                var csb = new SqlConnectionStringBuilder(cfgCS);
                // try to complete without user/pwd
                if (!string.IsNullOrEmpty(csb.DataSource) && !string.IsNullOrEmpty(csb.InitialCatalog) && !csb.IntegratedSecurity)
                {
                    if (string.IsNullOrEmpty(csb.UserID) || string.IsNullOrEmpty(csb.Password))
                    {
                        var cred = GetTd45CsUserCredential(csb.DataSource, csb.InitialCatalog);
                        // Without a stored user name, the string is returned without credentials.
                        if (!string.IsNullOrEmpty(cred.Username))
                        {
                            csb.UserID = cred.Username;
                            csb.Password = cred.Password;
                        }
                    }
                }
                // write back constructed cs...
                cfgCS = csb.ConnectionString;
            }
            return cfgCS;
        }

        /// <summary>
        /// An empty cs clears the stored string. With a user name, the credential is saved first
        /// under server and database, and the file then gets the string without user and password.
        /// </summary>
        public void SetTd45ConnectionString(string cs)
        {
            var settings = GetSettings();
            settings.td45ConnectionString = null; // in each case...
            if (!string.IsNullOrEmpty(cs))
            {
                var csb = new SqlConnectionStringBuilder(cs);
                if (!string.IsNullOrEmpty(csb.DataSource) && !string.IsNullOrEmpty(csb.InitialCatalog) && !string.IsNullOrEmpty(csb.UserID))
                {
                    var cred = GetTd45CsUserCredential(csb.DataSource, csb.InitialCatalog);
                    cred.Username = csb.UserID;
                    cred.Password = csb.Password;
                    cred.Save();
                }
                settings.td45ConnectionString = ConnectionStringHelper.RemoveUserAndPasswordFromConnectionString(csb.ConnectionString);
            }
            SetSettings(settings);
        }

        public ServiceInfo GetBesaServiceInfo()
        {
            var settings = GetSettings();
            // The password comes only from the credential store; the file holds just the user and
            // the address.
            var cred = GetBesaUserCredential(settings.BesaUser, settings.BesaWebService);
            return new ServiceInfo() { Address = settings.BesaWebService, User = settings.BesaUser, Password = cred.Password };
        }

        public void SetBesaServiceInfo(ServiceInfo info)
        {
            var settings = GetSettings();
            settings.BesaWebService = info.Address;
            settings.BesaUser = info.User;
            SetSettings(settings);

            // The target is built from the values just saved, matching what GetBesaServiceInfo
            // later looks up.
            var cred = GetBesaUserCredential(settings.BesaUser, settings.BesaWebService);
            cred.Username = settings.BesaUser;
            cred.Password = info.Password;
            cred.Save();
        }

        /// <summary>
        /// Returns a new object with only these fields copied. The connection string, web service
        /// address and user stay null, and missing institution values become empty strings.
        /// </summary>
        public TelbezoBesaSettings GetTelbezoBesaSettings()
        {
            var retVal = new TelbezoBesaSettings();
            var settings = GetSettings();
            retVal.InstitutionId = settings.InstitutionId ?? string.Empty;
            retVal.InstitutionName = settings.InstitutionName ?? string.Empty;
            retVal.ResidentIdPrefix = settings.ResidentIdPrefix;
            retVal.ResidentIdSource = settings.ResidentIdSource;
            retVal.IsCareReasonDiffVisible = settings.IsCareReasonDiffVisible;
            retVal.IsPartnerUpdateEnabled = settings.IsPartnerUpdateEnabled;     
            retVal.IsPatientImportEnabled = settings.IsPatientImportEnabled;           

            return retVal;
        }


        private Credential GetBesaUserCredential(string user, string serviceuri)
        {
            var target = "telbezo.besa.ws:user=" + user + ";serviceuri=" + serviceuri;
            var cred = new Credential() { Target = target, PersistanceType = PersistanceType.LocalComputer, Type = CredentialType.Generic };
            // Load fills the user name and password when an entry with this target exists on the
            // machine.
            cred.Load();
            return cred;
        }

        private Credential GetTd45CsUserCredential(string server, string db)
        {
            var target = "telbezo.besa.bravizo:Data Source=" + server + ";InitialCatalog=" + db;
            var cred = new Credential() { Target = target, PersistanceType = PersistanceType.LocalComputer, Type = CredentialType.Generic };
            cred.Load();
            return cred;
        }

    }
}
