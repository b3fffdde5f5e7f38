using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CAFrameworkNS;
using Microsoft.Data.SqlClient;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;
using Pahvant.MSI;
using ReportingCommon;
using SqlServerStandIn;
using Xunit;
using CustomAction = DBAction.DBAction;
using Database = Pahvant.MSI.Database;
using Record = Pahvant.MSI.Record;

// The tests share process-wide settings (environment variables, Mono's registry): one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DBAction.Tests
{
    /// <summary>Mono then keeps HKLM of this test process in its own temp folder, deleted at the end.</summary>
    public sealed class RegistryFolder : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps this folder apart from any other test run's registry.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dbaction-tests-registry-" + Guid.NewGuid().ToString("N"));

        public RegistryFolder()
        {
            // xUnit creates this fixture once, before the first test of the "DBAction" collection,
            // and disposes it after the last test.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
        }

        public void Dispose()
        {
            // Directory.Delete throws on a folder that does not exist, and nothing may have been
            // written to the registry.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// All three test classes name this collection, so they share one RegistryFolder and run one
    /// after another.
    /// </summary>
    [CollectionDefinition("DBAction")]
    public class DBActionCollection : ICollectionFixture<RegistryFolder> { }

    /// <summary>
    /// Each test has its own temp folder (instance store, data folder, platform files, log), the
    /// platform's registry values, a report server on a free port, no SQL Server setup keys yet,
    /// and a session of the sample package.
    /// </summary>
    public abstract class SessionTests : IDisposable
    {
        /// <summary>
        /// Add puts this name in place of "*", and the constructor uses it for the logbook
        /// instance.
        /// </summary>
        protected static readonly string Host = Environment.MachineName;
        private static readonly string Package = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "package");
        /// <summary>
        /// xUnit builds a new test-class object for every test, so every test gets a fresh root.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "dbaction-tests-" + Guid.NewGuid().ToString("N"));
        private readonly ReportServer.ReportServerHost reportServer;
        protected readonly string dataDir;
        /// <summary>
        /// Field initializers run before the constructor body, so this session opens before the
        /// environment variables below are set.
        /// </summary>
        protected Session session = Session.Open(Package);

        protected SessionTests()
        {
            // The trailing "/" lets callers append file or folder names directly, as in dataDir +
            // "SQLData".
            dataDir = Path.Combine(root, "data") + "/";
            Directory.CreateDirectory(dataDir);
            Environment.SetEnvironmentVariable("ZENTAVIO_SQL_INSTANCES", Path.Combine(root, "sql"));
            Environment.SetEnvironmentVariable("ZENTAVIO_LOG_FILE", Path.Combine(root, "zentavio.log"));
            // With false, a missing key is not an error; this removes SQL Server setup keys left
            // by an earlier test.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft", false);
            // Binding to port 0 makes the OS pick a free port; the listener is stopped so the
            // report server can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            reportServer = new ReportServer.ReportServerHost(port, 0, false);
            reportServer.Start();
            // Writes the platform's files and registry values, pointing reporting at this test's
            // server. The six users become pairs such as "--user LogbookWriter=logbookwriter".
            Platform.Program.Main(new[] { "--installation-path", Path.Combine(root, "platform"), "--reporting-url", "http://127.0.0.1:" + port + "/ReportServer",
                "--logbook-instance", Host + @"\SQLEXPRESS", "--logbook-database", "ZentavioLogbook" }.Concat(
                "LogbookWriter LogbookQuery SmartClient Db9000Query Db9000Writer MgtsSSRSViewer".Split().SelectMany(u => new[] { "--user", u + "=" + u.ToLower() })).ToArray());
        }

        public void Dispose()
        {
            // Root is deleted last because it holds the log and instance store that the session
            // and report server may still be using.
            session.Close();
            reportServer.Dispose();
            Directory.Delete(root, true);
        }

        protected CustomAction Actions
        {
            // Built anew on every use over the current handle, so it follows the session that
            // NewSession opens.
            get { return new CustomAction(session.Handle, true); }
        }

        protected void NewSession()
        {
            // The new session starts from the package's properties only, while the instances and
            // databases under root stay as they are.
            session.Close();
            session = Session.Open(Package);
        }

        /// <summary>The properties' values, joined with '|'.</summary>
        protected string P(params string[] names)
        {
            // Values come in the order the names are given: with A = "1" and B empty, P("A", "B")
            // gives "1|".
            return string.Join("|", names.Select(n => session.Property[n]));
        }

        protected void Set(params string[] namesAndValues)
        {
            // Arguments are read as name, value pairs; an odd count makes the last name read past
            // the end of the array, which throws.
            for (int i = 0; i < namesAndValues.Length; i += 2)
                session.Property[namesAndValues[i]] = namesAndValues[i + 1];
        }

        /// <summary>Installs an instance ("*" is this machine) and returns its name as the installer lists it.</summary>
        protected static string Add(string server, Action<InstanceSettings> set = null)
        {
            // For example, "*\SQLEXPRESS" becomes "<Host>\SQLEXPRESS". The replaced string is
            // returned so that callers can use it as a Data Source.
            server = server.Replace("*", Host);
            string host, name;
            InstanceSettings.ParseDataSource(server, out host, out name);
            var instance = new InstanceSettings { Host = host, Name = name };
            // The callback runs before Add, so version, login mode, logins and so on are saved
            // with the instance.
            if (set != null)
                set(instance);
            instance.Add();
            return server;
        }

        /// <summary>The first column of the rows a statement on the server's master database gives.</summary>
        protected static List<string> Sql(string server, string text)
        {
            var rows = new List<string>();
            // The first column of each row is turned into a string; when the statement returns no
            // rows, an empty list comes back.
            using (var connection = new SqlConnection("Data Source=" + server + ";Integrated Security=true"))
            using (var command = new SqlCommand(text, connection))
            {
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(reader.GetValue(0).ToString());
            }
            return rows;
        }
    }

    /// <summary>The immediate custom actions the installer's dialogs run.</summary>
    [Collection("DBAction")]
    public class ImmediateActionTests : SessionTests
    {
        [Theory]
        [InlineData(true, "3", "1")]
        [InlineData(false, "2", "")]
        public void CountSQLInstances_CountsSupportedVersionsAndNotesADefaultInstance(bool defaultInstance, string count, string hasDefault)
        {
            Set("DBDefaultInstance", "1");   // left by an earlier run
            if (defaultInstance)
                Add("*");
            Add(@"*\SQLEXPRESS");
            Add(@"*\SQL2000", i => i.Version = "8.0.2039");
            Add(@"DBHOST\NOVERSION", i => i.Version = "");   // enumerated before REMOTE, left out without a version
            Add(@"DBHOST\REMOTE", i => i.Version = "14.0.1000.169");
            // With a default instance, three instances count: the default one, SQLEXPRESS and
            // REMOTE. SQL2000 (version 8) and NOVERSION are left out, and without the default
            // instance the count is two. DBDefaultInstance starts at "1", so the false case checks
            // that the action clears it.
            Assert.Equal(MSIError.Success, Actions.CountSQLInstances());
            Assert.Equal(count + "|" + hasDefault, P("DBInstanceCount", "DBDefaultInstance"));
        }

        /// <summary>Another database's server is left out when its edition is listed; (LOCAL) when a default instance is here.</summary>
        [Theory]
        [InlineData("", @"0 DBHOST\REMOTE|1 (LOCAL)|2 *\SQLEXPRESS")]
        [InlineData("AUDITDB|(LOCAL)", @"0 DBHOST\REMOTE")]
        [InlineData("FILTERDB|AUDITDB", @"0 DBHOST\REMOTE|1 (LOCAL)")]
        public void LookupInstances_RefillsTheServerRowsWithoutExclusions(string exclude, string rows)
        {
            Add(@"DBHOST\REMOTE");
            Add("*");
            string express = Add(@"*\SQLEXPRESS");
            // AUDITDB is on SQLEXPRESS with Express Edition, which DBEDITIONS_TO_EXCLUDE lists, so
            // that server drops out whenever AUDITDB is excluded. FILTERDB's Standard Edition is
            // not listed, so its (LOCAL) row stays.
            Set("CurrentDB", "LOGDB", "LOGDB_EXCLUDE", exclude, "DBEDITIONS_TO_EXCLUDE", "Express Edition|Enterprise Edition",
                "AUDITDB_EDITION", "Express Edition", "AUDITDB_SERVERNAME", express, "FILTERDB_EDITION", "Standard Edition", "FILTERDB_SERVERNAME", "(LOCAL)");
            Assert.Equal(MSIError.Success, Actions.LookupInstances());

            var found = new List<string>();
            // ComboBox columns are Property, Order, Value and Text, so column 2 is the row's order
            // and column 3 is the server name.
            using (Database db = session.ActiveDatabase)
            using (View view = db.OpenView("SELECT * FROM `ComboBox` WHERE `ComboBox`.`Property` = ? ORDER BY `ComboBox`.`Order`"))
            using (Record vars = new Record(1))
            {
                vars.SetString(1, "LOGDB_SERVERNAME");
                view.Execute(vars);
                for (Record r; (r = view.Fetch()) != null; )
                    using (r)
                        found.Add(r.GetInteger(2) + " " + r.GetString(3));
            }
            Assert.Equal(rows.Replace("*", Host), string.Join("|", found));
        }

        [Theory]
        [InlineData(@"(local)\SQLEXPRESS", "1")]
        [InlineData("*", "1")]
        [InlineData(@"DBHOST\REMOTE", "")]
        public void CheckSQLServerLocal_ClearsANewInstanceForARemoteServer(string server, string installNew)
        {
            // Both "(local)\SQLEXPRESS" and this machine's own name count as local and keep
            // LOGDB_INSTALL_NEW_INSTANCE at "1"; DBHOST\REMOTE clears it.
            Set("CurrentDB", "LOGDB", "LOGDB_SERVERNAME", server.Replace("*", Host), "LOGDB_INSTALL_NEW_INSTANCE", "1");
            Assert.Equal(MSIError.Success, Actions.CheckSQLServerLocal());
            Assert.Equal(installNew, P("LOGDB_INSTALL_NEW_INSTANCE"));
        }

        [Fact]
        public void CheckDatabases_ChecksThePathLengthAndWhichDatabasesExist()
        {
            string server = Add(@"*\SQLEXPRESS");
            Sql(server, "CREATE DATABASE [ZentavioLogbook]");
            Set("LOGDB_SERVERNAME", server, "AUDITDB_SERVERNAME", server, "AUDITDB_EXISTS", "1", "SOURCEDIR", new string('x', 94));
            // A SOURCEDIR of 94 characters passes the length check. LOGDB_EXISTS is set because
            // ZentavioLogbook was created, and AUDITDB_EXISTS is cleared even though it was preset
            // to "1".
            Assert.Equal(MSIError.Success, Actions.CheckDatabases());
            Assert.Equal("1|1|", P("SQL_INSTALL_PATH_LENGTH_OK", "LOGDB_EXISTS", "AUDITDB_EXISTS"));

            // No server chosen counts as not existing.
            Set("LOGDB_SERVERNAME", "", "SOURCEDIR", new string('x', 95));
            // Here SOURCEDIR is 95 characters, one past the length accepted above.
            Assert.Equal(MSIError.Success, Actions.CheckDatabases());
            Assert.Equal("||", P("SQL_INSTALL_PATH_LENGTH_OK", "LOGDB_EXISTS", "AUDITDB_EXISTS"));

            Set("AUDITDB_DBNAME", "");
            // An empty AUDITDB_DBNAME makes the action throw a CAError whose message names that
            // property.
            Assert.Contains("AUDITDB_DBNAME", Assert.ThrowsAny<CAError>(() => Actions.CheckDatabases()).Message);
        }

        [Theory]
        [InlineData("NAMED", "Prod_01", @"*\Prod_01|*\Prod_01|MSSQL$Prod_01", "")]
        [InlineData("NAMED", "Prod_", "||", "The instance name 'Prod_' is not valid")]
        [InlineData("NAMED", "MyDefault", "||", "The instance name 'MyDefault' is not valid")]
        [InlineData("NAMED", "SQLEXPRESS", "||", "A SQL Server instance named 'SQLEXPRESS' already exists")]
        [InlineData("UNNAMED", "", "||", "A default SQL Server instance already exists")]
        public void CheckAndSetNewInstanceName_ValidatesTheNameAndMovesTheDatabasesToIt(string type, string name, string servers, string error)
        {
            Add("*");
            Add(@"*\SQLEXPRESS");
            Set("CurrentDB", "LOGDB", "LOGDB_NEW_INSTANCE_TYPE", type, "LOGDB_NEW_INSTANCE", name, "AUDITDB_SERVERNAME", @"DBHOST\REMOTE", "DATABASEDIR", dataDir);
            // On a valid name, both server properties move to the new instance, replacing
            // AUDITDB's DBHOST\REMOTE. On a rejected name or type, all three properties come out
            // empty.
            Assert.Equal(MSIError.Success, Actions.CheckAndSetNewInstanceName());
            Assert.Equal(servers.Replace("*", Host), P("LOGDB_SERVERNAME", "AUDITDB_SERVERNAME", "LOGDB_SERVICENAME"));
            Assert.StartsWith(error, P("LOGDB_NEW_INSTANCE_ERROR"));
            // StartsWith with an empty string always passes, so this check makes an error appear
            // exactly when one is expected.
            Assert.Equal(error == "", P("LOGDB_NEW_INSTANCE_ERROR") == "");
        }

        [Theory]
        [InlineData(@"SERVER=DBHOST\REMOTE;DATABASE=Logbook", MSIError.Success, @"DBHOST\REMOTE|REMOTE|MSSQL$REMOTE|Logbook")]
        [InlineData("SERVER=(local);;PWD=a=b;DATABASE=Logbook", MSIError.Success, "(local)|(local)|MSSQLSERVER|Logbook")]
        [InlineData(@"SERVER=DBHOST\REMOTE", MSIError.InstallFailure, @"DBHOST\REMOTE|REMOTE|MSSQL$REMOTE|")]
        [InlineData("Server=DBHOST;DATABASE=Logbook", MSIError.InstallFailure, "|||")]
        public void ParseConnectString_SetsServerInstanceServiceAndDatabase(string connectString, MSIError result, string properties)
        {
            Set("CurrentDB", "LOGDB", "LOGDB_CONNECTSTRING", connectString);
            // The second row shows that an empty segment and a value that contains "=" are
            // accepted, and that (local) gets the service MSSQLSERVER. Without DATABASE the action
            // fails, yet the server, instance and service are still set. The last row fails with
            // no property set.
            Assert.Equal(result, Actions.ParseConnectString());
            Assert.Equal(properties, P("LOGDB_SERVERNAME", "LOGDB_INSTANCENAME", "LOGDB_SERVICENAME", "LOGDB_DATABASE"));
        }

        /// <summary>
        /// The remote instance is reached with a SQL login, the others with Windows logins; STOPPED is stopped.
        /// results: _VERSIONOK|_LOCAL|_SECURITYMODE|_LANGUAGE|_REMOTESQLPATH; error: how _ERROR starts.
        /// </summary>
        [Theory]
        [InlineData(@"*\SQLEXPRESS", "15.0.2000.5", ServerLoginMode.Mixed, -1, false, "1|1|Mixed|1031|", "")]
        [InlineData(@"DBHOST\REMOTE", "14.0.1000.169", ServerLoginMode.Mixed, -1, false, @"1||Mixed|German (Germany)|D:\SQLData\", "")]
        [InlineData(@"*\SQLEXPRESS", "15.0.2000.5", ServerLoginMode.Mixed, -1, true, "1|1|Mixed|1031|", @"The SQL Server *\SQLEXPRESS already has a database named ZentavioLogbook.")]
        [InlineData(@"*\OLDSQL", "10.0.1600.22", ServerLoginMode.Mixed, -1, false, "|1|Mixed|1031|", "The SQL Server version 10.0.1600.22 is older")]
        [InlineData(@"*\NEWSQL", "16.0.1000.6", ServerLoginMode.Mixed, -1, false, "|1|Mixed|1031|", "The SQL Server version 16.0.1000.6 is newer")]
        [InlineData(@"*\STOPPED", "15.0.2000.5", ServerLoginMode.Mixed, -1, false, "||||", "The SQL Server cannot be connected")]
        [InlineData(@"*\SQLEXPRESS", "15.0.2000.5", ServerLoginMode.Integrated, -1, false, "1|1|Integrated|1031|", "The SQL Server uses the Integrated authentication mode")]
        [InlineData(@"*\SQLEXPRESS", "15.0.2000.5", ServerLoginMode.Integrated, 0, false, "1|1|Integrated|1031|", "")]
        public void ValidateDB_ChecksTheChosenServer(string server, string version, ServerLoginMode mode, int setSecurityMode, bool logbookExists, string results, string error)
        {
            // An instance whose name ends in STOPPED is saved as not running, so it cannot be
            // connected and all its result properties stay empty.
            bool running = !server.EndsWith("STOPPED");
            server = Add(server, i =>
            {
                i.Version = version;
                i.LoginMode = mode;
                i.Running = running;
                i.Language = 1031;
                i.DefaultFile = @"D:\SQLData";
                // Drive D maps to dataDir, so the default file folder D:\SQLData is dataDir +
                // "SQLData", which is created below.
                i.Drives.Add(new InstanceSettings.Drive { Letter = "D", Path = dataDir });
                i.Logins.Add(new InstanceSettings.Login { Name = "sa", Password = "secret" });
            });
            Directory.CreateDirectory(dataDir + "SQLData");
            if (logbookExists)
                Sql(server, "CREATE DATABASE [ZentavioLogbook]");
            // DBHOST instances are reached with the sa login added above; local ones use Windows
            // authentication.
            Set("CurrentDB", "LOGDB", "LOGDB_SERVERNAME", server, "LOGDB_AUTH", server.StartsWith("DBHOST") ? "SQL" : "NT", "LOGDB_USER", "sa", "LOGDB_PASS", "secret",
                "LOGDB_SET_SECURITYMODE", setSecurityMode.ToString(), "DATABASEDIR", dataDir, "AUDITDB_LOCAL", "1", "SHELLDB_LOCAL", "1");
            Assert.Equal(MSIError.Success, Actions.ValidateDB());

            Assert.Equal(results, P("LOGDB_VERSIONOK", "LOGDB_LOCAL", "LOGDB_SECURITYMODE", "LOGDB_LANGUAGE", "LOGDB_REMOTESQLPATH"));
            Assert.Equal(P("AUDITDB_LOCAL"), P("SHELLDB_LOCAL"));   // a remote server clears both, as left by a local one
            Assert.StartsWith(error.Replace("*", Host), P("LOGDB_ERROR"));
            Assert.Equal(error == "", P("LOGDB_ERROR") == "");
            // With _SET_SECURITYMODE >= 0 the test connection runs in Mixed mode; the mode is restored after.
            Assert.Equal(setSecurityMode >= 0 && mode != ServerLoginMode.Mixed, session.LogLines.Contains("DatabaseOperations.setSecurityMode: SecurityMode is set to Mixed"));
            // ValidateDB must leave the instance's login mode and running state as it found them,
            // even after switching to Mixed for its test connection.
            InstanceSettings after = InstanceSettings.Find(server);
            Assert.Equal(new object[] { mode, running }, new object[] { after.LoginMode, after.Running });
        }

        [Theory]
        [InlineData("LOGDB", 46080)]   // (20 + 10 + 10 + 5) MB of the Logbook and AuditTrail rows
        [InlineData("ACEDB", 0)]       // only the ACEDB row, which the sample package has not
        public void GetNeededFreeDiskSpace_SumsTheSizesOfTheRowsInKB(string prefix, long kb)
        {
            // 46080 KB is 45 MB × 1024.
            Assert.Equal(kb, Actions.getNeededFreeDiskSpaceForSQLDatabasesFromMSI(prefix));
        }
    }

    /// <summary>The install's immediate step (Validate) and its deferred steps.</summary>
    [Collection("DBAction")]
    public class DeferredInstallTests : SessionTests
    {
        /// <summary>
        /// These names are passed to Validate, and Deferred uses them to choose between Execute and
        /// Rollback.
        /// </summary>
        private const string ExecuteAction = "DBActionExecute", RollbackAction = "DBActionRollback";

        /// <summary>What the installer runs from the database dialog on: CheckDatabases, ValidateDB, Validate, then Execute.</summary>
        private MSIError Install(string server, params string[] properties)
        {
            // Both databases go on the same server, with their files in this test's data folder.
            Set("CurrentDB", "LOGDB", "LOGDB_SERVERNAME", server, "AUDITDB_SERVERNAME", server, "DATABASEDIR", dataDir);
            Set(properties);
            Assert.Equal(MSIError.Success, Actions.CheckDatabases());
            Assert.Equal(MSIError.Success, Actions.ValidateDB());
            Assert.Equal("", P("LOGDB_ERROR"));
            Assert.Equal(MSIError.Success, Actions.Validate(ExecuteAction, RollbackAction));
            return Deferred(ExecuteAction);
        }

        private MSIError Deferred(string action)
        {
            // Any action name other than ExecuteAction runs Rollback on the deferred session made
            // for that name.
            Session deferred = session.Deferred(action);
            var step = new CustomAction(deferred.Handle, true);
            MSIError result = action == ExecuteAction ? step.Execute() : step.Rollback();
            deferred.Close();
            return result;
        }

        [Fact]
        public void Install_CreatesDatabasesLoginsLinkedServerAndReports_AndTurnsOnTcpAndEncryption()
        {
            string server = Add(@"*\SQLEXPRESS");
            Assert.Equal(MSIError.Success, Install(server));

            // Exactly these three databases, in this order.
            Assert.Equal(new[] { "master", "ZentavioLogbook", "ZentavioAuditTrail" }, Sql(server, "SELECT name FROM sysdatabases"));
            // In DATABASEDIR, where CheckAndSetNewInstanceName and ValidateDB look for files in the way.
            Assert.True(File.Exists(dataDir + "ZentavioLogbook_Data.MDF"));
            InstanceSettings instance = InstanceSettings.Find(server);
            Assert.Contains("ZentavioLogbookWriter", instance.Logins.Select(l => l.Name));
            Assert.Equal(server, instance.LinkedServers.Single().DataSource);
            Assert.True(instance.Protocols.Single(p => p.Name == "Tcp").Enabled && instance.ForceEncryption && instance.Running);
            IReporting reporting = ReportingFactory.CreateInstance(ReportingFactory.REPORTING_TYPES.MS_SSRS);
            reporting.Connect();
            Assert.True(reporting.IsReportExists("/ZENTAVIO Reports/Events List"));
            Assert.True(reporting.IsReportExists("/ZENTAVIO Reports/AuditTrail List"));
        }

        [Fact]
        public void SecondInstall_UpgradesTheDatabasesInsteadOfCreating()
        {
            string server = Add(@"*\SQLEXPRESS");
            Assert.Equal(MSIError.Success, Install(server));
            // The second Install then runs as a fresh installer run against the instance and
            // databases the first one left.
            NewSession();
            Assert.Equal(MSIError.Success, Install(server));

            // CheckDatabases now finds both databases, so Execute takes the upgrade path.
            Assert.Equal("1|1", P("LOGDB_EXISTS", "AUDITDB_EXISTS"));
            Assert.Contains("DBAction.ExecuteRecord: Upgrading database 'ZentavioLogbook'", session.LogLines);
            Assert.Contains("DBAction.ExecuteRecord: Upgrading database 'ZentavioAuditTrail'", session.LogLines);
            Assert.DoesNotContain(session.LogLines, l => l.StartsWith("DBAction.ExecuteRecord: Creating database"));
            Assert.Equal(3, Sql(server, "SELECT name FROM sysdatabases").Count);
        }

        [Fact]
        public void FailedCreate_RollbackRestoresTheLoginMode()
        {
            string server = Add(@"*\SQLEXPRESS", i => i.LoginMode = ServerLoginMode.Integrated);
            // The SQL Server's machine has no drive Q: the create fails after the switch to Mixed mode.
            // Each record restarts its server's service: AUDITDB's is the one its own ValidateDB names.
            Assert.Equal(MSIError.InstallFailure, Install(server, "DATABASEDIR", @"Q:\Data\", "LOGDB_SET_SECURITYMODE", "2", "AUDITDB_SET_SECURITYMODE", "2",
                "AUDITDB_SERVICENAME", "MSSQL$SQLEXPRESS"));
            Assert.Contains("DBAction.Execute: The database ZentavioLogbook could not be created on " + server + " (error -3).", session.LogLines);
            // The failed Execute leaves the instance in Mixed mode; only Rollback puts back
            // Integrated.
            Assert.Equal(ServerLoginMode.Mixed, InstanceSettings.Find(server).LoginMode);

            Assert.Equal(MSIError.Success, Deferred(RollbackAction));
            Assert.Equal(ServerLoginMode.Integrated, InstanceSettings.Find(server).LoginMode);
            // The failed create leaves only master behind.
            Assert.Equal(new[] { "master" }, Sql(server, "SELECT name FROM sysdatabases"));
        }
    }

    /// <summary>The DatabaseOperations calls that no action reaches.</summary>
    [Collection("DBAction")]
    public class DatabaseOperationsTests : SessionTests
    {
        [Theory]
        [InlineData(@"*\OLD12", "12.0.2000.8", "MSSQL$OLD12")]
        [InlineData(@"*\NEW15", "15.0.2000.5", "MSSQL$NEW15")]
        [InlineData("DBHOST", "11.0.2100.60", "MSSQLSERVER")]   // a remote default instance: its host, not this one
        public void DisableNetworkProtocols_DisablesTheProtocolOnASupportedVersion(string name, string version, string service)
        {
            string server = Add(name, i =>
            {
                i.Version = version;
                i.Protocols.Add(new InstanceSettings.Protocol { Name = "Tcp", Enabled = true });
            });

            // The service is passed in by name: MSSQL$<name> for a named instance, MSSQLSERVER for
            // DBHOST's default one.
            new DatabaseOperations(Actions).disableNetworkProtocols(server, service, "Tcp");

            Assert.False(InstanceSettings.Find(server).Protocols.Single().Enabled);
            Assert.DoesNotContain(session.LogLines, l => l.Contains("CheckDBStatus SQL Fatal error"));   // the check after the restart connects
        }

        /// <summary>A restart that fails is not reported as done.</summary>
        [Fact]
        public void RestartSQLServer_FailsForAServiceThatIsNotThere()
        {
            Add(@"*\SQLEXPRESS");
            Assert.Throws<InvalidOperationException>(() => new DatabaseOperations(Actions).restartSQLServer(Host, "MSSQL$NOSUCH", null, null, Host + @"\NOSUCH"));
        }
    }
}
