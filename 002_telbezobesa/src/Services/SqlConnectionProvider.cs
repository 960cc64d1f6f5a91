/*
 * Hands out a new, unopened SqlConnection per call, built from the completed connection string;
 * the caller opens and disposes it.
 */
using System.Data.SqlClient;
using telbezo.besa.Model;

namespace telbezo.besa.Services
{
    public class SqlConnectionProvider : ISqlConnectionProvider
    {
        private readonly ITelbezoBesaSettingsProvider _settingsProvider;
        public SqlConnectionProvider(ITelbezoBesaSettingsProvider settingsProvider)
        {
            _settingsProvider = settingsProvider;
        }

        public SqlConnection GetConnection()
        {
            var retVal = new SqlConnection(_settingsProvider.GetTd45ConnectionString());
            return retVal;
        }
    }
}
