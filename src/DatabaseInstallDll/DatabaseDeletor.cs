/*
 * Drops a database through the connection inherited from DatabaseManager. deleteDatabase returns
 * true with errorId 0 on success; on a failed connection, a failed DROP or an exception it returns
 * false with ZENTAVIO_ERR_UNKNOWN.
 */
using System;
using System.Data.SqlClient;


namespace DatabaseInstallDll
{
    public class DatabaseDeletor : DatabaseManager
    {
        private const string DB_DROP_DATABASE = "DROP DATABASE";


        public DatabaseDeletor(string sqlServerName, string databaseName, string userName, string password)
            : base(sqlServerName, databaseName, userName, password)
        {
        }

        public bool deleteDatabase(out int errorId)
        {
            TraceHelper.WriteLine("Start delete database {0} on SQL Server {1}", DatabaseName, SqlServerName);

            errorId = 0;
            bool res = true;
            // Tracks whether openConnection succeeded, so the finally block closes only a
            // connection this call opened.
            bool opened = false;
            try
            {
                if (SqlServer.openConnection(false))
                {
                    opened = true;
                    // The name is bracket-quoted with any ']' doubled, so "a]b" becomes DROP
                    // DATABASE [a]]b]. A null name gives DROP DATABASE [].
                    string script = DB_DROP_DATABASE + " [" + (DatabaseName ?? string.Empty).Replace("]", "]]") + "]";
                    res = SqlServer.executeScript(script);
                    if (!res)
                    {
                        errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
                    }
                }
                else
                {
                    // Both failure paths report the same errorId, so callers cannot tell a
                    // connection failure from a failed DROP.
                    res = false;
                    errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
                }
            }
            catch (System.Exception exc)
            {
                TraceHelper.Write(exc);
                res = false;
                errorId = ZentavioBase.Core.ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN;
            }
            finally
            {
                if (opened)
                {
                    SqlServer.closeConnection();
                }
            }
            return res;
        }
    }
}
