// Opens the folder browser on a SQL Server instance, as DatabaseOperations.getPathsFromSQLServer
// does, and prints the dialog's result and SelectedFolder. With --pick it expands the tree down to
// the given folder, selects it and presses OK itself (for a run without a user, e.g. under xvfb-run).
using System;
using System.Linq;
using System.Windows.Forms;
using Zentavio.SQL;

namespace FolderBrowser
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: FolderBrowser.exe INSTANCE USER PASSWORD [--pick C:\\Folder\\]");
                return 2;
            }
            var browser = new SQLInstanceFolderBrowser();
            if (!browser.SetSQLInstance(args[0], args[1], args[2]))
            {
                Console.Error.WriteLine("Cannot connect to " + args[0]);
                return 1;
            }
            if (args.Length > 4 && args[3] == "--pick")
                browser.Shown += (sender, e) => Pick(browser, args[4]);
            DialogResult result = browser.ShowDialog();
            Console.WriteLine("{0}: {1}", result, browser.SelectedFolder);
            return result == DialogResult.OK ? 0 : 1;
        }

        private static void Pick(Form browser, string folder)
        {
            var tree = (TreeView)browser.Controls["m_TreeView"];
            TreeNodeCollection nodes = tree.Nodes;
            string path = "";
            foreach (string part in folder.Split('\\').Where(p => p.Length > 0))
            {
                path += part + "\\";
                TreeNode node = nodes.Cast<TreeNode>().First(n => string.Equals(n.Name, path, StringComparison.OrdinalIgnoreCase));
                tree.SelectedNode = node;
                node.Expand();
                nodes = node.Nodes;
            }
            ((Button)browser.Controls["btnOk"]).PerformClick();
        }
    }
}
