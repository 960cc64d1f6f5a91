/*
 * Keeps one row per senior in tblSeniorBESA5 that maps an internal SeniorID to an exported
 * resident identifier and holds several success and suspend dates for it. Every method takes a
 * connection from the injected provider and runs a parameterised Dapper command against it.
 * GetNewResidentId creates the row: it asks GetResidentId for an existing mapping, builds a new
 * identifier through one of the two GetResidentString helpers chosen by the configured source, and
 * inserts it. The Set methods only update, so they change nothing until that row exists.
 * ResetResidentId deletes the row, so the next GetNewResidentId starts over.
 */
using System;
using System.Threading.Tasks;
using Dapper;
using telbezo.besa.Model;
using System.Linq;

namespace telbezo.besa.Services
{
    public class DataInterfaceInformationProvider : IDataInterfaceInformationProvider
    {
        private readonly ISqlConnectionProvider _connectionProvider;
        /// <summary>
        /// Supplies Source, which selects how a new identifier is built, and Prefix, which
        /// GetResidentStringFromResidentId puts in front of the SeniorID.
        /// </summary>
        private readonly ResidentIdProvider _residentIdProvider;

        public DataInterfaceInformationProvider(ISqlConnectionProvider connectionProvider, ResidentIdProvider residentIdProvider)
        {
            _connectionProvider = connectionProvider;
            _residentIdProvider = residentIdProvider;
        }

        /// <summary>
        /// Returns the first SeniorID mapped to the given identifier, or 0 when there is no row, so
        /// 0 means "not mapped".
        /// </summary>
        public async Task<int> GetSeniorId(string residentID)
        {
            string query = "SELECT SeniorID FROM tblSeniorBESA5 WHERE ResidentId = @ResidentId";
            var cmd = new CommandDefinition(query, new { ResidentId = residentID});
            var result = await _connectionProvider.GetConnection().QueryAsync<int>(cmd);
            if (result.Any()) return result.First();
            return 0;
        }

        /// <summary>
        /// With checkSuccess the extra condition counts only a mapping whose ResidentSuccessDate is
        /// set; without it any mapping counts. Null comes back when no row qualifies.
        /// </summary>
        public async Task<string> GetResidentId(int seniorId, bool checkSuccess)
        {
            string query = "SELECT ResidentId FROM tblSeniorBESA5 WHERE SeniorID = @SeniorID";
            if (checkSuccess) query += " AND NOT ResidentSuccessDate is null";
            var cmd = new CommandDefinition(query, new {SeniorID = seniorId});
            var result = await _connectionProvider.GetConnection().QueryAsync<string>(cmd);
            if (result.Any()) return result.First();
            return null;
        }

        /// <summary>
        /// Removes the whole row, so the identifier and every stored date are lost together.
        /// </summary>
        public async Task ResetResidentId(int seniorId)
        {
            string query = "DELETE tblSeniorBESA5 WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { SeniorID = seniorId});
            await _connectionProvider.GetConnection().ExecuteAsync(cmd);
        }

        /// <summary>
        /// A missing row and a NULL column both come back as DateTime.MinValue, so callers cannot
        /// tell them apart; the next two getters behave the same way.
        /// </summary>
        public async Task<DateTime> GetDateExchangeResident(int seniorId)
        {
            string query = "SELECT ResidentSuccessDate FROM tblSeniorBESA5 WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { SeniorID = seniorId });
            var result = await _connectionProvider.GetConnection().QueryAsync<DateTime?>(cmd);
            if (result.Any()) return result.First() ?? DateTime.MinValue;
            return DateTime.MinValue;
        }

        public async Task<DateTime> GetDateExchangeRessource(int seniorId)
        {
            string query = "SELECT RessourceSuccessDate FROM tblSeniorBESA5 WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { SeniorID = seniorId });
            var result = await _connectionProvider.GetConnection().QueryAsync<DateTime?>(cmd);
            if (result.Any()) return result.First() ?? DateTime.MinValue;
            return DateTime.MinValue;
        }

