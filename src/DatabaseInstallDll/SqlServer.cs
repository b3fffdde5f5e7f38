using System;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;

namespace DatabaseInstallDll
{
    /// <summary>
    /// The SQL Server connection of a DatabaseManager, whose server and database name it uses. A
    /// null user name means Windows authentication.
    /// </summary>
    public class SqlServer : IDisposable
    {
        private const string MASTER_DATABASE = "master";
        private const string SQL_DATABASE_EXISTS = "SELECT COUNT(*) FROM [master].[dbo].[sysdatabases] WHERE [name] = @name";
        // A batch ends at a line holding only GO, as in sqlcmd and Management Studio.
        private static readonly Regex BatchSeparator = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

        private readonly DatabaseManager _manager;
        private readonly string _userName;
        private readonly string _password;
        private SqlConnection _connection;

        public SqlServer(DatabaseManager manager, string userName, string password)
        {
            _manager = manager;
            _userName = userName;
            _password = password;
        }

        public bool IsDatabaseExist()
        {
            using (SqlConnection connection = createConnection(MASTER_DATABASE))
            using (SqlCommand command = new SqlCommand(SQL_DATABASE_EXISTS, connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@name", _manager.DatabaseName);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        /// <summary>
        /// Opens the connection the scripts run on: to the database itself, or to master. An open
        /// connection is closed first.
        /// </summary>
        public bool openConnection(bool useDatabase)
        {
            closeConnection();
            try
            {
                _connection = createConnection(useDatabase ? _manager.DatabaseName : MASTER_DATABASE);
                _connection.Open();
                return true;
            }
            catch (Exception exc)
            {
                TraceHelper.Write(exc);
                closeConnection();
                return false;
            }
        }

        /// <summary>Runs a script on the open connection, batch by batch; false when a batch fails.</summary>
        public bool executeScript(string script)
        {
            return execute(_connection, script);
        }

        /// <summary>Runs a script on its own connection to master, as the CREATE DATABASE must.</summary>
        public bool executeMainScript(string script)
        {
            using (SqlConnection connection = createConnection(MASTER_DATABASE))
            {
                try
                {
                    connection.Open();
                }
                catch (Exception exc)
                {
                    TraceHelper.Write(exc);
                    return false;
                }
                return execute(connection, script);
            }
        }

        /// <summary>The first column of the first row of a query on the open connection.</summary>
        public object executeScalar(string query)
        {
            using (SqlCommand command = new SqlCommand(query, _connection))
            {
                return command.ExecuteScalar();
            }
        }

        public void closeConnection()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        public void Dispose()
        {
            closeConnection();
        }

        private SqlConnection createConnection(string database)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = _manager.SqlServerName;
            builder.InitialCatalog = database;
            if (_userName == null)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = _userName;
                builder.Password = _password;
            }
            return new SqlConnection(builder.ConnectionString);
        }

        private static bool execute(SqlConnection connection, string script)
        {
            foreach (string batch in BatchSeparator.Split(script))
            {
                if (batch.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    using (SqlCommand command = new SqlCommand(batch, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception exc)
                {
                    // The batch text is not logged, as it may hold passwords.
                    TraceHelper.WriteError("Script batch failed");
                    TraceHelper.Write(exc);
                    return false;
                }
            }
            return true;
        }
    }
}
