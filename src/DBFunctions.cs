/*
 * Reads rows from the MySQL database into a DataTable, using a connection string that the app
 * settings supply. The adapter opens the connection for Fill and closes it again. Caller values
 * reach the query only as bound parameters.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace MODGLUPDTJV
{
    public static class DBFunctions
    {
        public static string dsnCompType = ConfigurationManager.AppSettings["dsnCompType"];
        public static string dsnCompStr = ConfigurationManager.AppSettings["dsnCompStr"];

        // Opens a connection to the company database and fills a table with the query's rows.
        public static DataTable getdata(string mType, string mConnStr, string mQuery, params MySqlParameter[] mParams)
        {
            DataTable dt = new DataTable();
            using (var conn = new MySqlConnection(mConnStr))
            using (var da = new MySqlDataAdapter(mQuery, conn))
            {
                // Values bind to placeholders in the query text, so they are never spliced into
                // the SQL.
                da.SelectCommand.Parameters.AddRange(mParams);
                da.Fill(dt);
            }
            return dt;
        }
    }
}
