// Publishes two reports through the reporting library, lists them, marks a default report, sets
// the permissions and the session timeout, then prints what the report server holds.
using System;
using System.Net;
using ReportingCommon;

namespace ReportingExample
{
    public static class Program
    {
        /// <summary>Prints the listed items as an indented tree; the parent handed back is the depth.</summary>
        private class ConsoleItemMgr : IReportItemUIMgr
        {
            /// <summary>
            /// The parent is null for a top-level item and otherwise the depth this method returned
            /// for the parent, so the depth grows by one per level. For example, a top-level item
            /// at depth 0 is indented 2 spaces and its children at depth 1 are indented 4.
            /// </summary>
            public object AddNewReportItem(object parent, string name, string path, REPORTS_TYPE type)
            {
                int depth = parent == null ? 0 : (int)parent + 1;
                Console.WriteLine("{0}{1} ({2}) {3}", new string(' ', 2 + 2 * depth), name, type, path);
                return depth;
            }

            public object AddUserReportsItem(string path)
            {
                Console.WriteLine("  [user reports] {0}", path);
                // Returning 0 makes the items placed under the user reports entry print at depth
                // 1.
                return 0;
            }
        }

        /// <summary>
        /// Builds a minimal report definition with a single data source "Main" that refers to a
        /// shared data source by name, and with one string parameter whose prompt is its own name.
        /// A null parameter leaves out the ReportParameters element. The names are pasted in
        /// without XML escaping, so they must not contain characters such as &lt; or ".
        /// </summary>
        private static string ReportDefinition(string dataSource, string parameter)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\">" +
                "<DataSources><DataSource Name=\"Main\"><DataSourceReference>" + dataSource + "</DataSourceReference></DataSource></DataSources>" +
                (parameter == null ? "" : "<ReportParameters><ReportParameter Name=\"" + parameter + "\"><DataType>String</DataType><Prompt>" + parameter + "</Prompt></ReportParameter></ReportParameters>") +
                "<Body><Height>1in</Height></Body><Width>6in</Width></Report>";
        }

        /// <summary>Connects through the platform key's ReportingServicesURL (written by stubs/Platform).</summary>
        public static void Main()
        {
            // The factory returns the SQL Server Reporting Services implementation; Connect has to
            // run before any other call.
            IReporting reporting = ReportingFactory.CreateInstance(ReportingFactory.REPORTING_TYPES.MS_SSRS);
            reporting.Connect();
            Console.WriteLine("Connected to {0} (server {1})", reporting.GetServerURL(), reporting.GetServerName());

            // Only Events List carries the user permission parameter and AuditTrail List does not,
            // so the listing below can tell the two apart.
            reporting.CreateReport("(local)", "Logbook", "ZentavioLogbookQuery", "secret", "ZENTAVIO Reports", "Events List",
                ReportDefinition("EventLog Datasource", reporting.GetUserPermissionFieldName()));
            reporting.CreateReport("(local)", "ZENTAVIOAuditTrail", null, null, "ZENTAVIO Reports", "AuditTrail List",
                ReportDefinition("AuditTrail Datasource", null));
            reporting.EnableMyReportsFeature();

            Console.WriteLine("Items (reports only with the permission parameter):");
            reporting.ListItemsForAuthenticatedAccess(new ConsoleItemMgr());

            // GetItemPath turns a folder and report name into the server path that
            // SetReportAsDefault expects, and FindDefaultReportPath reads that path back.
            reporting.SetReportAsDefault(reporting.GetItemPath("ZENTAVIO Reports", "Events List"));
            Console.WriteLine("Default report: {0}", reporting.FindDefaultReportPath());

            reporting.SetSystemPermissions();
            reporting.AddDefaultPermissions();
            reporting.AddZENTAVIOPermissions();
            reporting.SetSessionTimeout(1800);
            reporting.SetEnableRemoteErrors(true);
            // The timeout is read back from the server, showing whether 1800 was stored.
            Console.WriteLine("Session timeout: {0}", reporting.GetSessionTimeout());

            Console.WriteLine();
            Console.WriteLine("The report server now holds:");
            using (var client = new WebClient())
            {
                // Write rather than WriteLine is used, since the downloaded listing carries its
                // own line breaks.
                Console.Write(client.DownloadString(reporting.GetServerURL()));
            }
        }
    }
}
