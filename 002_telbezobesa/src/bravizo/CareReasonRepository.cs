/*
 * Reads and writes care reasons stored as rows of tblDiagnose, using Dapper. GetAsync loads a
 * senior's visible entries whose keyword carries the BESA prefix. UpdateAsync groups incoming
 * entries by senior and compares each senior's stored rows with them via ICareReasonComparer. It
 * then turns the added, modified and removed items into SQL commands that run one after another.
 * Modifications and removals first set status bit 2. A removal keeps the row and renames its
 * keyword with an "[ausblenden] " prefix.
 */
using Dapper;
using System;
using telbezo.besa.Model;
using telbezo.besa.Services;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Collections.Generic;
using Serilog;
using System.Data;
using System.Linq;
using System.Text;

namespace telbezo.besa.bravizo
{
    public class CareReasonRepository : ICareReasonRepository
    {
        private readonly SqlConnection _connection;
        private readonly IDataInterfaceInformationProvider _patientIdProvider;
        private readonly ICareReasonComparer _comparer;

        private string SelectDiagnoseIdAndStatusSql = 
@"
DECLARE @Status int
DECLARE @ID int

SELECT @ID = d.DiagnoseID, @Status = d.[Status]
FROM tblDiagnose d
WHERE d.SeniorID = @SeniorID and d.ATL = @ATL and d.Stichwort = @Stichwort";

        /// <summary>
        /// Sets bit 2 only when it is still clear. For example, status 1 becomes 3, while 3 stays
        /// 3.
        /// </summary>
        private string SetStatusBearbeitbarSql = 
@"
IF (@Status & 2 = 0)
BEGIN
	UPDATE tblDiagnose SET [Status] = coalesce([Status],0) | 2 WHERE DiagnoseID = @ID
END";
        public CareReasonRepository(ISqlConnectionProvider connectionProvider, 
            IDataInterfaceInformationProvider patientIdProvider,
            ICareReasonComparer comparer)
        {
            _connection = connectionProvider?.GetConnection();
            _patientIdProvider = patientIdProvider;
            _comparer = comparer;
        }
        
        public async Task<IEnumerable<CareReason>> GetAsync(int seniorID)
        {
            var keyword = CareReason.KeywordBesaStartsWith;
            // A row qualifies if its keyword starts with the prefix and its Status has bit 1 set;
            // a NULL Status excludes the row.
            var sql =
@"SELECT d.SeniorID, d.Stichwort as Keyword, d.Beschreibung as HTMLDescription, d.Ziel as HTMLGoal, d.ATL as CategoryNumber
FROM tblDiagnose d  --nur eingeblendete Diagnosen verwenden, falls eine ausgeblendete existieren würde, 
WHERE d.SeniorID = @SeniorID AND d.Stichwort LIKE @KeywordBesaStartsWith + '%' AND d.[Status] & 1 = 1";

            var result = await _connection.QueryAsync<CareReason>(
                new CommandDefinition(sql, new
                {
                    SeniorID = seniorID,
                    KeywordBesaStartsWith = keyword
                }));
            // Duplicate IDs are only logged; all rows are still returned.
            if(result.GroupBy(x => x.ID).Where(x => x.Count() > 1).Any())
            {
                Log.Warning("Der ID aus telbezo ist nicht eindeutig!");            }
            return result;
        }


        /// <summary>
        /// Returns the number of commands executed, not the number of rows changed.
        /// </summary>
        public async Task<int> UpdateAsync(IEnumerable<CareReason> entries)
        {
            // The commands are materialized once, so the loop and the returned count both work on
            // the same list.
            var skripts = (await GenerateUpdateScriptAsync(entries)).ToList();
            foreach (var skript in skripts)
            {
                await _connection.ExecuteAsync(skript);

            }
            return skripts.Count;
        }

