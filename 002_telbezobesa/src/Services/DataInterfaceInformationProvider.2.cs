/*
 * Reads and updates a senior's row in taBesaDataInterfaceInformation, which holds resident IDs,
 * the resident, resource and care data exchange dates, and the patient import suspension date.
 * Every method opens its own connection from the provider, runs one parameterized statement and
 * closes the connection when the using block ends. Reads return a default value when no row or a
 * NULL column is found. The date setters require exactly one changed row and throw otherwise, so a
 * row for the senior must already exist.
 */
using telbezo.besa.bravizo;
using System.Threading.Tasks;
using System;

namespace telbezo.besa.Services
{
  public sealed class DataInterfaceInformationProvider : IDataInterfaceInformationProvider
  {
    private readonly ISqlConnectionProvider _provider;

    public DataInterfaceInformationProvider(ISqlConnectionProvider provider)
    {
      _provider = provider;
    }

    /// <summary>
    /// ExecuteScalarAsync returns the first column of the first row, so with several rows for one
    /// senior only one ID comes back. With checkSuccess, the row must also have a
    /// successDateTimeResident. No row or a NULL value gives null.
    /// </summary>
    public async Task<string> GetResidentId(int seniorId, bool checkSuccess)
    {
      const string checkedSql = @"SELECT residentId
                                    FROM taBesaDataInterfaceInformation
                                   WHERE seniorId = @seniorId
                                     AND successDateTimeResident is not NULL";

      const string sql = @"SELECT residentId
                             FROM taBesaDataInterfaceInformation
                            WHERE seniorId = @seniorId";


      using (var connection = _provider.GetConnection())
      {
        // The connection is opened synchronously; only the command itself runs asynchronously.
        connection.Open();

        var command = connection.CreateCommand();
        // Both queries take the same @seniorId parameter, so it is added once for either choice.
        command.CommandText = checkSuccess ? checkedSql : sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);

        // The as cast turns DBNull into null as well.
        var residentId = await command.ExecuteScalarAsync() as string;
        return residentId;
      }
    }

