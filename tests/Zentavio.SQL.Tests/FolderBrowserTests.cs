/*
 * Exercises the SQL instance folder browser dialog and the host-name helpers against instances
 * described in a per-test store. The constructor builds a temporary folder tree, points the
 * store's environment variable at it and registers three instances; Dispose undoes both. Show
 * drives each modal dialog by running a test's actions from the Shown event inside the dialog's
 * own message loop. It closes the dialog on failure or timeout, then rethrows any failure on the
 * test thread once ShowDialog returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using SqlServerStandIn;
using Xunit;
using Zentavio.SQL;

// The dialogs share one Windows Forms message loop and the store's environment variable.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zentavio.SQL.Tests
{
    public class FolderBrowserTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test class instance; xUnit builds a new instance for each test, so
        /// tests never share files or stores.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "zentavio-sql-tests-" + Guid.NewGuid().ToString("N"));

        public FolderBrowserTests()
        {
            // Drive C gets two subfolders and D none; the first test expands C and expects them
            // listed as Data, Logs.
            Directory.CreateDirectory(Path.Combine(dir, "c", "Logs"));
            Directory.CreateDirectory(Path.Combine(dir, "c", "Data"));
            Directory.CreateDirectory(Path.Combine(dir, "d"));
            // Redirects the instance store into the temporary folder; the variable is
            // process-wide, which is why parallel test runs are disabled above.
            Environment.SetEnvironmentVariable("ZENTAVIO_SQL_INSTANCES", Path.Combine(dir, "store"));
            // FB accepts the sa login, STOPPED is registered as not running and WINONLY allows
            // only integrated logins, giving the cases SetSQLInstance must refuse.
            AddInstance("FBHOST", "FB", ServerLoginMode.Mixed, true);
            AddInstance("FBHOST", "STOPPED", ServerLoginMode.Mixed, false);
            AddInstance("FBHOST", "WINONLY", ServerLoginMode.Integrated, true);
        }

        public void Dispose()
        {
            // Clears the variable so the temporary store does not leak into tests outside this
            // class.
            Environment.SetEnvironmentVariable("ZENTAVIO_SQL_INSTANCES", null);
            Directory.Delete(dir, true);
        }

        private void AddInstance(string host, string name, ServerLoginMode mode, bool running)
        {
            var settings = new InstanceSettings { Host = host, Name = name, LoginMode = mode, Running = running };
            settings.Logins.Add(new InstanceSettings.Login { Name = "sa", Password = "secret" });
            // D is added before C, so the C:\, D:\ order the first test expects does not come from
            // insertion order.
            settings.Drives.Add(new InstanceSettings.Drive { Letter = "D", Path = Path.Combine(dir, "d") });
            settings.Drives.Add(new InstanceSettings.Drive { Letter = "C", Path = Path.Combine(dir, "c") });
            settings.Add();
        }

        /// <summary>Shows the dialog, runs act once it is shown, and returns the dialog's result.</summary>
        private static DialogResult Show(SQLInstanceFolderBrowser browser, Action<TreeView> act)
        {
            Exception error = null;
            // A Windows Forms timer ticks on the dialog's message loop; after 10 seconds it aborts
            // a dialog that act never closed, so a hung test fails instead of blocking the run.
            var guard = new Timer { Interval = 10000 };
            guard.Tick += (sender, e) => browser.DialogResult = DialogResult.Abort;
            guard.Start();
            browser.Shown += (sender, e) =>
            {
                try
                {
                    act((TreeView)browser.Controls["m_TreeView"]);
                }
                catch (Exception ex)
                {
                    // Setting DialogResult closes the modal dialog, so ShowDialog returns and the
                    // error can be rethrown below.
                    error = ex;
                    browser.DialogResult = DialogResult.Abort;
                }
            };
            DialogResult result = browser.ShowDialog();
            guard.Dispose();
            // ExceptionDispatchInfo rethrows the assertion or exception with its original stack
            // trace instead of wrapping it.
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        [Fact]
        public void Dialog_ListsTheMappedDrives_ExpandsADrive_AndOkReturnsTheChosenFolder()
        {
            var browser = new SQLInstanceFolderBrowser();
            Assert.True(browser.SetSQLInstance(@"FBHOST\FB", "sa", "secret"));
            string[] drives = null, folders = null;

            DialogResult result = Show(browser, tree =>
            {
                // Drive nodes are compared by Name and folder nodes by Text; the drive names keep
                // the root backslash, as in C:\.
                drives = tree.Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray();
                tree.Nodes[0].Expand();
                folders = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
                // Selecting Data under C:\ makes SelectedFolder the instance-side path C:\Data\,
                // not the temporary folder that backs drive C.
                tree.SelectedNode = tree.Nodes[0].Nodes[0];
                ((Button)browser.Controls["btnOk"]).PerformClick();
            });

            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(new[] { @"C:\", @"D:\" }, drives);
            Assert.Equal(new[] { "Data", "Logs" }, folders);
            Assert.Equal(@"C:\Data\", browser.SelectedFolder);
            Assert.Equal(@"Select a folder on the computer of the SQL Server instance FBHOST\FB:", browser.Controls["infoDescr"].Text);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EscapeAndCancel_ReturnCancel(bool escape)
        {
            var browser = new SQLInstanceFolderBrowser();
            Assert.True(browser.SetSQLInstance(@"FBHOST\FB", "sa", "secret"));

            DialogResult result = Show(browser, tree =>
            {
                tree.SelectedNode = tree.Nodes[0];
                if (!escape)
                {
                    ((Button)browser.Controls["btnCancel"]).PerformClick();
                    return;
                }
                // The character Escape gives, sent to the focused tree; KeyPreview passes it to the form.
                tree.Focus();
                // WndProc is protected on Control, so it is reached through reflection; reading
                // tree.Handle makes sure the window exists before the message is built.
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(tree, new object[] { Message.Create(tree.Handle, 0x0102 /* WM_CHAR */, (IntPtr)27, IntPtr.Zero) });
            });

            Assert.Equal(DialogResult.Cancel, result);
        }

        [Theory]
        [InlineData(@"FBHOST\FB", "sa", "wrong", false)]
        [InlineData(@"FBHOST\FB", "SA", "secret", true)]
        [InlineData(@"FBHOST\NOSUCH", "sa", "secret", false)]
        [InlineData(@"FBHOST\STOPPED", "sa", "secret", false)]
        [InlineData(@"FBHOST\WINONLY", "sa", "secret", false)]
        [InlineData(@"FBHOST\WINONLY", "", "", false)]
        public void SetSQLInstance_IsFalseWhenTheInstanceRefusesTheLogin(string instance, string user, string password, bool expected)
        {
            // The SA row shows the login name is matched regardless of case, and the wrong row
            // shows a bad password is refused; the WINONLY rows show an integrated-only instance
            // refuses SQL logins, including an empty one.
            Assert.Equal(expected, new SQLInstanceFolderBrowser().SetSQLInstance(instance, user, password));
        }

        [Theory]
        [InlineData(@"localhost\SQLEXPRESS", null)]
        [InlineData("(LOCAL)", null)]
        [InlineData(@".\SQLEXPRESS", null)]
        [InlineData(@"DBHOST\INST", "DBHOST")]
        public void GetSQLServerNetName_TakesTheHostFromTheName(string instance, string expected)
        {
            // localhost, (LOCAL) and a dot all stand for this machine, so they resolve to
            // Environment.MachineName; any other name yields the part before the backslash, e.g.
            // DBHOST.
            Assert.Equal(expected ?? Environment.MachineName, Information.GetSQLServerNetName(instance));
        }

        [Fact]
        public void GetSQLServerNetName_AsksTheServerOnlyForANameWithAColon()
        {
            var connection = new ServerConnection(new SqlConnectionInfo(@"tcp:FBHOST\FB", "sa", "secret"));
            var unreachable = new ServerConnection(new SqlConnectionInfo(@"OTHER\X"));

            // Only the tcp: name contains a colon, so only it needs the server; OTHER\X has no
            // registered instance and still resolves to OTHER from the name alone.
            Assert.Equal("FBHOST", Information.GetSQLServerNetName(connection, @"tcp:FBHOST\FB"));
            Assert.Equal("OTHER", Information.GetSQLServerNetName(unreachable, @"OTHER\X"));
        }
    }
}