        private async Task<IEnumerable<CommandDefinition>> GenerateUpdateScriptAsync(IEnumerable<CareReason> entries)
        {
            var result = new List<CommandDefinition>();
            foreach (var group in entries.GroupBy(x => x.SeniorID))
            {
                // Each senior's stored rows are reloaded before comparing, so the diff reflects
                // the database state at this point.
                var currentEntries = await GetAsync(group.Key);
                // The comparer receives every entry, not just this group. The diff for the current
                // senior is picked out by SeniorId, and a senior without a diff adds no commands.
                var diff = _comparer.FindDiffs(currentEntries, entries).Where(x => x.SeniorId == group.Key).FirstOrDefault();
                if (diff != null)
                {
                    result.AddRange(GenerateUpdateScriptForSingleSeniorID(diff));
                }
            }
            return result;
        }

        internal IEnumerable<CommandDefinition> GenerateUpdateScriptForSingleSeniorID(CareReasonDiffs diffs)
        {
            var result = new List<CommandDefinition>();
            // Commands are ordered as inserts, then updates, then removals, and a null list is
            // skipped.
            if(diffs.Added != null)
            {
                result.AddRange(diffs.Added.Select(x => CreateSkript(x)));
            }
            if(diffs.Modified != null)
            {
                result.AddRange(diffs.Modified.Select(x => UpdateSkript(x)));
            }
            if(diffs.Removed != null)
            {
                result.AddRange(diffs.Removed.Select(x => RemoveSkript(x)));
            }
            return result;
        }

        private CommandDefinition CreateSkript(CareReason entry)
        {
            // New rows get Status 3, which is bits 1 and 2 together, and the carer returned by
            // dbo.tdGetCurPflegerID().
            var sql = 
@"INSERT tblDiagnose(SeniorID, Status, ATL, Stichwort, Beschreibung, Ziel, PflegerID)
VALUES (@SeniorID, 3, @ATL, @Stichwort, @Beschreibung, @Ziel, dbo.tdGetCurPflegerID())";

            return new CommandDefinition(sql, new
            {
                SeniorID = entry.SeniorID,
                ATL = entry.CategoryNumber,
                Stichwort = entry.Keyword,
                Beschreibung = entry.HTMLDescription,
                Ziel = entry.HTMLGoal
            });
        }

        /// <summary>
        /// The row is located by the entry's ID: senior, ATL and keyword. The keyword written back
        /// is that same ID keyword, so only the description and goal take new values.
        /// </summary>
        private CommandDefinition UpdateSkript(CareReason entry)
        {
            var sql = new StringBuilder();
            sql.AppendLine(SelectDiagnoseIdAndStatusSql);
            sql.AppendLine(SetStatusBearbeitbarSql);
            sql.AppendLine(
@"
UPDATE tblDiagnose
SET Stichwort = @Stichwort,
    Beschreibung = @Beschreibung,
    Ziel = @Ziel
WHERE DiagnoseID = @ID");

            return new CommandDefinition(sql.ToString(), new
            {
                SeniorID = entry.ID.SeniorID,
                ATL = entry.ID.CategoryNumber,
                Stichwort = entry.ID.Keyword,
                Beschreibung = entry.HTMLDescription,
                Ziel = entry.HTMLGoal
            });
        }

        /// <summary>
        /// Hides a care reason without deleting it. For example, keyword "X" becomes "[ausblenden]
        /// X", which LEFT cuts to 100 characters.
        /// </summary>
        private CommandDefinition RemoveSkript(CareReason entry)
        {
            var sql = new StringBuilder();
            sql.AppendLine(SelectDiagnoseIdAndStatusSql);
            sql.AppendLine(SetStatusBearbeitbarSql);
            sql.AppendLine("UPDATE tblDiagnose SET Stichwort = LEFT(@StichwortNeu,100) WHERE DiagnoseID = @ID");


            // StichwortNeu is built from the ID keyword, the same value used to find the row.
            return new CommandDefinition(sql.ToString(), new
            {
                SeniorID = entry.ID.SeniorID,
                ATL = entry.ID.CategoryNumber,
                Stichwort = entry.ID.Keyword,
                StichwortNeu = "[ausblenden] " + entry.ID.Keyword
            });
        }
    }
}
