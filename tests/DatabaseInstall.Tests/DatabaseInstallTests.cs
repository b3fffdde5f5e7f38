/*
 * Integration tests for creating, upgrading and deleting databases and for script formatting, all
 * run on one shared fixture. InstallEnvironment sets up a temp folder, an instance-store location,
 * a report server on a free loopback port and the platform registry values once for the test
 * class. Each test then takes its own instance from NewInstance, so one test's databases, logins
 * and linked servers never meet another's. Create, Upgrade and Query drive the installer classes
 * and read results back over integrated-security connections. Migrations reads the versions
 * recorded in Schema_Migration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DatabaseInstallDll;
using Microsoft.Data.SqlClient;
using Microsoft.Win32;
using ReportingCommon;
using SqlServerStandIn;
using Xunit;
using ZentavioBase.Core;

namespace DatabaseInstall.Tests
{
    /// <summary>
    /// A platform installation, a report server stand-in on a free port and an instance store, all
    /// under one temp folder; the platform key's values are restored afterwards.
    /// </summary>
    public sealed class InstallEnvironment : IDisposable
    {
        /// <summary>
        /// Registry values that the platform setup in the constructor writes. Their earlier values
        /// are saved first and put back in Dispose.
        /// </summary>
        private static readonly string[] PlatformValues = { ZentavioDeclares.ZentavioRegistryInstallationPath, "ReportingServicesURL",
            ZENTAVIOEventLogDeclares.ZentavioRegistrySQLServerInstanceName, ZENTAVIOEventLogDeclares.ZentavioRegistryLogbookDatabaseName };
        /// <summary>
        /// Holds the earlier value of each PlatformValues entry, or null where the value did not
        /// exist, so that Dispose knows to delete it instead of restoring it.
        /// </summary>
        private readonly Dictionary<string, object> saved = new Dictionary<string, object>();
        private readonly ReportServer.ReportServerHost reportServer;
        /// <summary>
        /// A fresh GUID per fixture keeps runs from sharing a folder. Everything the tests create
        /// on disk lives under this folder, so one recursive delete cleans up.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "dbinstall-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string DataPath;

        public InstallEnvironment()
        {
            DataPath = Path.Combine(Root, "data");
            Directory.CreateDirectory(DataPath);
            // Points the instance store at a folder under Root for this process, so instances that
            // NewInstance adds land there.
            Environment.SetEnvironmentVariable("ZENTAVIO_SQL_INSTANCES", Path.Combine(Root, "sql"));
            // Binding to port 0 lets the operating system pick a free loopback port. The listener
            // is stopped at once so the report server can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            reportServer = new ReportServer.ReportServerHost(port, 0, false);
            reportServer.Start();
            // CreateSubKey opens the key or creates it, so saving works on a machine where setup
            // never ran. A missing value reads as null.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ZentavioDeclares.ZentavioRegistryPlatformPath))
                foreach (string name in PlatformValues)
                    saved[name] = key.GetValue(name);
            // Main returns 0 on success. Its options set the installation folder, the report
            // server URL with the chosen port, and the logbook instance and database that
            // AuditTrail's linked server later points at. Each --user pair gives one password,
            // which the first test reads back, e.g. LogbookQuery=query-pw becomes the query
            // login's password.
            Assert.Equal(0, Platform.Program.Main(new[] { "--installation-path", Path.Combine(Root, "platform"),
                "--reporting-url", "http://127.0.0.1:" + port + "/ReportServer", "--logbook-instance", @"DBHOST\LOGBOOK", "--logbook-database", "Logbook",
                "--user", "LogbookWriter=writer-pw", "--user", "LogbookQuery=query-pw", "--user", "SmartClient=client-pw",
                "--user", "Db9000Query=query9-pw", "--user", "Db9000Writer=writer9-pw" }));
        }

        /// <summary>A new instance of the store (not this machine's, so setup's registry keys stay untouched).</summary>
        public string NewInstance()
        {
            // The eight-hex-digit suffix gives each test its own instance on host DBHOST, e.g.
            // DBHOST\T1a2b3c4d. Create and the data file path take the part after the backslash.
            var instance = new InstanceSettings { Host = "DBHOST", Name = "T" + Guid.NewGuid().ToString("N").Substring(0, 8) };
            instance.Add();
            return instance.ServerName;
        }

        /// <summary>
        /// Disposes the report server first. Then it writes each saved value back, or deletes it
        /// when it was absent before, and finally removes Root with everything under it.
        /// </summary>
        public void Dispose()
        {
            reportServer.Dispose();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ZentavioDeclares.ZentavioRegistryPlatformPath))
                foreach (var value in saved)
                    if (value.Value == null)
                        key.DeleteValue(value.Key, false);
                    else
                        key.SetValue(value.Key, value.Value);
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// IClassFixture shares one InstallEnvironment across all tests of this class, so isolation
    /// between tests comes from NewInstance, not from the fixture.
    /// </summary>
    public class DatabaseInstallTests : IClassFixture<InstallEnvironment>
    {
        private readonly InstallEnvironment env;

        public DatabaseInstallTests(InstallEnvironment env)
        {
            this.env = env;
        }

        /// <summary>
        /// The logical file name is the instance part of server plus the database, e.g. T1a2b3c4d
        /// and Logbook, which gives the data file T1a2b3c4dLogbook_Data.MDF in DataPath. A version
        /// of -1 runs every version (migrations 1 and 2 for Logbook). A positive version stops
        /// there, so 1 records only migration 1.
        /// </summary>
        private bool Create(string server, string database, string type, int version, out int errorId)
        {
            using (var creator = new DatabaseCreator(server, database, env.DataPath, server.Split('\\')[1] + database, 10, 5, null, null, "Latin1_General_CI_AS", type, version))
                return creator.createDatabase(out errorId);
        }

        /// <summary>
        /// Upgrades a Logbook database, running the versions above the recorded one. On success
        /// errorId is 0.
        /// </summary>
        private static bool Upgrade(string server, string database, out int errorId)
        {
            using (var upgrader = new DatabaseUpgrader(server, database, null, null, "Latin1_General_CI_AS", "Logbook", -1))
                return upgrader.upgradeDatabase(out errorId);
        }

        /// <summary>
        /// Runs sql on a fresh integrated-security connection and returns the first column of each
        /// row. Statements that return no rows, such as ALTER TABLE, give an empty list, and server
        /// errors surface as SqlException.
        /// </summary>
        private static List<object> Query(string server, string database, string sql)
        {
            var rows = new List<object>();
            var builder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database, IntegratedSecurity = true };
            using (var connection = new SqlConnection(builder.ConnectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(reader.GetValue(0));
            }
            return rows;
        }

        private static int[] Migrations(string server, string database)
        {
            // Convert.ToInt32 turns whatever numeric type the reader returns into int, so the
            // result compares directly with int array literals.
            return Query(server, database, "SELECT [ID] FROM [dbo].[Schema_Migration] ORDER BY [ID]").Select(Convert.ToInt32).ToArray();
        }

        private static IReporting Reporting()
        {
            // Connect without a URL takes the report server address from the registry value that
            // the fixture's setup wrote, so this reaches the fixture's own server.
            IReporting reporting = ReportingFactory.CreateInstance(ReportingFactory.REPORTING_TYPES.MS_SSRS);
            reporting.Connect();
            return reporting;
        }

        [Fact]
        public void CreateDatabase_RunsEveryVersionWithLoginsReportsAndLinkedDB_AndRefusesAnExistingDatabase()
        {
            string server = env.NewInstance();
            int errorId;

            // Version -1 runs versions 1 and 2. The empty SELECT succeeds only if the Severity
            // column, which version 1 alone leaves out, exists.
            Assert.True(Create(server, "Logbook", "Logbook", -1, out errorId));
            Assert.Equal(0, errorId);
            Assert.Equal(new[] { 1, 2 }, Migrations(server, "Logbook"));
            Assert.Empty(Query(server, "Logbook", "SELECT [Severity] FROM [dbo].[Events]"));
            // The stored login names carry a prefix in front of the --user names, and each
            // password is the one given on the setup command line.
            var logins = InstanceSettings.Find(server).Logins.ToDictionary(l => l.Name, l => l.Password);
            Assert.Equal("query-pw", logins["ZentavioLogbookQuery"]);
            Assert.Equal("writer-pw", logins["ZentavioLogbookWriter"]);
            Assert.Equal(new[] { "client-pw", "query9-pw", "writer9-pw" },
                new[] { logins["ZentavioSmartClient"], logins["ZentavioDb9000Query"], logins["ZentavioDb9000Writer"] });
            // Creating the Logbook database also published Events List with its userPermission
            // parameter. With no report described as default, that path is the default.
            IReporting reporting = Reporting();
            Assert.True(reporting.ReportWithParameter("/ZENTAVIO Reports/Events List", "userPermission"));
            Assert.Equal("/ZENTAVIO Reports/Events List", reporting.FindDefaultReportPath());

            // A second create of an existing database returns false with errorId -5.
            Assert.False(Create(server, "Logbook", "Logbook", -1, out errorId));
            Assert.Equal(-5, errorId);

            // AuditTrail records only version 1 and adds exactly one linked server. It points at
            // the logbook instance and database given to the fixture's setup and logs in as the
            // logbook writer.
            Assert.True(Create(server, "AuditTrail", "AuditTrail", -1, out errorId));
            Assert.Equal(new[] { 1 }, Migrations(server, "AuditTrail"));
            InstanceSettings.LinkedServer linked = InstanceSettings.Find(server).LinkedServers.Single();
            Assert.Equal(new[] { @"DBHOST\LOGBOOK", "Logbook", "ZentavioLogbookWriter" }, new[] { linked.DataSource, linked.Catalog, linked.RemoteUser });
            Assert.True(reporting.IsReportExists("/ZENTAVIO Reports/AuditTrail List"));
        }

        /// <summary>The formatting every create and upgrade script goes through.</summary>
        private sealed class ScriptFormatter : DatabaseScriptHelper
        {
            /// <summary>
            /// Passes the same server settings that DatabaseUpgrader gets in Upgrade, so scripts
            /// are formatted as an upgrade would format them.
            /// </summary>
            public ScriptFormatter(string server) : base(server, "Logbook", null, null, "Latin1_General_CI_AS", "Logbook", -1) { }

            public bool Format(string scriptId, string[] parameters, out string script, out int errorId)
            {
                // Exposes the protected createScript so the test can call it directly.
                return createScript(1, scriptId, parameters, out script, out errorId);
            }
        }

        /// <summary>A script whose placeholders the parameters do not fill is refused, not handed on unformatted.</summary>
        [Fact]
        public void CreateScript_PlaceholdersTheParametersDoNotFill_Fails()
        {
            string script;
            int errorId;
            using (var formatter = new ScriptFormatter(env.NewInstance()))
                Assert.False(formatter.Format("addLogins.sql", new[] { "Logbook" }, out script, out errorId));
            Assert.Equal(-1, errorId);
        }

        [Fact]
        public void UpgradeDatabase_RunsOnlyTheVersionsAboveTheRecordedOne()
        {
            string server = env.NewInstance();
            int errorId;
            // Version 1 leaves out the Severity column, so selecting it fails with SqlException
            // until the upgrade runs version 2.
            Assert.True(Create(server, "Logbook", "Logbook", 1, out errorId));
            Assert.Equal(new[] { 1 }, Migrations(server, "Logbook"));
            Assert.Throws<SqlException>(() => Query(server, "Logbook", "SELECT [Severity] FROM [dbo].[Events]"));

            // The upgrade reads the recorded version 1 and runs only version 2, which adds
            // Severity and records migration 2.
            Assert.True(Upgrade(server, "Logbook", out errorId));
            Assert.Equal(0, errorId);
            Assert.Equal(new[] { 1, 2 }, Migrations(server, "Logbook"));
            Assert.Empty(Query(server, "Logbook", "SELECT [Severity] FROM [dbo].[Events]"));

            // Nothing is above version 2: running the version 2 scripts again would fail.
            Assert.True(Upgrade(server, "Logbook", out errorId));
            Assert.Equal(new[] { 1, 2 }, Migrations(server, "Logbook"));
        }

        [Theory]
        [InlineData("Logbook")]
        [InlineData("AuditTrail")]
        public void DeleteDatabase_DropsTheDatabaseAndItsFiles_AndFailsForAMissingOne_ThenItIsCreatedAgain(string database)
        {
            string server = env.NewInstance();
            int errorId;
            Assert.True(Create(server, database, database, -1, out errorId));
            // Built from DataPath and the logical name that Create passes, e.g.
            // data/T1a2b3c4dLogbook_Data.MDF under Root.
            string dataFile = env.DataPath + "/" + server.Split('\\')[1] + database + "_Data.MDF";
            Assert.True(File.Exists(dataFile));

            // Deletion removes both the database entry in master's sysdatabases and its data file
            // in DataPath.
            using (var deletor = new DatabaseDeletor(server, database, null, null))
                Assert.True(deletor.deleteDatabase(out errorId));
            Assert.DoesNotContain(database, Query(server, "master", "SELECT [name] FROM [dbo].[sysdatabases]"));
            Assert.False(File.Exists(dataFile));

            // Deleting a database that is already gone fails and reports the unknown-error code.
            using (var deletor = new DatabaseDeletor(server, database, null, null))
                Assert.False(deletor.deleteDatabase(out errorId));
            Assert.Equal(ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN, errorId);

            // Logins and linked servers outlive the database: the guarded scripts create it again.
            Assert.True(Create(server, database, database, -1, out errorId));
            Assert.True(File.Exists(dataFile));
        }

        /// <summary>
        /// Version 2 runs createTables.sql, finalise.sql (recording it), then its report. A failing
        /// script stops before the record; a failing report takes the record out again.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UpgradeDatabase_FailingStep_ReturnsFalseAndLeavesNoMigrationRow(bool reportFails)
        {
            // Version 1 leaves Logbook one version behind, so Upgrade has exactly version 2 to
            // run.
            string server = env.NewInstance();
            int errorId;
            Assert.True(Create(server, "Logbook", "Logbook", 1, out errorId));
            // Path of the query login's credential file. Moving it away makes the version 2 report
            // step fail. Adding Severity ahead of time instead makes the version 2 script fail on
            // a column that already exists.
            string queryUser = BISDBUserHelper.GetDBUserFilePath(ZENTAVIOEventLogDeclares.ZENTAVIOEventLogSQLUser_Query);
            if (reportFails)
                File.Move(queryUser, queryUser + ".away");
            else
                Query(server, "Logbook", "ALTER TABLE [dbo].[Events] ADD [Severity] INT NULL");
            try
            {
                Assert.False(Upgrade(server, "Logbook", out errorId));
            }
            finally
            {
                // The file is put back even when the assertion throws, because the fixture and its
                // credential files are shared with the class's other tests.
                if (reportFails)
                    File.Move(queryUser + ".away", queryUser);
            }
            // Either failure reports the unknown-error code and leaves Schema_Migration at version
            // 1.
            Assert.Equal(ZENTAVIODatabaseErrorDefinitions.ZENTAVIO_ERR_UNKNOWN, errorId);
            Assert.Equal(new[] { 1 }, Migrations(server, "Logbook"));
        }
    }
}
