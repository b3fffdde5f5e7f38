/*
 * Performs the SQL Server work of a setup program: locating instances, probing databases and
 * default data paths, reading the server version, switching network protocols, ForceEncryption and
 * login mode, restarting the service, and creating or upgrading databases through
 * DatabaseInstallDll. Many public methods come as a pair whose short form passes "NT" and null
 * credentials; "NT" selects Windows authentication, any other value a SQL login with the given
 * user and password. Protocol changes share one path: normalize the instance string, read the
 * version with getSqlServerVersion, edit settings through SQL-DMO for 8.x or a versioned WMI
 * ComputerManagement namespace for 9.x and later, then call restartSQLServer when something
 * changed. Restarting a named instance is followed by CheckDBStatus, which shares the ResourceDB
 * retry fields with restartSQLServer. Messages go to the injected ILogger, and failures surface as
 * nested CAError subclasses or rethrown library exceptions.
 */
using System;
using System.Collections;
using Microsoft.Data.SqlClient;
using System.Data;
using System.IO;
using Zentavio.UiWiz.Common;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Management;
using System.Windows.Forms;
using System.Data.SqlTypes;
using CAFrameworkNS;
using System.Threading;
using System.Text.RegularExpressions;
using System.Xml.Schema;
using System.Security.Principal;
using System.Security.AccessControl;
using DatabaseInstallDll;


using System.Reflection;
using Zentavio.SQL;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using ServerConnection = Microsoft.SqlServer.Management.Common.ServerConnection;

namespace DBAction
{
    /// <summary>
    /// Keeps no open connection between calls: SMO-based methods create their own Server object per
    /// call, and the only field that changes after construction is ResourceDBErrorRetry. The nested
    /// error classes are private, so outside code sees them only as CAError.
    /// </summary>
    public class DatabaseOperations
    {
        /// <summary>
        /// Receives the formatted messages from log(); the constructor stores it unchecked, so a
        /// null logger turns the first logging call into a NullReferenceException.
        /// </summary>
        private ILogger logReceiver;
        /// <summary>
        /// Counts the retries CheckDBStatus has already made for the current restart;
        /// restartSQLServer sets it to 0 before the first check and CheckDBStatus increments it
        /// before each recursive attempt.
        /// </summary>
        private int ResourceDBErrorRetry;
        /// <summary>
        /// Text looked for in the message of the exception two levels below the one CheckDBStatus
        /// catches; only a match on it leads to a retry.
        /// </summary>
        private string ResourceDBErrorMsg = "'mssqlsystemresource' is being recovered";
        /// <summary>
        /// Cap on retries: with 5, CheckDBStatus opens a connection at most six times, the first
        /// attempt plus five retries.
        /// </summary>
        private int ResourceDBErrorMaxRetry = 5;
        /// <summary>
        /// Pause before a retry, in seconds; CheckDBStatus multiplies it by 1000 for Thread.Sleep,
        /// so the value 1 waits one second and five retries add about five seconds.
        /// </summary>
        private int ResourceDBErrorDelay = 1;

        #region Constructor

        /// <summary>
        /// Only the logger is injected; the retry settings keep their field initializers and cannot
        /// be changed from outside.
        /// </summary>
        public DatabaseOperations(ILogger logReceiver)
        {
            this.logReceiver = logReceiver;
        }

        #endregion

        /// <summary>
        /// Treats s as a composite format string and fills {0}, {1} and so on from args, so text
        /// passed as s with literal braces must double them or String.Format throws
        /// FormatException. Callers pass an empty array when the text is already complete.
        /// </summary>
        private void log(string s, params object[] args)
        {
            string text = String.Format(s, args);
            logReceiver.log(text);
        }