        public async Task<DateTime> GetDateExchangeCaredata(int seniorId)
        {
            string query = "SELECT CaredataSuccessDate FROM tblSeniorBESA5 WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { SeniorID = seniorId });
            var result = await _connectionProvider.GetConnection().QueryAsync<DateTime?>(cmd);
            if (result.Any()) return result.First() ?? DateTime.MinValue;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Unlike the exchange-date getters, this keeps null for both a missing row and a NULL
        /// column.
        /// </summary>
        public async Task<DateTime?> GetDateSuspendPatientImport(int seniorId)
        {
            string query = "SELECT SuspendPatientImportDate FROM tblSeniorBESA5 WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { SeniorID = seniorId });
            var result = await _connectionProvider.GetConnection().QueryAsync<DateTime?>(cmd);
            if (result.Any()) return result.First();
            return null;
        }

        public async Task<string> GetNewResidentId(int seniorId)
        {
            string residentId = null;

            // Prüfen, ob bereits ein ResidentId für den Senior generiert wurde, die komplett erfolgreich war (ResidentSuccessDate != null)
            // Wenn ja, dann einen Fehler werfen, sonst neue erzeugen und ablegen
            if (!string.IsNullOrEmpty(await GetResidentId(seniorId, true)))
            {
                // A confirmed identifier is never replaced here; ResetResidentId has to run first.
                throw new InvalidOperationException($"Für diesen SeniorID ({seniorId}) wurde bereits ein ResidentId erzeugt!");
            }
            
            // An identifier that is stored but not yet confirmed is reused as it is, so repeated
            // calls before success return the same value and insert no second row.
            residentId = await GetResidentId(seniorId, false);
            if (string.IsNullOrEmpty(residentId))
            {
                var resId = _residentIdProvider.Source;
                var residentString = string.Empty;
                // Source is compared without regard to case; a value other than the three checked
                // leaves residentString empty.
                if (resId.Equals("SeniorID", StringComparison.CurrentCultureIgnoreCase))
                {
                    residentString = GetResidentStringFromResidentId(seniorId);
                }
                else if (resId.Equals("SeniorenNummer", StringComparison.CurrentCultureIgnoreCase))
                {
                    residentString = await GetResidentStringFromSeniorenNummer(seniorId);
                }
                else if (resId.Equals("SeniorenNummer1", StringComparison.CurrentCultureIgnoreCase))
                {
                    residentString = await GetResidentStringFromSeniorenNummer(seniorId, "SeniorenNummer1");
                }

                // An empty result, for example a senior whose SeniorenNummer is NULL, inserts
                // nothing and returns an empty string.
                if (!string.IsNullOrEmpty(residentString))
                {
                    var iquery = "INSERT tblSeniorBESA5(SeniorID, ResidentId) VALUES (@SeniorID, @ResidentId)";
                    var icmd = new CommandDefinition(iquery, new { SeniorID = seniorId, ResidentId = residentString});
                    await _connectionProvider.GetConnection().ExecuteAsync(icmd);
                }

                residentId = residentString;
            }

            return residentId;
        }

        /// <summary>
        /// With Prefix "R" and seniorId 42 the result is "R42"; nothing is read from the database.
        /// </summary>
        public string GetResidentStringFromResidentId(int seniorId)
        {
            string prefix = _residentIdProvider.Prefix;
            return $"{prefix}{seniorId}";
        }

        /// <summary>
        /// The column argument only picks one of two fixed queries: any value other than
        /// SeniorenNummer1 reads SeniorenNummer. coalesce turns NULL into an empty string, and a
        /// missing senior also gives an empty string.
        /// </summary>
        public async Task<string> GetResidentStringFromSeniorenNummer(int seniorId, string column = "SeniorenNummer")
        {
            string query = "SELECT coalesce(SeniorenNummer,'') FROM tblSenior WHERE SeniorID = @SeniorID";
            if (column.Equals("SeniorenNummer1", StringComparison.CurrentCultureIgnoreCase))
            {
                query = "SELECT coalesce(SeniorenNummer1,'') FROM tblSenior WHERE SeniorID = @SeniorID";
            }
            var cmd = new CommandDefinition(query, new { SeniorID = seniorId });
            var result = await _connectionProvider.GetConnection().QueryAsync<string>(cmd);
            if (result.Any()) return result.First() ?? string.Empty;
            return string.Empty;
        }

        /// <summary>
        /// The date is sent as text in the format "yyyyMMdd HH:mm", so seconds are dropped:
        /// 14:35:59 is stored as 14:35. The other Set methods format dates the same way.
        /// </summary>
        public async Task SetDateExchangeResident(int seniorId, DateTime date)
        {
            string query = "UPDATE tblSeniorBESA5 SET ResidentSuccessDate = @ResidentSuccessDate WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { ResidentSuccessDate = date.ToString("yyyyMMdd HH:mm"), SeniorID = seniorId});
            await _connectionProvider.GetConnection().ExecuteAsync(cmd);
        }

        /// <summary>
        /// A null date writes NULL and so clears the stored value.
        /// </summary>
        public async Task SetDateExchangeRessource(int seniorId, DateTime? date)
        {
            string query = "UPDATE tblSeniorBESA5 SET RessourceSuccessDate = @RessourceSuccessDate WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { RessourceSuccessDate = date?.ToString("yyyyMMdd HH:mm"), SeniorID = seniorId});
            await _connectionProvider.GetConnection().ExecuteAsync(cmd);
        }

        public async Task SetDateExchangeCaredata(int seniorId, DateTime date)
        {
            string query = "UPDATE tblSeniorBESA5 SET CaredataSuccessDate = @CaredataSuccessDate WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { CaredataSuccessDate = date.ToString("yyyyMMdd HH:mm"), SeniorID = seniorId});
            await _connectionProvider.GetConnection().ExecuteAsync(cmd);
        }

        public async Task SetDateSuspendPatientImport(int seniorId, DateTime date)
        {
            string query = "UPDATE tblSeniorBESA5 SET SuspendPatientImportDate = @SuspendPatientImportDate WHERE SeniorID = @SeniorID";
            var cmd = new CommandDefinition(query, new { SuspendPatientImportDate = date.ToString("yyyyMMdd HH:mm"), SeniorID = seniorId });
            await _connectionProvider.GetConnection().ExecuteAsync(cmd);
        }
    }
}