    /// <summary>
    /// Returns null when the row is missing or residentIdNew is NULL.
    /// </summary>
    public async Task<string> GetNewResidentId(int seniorId)
    {
      string sql = @"SELECT residentIdNew
                       FROM taBesaDataInterfaceInformation
                      WHERE seniorId = @seniorId
                        AND residentIdNew is not NULL";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);

        var residentId = await command.ExecuteScalarAsync() as string;
        return residentId;
      }
    }

    /// <summary>
    /// Clears residentIdNew without checking the changed row count, so an unknown senior ID changes
    /// nothing and raises no error.
    /// </summary>
    public async Task ResetResidentId(int seniorID)
    {
      string sql = @"UPDATE taBesaDataInterfaceInformation
                        SET residentIdNew = NULL
                      WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorID);

        await command.ExecuteScalarAsync();
      }
    }

    /// <summary>
    /// Returns 0 when no row matches or the column is NULL, because as int? yields null for a
    /// missing value, for DBNull, or for any value that is not a boxed int.
    /// </summary>
    public async Task<int> GetSeniorId(string residentId)
    {
      string sql =
      @"SELECT seniorId
          FROM taBesaDataInterfaceInformation
         WHERE residentId = @residentId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@residentId", residentId);

        var seniorId = await command.ExecuteScalarAsync() as int?;

        return seniorId.GetValueOrDefault();
      }
    }

    /// <summary>
    /// A missing row or a NULL column yields default(DateTime), that is DateTime.MinValue, rather
    /// than an exception.
    /// </summary>
    public async Task<DateTime> GetDateExchangeResident(int seniorId)
    {
      const string sql =
      @"SELECT dateExchangeResident
          FROM taBesaDataInterfaceInformation
         WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);

        var result = await command.ExecuteScalarAsync();

        // ExecuteScalarAsync returns null when there is no row and DBNull.Value when the column is
        // NULL, so both must be checked before the cast.
        if (result == null || result == DBNull.Value)
        {
          return default(DateTime);
        }

        return (DateTime)result;
      }
    }

    /// <summary>
    /// Same lookup as GetDateExchangeResident, for dateExchangeRessource.
    /// </summary>
    public async Task<DateTime> GetDateExchangeRessource(int seniorId)
    {
      const string sql =
      @"SELECT dateExchangeRessource
          FROM taBesaDataInterfaceInformation
         WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);

        var result = await command.ExecuteScalarAsync();

        if (result == null || result == DBNull.Value)
        {
          return default(DateTime);
        }

        return (DateTime)result;
      }
    }

    /// <summary>
    /// Same lookup for dateExchangeCaredata, giving DateTime.MinValue when nothing is stored.
    /// </summary>
    public async Task<DateTime> GetDateExchangeCaredata(int seniorId)
    {
      const string sql =
      @"SELECT dateExchangeCaredata
          FROM taBesaDataInterfaceInformation
         WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);

        var result = await command.ExecuteScalarAsync();

        if (result == null || result == DBNull.Value)
        {
          return default(DateTime);
        }

        return (DateTime)result;
      }
    }

    /// <summary>
    /// Unlike the exchange dates, a missing row or a NULL column gives null here.
    /// </summary>
    public async Task<DateTime?> GetDateSuspendPatientImport(int seniorId)
    {
      const string sql =
      @"SELECT dateSuspendPatientImport
          FROM taBesaDataInterfaceInformation
         WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);

        var result = await command.ExecuteScalarAsync();

        if (result == null || result == DBNull.Value)
        {
          return null;
        }

        return (DateTime)result;
      }
    }

    /// <summary>
    /// Only updates an existing row. Zero changed rows (no row for the senior) and more than one
    /// both throw, after the update has already run.
    /// </summary>
    public async Task SetDateExchangeResident(int seniorId, DateTime date)
    {
      const string sql =
      @"UPDATE taBesaDataInterfaceInformation
           SET dateExchangeResident = @date
         WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);
        command.Parameters.AddWithValue("@date", date);

        var rows = await command.ExecuteNonQueryAsync();

        if (rows != 1)
        {
          throw new Exception("Wrong number of changed rows");
        }
      }
    }

    /// <summary>
    /// A null date clears the column.
    /// </summary>
    public async Task SetDateExchangeRessource(int seniorId, DateTime? date)
    {
      const string sql =
      @"UPDATE taBesaDataInterfaceInformation
           SET dateExchangeRessource = @date
         WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);

        if (date.HasValue)
        {
          command.Parameters.AddWithValue("@date", date);
        }
        else
        {
          // DBNull.Value is passed explicitly because SqlClient treats a parameter whose value is
          // null as not supplied, and the statement would then fail.
          command.Parameters.AddWithValue("@date", DBNull.Value);
        }

        var rows = await command.ExecuteNonQueryAsync();

        if (rows != 1)
        {
          // The message carries the senior ID to trace which row was missing or duplicated.
          throw new Exception($"Wrong number of changed rows, seniorId = {seniorId}");
        }
      }
    }

    /// <summary>
    /// Same single-row rule as SetDateExchangeResident, for dateExchangeCaredata.
    /// </summary>
    public async Task SetDateExchangeCaredata(int seniorId, DateTime date)
    {
      const string sql =
      @"UPDATE taBesaDataInterfaceInformation
           SET dateExchangeCaredata = @date
         WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);
        command.Parameters.AddWithValue("@date", date);

        var rows = await command.ExecuteNonQueryAsync();

        if (rows != 1)
        {
          throw new Exception("Wrong number of changed rows");
        }
      }
    }

    /// <summary>
    /// Sets the suspension date read by GetDateSuspendPatientImport and throws unless exactly one
    /// row changed.
    /// </summary>
    public async Task SetDateSuspendPatientImport(int seniorId, DateTime date)
    {
      const string sql =
      @"UPDATE taBesaDataInterfaceInformation
           SET dateSuspendPatientImport = @date
         WHERE seniorId = @seniorId";

      using (var connection = _provider.GetConnection())
      {
        connection.Open();

        var command = connection.CreateCommand();
        command.CommandText = sql;
        command.Parameters.AddWithValue("@seniorId", seniorId);
        command.Parameters.AddWithValue("@date", date);

        var rows = await command.ExecuteNonQueryAsync();

        if (rows != 1)
        {
          throw new Exception($"Wrong number of changed rows, seniorId = {seniorId}");
        }
      }
    }
  }
}
