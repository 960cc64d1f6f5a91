/*
 * Returns a SQL Server connection string with user ID and password removed, first through
 * SqlConnectionStringBuilder and then through two regular expressions.
 */
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace telbezo.besa.Services
{
    public static class ConnectionStringHelper
    {
        public static string RemoveUserAndPasswordFromConnectionString(string cs)
        {
            // The builder throws ArgumentException for a string it cannot parse.
            SqlConnectionStringBuilder conStringBuilder = new SqlConnectionStringBuilder(cs);
            conStringBuilder.UserID = string.Empty;
            conStringBuilder.Password = string.Empty;
            conStringBuilder.UserID = string.Empty;
            conStringBuilder.Password = string.Empty;

            string csWithoutUserAndPassword = conStringBuilder.ConnectionString;

            // Removes keys left with an empty value, matching case-insensitively and also at the
            // end of the string; e.g. "...;User ID=;Password=" becomes "...;".
            csWithoutUserAndPassword = Regex.Replace(csWithoutUserAndPassword, "user id=(;|$)", "", RegexOptions.IgnoreCase);
            csWithoutUserAndPassword = Regex.Replace(csWithoutUserAndPassword, "password=(;|$)", "", RegexOptions.IgnoreCase);

            return csWithoutUserAndPassword;
        }
    }
}
