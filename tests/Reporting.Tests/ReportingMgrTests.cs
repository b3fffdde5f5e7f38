/*
 * Tests the reporting client from ReportingFactory against a report server host that each test
 * starts on a free loopback port. Results are checked through a separate ReportService2005 proxy.
 * The client connects through the registry URL, an explicit URL, or a client URL plus a report
 * URL. The tests cover publishing reports and data sources, listing, the default report, role and
 * policy merging, folder paths, server settings, and the fixed logon read from a credential file
 * or a web service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web.Services.Protocols;
using Microsoft.Win32;
using ReportingCommon;
using ReportingSSRS.ReportService2005;
using ReportServer;
using Xunit;

namespace Reporting.Tests
{
    /// <summary>Each test runs ReportingMgr against its own report server stand-in on a free port.</summary>
    public class ReportingMgrTests : IDisposable
    {
        /// <summary>
        /// The viewer account that the permission calls grant roles to, qualified with this
        /// machine's name. GetFixedLogon returns the name without that qualifier.
        /// </summary>
        private static readonly string Viewer = Environment.MachineName + @"\MgtS-SSRS-viewer";
        private readonly ReportServerHost server;
        private readonly string url;
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets a fresh client and a
        /// fresh server.
        /// </summary>
        private readonly IReporting reporting = ReportingFactory.CreateInstance(ReportingFactory.REPORTING_TYPES.MS_SSRS);

        static ReportingMgrTests()
        {
            // Mono then keeps HKLM of this process in its own folder: other test processes keep theirs.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "Reporting.Tests.registry"));
        }

        /// <summary>
        /// A free port per test keeps each test's report server items apart from every other
        /// test's.
        /// </summary>
        public ReportingMgrTests()
        {
            int port = FreePort();
            url = "http://127.0.0.1:" + port + "/ReportServer";
            server = new ReportServerHost(port, 0, false);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            // Passing false makes the delete a no-op when no test wrote under this key.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Security Systems", false);
        }

        private class ItemList : IReportItemUIMgr
        {
            public readonly List<string> Paths = new List<string>();

            /// <summary>
            /// Records each listed path and returns it as the item's UI object.
            /// </summary>
            public object AddNewReportItem(object parent, string name, string path, REPORTS_TYPE type)
            {
                Paths.Add(path);
                return path;
            }

            public object AddUserReportsItem(string path)
            {
                // The user: prefix tells a user reports entry apart from an ordinary item in the
                // asserted path lists.
                Paths.Add("user:" + path);
                return path;
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void SetPlatformValue(string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ZentavioBase.Core.ZentavioDeclares.ZentavioRegistryPlatformPath))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Builds a minimal report definition that uses the shared data source reference Shared.
        /// When parameter is not null, it also declares one string parameter with that name, e.g.
        /// Rdl("userPermission").
        /// </summary>
        private static string Rdl(string parameter)
        {
            return "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition\"><DataSources>" +
                "<DataSource Name=\"Main\"><DataSourceReference>Shared</DataSourceReference></DataSource></DataSources>" +
                (parameter == null ? "" : "<ReportParameters><ReportParameter Name=\"" + parameter + "\"><DataType>String</DataType></ReportParameter></ReportParameters>") +
                "</Report>";
        }

        private ReportingService2005 Rs
        {
            // A new proxy on each access, pointed at this test's server, checks what the client
            // wrote without going through the client.
            get { return new ReportingService2005 { Url = url + "/ReportService2005.asmx" }; }
        }

        private string Policies(string item)
        {
            bool inherit;
            return Policies(Rs.GetPolicies(item, out inherit));
        }

        private static string Policies(Policy[] policies)
        {
            // Formats policies as "user: role, role" entries joined by semicolons, e.g.
            // BUILTIN\Users: My Reports.
            return string.Join("; ", policies.Select(p => p.GroupUserName + ": " + string.Join(", ", p.Roles.Select(r => r.Name))));
        }

        [Fact]
        public void PublishesListsAndMarksDefaultThroughRegistryUrl()
        {
            // The factory returns null for the REPORTING_TYPES value 1.
            Assert.Null(ReportingFactory.CreateInstance((ReportingFactory.REPORTING_TYPES)1));
            // Connect without arguments reads this ReportingServicesURL value, and GetServerName
            // returns its host part.
            SetPlatformValue("ReportingServicesURL", url);
            reporting.Connect();
            Assert.Equal("127.0.0.1", reporting.GetServerName());

            // Each report gets a data source named after its database. Logbook gives /EventLog
            // Datasource with stored credentials, Audit gives /AuditTrail Datasource that prompts,
            // and each report references its own.
            reporting.CreateReport("(local)", "Logbook", "reader", "pw", "ZENTAVIO Reports", "Events List", Rdl("userPermission"));
            reporting.CreateReport("(local)", "Audit", "reader", "pw", "ZENTAVIO Reports", "AuditTrail List", Rdl(null));
            Assert.Equal(CredentialRetrievalEnum.Store, Rs.GetDataSourceContents("/EventLog Datasource").CredentialRetrieval);
            Assert.Equal("Enter credentials", Rs.GetDataSourceContents("/AuditTrail Datasource").Prompt);
            Assert.Equal("/AuditTrail Datasource", ((DataSourceReference)Rs.GetItemDataSources("/ZENTAVIO Reports/AuditTrail List")[0].Item).Reference);
            // Without the ZENTAVIOReportBuilder role the users get the My Reports role on the data source.
            Assert.Equal(@"BUILTIN\Administrators: Content Manager; BUILTIN\Users: My Reports", Policies("/EventLog Datasource"));

            var listed = new ItemList();
            // With true, the list leaves out AuditTrail List, the one report made without the
            // userPermission parameter.
            reporting.ListItems(listed, true);
            Assert.Equal(new[] { "/AuditTrail Datasource", "/EventLog Datasource", "/ZENTAVIO Reports", "/ZENTAVIO Reports/Events List" }, listed.Paths);

            // GetItemPath joins folder and name into /ZENTAVIO Reports/AuditTrail List, which then
            // takes over from the fixed default.
            reporting.SetReportAsDefault(reporting.GetItemPath("ZENTAVIO Reports", "AuditTrail List"));
            Assert.Equal("/ZENTAVIO Reports/AuditTrail List", reporting.FindDefaultReportPath());
        }

        [Fact]
        public void DefaultReportIsTheFirstReportDescribedDefault()
        {
            const string fixedPath = "/ZENTAVIO Reports/Events List";
            reporting.Connect(url);
            // With no report described as default, the fixed Events List path is returned even
            // though this server has no such report.
            Assert.Equal(fixedPath, reporting.FindDefaultReportPath());

            reporting.CreateTestReport("ZENTAVIO Reports", "A", Rdl(null));
            reporting.CreateTestReport("ZENTAVIO Reports", "B", Rdl(null));
            // A data source described as Default is not taken as the default report.
            reporting.SetItemDescription(reporting.CreateDataSource("/ZENTAVIO Reports", "0", "(local)", "db", "u", "p"), "Default");
            Assert.Equal(fixedPath, reporting.FindDefaultReportPath());

            // B is marked default and A is described DEFAULT, yet A is returned. So the
            // description match ignores case, and A, coming first, wins.
            reporting.SetReportAsDefault("/ZENTAVIO Reports/B");
            reporting.SetItemDescription("/ZENTAVIO Reports/A", "DEFAULT");
            Assert.Equal("/ZENTAVIO Reports/A", reporting.FindDefaultReportPath());
        }

        [Theory]
        [InlineData(null, true)]
        [InlineData("14", false)] // the 2017 task lists match no role of this older server
        public void DefaultPermissionsFindBuiltInRolesByTaskList(string version, bool found)
        {
            reporting.Connect(url);
            reporting.EnableMyReportsFeature();
            // With null, the built-in roles are found by their task lists.
            reporting.NameSpaceVersion = version;
            if (!found)
            {
                Assert.Equal("The report server has no role with the required tasks.", Assert.Throws<Exception>(() => reporting.AddDefaultPermissions()).Message);
                return;
            }
            reporting.AddDefaultPermissions();
            // Users get Report Builder and the viewer gets Content Manager on the root, next to
            // the Administrators entry already there.
            Assert.Equal(@"BUILTIN\Administrators: Content Manager; BUILTIN\Users: Report Builder; " + Viewer + ": Content Manager", Policies("/"));
        }

        [Fact]
        public void PermissionsMergeIntoExistingPolicies()
        {
            reporting.Connect(url);
            Assert.False(reporting.IsReportBuilderRoleExists());
            // The second call differs only in case and adds nothing, so user names match ignoring
            // case. The viewer's two calls merge into one entry holding both roles.
            reporting.AddZENTAVIOReportBuilderPermission("/", @"BUILTIN\Users");
            reporting.AddZENTAVIOReportBuilderPermission("/", @"builtin\users");
            reporting.AddZENTAVIOContentManagerPermission("/");
            reporting.AddZENTAVIOReportBuilderPermission("/", Viewer);
            // The permission calls created the report builder role, which did not exist before
            // them.
            Assert.True(reporting.IsReportBuilderRoleExists());
            Assert.Equal(@"BUILTIN\Administrators: Content Manager; BUILTIN\Users: ZENTAVIOReportBuilder; " + Viewer + ": ZENTAVIOContentManager, ZENTAVIOReportBuilder", Policies("/"));

            // With the role in place the data source keeps the inherited policies.
            reporting.CreateReport("(local)", "Logbook", "u", "p", "/", "R", Rdl(null));
            bool inherit;
            Rs.GetPolicies("/EventLog Datasource", out inherit);
            Assert.True(inherit);

            // Calling it twice still leaves one entry per user, so system policies are merged
            // rather than appended.
            reporting.SetSystemPermissions();
            reporting.SetSystemPermissions();
            Assert.Equal(@"BUILTIN\Administrators: System Administrator; BUILTIN\Users: System User; " + Viewer + ": System Administrator", Policies(Rs.GetSystemPolicies()));
        }

        [Theory]
        [InlineData("/", "/R", "/", "/DS")]
        [InlineData("Sales/Q1", "/Sales/Q1/R", "/Data Sources/Sub", "/Data Sources/Sub/DS")]
        public void FolderPathRules(string folder, string reportPath, string location, string dataSourcePath)
        {
            reporting.Connect(url);
            // A folder without a leading slash gets one, and the root folder gives /R rather than
            // //R.
            Assert.Equal(reportPath, reporting.GetItemPath(folder, "R"));
            reporting.CreateTestReport(folder, "R", Rdl(null));
            // Creating the same report a second time does not throw.
            reporting.CreateTestReport(folder, "R", Rdl(null));
            Assert.True(reporting.IsReportExists(reportPath));
            // The returned data source path is the location plus the name, with the root location
            // giving /DS.
            Assert.Equal(dataSourcePath, reporting.CreateDataSource(location, "DS", "(local)", "db", "u", "p"));
            Assert.Equal(ItemTypeEnum.DataSource, Rs.GetItemType(dataSourcePath));
        }

        [Fact]
        public void ServerSettingsAndItems()
        {
            reporting.Connect(url);
            var listed = new ItemList();
            // The list stays empty until My Reports is enabled.
            reporting.ListItemsForAuthenticatedAccess(listed);
            Assert.Empty(listed.Paths);
            reporting.EnableMyReportsFeature();
            reporting.CreateTestReport("My Reports", "Mine", Rdl("UserPermission"));
            reporting.ListItemsForAuthenticatedAccess(listed);
            // The same ItemList is reused, so both paths come from this second call alone.
            Assert.Equal(new[] { "user:/My Reports", "/My Reports/Mine" }, listed.Paths);

            reporting.SetSessionTimeout(1234);
            Assert.Equal(1234, reporting.GetSessionTimeout());
            reporting.SetEnableRemoteErrors(true);
            Assert.Equal("True", Rs.GetSystemProperties(new[] { new Property { Name = "EnableRemoteErrors" } })[0].Value);

            // The report was built with UserPermission, so parameter names match ignoring case,
            // while a different name does not match.
            Assert.True(reporting.ReportWithParameter("/My Reports/Mine", "userPermission"));
            Assert.False(reporting.ReportWithParameter("/My Reports/Mine", "other"));

            string ds = reporting.CreateDataSource("/", "DS", @"SRV\SQL", "db", "reader", "old");
            // Only the password changes. The connect string built from server and database, and
            // the user name, stay as created.
            reporting.UpdateDataSourcePassword(ds, "new");
            DataSourceDefinition definition = Rs.GetDataSourceContents(ds);
            Assert.Equal(@"Data Source=SRV\SQL;Initial Catalog=db as reader", definition.ConnectString + " as " + definition.UserName);

            reporting.DeleteItem("/My Reports/Mine");
            Assert.False(reporting.IsReportExists("/My Reports/Mine"));
            // Deleting a missing item throws the server's SoapException instead of returning
            // quietly.
            Assert.Throws<SoapException>(() => reporting.DeleteItem("/My Reports/Mine"));
        }

        [Fact]
        public void FixedLogonComesFromPlatformFileOrWebService()
        {
            string dir = Path.Combine(Path.GetTempPath(), "Reporting.Tests-" + Guid.NewGuid().ToString("N"));
            try
            {
                SetPlatformValue("InstallationPath", dir);
                // Writes the viewer's credential file under the installation path set just before,
                // which is where GetFixedLogon reads it.
                Platform.Program.WriteDBUser("MgtsSSRSViewer", "secret");
                string name, pwd;
                reporting.Connect(url, false);
                // Returns the viewer name without a machine qualifier, with the password from the
                // file.
                reporting.GetFixedLogon(out name, out pwd);
                Assert.Equal("MgtS-SSRS-viewer secret", name + " " + pwd);

                // The client URL's port is dropped: the product's web service answers on port 80.
                using (var web = new ReportServerHost(FreePort(), 80, false))
                {
                    web.Start();
                    IReporting client = ReportingFactory.CreateInstance(ReportingFactory.REPORTING_TYPES.MS_SSRS);
                    // Connecting with a client URL plus the report URL makes the logon come
                    // through the web service on the second host. That service reports it as not a
                    // domain account, with the same password.
                    client.Connect("http://127.0.0.1:8443/Zentavio", url);
                    client.GetFixedLogon(out name, out pwd);
                    Assert.False(client.IsWindowsDomainAccount);
                    Assert.Equal("secret", pwd);
                    // The session timeout is also read through this client connection.
                    Assert.Equal(600, client.GetSessionTimeout());
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