        /// <summary>
        /// Detects a 64-bit Windows by the presence, not the content, of the ProgramFilesDir (x86)
        /// value, which 64-bit Windows defines under this key; a missing key or value gives false.
        /// findSQLInstances uses the answer to choose between the registry and SMO for local
        /// instances.
        /// </summary>
        public bool Is64Bit()
        {
            bool ret = false;

            try
            {
                // run only on local machine, maybe not on server
                using (RegistryKey rkHKLM = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, Environment.MachineName))
                {
                    using (RegistryKey rkLocalKey = rkHKLM.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\"))
                    {
                        if (rkLocalKey != null)
                        {
                            if (rkLocalKey.GetValue("ProgramFilesDir (x86)") != null)
                            {
                                ret = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; ret keeps its initial false, so the
                // closing log line then reports a 32-bit system.
                log("DatabaseOperations.Is64Bit: Could not evaluate if we are running on 32 or 64 Bit operating system: {0}", new object[] { ex.ToString() });
            }

            if (ret)
                log("DatabaseOperations.Is64Bit: Operating system is 64 Bit", new object[] { });
            else
                log("DatabaseOperations.Is64Bit: Operating system is 32 Bit", new object[] { });

            return ret;
        }

        /// <summary>
        /// Collects instance names from up to two sources into one ArrayList: the network
        /// enumeration when onlyLocal is false, then a local search chosen by Is64Bit. With the
        /// version filter flag set, a version passes when it starts with 9., 10., 11. or 12., or
        /// its first dot-separated segment parses to 13 or more: 15.0.2000.5 gives 15 and passes,
        /// 8.00.2039 gives 8 and is dropped. SMO enumeration errors are logged, not thrown.
        /// </summary>
        public ArrayList findSQLInstances(bool onlyActive, bool onlyLocal, bool zentavioSupportedSQLVersion)
        {
            ArrayList foundInstances = new ArrayList();

            log("DatabaseOperations.findSQLInstances: onlyActive {0}, onlyLocal {1}, zentavioSupportedSQLVersion {2}, Start", new object[] { onlyActive, onlyLocal, zentavioSupportedSQLVersion });

            // 1.) search via SMO on remote network if only local flag is not set
            if (onlyLocal == false)
            {
                DataTable dt = null;

                try
                {
                    // Passing false asks SMO for servers across the network rather than only this
                    // machine; the IsLocal column then separates remote rows, kept here, from
                    // local rows, which the 64-bit local search keeps.
                    dt = SmoApplication.EnumAvailableSqlServers(false);

                    if (0 < dt.Rows.Count)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // Remote rows only, so the same row cannot also be added by the 64-bit
                            // local search, which takes IsLocal true. A row whose IsLocal is not a
                            // boolean makes the cast throw, and the catch below ends the remote
                            // scan at that row.
                            if ((bool)row["IsLocal"] == false)
                            {
                                log("DatabaseOperations.findSQLInstances: Found remote instance: {0}", new object[] { row["Name"] });
                                if (zentavioSupportedSQLVersion == true)
                                {

                                    string[] version = row["Version"].ToString().Split('.');
                                    if (version != null && version.Length > 0)
                                    {
                                        // On a non-numeric first segment TryParse leaves iVersion
                                        // at 0, so only the explicit prefixes can accept the
                                        // version; 16.0.1000.6 yields 16 and is accepted by the
                                        // last test.
                                        int.TryParse(version[0], out int iVersion);

                                        if (row["Version"].ToString().StartsWith("9.") ||
                                            row["Version"].ToString().StartsWith("10.") ||
                                            row["Version"].ToString().StartsWith("11.") ||
                                            row["Version"].ToString().StartsWith("12.") ||
                                            iVersion >= 13) // 2016
                                        {
                                            // Adds the Name cell value itself, so callers receive
                                            // objects taken from the DataRow here but strings from
                                            // the registry branch.
                                            foundInstances.Add(row["Name"]);
                                            log("DatabaseOperations.findSQLInstances: Found remote instance (SQL Server 2008 - 20XX): {0} -> Version: {1}", new object[] { row["Name"], row["Version"].ToString() });
                                        }
                                    }
                                }
                                else
                                {
                                    // Without the filter, remote rows are added whatever their
                                    // version, including rows with an empty Version.
                                    foundInstances.Add(row["Name"]);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed network enumeration only loses the remote entries; the local search
                    // below still runs.
                    log("DatabaseOperations.findSQLInstances: Could not enumerate available remote SQL Servers via SMO : {0}", new object[] { ex.ToString() });
                }
            }


            // 2.) search via local registry 
            if (Is64Bit() == false)
            {
                log("DatabaseOperations.findSQLInstances: Searching for local SQL Server via Registry, because OS is 32 Bit", new object[] { });

                using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
                {
                    // Returning here keeps whatever the network search already added; the local
                    // search is the last step anyway.
                    if (reg == null)
                        return foundInstances;

                    // InstalledInstances is read as a multi-string value; a value of another kind
                    // makes the cast throw, and this branch has no catch, so the exception leaves
                    // findSQLInstances.
                    string[] instances = (string[])reg.GetValue("InstalledInstances");
                    if (instances == null)
                        return foundInstances;

                    foreach (string element in instances)
                    {
                        string server = null;
                        string key = null;
                        // The default instance becomes the name (LOCAL) with its version under the
                        // MSSQLServer key; a named instance becomes MACHINE\NAME with its version
                        // under its own subkey, so SQLEXPRESS on PC1 gives PC1\SQLEXPRESS and
                        // ...\Microsoft SQL Server\SQLEXPRESS\MSSQLServer\CurrentVersion.
                        if (element == "MSSQLSERVER")
                        {
                            server = "(LOCAL)";
                            key = @"SOFTWARE\Microsoft\MSSQLServer\MSSQLServer\CurrentVersion";
                        }
                        else
                        {
                            server = Environment.MachineName + "\\" + element;
                            key = String.Format(@"SOFTWARE\Microsoft\Microsoft SQL Server\{0}\MSSQLServer\CurrentVersion", element);
                        }

                        log("DatabaseOperations.findSQLInstances: Search via registry: Found local instance: {0}", new object[] { server });
                        if (zentavioSupportedSQLVersion == true)
                        {
                            using (RegistryKey subkey = Registry.LocalMachine.OpenSubKey(key))
                            {
                                // When the version key is absent the instance is skipped while
                                // filtering, although it was already logged as found.
                                if (subkey != null)
                                {
                                    // A missing CurrentVersion value makes ToString throw a
                                    // NullReferenceException that is not caught in this branch.
                                    string currentVersion = subkey.GetValue("CurrentVersion").ToString();
                                    string[] version = currentVersion.Split('.');
                                    if (version != null && version.Length > 0)
                                    {
                                        int.TryParse(version[0], out int iVersion);

                                        if (currentVersion.StartsWith("9.") ||
                                            currentVersion.StartsWith("10.") ||
                                            currentVersion.StartsWith("11.") ||
                                            currentVersion.StartsWith("12.") ||
                                            iVersion >= 13) // 2016
                                        {
                                            foundInstances.Add(server);
                                            log("DatabaseOperations.findSQLInstances: Search via registry, 32 Bit: Found local instance (SQL Server 2008 - 20XX): {0} -> Version: {1}", new object[] { server, currentVersion });
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            foundInstances.Add(server);
                        }
                    }
                }
            }
            else
            {
                // 3.) search via SMO for local SQL Server, because OS is 64 Bit; to avoid dependency on existence of 32 OR 64 Bit registry 
                log("DatabaseOperations.findSQLInstances: Searching for local SQL Server via SMO, because OS is 64 Bit", new object[] { });

                // The same network-wide enumeration as above runs again, this time keeping only
                // rows marked local.
                DataTable dt = null;

                try
                {
                    dt = SmoApplication.EnumAvailableSqlServers(false);

                    if (0 < dt.Rows.Count)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            if ((bool)row["IsLocal"] == true)
                            {
                                log("DatabaseOperations.findSQLInstances: Found local instance via SMO: {0}", new object[] { row["Name"] });

                                string[] version = row["Version"].ToString().Split('.');
                                if (version != null && version.Length > 0)
                                {
                                    int.TryParse(version[0], out int iVersion);

                                    if (zentavioSupportedSQLVersion == true)
                                    {
                                        if (row["Version"].ToString().StartsWith("9.") ||
                                            row["Version"].ToString().StartsWith("10.") ||
                                            row["Version"].ToString().StartsWith("11.") ||
                                            row["Version"].ToString().StartsWith("12.") ||
                                            iVersion >= 13) // 2016
                                        {
                                            foundInstances.Add(row["Name"]);
                                            log("DatabaseOperations.findSQLInstances: Search via SMO: Found local instance (SQL Server 2008 - 20XX): {0} -> Version: {1}", new object[] { row["Name"], row["Version"].ToString() });
                                        }
                                    }
                                    else
                                    {
                                        foundInstances.Add(row["Name"]);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors here lose only the local entries; remote entries gathered earlier are
                    // still returned.
                    log("DatabaseOperations.findSQLInstances: Could not enumerate available local SQL Servers via SMO: {0}", new object[] { ex.ToString() });
                }
            }
            return foundInstances;
        }

        /// <summary>
        /// Windows authentication with no credentials; the five-argument overload holds the result
        /// rules.
        /// </summary>
        public bool checkDatabase(string instanceName, string dbName)
        {
            return checkDatabase(instanceName, "NT", null, null, dbName);
        }
        /// <summary>
        /// Returns true when a database named dbName exists on the instance, comparing names
        /// case-insensitively through ToUpper. It connects first; a ConnectionFailureException
        /// wrapping a SqlException is sorted by code: Number 5120 throws
        /// DatabaseUnableToOpenPhysicalFileError, ErrorCode -2146232060 is logged and gives false,
        /// other SqlException codes are rethrown. Any other exception while connecting gives false.
        /// A null or empty instanceName returns false before any connection.
        /// </summary>
        public bool checkDatabase(string instanceName, string sqlAuth, string username, string password, string dbName)
        {
            bool found = false;

            if (instanceName == null || instanceName.Length == 0)
                return found;

            // Only builds the SMO Server; nothing is sent until Connect below.
            Server srv = setupSQLServerConnection(instanceName, sqlAuth, username, password);

            log("DatabaseOperations.checkDatabase: Looking for DB {0} in {1}", new object[] { dbName, instanceName });

            // check SQL server connection first 
            log(String.Format("DatabaseOperations.checkDatabase: Try to connect the SQL Server with instancename '{0}'", instanceName), new object[] { });
            try
            {
                srv.ConnectionContext.Connect();
                // Reading Edition makes SMO query the server, so failures to read server
                // information are handled by the same catch as connection failures.
                string edition = srv.Information.Edition;
                log(String.Format("DatabaseOperations.checkDatabase: Chosen SQL Server with instancename '{0}' can be connected, Edition = '{1}'", instanceName, edition), new object[] { });
            }
            catch (Exception ex)
            {
                log("DatabaseOperations.checkDatabase Exception while connecting '{0}'!", new object[] { instanceName });
                log(ex.ToString(), new object[] { });
                // The else branches below bind to the inner if, so the three-way split applies
                // only to a ConnectionFailureException wrapping a SqlException; every other
                // exception skips them and reaches return found with false.
                if (ex is ConnectionFailureException && ex.InnerException is SqlException)
                    if (((SqlException)ex.InnerException).ErrorCode == -2146232060 && ((SqlException)ex.InnerException).Number != 5120)
                    {
                        log("DatabaseOperations.checkDatabase: SQL Server {0} not found, ErrorCode = '{1}'", new object[] { instanceName, ((SqlException)ex.InnerException).ErrorCode });
                    }
                    else if (((SqlException)ex.InnerException).Number == 5120)
                    {
                        log("DatabaseOperations.checkDatabase: Unable to open the physical file for database '{0}' in SQL Server '{1}', ErrorCode = '{2}'!", new object[] { dbName, instanceName, ((SqlException)ex.InnerException).ErrorCode });
                        // This is the one connection outcome that checkDatabase turns into its own
                        // error type, and callers receive it instead of a false result.
                        throw new DatabaseUnableToOpenPhysicalFileError(instanceName, dbName);
                    }
                    else
                    {
                        log("DatabaseOperations.checkDatabase: else of catch of 'srv.ConnectionContext.Connect()'", new object[] { });
                        throw ex;
                    }
                // Reached for the not-found code and for exceptions of other types; found is still
                // false here.
                return found;
            }

            try
            {
                // look for SQL Server database
                DatabaseCollection dCol = srv.Databases;

                // The loop does not stop at a match, so every database name on the instance is
                // logged before the result is returned.
                foreach (Database db in dCol)
                {
                    log("DatabaseOperations.checkDatabase: Database db.Name='{0}' exists in {1}", new object[] { db.Name, instanceName });
                    if (db.Name.ToUpper() == dbName.ToUpper())
                    {
                        log("DatabaseOperations.checkDatabase: Database {0} found in {1}", new object[] { dbName, instanceName });
                        found = true;
                    }
                } // foreach
            }
            catch (Exception ex)
            {
                log("DatabaseOperations.checkDatabase Exception while retrieve the list of databases in SQL Server '{0}'!", new object[] { instanceName });
                log(ex.ToString(), new object[] { });
                // Only a ConnectionFailureException is inspected: the listed SqlException codes
                // count as database not found and keep the current found value, other connection
                // failures are rethrown. Exceptions of any other type, including a
                // NullReferenceException from a null dbName in the loop, are logged and swallowed.
                if (ex is ConnectionFailureException)
                {
                    if (ex.InnerException is SqlException &&
                        (((SqlException)ex.InnerException).ErrorCode == -2147467259 ||
                         ((SqlException)ex.InnerException).ErrorCode == -2147199728 ||
                         ((SqlException)ex.InnerException).ErrorCode == -2147201022 ||
                         ((SqlException)ex.InnerException).ErrorCode == 21776))
                    {
                        log("DatabaseOperations.checkDatabase: SQL Server '{0}', Database not found, ErrorCode = '{1}'", new object[] { instanceName, ((SqlException)ex.InnerException).ErrorCode });
                    }
                    else
                    {
                        log("DatabaseOperations.checkDatabase: else of catch of 'DatabaseCollection dCol = srv.Databases'", new object[] { });
                        throw ex;
                    }
                }
            }
            finally
            {
                // Disconnect runs after the listing whether it succeeded, was swallowed or was
                // rethrown.
                srv.ConnectionContext.Disconnect();
            }
            return found;
        }

        /// <summary>
        /// Decides locality from the text alone, case-insensitively: with a backslash the part
        /// before the first one is compared, otherwise the whole string, and a match with the
        /// machine name or (LOCAL) means local. On PC1, PC1\SQLEXPRESS and (local) give true,
        /// OTHER\INST and . give false. A null instanceName throws at Contains.
        /// </summary>
        public bool isSQLServerLocal(string instanceName)
        {
            log("DatabaseOperations.isSQLServerLocal Start", new object[] { });

            log("DatabaseOperations.isSQLServerLocal -> instanceName: {0}", new object[] { instanceName });

            string localMachineName = Environment.MachineName.ToUpper();
            string server = "";
            bool zentaVioLocal = false;

            if (instanceName.Contains("\\"))
            {
                server = instanceName.Substring(0, instanceName.IndexOf("\\"));
                if (server.ToUpper() == localMachineName.ToUpper())           // check MachineName
                    zentaVioLocal = true;
                else if (server.ToUpper() == "(LOCAL)")                  // check (local), not used
                    zentaVioLocal = true;
                else                                              // = network
                    zentaVioLocal = false;
            }
            else
            {
                if (instanceName.ToUpper() == "(LOCAL)")                     // old or (local) string / not used
                    zentaVioLocal = true;
                else if (instanceName.ToUpper() == localMachineName)         // only server, MachineName
                    zentaVioLocal = true;
                else
                    zentaVioLocal = false;
            }
            log("DatabaseOperations.isSQLServerLocal -> instanceName: {0} = {1}", new object[] { instanceName, zentaVioLocal });

            log("DatabaseOperations.isSQLServerLocal End", new object[] { });
            return zentaVioLocal;
        }

        /// <summary>
        /// Windows-authentication form of the lookup below.
        /// </summary>
        public bool getDefaultPathFromSQLServer(string instanceName, out string DBPath)
        {
            return getDefaultPathFromSQLServer(instanceName, "NT", null, null, out DBPath);
        }

        /// <summary>
        /// Returns true with DBPath set to a folder ending in a backslash, or throws; no path
        /// through the method returns false. The folder comes from the server's DefaultFile setting
        /// or, when that is empty, from the folder of the master database's data file, so a master
        /// file at C:\SQL\DATA\master.mdf yields C:\SQL\DATA\. If both are empty,
        /// SQLRemoteFolderConnectionError is thrown. The connection is closed in finally.
        /// </summary>
        public bool getDefaultPathFromSQLServer(string instanceName, string sqlAuth, string username, string password, out string DBPath)
        {
            log("DatabaseOperations.getDefaultSQLServerPath Begin", new object[] { });

            bool ret = false;
            DBPath = String.Empty;

            Server srv = setupSQLServerConnection(instanceName, sqlAuth, username, password);

            try
            {
                srv.ConnectionContext.Connect();
                DBPath = srv.Settings.DefaultFile;
                log("DatabaseOperations.getDefaultSQLServerPath -> DefaultSQLServerPath = '{0}'", new object[] { DBPath });

                if (string.IsNullOrEmpty(DBPath))
                {
                    log("DatabaseOperations.getDefaultSQLServerPath -> DefaultSQLServerPath is null or empty = '{0}'", new object[] { DBPath });

                    // try database 'master' to retrieve the path
                    string filename = srv.ConnectionContext.ExecuteScalar("select filename from master.dbo.sysdatabases where name = 'master'").ToString();
                    // GetDirectoryName drops the file name and the trailing separator, which is
                    // why a backslash is appended further down.
                    DBPath = Path.GetDirectoryName(filename);

                    log("DatabaseOperations.getDefaultSQLServerPath -> DefaultSQLServerPath was null or empty, set it to '{0}'", new object[] { DBPath });

                }

                // Still empty after the fallback means neither source gave a folder; the empty
                // path is passed into the error.
                if (string.IsNullOrEmpty(DBPath))
                {
                    log("DatabaseOperations.getDefaultSQLServerPath -> throw new SQLRemoteFolderConnectionError({0}, '{1}')", new object[] { instanceName, DBPath });

                    throw new SQLRemoteFolderConnectionError(instanceName, DBPath);
                }

                // Callers can append a file name directly: C:\Data becomes C:\Data\, while
                // C:\Data\ stays as it is.
                if (DBPath.EndsWith("\\") == false)
                {
                    DBPath = DBPath + "\\";
                    log("DatabaseOperations.getDefaultSQLServerPath -> Add 'Backslash' at the end of the DefaultSQLServerPath", new object[] { });
                }

                ret = true;
                log("DatabaseOperations.getDefaultSQLServerPath -> DefaultSQLServerPath = '{0}'", new object[] { DBPath });
                log("DatabaseOperations.getDefaultSQLServerPath End", new object[] { });
            }
            catch (Exception )
            {
                throw;
            }
            finally
            {
                srv.ConnectionContext.Disconnect();
            }
            return ret;
        }

        /// <summary>
        /// Lets the user pick a folder on the instance through a modal SQLInstanceFolderBrowser
        /// kept on top of other windows. OK returns true with the selected folder and its free size
        /// multiplied by 1024; any other dialog result returns false with an empty path and 0. If
        /// SetSQLInstance rejects the instance or credentials, no dialog is shown and
        /// SQLRemoteFolderConnectionError is thrown with an empty path.
        /// </summary>
        public bool getPathsFromSQLServer(string instanceName, string user, string password, out string DBPath, out long DBPathFreeSizeKb)
        {
            bool ret = false;
            SQLInstanceFolderBrowser fb = new SQLInstanceFolderBrowser();
            fb.TopMost = true;

            bool instanceOK = fb.SetSQLInstance(instanceName, user, password);
            if (instanceOK)
            {
                DialogResult dr = fb.ShowDialog();
                if (dr != DialogResult.OK)
                {
                    DBPath = string.Empty;
                    DBPathFreeSizeKb = 0;
                    ret = false;
                }
                else
                {
                    DBPath = fb.SelectedFolder;
                    // The 1024L factor makes the multiplication run in long arithmetic: a
                    // SelectedFolderFreeSize of 500 becomes 512000.
                    DBPathFreeSizeKb = fb.SelectedFolderFreeSize * 1024L;
                    ret = true;
                }
                log("DatabaseOperations.getPathsFromSQLServer -> instanceName: '{0}', DBPath = '{1}', DBPathFreeSizeKb = '{2}'", new object[] { instanceName, DBPath, DBPathFreeSizeKb });
            }
            else
            {
                DBPath = string.Empty;
                throw new SQLRemoteFolderConnectionError(instanceName, DBPath);
            }
            return ret;
        }

        /// <summary>
        /// Compares two sizes the caller supplies in the same unit; equal values count as enough,
        /// so 2048 against 2048 gives true and 2047 gives false.
        /// </summary>
        public bool validateFreeDiskSpace(string dbType, long freeSpaceOnSQLServerComputer, long dbPathNeededFromMSIFreeSizeKb)
        {
            bool isFreeSpaceOK = false;
            string text = string.Empty;

            if (freeSpaceOnSQLServerComputer >= dbPathNeededFromMSIFreeSizeKb)
            {
                text = "DatabaseOperations.validateFreeDiskSpace: ... there is enough disk space";
                isFreeSpaceOK = true;
            }
            else
            {
                text = "DatabaseOperations.validateFreeDiskSpace: ... there is NOT enough disk space";
                isFreeSpaceOK = false;
            }

            log("DatabaseOperations.validateFreeDiskSpace -> dbType: '{0}', freeSpaceOnSQLServerComputer = '{1}', compareTo = '{2}' -> {3}", new object[] { dbType, freeSpaceOnSQLServerComputer, dbPathNeededFromMSIFreeSizeKb, text });


            return isFreeSpaceOK;

        }

        /// <summary>
        /// Rewrites a (local) server part, in any case, to the uppercased machine name and keeps
        /// the instance part, so (LOCAL)\SQLEXPRESS on pc1 becomes PC1\SQLEXPRESS. A name without a
        /// backslash, including (local) alone, is returned unchanged, as is any other server part.
        /// </summary>
        public String checkAndSetInstanceString(String instanceName)
        {
            log("DatabaseOperations.checkAndSetInstanceString Start", new object[] { });

            log("DatabaseOperations.checkAndSetInstanceString -> current instanceName: {0}", new object[] { instanceName });

            string compareDotToLocal = "(local)";

            if (instanceName.Contains("\\"))
            {
                string server = instanceName.Substring(0, instanceName.IndexOf("\\"));
                if (server.ToUpper() == compareDotToLocal.ToUpper())
                {
                    // Substring(server.Length + 1) starts just after the first backslash, so
                    // everything after it, further backslashes included, is kept.
                    instanceName = Environment.MachineName.ToUpper() + "\\" + instanceName.Substring(server.Length + 1);
                    log("DatabaseOperations.checkAndSetInstanceString -> new instanceName: {0}", new object[] { instanceName });
                }
                else
                {
                    log("DatabaseOperations.checkAndSetInstanceString -> instanceName: {0} ok", new object[] { instanceName });
                }
            }

            log("DatabaseOperations.checkAndSetInstanceString End", new object[] { });
            return instanceName;
        }

        /// <summary>
        /// Windows-authentication form of the version query.
        /// </summary>
        public String getSqlServerVersion(String instanceName)
        {
            return getSqlServerVersion(instanceName, "NT", null, null);
        }

        /// <summary>
        /// Returns the server's version as text, such as 15.0.2000.5, and callers parse its first
        /// dot-separated segment as the major version. The instance name is normalized first, so
        /// (local)\X connects as MACHINE\X. The connection is built with the same options as
        /// setupSQLServerConnection and is disconnected in finally; connection errors propagate to
        /// the caller.
        /// </summary>
        public String getSqlServerVersion(String instanceName, string sqlAuth, string username, string password)
        {
            log("DatabaseOperations.getSqlServerVersion Start", new object[] { });

            string version = string.Empty;

            // checkAndSetInstanceString
            instanceName = checkAndSetInstanceString(instanceName);

            SqlConnectionInfo connInfo;

            if (sqlAuth == "NT")
            {

                log("DatabaseOperations.getSqlServerVersion instanceName: '{0}', Login with Windows Authentication", new object[] { instanceName });
                connInfo = new SqlConnectionInfo(instanceName);
            }
            else
            {

                // The password is replaced by asterisks in the log; only the username is written.
                log("DatabaseOperations.getSqlServerVersion instanceName: '{0}', Login with username: '{1}', password: '{2}'", new object[] { instanceName, username, "*****" });
                connInfo = new SqlConnectionInfo(instanceName, username, password);
            }

            ServerConnection servConn = new ServerConnection(connInfo);
            // Trusting the server certificate lets the encrypted connection succeed even with a
            // self-signed server certificate; the non-pooled connection is really closed by
            // Disconnect instead of being returned to a pool.
            servConn.TrustServerCertificate = true;
            servConn.NonPooledConnection = true;
            servConn.EncryptConnection = true;
            Server server = new Server(servConn);

            try
            {
                server.ConnectionContext.Connect();
                version = server.Information.Version.ToString();
                log("DatabaseOperations.getSqlServerVersion End Version: {0}", new object[] { version });
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                server.ConnectionContext.Disconnect();
            }
            return version;
        }

        /// <summary>
        /// Windows-authentication form; the caller's serviceName is used unless the instance turns
        /// out to be the default one.
        /// </summary>
        public void checkAndSetNetworkProtocols(string instanceName, string serviceName, string networkProtocols)
        {
            checkAndSetNetworkProtocols(instanceName, "NT", null, null, serviceName, networkProtocols);
        }

        /// <summary>
        /// Makes sure networkProtocols is enabled for an instance and restarts its service when
        /// anything changed. The instance string is split into a machine name for WMI and the
        /// service controller and an instance name: (local)\X becomes MACHINE\X, SRV\X keeps SRV,
        /// and a bare name means the default instance with instance and service name MSSQLSERVER.
        /// The version then picks SQL-DMO for 8.x or a WMI ComputerManagement namespace for 9.x and
        /// later, where ForceEncryption is also set; other versions throw NotSupportedException
        /// before any change.
        /// </summary>
        public void checkAndSetNetworkProtocols(string instanceName, string sqlAuth, string username, string password, string serviceName, string networkProtocols)
        {
            bool setProtocol = false;
            string server = string.Empty;
            string instance = string.Empty;
            String compareDotToLocal = "(local)";

            if (sqlAuth == "NT")
            {
                log("DatabaseOperations.checkAndSetNetworkProtocols Start -> instanceName: '{0}'", new object[] { instanceName });
            }
            else
            {
                log("DatabaseOperations.checkAndSetNetworkProtocols Start -> instanceName: '{0}',  username: '{1}', password: '{2}'", new object[] { instanceName, username, "*****" });
            }

            if (instanceName.Contains("\\"))                    // check if there is a server\instance or only an server
            {
                String serverPart = instanceName.Substring(0, instanceName.IndexOf("\\"));
                if (serverPart.ToUpper() == compareDotToLocal.ToUpper())
                {
                    server = Environment.MachineName.ToUpper();
                    instanceName = Environment.MachineName.ToUpper() + "\\" + instanceName.Substring(serverPart.Length + 1);
                    log("DatabaseOperations.checkAndSetNetworkProtocols -> new instanceName: {0}", new object[] { instanceName });
                }
                else
                {
                    server = serverPart.ToUpper();
                    log("DatabaseOperations.checkAndSetNetworkProtocols -> new server: {0}", new object[] { server });
                }
                // Takes the text between the first and second backslash; the normalized
                // instanceName keeps the full form for the version query and the check after a
                // restart.
                instance = instanceName.Split('\\')[1];
            }
            else
            {
                // Both branches set the same instance and service name, and server ends up as the
                // uppercased name either way; they differ only in the log text. A bare (local) is
                // not mapped to the machine name here, so it becomes the server name (LOCAL).
                if (instanceName.ToUpper() == Environment.MachineName.ToUpper())
                {
                    server = Environment.MachineName.ToUpper();
                    log("DatabaseOperations.checkAndSetNetworkProtocols -> new server: '{0}' because of the unnamed instance on local PC", new object[] { server });
                    instance = "MSSQLSERVER";
                    log("DatabaseOperations.checkAndSetNetworkProtocols -> new instance: '{0}' because of the unnamed instance on local PC", new object[] { instance });
                    serviceName = "MSSQLSERVER";
                    log("DatabaseOperations.checkAndSetNetworkProtocols -> new serviceName: '{0}' because of unnamed instance on local PC", new object[] { serviceName });
                }
                else
                {
                    server = instanceName.ToUpper();
                    log("DatabaseOperations.checkAndSetNetworkProtocols -> new server: '{0}' because of the unnamed instance on a remote PC", new object[] { server });
                    instance = "MSSQLSERVER";
                    log("DatabaseOperations.checkAndSetNetworkProtocols -> new instance: '{0}' because of the unnamed instance on a remote PC", new object[] { instance });
                    serviceName = "MSSQLSERVER";
                    log("DatabaseOperations.checkAndSetNetworkProtocols -> new serviceName: '{0}' because of unnamed instance on a remote PC", new object[] { serviceName });
                }
            }

            String sqlVersion = string.Empty;

            if (sqlAuth == "NT")
                sqlVersion = getSqlServerVersion(instanceName);
            else
                sqlVersion = getSqlServerVersion(instanceName, sqlAuth, username, password);

            log("DatabaseOperations.checkAndSetNetworkProtocols sqlVersion: {0}", new object[] { sqlVersion });

            // Parsed before the branches, so a version whose first segment is not a number throws
            // FormatException even on the 8.x path; 8.00.2039 gives 8.
            int majorVersion = int.Parse(sqlVersion.Split('.')[0]);

            // Version 8.x is handled through the SQL-DMO COM object created by ProgID and driven
            // by late-bound InvokeMember calls. LoginSecure true with null login and password
            // connects with the Windows identity of the process, whatever sqlAuth says.
            if (sqlVersion.StartsWith("8."))                        // SQL 2000
            {
                log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2000 Start", new object[] { });
                Type objType = Type.GetTypeFromProgID("SQLDMO.SQLServer");
                object sqlDmoServer = Activator.CreateInstance(objType);
                objType.InvokeMember("LoginSecure",
                    BindingFlags.SetProperty,
                    null,
                    sqlDmoServer,
                    new object[] { true });
                objType.InvokeMember("Connect",
                    BindingFlags.InvokeMethod,
                    null,
                    sqlDmoServer,
                    new object[] { instanceName, null, null });

                // The Registry object exposes the server's network settings; SuperSocketList holds
                // the enabled protocols as text separated by spaces.
                object registry = objType.InvokeMember(
                    "Registry",
                    BindingFlags.GetProperty,
                    null,
                    sqlDmoServer, null);

                object superSocketObject = registry.GetType().InvokeMember(
                    "SuperSocketList",
                    BindingFlags.GetProperty,
                    null,
                    registry, null);

                // A value that is not a string is treated like an empty list, and the list is then
                // set to the single protocol in lower case.
                string superSocket = superSocketObject as string;

                if (superSocket == null)
                {
                    superSocket = networkProtocols.ToLower();
                    registry.GetType().InvokeMember(
                        "SuperSocketList",
                        BindingFlags.SetProperty,
                        null,
                        registry, new object[] { superSocket });
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2000 -> protocol {0} enabled for {1}\\{2}", new object[] { networkProtocols, server, instance });
                    setProtocol = true;
                }
                else if (!superSocket.ToLower().Contains(networkProtocols.ToLower()))
                {
                    superSocket = superSocket + " " + networkProtocols.ToLower();
                    registry.GetType().InvokeMember(
                        "SuperSocketList",
                        BindingFlags.SetProperty,
                        null,
                        registry, new object[] { superSocket });
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2000 -> protocol {0} enabled for {1}\\{2}", new object[] { networkProtocols, server, instance });
                    setProtocol = true;
                }
                else
                {
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2000 -> protocol {0} was already enabled for {1}\\{2}", new object[] { networkProtocols, server, instance });
                }
                // Close ends the DMO session after the list has been checked or changed.
                objType.InvokeMember("Close",
                    BindingFlags.InvokeMethod, null, sqlDmoServer, null);
                log("DatabaseOperations.setNetworkProtocols SQL 2000 End", new object[] { });
            }
            else if (sqlVersion.StartsWith("9.") || sqlVersion.StartsWith("10.") || sqlVersion.StartsWith("11.") || sqlVersion.StartsWith("12.") || majorVersion >= 13)
            {
                log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2008 - 20XX Start", new object[] { });
                string manScopeString = string.Empty;
                // Each version line has its own WMI namespace: 9.x uses the name without suffix,
                // 10 to 12 append their major number, and 13 and above append majorVersion, so
                // 16.0.1000.6 on server PC1 gives
                // \\PC1\root\Microsoft\SqlServer\ComputerManagement16.
                if (sqlVersion.StartsWith("9."))
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement", server);
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2005 -> manScopeString = {0}", new object[] { manScopeString });
                }
                else if (sqlVersion.StartsWith("10."))
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement10", server);
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2008 -> manScopeString = {0}", new object[] { manScopeString });
                }
                else if (sqlVersion.StartsWith("11."))
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement11", server);
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2012 -> manScopeString = {0}", new object[] { manScopeString });
                }
                else if (sqlVersion.StartsWith("12."))
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement12", server);
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2014-> manScopeString = {0}", new object[] { manScopeString });
                }
                else
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement{1}", server, majorVersion.ToString());
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2016 or Greater-> manScopeString = {0}", new object[] { manScopeString });
                }

                // The WMI provider for a 64-bit server is tried first through the
                // __ProviderArchitecture context value; if the protocol or the flag step throws,
                // both steps are repeated against the 32-bit provider. An exception from the
                // 32-bit attempt is not caught and leaves the method before any restart.
                try
                {
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2008 - 20XX -> Start a second try with manScope for 64 Bit SQL Server", new object[] { });
                    System.Management.ManagementScope manScope64Bit = new System.Management.ManagementScope(manScopeString);
                    manScope64Bit.Options.Context.Add("__ProviderArchitecture", 64);
                    setProtocol = setNetworkProtocols(manScope64Bit, instance, networkProtocols, true);
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2008 - 20XX -> End manScope for 64 Bit SQL Server", new object[] { });

                    log("SQLServerManager.setForceEncryptionFlag SQL 2008 - 20XX -> Start manScope for 64 Bit SQL Server", new object[] { });
                    // A changed ForceEncryption flag alone also requires the restart, so it is
                    // folded into setProtocol.
                    if (setForceEncryptionFlag(manScope64Bit, instance))
                    {
                        setProtocol = true;
                    }
                    log("SQLServerManager.setForceEncryptionFlag SQL 2008 - 20XX -> End manScope for 64 Bit SQL Server", new object[] { });
                }
                catch (Exception ex)
                {
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2008 - 20XX -> Catch of manScope for 64 Bit SQL Server, Exception: '{0}'", new object[] { ex.ToString() });
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2008 - 20XX -> Start manScope for 32 Bit SQL Server", new object[] { });
                    System.Management.ManagementScope manScope32Bit = new System.Management.ManagementScope(manScopeString);
                    manScope32Bit.Options.Context.Add("__ProviderArchitecture", 32);
                    setProtocol = setNetworkProtocols(manScope32Bit, instance, networkProtocols, true);
                    log("DatabaseOperations.checkAndSetNetworkProtocols SQL 2008 - 20XX -> End manScope for 32 Bit SQL Server", new object[] { });

                    log("SQLServerManager.setForceEncryptionFlag SQL 2008 - 20XX -> Start manScope for 32 Bit SQL Server", new object[] { });
                    if (setForceEncryptionFlag(manScope32Bit, instance))
                    {
                        setProtocol = true;
                    }
                    log("SQLServerManager.setForceEncryptionFlag SQL 2008 - 20XX -> End manScope for 32 Bit SQL Server", new object[] { });
                }
            }
            else
            {
                // Covers 7.x and lower as well as unknown prefixes; nothing has been changed at
                // this point.
                string notSupported = "DatabaseOperations.checkAndSetNetworkProtocols NOT SUPPORTED SQL server version " + sqlVersion + " detected for " + server + "\\" + instance;
                throw new NotSupportedException(notSupported);
            }

            // The restart is skipped when neither the protocol nor the flag changed. The
            // credentials are passed on for the connection check that follows a named-instance
            // restart.
            if (setProtocol)
            {
                restartSQLServer(server, serviceName, username, password, instanceName);
            }
            log("DatabaseOperations.checkAndSetNetworkProtocols End -> instanceName: {0}", new object[] { instanceName });
        }

        /// <summary>
        /// Scans the ServerNetworkProtocol WMI instances for the one whose ProtocolName matches
        /// networkProtocols without case and whose InstanceName matches instance exactly, case
        /// included. If its Enabled state differs from enable, SetEnable or SetDisable is invoked,
        /// the scan stops and true is returned; a match already in the wanted state is logged and
        /// the scan goes on. No change gives false. WMI errors propagate, which is what lets the
        /// callers fall back to the 32-bit provider.
        /// </summary>
        public bool setNetworkProtocols(ManagementScope manScope, string instance, string networkProtocols, bool enable)
        {
            log("DatabaseOperations.setNetworkProtocols SQL 2008 - 20XX Start -> protocol {0} will be checked for {1}", new object[] { networkProtocols, instance });

            bool setProtocol = false;

            using (System.Management.ManagementClass mc = new System.Management.ManagementClass(manScope, new System.Management.ManagementPath("ServerNetworkProtocol"), null))
            {
                // Get binds the class in the scope; a missing namespace or class throws here,
                // before any instance is read.
                mc.Get();
                using (System.Management.ManagementObjectCollection instances = mc.GetInstances())
                {
                    foreach (System.Management.ManagementObject protocol in instances)
                    {
                        protocol.Get();
                        if (((string)protocol.GetPropertyValue("ProtocolName")).ToLower() == networkProtocols.ToLower()
                           && (string)protocol.GetPropertyValue("InstanceName") == instance)
                        {
                            if ((bool)protocol.Properties["Enabled"].Value != enable)
                            {
                                // The method name follows enable; the service must be restarted
                                // for the change to take effect, which the callers do when true is
                                // returned.
                                protocol.InvokeMethod(enable ? "SetEnable" : "SetDisable", null);
                                log("DatabaseOperations.setNetworkProtocols SQL 2008 - 20XX -> protocol {0} enabled for {1}", new object[] { protocol.GetPropertyValue("ProtocolName"), protocol.GetPropertyValue("InstanceName") });
                                setProtocol = true;
                                break;
                            }
                            else
                            {
                                log("DatabaseOperations.setNetworkProtocols SQL 2008 - 20XX -> protocol {0} was already enabled for {1}", new object[] { protocol.GetPropertyValue("ProtocolName"), protocol.GetPropertyValue("InstanceName") });
                            }
                        }
                    }

                    log("DatabaseOperations.setNetworkProtocols SQL 2008 - 20XX End", new object[] { });
                }
            }
            return setProtocol;
        }

        /// <summary>
        /// Works like setNetworkProtocols on ServerSettingsGeneralFlag instances, looking for the
        /// ForceEncryption flag of instance; the instance name must match exactly, the flag name
        /// without case. The flag is only switched on, never off: when it is false, SetValue is
        /// called with true and the method returns true. A flag already on, or no matching flag,
        /// gives false.
        /// </summary>
        public bool setForceEncryptionFlag(ManagementScope manScope, string instance)
        {
            log("DatabaseOperations.setForceEncryptionFlag SQL 2008 - 20XX Start -> ForceEncryption flag will be checked for {0}", new object[] { instance });
            bool setFlag = false;

            using (System.Management.ManagementClass mc = new System.Management.ManagementClass(manScope, new System.Management.ManagementPath("ServerSettingsGeneralFlag"), null))
            {
                mc.Get();
                using (System.Management.ManagementObjectCollection instances = mc.GetInstances())
                {
                    foreach (System.Management.ManagementObject flag in instances)
                    {
                        flag.Get();
                        if (((string)flag.GetPropertyValue("FlagName")).ToLower() == "forceencryption"
                           && (string)flag.GetPropertyValue("InstanceName") == instance)
                        {
                            if ((bool)flag.Properties["FlagValue"].Value != true)
                            {
                                // GetMethodParameters returns the input-parameter object of
                                // SetValue, which is filled with the new value before the call.
                                ManagementBaseObject inParams = flag.GetMethodParameters("SetValue");
                                inParams["Value"] = true;

                                // TimeSpan.MaxValue as timeout lets the SetValue call wait without
                                // a limit; null keeps the default invocation context.
                                InvokeMethodOptions invokeOptions = new InvokeMethodOptions(null, TimeSpan.MaxValue);

                                flag.InvokeMethod("SetValue", inParams, invokeOptions);

                                log("DatabaseOperations.setForceEncryptionFlag SQL 2008 - 20XX -> flagName {0} enabled for {1}", new object[] { flag.GetPropertyValue("FlagName"), flag.GetPropertyValue("InstanceName") });
                                setFlag = true;
                                break;
                            }
                            else
                            {
                                log("DatabaseOperations.setForceEncryptionFlag SQL 2008 - 20XX -> flagName {0} was already enabled for {1}", new object[] { flag.GetPropertyValue("FlagName"), flag.GetPropertyValue("InstanceName") });
                            }
                        }
                    }

                    log("DatabaseOperations.setForceEncryptionFlag SQL 2008 - 20XX End", new object[] { });
                }
            }
            return setFlag;
        }

        /// <summary>
        /// Windows-authentication form of the removal below.
        /// </summary>
        public void disableNetworkProtocols(string instanceName, string serviceName, string networkProtocols)
        {
            disableNetworkProtocols(instanceName, "NT", null, null, serviceName, networkProtocols);
        }

        /// <summary>
        /// Removes networkProtocols from an instance and restarts its service when something
        /// changed, mirroring checkAndSetNetworkProtocols with three differences: a bare (local) is
        /// mapped to the machine name, ForceEncryption is not touched, and 12.x reaches the generic
        /// namespace branch, which yields the same ComputerManagement12 name. Unsupported versions
        /// throw NotSupportedException before any change.
        /// </summary>
        public void disableNetworkProtocols(string instanceName, string sqlAuth, string username, string password, string serviceName, string networkProtocols)
        {
            bool setProtocol = false;
            string server = string.Empty;
            string instance = string.Empty;
            String compareDotToLocal = "(local)";

            log("DatabaseOperations.disableNetworkProtocols Start -> instanceName: {0}", new object[] { instanceName });

            if (instanceName.Contains("\\"))                    // check if there is a server\instance or only an server
            {
                String serverPart = instanceName.Substring(0, instanceName.IndexOf("\\"));
                if (serverPart.ToUpper() == compareDotToLocal.ToUpper())
                {
                    server = Environment.MachineName.ToUpper();
                    instanceName = Environment.MachineName.ToUpper() + "\\" + instanceName.Substring(serverPart.Length + 1);
                    log("DatabaseOperations.disableNetworkProtocols -> new instanceName: {0}", new object[] { instanceName });
                }
                else
                {
                    server = serverPart.ToUpper();
                }
                instance = instanceName.Split('\\')[1];
            }
            else
            {
                // A bare (local) becomes the uppercased machine name and any other bare name is
                // uppercased as it is; both mean the default instance.
                server = instanceName.ToUpper() == compareDotToLocal.ToUpper() ? Environment.MachineName.ToUpper() : instanceName.ToUpper();
                log("DatabaseOperations.disableNetworkProtocols -> new server: '{0}' because of unnamed instance", new object[] { server });
                instance = "MSSQLSERVER";
                log("DatabaseOperations.disableNetworkProtocols -> new instance: '{0}' because of unnamed instance", new object[] { instance });
                serviceName = "MSSQLSERVER";
                log("DatabaseOperations.disableNetworkProtocols -> new serviceName: '{0}' because of unnamed instance", new object[] { serviceName });
            }

            String sqlVersion = string.Empty;

            if (sqlAuth == "NT")
                sqlVersion = getSqlServerVersion(instanceName);
            else
                sqlVersion = getSqlServerVersion(instanceName, sqlAuth, username, password);

            log("DatabaseOperations.disableNetworkProtocols sqlVersion: {0}", new object[] { sqlVersion });

            int majorVersion = int.Parse(sqlVersion.Split('.')[0]);

            if (sqlVersion.StartsWith("8."))                        // SQL 2000
            {
                log("DatabaseOperations.disableNetworkProtocols SQL 2000 Start", new object[] { });
                Type objType = Type.GetTypeFromProgID("SQLDMO.SQLServer");
                object sqlDmoServer = Activator.CreateInstance(objType);
                objType.InvokeMember("LoginSecure",
                    BindingFlags.SetProperty,
                    null,
                    sqlDmoServer,
                    new object[] { true });
                objType.InvokeMember("Connect",
                    BindingFlags.InvokeMethod,
                    null,
                    sqlDmoServer,
                    new object[] { instanceName, null, null });

                object registry = objType.InvokeMember(
                    "Registry",
                    BindingFlags.GetProperty,
                    null,
                    sqlDmoServer, null);

                object superSocketObject = registry.GetType().InvokeMember(
                    "SuperSocketList",
                    BindingFlags.GetProperty,
                    null,
                    registry, null);

                // For 8.x the list is rebuilt without the protocol; if SuperSocketList is not a
                // string, nothing is written.
                string superSocket = superSocketObject as string;

                if (superSocket != null)
                {
                    string newSuperSocket = string.Empty;
                    int i = 0;
                    // Entries are split on single spaces and those equal to networkProtocols
                    // without case are dropped, so np tcp minus TCP becomes np.
                    foreach (string element in superSocket.Split(' '))
                    {
                        if (element.ToLower() != networkProtocols.ToLower())
                        {
                            if (i == 0)
                            {
                                newSuperSocket = element;
                            }
                            else
                            {
                                newSuperSocket += " " + element;
                            }
                        }
                        i++;
                    }

                    registry.GetType().InvokeMember(
                        "SuperSocketList",
                        BindingFlags.SetProperty,
                        null,
                        registry, new object[] { newSuperSocket });
                    log("DatabaseOperations.disableNetworkProtocols SQL 2000 -> protocol {0} disabled for {1}\\{2}", new object[] { networkProtocols, server, instance });
                    setProtocol = true;
                }
                objType.InvokeMember("Close",
                    BindingFlags.InvokeMethod, null, sqlDmoServer, null);
                log("DatabaseOperations.disableNetworkProtocols SQL 2000 End", new object[] { });
            }
            else if (sqlVersion.StartsWith("9.") || sqlVersion.StartsWith("10.") || sqlVersion.StartsWith("11.") || sqlVersion.StartsWith("12.") || majorVersion >= 13)
            {
                log("DatabaseOperations.disableNetworkProtocols SQL 2008 - 20XX Start", new object[] { });
                string manScopeString = string.Empty;
                if (sqlVersion.StartsWith("9."))
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement", server);
                    log("DatabaseOperations.disableNetworkProtocols SQL 2005 -> manScopeString = {0}", new object[] { manScopeString });
                }
                else if (sqlVersion.StartsWith("10."))
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement10", server);
                    log("DatabaseOperations.disableNetworkProtocols SQL 2008 -> manScopeString = {0}", new object[] { manScopeString });
                }
                else if (sqlVersion.StartsWith("11."))
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement11", server);
                    log("DatabaseOperations.disableNetworkProtocols SQL 2012 -> manScopeString = {0}", new object[] { manScopeString });
                }
                else
                {
                    manScopeString = string.Format(@"\\{0}\root\Microsoft\SqlServer\ComputerManagement{1}", server, majorVersion.ToString());
                    log("DatabaseOperations.disableNetworkProtocols SQL 2014 or Greater -> manScopeString = {0}", new object[] { manScopeString });
                }

                // Same 64-bit first, 32-bit fallback as in checkAndSetNetworkProtocols, with
                // enable false so a found protocol is switched off.
                try
                {
                    log("DatabaseOperations.disableNetworkProtocols SQL 2008 - 20XX -> Start a second try with manScope for 64 Bit SQL Server", new object[] { });
                    System.Management.ManagementScope manScope64Bit = new System.Management.ManagementScope(manScopeString);
                    manScope64Bit.Options.Context.Add("__ProviderArchitecture", 64);
                    setProtocol = setNetworkProtocols(manScope64Bit, instance, networkProtocols, false);

                    log("DatabaseOperations.disableNetworkProtocols SQL 2008 - 20XX -> End manScope for 64 Bit SQL Server", new object[] { });
                }
                catch (Exception ex)
                {
                    log("DatabaseOperations.disableNetworkProtocols SQL 2008 - 20XX -> Catch of manScope for 64 Bit SQL Server, Exception: '{0}'", new object[] { ex.ToString() });
                    log("DatabaseOperations.disableNetworkProtocols SQL 2008 - 20XX -> Start manScope for 32 Bit SQL Server", new object[] { });
                    System.Management.ManagementScope manScope32Bit = new System.Management.ManagementScope(manScopeString);
                    manScope32Bit.Options.Context.Add("__ProviderArchitecture", 32);
                    setProtocol = setNetworkProtocols(manScope32Bit, instance, networkProtocols, false);

                    log("DatabaseOperations.disableNetworkProtocols SQL 2008 - 20XX -> End manScope for 32 Bit SQL Server", new object[] { });
                }
            }
            else
            {
                string notSupported = "DatabaseOperations.disableNetworkProtocols NOT SUPPORTED SQL server version " + sqlVersion + " detected for " + server + "\\" + instance;
                throw new NotSupportedException(notSupported);
            }
            // setProtocol decides the restart; username and password are forwarded for the check
            // after a named-instance restart.
            if (setProtocol)
            {
                restartSQLServer(server, serviceName, username, password, instanceName);
            }
            log("DatabaseOperations.disableNetworkProtocols End -> instanceName: {0}", new object[] { instanceName });
        }

        /// <summary>
        /// Restarts the service on ServerName, then, for a named-instance service whose name starts
        /// with MSSQL$, connects to master on instanceName, retrying through CheckDBStatus while
        /// the resource database is reported as being recovered. The default-instance service skips
        /// that check. A null or empty username selects integrated security, otherwise User ID and
        /// Password are appended. Errors are logged with their message and rethrown unchanged.
        /// </summary>
        public void restartSQLServer(string ServerName, string ServiceName, string strUserName, string strPassword, string instanceName)
        {
            try
            {
                // The service restart comes first; the connection check below runs only after it
                // returned without error.
                restartSQLServer(ServerName, ServiceName);

                if (ServiceName.StartsWith("MSSQL$"))
                {
                    log("DatabaseOperations.restartSQLServer Extension Start", new object[] { });
                    // {0} takes instanceName and {1} the text True or False from bool.ToString;
                    // for PC1\SQLEXPRESS without a username this gives Data Source=
                    // PC1\SQLEXPRESS;Initial Catalog=master;Integrated
                    // Security=True;TrustServerCertificate=true;Encrypt=true.
                    String SQLConnectionString = "Data Source= {0};Initial Catalog=master;Integrated Security={1};TrustServerCertificate=true;Encrypt=true";
                    String SQLConnectionUserPWD = ";User ID = {0}; Password = {1}";

                    bool blnSQLIntegratedSecurity = false;
                    if (string.IsNullOrEmpty(strUserName))
                    {
                        blnSQLIntegratedSecurity = true;
                    }
                    SQLConnectionString = string.Format(SQLConnectionString, instanceName, blnSQLIntegratedSecurity.ToString());

                    log("DatabaseOperations.restartSQLServer Extension SQLConnectionString" + SQLConnectionString, new object[] { });

                    // A copy with the password masked is built for logging and passed to
                    // CheckDBStatus as sLog; the real string is used only to connect.
                    string sSQLConnectionStringLog = SQLConnectionString;

                    if (!blnSQLIntegratedSecurity)
                    {
                        sSQLConnectionStringLog = SQLConnectionString + String.Format(SQLConnectionUserPWD, strUserName, "*****");
                        SQLConnectionString += String.Format(SQLConnectionUserPWD, strUserName, strPassword);
                    }
                    // Resetting the shared counter gives each named-instance check the full budget
                    // of ResourceDBErrorMaxRetry retries.
                    ResourceDBErrorRetry = 0;
                    CheckDBStatus(SQLConnectionString, sSQLConnectionStringLog);
                }
            }
            catch (Exception ex)
            {
                log("DatabaseOperations.restartSQLServer Extension Error : " + ex.Message, new object[] { });
                throw;
            }
        }
        /// <summary>
        /// Opens a connection and reads the database count through SMO to see whether the restarted
        /// server accepts work. Only when the message two exception levels down contains
        /// ResourceDBErrorMsg and fewer than ResourceDBErrorMaxRetry retries were made does it
        /// count the retry, sleep ResourceDBErrorDelay seconds and call itself. Other failures, and
        /// the last failed retry, are logged and not rethrown, so the method returns normally even
        /// if the server never answers. With the defaults the worst case is six attempts and about
        /// five seconds of sleep.
        /// </summary>
        private void CheckDBStatus(string SQLConnectionString, string sLog)
        {
            using (SqlConnection conn = new SqlConnection(SQLConnectionString))
            {
                log("DatabaseOperations.CheckDBStatus Start" + sLog, new object[] { });
                try
                {
                    conn.Open();
                    ServerConnection Sqlconn = new ServerConnection(conn);
                    Sqlconn.TrustServerCertificate = true;
                    Sqlconn.EncryptConnection = true;
                    Server srv = new Server(Sqlconn);
                    // Reading Count makes SMO query the server, so a server that opens connections
                    // but cannot list databases yet fails here and enters the retry check.
                    int i = srv.Databases.Count;
                }
                catch (Exception ex)
                {
                    log("DatabaseOperations.CheckDBStatus SQL Fatal error Exception.Message : " + ex.Message, new object[] { });
                    if (ex.InnerException != null)
                    {
                        log("DatabaseOperations.CheckDBStatus SQL Fatal error Inner Exception: " + ex.InnerException.Message, new object[] { });
                    }
                    if (ex.InnerException != null && ex.InnerException.InnerException != null)
                    {
                        log("DatabaseOperations.CheckDBStatus SQL Fatal error Inner.Inner Exception: " + ex.InnerException.InnerException.Message, new object[] { });
                    }
                    log("DatabaseOperations.CheckDBStatus SQL Fatal error Exception : ResourceDBErrorMsg =  '" + ResourceDBErrorMsg + "',  retry count : ResourceDBErrorRetry = " + ResourceDBErrorRetry.ToString() + " & ResourceDBErrorMaxRetry = " + ResourceDBErrorMaxRetry.ToString() + ", & Delay ResourceDBErrorDelay = " + ResourceDBErrorDelay.ToString() + "ms", new object[] { });
                    // Both InnerException levels must exist; an exception without a second inner
                    // level is logged but not retried.
                    if (ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException.Message.Contains(ResourceDBErrorMsg) && ResourceDBErrorRetry < ResourceDBErrorMaxRetry)
                    {
                        ResourceDBErrorRetry = ResourceDBErrorRetry + 1;
                        System.Threading.Thread.Sleep(ResourceDBErrorDelay * 1000);
                        // The recursion opens a new connection inside the current using block;
                        // depth is bounded by ResourceDBErrorMaxRetry, and the outer connection is
                        // closed once the inner call returns.
                        CheckDBStatus(SQLConnectionString, sLog);
                    }
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Restarts a Windows service through ServiceController on the named machine: a service
        /// that is stopped or stopping is just started, a service in any other state, including
        /// running, start pending or paused, is stopped and then started. Each wait is limited to
        /// two minutes; if the state is not reached in time, WaitForStatus throws
        /// System.ServiceProcess.TimeoutException, which propagates.
        /// </summary>
        public void restartSQLServer(string server, string serviceName)
        {
            log("DatabaseOperations.restartSQLServer SQL server service Start", new object[] { });

            using (ServiceController sc = new ServiceController())
            {
                log("DatabaseOperations.restartSQLServer SQL server service server = '{0}', serviceName = '{1}'", new object[] { server, serviceName });

                // server has to be a machine name the service controller can reach; callers map a
                // (local)\ prefix to Environment.MachineName before this point.
                sc.MachineName = server;

                log("DatabaseOperations.restartSQLServer SQL server sc.MachineName = '{0}'", new object[] { sc.MachineName });

                sc.ServiceName = serviceName;

                log("DatabaseOperations.restartSQLServer SQL server sc.ServiceName = '{0}'", new object[] { sc.ServiceName });


                // StopPending is grouped with Stopped, so no second Stop is sent to a service
                // already on its way down.
                if (sc.Status.Equals(ServiceControllerStatus.Stopped) || sc.Status.Equals(ServiceControllerStatus.StopPending))
                {
                    log("DatabaseOperations.restartSQLServer SQL server service {0} State {1}", new object[] { serviceName, sc.Status.ToString() });
                    sc.Start();
                    // new TimeSpan(0, 2, 0) is two minutes, given as hours, minutes and seconds.
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 2, 0));
                    log("DatabaseOperations.restartSQLServer SQL server service {0} State {1}", new object[] { serviceName, sc.Status.ToString() });
                }
                else
                {
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 2, 0));
                    log("DatabaseOperations.restartSQLServer SQL server service {0} State {1}", new object[] { serviceName, sc.Status.ToString() });
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 2, 0));
                    log("DatabaseOperations.restartSQLServer SQL server service {0} State {1}", new object[] { serviceName, sc.Status.ToString() });
                }
                log("DatabaseOperations.restartSQLServer SQL server service End", new object[] { });
            }
        }

        public Server setupSQLServerConnection(string instance)
        {
            return setupSQLServerConnection(instance, "NT", null, null);
        }

        /// <summary>
        /// Builds an SMO Server for instance without connecting; callers call Connect and
        /// Disconnect on its ConnectionContext. sqlAuth "NT" uses Windows authentication, any other
        /// value a SQL login with username and password. The connection is encrypted with the
        /// server certificate trusted and is not pooled, so Disconnect closes the session.
        /// </summary>
        public Server setupSQLServerConnection(string instance, string sqlAuth, string username, string password)
        {
            log("DatabaseOperations.setupSQLServerConnection: SQL server '{0}' Start", new object[] { instance });

            SqlConnectionInfo connInfo;

            if (sqlAuth == "NT")
            {
                log("DatabaseOperations.setupSQLServerConnection instanceName: '{0}', Login with Windows Authentication", new object[] { instance });
                connInfo = new SqlConnectionInfo(instance);
            }
            else
            {
                log("DatabaseOperations.setupSQLServerConnection instanceName: '{0}', Login with username: '{1}', password: '{2}'", new object[] { instance, username, "*****" });
                connInfo = new SqlConnectionInfo(instance, username, password);
            }

            ServerConnection servConn = new ServerConnection(connInfo);
            servConn.TrustServerCertificate = true;
            servConn.NonPooledConnection = true;
            servConn.EncryptConnection = true;
            Server srv = new Server(servConn);
            log("DatabaseOperations.setupSQLServerConnection: SQL server '{0}' End", new object[] { instance });
            return srv;
        }


        public Microsoft.SqlServer.Management.Smo.ServerLoginMode getSecurityMode(string instance)
        {
            return getSecurityMode(instance, "NT", null, null);
        }

        /// <summary>
        /// Reads the server's login mode. If reading fails, the error is logged and a value derived
        /// from the requested authentication is returned instead: Integrated for NT, Mixed for a
        /// SQL login, since a SQL login needs mixed mode. The Server object is disconnected
        /// afterwards.
        /// </summary>
        public Microsoft.SqlServer.Management.Smo.ServerLoginMode getSecurityMode(string instance, string sqlAuth, string username, string password)
        {
            log("DatabaseOperations.getSecurityMode: SQL server '{0}' Start", new object[] { instance });
            Server srv = setupSQLServerConnection(instance, sqlAuth, username, password);
            Microsoft.SqlServer.Management.Smo.ServerLoginMode securityMode;
            try
            {
                // No explicit Connect precedes this read; SMO connects on first use, so connection
                // failures also land in the catch.
                securityMode = srv.Settings.LoginMode;
            }
            catch (Exception e)
            {
                if (sqlAuth == "NT")
                    securityMode = Microsoft.SqlServer.Management.Smo.ServerLoginMode.Integrated;
                else
                    securityMode = Microsoft.SqlServer.Management.Smo.ServerLoginMode.Mixed;
                log("DatabaseOperations.getSecurityMode: SQL server ERROR '{0}'", new object[] { e.ToString() });
            }
            log("DatabaseOperations.getSecurityMode: SQL server '{0}' SecurityMode: '{1}'", new object[] { instance, securityMode.ToString() });
            srv.ConnectionContext.Disconnect();
            log("DatabaseOperations.getSecurityMode: SQL server '{0}' End", new object[] { instance });
            return securityMode;
        }


        //http://msdn.microsoft.com/en-us/library/microsoft.sqlserver.management.smo.server.settings(v=sql.105)
        //http://msdn.microsoft.com/de-de/library/microsoft.sqlserver.management.smo.server.aspx
        //http://msdn.microsoft.com/en-us/library/microsoft.sqlserver.management.smo.servermanagedproperties.aspx
        public void setSecurityMode(string instance, Microsoft.SqlServer.Management.Smo.ServerLoginMode securityMode, string servicename)
        {
            // Windows-authentication form of the change below.
            setSecurityMode(instance, securityMode, servicename, "NT", null, null);
        }

        /// <summary>
        /// Sets the server login mode through SMO, persists it with Alter and restarts the service,
        /// which SQL Server needs before it applies a new login mode. When the connection fails
        /// with a ConnectionFailureException wrapping a SqlException of ErrorCode -2146232060, the
        /// whole sequence is tried once more with the name from checkAndSetInstanceString.
        /// Exceptions that are not a ConnectionFailureException are logged and rethrown; both
        /// Server objects are disconnected in finally blocks.
        /// </summary>
        public void setSecurityMode(string instance, Microsoft.SqlServer.Management.Smo.ServerLoginMode securityMode, string servicename, string sqlAuth, string username, string password)
        {
            log("DatabaseOperations.setSecurityMode: try connection with instance: '{0}'", new object[] { instance });
            // servername is later passed to restartSQLServer as the machine for the service
            // controller; when it equals the whole instance string, ignoring case, the instance is
            // treated as the default one.
            string servername = Information.GetSQLServerNetName(instance);
            log(String.Format("DatabaseOperations.setSecurityMode: serverName = '{0}'", servername), new object[] { });
            if (servername.ToUpper() == instance.ToUpper())                    // no instancename
            {
                log("DatabaseOperations.setSecurityMode: instance: '{0}' is the unnamed instance", new object[] { instance });
                log("DatabaseOperations.setSecurityMode: before change -> servicename: '{0}' because of the unnamed instance", new object[] { servicename });
                // The default instance's service name is fixed, so the caller's servicename is
                // replaced.
                servicename = "MSSQLSERVER";
                log("DatabaseOperations.setSecurityMode: after change -> servicename: '{0}' because of the unnamed instance", new object[] { servicename });
            }
            Server srv = setupSQLServerConnection(instance, sqlAuth, username, password);
            try
            {
                srv.ConnectionContext.Connect();
                log("DatabaseOperations.setSecurityMode: connection with instance: {0} successfully", new object[] { instance });
                // Assigning LoginMode changes only the SMO object; Alter writes it to the server,
                // and its failure is logged and rethrown to the outer catch.
                srv.Settings.LoginMode = securityMode;
                log("DatabaseOperations.setSecurityMode: set to SecurityMode {0} successfully", new object[] { securityMode.ToString() });
                try
                {
                    srv.Alter();
                }
                catch (Exception e)
                {
                    log("DatabaseOperations.setSecurityMode EXCEPTION:  '{0}' ", new object[] { e.ToString() });
                    throw;
                }
                log("DatabaseOperations.setSecurityMode SQL server service '{0}' will be restarted to take effect the changes", new object[] { servicename });
                // The machine for the service controller is servername, while instance is used for
                // the connection check after a named-instance restart.
                restartSQLServer(servername, servicename, username, password, instance);

                log("DatabaseOperations.setSecurityMode SQL server service '{0}' was restarted successfully", new object[] { servicename });
            }
            catch (Exception e)
            {
                log("Exception in DatabaseOperations.setSecurityMode Connect: {0} failed!", new object[] { instance });
                log(e.ToString(), new object[] { });
                if (e is ConnectionFailureException)
                {
                    if (e.InnerException is SqlException && ((SqlException)e.InnerException).ErrorCode == -2146232060)
                    {
                        log("DatabaseOperations.setSecurityMode: SQL Server {0} not found", new object[] { instance });
                        // Only a (local)\ prefix is rewritten, so for other names the second
                        // attempt uses the same string again.
                        string newinstance = checkAndSetInstanceString(instance);
                        log("DatabaseOperations.setSecurityMode: try 2nd connection with new instancename: {0} instead of the old instancename: {1}", new object[] { newinstance, instance });
                        log("DatabaseOperations.setSecurityMode: try 2nd connection with instance: {0}", new object[] { newinstance });
                        log(String.Format("DatabaseOperations.setSecurityMode: serverName = '{0}'", servername), new object[] { });
                        Server srv2 = setupSQLServerConnection(newinstance, sqlAuth, username, password);
                        try
                        {
                            try
                            {
                                srv2.ConnectionContext.Connect();
                                log("DatabaseOperations.setSecurityMode: 2nd connection with instance: {0} successfully", new object[] { newinstance });
                                srv2.Settings.LoginMode = securityMode;
                                log("DatabaseOperations.setSecurityMode: 2nd connection set to SecurityMode {0} successfully", new object[] { securityMode.ToString() });
                                srv2.Alter();
                                log("DatabaseOperations.setSecurityMode 2nd connection SQL server service '{0}' will be restarted to take effect the changes", new object[] { servicename });
                                // Same restart as in the first attempt, but the check after the
                                // restart connects to newinstance.
                                restartSQLServer(servername, servicename, username, password, newinstance);
                                log("DatabaseOperations.setSecurityMode 2nd connection SQL server service '{0}' was restarted successfully", new object[] { servicename });
                            }
                            catch (Exception innE)
                            {
                                log("DatabaseOperations.setSecurityMode: 2nd connection SQL Server {0} not found", new object[] { newinstance });
                                // A failure in the second attempt leaves the method after srv2 and
                                // then srv are disconnected.
                                throw innE;
                            }
                        }
                        finally
                        {
                            srv2.ConnectionContext.Disconnect();
                        }
                        log("DatabaseOperations.setSecurityMode: connection with new instancename: {0} successfully", new object[] { newinstance });
                    }
                }
                else
                {
                    log("Exception in DatabaseOperations.setSecurityMode Connect: {0} failed!", new object[] { instance });
                    throw e;
                }
            }
            finally
            {
                // srv is disconnected on every path, including after a second attempt.
                srv.ConnectionContext.Disconnect();
            }
            log("DatabaseOperations.setSecurityMode: SecurityMode is set to {0}", new object[] { securityMode.ToString() });
        }

        /// <summary>
        /// Creates the database through DatabaseCreator, passing the instance, names, file
        /// location, sizes, credentials, collation, dbType and a timeout of -1. sqlAuth chooses the
        /// log line; user and password are passed to the creator unchanged. A false result from
        /// createDatabase becomes SQLCreateError carrying the error code as text, and the creator
        /// is disposed by the using block either way.
        /// </summary>
        public void createDB(string instanceName, string dbName, string path, string file, int dbSize, int logSize, string sqlAuth, string user, string password, string collation, string dbType)
        {
            if (sqlAuth == "NT")
            {

                log("DatabaseOperations.createDB instanceName: '{0}', Creating with Windows Authentication", new object[] { instanceName });
            }
            else
            {

                log("DatabaseOperations.createDB instanceName: '{0}', Creating with username: '{1}', password: '{2}'", new object[] { instanceName, user, "*****" });
            }

            log("DatabaseOperations.createDB: Creating database {0} ({1}) on {2} in {3} with file {4}, using Collation {5}", new object[] { dbName, dbType, instanceName, path, file, collation });
            int timeout = -1;

            using (DatabaseInstallDll.DatabaseCreator dc = new DatabaseInstallDll.DatabaseCreator(instanceName, dbName, path, file, dbSize, logSize, user, password, collation, dbType, timeout))
            {
                int errorCode = 0;
                log("DatabaseOperations.createDB: Before createDatabase", new object[] { });
                if (!dc.createDatabase(out errorCode))
                {
                    log("DatabaseOperations.createDB: Exception createDatabase", new object[] { });
                    throw new SQLCreateError(dbName, instanceName, errorCode.ToString());
                }
            }
            log("DatabaseOperations.createDB: After createDatabase", new object[] { });
        }

        /// <summary>
        /// Upgrades an existing database through DatabaseUpgrader in the same way createDB creates
        /// one: sqlAuth chooses the log line, the credentials go to the upgrader unchanged, and a
        /// false result from upgradeDatabase becomes SQLUpgradeError with the error code as text.
        /// </summary>
        public void upgradeDB(string instanceName, string dbName, string sqlAuth, string user, string password, string collation, string dbType)
        {
            if (sqlAuth == "NT")
            {

                log("DatabaseOperations.upgradeDB instanceName: '{0}', Upgrading with Windows Authentication", new object[] { instanceName });
            }
            else
            {

                log("DatabaseOperations.upgradeDB instanceName: '{0}', Upgrading with username: '{1}', password: '{2}'", new object[] { instanceName, user, "*****" });
            }

            log("DatabaseOperations.upgradeDB: Upgrading database {0} ({1}) on {2}, using Collation {3}", new object[] { dbName, dbType, instanceName, collation });
            int timeout = -1;

            using (DatabaseInstallDll.DatabaseUpgrader du = new DatabaseInstallDll.DatabaseUpgrader(instanceName, dbName, user, password, collation, dbType, timeout))
            {
                int errorCode = 0;
                log("DatabaseOperations.upgradeDB: Before upgradeDatabase", new object[] { });
                if (!du.upgradeDatabase(out errorCode))
                {
                    log("DatabaseOperations.upgradeDB: Exception upgradeDatabase", new object[] { });
                    throw new SQLUpgradeError(dbName, instanceName, errorCode.ToString());
                }
            }
            log("DatabaseOperations.upgradeDB: After upgradeDatabase", new object[] { });
        }

        /// <summary>
        /// Collapses runs of backslashes to one in everything after the first character and trims
        /// trailing white space; the first character is kept apart so a UNC prefix keeps its double
        /// backslash. For \\srv\\data\\\file followed by spaces the result is \\srv\data\file. An
        /// empty string throws at path[0].
        /// </summary>
        private string normalizePath(string path)
        {
            char lead = path[0];
            string trail = path.Substring(1).TrimEnd();
            Regex regex = new Regex(@"\\\\");
            // A single Replace turns three backslashes into two, so the loop repeats until no pair
            // is left.
            while (regex.IsMatch(trail))
            {
                trail = regex.Replace(trail, @"\");
            }
            return lead.ToString() + trail;
        }


        // for dataBases
        public void checkNewDatabase(string dbName, string path, string file, bool isLocalSQLServer)
        {
            if (isLocalSQLServer)
            {
                log("DatabaseOperations.checkNewDatabase: Checking DB {0} file collisions on local machine...", new object[] { dbName });

                FileInfo dataFileInfo = new FileInfo(Path.Combine(path, file + "_Data.MDF"));
                log("   DatabaseOperations.checkNewDatabase: checking on local machine {0}", new object[] { dataFileInfo.FullName });
                if (dataFileInfo.Exists)
                {
                    throw new DatabaseNewFileExistsError(dbName, dataFileInfo.FullName);
                }

                FileInfo logFileInfo = new FileInfo(Path.Combine(path, file + "_Log.LDF"));
                log("   DatabaseOperations.checkNewDatabase: checking on local machine {0}", new object[] { logFileInfo.FullName });
                if (logFileInfo.Exists)
                {
                    throw new DatabaseNewFileExistsError(dbName, logFileInfo.FullName);
                }
            }
            else
            {
                log("DatabaseOperations.checkNewDatabase: Checking DB {0} file collisions on remote machine... not possible, no check will be done!", new object[] { dbName });
            }
        }

        /// <summary>
        /// Raised by createDB; dbName, instanceName and the creator's error code are passed to
        /// CAError in this order.
        /// </summary>
        private class SQLCreateError : CAError
        {
            public SQLCreateError(string dbName, string instanceName, string errorMessage)
                : base(new string[] { dbName, instanceName, errorMessage })
            {

            }
        }
        /// <summary>
        /// Raised by upgradeDB with the same argument order as SQLCreateError.
        /// </summary>
        private class SQLUpgradeError : CAError
        {
            public SQLUpgradeError(string dbName, string instanceName, string errorMessage)
                : base(new string[] { dbName, instanceName, errorMessage })
            {

            }
        }

        /// <summary>
        /// Passes the two sizes to CAError as decimal strings after dbName, instanceName and
        /// targetDrive.
        /// </summary>
        private class NotEnoughSpaceForMoveError : CAError
        {
            public NotEnoughSpaceForMoveError(string dbName, string instanceName, string targetDrive, ulong spaceAvailable, ulong spaceRequired)
                : base(new string[] { dbName, instanceName, targetDrive, spaceAvailable.ToString(), spaceRequired.ToString() })
            {

            }

        }

        /// <summary>
        /// Carries dbName, instanceName and targetDrive to CAError in this order.
        /// </summary>
        private class DatabaseTargetDriveNotLocalError : CAError
        {
            public DatabaseTargetDriveNotLocalError(string dbName, string instanceName, string targetDrive)
                : base(new string[] { dbName, instanceName, targetDrive })
            {

            }
        }

        /// <summary>
        /// Carries dbName, instanceName and the existing target file to CAError in this order.
        /// </summary>
        private class DatabaseTargetFileExistsError : CAError
        {
            public DatabaseTargetFileExistsError(string dbName, string instanceName, string targetFile)
                : base(new string[] { dbName, instanceName, targetFile })
            {

            }

        }

        /// <summary>
        /// Thrown by checkNewDatabase with the database name and the full path of the file that
        /// already exists.
        /// </summary>
        private class DatabaseNewFileExistsError : CAError
        {
            public DatabaseNewFileExistsError(string dbName, string fileName)
                : base(new string[] { dbName, fileName })
            {

            }

        }

        /// <summary>
        /// Accepts paths shorter than 95 characters: a length of 94 gives true, 95 gives false. The
        /// raw string length is counted without normalizing the path, and a null sourcePath throws
        /// at Length.
        /// </summary>
        public bool sqlServerInstallPathLenghtOK(string sourcePath)
        {
            log("DatabaseOperations.sqlServerInstallPathLenghtOK: Checking length for path '{0}' ...", new object[] { sourcePath });

            bool ret = false;

            int realPathLength = sourcePath.Length;
            if (realPathLength < 95)
            {
                ret = true;
                log("DatabaseOperations.sqlServerInstallPathLenghtOK: Path length is '{0}' characters ==> the SQL Server installation will probably succeed!", new object[] { realPathLength });
            }
            else
            {
                log("DatabaseOperations.sqlServerInstallPathLenghtOK: Path length is '{0}' characters ==> the SQL Server installation will probably FAIL!", new object[] { realPathLength });
            }

            return ret;
        }

        /// <summary>
        /// Thrown by getDefaultPathFromSQLServer when no folder can be found and by
        /// getPathsFromSQLServer when the folder browser cannot use the instance; defaultPath is
        /// empty in the latter case.
        /// </summary>
        private class SQLRemoteFolderConnectionError : CAError
        {
            public SQLRemoteFolderConnectionError(string instanceName, string defaultPath)
                : base(new string[] { instanceName, defaultPath })
            {

            }

        }

        /// <summary>
        /// Thrown by checkDatabase when connecting fails with SqlException number 5120; its
        /// argument order is instanceName then dbName, the reverse of SQLCreateError.
        /// </summary>
        private class DatabaseUnableToOpenPhysicalFileError : CAError
        {
            public DatabaseUnableToOpenPhysicalFileError(string instanceName, string dbName)
                : base(new string[] { instanceName, dbName })
            {

            }

        }

    }
}
