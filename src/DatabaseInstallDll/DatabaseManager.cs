/*
 * Base class for the installer types: it stores the server name, database name and SQL
 * credentials, and owns one SqlServer helper built with a reference back to this manager. Dispose
 * follows the standard disposable pattern. An explicit Dispose releases the SqlServer helper and
 * suppresses finalization. The finalizer only marks the object disposed.
 */
using ZentavioBase.Core;
using log4net;
using System;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace DatabaseInstallDll
{
    public class DatabaseManager : System.IDisposable
    {

        [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);

        /// <summary>
        /// Makes a second Dispose call, or the finalizer after Dispose, do nothing.
        /// </summary>
        private bool disposed = false;
        
        private string _databaseName;
        private string _sqlServerName;
        private string _sqlUserName;
        private string _sqlPassword;
        private SqlServer _sqlServer;

        public DatabaseManager(string sqlServerName, string databaseName, string userName, string password)
        {

            _sqlServerName = sqlServerName;
            _databaseName = databaseName;
            _sqlUserName = userName;
            _sqlPassword = password;

            // The helper is given this manager, and the derived classes use it through the
            // SqlServer property for all database access.
            _sqlServer = new SqlServer(this, userName, password);
        }


        public void Dispose()
        {
            Dispose(true);
            TraceHelper.WriteLineToConsole("DatabaseManager Dispose");


            // After an explicit Dispose the finalizer is not needed, so it is suppressed.
            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Only the explicit Dispose path touches _sqlServer, because during finalization
                // that object may already have been finalized.
                if (disposing)
                {
                    if (_sqlServer != null)
                    {
                        _sqlServer.Dispose();
                        TraceHelper.WriteLineToConsole("DatabaseManager Dispose(bool disposing)");
                    }
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called; it passes false, so the SqlServer helper is left
        /// to its own finalization.
        /// </summary>
        ~DatabaseManager()
        {
            Dispose(false);
            TraceHelper.WriteLineToConsole("DatabaseManager Destructor ~DatabaseManager");
        }

        public string DatabaseName
        {
            get
            {
                return _databaseName;
            }
        }

        public string SqlServerName 
        {
            get
            {
                return _sqlServerName;
            }
        }

        public string SqlUserName
        {
            get
            {
                return _sqlUserName;
            }
        }

        public string SqlPassword
        {
            get
            {
                return _sqlPassword;
            }
        }

        public SqlServer SqlServer
        {
            get
            {
                return _sqlServer;
            }
        }

    }
}
