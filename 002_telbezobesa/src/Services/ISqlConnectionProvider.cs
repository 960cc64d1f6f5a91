/*
 * Supplies SQL Server connections, which callers open and dispose themselves.
 */
using System.Data.SqlClient;

namespace telbezo.besa.Services
{
  public interface ISqlConnectionProvider
  {
    SqlConnection GetConnection();
  }
}
