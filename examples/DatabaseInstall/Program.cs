// Creates a Logbook database at version 1, upgrades it to the newest version, creates an
// AuditTrail database and deletes it, printing after each step what the SQL Server stand-in
// instance and the report server stand-in hold.
using System;
using System.IO;
using System.Net;
using DatabaseInstallDll;
using Microsoft.Data.SqlClient;
using Microsoft.Win32;
using SqlServerStandIn;

namespace DatabaseInstallExample
{
    public static class Program
    {
        /// <summary>DatabaseInstall.exe [SERVER] [DATA_PATH]: Windows authentication, files under DATA_PATH.</summary>
        public static int Main(string[] args)
        {
            // With no arguments the target is "(local)", the default instance on this machine.
            string server = args.Length > 0 ? args[0] : "(local)";
            // GetFullPath makes a relative DATA_PATH absolute against the current directory, so
            // "data" run from C:\work becomes C:\work\data; the folder is created up front because
            // the creators place database files there.
            string dataPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "zentavio-data"));
            Directory.CreateDirectory(dataPath);
            int errorId;
            bool ok;

            // User name and password are null here, matching the Windows authentication the usage
            // line describes, and the trailing 1 is the version this step's label asks for.
            using (var creator = new DatabaseCreator(server, "Logbook", dataPath, "Logbook", 10, 5, null, null, "Latin1_General_CI_AS", "Logbook", 1))
                ok = creator.createDatabase(out errorId);
            Print("Create Logbook at version 1", ok, errorId, server);

            // The same creation is repeated on a database that now exists, and only ok and errorId
            // are printed, without the listing, to show what a repeated create reports.
            using (var creator = new DatabaseCreator(server, "Logbook", dataPath, "Logbook", 10, 5, null, null, "Latin1_General_CI_AS", "Logbook", 1))
                ok = creator.createDatabase(out errorId);
            Console.WriteLine("== Create Logbook again: {0}, error {1}", ok, errorId);

            // The upgrader's constructor takes server, database, user, password, collation,
            // database type and schema version, so -1 is passed as the schema version here.
            using (var upgrader = new DatabaseUpgrader(server, "Logbook", null, null, "Latin1_General_CI_AS", "Logbook", -1))
                ok = upgrader.upgradeDatabase(out errorId);
            Print("Upgrade Logbook to the newest version", ok, errorId, server);

            using (var creator = new DatabaseCreator(server, "AuditTrail", dataPath, "AuditTrail", 10, 5, null, null, "Latin1_General_CI_AS", "AuditTrail", -1))
                ok = creator.createDatabase(out errorId);
            Print("Create AuditTrail", ok, errorId, server);

            using (var deletor = new DatabaseDeletor(server, "AuditTrail", null, null))
                ok = deletor.deleteDatabase(out errorId);
            Print("Delete AuditTrail", ok, errorId, server);
            // The exit code is 0 whatever the steps returned; their outcomes are only printed.
            return 0;
        }

        /// <summary>
        /// Prints one step's result, then every database other than master with its migration rows,
        /// then the logins and linked servers, then the report server's listing.
        /// </summary>
        private static void Print(string step, bool ok, int errorId, string server)
        {
            Console.WriteLine("== {0}: {1}, error {2}", step, ok, errorId);
            // Integrated security signs in with the current Windows account; the catalog is master
            // because sysdatabases is read there.
            var builder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = "master", IntegratedSecurity = true };
            using (var connection = new SqlConnection(builder.ConnectionString))
            {
                connection.Open();
                using (var command = new SqlCommand("SELECT [name] FROM [master].[dbo].[sysdatabases] WHERE [name] <> 'master'", connection))
                using (SqlDataReader databases = command.ExecuteReader())
                {
                    while (databases.Read())
                    {
                        // MigrationRows opens its own connection to each database, since this
                        // connection is still busy with the open reader.
                        Console.WriteLine("  database {0}, Schema_Migration:{1}", databases.GetString(0), MigrationRows(server, databases.GetString(0)));
                    }
                }
            }
            // Logins and linked servers are read from the stand-in's instance settings.
            InstanceSettings instance = InstanceSettings.Find(server);
            foreach (InstanceSettings.Login login in instance.Logins)
                Console.WriteLine("  login {0}", login.Name);
            foreach (InstanceSettings.LinkedServer linked in instance.LinkedServers)
                Console.WriteLine("  linked server {0}: {1}, database {2}, as {3}", linked.Name, linked.DataSource, linked.Catalog, linked.RemoteUser);
            // The report server's address comes from the ReportingServicesURL value under the
            // platform key in HKEY_LOCAL_MACHINE.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ZentavioBase.Core.ZentavioDeclares.ZentavioRegistryPlatformPath))
            {
                // A "/" is appended to the stored URL and the server's root page is fetched as one
                // text.
                string catalog = new WebClient().DownloadString((string)key.GetValue("ReportingServicesURL") + "/");
                foreach (string line in catalog.Split('\n'))
                {
                    // Printing stops at the first line that starts with "System policies", so that
                    // line and everything after it are left out; empty lines are skipped.
                    if (line.StartsWith("System policies"))
                        break;
                    if (line.Length > 0)
                        Console.WriteLine("  report server: {0}", line);
                }
            }
        }

        /// <summary>
        /// Builds one " [ID at AppliedOn]" entry per Schema_Migration row in ID order, for example
        /// " [1 at ...] [2 at ...]", with a leading space so the text follows the colon in Print.
        /// </summary>
        private static string MigrationRows(string server, string database)
        {
            var builder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database, IntegratedSecurity = true };
            string rows = "";
            try
            {
                using (var connection = new SqlConnection(builder.ConnectionString))
                using (var command = new SqlCommand("SELECT [ID], [AppliedOn] FROM [dbo].[Schema_Migration] ORDER BY [ID]", connection))
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                        while (reader.Read())
                            rows += string.Format(" [{0} at {1}]", reader.GetValue(0), reader.GetValue(1));
                }
            }
            catch (SqlException e)
            {
                // A database without the table raises a SqlException, and its message is shown in
                // place of the rows; any other exception is not caught here.
                return " " + e.Message;
            }
            // An existing but empty table gives " (no rows)".
            return rows.Length == 0 ? " (no rows)" : rows;
        }
    }
}
