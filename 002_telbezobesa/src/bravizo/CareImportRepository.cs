/*
 * Reads the BESA measures of one senior from tblSeniorBESALeistung with Dapper, over a connection
 * taken once from ISqlConnectionProvider at construction.
 */
using Dapper;
using System;
using telbezo.besa.Model;
using telbezo.besa.Services;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Collections.Generic;
using Serilog;

namespace telbezo.besa.bravizo
{
    public class CareImportRepository : ICareImportRepository
    {
        private readonly SqlConnection _connection;

        public CareImportRepository(ISqlConnectionProvider connectionProvider)
        {
            _connection = connectionProvider?.GetConnection();
        }

        public async Task<IEnumerable<BesaMeasure>> GetBesaMeasures(int seniorId)
        { 
            // Rows are grouped by BESALeistungID, and Frequency sums Anzahl with NULL counted as
            // 0. FOR XML PATH joins the keywords of the linked tblMaßnahme rows with ", " and the
            // non-empty remarks with "; ". STUFF then removes the leading two-character separator,
            // so remarks "a" and "b" give "a; b". Details wraps the keywords in a bold paragraph
            // and the remarks in a second paragraph.
            var sql =
@"SELECT q.MeasureNumber, q.Frequency, 
	'<p><strong>' + coalesce(q.Stichworte,'') + '</strong></p><p>' + coalesce(q.Bemerkungen,'') + '</p>' as Details 
FROM (SELECT BESALeistungID as MeasureNumber, sum(coalesce(Anzahl,0)) as Frequency,
		STUFF((SELECT N', ' + coalesce(m.Stichwort,'') FROM tblMaßnahme m 
			WHERE m.MaßnahmeID IN(SELECT MaßnahmeID FROM tblSeniorBESALeistung l0 
					WHERE l0.SeniorID = l.SeniorID AND l0.BESALeistungID = l.BESALeistungID) 
			FOR XML PATH(N'')),1,2,N'') AS Stichworte,
		STUFF((SELECT N'; ' + l1.Bemerkung FROM tblSeniorBESALeistung l1 
			WHERE l1.SeniorID = l.SeniorID AND l1.BESALeistungID = l.BESALeistungID AND LEN(coalesce(l1.Bemerkung,'')) > 0
			FOR XML PATH(N'')),1,2,N'') AS Bemerkungen
	FROM tblSeniorBESALeistung l
	WHERE SeniorID = @SeniorID
	GROUP BY SeniorID, BESALeistungID
) q";
            return await _connection.QueryAsync<BesaMeasure>(
                new CommandDefinition(sql, new
                {
                    SeniorID = seniorId
                }));

        }
    }
}
